/*
 * Carries the engine's service commands to device services, and their events back to the engine.
 * Each command finds the service through the shared manager wrapper by device ID and connect ID.
 * It casts the service to the interface it needs, parses the string arguments and calls the
 * service. An unknown device or service makes the command do nothing after a logged warning. As
 * the delegate attached to each added service, it serializes value, format, color, tilt, motion,
 * voltage and current updates into dictionaries. It sends their JSON to the method picked from
 * UnityServiceDelegate, and events are dropped while that delegate is null.
 */
using QuareNex.Service;
using QuareNex.Service.Data;
using QuareNex.IO;
using QuareNex.Logging;
using QuareNex.Wrapper.Helpers;
using QuareNex.Wrapper.Interfaces;
using LEGODeviceUnitySDK;
using System;
using System.Collections.Generic;
using System.Drawing;


namespace QuareNex.Wrapper.Wrapper
{
  internal partial class ServiceWrapper : IServiceWrapperImpl, IServiceWrapper, IServiceDelegate, ICurrentSensorDelegate, IMotionSensorDelegate, IRgbLightDelegate, ITiltSensorDelegate, IVoltageSensorDelegate
  {
    /// <summary>
    /// Shared with the other wrappers; its FindService does the lookups and throws
    /// ArgumentException on a connect ID that is not an integer.
    /// </summary>
    private readonly IDeviceManagerWrapperImpl deviceManagerWrapper;
    private readonly WrapperSerialization wrapperSerialization;
    private const string Tag = "ServiceWrapper";

    public ILEGOServiceNativeDelegate UnityServiceDelegate { get; set; }

    public ServiceWrapper(IDeviceManagerWrapperImpl deviceManagerWrapper, WrapperSerialization wrapperSerialization)
    {
      this.deviceManagerWrapper = deviceManagerWrapper;
      this.wrapperSerialization = wrapperSerialization;
    }

    internal ServiceWrapper(DeviceManagerWrapper deviceManagerWrapper) :
      this(deviceManagerWrapper, new WrapperSerialization())
    {
    }

    public void UpdateInputFormat(String deviceID, String connectID, String mode, String unit, String deltaInterval, Boolean notificationEnabled)
    {
      IService service = deviceManagerWrapper.FindService(deviceID, connectID);
      if (service == null)
      {
        return;
      }

      try
      {
        // FindService has already checked connectID, so this parse repeats it, and the connection
        // type comes from the found service. For example, mode "2", unit "1" and deltaInterval
        // "100" give mode 2, (InputFormatUnit)1 and 100u.
        InputFormat inputFormat = InputFormat.InputFormatWithConnectId(Int32.Parse(connectID),
          service.ConnectInfo.Type, Int32.Parse(mode), UInt32.Parse(deltaInterval), (InputFormatUnit)Int32.Parse(unit), notificationEnabled);
        service.UpdateInputFormat(inputFormat);
      }
      catch (Exception ex)
      {
        // Only parse failures are logged and swallowed: "-5" for deltaInterval makes UInt32.Parse
        // throw OverflowException, and "abc" for mode throws FormatException, so no format is
        // sent. Other exception types are rethrown with their original stack.
        if (ex is ArgumentNullException || ex is FormatException || ex is OverflowException)
        {
          SdkLogger.E(Tag, String.Format("Failed to update input format of service {0} for device {1}: {2}", connectID, deviceID, ex.Message));
        }
        else
        {
          throw;
        }
      }
    }

    public void Run(String deviceID, String connectID, String motorDirection, String power)
    {
      // The cast accepts null, so a missing service skips the call, but a found service that is
      // not a motor throws InvalidCastException. Unlike UpdateInputFormat, parse errors here
      // propagate to the caller.
      var motor = (IMotor)deviceManagerWrapper.FindService(deviceID, connectID);
      if (motor != null)
      {
        // For example, "1" and "50" call RunInDirection((MotorDirection)1, 50).
        motor.RunInDirection((MotorDirection)Int32.Parse(motorDirection), Int32.Parse(power));
      }
    }

