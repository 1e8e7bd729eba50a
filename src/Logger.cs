using System;

/// <summary>
/// The game's log, written to the console. A colour, when given, wraps the message in a rich-text
/// colour tag, e.g. Log("SAVE - done", "red") writes "&lt;color=red&gt;SAVE - done&lt;/color&gt;".
/// Messages go to standard output, warnings and errors to standard error.
/// </summary>
public static class Logger
{
    public static void Log(string message, string colour = null)
    {
        Console.WriteLine(Format(message, colour));
    }

    public static void LogWarning(string message, string colour = null)
    {
        Console.Error.WriteLine("Warning: " + Format(message, colour));
    }

    public static void LogError(string message, string colour = null)
    {
        Console.Error.WriteLine("Error: " + Format(message, colour));
    }

    public static void LogException(Exception exception)
    {
        Console.Error.WriteLine("Exception: " + exception);
    }

    private static string Format(string message, string colour)
    {
        return string.IsNullOrEmpty(colour) ? message : "<color=" + colour + ">" + message + "</color>";
    }
}
