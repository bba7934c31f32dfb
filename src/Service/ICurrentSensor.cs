/*
 * A service reporting current in milliamps, and a delegate callback that receives the sensor and
 * its value.
 */
namespace QuareNex.Service
{
  public interface ICurrentSensor : IService
  {
    float MilliAmp { get; }
  }

  public interface ICurrentSensorDelegate : IServiceDelegate
  {
    void DidUpdateMilliAmp(ICurrentSensor sensor, float milliAmp);
  }
}
