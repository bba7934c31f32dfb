/*
 * Device-level tests, each driving the plug-in through a HubSide. A test calls wrapper methods,
 * checks the protocol line sent, answers with hub lines, then checks the engine callbacks and log
 * that follow. They cover lifecycle, log filtering, scanning, connecting and disconnecting,
 * renaming, hub status lines, and the handling of bad calls and lines.
 */
using System;
using System.Linq;
using LEGODeviceUnitySDK;
using Newtonsoft.Json.Linq;
using QuareNex.Logging;
using Xunit;

namespace QuareNex.Tests
{
  public class ManagerTests
  {
    [Fact]
    public void StartsInitializedAndDisposesOnce()
    {
      using (var hub = new HubSide())
      {
        Assert.Equal(SDKStatus.Initialized, hub.App.Status);
        hub.App.Dispose();
        // A second Dispose must not throw, and afterwards the manager wrapper is null.
        hub.App.Dispose();
        Assert.Null(hub.App.DeviceManagerWrapper);
      }
    }

    [Fact]
    public void EngineLogFollowsTheLevel()
    {
      using (var hub = new HubSide())
      {
        // At Warn the not-found warning reaches the engine log, prefixed with the plug-in name,
        // level and tag.
        hub.App.LoggerWrapper.SetLogLevel((int)LoggerLevel.Warn);
        hub.App.DeviceManagerWrapper.ConnectToDevice("hub9");
        Assert.Contains("[QuareNex] Warn: DeviceManagerWrapper: Device not found: hub9", hub.Log);
        // At Error the rename of an unknown hub leaves no trace, so that message sits below Error.
        hub.App.LoggerWrapper.SetLogLevel((int)LoggerLevel.Error);
        hub.App.DeviceWrapper.ChangeDeviceName("hub8", "Name");
        Assert.DoesNotContain("hub8", hub.Log);
        // Verbose also logs every protocol line, outgoing as "->" and incoming as "<-".
        hub.App.LoggerWrapper.SetLogLevel((int)LoggerLevel.Verbose);
        hub.Appear();
        Assert.Contains("[QuareNex] Verbose: DeviceManager: -> SCAN", hub.Log);
        Assert.Contains("[QuareNex] Verbose: DeviceManager: <- DEVICE hub1 1 3 0 Hub One", hub.Log);
      }
    }

    [Fact]
    public void ScanListsTheHubsThatAppear()
    {
      using (var hub = new HubSide())
      {
        hub.App.DeviceManagerWrapper.Scan();
        hub.Expect("SCAN");
        // The name is the rest of the line, spaces included, so "Hub One" arrives whole.
        hub.Send("DEVICE hub1 1 3 0 Hub One");
        hub.Send("DEVICE hub2 1 3 0 Hub Two");
        Assert.Equal("Hub One", (string)hub.Next("DeviceDidAppear")["DeviceName"]);
        Assert.Equal("hub2", (string)hub.Next("DeviceDidAppear")["DeviceID"]);
        hub.App.DeviceManagerWrapper.StopScanning();
        hub.Expect("STOP");
        // AllDevices returns a JSON array, here in the order the hubs appeared.
        var all = JArray.Parse(hub.App.DeviceManagerWrapper.AllDevices());
        Assert.Equal(new[] { "hub1", "hub2" }, all.Select(d => (string)d["DeviceID"]));
      }
    }

