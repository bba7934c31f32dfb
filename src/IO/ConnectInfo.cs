/*
 * Describes one IO attached to a hub, filled from the fields of an ATTACHED line.
 */
using QuareNex.Generic;

namespace QuareNex.IO
{
  public class ConnectInfo
  {
    public int ConnectId { get; set; }

    public int HubIndex { get; set; }

    public IOType Type { get; set; }

    public Revision HardwareVersion { get; set; }

    public Revision FirmwareVersion { get; set; }
  }
}
