/*
 * A sensor whose mode picks what it reports, a distance in Detect or a count in Count; delegates
 * get old and new distance, or only the new count.
 */
namespace QuareNex.Service
{
  public enum MotionSensorMode
  {
    Detect,
    Count
  }

  public interface IMotionSensor : IService
  {
    MotionSensorMode MotionSensorMode { get; set; }

    float Distance { get; }

    int Count { get; }
  }

  public interface IMotionSensorDelegate : IServiceDelegate
  {
    void DidUpdateDistance(IMotionSensor sensor, float oldDistance, float newDistance);

    void DidUpdateCount(IMotionSensor sensor, int count);
  }
}
