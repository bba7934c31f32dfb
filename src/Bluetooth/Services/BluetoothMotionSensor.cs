/*
 * Motion sensor that decodes each VALUE by its current mode, starting in Detect mode with
 * notifications on.
 */
using QuareNex.IO;
using QuareNex.Service;

namespace QuareNex.Bluetooth.Services
{
  /// <summary>
  /// Reads one byte of distance in Detect mode and a four-byte count in Count mode.
  /// </summary>
  public class BluetoothMotionSensor : BluetoothService, IMotionSensor
  {
    internal BluetoothMotionSensor(BluetoothDevice device, ConnectInfo connectInfo) : base(device, connectInfo)
    {
      SetDefaultInputFormat((int)MotionSensorMode.Detect, InputFormatUnit.Unknown, true);
    }

    public MotionSensorMode MotionSensorMode
    {
      get { return (MotionSensorMode)Mode; }
      set { Mode = (int)value; }
    }

    public float Distance { get; private set; }

    public int Count { get; private set; }

    protected override void DecodeValue(byte[] data)
    {
      if (MotionSensorMode == MotionSensorMode.Count)
      {
        // The count must be 1, 2 or 4 bytes and is read as a signed value.
        Count = IntegerFromData(data);
        Notify<IMotionSensorDelegate>(d => d.DidUpdateCount(this, Count));
      }
      else
      {
        var oldDistance = Distance;
        // Only the first byte is read, unsigned, so 0xC8 gives 200.
        Distance = data[0];
        Notify<IMotionSensorDelegate>(d => d.DidUpdateDistance(this, oldDistance, Distance));
      }
    }
  }
}
