/*
 * A tilt sensor whose mode picks what it reads: Angle fills Angle, Tilt fills Direction and Crash
 * fills Crash. Each reading has its own delegate callback with old and new values.
 */
using QuareNex.Service.Data;

namespace QuareNex.Service
{
  public enum TiltSensorMode
  {
    Angle,
    Tilt,
    Crash
  }

  /// <summary>
  /// In Tilt mode the reading is this enum's ordinal, so a value of 3 maps to Left.
  /// </summary>
  public enum TiltSensorDirection
  {
    Neutral,
    Backward,
    Right,
    Left,
    Forward
  }

  public interface ITiltSensor : IService
  {
    TiltSensorMode TiltSensorMode { get; set; }

    TiltSensorDirection Direction { get; }

    TiltSensorAngle Angle { get; }

    TiltSensorCrash Crash { get; }
  }

  public interface ITiltSensorDelegate : IServiceDelegate
  {
    void DidUpdateDirection(ITiltSensor sensor, TiltSensorDirection oldDirection, TiltSensorDirection newDirection);

    void DidUpdateAngle(ITiltSensor sensor, TiltSensorAngle oldAngle, TiltSensorAngle newAngle);

    void DidUpdateCrash(ITiltSensor sensor, TiltSensorCrash oldCrash, TiltSensorCrash newCrash);
  }
}
