// ArcObjects 替身（stand-in）：服务器端内存地图、要素图层、栅格图层、图形容器（只存元素）。
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using NtsEnvelope = NetTopologySuite.Geometries.Envelope;

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer
    {
        string Name { get; set; }
    }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
        /// <summary>同 FeatureClass.Search。</summary>
        IFeatureCursor Search(IQueryFilter queryFilter, bool recycling);
    }

    public interface IRasterLayer : ILayer
    {
        IRaster Raster { get; }
        void CreateFromRaster(IRaster raster);
    }

    public interface IGraphicsContainer
    {
        void AddElement(IElement Element, int zorder);
        /// <summary>ServerMapEntity.ReloadSdeMapLayer 调用。</summary>
        void DeleteAllElements();
    }

    public interface IActiveView
    {
        /// <summary>各图层范围的并；空地图为零范围，不为 null。</summary>
        IEnvelope Extent { get; }
        IGraphicsContainer GraphicsContainer { get; }
    }

    public interface IMap
    {
        string Name { get; set; }
        int LayerCount { get; }
        ILayer get_Layer(int index);
        void AddLayer(ILayer layer);
        void ClearLayers();
    }

    public class FeatureLayerClass : IFeatureLayer
    {
        private string m_Name;

        /// <summary>未设时为要素类的名字。</summary>
        public string Name
        {
            get { return m_Name ?? ((FeatureClass as IDataset) != null ? ((IDataset)FeatureClass).Name : null); }
            set { m_Name = value; }
        }

        public IFeatureClass FeatureClass { get; set; }

        public IFeatureCursor Search(IQueryFilter queryFilter, bool recycling)
        {
            return FeatureClass.Search(queryFilter, recycling);
        }
    }

    public class RasterLayerClass : IRasterLayer
    {
        private string m_Name;

        /// <summary>未设时为栅格的名字。</summary>
        public string Name
        {
            get { return m_Name ?? ((Raster as IDataset) != null ? ((IDataset)Raster).Name : null); }
            set { m_Name = value; }
        }

        public IRaster Raster { get; private set; }

        public void CreateFromRaster(IRaster raster) { Raster = raster; }
    }

    /// <summary>地图：图层按加入顺序；自身也是 IActiveView 与图形容器。</summary>
    public class MapClass : IMap, IActiveView, IGraphicsContainer
    {
        private readonly List<ILayer> m_Layers = new List<ILayer>();
        private readonly List<IElement> m_Elements = new List<IElement>();

        public string Name { get; set; } = "Layers";
        public int LayerCount { get { return m_Layers.Count; } }
        public ILayer get_Layer(int index) { return m_Layers[index]; }
        public void AddLayer(ILayer layer) { m_Layers.Add(layer); }
        public void ClearLayers() { m_Layers.Clear(); }

        public IGraphicsContainer GraphicsContainer { get { return this; } }
        public void AddElement(IElement Element, int zorder) { m_Elements.Add(Element); }
        public void DeleteAllElements() { m_Elements.Clear(); }

        /// <summary>
        /// This stub returns the union of all layer extents, where a raster's extent is its grid
        /// origin plus columns or rows times cell size, and it returns a zero envelope at the
        /// origin when no layer has a shape. In ArcObjects, IActiveView.Extent is the view's
        /// visible extent, and FullExtent gives the extent of the data.
        /// </summary>
        public IEnvelope Extent
        {
            get
            {
                NtsEnvelope all = new NtsEnvelope();
                foreach (ILayer layer in m_Layers)
                {
                    NtsEnvelope e = LayerExtent(layer);
                    if (e != null) all.ExpandToInclude(e);
                }
                IEnvelope env = new EnvelopeClass();
                if (all.IsNull) all = new NtsEnvelope(0, 0, 0, 0);
                env.XMin = all.MinX; env.YMin = all.MinY; env.XMax = all.MaxX; env.YMax = all.MaxY;
                return env;
            }
        }

        private static NtsEnvelope LayerExtent(ILayer layer)
        {
            FeatureClassBase fc = (layer is IFeatureLayer) ? ((IFeatureLayer)layer).FeatureClass as FeatureClassBase : null;
            if (fc != null) return fc.GetExtent();
            Geodatabase.Raster r = (layer is IRasterLayer) ? ((IRasterLayer)layer).Raster as Geodatabase.Raster : null;
            if (r == null) return null;
            AsciiGrid g = r.Grid;
            return new NtsEnvelope(g.XLL, g.XLL + g.NCols * g.CellSize, g.YLL, g.YLL + g.NRows * g.CellSize);
        }
    }
}
