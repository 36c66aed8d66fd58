/*
 * Provides helpers for a map: typed lookup of a layer by name, ignoring case, and adding a
 * geometry to a view as a graphic element. Both lookups share one scan and cast its result with
 * as, so a name that matches a layer of the other kind returns null, exactly as a missing name
 * does.
 */
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

namespace IXVOTEC.TELVOZO.MapLayerManagerLib
{
    /// <summary>
    /// 地图图层操作工具
    /// </summary>
    public static class MapLayerAOUtil
    {
        /// <summary>
        /// 按名称（不区分大小写）在地图中查找矢量图层，未找到时返回null
        /// </summary>
        public static IFeatureLayer FindFeatureLayerByNameFromMap(IMap pMap, string LayerName)
        {
            return FindLayerByNameFromMap(pMap, LayerName) as IFeatureLayer;
        }

        /// <summary>
        /// 按名称（不区分大小写）在地图中查找栅格图层，未找到时返回null
        /// </summary>
        public static IRasterLayer FindRasterLayerByNameFromMap(IMap pMap, string LayerName)
        {
            return FindLayerByNameFromMap(pMap, LayerName) as IRasterLayer;
        }

        private static ILayer FindLayerByNameFromMap(IMap pMap, string LayerName)
        {
            if (pMap == null) return null;
            // Layers are checked in index order and the first match wins: with "GeoCell" at index
            // 0 and "GEOCELL" at index 1, searching for "geocell" returns the layer at index 0.
            for (int i = 0; i < pMap.LayerCount; i++)
            {
                ILayer pLayer = pMap.get_Layer(i);
                if (string.Equals(pLayer.Name, LayerName, StringComparison.OrdinalIgnoreCase))
                {
                    return pLayer;
                }
            }
            return null;
        }

        /// <summary>
        /// 在视图上绘制几何图形（加入视图的图形容器）
        /// </summary>
        public static void DrawGraphic(IActiveView pActiveView, IGeometry pGeometry)
        {
            DrawGraphic(pActiveView, pGeometry, null);
        }

        /// <summary>
        /// 以指定符号在视图上绘制几何图形（加入视图的图形容器）；视图为空时不绘制。
        /// 服务端的内存地图不显示，符号不影响结果
        /// </summary>
        public static void DrawGraphic(IActiveView pActiveView, IGeometry pGeometry, ISymbol pSymbol)
        {
            if (pActiveView == null || pGeometry == null) return;
            IElement pElement;
            // Points get a marker element and polylines a line element; every other geometry,
            // including polygons and envelopes, gets a polygon element.
            if (pGeometry is IPoint)
            {
                pElement = new MarkerElementClass();
            }
            else if (pGeometry is IPolyline)
            {
                pElement = new LineElementClass();
            }
            else
            {
                pElement = new PolygonElementClass();
            }
            pElement.Geometry = pGeometry;
            // The element is added at z-order 0, and the view is not refreshed here.
            pActiveView.GraphicsContainer.AddElement(pElement, 0);
        }
    }
}
