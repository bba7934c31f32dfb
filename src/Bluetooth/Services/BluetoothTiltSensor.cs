/*
 * Tilt sensor that starts in Angle mode with notifications on. It decodes each VALUE into one of
 * three readings according to the current mode, and keeps the previous reading for the delegate
 * call.
 */
using QuareNex.IO;
using QuareNex.Service;
using QuareNex.Service.Data;

namespace QuareNex.Bluetooth.Services
{
  /// <summary>
  /// Reads its value by mode: Angle two signed bytes (X, Y), Tilt one byte (the direction), Crash
  /// three bytes (X, Y, Z).
  /// </summary>
  public class BluetoothTiltSensor : BluetoothService, ITiltSensor
  {
    internal BluetoothTiltSensor(BluetoothDevice device, ConnectInfo connectInfo) : base(device, connectInfo)
    {
      SetDefaultInputFormat((int)TiltSensorMode.Angle, InputFormatUnit.Unknown, true);
      // Angle and Crash start at zero so the first update has an old value; Direction starts at
      // the enum's zero value.
      Angle = new TiltSensorAngle(0, 0);
      Crash = new TiltSensorCrash(0, 0, 0);
    }

    public TiltSensorMode TiltSensorMode
    {
      get { return (TiltSensorMode)Mode; }
      set { Mode = (int)value; }
    }

    public TiltSensorDirection Direction { get; private set; }

    public TiltSensorAngle Angle { get; private set; }

    public TiltSensorCrash Crash { get; private set; }

    protected override void DecodeValue(byte[] data)
    {
      // In any other mode, only the raw DidUpdateValueData call from HandleValue happens.
      switch (TiltSensorMode)
      {
        case TiltSensorMode.Angle:
          var oldAngle = Angle;
          // Each byte is signed, so 0xF6 gives -10.
          Angle = new TiltSensorAngle((sbyte)data[0], (sbyte)data[1]);
          Notify<ITiltSensorDelegate>(d => d.DidUpdateAngle(this, oldAngle, Angle));
          break;
        case TiltSensorMode.Tilt:
          var oldDirection = Direction;
          // The byte is cast straight to the enum without a range check.
          Direction = (TiltSensorDirection)data[0];
          Notify<ITiltSensorDelegate>(d => d.DidUpdateDirection(this, oldDirection, Direction));
          break;
        case TiltSensorMode.Crash:
          var oldCrash = Crash;
          // Crash bytes are unsigned, so 0xF6 gives 246.
          Crash = new TiltSensorCrash(data[0], data[1], data[2]);
          Notify<ITiltSensorDelegate>(d => d.DidUpdateCrash(this, oldCrash, Crash));
          break;
      }
    }
  }
}
