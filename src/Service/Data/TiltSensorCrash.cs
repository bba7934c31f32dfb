/*
 * Three integer crash readings, X, Y and Z, fixed at construction by private setters.
 */
namespace QuareNex.Service.Data
{
  public class TiltSensorCrash
  {
    public TiltSensorCrash(int x, int y, int z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public int X { get; private set; }

    public int Y { get; private set; }

    public int Z { get; private set; }
  }
}
