using QuareNex.IO;
using QuareNex.Service;

namespace QuareNex.Bluetooth.Services
{
  /// <summary>
  /// Sends its power as one signed byte: positive to the right, negative to the left; 7F brakes.
  /// </summary>
  public class BluetoothMotor : BluetoothService, IMotor
  {
    internal BluetoothMotor(BluetoothDevice device, ConnectInfo connectInfo) : base(device, connectInfo)
    {
    }

    public int Power { get; private set; }

    public MotorDirection Direction { get; private set; }

    public void RunInDirection(MotorDirection direction, int power)
    {
      Output(direction, power, (byte)(direction == MotorDirection.Left ? -power : power));
    }

    public void Brake()
    {
      Output(MotorDirection.Braking, 0, 0x7F);
    }

    public void Drift()
    {
      Output(MotorDirection.Drifting, 0, 0);
    }

    private void Output(MotorDirection direction, int power, byte value)
    {
      Direction = direction;
      Power = power;
      WriteOutput(value);
    }
  }
}
