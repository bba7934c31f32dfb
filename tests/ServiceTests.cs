/*
 * Tests of each service kind on a connected hub1. Wrapper calls must send the expected OUTPUT or
 * INPUT line, and a VALUE line from the hub must raise the generic value callback before the typed
 * one. Payloads are hex bytes, with multi-byte values little-endian, so the expected strings
 * double as worked examples of the encoding.
 */
using Xunit;

namespace QuareNex.Tests
{
  public class ServiceTests
  {
    [Fact]
    public void MotorRunsBrakesDriftsAndReportsItsValue()
    {
      using (var hub = new HubSide())
      {
        hub.Connect(new[] { "ATTACHED hub1 1 0 1 1.0 1.0" });
        var services = hub.App.ServiceWrapper;
        // Direction 2 is Right and sends power 50 as 0x32. Direction 1 is Left and sends -50,
        // whose signed byte is 0xCE.
        services.Run("hub1", "1", "2", "50");
        hub.Expect("OUTPUT hub1 1 32");
        services.Run("hub1", "1", "1", "50");
        hub.Expect("OUTPUT hub1 1 CE");
        // Brake goes out as 0x7F (127) and drift as 0.
        services.Brake("hub1", "1");
        hub.Expect("OUTPUT hub1 1 7F");
        services.Drift("hub1", "1");
        hub.Expect("OUTPUT hub1 1 00");
        // The single byte FF is read as signed, giving -1.
        hub.Send("VALUE hub1 1 FF");
        Assert.Equal(-1, (int)hub.Next("DidUpdateValueData")["NewValue"]);
      }
    }

    [Fact]
    public void RgbLightShowsColoursAndIndexesInEachMode()
    {
      using (var hub = new HubSide())
      {
        hub.Connect(new[] { "ATTACHED hub1 50 50 4 1.0 1.0" }, "INPUT hub1 50 4 0 1 0 0");
        var services = hub.App.ServiceWrapper;
        // Colour channels are floats scaled to bytes: 1 becomes FF, and 0.0392 × 255 ≈ 10 becomes
        // 0A.
        services.ChangeColor("hub1", "50", "{\"R\": 1, \"G\": 0.0392, \"B\": 0, \"A\": 1}");
        hub.Expect("OUTPUT hub1 50 FF0A00");
        Assert.Equal(1.0, (double)hub.Next("DidUpdateColor")["NewColor"]["R"]);
        // In Discrete mode only the one-byte index is sent; the old index 3 shows the light
        // started at index 3.
        services.ChangeColorIndex("hub1", "50", "5");
        hub.Expect("OUTPUT hub1 50 05");
        Assert.Equal(3, (int)hub.Next("DidUpdateColorIndex")["OldColorIndex"]);
        // The default index 3 goes out as 03, and switching off then sends index 0.
        services.ChangeColorToDefault("hub1", "50");
        hub.Expect("OUTPUT hub1 50 03");
        Assert.Equal(3, (int)hub.Next("DidUpdateColorIndex")["NewColorIndex"]);
        services.SwitchOff("hub1", "50");
        hub.Expect("OUTPUT hub1 50 00");
        hub.Next("DidUpdateColorIndex");

        // Mode 1 is Absolute. The INPUT line is re-sent with mode 1 and confirmed, and colours
        // then go out as three RGB bytes, the default being 0000FF.
        services.SetRGBLightMode("hub1", "50", "1");
        hub.Confirm("INPUT hub1 50 4 1 1 0 0");
        services.ChangeColorToDefault("hub1", "50");
        hub.Expect("OUTPUT hub1 50 0000FF");
        hub.Next("DidUpdateColor");
        services.SwitchOff("hub1", "50");
        hub.Expect("OUTPUT hub1 50 000000");
        Assert.Equal(0.0, (double)hub.Next("DidUpdateColor")["NewColor"]["B"]);
      }
    }

    [Fact]
    public void TiltSensorReadsItsValueByMode()
    {
      using (var hub = new HubSide())
      {
        hub.Connect(new[] { "ATTACHED hub1 2 1 2 1.0 1.0" }, "INPUT hub1 2 2 0 1 0 1");
        // In Angle mode each axis is one signed byte, so FB gives Y = -5.
        hub.Send("VALUE hub1 2 05FB");
        hub.Next("DidUpdateValueData");
        Assert.Equal(-5.0, (double)hub.Next("DidUpdateAngle")["NewAngle"]["Y"]);

        hub.App.ServiceWrapper.SetTiltSensorMode("hub1", "2", "1");
        hub.Confirm("INPUT hub1 2 2 1 1 0 1");
        // In Tilt mode the byte is the direction ordinal, 3 being Left.
        hub.Send("VALUE hub1 2 03");
        hub.Next("DidUpdateValueData");
        Assert.Equal(3, (int)hub.Next("DidUpdateDirection")["NewDirection"]);

        hub.App.ServiceWrapper.SetTiltSensorMode("hub1", "2", "2");
        hub.Confirm("INPUT hub1 2 2 2 1 0 1");
        // Crash mode reads three unsigned bytes as X, Y and Z, so FF is 255, and the previous
        // crash is all zero.
        hub.Send("VALUE hub1 2 0102FF");
        hub.Next("DidUpdateValueData");
        var crash = hub.Next("DidUpdateCrash");
        Assert.Equal(0, (int)crash["OldCrash"]["X"]);
        Assert.Equal(255, (int)crash["NewCrash"]["Z"]);
      }
    }

