/*
 * A device wrapper contract that only inherits the device delegate callbacks.
 */
using QuareNex.Device;

namespace QuareNex.Wrapper.Interfaces
{
  public interface IDeviceWrapperImpl : IDeviceDelegate
  {
  }
}
