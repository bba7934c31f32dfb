/*
 * An X and Y tilt angle pair, fixed at construction by private setters.
 */
namespace QuareNex.Service.Data
{
  public class TiltSensorAngle
  {
    public TiltSensorAngle(float x, float y)
    {
      X = x;
      Y = y;
    }

    public float X { get; private set; }

    public float Y { get; private set; }
  }
}
