/*
 * Base for every IO on a hub. It keeps the IO's confirmed and default input formats and its last
 * raw value, sends INPUT and OUTPUT lines through its device, and turns VALUE data into typed
 * readings. BluetoothDevice calls Create on ATTACHED, HandleFormat on FORMAT and HandleValue on
 * VALUE. HandleValue reports the raw bytes and then calls DecodeValue, which subclasses override.
 * A mode change only sends a request, and InputFormat changes when the hub's FORMAT line comes
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareNex.Device;
using QuareNex.IO;
using QuareNex.Service;
using QuareNex.Utils;

namespace QuareNex.Bluetooth.Services
{
  /// <summary>
  /// What every IO attached to a hub shares: its input format, the values it reports and the
  /// OUTPUT lines it sends.
  /// </summary>
  public abstract class BluetoothService : IService
  {
    private readonly BluetoothDevice device;
    private readonly List<IServiceDelegate> delegates = new List<IServiceDelegate>();
    /// <summary>
    /// Null until the first VALUE line, so the first DidUpdateValueData gets null as its old data.
    /// </summary>
    private byte[] valueData;

    protected BluetoothService(BluetoothDevice device, ConnectInfo connectInfo)
    {
      this.device = device;
      ConnectInfo = connectInfo;
    }

    public IDevice Device
    {
      get { return device; }
    }

    public ConnectInfo ConnectInfo { get; private set; }

    public String ServiceName
    {
      get { return ConnectInfo.Type.ToString(); }
    }

    public InputFormat DefaultInputFormat { get; private set; }

    public InputFormat InputFormat { get; private set; }

    public bool IsInternalService { get; protected set; }

    /// <summary>
    /// The mode of the format the hub confirmed, or of the default one until it confirms one.
    /// </summary>
    protected int Mode
    {
      get { return (InputFormat ?? DefaultInputFormat).Mode; }
      set
      {
        var format = InputFormat ?? DefaultInputFormat;
        // Copies the other settings from the current or default format and sends the new mode.
        // Nothing local changes until the hub confirms.
        UpdateInputFormat(InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, value,
          format.DeltaInterval, format.Unit, format.NotificationsEnabled));
      }
    }

    /// <summary>
    /// The hub answers with the format it takes, which then becomes InputFormat.
    /// </summary>
    public void UpdateInputFormat(InputFormat inputFormat)
    {
      // For connect ID 1 on a tilt sensor with mode 0, interval 1, unit Unknown and notifications
      // on, the arguments are "1 2 0 1 0 1".
      device.Send("INPUT", String.Format("{0} {1} {2} {3} {4} {5}", inputFormat.ConnectId, inputFormat.TypeId,
        inputFormat.Mode, inputFormat.DeltaInterval, (int)inputFormat.Unit, inputFormat.NotificationsEnabled ? 1 : 0));
    }

    public int IntegerFromData(byte[] data)
    {
      // Values are read as little-endian and signed: one byte 0xFF gives -1, two bytes FE FF give
      // -2, and four bytes are combined whole; any other length throws.
      switch (data.Length)
      {
        case 1:
          return (sbyte)data[0];
        case 2:
          return (short)(data[0] | data[1] << 8);
        case 4:
          return data[0] | data[1] << 8 | data[2] << 16 | data[3] << 24;
      }
      throw new ArgumentException(String.Format("Cannot read an integer from {0} bytes", data.Length));
    }

    public float FloatFromData(byte[] data)
    {
      if (data.Length != 4)
      {
        throw new ArgumentException(String.Format("Cannot read a float from {0} bytes", data.Length));
      }
      // Reinterprets the four bytes as an IEEE single: 00 00 80 3F becomes the integer 0x3F800000
      // and then 1.0.
      return BitConverter.ToSingle(BitConverter.GetBytes(IntegerFromData(data)), 0);
    }

    public void AddDelegate(IServiceDelegate serviceDelegate)
    {
      delegates.Add(serviceDelegate);
    }

    internal static BluetoothService Create(BluetoothDevice device, ConnectInfo connectInfo)
    {
      // Unknown type numbers throw, so BluetoothDevice adds no service for them.
      switch (connectInfo.Type)
      {
        case IOType.Motor:
          return new BluetoothMotor(device, connectInfo);
        case IOType.TiltSensor:
          return new BluetoothTiltSensor(device, connectInfo);
        case IOType.MotionSensor:
          return new BluetoothMotionSensor(device, connectInfo);
        case IOType.RgbLight:
          return new BluetoothRgbLight(device, connectInfo);
        case IOType.PiezoTonePlayer:
          return new BluetoothPiezoTonePlayer(device, connectInfo);
        case IOType.VoltageSensor:
          return new BluetoothVoltageSensor(device, connectInfo);
        case IOType.CurrentSensor:
          return new BluetoothCurrentSensor(device, connectInfo);
      }
      throw new ArgumentException(String.Format("Unknown IO type {0}", (int)connectInfo.Type));
    }

    internal void HandleFormat(InputFormat newFormat)
    {
      var oldFormat = InputFormat;
      // The format is replaced before delegates are notified, so a delegate reading Mode sees the
      // new value.
      InputFormat = newFormat;
      Notify<IServiceDelegate>(d => d.DidUpdateInputFormat(this, oldFormat, newFormat));
    }

    internal void HandleValue(byte[] data)
    {
      var oldData = valueData;
      valueData = data;
      // Raw data goes to delegates before DecodeValue updates the typed reading.
      Notify<IServiceDelegate>(d => d.DidUpdateValueData(this, oldData, data));
      DecodeValue(data);
    }

    protected virtual void DecodeValue(byte[] data)
    {
    }

    protected void SetDefaultInputFormat(int mode, InputFormatUnit unit, bool notificationsEnabled)
    {
      // Default formats use a delta interval of 1 and count as unconfirmed until the hub sends
      // FORMAT.
      DefaultInputFormat = InputFormat.InputFormatWithConnectId(ConnectInfo.ConnectId, ConnectInfo.Type, mode, 1, unit, notificationsEnabled);
    }

    protected void WriteOutput(params byte[] data)
    {
      // Each OUTPUT line carries the connect ID followed by the given bytes in hex.
      device.Send("OUTPUT", String.Format("{0} {1}", ConnectInfo.ConnectId, HexConverter.ToHex(data)));
    }

    /// <summary>
    /// Calls each delegate that takes this kind of event.
    /// </summary>
    protected void Notify<T>(Action<T> call)
    {
      // Iterating a copied, filtered list lets a delegate add delegates during the call without
      // breaking the loop.
      foreach (var serviceDelegate in delegates.OfType<T>().ToList())
      {
        call(serviceDelegate);
      }
    }
  }
}