    public void Brake(String deviceID, String connectID)
    {
      var motor = (IMotor)deviceManagerWrapper.FindService(deviceID, connectID);
      if (motor != null)
      {
        motor.Brake();
      }
    }

    public void Drift(String deviceID, String connectID)
    {
      var motor = (IMotor)deviceManagerWrapper.FindService(deviceID, connectID);
      if (motor != null)
      {
        motor.Drift();
      }
    }

    public void SetRGBLightMode(String deviceID, String connectID, String rgbLightMode)
    {
      var rgbLight = (IRgbLight)deviceManagerWrapper.FindService(deviceID, connectID);
      if (rgbLight != null)
      {
        // Enum casts from int are not range-checked, so any integer reaches RGBMode; the same
        // holds for the tilt, motion and note casts below.
        rgbLight.RGBMode = (RgbLightMode)Int32.Parse(rgbLightMode);
      }
    }

    public void SwitchOff(String deviceID, String connectID)
    {
      var rgbLight = (IRgbLight)deviceManagerWrapper.FindService(deviceID, connectID);
      if (rgbLight != null)
      {
        rgbLight.SwitchOff();
      }
    }

    public void ChangeColor(String deviceID, String connectID, String colorJSON)
    {
      var rgbLight = (IRgbLight)deviceManagerWrapper.FindService(deviceID, connectID);
      if (rgbLight == null)
      {
        return;
      }

      try
      {
        // Takes two steps: the JSON text becomes a dictionary, which DeserializeColor turns into a
        // Color. A failure in either step, or in the setter, is caught and logged with the raw
        // JSON.
        rgbLight.Color = wrapperSerialization.DeserializeColor(wrapperSerialization.ParseDictionaryFromJSONString(colorJSON));
      }
      catch (Exception)
      {
        SdkLogger.E(Tag, String.Format("Invalid color: {0}", colorJSON));
      }
    }

    public void ChangeColorIndex(String deviceID, String connectID, String colorIndex)
    {
      var rgbLight = (IRgbLight)deviceManagerWrapper.FindService(deviceID, connectID);
      if (rgbLight != null)
      {
        // Parsed as a plain int; non-numeric text throws FormatException to the caller.
        rgbLight.ColorIndex = Int32.Parse(colorIndex);
      }
    }

    public void ChangeColorToDefault(String deviceID, String connectID)
    {
      var rgbLight = (IRgbLight)deviceManagerWrapper.FindService(deviceID, connectID);
      if (rgbLight != null)
      {
        rgbLight.SwitchToDefaultColor();
      }
    }

    public void SetTiltSensorMode(String deviceID, String connectID, String tiltSensorMode)
    {
      var tiltSensor = (ITiltSensor)deviceManagerWrapper.FindService(deviceID, connectID);
      if (tiltSensor != null)
      {
        tiltSensor.TiltSensorMode = (TiltSensorMode)Int32.Parse(tiltSensorMode);
      }
    }

    public void SetMotionSensorMode(String deviceID, String connectID, String motionSensorMode)
    {
      var motionSensor = (IMotionSensor)deviceManagerWrapper.FindService(deviceID, connectID);
      if (motionSensor != null)
      {
        motionSensor.MotionSensorMode = (MotionSensorMode)Int32.Parse(motionSensorMode);
      }
    }

    public void PlayFrequency(String deviceID, String connectID, String frequency, String milliseconds)
    {
      var tonePlayer = (IPiezoTonePlayer)deviceManagerWrapper.FindService(deviceID, connectID);
      if (tonePlayer != null)
      {
        // Both values are ints parsed from text, so "440" and "500" become PlayFrequency(440,
        // 500).
        tonePlayer.PlayFrequency(Int32.Parse(frequency), Int32.Parse(milliseconds));
      }
    }

