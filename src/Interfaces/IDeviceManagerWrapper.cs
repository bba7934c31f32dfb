using System;

namespace LEGODeviceUnitySDK
{
  public interface IDeviceManagerWrapper
  {
    ILEGODeviceManagerNativeDelegate UnityDeviceManagerDelegate { get; set; }

    void Scan();

    void StopScanning();

    void ConnectToDevice(String deviceID);

    void DisconnectDevice(String deviceID);

    String AllDevices();

    void ApproveUnpair(String deviceID, Boolean approve);
  }

  /// <summary>
  /// The engine's callbacks for manager events; each receives the device as JSON.
  /// </summary>
  public interface ILEGODeviceManagerNativeDelegate
  {
    void DeviceDidAppear(String json);

    void DeviceDidChangeState(String json);
  }
}
