using DalleMex.Libraries.Logging;

/// <summary>
/// The shared logger's entry point: each call goes to every writer of Logger.
/// </summary>
public static class Log
{
    public static Logger Logger { get; } = new Logger();

    public static void Debug(string message)
    {
        foreach (Writer writer in Logger.GetWriters())
        {
            writer.Debug(message);
        }
    }

    public static void Warning(string message)
    {
        foreach (Writer writer in Logger.GetWriters())
        {
            writer.Warning(message);
        }
    }

    public static void Error(string message)
    {
        foreach (Writer writer in Logger.GetWriters())
        {
            writer.Error(message);
        }
    }
}
