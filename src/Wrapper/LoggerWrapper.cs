/*
 * Routes the logger's messages to the Unity console and lets the engine set the log level by
 * number.
 */
using LEGODeviceUnitySDK;
using QuareNex.Logging;
using System;
using System.Diagnostics;


namespace QuareNex.Wrapper.Wrapper
{
  internal class LoggerWrapper : ILoggerWrapper, ILogWriter
  {
    private readonly SdkLogger wrappedLogger;

    public LoggerWrapper(SdkLogger logger)
    {
      this.wrappedLogger = logger;
      // Installs itself as the logger's writer, so constructing the wrapper redirects every
      // message of that logger, by default SdkLogger.DefaultLogger.
      logger.LogWriter = this;
    }

    internal LoggerWrapper() : this(SdkLogger.DefaultLogger)
    {
    }

    public void SetLogLevel(int level)
    {
      wrappedLogger.LogLevel = (LoggerLevel) level;
    }

    public void WriteMessage(String message, LoggerLevel level)
    {
      UnityEngine.Debug.LogError(String.Format("[QuareNex] {0}: {1}", LevelToString(level), message));
    }

    private String LevelToString(LoggerLevel level)
    {
      switch (level)
      {
        case LoggerLevel.Verbose:
          return "Verbose";
        case LoggerLevel.Debug:
          return "Debug";
        case LoggerLevel.Info:
          return "Info";
        case LoggerLevel.Warn:
          return "Warn";
        case LoggerLevel.Error:
          return "Error";
        case LoggerLevel.Fatal:
          return "Fatal";
      }
      // Any value outside the six named levels, such as one cast from 99, is labelled Info.
      return "Info";
    }
  }
}
