using System;
using System.Collections.Generic;
using QuareNex.Generic;
using QuareNex.Service;

namespace QuareNex.Device
{
  public enum ConnectState
  {
    Disconnected,
    Connecting,
    Connected
  }

  /// <summary>
  /// The hub's own number from its DEVICE line, passed on as sent.
  /// </summary>
  public enum Category
  {
  }

  /// <summary>
  /// The hub's own number from its DEVICE line, passed on as sent.
  /// </summary>
  [Flags]
  public enum SupportedFunctions
  {
  }

  public interface IDevice
  {
    String DeviceId { get; }

    /// <summary>
    /// Setting it renames the hub.
    /// </summary>
    String Name { get; set; }

    DeviceInfo DeviceInfo { get; }

    bool ButtonPressed { get; }

    int BatteryLevel { get; }

    ConnectState ConnectState { get; }

    Category Category { get; }

    SupportedFunctions SupportedFunctions { get; }

    int LastConnectedNetworkId { get; }

    List<IService> Services { get; }

    void AddDelegate(IDeviceDelegate deviceDelegate);
  }

  public interface IDeviceDelegate
  {
    void DidChangeName(IDevice device, String oldName, String newName);

    void DidChangeButtonState(IDevice device, bool pressed);

    void DidUpdateBatteryLevel(IDevice device, int level);

    void DidUpdateLowVoltageState(IDevice device, bool lowVoltage);

    void DidAddService(IDevice device, IService service);

    void DidRemoveService(IDevice device, IService service);

    void DidReceiveError(IDevice device, SdkError error);
  }
}
