/*
 * Wraps a device manager so the engine can drive it by string IDs and receive device events as
 * JSON. Engine calls are resolved with FindDevice and FindService, which the device and service
 * wrappers also use for their lookups. The resolved device is then passed to the wrapped manager.
 * As the manager's delegate, this wrapper serializes the device on appear and state-change events
 * and hands the JSON to UnityInvoker. When a device appears, the device wrapper is attached to it,
 * which extends the chain to device events.
 */
using QuareNex.Device;
using QuareNex.Logging;
using QuareNex.Service;
using QuareNex.Wrapper.Helpers;
using QuareNex.Wrapper.Interfaces;
using LEGODeviceUnitySDK;
using System;


namespace QuareNex.Wrapper.Wrapper
{
  internal partial class DeviceManagerWrapper : IDeviceManagerWrapperImpl, IDeviceManagerWrapper, IDisposable, IDeviceManagerDelegate
  {
    private IDeviceManager wrappedManager;
    private readonly WrapperSerialization wrapperSerialization;

    private const string Tag = "DeviceManagerWrapper";

    public IDeviceWrapperImpl DeviceWrapper { get; set; }

    public ILEGODeviceManagerNativeDelegate UnityDeviceManagerDelegate { get; set; }

    public DeviceManagerWrapper(IDeviceManager manager, WrapperSerialization serialization)
    {
      wrappedManager = manager;
      wrapperSerialization = serialization;

      // Subscribes at construction; until the engine delegate is set, MethodOf yields null and
      // forwarded events are dropped.
      manager.AddDelegate(this);
    }

    internal DeviceManagerWrapper(String portName) : this(new DeviceManager(portName), new WrapperSerialization())
    {
    }

    public void Dispose()
    {
      // The null check makes repeated Dispose calls harmless, and the delegate is removed before
      // the manager is disposed.
      if (wrappedManager != null)
      {
        wrappedManager.RemoveDelegate(this);
        ((IDisposable) wrappedManager).Dispose();
        wrappedManager = null;
      }
    }

    public void Scan()
    {
      wrappedManager.Scan();
    }

    public void StopScanning()
    {
      wrappedManager.StopScanning();
    }

    public void ConnectToDevice(String deviceID)
    {
      IDevice device = FindDevice(deviceID);
      if (device != null)
      {
        wrappedManager.ConnectToDevice(device);
      }
    }

    public void DisconnectDevice(String deviceID)
    {
      IDevice device = FindDevice(deviceID);
      if (device != null)
      {
        wrappedManager.CancelDeviceConnection(device);
      }
    }

    public String AllDevices()
    {
      return wrapperSerialization.ConvertToJSONString(wrapperSerialization.SerializeDevices(wrappedManager.AllDevices));
    }

    public IDevice FindDevice(String deviceID)
    {
      // Takes the first device whose DeviceId equals the ID exactly. A miss logs a warning and
      // returns null, and every caller shown then skips its action.
      IDevice device = wrappedManager.AllDevices.Find(d => d.DeviceId == deviceID);
      if (device == null)
      {
        SdkLogger.W(Tag, String.Format("Device not found: {0}", deviceID));
      }
      return device;
    }

    public IService FindService(String deviceID, String connectID)
    {
      IDevice device = FindDevice(deviceID);
      if (device == null)
      {
        return null;
      }

      int serviceConnectID;
      // The device is looked up first, so an unknown device returns null even for a malformed ID.
      // For a known device, "3" matches ConnectId 3, while "x" throws ArgumentException.
      if (!Int32.TryParse(connectID, out serviceConnectID))
      {
        throw new ArgumentException(String.Format("Invalid service connect ID: {0}", connectID));
      }

      IService service = device.Services.Find(s => s.ConnectInfo.ConnectId == serviceConnectID);
      if (service == null)
      {
        SdkLogger.W(Tag, String.Format("Service not found for device {0}: {1}", deviceID, connectID));
      }
      return service;
    }

    public void ApproveUnpair(String deviceID, Boolean approve)
    {
    }

    /// <summary>
    /// Makes DeviceWrapper the device's delegate, so the device's events reach the engine.
    /// </summary>
    public void DeviceDidAppear(IDevice device)
    {
      device.AddDelegate(DeviceWrapper);
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceManagerDelegate, d => d.DeviceDidAppear), device);
    }

    public void DeviceDidChangeState(IDevice device)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceManagerDelegate, d => d.DeviceDidChangeState), device);
    }

    private void InvokeUnityMethod(Action<string> method, IDevice device)
    {
      var data = wrapperSerialization.SerializeDevice(device);
      UnityInvoker.InvokeUnityMethod(method, wrapperSerialization.ConvertToJSONString(data));
    }
  }
}
