/// <summary>
/// Integer outputs the IO can set: coin counter and amplifier volume.
/// </summary>
public enum IntOutputType
{
    CoinCounter,
    AmpVolume
}
