/*
 * Two spatial helpers for the gas calculation: one finds a feature near a point through an
 * envelope search, the other gives seam burial depth at a point as the elevation difference
 * between two raster surfaces, the same way GasPCalculateUtil.GetRasterH does. Both swallow
 * exceptions and return null or 0.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Analyst3D;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// 空间操作工具
    /// </summary>
    internal static class SpatialOpUtil
    {
        /// <summary>
        /// 从要素层中找出点周围搜索范围内的第一个要素
        /// </summary>
        /// <param name="SearchDist">搜索范围</param>
        /// <param name="pPoint">输入点</param>
        /// <param name="pFeaturelayer">要素图层</param>
        /// <returns>符合条件的要素</returns>
        public static IFeature FindFeatureFromFeatureLayer(double SearchDist, IPoint pPoint,IFeatureLayer pFeaturelayer)
        {
            try
            {
                IEnvelope pExt = pPoint.Envelope;
                // Additive expansion moves each side out by SearchDist, giving a square 2 *
                // SearchDist wide around the point.
                pExt.Expand(SearchDist, SearchDist, false);
                ISpatialFilter pFilter = new SpatialFilterClass();
                pFilter.Geometry = pExt;
                pFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                IFeatureCursor pCursor = pFeaturelayer.FeatureClass.Search(pFilter, false);
                // Returns the first intersecting feature in cursor order, not the nearest one, or
                // null when none intersects.
                IFeature pFeature = pCursor.NextFeature();
                return pFeature;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 用来获取一个指定点的深度
        /// </summary>
        /// <param name="pPoint">任意点</param>
        /// <param name="pRasterOverlayer">上覆栅格图层</param>
        /// <param name="pRasterUnderlayer">下垫栅格图层</param>
        /// <returns></returns>
        public static double GetPointDepth(IPoint pPoint, IRasterLayer pRasterOverlayer, IRasterLayer pRasterUnderlayer)
        {
            try
            {
                IRaster pGndRaster = pRasterOverlayer.Raster;//展示地面的栅格
                IRaster pCoalRaster = pRasterUnderlayer.Raster;//展示煤体顶面的栅格

                IRasterSurface pGndRasterSurface = new RasterSurfaceClass();//将栅格转化为空间分析可以调用的面
                pGndRasterSurface.PutRaster(pGndRaster, 0);
                ISurface pGndSurface = pGndRasterSurface as ISurface;

                IRasterSurface pCoalRasterSurface = new RasterSurfaceClass();//将栅格转化为空间分析可以调用的面
                pCoalRasterSurface.PutRaster(pCoalRaster, 0);
                ISurface pCoalSurface = pCoalRasterSurface as ISurface;
                // Overlayer elevation minus underlayer elevation; any failure returns 0.
                double sglDepth = pGndSurface.GetElevation(pPoint) - pCoalSurface.GetElevation(pPoint);
                return sglDepth;
            }
            catch (Exception)
            {
                return 0.0F;
            }
        }

    }
}