    [Fact]
    public void ConnectAddsServicesAndDisconnectRemovesThem()
    {
      using (var hub = new HubSide())
      {
        hub.Appear();
        hub.App.DeviceManagerWrapper.ConnectToDevice("hub1");
        hub.Expect("CONNECT hub1");
        // ConnectedState becomes 1 once CONNECT is sent and 2 when CONNECTED arrives, and
        // DISCONNECTED later brings it back to 0.
        Assert.Equal(1, (int)hub.Next("DeviceDidChangeState")["ConnectedState"]);
        // The second of the three version fields is reported as HardwareRevision, and the rest of
        // the line, "The Maker", becomes the manufacturer name.
        hub.Send("CONNECTED hub1 1.0 2.0 3.0 The Maker");
        var connected = hub.Next("DeviceDidChangeState");
        Assert.Equal(2, (int)connected["ConnectedState"]);
        Assert.Equal("The Maker", (string)connected["DeviceInfo"]["ManufacturerName"]);
        Assert.Equal("2.0", (string)connected["DeviceInfo"]["HardwareRevision"]);

        // The last field becomes SoftwareRevision. The new service starts in mode 0, and the
        // plug-in sends its default INPUT line right after.
        hub.Send("ATTACHED hub1 2 1 2 4.0 5.0");
        var tilt = hub.Next("DidAddService");
        Assert.Equal("5.0", (string)tilt["ConnectInfo"]["SoftwareRevision"]);
        Assert.Equal(0, (int)tilt["ServiceData"]["TiltSensorMode"]);
        hub.Expect("INPUT hub1 2 2 0 1 0 1");

        hub.App.DeviceManagerWrapper.DisconnectDevice("hub1");
        hub.Expect("DISCONNECT hub1");
        hub.Send("DISCONNECTED hub1");
        // The attached service is removed before the device reports state 0.
        Assert.Equal(2, (int)hub.Next("DidRemoveService")["ConnectInfo"]["ConnectID"]);
        Assert.Equal(0, (int)hub.Next("DeviceDidChangeState")["ConnectedState"]);
      }
    }

    [Fact]
    public void RenameSendsTheNameAndReportsTheOldOne()
    {
      using (var hub = new HubSide())
      {
        hub.Appear();
        hub.App.DeviceWrapper.ChangeDeviceName("hub1", "My Hub");
        hub.Expect("NAME hub1 My Hub");
        var change = hub.Next("DidChangeName");
        Assert.Equal("Hub One", (string)change["OldDeviceName"]);
        Assert.Equal("My Hub", (string)change["DeviceName"]);
      }
    }

    [Fact]
    public void HubStatusLinesReachTheEngine()
    {
      using (var hub = new HubSide())
      {
        hub.Appear();
        hub.Send("BUTTON hub1 1");
        Assert.True((bool)hub.Next("DidChangeButtonState")["ButtonState"]);
        hub.Send("BATTERY hub1 80");
        Assert.Equal(80, (int)hub.Next("DidUpdateBatteryLevel")["BatteryLevel"]);
        hub.Send("LOWVOLTAGE hub1 1");
        Assert.True((bool)hub.Next("DidUpdateLowVoltageState")["LowVoltageState"]);
        hub.Send("ERROR hub1 Motor stalled");
        Assert.Equal("Motor stalled", (string)hub.Next("DidReceiveError")["Error"]);
      }
    }

    [Fact]
    public void BadCallsAndLinesAreRefusedOrLogged()
    {
      using (var hub = new HubSide())
      {
        // Connects a motor on 1 and an RGB light on 50, confirming the light's default format.
        hub.Connect(new[] { "ATTACHED hub1 1 0 1 1.0 1.0", "ATTACHED hub1 50 50 4 1.0 1.0" }, "INPUT hub1 50 4 0 1 0 0");
        var services = hub.App.ServiceWrapper;
        // A non-numeric connect ID throws ArgumentException, and running the light on 50 as a
        // motor throws InvalidCastException.
        Assert.Throws<ArgumentException>(() => services.Brake("hub1", "a"));
        Assert.Throws<InvalidCastException>(() => services.Run("hub1", "50", "2", "10"));

        // A non-numeric format field and truncated colour JSON are logged, not thrown.
        services.UpdateInputFormat("hub1", "1", "x", "1", "1", true);
        Assert.Contains("Failed to update input format of service 1 for device hub1", hub.Log);
        services.ChangeColor("hub1", "50", "{\"R\": 1");
        Assert.Contains("Invalid color: {\"R\": 1", hub.Log);

        // An unparsable line and one for an unknown connect ID are skipped and logged. The valid
        // line after them still gets through, so reading carries on past them.
        hub.Send("BATTERY hub1 full");
        hub.Send("VALUE hub1 7 01");
        hub.Send("BATTERY hub1 5");
        Assert.Equal(5, (int)hub.Next("DidUpdateBatteryLevel")["BatteryLevel"]);
        Assert.Contains("Skipped \"BATTERY hub1 full\"", hub.Log);
        Assert.Contains("Skipped \"VALUE hub1 7 01\": Unknown connect ID 7", hub.Log);
      }
    }
  }
}
