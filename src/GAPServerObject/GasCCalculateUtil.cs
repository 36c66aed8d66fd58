/*
 * Converts between coal-seam gas pressure and gas content with a Langmuir adsorption term plus a
 * free-gas term, and collects the six equation parameters from a map. GetGasCForecastParam
 * averages the parameter fields of block polygons that intersect a given geological cell feature;
 * its results feed the conversion functions. The conversions come in float pairs (GetGasCByGasP
 * and GetGasPByGasC) and double pairs (PtoC and CtoP). Each pair has an overload that fixes T at
 * 10 and forwards to the overload taking T. The float versions guard some divisions and return 0
 * on exceptions; the double versions compute directly.
 */
using System;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Analyst3D;

using IXVOTEC.TELVOZO.MapLayerManagerLib;
using IXVOTEC.TELVOZO.ZipName;
using IXVOTEC.TELVOZO.MetadataLib;
using IXVOTEC.TELVOZO.ServerCommon;
using IXVOTEC.TELVOZO.GAPCommon;

namespace IXVOTEC.TELVOZO.GAPServer
{
    internal static class GasCCalculateUtil
    {
        /// <summary>
        /// 通过底图缅西科夫方程的四个参数:CH4A,CH4B,WATERPER,GASCONT，
        /// 获取瓦斯预测函数的参数，分别对应：A,B,Aad,F,ARD,Mad
        /// </summary>
        public static bool GetGasCForecastParam(IMap pMap, IFeature pSGeoCellFeat, string strCoalSeamName,
            ref float sglParamA, ref float sglParamB, ref float sglParamAad, ref float sglParamF, ref float sglParamARD, ref float sglParamMad)
        {
            // The ref parameters are summed onto their incoming values before dividing, so callers
            // must pass zeros. For example, with two blocks whose CH4A is 20 and 30, an incoming 0
            // gives 25, while an incoming 5 gives 27.5. A null feature, null map or missing layer
            // returns false and leaves the ref values untouched.
            string strLayerOriFileName = string.Empty;
            IFeatureLayer pGeoDataLayer;
            IQueryFilter pQueryFilter;
            ISpatialFilter pSpatialFilter;
            IFeatureCursor pFeatureCursor;
            IFeature pFeature;

            int nFieldIndex = 0;

            int nACounter = 0;
            int nBCounter = 0;
            int nAadCounter = 0;
            int nMadCounter = 0;
            int nFCounter = 0;
            int nARDCounter = 0;

            try
            {
                if (null == pSGeoCellFeat)
                {
                    return false;
                }

                if (null == pMap)
                {
                    return false;
                }

                // The block polygon layer for the coal seam is located by its composed full name;
                // if the map has no layer with that name, the method returns false.
                strLayerOriFileName = ZipName.ZipClassName.GetLayerFullName(EnumLayerName.ENUMBLOCK, strCoalSeamName, EnumGeometryType.Polygon);
                pGeoDataLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, strLayerOriFileName);

                if (null == pGeoDataLayer)
                {
                    return false;
                }

                pSpatialFilter = new SpatialFilterClass();
                // Uses a copy of the cell's shape, so the filter does not hold the feature's own
                // geometry. Every block that intersects the cell contributes.
                pSpatialFilter.Geometry = pSGeoCellFeat.ShapeCopy;
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;//与地质单元相交的块段
                pFeatureCursor = pGeoDataLayer.Search(pSpatialFilter, false);
                pFeature = pFeatureCursor.NextFeature();

                while (pFeature != null)
                {
                    ///获得方程参数A
                    nFieldIndex = pFeature.Fields.FindField("CH4A");
                    // Each field is averaged over its own count: a missing field or a DBNull value
                    // skips only that parameter for that block. Fields map as CH4A to A, CH4B to
                    // B, WATERPER to Mad, and AAD, F and ARD to the parameters of the same names.
                    if (-1 != nFieldIndex)
                    {
                        object vValue = pFeature.get_Value(nFieldIndex);
                        if (!Convert.IsDBNull(vValue))
                        {
                            nACounter++;
                            sglParamA = sglParamA + Convert.ToSingle(vValue);
                        }
                    }

                    ///获得方程参数B
                    nFieldIndex = pFeature.Fields.FindField("CH4B");
                    if (-1 != nFieldIndex)
                    {
                        object vValue = pFeature.get_Value(nFieldIndex);
                        if (!Convert.IsDBNull(vValue))
                        {
                            nBCounter++;
                            sglParamB = sglParamB + Convert.ToSingle(vValue);
                        }
                    }

                    ///获得方程参数MAD
                    nFieldIndex = pFeature.Fields.FindField("WATERPER");
                    if (-1 != nFieldIndex)
                    {
                        object vValue = pFeature.get_Value(nFieldIndex);
                        if (!Convert.IsDBNull(vValue))
                        {
                            nMadCounter++;
                            sglParamMad = sglParamMad + Convert.ToSingle(vValue);
                        }
                    }

                    ///获得方程参数AAD
                    nFieldIndex = pFeature.Fields.FindField("AAD");
                    if (-1 != nFieldIndex)
                    {
                        object vValue = pFeature.get_Value(nFieldIndex);
                        if (!Convert.IsDBNull(vValue))
                        {
                            nAadCounter++;
                            sglParamAad = sglParamAad + Convert.ToSingle(vValue);
                        }
                    }

                    ///获得方程参数F
                    nFieldIndex = pFeature.Fields.FindField("F");
                    if (-1 != nFieldIndex)
                    {
                        object vValue = pFeature.get_Value(nFieldIndex);
                        if (!Convert.IsDBNull(vValue))
                        {
                            nFCounter++;
                            sglParamF = sglParamF + Convert.ToSingle(vValue);
                        }
                    }

                    ///获得方程参数ARD
                    nFieldIndex = pFeature.Fields.FindField("ARD");
                    if (-1 != nFieldIndex)
                    {
                        object vValue = pFeature.get_Value(nFieldIndex);
                        if (!Convert.IsDBNull(vValue))
                        {
                            nARDCounter++;
                            sglParamARD = sglParamARD + Convert.ToSingle(vValue);
                        }
                    }

                    pFeature = pFeatureCursor.NextFeature();
                }

                // A parameter with no non-null values on any intersecting block is set to 0
                // instead of being divided by zero.
                if (nACounter > 0)
                {
                    sglParamA = sglParamA / nACounter;
                }
                else
                {
                    sglParamA = 0;
                }

                if (nBCounter > 0)
                {
                    sglParamB = sglParamB / nBCounter;
                }
                else
                {
                    sglParamB = 0;
                }

                if (nAadCounter > 0)
                {
                    sglParamAad = sglParamAad / nAadCounter;
                }
                else
                {
                    sglParamAad = 0;
                }

                if (nMadCounter > 0)
                {
                    sglParamMad = sglParamMad / nMadCounter;
                }
                else
                {
                    sglParamMad = 0;
                }

                if (nFCounter > 0)
                {
                    sglParamF = sglParamF / nFCounter;
                }
                else
                {
                    sglParamF = 0;
                }

                if (nARDCounter > 0)
                {
                    sglParamARD = sglParamARD / nARDCounter;
                }
                else
                {
                    sglParamARD = 0;
                }

                return true;

            }
            catch
            {
                // An exception returns false, and the ref values may then hold partial sums.
                return false;
            }

        }
      
