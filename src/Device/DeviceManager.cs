/*
 * Opens the serial port, starts a reader thread and keeps the list of every hub announced by a
 * DEVICE line. Commands go out through Send, which device and service objects also use. Incoming
 * lines are split on spaces and routed: DEVICE, CONNECTED and DISCONNECTED are handled here, and
 * every other line goes to the device named in its second field. A failing line is logged and
 * skipped, and the reader stops once a read fails, as it does after Dispose closes the port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using QuareNex.Bluetooth;
using QuareNex.Generic;
using QuareNex.Logging;

namespace QuareNex.Device
{
  /// <summary>
  /// Talks to the hubs' radio adapter on a serial port, one text line per message. Hub lines are
  /// read on a background thread, and every delegate is called on it.
  /// </summary>
  public class DeviceManager : IDeviceManager, IDisposable
  {
    private const string Tag = "DeviceManager";

    private readonly SerialPort port;
    private readonly List<IDeviceManagerDelegate> delegates = new List<IDeviceManagerDelegate>();

    public List<IDevice> AllDevices { get; private set; }

    public DeviceManager(string portName)
    {
      AllDevices = new List<IDevice>();
      // Lines end with a single newline in both directions; Open throws if the port cannot be
      // opened, before any thread starts.
      port = new SerialPort(portName) { NewLine = "\n" };
      port.Open();
      // The thread is a background thread, so the reader does not keep the process alive.
      new Thread(ReadLines) { IsBackground = true }.Start();
    }

    public void AddDelegate(IDeviceManagerDelegate managerDelegate)
    {
      delegates.Add(managerDelegate);
    }

    public void RemoveDelegate(IDeviceManagerDelegate managerDelegate)
    {
      delegates.Remove(managerDelegate);
    }

    public void Scan()
    {
      Send("SCAN");
    }

    public void StopScanning()
    {
      Send("STOP");
    }

    public void ConnectToDevice(IDevice device)
    {
      // The state becomes Connecting locally before the command is sent; Connected or Disconnected
      // comes from the hub's later line.
      ChangeState((BluetoothDevice)device, ConnectState.Connecting);
      Send("CONNECT " + device.DeviceId);
    }

    public void CancelDeviceConnection(IDevice device)
    {
      // The state is left as it is until the hub sends DISCONNECTED.
      Send("DISCONNECT " + device.DeviceId);
    }

    public void Dispose()
    {
      port.Close();
    }

    internal void Send(String line)
    {
      SdkLogger.V(Tag, "-> " + line);
      // The lock keeps lines written from different threads, such as the engine thread and the
      // reader thread, from interleaving.
      lock (port)
      {
        port.WriteLine(line);
      }
    }

    /// <summary>
    /// The fields from start on, joined again: the last field of some lines is the rest of the line.
    /// </summary>
    internal static String Rest(String[] fields, int start)
    {
      // For the fields DEVICE A1 1 0 5 My Hub and a start of 5, this returns "My Hub".
      return String.Join(" ", fields, start, fields.Length - start);
    }

    private void ReadLines()
    {
      while (true)
      {
        String line;
        try
        {
          line = port.ReadLine();
        }
        catch (Exception)
        {
          // The port was closed by Dispose, or its other end went away.
          return;
        }
        SdkLogger.V(Tag, "<- " + line);
        try
        {
          // A line with fewer fields than its command needs throws, and is logged and skipped
          // below.
          HandleLine(line.Split(' '));
        }
        catch (Exception ex)
        {
          SdkLogger.E(Tag, String.Format("Skipped \"{0}\": {1}", line, ex.Message));
        }
      }
    }

    private void HandleLine(String[] fields)
    {
      // The device is looked up before the command is checked, so every line needs a second field.
      var device = (BluetoothDevice)AllDevices.Find(d => d.DeviceId == fields[1]);
      if (fields[0] == "DEVICE")
      {
        // A repeated DEVICE line for a known ID is ignored, even if its name differs.
        if (device == null)
        {
          device = new BluetoothDevice(this, fields[1], (Category)Int32.Parse(fields[2]),
            (SupportedFunctions)Int32.Parse(fields[3]), Int32.Parse(fields[4]), Rest(fields, 5));
          AllDevices.Add(device);
          foreach (var managerDelegate in delegates.ToArray())
          {
            managerDelegate.DeviceDidAppear(device);
          }
        }
        return;
      }
      if (device == null)
      {
        throw new ArgumentException(String.Format("Unknown device {0}", fields[1]));
      }
      switch (fields[0])
      {
        case "CONNECTED":
          // DeviceInfo is set before the state change, so delegates can read it when they are told
          // of Connected.
          device.DeviceInfo = new DeviceInfo
          {
            FirmwareRevision = new Revision(fields[2]),
            HardwareRevision = new Revision(fields[3]),
            SoftwareRevision = new Revision(fields[4]),
            ManufacturerName = Rest(fields, 5)
          };
          ChangeState(device, ConnectState.Connected);
          break;
        case "DISCONNECTED":
          // Services are removed first, each with its own DidRemoveService call, and then
          // delegates hear of Disconnected.
          device.RemoveAllServices();
          ChangeState(device, ConnectState.Disconnected);
          break;
        default:
          device.HandleLine(fields);
          break;
      }
    }

    private void ChangeState(BluetoothDevice device, ConnectState state)
    {
      device.ConnectState = state;
      // Iterating a copy lets a delegate remove itself during the call.
      foreach (var managerDelegate in delegates.ToArray())
      {
        managerDelegate.DeviceDidChangeState(device);
      }
    }
  }
}
