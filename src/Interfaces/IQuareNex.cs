/*
 * Entry point that gives the engine its four wrappers and the SDK status, whose only value is
 * Initialized.
 */
namespace LEGODeviceUnitySDK
{
  public enum SDKStatus
  {
    Initialized
  }

  public interface IQuareNex
  {
    IDeviceManagerWrapper DeviceManagerWrapper { get; }

    IDeviceWrapper DeviceWrapper { get; }

    IServiceWrapper ServiceWrapper { get; }

    ILoggerWrapper LoggerWrapper { get; }

    SDKStatus Status { get; }
  }
}