        /// <summary>
        /// Convenience overload with T fixed at 10.
        /// </summary>
        public static float GetGasCByGasP(float sglGasP, float sglParamA,float sglParamB, float sglParamAad,float sglParamF, float sglParamARD, float sglParamMad)
        {
            float sglT = 10;
            float sglGasC = 0;

            sglGasC = GetGasCByGasP(sglGasP, sglParamA, sglParamB, sglParamAad, sglParamF, sglParamARD, sglParamMad, sglT);

            return sglGasC;
        }

        /// <summary>
        /// Gas content C = A·B·P/(1+B·P)·S·K + (T·F/ARD)·P·S, where S = (100−Aad−Mad)/100 and K =
        /// 1/(1+0.31·Mad). For example, with P=1, A=30, B=1, Aad=10, Mad=0, F=5, ARD=1.25 and T=10:
        /// S=0.9, K=1, the first term is 13.5 and the second is 40·0.9 = 36, giving 49.5.
        /// </summary>
        public static float GetGasCByGasP(float sglGasP, float sglParamA, float sglParamB, float sglParamAad, float sglParamF, float sglParamARD, float sglParamMad, float T)
        {
            float sglRet = 0;

            float sglFirst = 0;
            float sglSec = 0;
            float sglFourth = 0;

            float sgalGasC = 0;

            try
            {

                // When ARD is within 1e-5 of zero, the free-gas term is dropped instead of
                // dividing by it.
                if (Math.Abs(sglParamARD) > 0.00001)
                {
                    sglFirst = T * sglParamF / sglParamARD;
                }
                else
                {
                    sglFirst = 0;
                }

                sglSec = (100 - sglParamAad - sglParamMad) / 100f;

                // K falls back to 1 when 1+0.31·Mad is near zero, which can only happen for a
                // negative Mad.
                if (Math.Abs(1 + 0.31 * sglParamMad) > 0.00001)
                {
                    sglFourth = Convert.ToSingle(1 / (1 + 0.31 * sglParamMad));
                }
                else
                {
                    sglFourth = 1f;
                }


                sgalGasC =
                    sglParamA * sglParamB * sglGasP / (1 + sglParamB * sglGasP) * sglSec *  sglFourth +
                    sglFirst * sglGasP * sglSec;

                return sgalGasC;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Convenience overload with T fixed at 10.
        /// </summary>
        public static float GetGasPByGasC(float sglGasC, float sglParamA, float sglParamB, float sglParamAad, float sglParamF, float sglParamARD, float sglParamMad)
        {
            float sglT = 10;
            float sglGasP = GetGasPByGasC(sglGasC,  sglParamA,  sglParamB,  sglParamAad,  sglParamF,  sglParamARD,  sglParamMad,sglT);

            return sglGasP;
        }

        /// <summary>
        /// Inverts GetGasCByGasP by solving K2·B·P² + (K1+K2−B·C)·P − C = 0, with K1 = A·B·S·K and
        /// K2 = S·T·F/ARD, and returning the root that uses +sqrt. With the numbers from the
        /// forward example and C=49.5, this becomes 36P² + 13.5P − 49.5 = 0; the discriminant is
        /// 7310.25 and its root 85.5, so P = (−13.5+85.5)/72 = 1.
        /// </summary>
        public static float GetGasPByGasC(float sglGasC, float sglParamA, float sglParamB, float sglParamAad, float sglParamF, float sglParamARD, float sglParamMad,float T)
        {
            try
            {
                float sglGasP;

                float sglSec = (100 - sglParamMad - sglParamAad) / 100f;
                float sglFourth = Convert.ToSingle(1 / (1 + 0.31 * sglParamMad));

                // Unlike the forward function, nothing guards ARD here. Float division by zero
                // gives infinity rather than an exception, so the catch does not handle that case.
                float sglFirst = T * sglParamF / sglParamARD;

                float sglPow2 = (sglParamA * sglParamB * sglSec * sglFourth + sglSec * sglFirst - sglParamB * sglGasC) * (sglParamA * sglParamB * sglSec * sglFourth + sglSec * sglFirst - sglParamB * sglGasC) + 4 * (sglParamB * sglSec * sglFirst * sglGasC);
                // When 2·K2·B is below 1e-5 (for example F = 0), the quadratic degenerates and the
                // method returns 0.
                if (Math.Abs(2 * sglFirst * sglSec * sglParamB) < 0.00001)
                {
                    sglGasP = 0f;
                }
                else
                {
                    // A negative discriminant means there is no real pressure, and 0 is returned.
                    if (sglPow2 >= 0)
                    {
                        sglGasP = Convert.ToSingle((sglParamB * sglGasC - sglSec * sglFirst - sglParamA * sglParamB * sglSec * sglFourth + Math.Sqrt(sglPow2)) / (2 * sglSec * sglFirst * sglParamB));
                    }
                    else
                    {
                        sglGasP = 0f;
                    }
                }

               

                return sglGasP;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        /// Convenience overload with T fixed at 10.
        /// </summary>
        public static double PtoC(double p, double a, double b, double Aad, double F, double ARD, double Mad)
        {
            double T = 10;

            double gc = PtoC(p,  a,  b,  Aad,  F,  ARD,  Mad, T);

            return gc;
        }

        /// <summary>
        /// Same formula as the float GetGasCByGasP with S and K written out inline. There is no
        /// guard on ARD or on 1+0.31·Mad, so a zero denominator produces infinity or NaN instead of
        /// 0.
        /// </summary>
        public static double PtoC(double p, double a, double b, double Aad, double F, double ARD, double Mad,double T)
        {
            double gc = 0;

            gc = a * b * p / (1 + b * p) * (100 - Aad - Mad) / 100 / (1 + .31 * Mad)
                + T * F * p / ARD / 100 * (100 - Aad - Mad); 

            return gc;
        }

        /// <summary>
        /// Convenience overload with T fixed at 10.
        /// </summary>
        public static double CtoP(double c, double a, double b, double Aad, double F, double ARD, double Mad)
        {
            double T = 10;

            double gp = CtoP(c,  a,  b,  Aad,  F,  ARD,  Mad,T);

            return gp;
        }

        /// <summary>
        /// Solves q1·P² + q2·P + q3 = 0, which is the PtoC equation multiplied through by
        /// 10000·ARD·(1+0.31·Mad)·(1+b·P). When q1 &gt; 0 and q3 &lt; 0 the discriminant is at
        /// least q2², so the +sqrt root is non-negative. A q1 of 0 (for example F = 0) divides by
        /// zero and gives a non-finite result.
        /// </summary>
        public static double CtoP(double c, double a, double b, double Aad, double F, double ARD, double Mad,double T)
        {
            double gp;

            double q1 = 100 * (1 + .31 * Mad) * (100 - Aad - Mad) * T * F * b;
            double q2 = (100 - Aad - Mad) * ARD * 100 * a * b +
                100 * (1 + .31 * Mad) * (100 - Aad - Mad) * T * F -
                100 * ARD * 100 * (1 + .31 * Mad) * b * c;
            double q3 = -100 * ARD * 100 * (1 + .31 * Mad) * c;
            gp = (Math.Sqrt(q2 * q2 - 4 * q1 * q3) - q2) / 2 / q1;

            return gp;
        }
    }
}
