using System;
using DalleMex.Libraries.Logging;

/// <summary>
/// The shared logger's entry point: each call goes to every writer of Logger.
/// </summary>
public static class Log
{
    public static Logger Logger { get; } = new Logger();

    public static void Debug(string message)
    {
        Write(writer => writer.Debug(message));
    }

    public static void Warning(string message)
    {
        Write(writer => writer.Warning(message));
    }

    public static void Error(string message)
    {
        Write(writer => writer.Error(message));
    }

    private static void Write(Action<Writer> write)
    {
        foreach (Writer writer in Logger.GetWriters())
        {
            write(writer);
        }
    }
}
