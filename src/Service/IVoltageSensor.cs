/*
 * A service reporting voltage in millivolts, and a delegate callback receiving the sensor and its
 * value.
 */
namespace QuareNex.Service
{
  public interface IVoltageSensor : IService
  {
    float MilliVolts { get; }
  }

  public interface IVoltageSensorDelegate : IServiceDelegate
  {
    void DidUpdateMilliVolts(IVoltageSensor sensor, float milliVolts);
  }
}
