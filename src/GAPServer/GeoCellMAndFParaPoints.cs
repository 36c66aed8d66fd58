/*
 * Builds a depth-based gas model for one geological cell from its test points. Each point's depth
 * comes from the ground and coal-seam rasters, and its value is either gas pressure or gas
 * content, depending on the forecast method. The values are sorted by depth and given a slope per
 * segment: the first slope starts from the rule's regolith depth and pressure, and the last slope
 * is repeated below the deepest point. CalGasPByDepth evaluates this piecewise model. The
 * key-point methods need KeyPointsIndx set and the constructor that takes the key-point
 * dictionary. They read and write GasP on that dictionary's entries and rebuild the depth, value
 * and slope arrays from different point sets, so later CalGasPByDepth calls use the most recent
 * rebuild.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using IXVOTEC.TELVOZO.GAPCommon;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
namespace IXVOTEC.TELVOZO.GAPServer
{
    public class GeoCellMAndFParaPoints
    {
        private IFeature m_pGeoCellFeature;
        private IArray m_pArrayFPPoint;//全部测试点
        
        private double[] m_FPPointP;        //排序后的测试点的瓦斯压力 或者是 瓦斯含量
        private double[] m_FPPointDepth;    //排序后的测试点距离地面的深度
        private double[] m_FPPointM;        //全部测试点各段的瓦斯压力变化率，共 n+1个
        /// <summary>
        /// Keys into m_DicGAPKeyPointInfo, assigned through KeyPointsIndx and null until then.
        /// </summary>
        private List<int> m_KeyPoints;
        /// <summary>
        /// Passed with the coal-seam raster to SpatialOpUtil.GetPointDepth to find each test
        /// point's depth.
        /// </summary>
        private IRasterLayer m_pRasterLayerGround;
        private IRasterLayer m_pRasterLayerCoalSeam;
        /// <summary>
        /// Supplies GasRegolithPressure and GasRegolithDepth, which anchor the first slope in
        /// SortDepthAndCalM.
        /// </summary>
        private GAPForecastRuleSettingInfo m_GAPForecastRuleSettingInfo;
        /// <summary>
        /// GasP and IsCaled are written on these entries in place, so the caller's dictionary sees
        /// the updates.
        /// </summary>
        private Dictionary<int, GAPKeyPointInfo> m_DicGAPKeyPointInfo;
        private EnumGasValueForecastMethod m_pEnumGasValueForecastMethod;
        /// <summary>
        /// Reads depth and value for each test point, then sorts and computes slopes; the slope
        /// array has one more entry than there are points.
        /// </summary>
        public GeoCellMAndFParaPoints(IFeature pFeatureGeoCell, IArray pArrayFPPoints,GAPForecastRuleSettingInfo pGAPForecastRuleSettingInfo, EnumGasValueForecastMethod pEnumGasValueForecastMethod,
            IRasterLayer pRasterLayerGround, IRasterLayer pRasterLayerCoalSeam)
        {
            this.m_pGeoCellFeature = pFeatureGeoCell;
            this.m_pRasterLayerCoalSeam = pRasterLayerCoalSeam;
            this.m_pRasterLayerGround = pRasterLayerGround;
            this.m_pEnumGasValueForecastMethod = pEnumGasValueForecastMethod;
            this.m_GAPForecastRuleSettingInfo = pGAPForecastRuleSettingInfo;
            this.m_pArrayFPPoint = pArrayFPPoints;
            // With zero test points the arrays stay null, and CalGasPByDepth would then throw.
            if ( pArrayFPPoints.Count > 0)
            {
                this.m_FPPointDepth = new double[pArrayFPPoints.Count];
                this.m_FPPointM = new double[pArrayFPPoints.Count + 1];
                this.m_FPPointP = new double[pArrayFPPoints.Count];
                for (int i = 0; i < m_pArrayFPPoint.Count; i++ )
                {
                    IFeature pFeaturePoint = m_pArrayFPPoint.get_Element(i) as IFeature;
                    double PointDepth = SpatialOpUtil.GetPointDepth(pFeaturePoint.ShapeCopy as IPoint, m_pRasterLayerGround, m_pRasterLayerCoalSeam);
                    m_FPPointDepth[i] = PointDepth;
                    double P = 0;
                    // Methods not listed here leave the value at 0.
                    switch (pEnumGasValueForecastMethod)
                    {
                        case EnumGasValueForecastMethod.BPPressureMethod:
                        case EnumGasValueForecastMethod.ApparentGasRatioMehtod:
                        case EnumGasValueForecastMethod.WangGonglouGasPressureMethod:
                            // The unboxing cast needs the field value to be a double; a null or
                            // other type in the field throws InvalidCastException.
                            P = (double)pFeaturePoint.get_Value(pFeaturePoint.Fields.FindField("CH4PRESSURE"));
                            break;
                        case EnumGasValueForecastMethod.BPGasContentMethod:
                        case EnumGasValueForecastMethod.WangGonglouGasContentMethod:
                            P = (double)pFeaturePoint.get_Value(pFeaturePoint.Fields.FindField("GasContent"));
                            break;
                    }
                    m_FPPointP[i] = P;
                }
                SortDepthAndCalM();
            }
        }
        /// <summary>
        /// Same as the first constructor, but also keeps the key-point dictionary that the
        /// key-point methods need.
        /// </summary>
        public GeoCellMAndFParaPoints(IFeature pFeatureGeoCell, IArray pArrayFPPoints,Dictionary<int, GAPKeyPointInfo> DicGAPKeyPointInfo, GAPForecastRuleSettingInfo pGAPForecastRuleSettingInfo,EnumGasValueForecastMethod pEnumGasValueForecastMethod,
            IRasterLayer pRasterLayerGround, IRasterLayer pRasterLayerCoalSeam)
        {
            this.m_pGeoCellFeature = pFeatureGeoCell;
            this.m_pRasterLayerCoalSeam = pRasterLayerCoalSeam;
            this.m_pRasterLayerGround = pRasterLayerGround;
            this.m_GAPForecastRuleSettingInfo = pGAPForecastRuleSettingInfo;
            this.m_pEnumGasValueForecastMethod = pEnumGasValueForecastMethod;
            this.m_pArrayFPPoint = pArrayFPPoints;
            this.m_DicGAPKeyPointInfo = DicGAPKeyPointInfo;
            if (pArrayFPPoints.Count > 0)
            {
                this.m_FPPointDepth = new double[pArrayFPPoints.Count];
                this.m_FPPointM = new double[pArrayFPPoints.Count + 1];
                this.m_FPPointP = new double[pArrayFPPoints.Count];
                for (int i = 0; i < m_pArrayFPPoint.Count; i++)
                {
                    IFeature pFeaturePoint = m_pArrayFPPoint.get_Element(i) as IFeature;
                    double PointDepth = SpatialOpUtil.GetPointDepth(pFeaturePoint.ShapeCopy as IPoint, m_pRasterLayerGround, m_pRasterLayerCoalSeam);
                    m_FPPointDepth[i] = PointDepth;
                    double P = 0;
                    switch (pEnumGasValueForecastMethod)
                    {
                        case EnumGasValueForecastMethod.BPPressureMethod:
                        case EnumGasValueForecastMethod.ApparentGasRatioMehtod:
                        case EnumGasValueForecastMethod.WangGonglouGasPressureMethod:
                            P = (double)pFeaturePoint.get_Value(pFeaturePoint.Fields.FindField("CH4PRESSURE"));
                            break;
                        case EnumGasValueForecastMethod.BPGasContentMethod:
                        case EnumGasValueForecastMethod.WangGonglouGasContentMethod:
                            P = (double)pFeaturePoint.get_Value(pFeaturePoint.Fields.FindField("GasContent"));
                            break;
                    }
                    m_FPPointP[i] = P;
                }
                SortDepthAndCalM();
            }
        }
        //计算所有关键点的压力
        public void CalKeyPointsGasP()
        {
            // Each key point is evaluated at its depth; the first result is stored, and later
            // results are averaged with the stored one, so a stored 1.2 and a new 1.6 give 1.4.
            for (int i = 0; i < m_KeyPoints.Count; i++)
            {
                GAPKeyPointInfo pGAPKeyPointInfo = m_DicGAPKeyPointInfo[m_KeyPoints[i]];
                double P=CalGasPByDepth(pGAPKeyPointInfo.Depth);
                if(pGAPKeyPointInfo.IsCaled)
                {
                    pGAPKeyPointInfo.GasP=(P+pGAPKeyPointInfo.GasP)/2.0;
                }
                else
                {
                    pGAPKeyPointInfo.GasP=P;
                    pGAPKeyPointInfo.IsCaled=true;
                }
            }
        }
        //添加其他已计算的关键点并排序分段计算，再计算指定关键点的压力值
        public void AddKeyPointsSortDepthAndCalM(int KeyPointIndex)
        {
            // Counts the key points other than KeyPointIndex that are already calculated; test
            // points are left out of this model.
            int index=0;
            for (int i = 0; i < m_KeyPoints.Count; i++)
            {
                if (!(m_KeyPoints[i] == KeyPointIndex || (!m_DicGAPKeyPointInfo[m_KeyPoints[i]].IsCaled)))
                    index++;
            }
            // When no such key point exists, the arrays and the target key point are left
            // unchanged.
            if (index > 0)
            {
                // The arrays are replaced, so later CalGasPByDepth calls use this key-point-only
                // model.
                m_FPPointDepth = new double[index];
                m_FPPointP = new double[index];
                m_FPPointM = new double[index + 1];

                index = 0;
                for (int i = 0; i < m_KeyPoints.Count; i++)
                {
                    if (!(m_KeyPoints[i] == KeyPointIndex || (!m_DicGAPKeyPointInfo[m_KeyPoints[i]].IsCaled)))
                    {
                        m_FPPointDepth[index] = m_DicGAPKeyPointInfo[m_KeyPoints[i]].Depth;
                        m_FPPointP[index] = m_DicGAPKeyPointInfo[m_KeyPoints[i]].GasP;
                        index++;
                    }
                }
                SortDepthAndCalM();
                double P=CalGasPByDepth(m_DicGAPKeyPointInfo[KeyPointIndex].Depth);
                // An already calculated target is averaged with the new value; otherwise the value
                // is set and the IsCaled flag is not changed here.
                if(m_DicGAPKeyPointInfo[KeyPointIndex].IsCaled)
                {
                    m_DicGAPKeyPointInfo[KeyPointIndex].GasP=(m_DicGAPKeyPointInfo[KeyPointIndex].GasP+P)/2.0;
                }
                else
                {
                    m_DicGAPKeyPointInfo[KeyPointIndex].GasP=P;
                }
            }
        }
        //添加所有测试点和关键点，重新排序分段计算
        public void AddAllFParaPointsAndKeyPointsSortDepthAndCalM()
        {
            // Combines re-read test points with all key points, whatever their IsCaled state, so
            // uncalculated key points add their current GasP.
            m_FPPointDepth = new double[m_pArrayFPPoint.Count + m_KeyPoints.Count];
            m_FPPointP = new double[m_pArrayFPPoint.Count + m_KeyPoints.Count];
            m_FPPointM = new double[m_pArrayFPPoint.Count + m_KeyPoints.Count + 1];
            for (int i = 0; i < m_pArrayFPPoint.Count; i++)
            {
                IFeature pFeaturePoint = m_pArrayFPPoint.get_Element(i) as IFeature;

                #region 分段求瓦斯压力增长率

                double PointDepth = SpatialOpUtil.GetPointDepth(pFeaturePoint.ShapeCopy as IPoint, m_pRasterLayerGround, m_pRasterLayerCoalSeam);
                m_FPPointDepth[i] = PointDepth;
                double P = 0;
                switch (m_pEnumGasValueForecastMethod)
                {
                    case EnumGasValueForecastMethod.BPPressureMethod:
                    case EnumGasValueForecastMethod.ApparentGasRatioMehtod:
                    case EnumGasValueForecastMethod.WangGonglouGasPressureMethod:
                        P = (double)pFeaturePoint.get_Value(pFeaturePoint.Fields.FindField("CH4PRESSURE"));
                        break;
                    case EnumGasValueForecastMethod.BPGasContentMethod:
                    case EnumGasValueForecastMethod.WangGonglouGasContentMethod:
                        P = (double)pFeaturePoint.get_Value(pFeaturePoint.Fields.FindField("GasContent"));
                        break;
                }
                m_FPPointP[i] = P;
                #endregion
            }
            for (int j = 0; j < m_KeyPoints.Count; j++)
            {
                m_FPPointDepth[j + m_pArrayFPPoint.Count] = m_DicGAPKeyPointInfo[m_KeyPoints[j]].Depth;
                m_FPPointP[j + m_pArrayFPPoint.Count] = m_DicGAPKeyPointInfo[m_KeyPoints[j]].GasP;
            }
            this.SortDepthAndCalM();
        }
        /// <summary>
        /// Needs the arrays sorted by SortDepthAndCalM. Example: regolith at depth 100 with
        /// pressure 0.2, and points at depths 300 and 500 with values 1.0 and 2.0, give slopes
        /// 0.004, 0.005 and 0.005. Depth 200 then gives 0.6 and depth 600 gives 2.5.
        /// </summary>
        public double CalGasPByDepth(double Depth)
        {
            /*如果计算深度小于最小的测试点深度
         则等于该测试点深度的压力值 加上从该测试点到最小深度的点的压力变化之和
         */
            if (Depth <= this.m_FPPointDepth[0])
            {
                return (Depth - this.m_FPPointDepth[0]) * m_FPPointM[0] + m_FPPointP[0];

            }
            //如果计算的深度大于最大的测试点点深度
            //则等于该点的压力值加上 从该点开始到计算深度的压力变化之和
            else if (Depth >= this.m_FPPointDepth[m_FPPointDepth.Length - 1])
            {
                // Below the deepest point, the value extends linearly with the last slope, which
                // SortDepthAndCalM copied into the extra final slot.
                return m_FPPointM[m_FPPointDepth.Length] * (Depth - m_FPPointDepth[m_FPPointDepth.Length - 1]) + m_FPPointP[m_FPPointDepth.Length - 1];
            }
            else
            {
                // Between two points the curve is Pi + d*Mi + d^2*(Mi+1-Mi)/(Hi+1-Hi), which
                // reduces to Pi+1 at the upper end. In the example, depth 400 gives 1.0 + 0.4 +
                // 0.05 = 1.45, and depth 500 gives exactly 2.0.
                for (int i = 0; i < m_FPPointDepth.Length - 1; i++)
                {
                    if (Depth >= m_FPPointDepth[i] && Depth <= m_FPPointDepth[i + 1])
                    {
                        //抛物线参数=（mi+1-mi）/(Hi+1-Hi)
                        double B = (m_FPPointM[i + 1] - m_FPPointM[i]) / (m_FPPointDepth[i + 1] - m_FPPointDepth[i]);
                            //抛物线方程：P=M(H-Hi)+B*(H-Hi)平方 + Pi
                            return m_FPPointP[i] + (Depth - m_FPPointDepth[i]) * m_FPPointM[i] + (Depth - m_FPPointDepth[i]) * (Depth - m_FPPointDepth[i]) * B;
                    }
                }
                // Reached only when no interval comparison holds, for example when Depth is NaN,
                // in which case 0 is returned.
                return 0;
            }
        }
        public int FParaPointsCount
        {
            get
            {
                // Counts the original test points only, not the current array length after key
                // points were added.
                return this.m_pArrayFPPoint.Count;
            }
        }
        public List<int> KeyPointsIndx
        {
            get
            {
                // The list is stored by reference, so later changes to it show up in the key-point
                // methods.
                return this.m_KeyPoints;
            }
            set
            {
                this.m_KeyPoints = value;
            }
        }
        private void SortDepthAndCalM()
        {
            // An in-place quadratic exchange sort by ascending depth, with each value swapped
            // along with its depth so the pairs stay aligned.
            for (int i = 0; i < m_FPPointDepth.Length; i++)
            {
                for (int j = i; j < m_FPPointDepth.Length; j++)
                {
                    if (m_FPPointDepth[i] > m_FPPointDepth[j])
                    {
                        double a = m_FPPointDepth[i];
                        m_FPPointDepth[i] = m_FPPointDepth[j];
                        m_FPPointDepth[j] = a;
                        double c = m_FPPointP[i];
                        m_FPPointP[i] = m_FPPointP[j];
                        m_FPPointP[j] = c;
                    }
                }
            }
            // The first slope runs from the regolith depth and pressure to the shallowest point.
            // Two entries at the same depth make a divisor zero, which gives infinity or NaN
            // rather than an exception.
            this.m_FPPointM[0] = (this.m_FPPointP[0] - this.m_GAPForecastRuleSettingInfo.GasRegolithPressure) / (this.m_FPPointDepth[0] - this.m_GAPForecastRuleSettingInfo.GasRegolithDepth);
            for (int i = 1; i < this.m_FPPointDepth.Length; i++)
            {
                m_FPPointM[i] = (m_FPPointP[i] - m_FPPointP[i - 1]) / (m_FPPointDepth[i] - m_FPPointDepth[i - 1]);
            }
            // The last slope is copied into slot n so that extrapolation below the deepest point
            // uses it.
            m_FPPointM[m_FPPointDepth.Length] = m_FPPointM[m_FPPointDepth.Length - 1];
        }
    }
}
