/*
 * Hub version and maker details, which DeviceManager fills from a CONNECTED line's fields.
 */
using System;
using QuareNex.Generic;

namespace QuareNex.Device
{
  public class DeviceInfo
  {
    public Revision FirmwareRevision { get; set; }

    public Revision HardwareRevision { get; set; }

    public Revision SoftwareRevision { get; set; }

    public String ManufacturerName { get; set; }
  }
}
