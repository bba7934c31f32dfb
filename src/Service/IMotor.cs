/*
 * A motor that runs in a direction at a power, brakes or drifts, exposing its power and direction.
 */
namespace QuareNex.Service
{
  public enum MotorDirection
  {
    Drifting,
    Left,
    Right,
    Braking
  }

  public interface IMotor : IService
  {
    int Power { get; }

    MotorDirection Direction { get; }

    void RunInDirection(MotorDirection direction, int power);

    void Brake();

    void Drift();
  }
}
