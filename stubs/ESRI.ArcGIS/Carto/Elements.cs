// ArcObjects 替身（stand-in）：ESRI.ArcGIS.Carto 的图形元素，只保存取值（IGraphicsContainer 在地图部分）。
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface IElement
    {
        IGeometry Geometry { get; set; }
    }

    public interface ITextElement
    {
        string Text { get; set; }
    }

    public class TextElementClass : ITextElement, IElement
    {
        public string Text { get; set; }
        public IGeometry Geometry { get; set; }
    }

    // 服务端 MapLayerAOUtil.DrawGraphic 按几何类型选用的图形元素
    public class MarkerElementClass : IElement
    {
        public IGeometry Geometry { get; set; }
    }

    public class LineElementClass : IElement
    {
        public IGeometry Geometry { get; set; }
    }

    public class PolygonElementClass : IElement
    {
        public IGeometry Geometry { get; set; }
    }
}
