/*
 * Describes how a hub reports one IO's values: mode, unit, interval and whether it sends
 * notifications. The same shape goes out in INPUT lines and comes back in FORMAT lines.
 */
namespace QuareNex.IO
{
  public enum InputFormatUnit
  {
    Unknown,
    Speed,
    Position,
    MillivoltsMilliamps
  }

  public class InputFormat
  {
    /// <summary>
    /// Counted by the hub; 0 for a format made here and not yet confirmed.
    /// </summary>
    public int Revision { get; set; }

    public int ConnectId { get; set; }

    public int TypeId { get; set; }

    public int Mode { get; set; }

    public uint DeltaInterval { get; set; }

    public InputFormatUnit Unit { get; set; }

    public bool NotificationsEnabled { get; set; }

    /// <summary>
    /// Builds an unconfirmed format: Revision stays 0, and the IO type is stored as its number.
    /// </summary>
    public static InputFormat InputFormatWithConnectId(int connectId, IOType type, int mode, uint deltaInterval, InputFormatUnit unit, bool notificationsEnabled)
    {
      return new InputFormat
      {
        ConnectId = connectId,
        TypeId = (int)type,
        Mode = mode,
        DeltaInterval = deltaInterval,
        Unit = unit,
        NotificationsEnabled = notificationsEnabled
      };
    }
  }
}
