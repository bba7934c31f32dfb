using System;

namespace QuareNex.Generic
{
  /// <summary>
  /// A version as the hub sends it, e.g. "1.0.00.0023".
  /// </summary>
  public class Revision
  {
    public Revision(String text)
    {
      StringRepresentation = text;
    }

    public String StringRepresentation { get; private set; }
  }
}
