// ArcObjects 替身（stand-in）：ESRI.ArcGIS.Display 的颜色与符号，只保存取值（调试绘图用，不参与计算）。
namespace ESRI.ArcGIS.Display
{
    /// <summary>
    /// Empty here, unlike ArcObjects' ISymbol, which declares Draw and SetupDC.
    /// </summary>
    public interface ISymbol
    {
    }

    /// <summary>
    /// Only RGB here; ArcObjects' IColor also has Transparency and CMYK.
    /// </summary>
    public interface IColor
    {
        /// <summary>Red + Green*256 + Blue*65536。</summary>
        int RGB { get; set; }
    }

    public interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }

    public interface ISimpleFillSymbol
    {
        IColor Color { get; set; }
    }

    public interface ISimpleMarkerSymbol
    {
        double Size { get; set; }
        IColor Color { get; set; }
    }

    public interface ILineSymbol
    {
        IColor Color { get; set; }
    }

    /// <summary>coclass 名；新建为黑色。</summary>
    public class RgbColor : IRgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }

        public int RGB
        {
            get { return Red + Green * 256 + Blue * 65536; }
            set
            {
                Red = value & 0xFF;
                Green = (value >> 8) & 0xFF;
                Blue = (value >> 16) & 0xFF;
            }
        }

        /// <summary>符号设置颜色时存副本（ArcObjects 也是复制颜色）。</summary>
        internal static IColor CopyOf(IColor color)
        {
            return color == null ? null : new RgbColorClass { RGB = color.RGB };
        }
    }

    public class RgbColorClass : RgbColor
    {
    }

    /// <summary>coclass 名。</summary>
    public class SimpleFillSymbol : ISimpleFillSymbol, ISymbol
    {
        IColor color;
        public IColor Color { get { return color; } set { color = RgbColor.CopyOf(value); } }
    }

    public class SimpleFillSymbolClass : SimpleFillSymbol
    {
    }

    public class SimpleMarkerSymbolClass : ISimpleMarkerSymbol, ISymbol
    {
        IColor color;
        public double Size { get; set; }
        public IColor Color { get { return color; } set { color = RgbColor.CopyOf(value); } }
    }

    public class SimpleLineSymbolClass : ILineSymbol, ISymbol
    {
        IColor color;
        public IColor Color { get { return color; } set { color = RgbColor.CopyOf(value); } }
    }
}
