/*
 * Internal tone player that only sends OUTPUT lines; it sets no default format and decodes no
 * values.
 */
using System;
using QuareNex.IO;
using QuareNex.Service;

namespace QuareNex.Bluetooth.Services
{
  /// <summary>
  /// Sends the frequency and the duration as two little-endian UInt16; 00000000 stops the tone.
  /// </summary>
  public class BluetoothPiezoTonePlayer : BluetoothService, IPiezoTonePlayer
  {
    internal BluetoothPiezoTonePlayer(BluetoothDevice device, ConnectInfo connectInfo) : base(device, connectInfo)
    {
      IsInternalService = true;
    }

    public void PlayFrequency(int frequency, int milliseconds)
    {
      // 440 Hz for 1000 ms goes out as the bytes B8 01 E8 03; values above 65535 lose their high
      // bits.
      WriteOutput((byte)frequency, (byte)(frequency >> 8), (byte)milliseconds, (byte)(milliseconds >> 8));
    }

    public void PlayNote(PiezoTonePlayerNote note, int octave, int milliseconds)
    {
      // Note A in octave 5 is 12 semitones above A4, so the frequency is 440 × 2 = 880 Hz.
      var semitonesFromA4 = 12 * (octave - 4) + (note - PiezoTonePlayerNote.A);
      PlayFrequency((int)Math.Round(440 * Math.Pow(2, semitonesFromA4 / 12.0)), milliseconds);
    }

    public void StopPlaying()
    {
      WriteOutput(0, 0, 0, 0);
    }
  }
}
