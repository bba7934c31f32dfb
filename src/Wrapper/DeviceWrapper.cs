/*
 * Turns each device's events into JSON calls on the engine's device delegate, and applies name
 * changes the engine requests. Device lookups go through the shared manager wrapper, so an unknown
 * ID leaves the device untouched after a logged warning. Each callback picks its method from
 * UnityDeviceDelegate with UnityInvoker.MethodOf. It then serializes its arguments into a
 * dictionary and sends the JSON through the static dispatcher. When a service is added, the
 * service wrapper is attached to it first, so that service's own events then flow through that
 * wrapper.
 */
using QuareNex.Device;
using QuareNex.Generic;
using QuareNex.Service;
using QuareNex.Wrapper.Helpers;
using QuareNex.Wrapper.Interfaces;
using LEGODeviceUnitySDK;
using System;
using System.Collections.Generic;


namespace QuareNex.Wrapper.Wrapper
{
  internal partial class DeviceWrapper : IDeviceWrapperImpl, IDeviceWrapper, IDeviceDelegate
  {
    /// <summary>
    /// Set by the QuareNex constructor after construction; DidAddService attaches whatever value it
    /// holds at that moment.
    /// </summary>
    public IServiceWrapperImpl ServiceWrapper { get; set; }

    /// <summary>
    /// While this is null, MethodOf yields null and every device event is dropped without error.
    /// </summary>
    public ILEGODeviceNativeDelegate UnityDeviceDelegate { get; set; }

    #region Member variables

    private readonly IDeviceManagerWrapperImpl deviceManagerWrapper;
    private readonly WrapperSerialization wrapperSerialization;
    #endregion

    #region Constructors

    public DeviceWrapper(IDeviceManagerWrapperImpl managerWrapper, WrapperSerialization serialization)
    {
      deviceManagerWrapper = managerWrapper;
      wrapperSerialization = serialization;
    }

    internal DeviceWrapper(DeviceManagerWrapper managerWrapper) : this(managerWrapper, new WrapperSerialization())
    {
    }
    #endregion

    #region IDeviceWrapper Implementation
    public void ChangeDeviceName(String deviceID, String deviceName)
    {
      IDevice device = deviceManagerWrapper.FindDevice(deviceID);
      if (device != null)
      {
        device.Name = deviceName;
      }
    }
    #endregion

    #region IDeviceDelegate Implementation

    public void DidChangeName(IDevice device, String oldName, String newName)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceDelegate, d => d.DidChangeName), wrapperSerialization.SerializeDeviceNameChange(device, oldName, newName));
    }

    public void DidChangeButtonState(IDevice device, bool pressed)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceDelegate, d => d.DidChangeButtonState), wrapperSerialization.SerializeDeviceButtonStateChange(device, pressed));
    }

    public void DidUpdateBatteryLevel(IDevice device, int level)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceDelegate, d => d.DidUpdateBatteryLevel), wrapperSerialization.SerializeDeviceBatteryLevel(device, level));
    }

    public void DidUpdateLowVoltageState(IDevice device, bool lowVoltage)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceDelegate, d => d.DidUpdateLowVoltageState), wrapperSerialization.SerializeDeviceLowVoltageState(device, lowVoltage));
    }

    /// <summary>
    /// Makes ServiceWrapper the service's delegate, so the service's events reach the engine.
    /// </summary>
    public void DidAddService(IDevice device, IService service)
    {
      service.AddDelegate(ServiceWrapper);
      // An added service is serialized with SerializeServiceWithData, whereas removal uses
      // SerializeService.
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceDelegate, d => d.DidAddService), wrapperSerialization.SerializeServiceWithData(service));
    }

    public void DidRemoveService(IDevice device, IService service)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceDelegate, d => d.DidRemoveService), wrapperSerialization.SerializeService(service));
    }

    public void DidReceiveError(IDevice device, SdkError error)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityDeviceDelegate, d => d.DidReceiveError), wrapperSerialization.SerializeDeviceError(device, error));
    }

    private void InvokeUnityMethod(Action<string> method, Dictionary<string, object> dataDictionary)
    {
      // The dictionary becomes one JSON string per event before dispatch.
      UnityInvoker.InvokeUnityMethod(method, wrapperSerialization.ConvertToJSONString(dataDictionary));
    }
    #endregion
  }
}
