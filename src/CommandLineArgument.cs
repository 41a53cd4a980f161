using System;

/// <summary>
/// Reads the switches the program was started with ("-io", "-nomovie", "-sio_port COM3"...).
/// </summary>
public static class CommandLineArgument
{
    static string[] Args => UnityEngine.Engine.CommandLine;

    /// <summary>True when the switch was given.</summary>
    public static bool IsExists(string name, bool ignoreCase = false)
    {
        return IndexOf(name, ignoreCase) >= 0;
    }

    /// <summary>The value that follows the switch, or null when the switch or its value is missing.</summary>
    public static string Get(string name)
    {
        int i = IndexOf(name, false);
        return (i >= 0 && i + 1 < Args.Length) ? Args[i + 1] : null;
    }

    static int IndexOf(string name, bool ignoreCase)
    {
        var args = Args;
        for (int i = 1; i < args.Length; i++)
        {
            if (string.Equals(args[i], name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)) return i;
        }
        return -1;
    }
}
