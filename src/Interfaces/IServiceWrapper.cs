/*
 * Engine-facing service commands that name the IO by device ID and connect ID and pass every other
 * value as a string, plus the delegate through which service events reach the engine as JSON
 * strings.
 */
using System;

namespace LEGODeviceUnitySDK
{
  /// <summary>
  /// The example program's Run turns a typed line such as "Brake A1 1" into Brake("A1", "1"),
  /// matching words to parameters in order.
  /// </summary>
  public interface IServiceWrapper
  {
    ILEGOServiceNativeDelegate UnityServiceDelegate { get; set; }

    /// <summary>
    /// Takes mode, then unit, then delta interval, which differs from InputFormatWithConnectId's
    /// order of mode, delta interval, unit.
    /// </summary>
    void UpdateInputFormat(String deviceID, String connectID, String mode, String unit, String deltaInterval, Boolean notificationEnabled);

    void Run(String deviceID, String connectID, String motorDirection, String power);

    void Brake(String deviceID, String connectID);

    void Drift(String deviceID, String connectID);

    void SetRGBLightMode(String deviceID, String connectID, String rgbLightMode);

    void SwitchOff(String deviceID, String connectID);

    void ChangeColor(String deviceID, String connectID, String colorJSON);

    void ChangeColorIndex(String deviceID, String connectID, String colorIndex);

    void ChangeColorToDefault(String deviceID, String connectID);

    void SetTiltSensorMode(String deviceID, String connectID, String tiltSensorMode);

    void SetMotionSensorMode(String deviceID, String connectID, String motionSensorMode);

    void PlayFrequency(String deviceID, String connectID, String frequency, String milliseconds);

    /// <summary>
    /// The note, the octave and the duration all arrive as text.
    /// </summary>
    void PlayNote(String deviceID, String connectID, String note, String octave, String milliseconds);

    void StopPlaying(String deviceID, String connectID);
  }

  /// <summary>
  /// Each callback matches one service event and receives that event as JSON.
  /// </summary>
  public interface ILEGOServiceNativeDelegate
  {
    void DidUpdateValueData(String json);

    void DidUpdateInputFormat(String json);

    void DidUpdateColor(String json);

    void DidUpdateColorIndex(String json);

    void DidUpdateDirection(String json);

    void DidUpdateAngle(String json);

    void DidUpdateCrash(String json);

    void DidUpdateDistance(String json);

    void DidUpdateCount(String json);

    void DidUpdateMilliVolts(String json);

    void DidUpdateMilliAmp(String json);
  }
}
