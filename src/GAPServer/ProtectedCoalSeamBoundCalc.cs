/*
 * Collects every polygon in one coal seam's protected-area layer of the map, together with the
 * residual gas pressure stored on each feature. The constructor keeps the map that the lookup
 * searches. GetProtectedAreasOfCurCoalSeam finds the layer by a full name built from the seam code
 * and walks its features with a cursor. It repairs each polygon's topology and returns polygon and
 * GASPRESSURE pairs in the order the cursor yields them.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using IXVOTEC.TELVOZO.MapLayerManagerLib;
using IXVOTEC.TELVOZO.ZipName;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// 保护层开采的被保护范围计算：读取当前煤层的被保护区及其残余瓦斯压力
    /// </summary>
    public class ProtectedCoalSeamBoundCalc
    {
        private IMap m_pMap = null;
        private PointGasValueForecast m_pPointGasValueForecast = null;

        public ProtectedCoalSeamBoundCalc(IMap pMap, PointGasValueForecast pPointGasValueForecast)
        {
            m_pMap = pMap;
            m_pPointGasValueForecast = pPointGasValueForecast;
        }

        /// <summary>
        /// 获取当前煤层的全部被保护区
        /// </summary>
        /// <param name="MineCode">矿井编码</param>
        /// <param name="CoalSeamCode">煤层编码</param>
        /// <returns>被保护区及其残余瓦斯压力</returns>
        public List<ProtectedAreaResultInfo> GetProtectedAreasOfCurCoalSeam(string MineCode, string CoalSeamCode)
        {
            List<ProtectedAreaResultInfo> lstProtectedAreaResultInfo = new List<ProtectedAreaResultInfo>();
            IFeatureLayer pProtectedAreaFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(m_pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_PROTECTEDAREA, CoalSeamCode, EnumGeometryType.POLYGON));

            // A null filter selects all features, and a non-recycling cursor hands out a separate
            // feature object on each NextFeature call.
            IFeatureCursor pFeatureCursor = pProtectedAreaFeatureLayer.FeatureClass.Search(null, false);
            IFeature pFeature = pFeatureCursor.NextFeature();
            while (pFeature != null)
            {
                // ShapeCopy gives a separate polygon, so the topology repair below works on the
                // copy and not on the geometry held by the feature.
                IPolygon pProtectedArea = pFeature.ShapeCopy as IPolygon;
                GAPCommonUtil.MakePolygonTopoValid(pProtectedArea);
                // GASPRESSURE must exist and hold a non-null double. A missing field gives index
                // -1 from FindField, and the unboxing cast throws on DBNull or on a value boxed as
                // another type such as float or decimal.
                double dblGasPressure = (double)pFeature.get_Value(pFeature.Fields.FindField("GASPRESSURE"));
                lstProtectedAreaResultInfo.Add(new ProtectedAreaResultInfo(pProtectedArea, dblGasPressure));
                pFeature = pFeatureCursor.NextFeature();
            }
            // A layer with no features yields an empty list, not null.
            return lstProtectedAreaResultInfo;
        }
    }
}
