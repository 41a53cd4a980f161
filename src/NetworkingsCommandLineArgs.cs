/// <summary>
/// Start switches of the networked build.
/// </summary>
public static class NetworkingsCommandLineArgs
{
    /// <summary>
    /// Started as a battle server without display or cabinet ("-batchmode"): boot checks are
    /// skipped, errors and the test menu quit.
    /// </summary>
    public static bool IsHeadlessServer => CommandLineArgument.IsExists("-batchmode");
}