    [Fact]
    public void MotionSensorReadsDistanceAndCount()
    {
      using (var hub = new HubSide())
      {
        hub.Connect(new[] { "ATTACHED hub1 2 1 3 1.0 1.0" }, "INPUT hub1 2 3 0 1 0 1");
        // Distance is one byte, here 7.
        hub.Send("VALUE hub1 2 07");
        hub.Next("DidUpdateValueData");
        Assert.Equal(7.0, (double)hub.Next("DidUpdateDistance")["NewDistance"]);

        hub.App.ServiceWrapper.SetMotionSensorMode("hub1", "2", "1");
        hub.Confirm("INPUT hub1 2 3 1 1 0 1");
        // Count mode reads four bytes little-endian: 2C 01 00 00 is 0x012C = 300.
        hub.Send("VALUE hub1 2 2C010000");
        hub.Next("DidUpdateValueData");
        Assert.Equal(300, (int)hub.Next("DidUpdateCount")["Count"]);
      }
    }

    [Fact]
    public void VoltageAndCurrentReadFloats()
    {
      using (var hub = new HubSide())
      {
        hub.Connect(new[] { "ATTACHED hub1 52 52 6 1.0 1.0", "ATTACHED hub1 53 53 7 1.0 1.0" },
          "INPUT hub1 52 6 0 1 3 1", "INPUT hub1 53 7 0 1 3 1");
        // 0000C842 is the little-endian float 0x42C80000 = 100.0, and 00004842 below is 0x42480000
        // = 50.0.
        hub.Send("VALUE hub1 52 0000C842");
        Assert.Equal(100.0, (double)hub.Next("DidUpdateValueData")["NewValue"]);
        Assert.Equal(100.0, (double)hub.Next("DidUpdateMilliVolts")["MilliVolts"]);
        hub.Send("VALUE hub1 53 00004842");
        hub.Next("DidUpdateValueData");
        Assert.Equal(50.0, (double)hub.Next("DidUpdateMilliAmp")["MilliAmp"]);
      }
    }

    [Fact]
    public void PiezoPlaysFrequenciesAndNotes()
    {
      using (var hub = new HubSide())
      {
        hub.Connect(new[] { "ATTACHED hub1 51 51 5 1.0 1.0" });
        var services = hub.App.ServiceWrapper;
        // Frequency and duration each go out as two little-endian bytes: 1000 is E8 03 and 500 is
        // F4 01.
        services.PlayFrequency("hub1", "51", "1000", "500");
        hub.Expect("OUTPUT hub1 51 E803F401");
        // Note 0 is C. Octave 5 gives equal-tempered C5 ≈ 523 Hz, sent as 0x020B, and 100 ms as
        // 0x0064.
        services.PlayNote("hub1", "51", "0", "5", "100");
        hub.Expect("OUTPUT hub1 51 0B026400");
        // Stopping sends zero frequency and zero duration.
        services.StopPlaying("hub1", "51");
        hub.Expect("OUTPUT hub1 51 00000000");
      }
    }

    [Fact]
    public void InputFormatChangesWhenTheHubConfirmsIt()
    {
      using (var hub = new HubSide())
      {
        hub.Connect(new[] { "ATTACHED hub1 2 1 3 1.0 1.0" }, "INPUT hub1 2 3 0 1 0 1");
        // After the connect ID, the INPUT line carries the service type 3, then mode 1, delta
        // interval 10, the value 2, and false written as 0.
        hub.App.ServiceWrapper.UpdateInputFormat("hub1", "2", "1", "2", "10", false);
        hub.Expect("INPUT hub1 2 3 1 10 2 0");
        // The format only changes on FORMAT, whose last field is the revision, so the callback
        // shows revision 1 as old and 2 as new.
        hub.Send("FORMAT hub1 2 3 1 10 2 0 2");
        var change = hub.Next("DidUpdateInputFormat");
        Assert.Equal(1, (int)change["OldInputFormat"]["Revision"]);
        Assert.Equal(10, (int)change["NewInputFormat"]["DeltaInterval"]);
        Assert.Equal(2, (int)change["NewInputFormat"]["Revision"]);
      }
    }
  }
}
