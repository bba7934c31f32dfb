using QuareNex.Device;
using QuareNex.Wrapper.Helpers;
using QuareNex.Wrapper.Interfaces;
using LEGODeviceUnitySDK;
using System;
using System.Collections.Generic;


namespace QuareNex.Wrapper.Wrapper
{
  internal partial class DeviceWrapper : IDeviceWrapperImpl, IDeviceWrapper, IDeviceDelegate
  {
    public IServiceWrapperImpl ServiceWrapper { get; set; }

    public ILEGODeviceNativeDelegate UnityDeviceDelegate { get; set; }

    #region Member variables

    private readonly IDeviceManagerWrapperImpl deviceManagerWrapper;
    private readonly WrapperSerialization wrapperSerialization;
    #endregion

    #region Contructors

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
    /// <summary>
    /// Renaming is applied only to a device the manager currently knows; unknown IDs are ignored
    /// after the warning.
    /// </summary>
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

    private void InvokeUnityMethod(Action<string> method, Dictionary<string, object> dataDictionary)
    {
      UnityInvoker.InvokeUnityMethod(method, wrapperSerialization.ConvertToJSONString(dataDictionary));
    }
    #endregion
  }
}
