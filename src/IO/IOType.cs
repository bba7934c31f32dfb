namespace QuareNex.IO
{
  /// <summary>
  /// The type number an ATTACHED line carries.
  /// </summary>
  public enum IOType
  {
    Motor = 1,
    TiltSensor,
    MotionSensor,
    RgbLight,
    PiezoTonePlayer,
    VoltageSensor,
    CurrentSensor
  }
}
