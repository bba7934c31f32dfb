/*
 * Contract for finding hubs, connecting to them and disconnecting from them, and for registering
 * listeners to their appearance and state changes.
 */
using System.Collections.Generic;

namespace QuareNex.Device
{
  public interface IDeviceManager
  {
    /// <summary>
    /// Every hub seen while scanning, connected or not.
    /// </summary>
    List<IDevice> AllDevices { get; }

    void AddDelegate(IDeviceManagerDelegate managerDelegate);

    void RemoveDelegate(IDeviceManagerDelegate managerDelegate);

    void Scan();

    void StopScanning();

    void ConnectToDevice(IDevice device);

    void CancelDeviceConnection(IDevice device);
  }

  public interface IDeviceManagerDelegate
  {
    void DeviceDidAppear(IDevice device);

    /// <summary>
    /// In DeviceManager, this is called on Connecting when a connection starts, and on Connected or
    /// Disconnected as the hub reports them.
    /// </summary>
    void DeviceDidChangeState(IDevice device);
  }
}
