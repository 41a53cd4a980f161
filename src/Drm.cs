/// <summary>
/// Decides once per process whether DRM mode holds by trying to open "prop/filepath.info". A handle
/// above zero means DRM and is closed at once. The result is cached in drmCheck for every later
/// call.
/// </summary>
public static class Drm
{
    private enum DrmModeCheck
    {
        Initial,
        Drm,
        NoDrm,
    }

    private static DrmModeCheck drmCheck;

    // filepath.info が開ければDRMモード
    public static bool IsDrmMode()
    {
        if (drmCheck == DrmModeCheck.Initial)
        {
            var handle = CYNEBEX.Avs.FsOpenR("prop/filepath.info");
            if (handle > 0)
            {
                drmCheck = DrmModeCheck.Drm;
                CYNEBEX.Avs.FsClose(handle);
            }
            else
            {
                drmCheck = DrmModeCheck.NoDrm;
            }
        }
        return drmCheck == DrmModeCheck.Drm;
    }
}
