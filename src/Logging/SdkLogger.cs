/*
 * Logging through one shared logger. The static V, W and E helpers each pass a fixed level, tag
 * and message to DefaultLogger. Its Write drops the message unless a writer is set and the level
 * reaches LogLevel, which starts at Info.
 */
using System;

namespace QuareNex.Logging
{
  /// <summary>
  /// Write compares levels by declaration order, Verbose lowest and Fatal highest, so reordering
  /// members changes what is filtered.
  /// </summary>
  public enum LoggerLevel
  {
    Verbose,
    Debug,
    Info,
    Warn,
    Error,
    Fatal
  }

  public interface ILogWriter
  {
    void WriteMessage(String message, LoggerLevel level);
  }

  /// <summary>
  /// Writes "tag: message" to LogWriter when the message's level is at or above LogLevel.
  /// </summary>
  public class SdkLogger
  {
    public static readonly SdkLogger DefaultLogger = new SdkLogger();

    public ILogWriter LogWriter { get; set; }

    public LoggerLevel LogLevel { get; set; } = LoggerLevel.Info;

    public static void V(String tag, String message)
    {
      DefaultLogger.Write(LoggerLevel.Verbose, tag, message);
    }

    public static void W(String tag, String message)
    {
      DefaultLogger.Write(LoggerLevel.Warn, tag, message);
    }

    public static void E(String tag, String message)
    {
      DefaultLogger.Write(LoggerLevel.Error, tag, message);
    }

    private void Write(LoggerLevel level, String tag, String message)
    {
      // Read once, so the null check and the call use the same writer.
      var writer = LogWriter;
      if (writer != null && level >= LogLevel)
      {
        writer.WriteMessage(String.Format("{0}: {1}", tag, message), level);
      }
    }
  }
}
