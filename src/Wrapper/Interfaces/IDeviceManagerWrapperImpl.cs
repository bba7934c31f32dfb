/*
 * Looks up a device by its ID, and a service by device ID plus connect ID.
 */
using System;
using QuareNex.Device;
using QuareNex.Service;

namespace QuareNex.Wrapper.Interfaces
{
  public interface IDeviceManagerWrapperImpl
  {
    IDevice FindDevice(String deviceID);

    IService FindService(String deviceID, String connectID);
  }
}
