/*
 * Internal RGB light that starts in Discrete mode with notifications off. It keeps the colour and
 * index it last sent, starting from blue and index 3.
 */
using System.Drawing;
using QuareNex.IO;
using QuareNex.Service;

namespace QuareNex.Bluetooth.Services
{
  /// <summary>
  /// Sends a colour as R G B, and a colour index as one byte.
  /// </summary>
  public class BluetoothRgbLight : BluetoothService, IRgbLight
  {
    private Color color;
    private int colorIndex;

    internal BluetoothRgbLight(BluetoothDevice device, ConnectInfo connectInfo) : base(device, connectInfo)
    {
      IsInternalService = true;
      // Show uses Discrete until the hub confirms a change to Absolute.
      SetDefaultInputFormat((int)RgbLightMode.Discrete, InputFormatUnit.Unknown, false);
      color = DefaultColor;
      colorIndex = DefaultColorIndex;
    }

    public RgbLightMode RGBMode
    {
      get { return (RgbLightMode)Mode; }
      set { Mode = (int)value; }
    }

    public Color Color
    {
      get { return color; }
      set
      {
        var oldColor = color;
        color = value;
        // Three bytes are written whatever the mode; only Show chooses between colour and index.
        WriteOutput(value.R, value.G, value.B);
        // Delegates hear of the change as soon as it is sent, without any answer from the hub.
        Notify<IRgbLightDelegate>(d => d.DidUpdateColor(this, oldColor, value));
      }
    }

    public int ColorIndex
    {
      get { return colorIndex; }
      set
      {
        var oldIndex = colorIndex;
        colorIndex = value;
        // Only the low byte is sent: 259 goes out as 3, while colorIndex keeps 259.
        WriteOutput((byte)value);
        Notify<IRgbLightDelegate>(d => d.DidUpdateColorIndex(this, oldIndex, value));
      }
    }

    public Color DefaultColor
    {
      get { return Color.Blue; }
    }

    public int DefaultColorIndex
    {
      get { return 3; }
    }

    public void SwitchOff()
    {
      // In Absolute mode this sends black as 00 00 00; in Discrete mode it sends index 0.
      Show(Color.Black, 0);
    }

    public void SwitchToDefaultColor()
    {
      Show(DefaultColor, DefaultColorIndex);
    }

    /// <summary>
    /// Sets the colour in Absolute mode and the index in Discrete mode.
    /// </summary>
    private void Show(Color absoluteColor, int index)
    {
      if (RGBMode == RgbLightMode.Absolute)
      {
        Color = absoluteColor;
      }
      else
      {
        ColorIndex = index;
      }
    }
  }
}
