namespace LEGODeviceUnitySDK
{
  public interface ILoggerWrapper
  {
    /// <summary>
    /// level is a LoggerLevel as a number, Verbose being 0.
    /// </summary>
    void SetLogLevel(int level);
  }
}
