/*
 * Keeps one hub's state and its attached IOs, turning each line the manager forwards into a state
 * change, a service change or a call on a service, and sending commands back through the manager.
 * The manager passes the whole split line: fields[0] is the command, fields[1] the device ID and
 * fields[2] onward the arguments. Services are created on ATTACHED and found again by connect ID
 * for DETACHED, FORMAT and VALUE. Delegates are told of each change after the state is updated.
 */
using System;
using System.Collections.Generic;
using QuareNex.Bluetooth.Services;
using QuareNex.Device;
using QuareNex.Generic;
using QuareNex.IO;
using QuareNex.Service;
using QuareNex.Utils;

namespace QuareNex.Bluetooth
{
  /// <summary>
  /// A hub seen on the port. Its delegates are called on the manager's reader thread.
  /// </summary>
  public class BluetoothDevice : IDevice
  {
    private readonly DeviceManager manager;
    private readonly List<IDeviceDelegate> delegates = new List<IDeviceDelegate>();
    private String name;

    /// <summary>
    /// Services starts empty, and DeviceInfo stays null until the manager handles a CONNECTED line.
    /// </summary>
    internal BluetoothDevice(DeviceManager manager, String deviceId, Category category, SupportedFunctions supportedFunctions, int networkId, String name)
    {
      this.manager = manager;
      this.name = name;
      DeviceId = deviceId;
      Category = category;
      SupportedFunctions = supportedFunctions;
      LastConnectedNetworkId = networkId;
      Services = new List<IService>();
    }

    public String DeviceId { get; private set; }

    public String Name
    {
      get { return name; }
      // The local name changes and delegates hear of it as soon as the NAME line is sent, without
      // waiting for any answer from the hub.
      set
      {
        var oldName = name;
        name = value;
        Send("NAME", value);
        Notify(d => d.DidChangeName(this, oldName, value));
      }
    }

    public DeviceInfo DeviceInfo { get; internal set; }

    public bool ButtonPressed { get; private set; }

    public int BatteryLevel { get; private set; }

    public ConnectState ConnectState { get; internal set; }

    public Category Category { get; private set; }

    public SupportedFunctions SupportedFunctions { get; private set; }

    public int LastConnectedNetworkId { get; private set; }

    public List<IService> Services { get; private set; }

    public void AddDelegate(IDeviceDelegate deviceDelegate)
    {
      delegates.Add(deviceDelegate);
    }

    internal void Send(String command, String arguments)
    {
      // Command NAME with arguments "Kitchen" on device "A1" sends "NAME A1 Kitchen".
      manager.Send(String.Format("{0} {1} {2}", command, DeviceId, arguments));
    }

    internal void RemoveAllServices()
    {
      // Iterates a copy because RemoveService removes from Services; each removal notifies
      // delegates.
      foreach (var service in Services.ToArray())
      {
        RemoveService(service);
      }
    }

    /// <summary>
    /// Handles a hub line for this device that the manager does not handle itself.
    /// </summary>
    internal void HandleLine(String[] fields)
    {
      switch (fields[0])
      {
        case "ATTACHED":
          // ATTACHED fields: connect ID, hub index, IO type number, then hardware and firmware
          // versions.
          AddService(new ConnectInfo
          {
            ConnectId = Int32.Parse(fields[2]),
            HubIndex = Int32.Parse(fields[3]),
            Type = (IOType)Int32.Parse(fields[4]),
            HardwareVersion = new Revision(fields[5]),
            FirmwareVersion = new Revision(fields[6])
          });
          break;
        case "DETACHED":
          RemoveService(FindService(fields[2]));
          break;
        case "FORMAT":
          // FORMAT fields: connect ID, type, mode, delta interval, unit number and notifications
          // flag, with the hub's revision in field 8.
          var format = InputFormat.InputFormatWithConnectId(Int32.Parse(fields[2]), (IOType)Int32.Parse(fields[3]),
            Int32.Parse(fields[4]), UInt32.Parse(fields[5]), (InputFormatUnit)Int32.Parse(fields[6]), fields[7] == "1");
          format.Revision = Int32.Parse(fields[8]);
          FindService(fields[2]).HandleFormat(format);
          break;
        case "VALUE":
          FindService(fields[2]).HandleValue(HexConverter.FromHex(fields[3]));
          break;
        case "BUTTON":
          ButtonPressed = fields[2] == "1";
          Notify(d => d.DidChangeButtonState(this, ButtonPressed));
          break;
        case "BATTERY":
          BatteryLevel = Int32.Parse(fields[2]);
          Notify(d => d.DidUpdateBatteryLevel(this, BatteryLevel));
          break;
        case "LOWVOLTAGE":
          Notify(d => d.DidUpdateLowVoltageState(this, fields[2] == "1"));
          break;
        case "ERROR":
          // The message is every field from 2 on, rejoined with spaces.
          Notify(d => d.DidReceiveError(this, new SdkError(DeviceManager.Rest(fields, 2))));
          break;
        default:
          // Exceptions thrown here reach the manager's reader loop, which logs the line and skips
          // it.
          throw new ArgumentException(String.Format("Unknown message {0}", fields[0]));
      }
    }

    private void AddService(ConnectInfo connectInfo)
    {
      // Create throws for an unknown IO type before anything is added.
      var service = BluetoothService.Create(this, connectInfo);
      Services.Add(service);
      Notify(d => d.DidAddService(this, service));
      // Delegates hear of the service before its default format is sent, so they can attach to it
      // before any FORMAT or VALUE line for it is handled.
      if (service.DefaultInputFormat != null)
      {
        service.UpdateInputFormat(service.DefaultInputFormat);
      }
    }

    private void RemoveService(IService service)
    {
      Services.Remove(service);
      Notify(d => d.DidRemoveService(this, service));
    }

    private void Notify(Action<IDeviceDelegate> call)
    {
      foreach (var deviceDelegate in delegates.ToArray())
      {
        call(deviceDelegate);
      }
    }

    private BluetoothService FindService(String connectId)
    {
      // The connect ID is parsed on each comparison, so a non-numeric ID throws FormatException.
      // AddService adds only BluetoothService objects, which the cast below relies on.
      var service = Services.Find(s => s.ConnectInfo.ConnectId == Int32.Parse(connectId));
      if (service == null)
      {
        throw new ArgumentException(String.Format("Unknown connect ID {0}", connectId));
      }
      return (BluetoothService)service;
    }
  }
}
