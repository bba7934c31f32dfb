/*
 * Engine-facing device commands addressed by device ID, and the callbacks through which device
 * events reach the engine as JSON strings.
 */
using System;

namespace LEGODeviceUnitySDK
{
  public interface IDeviceWrapper
  {
    ILEGODeviceNativeDelegate UnityDeviceDelegate { get; set; }

    void ChangeDeviceName(String deviceID, String deviceName);
  }

  public interface ILEGODeviceNativeDelegate
  {
    void DidChangeName(String json);

    void DidChangeButtonState(String json);

    void DidUpdateBatteryLevel(String json);

    void DidUpdateLowVoltageState(String json);

    void DidAddService(String json);

    void DidRemoveService(String json);

    void DidReceiveError(String json);
  }
}
