/*
 * Turns devices, services and their state changes into string-keyed dictionaries of plain values,
 * and converts those dictionaries to and from JSON text. Enum values are stored as ints, and
 * colors are stored as doubles between 0 and 1. Each change payload starts from the two-key
 * service identity (DeviceID and ConnectID) that SerializeService builds in basic mode, then adds
 * its old and new fields. SerializeServiceData picks a typed overload from the service's runtime
 * interface, and SerializeServiceWithData attaches that result under "ServiceData". The only state
 * is the constant log tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using QuareNex.Device;
using QuareNex.IO;
using QuareNex.Logging;
using QuareNex.Generic;
using QuareNex.Service;
using QuareNex.Service.Data;

namespace QuareNex.Wrapper.Helpers
{
    /// <summary>
    /// Stateless converter whose methods are all virtual, so a subclass can replace the shape of
    /// any single payload while keeping the others.
    /// </summary>
    internal class WrapperSerialization
    {
        /// <summary>
        /// Tag passed to SdkLogger.E when a value change cannot be decoded.
        /// </summary>
        private const string Tag = "WrapperSerialization";

        // Device serializing
        public virtual Dictionary<string, object> SerializeDevice(IDevice device)
        {
			// DeviceInfo and each revision on it may be null, and every entry falls back to "" in
			// that case, so the four DeviceInfo keys are always present and always hold strings.
			var deviceInfo = device.DeviceInfo;
            var deviceInfoDictionary = new Dictionary<string, object>()
            {
				{ "FirmwareRevision", deviceInfo != null && deviceInfo.FirmwareRevision != null ? deviceInfo.FirmwareRevision.StringRepresentation : "" },
				{ "HardwareRevision", deviceInfo != null && deviceInfo.HardwareRevision != null ? deviceInfo.HardwareRevision.StringRepresentation : "" },
				{ "SoftwareRevision", deviceInfo != null && deviceInfo.SoftwareRevision != null ? deviceInfo.SoftwareRevision.StringRepresentation : "" },
				{ "ManufacturerName", deviceInfo != null && deviceInfo.ManufacturerName != null ? deviceInfo.ManufacturerName : "" }
            };
            // ConnectState, Category and SupportedFunctions are cast to int so the JSON carries
            // plain numbers; the other values are stored exactly as the device returns them.
            var deviceDictionary = new Dictionary<string, object>()
            {
                {"DeviceName", device.Name},
				{"DeviceID", device.DeviceId},
                {"DeviceInfo", deviceInfoDictionary},
                {"ButtonPressed", device.ButtonPressed},
                {"BatteryLevel", device.BatteryLevel},
                {"ConnectedState", (int)device.ConnectState},
                {"Category", (int)device.Category},
                {"SupportedFunctions", (int)device.SupportedFunctions},
                {"LastConnectedNetworkId", device.LastConnectedNetworkId}
            };
            return deviceDictionary;
        }

        /// <summary>
        /// Produces one dictionary per device in input order; an empty list gives an empty list.
        /// </summary>
        public virtual List<Dictionary<string, object>> SerializeDevices(List<IDevice> devices)
        {
            return devices.Select(d => SerializeDevice(d)).ToList();
        }

        /// <summary>
        /// The new name goes under "DeviceName", the same key the full device dictionary uses for
        /// the current name, and the previous name goes under "OldDeviceName".
        /// </summary>
        public virtual Dictionary<string, object> SerializeDeviceNameChange(IDevice device, string oldName, string newName)
        {
            var dictionary = new Dictionary<string, object>()
            {
				{ "DeviceID", device.DeviceId},
				{ "OldDeviceName", oldName },
                { "DeviceName", newName }
            };
            return dictionary;
        }

        /// <summary>
        /// Minimal payload: the device id plus the pressed flag passed in by the caller, not the
        /// one read from the device.
        /// </summary>
        public virtual Dictionary<string, object> SerializeDeviceButtonStateChange(IDevice device, bool pressed)
        {
            var dictionary = new Dictionary<string, object>()
            {
				{ "DeviceID", device.DeviceId},
                { "ButtonState", pressed }
            };
            return dictionary;
        }

        /// <summary>
        /// The level argument is stored, not device.BatteryLevel, so the payload reflects the value
        /// the caller was notified with.
        /// </summary>
        public virtual Dictionary<string, object> SerializeDeviceBatteryLevel(IDevice device, int level)
        {
            var dictionary = new Dictionary<string, object>()
            {
				{ "DeviceID", device.DeviceId},
                { "BatteryLevel", level }
            };
            return dictionary;
        }

        public virtual Dictionary<string, object> SerializeDeviceLowVoltageState(IDevice device, bool lowVoltage)
        {
            var dictionary = new Dictionary<string, object>()
            {
				{ "DeviceID", device.DeviceId},
                { "LowVoltageState", lowVoltage }
            };
            return dictionary;
        }

        /// <summary>
        /// Only the message text from GetErrorMessage is kept, not the error object itself.
        /// </summary>
        public virtual Dictionary<string, object> SerializeDeviceError(IDevice device, SdkError error)
        {
            var dictionary = new Dictionary<string, object>()
            {
                { "DeviceID", device.DeviceId },
                { "Error", error.GetErrorMessage() }
            };
            return dictionary;
        }

        // Service serializing
        public virtual Dictionary<string, object> SerializeInputFormat(InputFormat inputFormat)
        {
            // A null format yields null, so SerializeService stores null under
            // "DefaultInputFormat" or "InputFormat" instead of leaving the key out.
            if (inputFormat == null) 
            {
                return null;
            }
            // Unit is cast to int; Revision, ConnectId, TypeId, Mode, DeltaInterval and
            // NotificationsEnabled are stored as they are.
            var dictionary = new Dictionary<string, object>()
            {
                { "Revision", inputFormat.Revision },
                { "ConnectID", inputFormat.ConnectId },
                { "TypeID", inputFormat.TypeId },
                { "Mode", inputFormat.Mode },
                { "DeltaInterval", inputFormat.DeltaInterval },
                { "Unit", (int)inputFormat.Unit },
                { "NotificationsEnabled", inputFormat.NotificationsEnabled }
            };
            return dictionary;
        }

        public virtual Dictionary<string, object> SerializeService(IService service, bool onlyBasicInfo = false)
        {
            // Basic mode returns only the identity pair that every change payload below starts
            // from before adding its own keys.
            if (onlyBasicInfo)
            {
                return new Dictionary<string, object>()
                {
					{ "DeviceID", service.Device.DeviceId },
                    { "ConnectID", service.ConnectInfo.ConnectId }
                };
            }
            // Full form. ConnectInfo is nested, and its HardwareVersion and FirmwareVersion are
            // written under the keys "HardwareRevision" and "SoftwareRevision", matching the key
            // names in the device dictionary.
            var dictionary = new Dictionary<string, object>()
            {
                { "DeviceID", service.Device.DeviceId },
                { "ServiceName", service.ServiceName },
                { "DefaultInputFormat", SerializeInputFormat(service.DefaultInputFormat) },
                { "InputFormat", SerializeInputFormat(service.InputFormat) },
                { "IsInternalService", service.IsInternalService },
                { "ConnectInfo", new Dictionary<string, object>()
                                     {
                                        { "ConnectID",        service.ConnectInfo.ConnectId },
                                        { "HubIndex",         service.ConnectInfo.HubIndex },
                                        { "HardwareRevision", service.ConnectInfo.HardwareVersion.StringRepresentation },
                                        { "SoftwareRevision", service.ConnectInfo.FirmwareVersion.StringRepresentation },
                                        { "Type",             service.ConnectInfo.Type }
                                     }
                }
            };
            return dictionary;
        }

        public virtual Dictionary<string, object> SerializeServiceWithData(IService service)
        {
            // Builds the full description first, so ServiceData is added as a sibling of
            // ConnectInfo and the InputFormat entries.
            var serviceDict = SerializeService(service);
            var serviceData = SerializeServiceData(service);
            // The "ServiceData" key is added only when a typed overload produced something, so
            // services with no match, and piezo players, lack the key.
            if (serviceData != null) 
            {
                serviceDict.Add("ServiceData", serviceData);
            }
            return serviceDict;
        }

        public virtual Dictionary<string, object> SerializeServiceData(IService service)
        {
            // The checks run in a fixed order and the first match wins, so a service implementing
            // several of these interfaces is described only by the earliest one. The "as" cast
            // makes the compiler pick the typed overload instead of calling this method again.
            // Returns null when nothing matches.
            if (service is IMotor)
            {
                return SerializeServiceData(service as IMotor);
            }
            if (service is IRgbLight)
            {
                return SerializeServiceData(service as IRgbLight);
            }
            if (service is IMotionSensor)
            {
                return SerializeServiceData(service as IMotionSensor);
            }
            if (service is ITiltSensor)
            {
                return SerializeServiceData(service as ITiltSensor);
            }
            if (service is IVoltageSensor)
            {
                return SerializeServiceData(service as IVoltageSensor);
            }
            if (service is ICurrentSensor)
            {
                return SerializeServiceData(service as ICurrentSensor);
            }
            if (service is IPiezoTonePlayer)
            {
                return SerializeServiceData(service as IPiezoTonePlayer);
            }
            return null;
        }

        /// <summary>
        /// Power is stored as-is and Direction as an int.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceData(IMotor motor)
        {
            var serviceData = new Dictionary<string, object>()
            {
                { "Power", motor.Power },
                { "MotorDirection", (int)motor.Direction }
            };
            return serviceData;
        }

        /// <summary>
        /// Both the current and default colors go through SerializeColor, so they appear as
        /// normalized 0–1 channels next to their integer indexes.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceData(IRgbLight rgbLight)
        {
            var serviceData = new Dictionary<string, object>()
            {
                { "RGBLightMode", (int)rgbLight.RGBMode },
                { "Color", SerializeColor(rgbLight.Color) },
                { "ColorIndex", rgbLight.ColorIndex },
                { "DefaultColor", SerializeColor(rgbLight.DefaultColor) },
                { "DefaultColorIndex", rgbLight.DefaultColorIndex },
            };
            return serviceData;
        }

        /// <summary>
        /// Count and Distance are copied unchanged, and the mode is cast to int.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceData(IMotionSensor motionSensor)
        {
            var serviceData = new Dictionary<string, object>()
            {
                { "Count", motionSensor.Count },
                { "Distance", motionSensor.Distance },
                { "MotionSensorMode", (int)motionSensor.MotionSensorMode },
            };
            return serviceData;
        }

        /// <summary>
        /// Angle has only X and Y while Crash has X, Y and Z, each written as its own nested
        /// dictionary.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceData(ITiltSensor tiltSensor)
        {
            var serviceData = new Dictionary<string, object>()
            {
                { "TiltSensorDirection", (int)tiltSensor.Direction },
                { "TiltSensorMode", (int)tiltSensor.TiltSensorMode },
                { "Angle", new Dictionary<string, object>()
                          {
                            { "X", tiltSensor.Angle.X },
                            { "Y", tiltSensor.Angle.Y },
                          }
                },
                { "Crash", new Dictionary<string, object>()
                           {
                             { "X", tiltSensor.Crash.X },
                             { "Y", tiltSensor.Crash.Y },
                             { "Z", tiltSensor.Crash.Z },
                           }
                },
            };
            return serviceData;
        }

        /// <summary>
        /// Single reading, copied unchanged under "MilliVolts".
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceData(IVoltageSensor voltageSensor)
        {
            var serviceData = new Dictionary<string, object>()
            {
                { "MilliVolts", voltageSensor.MilliVolts },
            };
            return serviceData;
        }

        /// <summary>
        /// Single reading, copied unchanged under "MilliAmp".
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceData(ICurrentSensor currentSensor)
        {
            var serviceData = new Dictionary<string, object>()
            {
                { "MilliAmp", currentSensor.MilliAmp },
            };
            return serviceData;
        }

        /// <summary>
        /// Always null, so SerializeServiceWithData never attaches ServiceData for a piezo tone
        /// player.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceData(IPiezoTonePlayer piezoTonePlayer)
        {
            return null;
        }

        // Service property changes
        public virtual Dictionary<string, object> SerializeServiceValueDataChange(IService service, byte[] oldValue, byte[] newValue)
        {
            // Starts from the identity pair; the decoded raw values are added to it.
            var dictionary = SerializeService(service, true);
            // Unknown is kept when the service has no input format; that case then reaches the
            // logging branch unless the BluetoothMotor fallback below applies.
            var inputFormatUnit = InputFormatUnit.Unknown;
            if (service.InputFormat != null)
            {
                inputFormatUnit = service.InputFormat.Unit;
            }
            // A BluetoothMotor with no known unit is treated as Speed, so its raw bytes are still
            // decoded as an integer.
            if (inputFormatUnit == InputFormatUnit.Unknown && service is Bluetooth.Services.BluetoothMotor)
            {
                inputFormatUnit = InputFormatUnit.Speed;
            }
            // Speed and Position bytes are decoded with IntegerFromData. A null array skips its
            // key, so a first reading with no previous value carries only "NewValue".
            if (inputFormatUnit == InputFormatUnit.Speed || inputFormatUnit == InputFormatUnit.Position)
            {
                if (oldValue != null) {
                    dictionary.Add("OldValue", service.IntegerFromData(oldValue));
                }
                if (newValue != null) {
                    dictionary.Add("NewValue", service.IntegerFromData(newValue));
                }
            }
            else if (inputFormatUnit == InputFormatUnit.MillivoltsMilliamps)
            {
                if (oldValue != null) {
                    dictionary.Add("OldValue", service.FloatFromData(oldValue));
                }
                if (newValue != null) {
                    dictionary.Add("NewValue", service.FloatFromData(newValue));
                }
            }
            else
            {
                // Any other unit adds no value keys; the identity-only payload is still returned
                // after the error is logged.
                SdkLogger.E(Tag, "Cannot serialize value with unknown input format unit");
            }
            return dictionary;
        }

        /// <summary>
        /// The old format is optional. The new one is always written; if it is null,
        /// SerializeInputFormat returns null and "NewInputFormat" holds null.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceInputFormatChange(IService service, InputFormat oldFormat, InputFormat newFormat)
        {
            var dictionary = SerializeService(service, true);
            if (oldFormat != null) 
            {
                dictionary.Add("OldInputFormat", SerializeInputFormat(oldFormat));
            }
            dictionary.Add("NewInputFormat", SerializeInputFormat(newFormat));
            return dictionary;
        }

        /// <summary>
        /// Adds the reading passed in, not one read from the sensor.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceCurrentChange(ICurrentSensor sensor, float milliAmps)
        {
            var dictionary = SerializeService(sensor, true);
            dictionary.Add("MilliAmp", milliAmps);
            return dictionary;
        }

        /// <summary>
        /// Both distances are always written, since floats cannot be null.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceDistanceChange(IMotionSensor sensor, float oldDistance, float newDistance)
        {
            var dictionary = SerializeService(sensor, true);
            dictionary.Add("OldDistance", oldDistance);
            dictionary.Add("NewDistance", newDistance);
            return dictionary;
        }

        public virtual Dictionary<string, object> SerializeServiceCountChange(IMotionSensor sensor, int count)
        {
            var dictionary = SerializeService(sensor, true);
            dictionary.Add("Count", count);
            return dictionary;
        }

        /// <summary>
        /// Both colors are written as normalized channel dictionaries from SerializeColor.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceColorChange(IRgbLight rgbLight, Color oldColor, Color newColor)
        {
            var dictionary = SerializeService(rgbLight, true);
            dictionary.Add("OldColor", SerializeColor(oldColor));
            dictionary.Add("NewColor", SerializeColor(newColor));
            return dictionary;
        }

        public virtual Dictionary<string, object> SerializeServiceColorIndexChange(IRgbLight rgbLight, int oldIndex, int newIndex)
        {
            var dictionary = SerializeService(rgbLight, true);
            dictionary.Add("OldColorIndex", oldIndex);
            dictionary.Add("NewColorIndex", newIndex);
            return dictionary;
        }

        /// <summary>
        /// Both directions are cast to int to match "TiltSensorDirection" in the full sensor data.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceDirectionChange(ITiltSensor sensor, TiltSensorDirection oldDirection, TiltSensorDirection newDirection)
        {
            var dictionary = SerializeService(sensor, true);
            dictionary.Add("OldDirection", (int)oldDirection);
            dictionary.Add("NewDirection", (int)newDirection);
            return dictionary;
        }

        /// <summary>
        /// The old angle may be null and then only "NewAngle" appears; the X and Y layout matches
        /// the "Angle" entry in the full sensor data.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceAngleChange(ITiltSensor sensor, TiltSensorAngle oldAngle, TiltSensorAngle newAngle)
        {
            var dictionary = SerializeService(sensor, true);
            if (oldAngle != null) {
                dictionary.Add("OldAngle", new Dictionary<string, object>(){
                    { "X", oldAngle.X },
                    { "Y", oldAngle.Y }
                });
            }
            dictionary.Add("NewAngle", new Dictionary<string, object>(){
                { "X", newAngle.X },
                { "Y", newAngle.Y }
            });
            return dictionary;
        }

        /// <summary>
        /// Same pattern as the angle change, with a third Z axis and the keys "OldCrash" and
        /// "NewCrash".
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceCrashChange(ITiltSensor sensor, TiltSensorCrash oldCrash, TiltSensorCrash newCrash)
        {
            var dictionary = SerializeService(sensor, true);
            if (oldCrash != null) {
                dictionary.Add("OldCrash", new Dictionary<string, object>(){
                    { "X", oldCrash.X },
                    { "Y", oldCrash.Y },
                    { "Z", oldCrash.Z }
                });
            }
            dictionary.Add("NewCrash", new Dictionary<string, object>(){
                { "X", newCrash.X },
                { "Y", newCrash.Y },
                { "Z", newCrash.Z }
            });
            return dictionary;
        }

        /// <summary>
        /// Adds the reading passed in under the same "MilliVolts" key used in the full sensor data.
        /// </summary>
        public virtual Dictionary<string, object> SerializeServiceVoltageChange(IVoltageSensor sensor, float milliVolts) {
            var dictionary = SerializeService(sensor, true);
            dictionary.Add("MilliVolts", milliVolts);
            return dictionary;
        }

        /// <summary>
        /// Each byte channel is divided by 255.0. For example, R = 128 gives about 0.502, and A =
        /// 255 gives 1.0.
        /// </summary>
        public virtual Dictionary<string, object> SerializeColor(Color color)
        {
            var dictionary = new Dictionary<string, object>()
            {
                {"R", color.R / 255.0},
                {"G", color.G / 255.0},
                {"B", color.B / 255.0},
                {"A", color.A / 255.0}
            };
            return dictionary;
        }

        public virtual Color DeserializeColor(Dictionary<string, object> color)
        {
            // Color is sent as normalized float since it has an alpha part, turn it into a integer (byte) to use it
            try
            {
                return Color.FromArgb((byte) Math.Round(Convert.ToDouble(color["A"])*255),
                    (byte) Math.Round(Convert.ToDouble(color["R"])*255),
                    (byte) Math.Round(Convert.ToDouble(color["G"])*255),
                    (byte) Math.Round(Convert.ToDouble(color["B"])*255));
            }
            catch (Exception ex)
            {
                // A missing key or an unconvertible value is rethrown as an ArgumentException,
                // with the original exception kept as the inner exception.
                throw new ArgumentException("Failed to parse given color dictionary", ex);
            }
        }

        public virtual string ConvertToJSONString(Dictionary<string, object> dictionary)
        {
            // Turns a single payload, such as a device or a change event, into JSON text.
            return SimpleJson.SerializeObject(dictionary);
        }

        public virtual string ConvertToJSONString(List<Dictionary<string, object>> list)
        {
            // Turns a list of payloads, such as the result of SerializeDevices, into a JSON array.
            return SimpleJson.SerializeObject(list);
        }

        public virtual Dictionary<string, object> ParseDictionaryFromJSONString(string jsonString)
        {
            return SimpleJson.DeserializeObject<Dictionary<string, object>>(jsonString);
        }
    }
}
