using System;
using QuareNex.Device;
using QuareNex.IO;

namespace QuareNex.Service
{
  public interface IService
  {
    IDevice Device { get; }

    ConnectInfo ConnectInfo { get; }

    String ServiceName { get; }

    /// <summary>
    /// Sent to the hub when the service is attached; null when the service has none.
    /// </summary>
    InputFormat DefaultInputFormat { get; }

    /// <summary>
    /// The format the hub last confirmed; null until it confirms one.
    /// </summary>
    InputFormat InputFormat { get; }

    bool IsInternalService { get; }

    void UpdateInputFormat(InputFormat inputFormat);

    /// <summary>
    /// 1, 2 or 4 bytes, little-endian, signed; any other length throws ArgumentException.
    /// </summary>
    int IntegerFromData(byte[] data);

    /// <summary>
    /// 4 bytes, a little-endian float; any other length throws ArgumentException.
    /// </summary>
    float FloatFromData(byte[] data);

    void AddDelegate(IServiceDelegate serviceDelegate);
  }

  public interface IServiceDelegate
  {
    void DidUpdateValueData(IService service, byte[] oldValue, byte[] newValue);

    void DidUpdateInputFormat(IService service, InputFormat oldFormat, InputFormat newFormat);
  }
}
