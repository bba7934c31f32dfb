using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuareNex.Tests
{
  public class ManagerTests
  {
    [Fact]
    public void ScanListsTheHubsThatAppear()
    {
      using (var hub = new HubSide())
      {
        hub.App.DeviceManagerWrapper.Scan();
        hub.Expect("SCAN");
        hub.Send("DEVICE hub1 1 3 0 Hub One");
        hub.Send("DEVICE hub2 1 3 0 Hub Two");
        Assert.Equal("Hub One", (string)hub.Next("DeviceDidAppear")["DeviceName"]);
        Assert.Equal("hub2", (string)hub.Next("DeviceDidAppear")["DeviceID"]);
        hub.App.DeviceManagerWrapper.StopScanning();
        hub.Expect("STOP");
        var all = JArray.Parse(hub.App.DeviceManagerWrapper.AllDevices());
        Assert.Equal(new[] { "hub1", "hub2" }, all.Select(d => (string)d["DeviceID"]));
      }
    }
  }
}