    public void PlayNote(String deviceID, String connectID, String note, String octave, String milliseconds)
    {
      var tonePlayer = (IPiezoTonePlayer)deviceManagerWrapper.FindService(deviceID, connectID);
      if (tonePlayer != null)
      {
        // The note is cast to PiezoTonePlayerNote, while octave and milliseconds stay integers.
        // Any parse failure propagates before the player is called.
        tonePlayer.PlayNote((PiezoTonePlayerNote)Int32.Parse(note), Int32.Parse(octave), Int32.Parse(milliseconds));
      }
    }

    public void StopPlaying(String deviceID, String connectID)
    {
      var tonePlayer = (IPiezoTonePlayer)deviceManagerWrapper.FindService(deviceID, connectID);
      if (tonePlayer != null)
      {
        tonePlayer.StopPlaying();
      }
    }

    #region IServiceDelegate Implementation

    public void DidUpdateValueData(IService service, byte[] oldValue, byte[] newValue)
    {
      // Each callback below has the same shape: choose the engine method by lambda, build the
      // event dictionary, then dispatch its JSON.
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateValueData), wrapperSerialization.SerializeServiceValueDataChange(service, oldValue, newValue));
    }

    public void DidUpdateInputFormat(IService service, InputFormat oldFormat, InputFormat newFormat)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateInputFormat), wrapperSerialization.SerializeServiceInputFormatChange(service, oldFormat, newFormat));
    }

    /// <summary>
    /// Color here is System.Drawing.Color, as imported above, not an engine color type.
    /// </summary>
    public void DidUpdateColor(IRgbLight rgbLight, Color oldColor, Color newColor)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateColor), wrapperSerialization.SerializeServiceColorChange(rgbLight, oldColor, newColor));
    }

    public void DidUpdateColorIndex(IRgbLight rgbLight, int oldIndex, int newIndex)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateColorIndex), wrapperSerialization.SerializeServiceColorIndexChange(rgbLight, oldIndex, newIndex));
    }

    public void DidUpdateDirection(ITiltSensor sensor, TiltSensorDirection oldDirection, TiltSensorDirection newDirection)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateDirection), wrapperSerialization.SerializeServiceDirectionChange(sensor, oldDirection, newDirection));
    }

    public void DidUpdateAngle(ITiltSensor sensor, TiltSensorAngle oldAngle, TiltSensorAngle newAngle)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateAngle), wrapperSerialization.SerializeServiceAngleChange(sensor, oldAngle, newAngle));
    }

    public void DidUpdateCrash(ITiltSensor sensor, TiltSensorCrash oldCrash, TiltSensorCrash newCrash)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateCrash), wrapperSerialization.SerializeServiceCrashChange(sensor, oldCrash, newCrash));
    }

    public void DidUpdateDistance(IMotionSensor sensor, float oldDistance, float newDistance)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateDistance), wrapperSerialization.SerializeServiceDistanceChange(sensor, oldDistance, newDistance));
    }

    /// <summary>
    /// Count, voltage and current updates pass only the new value to the serializer, so there is no
    /// old value to report.
    /// </summary>
    public void DidUpdateCount(IMotionSensor sensor, int count)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateCount), wrapperSerialization.SerializeServiceCountChange(sensor, count));
    }

    public void DidUpdateMilliVolts(IVoltageSensor sensor, float milliVolts)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateMilliVolts), wrapperSerialization.SerializeServiceVoltageChange(sensor, milliVolts));
    }

    public void DidUpdateMilliAmp(ICurrentSensor sensor, float milliAmp)
    {
      InvokeUnityMethod(UnityInvoker.MethodOf(UnityServiceDelegate, d => d.DidUpdateMilliAmp), wrapperSerialization.SerializeServiceCurrentChange(sensor, milliAmp));
    }

    private void InvokeUnityMethod(Action<string> method, Dictionary<string, object> dataDictionary)
    {
      // Shared by every callback; after conversion, UnityInvoker returns early if method is null
      // and otherwise queues the call.
      UnityInvoker.InvokeUnityMethod(method, wrapperSerialization.ConvertToJSONString(dataDictionary));
    }
    #endregion
  }
}
