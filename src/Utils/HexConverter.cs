using System;

namespace QuareNex.Utils
{
  /// <summary>
  /// Bytes as two hex digits each, as the port carries them: { 0x7F, 0x01 } is "7F01".
  /// </summary>
  public static class HexConverter
  {
    public static String ToHex(byte[] data)
    {
      return BitConverter.ToString(data).Replace("-", "");
    }

    public static byte[] FromHex(String hex)
    {
      if (hex.Length % 2 != 0)
      {
        throw new FormatException(String.Format("Odd number of hex digits: {0}", hex));
      }
      var data = new byte[hex.Length / 2];
      for (int i = 0; i < data.Length; i++)
      {
        data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
      }
      return data;
    }
  }
}
