/*
 * A service wrapper contract that only inherits the service delegate callbacks.
 */
using QuareNex.Service;

namespace QuareNex.Wrapper.Interfaces
{
  public interface IServiceWrapperImpl : IServiceDelegate
  {
  }
}
