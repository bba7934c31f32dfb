/*
 * Internal current sensor that asks by default for mode 0 in millivolts-milliamps with
 * notifications on, and reads each value as a four-byte float.
 */
using QuareNex.IO;
using QuareNex.Service;

namespace QuareNex.Bluetooth.Services
{
  public class BluetoothCurrentSensor : BluetoothService, ICurrentSensor
  {
    internal BluetoothCurrentSensor(BluetoothDevice device, ConnectInfo connectInfo) : base(device, connectInfo)
    {
      IsInternalService = true;
      SetDefaultInputFormat(0, InputFormatUnit.MillivoltsMilliamps, true);
    }

    public float MilliAmp { get; private set; }

    protected override void DecodeValue(byte[] data)
    {
      // Other lengths throw, and the manager logs and skips the line.
      MilliAmp = FloatFromData(data);
      Notify<ICurrentSensorDelegate>(d => d.DidUpdateMilliAmp(this, MilliAmp));
    }
  }
}
