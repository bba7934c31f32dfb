using System.Drawing;

namespace QuareNex.Service
{
  public enum RgbLightMode
  {
    Discrete,
    Absolute
  }

  /// <summary>
  /// In Absolute mode the light shows Color, in Discrete mode the colour at ColorIndex.
  /// </summary>
  public interface IRgbLight : IService
  {
    RgbLightMode RGBMode { get; set; }

    Color Color { get; set; }

    int ColorIndex { get; set; }

    Color DefaultColor { get; }

    int DefaultColorIndex { get; }

    void SwitchOff();

    void SwitchToDefaultColor();
  }

  public interface IRgbLightDelegate : IServiceDelegate
  {
    void DidUpdateColor(IRgbLight rgbLight, Color oldColor, Color newColor);

    void DidUpdateColorIndex(IRgbLight rgbLight, int oldIndex, int newIndex);
  }
}
