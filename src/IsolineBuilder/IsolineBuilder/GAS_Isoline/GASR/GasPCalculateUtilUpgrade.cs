/*
 * Estimates gas pressure at a point from its depth with straight-line depth–pressure relations,
 * and averages coal and gas test parameters read from the features of a layer. The static
 * estimators anchor the line at the regolith (weathered zone) pressure and depth, and one of them
 * also uses a single test feature's CH4PRESSURE value and its depth, which
 * SpatialOpUtil.GetPointDepth gets from two raster layers.
 * GAPParamAvgValueInfo.GetGAPParamAvgValueInfo walks every feature once, adds up each named field
 * where it holds a value, and divides by that field's own count. The results go into properties of
 * a new instance, and a field with no values leaves its property at 0.
 */
using System;

using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;


using IXVOTEC.TELVOZO.GAPCommon;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// Stateless helpers that compute gas pressure from depth. Each method returns the pressure on
    /// a straight line through a reference depth and pressure, evaluated at the requested depth.
    /// </summary>
    public static class GasPCalculateUtilUpgrade
    {
        /// <summary>
        /// Uses only the regolith values, so the line it follows passes through depth 0 with
        /// pressure 0. Example: pressure 0.74 at depth 200 and point depth 500 give a slope of
        /// 0.0037 and a result of 0.0037 * 300 + 0.74 = 1.85.
        /// </summary>
        public static double Get0FParaPointGasP(double dblPointDepth, double GasRegolithPressure, double GasRegolithDepth)
        {
            // The pressure gradient per unit depth. A regolith depth of 0 makes this double
            // division give Infinity or NaN rather than throw an exception.
            double Li = GasRegolithPressure / GasRegolithDepth;
            // The point-slope form adds the gradient times the depth beyond the regolith to the
            // regolith pressure. Algebraically this equals Li * dblPointDepth, so points shallower
            // than the regolith get a proportionally smaller pressure.
            return Li * (dblPointDepth - GasRegolithDepth) + GasRegolithPressure;
        }
 

        /**
         * 计算只有 1 个测试点的地质单元中任意点的瓦斯压力
         * 
         * param dblPointDetpth          计算点深度
         * param pFParaPointFeature      一个包含的 FParaPoint 的 FeatureLayer* 
         * param GasRegolithPressure     瓦斯风化带压力
         * param GasRegolithDepth        覆盖层深度
         */
        public static double Get1FaraPoint1GeoCellGasP(double dblPointDetpth,
            IFeature pFParaPointFeature, double GasRegolithPressure, double GasRegolithDepth,
            IRasterLayer pRasterLayerOver, IRasterLayer pRasterLayerUnder, EnumGasValueForecastMethod pEnumGasValueForecastMethod)
        {
            //1 类测试数据 FParaPoint 的压力
            double dblFParaPointGasP = (double)(pFParaPointFeature.get_Value(pFParaPointFeature.Fields.FindField("CH4PRESSURE")));

            //1 类测试数据 FParaPoint 的高程
            double dblFParaPointDepth = SpatialOpUtil.GetPointDepth(pFParaPointFeature.ShapeCopy as IPoint, pRasterLayerOver, pRasterLayerUnder);

            //深度-压力的梯度系数
            double Li = (dblFParaPointGasP - GasRegolithPressure) / (dblFParaPointDepth - GasRegolithDepth);

            //根据 FParaPoint 与当前计算点的深度，计算该任意点的瓦斯压力
            return (dblPointDetpth - dblFParaPointDepth) * Li + dblFParaPointGasP;
        }
    }

    /// <summary>
    /// Holds per-parameter mean values taken from a feature layer's attribute table. The static
    /// factory fills an instance, and the properties are plain get/set wrappers over fields that
    /// start at 0.
    /// </summary>
    public class GAPParamAvgValueInfo
    {
        /// <summary>
        /// Makes one pass over every feature, keeping a separate count and sum for each of the
        /// fifteen fields. A feature with an empty value in one field therefore still counts toward
        /// the others. Each mean is the sum divided by that field's count. Example: MAD values 2, 4
        /// and an empty cell give count 2, sum 6 and Mad 3.
        /// </summary>
        public static GAPParamAvgValueInfo GetGAPParamAvgValueInfo(IFeatureLayer pFeatureLayer)
        {
            GAPParamAvgValueInfo tmpGAPParamAvgValueInfo = new GAPParamAvgValueInfo();

            // A null query filter selects every feature in the class. Passing false for recycling
            // means each NextFeature call returns its own feature object.
            IFeatureCursor pFeatureCur = pFeatureLayer.FeatureClass.Search(null, false);
            IFeature pFeature = pFeatureCur.NextFeature();

            // One counter per field, so that each mean divides only by the features that actually
            // had a value for that field.
            int nCountMad = 0;
            int nCountAad = 0;
            int nCountAd = 0;
            int nCountVdaf = 0;
            int nCountTAD = 0;
            int nCountARD = 0;
            int nCountH2 = 0;
            int nCountf0 = 0;
            int nCountF = 0;
            int nCounta = 0;
            int nCountb = 0;
            int nCountT = 0;
            int nCountTs = 0;
            int nCountLooseFirm=0;
            int nCountDeltaP = 0;
           

            // Running sums that pair with the counters above, field by field.
            double dblMad = 0;
            double dblAad = 0;
            double dblAd = 0;
            double dblVdaf = 0;
            double dblTAD = 0;
            double dblARD = 0;
            double dblH2 = 0;
            double dblf0 = 0;
            double dblF = 0;
            double dbla = 0;
            double dblb = 0;
            double dblT = 0;
            double dblTs = 0;
            double dblLooseFirm = 0;
            double dblDeltaP = 0;



            // NextFeature returns null once the cursor is exhausted, which ends the loop. An empty
            // feature class skips the loop entirely, so every mean stays 0.
            while (pFeature != null)
            {
                if (pFeature.get_Value(pFeature.Fields.FindField("MAD")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("MAD"))).ToString() != ""))
                {
                    nCountMad += 1;
                    dblMad += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("MAD")));
                }

                if (pFeature.get_Value(pFeature.Fields.FindField("Aad")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("Aad"))).ToString() != ""))
                {
                    nCountAad += 1;
                    dblAad += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("Aad")));
                }

                if (pFeature.get_Value(pFeature.Fields.FindField("Ad")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("Ad"))).ToString() != ""))
                {
                    nCountAd += 1;
                    dblAd += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("Ad")));
                }
                // The CVOLATILE field feeds the Vdaf average, so the property name differs from
                // the column name here.
                if (pFeature.get_Value(pFeature.Fields.FindField("CVOLATILE")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("CVOLATILE"))).ToString() != ""))
                {
                    nCountVdaf += 1;
                    dblVdaf += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("CVOLATILE")));
                }

                if (pFeature.get_Value(pFeature.Fields.FindField("TAD")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("TAD"))).ToString() != ""))
                {
                    nCountTAD += 1;
                    dblTAD += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("TAD")));
                }
                if (pFeature.get_Value(pFeature.Fields.FindField("ARD")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("ARD"))).ToString() != ""))
                {
                    nCountARD += 1;
                    dblARD += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("ARD")));
                }

                if (pFeature.get_Value(pFeature.Fields.FindField("H2")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("H2"))).ToString() != ""))
                {
                    nCountH2 += 1;
                    dblH2 += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("H2")));
                }
                if (pFeature.get_Value(pFeature.Fields.FindField("f0")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("f0"))).ToString() != ""))
                {
                    nCountf0 += 1;
                    dblf0 += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("f0")));
                }

                if (pFeature.get_Value(pFeature.Fields.FindField("F")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("F"))).ToString() != ""))
                {
                    nCountF += 1;
                    dblF += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("F")));
                }
                // The CH4A and CH4B columns feed the properties a and b.
                if (pFeature.get_Value(pFeature.Fields.FindField("CH4A")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("CH4A"))).ToString() != ""))
                {
                    nCounta += 1;
                    dbla += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("CH4A")));
                }

                if (pFeature.get_Value(pFeature.Fields.FindField("CH4B")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("CH4B"))).ToString() != ""))
                {
                    nCountb += 1;
                    dblb += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("CH4B")));
                }

                if (pFeature.get_Value(pFeature.Fields.FindField("T")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("T"))).ToString() != ""))
                {
                    nCountT += 1;
                    dblT += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("T")));
                }
                if (pFeature.get_Value(pFeature.Fields.FindField("Ts")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("Ts"))).ToString() != ""))
                {
                    nCountTs += 1;
                    dblTs += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("Ts")));
                }
                // LOOSEFIRM is averaged like every other field, so a field holding coded values
                // yields their arithmetic mean rather than a majority value.
                if (pFeature.get_Value(pFeature.Fields.FindField("LOOSEFIRM")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("LOOSEFIRM"))).ToString() != ""))
                {
                    nCountLooseFirm += 1;
                    dblLooseFirm += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("LOOSEFIRM")));
                }
                    
                if (pFeature.get_Value(pFeature.Fields.FindField("DELTAP")) != null && ((pFeature.get_Value(pFeature.Fields.FindField("DELTAP"))).ToString() != ""))
                {
                    nCountDeltaP += 1;
                    dblDeltaP += Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("DELTAP")));
                }

                // Advancing the cursor must stay the last step of the loop body; without it the
                // loop would read the same feature forever.
                pFeature = pFeatureCur.NextFeature();
            }
            // Each division is guarded by its count, so a field with no values is never divided by
            // zero. Such a property keeps its initial 0, which callers cannot tell apart from a
            // real mean of 0.
            if (nCountMad > 0)
            {
                tmpGAPParamAvgValueInfo.Mad = dblMad / nCountMad;
            }
            if (nCountAad > 0)
            {
                tmpGAPParamAvgValueInfo.Aad = dblAad / nCountAad;
            }
            if (nCountAd > 0)
            {
                tmpGAPParamAvgValueInfo.Ad = dblAd / nCountAd;
            }
            if (nCountVdaf > 0)
            {
                tmpGAPParamAvgValueInfo.Vdaf = dblVdaf / nCountVdaf;
            }
            if (nCountTAD > 0)
            {
                tmpGAPParamAvgValueInfo.TAD = dblTAD / nCountTAD;
            }
            if (nCountARD > 0)
            {
                tmpGAPParamAvgValueInfo.ARD = dblARD / nCountARD;
            }
            if (nCountH2 > 0)
            {
                tmpGAPParamAvgValueInfo.H2 = dblH2 / nCountH2;
            }
            if (nCountf0 > 0)
            {
                tmpGAPParamAvgValueInfo.f0 = dblf0 / nCountf0;
            }
            if (nCountF > 0)
            {
                tmpGAPParamAvgValueInfo.F = dblF / nCountF;
            }
            if (nCounta > 0)
            {
                tmpGAPParamAvgValueInfo.a = dbla / nCounta;
            }
            if (nCountb > 0)
            {
                tmpGAPParamAvgValueInfo.b = dblb / nCountb;
            }
            if (nCountT > 0)
            {
                tmpGAPParamAvgValueInfo.T = dblT / nCountT;
            }
            if (nCountTs > 0)
            {
                tmpGAPParamAvgValueInfo.Ts = dblTs / nCountTs;
            }
            if (nCountLooseFirm > 0)
            {
                tmpGAPParamAvgValueInfo.LooseFirm = dblLooseFirm / nCountLooseFirm;
            }
            if (nCountDeltaP > 0)
            {
                tmpGAPParamAvgValueInfo.DeltaP = dblDeltaP / nCountDeltaP;
            }
            // The returned instance is new on every call and is not cached, so each call rescans
            // the layer.
            return tmpGAPParamAvgValueInfo;
        }


        /// <summary>
        /// Every backing field starts at 0, and that start value is what an unset average reads as.
        /// </summary>
        private double m_Mad = 0;
        public double Mad
        {
            get
            {
                return m_Mad;
            }
            set
            {
                m_Mad = value;
            }
        }

        private double m_Aad = 0;
        public double Aad
        {
            get
            {
                return m_Aad;
            }
            set
            {
                m_Aad = value;
            }
        }

        private double m_Ad = 0;
        public double Ad
        {
            get
            {
                return m_Ad;
            }
            set
            {
                m_Ad = value;
            }
        }

        private double m_Vdaf = 0;
        public double Vdaf
        {
            get
            {
                return m_Vdaf;
            }
            set
            {
                m_Vdaf = value;
            }
        }

        private double m_TAD = 0;
        public double TAD
        {
            get
            {
                return m_TAD;
            }
            set
            {
                m_TAD = value;
            }
        }

        private double m_ARD = 0;
        public double ARD
        {
            get
            {
                return m_ARD;
            }
            set
            {
                m_ARD = value;
            }
        }

        private double m_H2 = 0;
        public double H2
        {
            get
            {
                return m_H2;
            }
            set
            {
                m_H2 = value;
            }
        }

        /// <summary>
        /// The lower-case f0 is a different property from F below, and the two are filled from the
        /// "f0" and "F" fields respectively.
        /// </summary>
        private double m_f0 = 0;
        public double f0
        {
            get
            {
                return m_f0;
            }
            set
            {
                m_f0 = value;
            }
        }

        private double m_F = 0;
        public double F
        {
            get
            {
                return m_F;
            }
            set
            {
                m_F = value;
            }
        }

        /// <summary>
        /// Holds the mean of the CH4A column.
        /// </summary>
        private double m_a = 0;
        public double a
        {
            get
            {
                return m_a;
            }
            set
            {
                m_a = value;
            }
        }

        /// <summary>
        /// Holds the mean of the CH4B column.
        /// </summary>
        private double m_b = 0;
        public double b
        {
            get
            {
                return m_b;
            }
            set
            {
                m_b = value;
            }
        }

        private double m_T = 0;
        public double T
        {
            get
            {
                return m_T;
            }
            set
            {
                m_T = value;
            }
        }

        private double m_Ts = 0;
        public double Ts
        {
            get
            {
                return m_Ts;
            }
            set
            {
                m_Ts = value;
            }
        }

        /// <summary>
        /// Holds the mean of LOOSEFIRM values, which can be fractional even if the stored values
        /// are whole numbers.
        /// </summary>
        private double m_LooseFirm = 0;
        public double LooseFirm
        {
            get
            {
                return m_LooseFirm;
            }
            set
            {
                m_LooseFirm = value;
            }
        }

        /// <summary>
        /// Holds the mean of the DELTAP column, taken over the features where that column is
        /// non-empty.
        /// </summary>
        private double m_DeltaP = 0;
        public double DeltaP
        {
            get
            {
                return m_DeltaP;
            }
            set
            {
                m_DeltaP = value;
            }
        }
    }

}
