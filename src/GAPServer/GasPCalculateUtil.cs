/*
 * Numeric routines that estimate coal-seam gas pressure at a depth by extending or interpolating
 * straight lines through borehole measurements, plus helpers that read boreholes from a feature
 * class and derive burial depth from two raster surfaces. Pressures come from each borehole
 * feature's CH4PRESSURE field and depths from GetRasterH, the ground elevation minus the coal-seam
 * elevation at the borehole point. The borehole count picks the method: none uses a fixed slope,
 * one a line from the seam start point, two a two-point slope, and three or more either piecewise
 * segments or the mean of all pairwise slopes. Most entry points catch every exception and return
 * 0 or null instead of throwing.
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
    /// 瓦斯计算工具方法静态类，某些方法不完善，只供临时用
    /// </summary>
    internal static class GasPCalculateUtil
    {
        /// <summary>
        /// 设置比较例的宏定义
        /// </summary>
        public static double BLUR_EQUAL = 0.00001F;

        /// <summary>
        /// 无钻孔的时候计算瓦斯压力增量的趋势线斜率
        /// </summary>
        /// <returns>无钻孔时候的瓦斯压力增量趋势线斜率（M值）</returns>
        public static double NoPointM()
        {
            double sglM = 0.0000F;
            // Fixed slope used when no borehole exists; FromRightPointGetP applies it as 0.15 +
            // 0.012 * (depth - h0), so depth 500 with h0 100 gives 0.15 + 4.8 = 4.95.
            sglM = 0.012F;
            return sglM;
        }

        /// <summary>
        /// 计算有一个钻孔的瓦斯压力增量的趋势线斜率
        /// </summary>
        /// <param name="p1">测点的瓦斯压力（MPa）</param>
        /// <param name="h1">测点的地层标高（m）</param>
        /// <param name="sglH0">煤层起始标高（m）</param>
        /// <returns></returns>
        public static double OnePointM(double p1, double h1, double sglH0)
        {
            double sglP0 = 0.15F;//用户设定的煤层起始的瓦斯压力值，在计算瓦斯压力时加上，计算梯度时不加
            double sglM;//生成的趋势线斜率
            // Slope of the line through the seam start (sglH0, 0.15) and the measured point, kept
            // signed; heights within BLUR_EQUAL give 0 instead of dividing by almost nothing.
            // Example: p1 = 0.75, h1 = 300, sglH0 = 100 gives (0.75 - 0.15) / 200 = 0.003.
            if (System.Math.Abs(h1 - sglH0) < BLUR_EQUAL)
            {
                sglM = 0.0F;
            }
            else
            {
                sglM = (p1 - sglP0) / (h1 - sglH0);
            }
            return sglM;          
        }
      
        /// <summary>
        /// 计算一个钻孔的计算点位置的瓦斯压力
        /// </summary>
        /// <param name="p1">测点的瓦斯压力</param>
        /// <param name="h1">测点的地层标高</param>
        /// <param name="sglH0">煤层起始标高</param>
        /// <param name="h">计算深度</param>
        /// <returns>计算点瓦斯压力（MPa）</returns>
        public static double OnePointP(double p1, double h1, double sglH0, double h)
        {
            double sglP0 = 0.15F;//用户设定的煤层起始的瓦斯压力值，在计算瓦斯压力时加上，计算梯度时不加
            // Evaluates that same line at depth h; continuing the example, h = 500 gives 0.15 +
            // 400 * 0.003 = 1.35, and h = sglH0 always returns 0.15.
            double sglP = sglP0 + ((h - sglH0) * OnePointM(p1, h1, sglH0));
            return sglP;
        }
       
        /// <summary>
        /// 计算指定最邻近两点的瓦斯压力增量的趋势线斜率
        /// </summary>
        /// <param name="p1">瓦斯压力点1</param>
        /// <param name="p2">瓦斯压力点2</param>
        /// <param name="h1">地层标高点1</param>
        /// <param name="h2">地层标高点2</param>
        /// <returns>两点的瓦斯压力增量趋势线斜率（M值）</returns>
        public static double TwoPointM(double p1, double p2, double h1, double h2)
        {
            double sglM = 0.0F;
            // Both differences are absolute, so the slope is never negative and the order of the
            // two points does not matter; equal heights make the double division give Infinity, or
            // NaN if the pressures also match.
            sglM = System.Math.Abs(p2 - p1) / System.Math.Abs(h2 - h1);
            return sglM;
        }
      
        /// <summary>
        /// 指定两个邻近钻孔计算关键点位的瓦斯压力值，动态的求解一元方程组得截距与斜率
        /// </summary>
        /// <param name="p1">测点1的瓦斯压力</param>
        /// <param name="p2">测点2的瓦斯压力</param>
        /// <param name="h1">测点1的地层标高</param>
        /// <param name="h2">测点2的地层标高</param>
        /// <param name="h">计算深度</param>
        /// <returns>计算点瓦斯压力（MPa）</returns>
        public static double TwoPointP(double p1, double p2, double h1, double h2, double h)
        {
            double sglP = 0.0F;
            // Extends from point 1 with the non-negative slope, so any h beyond h1 never gets a
            // pressure below p1. Example: p1 = 1, h1 = 200, p2 = 2, h2 = 400 gives slope 0.005,
            // and h = 300 gives 1.5.
            sglP = p1 + ((h - h1) * TwoPointM(p1, p2, h1, h2));
            return sglP;
        }

        /// <summary>
        /// 指定大于2个邻近钻孔计算关键点位的瓦斯压力值，该算法按照近距离测点位的单点计算算法确定瓦斯压力值
        /// </summary>
        /// <param name="h">由小到大已经排列的n个钻孔深度</param>
        /// <param name="p">与之对应的n个钻孔测点位的瓦斯压力值</param>
        /// <param name="realh">准备计算瓦斯压力的计算深度</param>
        /// <param name="n">钻孔层数</param>
        /// <param name="sglH0">煤层起始埋深</param>
        /// <returns>计算点的瓦斯压力</returns>
        public static double ThreeMorePointP(double[] h, double[] p, double realh, int n, double sglH0)
        {
            double sglP = 0.0F;
            int i, j, k;
            // M has n entries, but only the first n - 1 are filled, one per adjacent pair after
            // sorting.
            double[] M = new double[n];
            double t;
            double h1, p1;
            int blnOver = 1;

            // Selection sort by ascending depth that swaps p alongside h so the pairs stay
            // aligned; it reorders the caller's arrays in place.
            for (i = 0; i < n; i++)
            {
                k = i; j = i;
                while (j < n)
                {
                    if (h[j] < h[k]) k = j;
                    j = j + 1;
                }
                t = h[i]; p1 = p[i];
                p[i] = p[k]; h[i] = h[k];
                p[k] = p1; h[k] = t;
            }
            // M[i - 1] is the absolute slope between consecutive sorted points i - 1 and i.
            for (i = 1; i < n; i++)
            {
                M[i - 1] = TwoPointM(p[i - 1], p[i], h[i - 1], h[i]);
            }
            // Shallower than every borehole, the single-point line from the seam start through the
            // shallowest borehole is used instead of the segments.
            if (realh < h[0])
            {
                sglP = OnePointP(p[0], h[0], sglH0, realh);
                return sglP;
            }
            else
            {
                // Finds the first borehole deeper than realh; blnOver stays 1 when realh is at or
                // below the deepest one.
                for (i = 1; i < n; i++)
                {
                    if (realh < h[i])
                    {
                        blnOver = 0;
                        break;
                    }
                }
                if (blnOver == 0)
                {
                    // Interpolates along the segment that brackets realh. Example: sorted h =
                    // {100, 200, 300}, p = {0.5, 1.0, 1.8} give M = {0.005, 0.008}; realh = 250
                    // stops at i = 2 and returns 1.0 + 0.008 * 50 = 1.4.
                    sglP = p[i - 1] + (M[i - 1] * (realh - h[i - 1]));
                }
                else
                {
                    // Below the deepest borehole the last segment's slope is extended, which needs
                    // n of at least 2; with the example, realh = 400 gives 1.8 + 0.008 * 100 =
                    // 2.6.
                    sglP = p[n - 1] + (M[n - 2] * (realh - h[n - 1]));
                }
                return sglP;
            }
        }

        /// <summary>
        /// 获取所有的真实钻孔，即填充类型为“揭露”的钻孔
        /// </summary>
        /// <param name="pFeatureClass">钻孔要素类</param>
        /// <returns>钻孔要素数组</returns>
        public static IArray GetAllRealPointArray(IFeatureClass pFeatureClass)
        {
            IArray pArray = new ArrayClass();
            try
            {
                IFeatureCursor pFeatCurs;
                // A null filter with a non-recycling cursor visits every feature in the class.
                pFeatCurs = pFeatureClass.Search(null, false);
                IFeature pFeat = pFeatCurs.NextFeature();
                while (pFeat != null)
                {
                    //只有可信度为1的钻孔才被认为是真实钻孔
                    if (!Convert.IsDBNull(pFeat.get_Value(pFeat.Fields.FindField("reliability"))))
                    {
                        // The cast succeeds only when the field holds a boxed Int32; any other
                        // type throws, and the whole method then returns null rather than a
                        // partial array.
                        if((int)pFeat.get_Value(pFeat.Fields.FindField("reliability"))==1)
                        {
                            pArray.Add(pFeat);
                        }
                    }
                    pFeat = pFeatCurs.NextFeature();
                }

                return pArray;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 找到钻孔附近所有点，求出局部区域内的瓦斯压力
        /// </summary>
        /// <param name="pCoalRasterLayer">二维煤层面栅格图层</param>
        /// <param name="pGndRasterLayer">二维地面栅格图层</param>
        /// <param name="pArray">点集合</param>
        /// <param name="Depth">领域内计算点深度</param>
        /// <param name="h0">煤层起始埋深</param>
        /// <returns>领域内计算的瓦斯压力</returns>
        public static double GetTectonicNoDisappearGeoCellP(IRasterLayer pCoalRasterLayer, IRasterLayer pGndRasterLayer, 
            IArray pArray, double Depth, double h0)
        {
            double sglP = 0.0F;//输出结果，瓦斯压力值
           
            try
            {
                int intGasPFieldIndex;//瓦斯压力字段位置
                IFeature pFeat;//关联到钻孔点要素的要素
                int intBoreHoleCount = pArray.Count;//关联的钻孔数目

                // Three or more boreholes share the three-point branch; with none, no case matches
                // and the result stays 0.
                if (intBoreHoleCount >= 3){intBoreHoleCount = 3;}

                switch (intBoreHoleCount)
                {
                    case 1:
                        //取出关联要素，获取要素瓦斯压力值和标高值
                        pFeat = (IFeature)pArray.get_Element(0);
                        intGasPFieldIndex = pFeat.Class.FindField("CH4PRESSURE");
                        IPoint pPoint1 = pFeat.Shape as IPoint;
                        // Burial depth at the borehole, because the ground raster is passed as the
                        // overlayer and the coal raster as the underlayer.
                        double h1 = GetRasterH(pPoint1, pGndRasterLayer, pCoalRasterLayer);
                        // The unbox needs CH4PRESSURE to hold a double; a null or another type
                        // throws and the method returns 0.
                        sglP = OnePointP((double)pFeat.get_Value(intGasPFieldIndex), h1, h0, Depth);
                        break;
                    case 2:
                        double[] p2 = new double[pArray.Count];
                        double[] h2 = new double[pArray.Count];
                        //取出所有不同要素，循环查询钻孔的瓦斯压力和标高
                        for (int i = 0; i < 2; i++)
                        {
                            pFeat = (IFeature)pArray.get_Element(i);
                            intGasPFieldIndex = pFeat.Class.FindField("CH4PRESSURE");
                            IPoint pPoint2 = pFeat.Shape as IPoint;
                            double tmpH = GetRasterH(pPoint2, pGndRasterLayer, pCoalRasterLayer);
                            p2[i] = (double)pFeat.get_Value(intGasPFieldIndex);
                            h2[i] = tmpH;
                        }
                        sglP = TwoPointP(p2[0], p2[1], h2[0], h2[1], Depth);
                        break;
                    case 3:
                        double[] p = new double[pArray.Count];
                        double[] h = new double[pArray.Count];
                        //取出所有不同要素，循环查询钻孔的瓦斯压力和标高
                        for (int i = 0; i < pArray.Count; i++)
                        {
                            pFeat = (IFeature)pArray.get_Element(i);
                            intGasPFieldIndex = pFeat.Class.FindField("CH4PRESSURE");
                            IPoint pPoint3 = pFeat.Shape as IPoint;
                            double tmpH = GetRasterH(pPoint3, pGndRasterLayer, pCoalRasterLayer);
                            p[i] = (double)pFeat.get_Value(intGasPFieldIndex);
                            h[i] = tmpH;
                        }
                        // The arrays hold every feature, not just three, and ThreeMorePointP sorts
                        // them by depth in place.
                        sglP = ThreeMorePointP(h, p, Depth, pArray.Count, h0);
                        break;
                }
                return sglP;
            }
            catch
            {
                return 0.0F;
            }
        }

        /// <summary>
        /// 近右侧角点判断和对应的后续处理
        /// </summary>
        /// <param name="pCoalRasterLayer">二维煤层面栅格图层</param>
        /// <param name="pGndRasterLayer">二维地面栅格图层</param>
        /// <param name="pArrayRightPoint">右侧角点数组</param>
        /// <param name="pTestPointFeatCls">钻孔要素类</param>
        /// <param name="sglDepth">计算深度</param>
        /// <param name="sglH0">煤层起始埋深</param>
        /// <returns>右侧计算的瓦斯压力结果</returns>
        public static double FromRightPointGetP(IRasterLayer pCoalRasterLayer, IRasterLayer pGndRasterLayer,
                                                IArray pArrayRightPoint, IFeatureClass pTestPointFeatCls,
                                                Double sglDepth, double sglH0)
        {
            double P = 0.0F;//计算结果瓦斯压力
            double sglP0 = 0.15F;//用户设定的煤层起始的瓦斯压力值，在计算瓦斯压力时加上，计算梯度时不加
            IArray pArrayTestPoint = new ArrayClass();
            long lngTestPoints = 0;
            double sglM=0.0F;
            try
            {
                int intRightPointsCount = pArrayRightPoint.Count;//右侧角点个数

                // Two or more right-hand corner points share one branch.
                if (intRightPointsCount >= 2) { intRightPointsCount = 2; }
                switch (intRightPointsCount)
                {
                    //没有右侧点情况
                    case 0:
                        // If GetAllRealPointArray returns null, the Count below throws and the
                        // method returns 0.
                        pArrayTestPoint = GetAllRealPointArray(pTestPointFeatCls);
                        if (pArrayTestPoint.Count == 0)
                        {
                            P = sglP0 + NoPointM() * (sglDepth - sglH0);
                        }
                        if (pArrayTestPoint.Count > 0)
                        {
                            // With no right-hand points, the slope comes from all real boreholes
                            // with IsAnticline set, which adds the seam start (h0, 0.15) as an
                            // extra point; the sum is divided by the count JudgeAndGetSumM
                            // reports.
                            sglM = JudgeAndGetSumM(pCoalRasterLayer, pGndRasterLayer, pArrayTestPoint, out lngTestPoints, sglH0, true) / lngTestPoints;
                            P = sglP0 + (sglM * (sglDepth - sglH0));
                        }
                        break;
                    //1个右侧角点的时候
                    case 1://计算所有的点最高点和10号点共同显示的整体增量斜率。
                        // Line from the seam start (h0, 0.15) using the right-hand point's slope
                        // divided by the reported count.
                        sglM = JudgeAndGetSumM(pCoalRasterLayer, pGndRasterLayer, pArrayRightPoint, out lngTestPoints, sglH0) / lngTestPoints;
                        P = sglP0 + (sglM * (sglDepth - sglH0));
                        break;
                    //2个右侧角点的时候
                    case 2:
                        IFeature pFeat = (IFeature)pArrayRightPoint.get_Element(0);
                        int intGasPFieldIndex = pFeat.Class.FindField("CH4PRESSURE");
                        Double dblP = (double)pFeat.get_Value(intGasPFieldIndex);
                        Double dblH = GetRasterH(pFeat.Shape as IPoint, pGndRasterLayer, pCoalRasterLayer);
                        sglM = JudgeAndGetSumM(pCoalRasterLayer, pGndRasterLayer, pArrayRightPoint, out lngTestPoints, sglH0) / lngTestPoints;
                        // With two or more right-hand points the line is anchored at the first
                        // point's own pressure and burial depth, not at the seam start. Example:
                        // depth 300, pressure 1.2 and slope 0.004 give 1.2 + 0.4 = 1.6 at depth
                        // 400.
                        P = dblP + (sglM * (sglDepth - dblH));
                        break;
                }
                return P;
            }
            catch
            {
                return 0.0F;
            }
        }

        /// <summary>
        /// 计算趋势线增量
        /// </summary>
        /// <param name="pCoalRasterLayer">二维煤层面栅格图层</param>
        /// <param name="pGndRasterLayer">二维地面栅格图层</param>
        /// <param name="pArray">//钻孔要素数组</param>
        /// <param name="lngTestPoints">参与计算的几个点位</param>
        /// <param name="sglH0">煤层起始埋深</param>
        /// <returns>趋势线变化率M</returns>
        public static double JudgeAndGetSumM(IRasterLayer pCoalRasterLayer, IRasterLayer pGndRasterLayer, 
            IArray pArray, out long lngTestPoints, double sglH0)
        {
            double sglM = 0.0F;//增量斜率
            // Same as the main overload with IsAnticline false, so no seam-start point is added.
            sglM = JudgeAndGetSumM(pCoalRasterLayer, pGndRasterLayer, pArray, out lngTestPoints, sglH0, false);
            return sglM;
        }

        /// <summary>
        /// 趋势线增量计算算法
        /// 可以根据钻孔的数量不同，计算趋势线，预计用于计算右侧角点的瓦斯压力值
        /// 为外推算法提供数据基础
        /// </summary>
        /// <param name="pCoalRasterLayer">二维煤层面栅格图层</param>
        /// <param name="pGndRasterLayer">二维地面栅格图层</param>
        /// <param name="pArray">钻孔要素数组</param>
        /// <param name="lngTestPoints">//参与计算的几个点位</param>
        /// <param name="sglH0">煤层起始埋深</param>
        /// <param name="IsAnticline">是否是背斜扇形预测，默认为false</param>
        /// <returns>趋势线变化率M</returns>
        public static double JudgeAndGetSumM(IRasterLayer pCoalRasterLayer, IRasterLayer pGndRasterLayer, 
                                                        IArray pArray, out long lngTestPoints, double sglH0,bool IsAnticline)
        {
            double sglM = 0.0F;//增量斜率

            try
            {
                int intGasPFieldIndex;//瓦斯压力字段位置
                double dblP, dblH;
                IFeature pFeat;//关联到钻孔点要素的要素
                double[] p1;
                double[] h1;
                long lngTestPoints0 = 0;//测试点的数量

                //如果发现关联的钻孔数目多于3个点， 就默认计算3个有效点
                int intPointCount = pArray.Count; 
                // Caps only the branch choice; the three-point branch still reads every feature in
                // pArray.
                if (intPointCount >= 3) { intPointCount = 3; }

                switch (intPointCount)
                {
                    //当只有一个点的时候,处理的时候需要予以区分背斜，向斜还是单斜的情况
                    case 1:   //1个钻孔时候的时候
                        if (IsAnticline == false)
                        {
                            pFeat = (IFeature)pArray.get_Element(0);
                            intGasPFieldIndex = pFeat.Fields.FindField("CH4PRESSURE");
                            dblP = (double)pFeat.get_Value(intGasPFieldIndex);
                            dblH = GasPCalculateUtil.GetRasterH(pFeat.Shape as IPoint, pGndRasterLayer, pCoalRasterLayer);
                            // Signed OnePointM slope from the seam start through the single
                            // borehole, reported with a count of 1.
                            sglM = OnePointM(dblP, dblH, sglH0);
                            lngTestPoints0 = 1;
                        }
                        else//处于背斜时，按照两个点处理，补充第二个点
                        {
                            double[] p0 = new double[2];
                            double[] h0 = new double[2];
                            pFeat = (IFeature)pArray.get_Element(0);
                            dblP = (double)pFeat.get_Value(pFeat.Fields.FindField("CH4PRESSURE"));
                            dblH = GasPCalculateUtil.GetRasterH(pFeat.Shape as IPoint, pGndRasterLayer, pCoalRasterLayer);
                            p0[0] = dblP;
                            h0[0] = dblH;
                            p0[1] = 0.15F;
                            h0[1] = sglH0;
                            // The anticline case pairs the borehole with the seam start (sglH0,
                            // 0.15) through TwoPointM, so the slope is absolute; the count still
                            // reports 1.
                            sglM = TwoPointM(p0[0], p0[1], h0[0], h0[1]);
                            lngTestPoints0 = 1;
                        }
                        pFeat = null;
                        break;
                    //恰好2个钻孔点的时候
                    //这里的计算如果是背斜，就要按照3个点进行计算
                    case 2:
                        if (IsAnticline == false)
                        {
                            p1 = new double[2];
                            h1 = new double[2];
                            for (int i = 0; i < 2; i++)
                            {
                                pFeat = (IFeature)pArray.get_Element(i);
                                dblP = (double)pFeat.get_Value(pFeat.Fields.FindField("CH4PRESSURE"));
                                dblH = GasPCalculateUtil.GetRasterH(pFeat.Shape as IPoint, pGndRasterLayer, pCoalRasterLayer);
                                p1[i] = dblP;
                                h1[i] = dblH;
                            }
                            sglM = TwoPointM(p1[0], p1[1], h1[0], h1[1]);
                            // One absolute slope is returned with lngTestPoints set to 2.
                            lngTestPoints0 = 2;
                        }
                        else//处于背斜时，按照三个点处理
                        {
                            p1 = new double[3];
                            h1 = new double[3];
                            for (int i = 0; i < 2; i++)
                            {
                                pFeat = (IFeature)pArray.get_Element(i);
                                dblP = (double)pFeat.get_Value(pFeat.Fields.FindField("CH4PRESSURE"));
                                dblH = GasPCalculateUtil.GetRasterH(pFeat.Shape as IPoint, pGndRasterLayer, pCoalRasterLayer);
                                p1[i] = dblP;
                                h1[i] = dblH;
                            }
                            // The seam start joins as a third point, so ZeroThreeMoreSumM sums the
                            // three pairwise slopes and reports 3.
                            p1[2] = 0.15F;
                            h1[2] = sglH0;
                            sglM = ZeroThreeMoreSumM(p1, h1, 3, out lngTestPoints0);
                        }
                        pFeat = null;
                        break;
                    case 3://3个钻孔点的时候
                        // Sized one larger than pArray so the anticline branch can append the seam
                        // start; the non-anticline branch leaves the last slot unused.
                        double[] p2 = new double[pArray.Count + 1];//背斜时补充一个点
                        double[] h2 = new double[pArray.Count + 1];

                        for (int i = 0; i < pArray.Count; i++)
                        {
                            pFeat = (IFeature)pArray.get_Element(i);
                            dblP = (double)pFeat.get_Value(pFeat.Fields.FindField("CH4PRESSURE"));
                            dblH = GasPCalculateUtil.GetRasterH(pFeat.Shape as IPoint, pGndRasterLayer, pCoalRasterLayer);
                            p2[i] = dblP;
                            h2[i] = dblH;
                        }
                        //看在背斜情况下的处理
                        if (IsAnticline == false)
                        {
                            // Pairs among the m features only, m(m - 1) / 2 of them, e.g. 3 pairs
                            // for three boreholes.
                            sglM = ZeroThreeMoreSumM(p2, h2, pArray.Count, out lngTestPoints0);
                        }
                        else
                        {
                            p2[pArray.Count] = 0.15F;
                            h2[pArray.Count] = sglH0;
                            // With the extra point, m features give m + 1 points and (m + 1)m / 2
                            // pairs, so three boreholes yield 6.
                            sglM = ZeroThreeMoreSumM(p2, h2, pArray.Count + 1, out lngTestPoints0);
                        }
                        pFeat = null;
                        break;
                }
                // If pArray is empty no case runs, so the result is 0 with a count of 0.
                lngTestPoints = lngTestPoints0;
                return sglM;
            }
            catch
            {
                lngTestPoints = 0;
                return 0.0F;
            }
        }
        
        /// <summary>
        /// 多个控制钻孔情况下计算瓦斯压力的趋势斜率
        /// </summary>
        /// <param name="p">测点的瓦斯压力值</param>
        /// <param name="h">测点的地层标高</param>
        /// <param name="n">钻孔的层数</param>
        /// <param name="lngTestPoints">参与计算的点数</param>
        /// <returns></returns>
        public static double ZeroThreeMoreSumM(double[] p, double[] h, int n, out long lngTestPoints)
        {
            int i, j;
            int lngM = 0;
            double sglSumM = 0.0F;
            // Holds n * n slots, though only n(n - 1) / 2 are used, one per pair with i < j.
            double[] dblPairM = new double[n * n];
            //构造两两组合之间的的斜率
            for (i = 0; i < n; i++)
            {
                j = i + 1;
                while (j < n)
                {
                    // Signed slope per pair; equal depths make it Infinity or NaN, which then
                    // carries into the sum.
                    dblPairM[lngM] = (p[i] - p[j]) / (h[i] - h[j]);
                    lngM = lngM + 1;
                    j = j + 1;
                }
            }
            for (i = 0; i < lngM; i++)
            {
                // The sum of absolute slopes is returned, not the mean; callers divide by
                // lngTestPoints. Example: p = {1, 2, 3}, h = {100, 200, 400} give 0.01 + 0.00667 +
                // 0.005 = 0.02167 over 3 pairs, a mean of 0.00722.
                sglSumM = sglSumM + System.Math.Abs(dblPairM[i]);
            }
            lngTestPoints = lngM;
            return sglSumM;
        }

        /// <summary>
        /// 最小二乘法计算对地面的瓦斯压力
        /// </summary>
        /// <param name="p">关联钻孔的瓦斯压力数组</param>
        /// <param name="h">关联钻孔的埋深数组</param>
        /// <param name="realh">实际计算的深度</param>
        /// <param name="n">用于计算的钻孔的层数</param>
        /// <returns>计算的瓦斯压力</returns>
        public static double LeastSquaresP(double[] p, double[] h, double realh, int n)
        {
            // The 30 serves as the reference depth and 0.15 as the pressure at that depth in the
            // line built below.
            double sglP0 = 30.0F;
            double sglP = 0.15F;
            int i;
            double sglSumP = 0.0F;
            double sglSumH = 0.0F;
            double sglSumH2 = 0.0F;
            double sglSumPH = 0.0F;
            //最小二乘法求解用公式
            for (i = 0; i < n; i++)
            {
                sglSumP = sglSumP + p[i];
                sglSumH = sglSumH + h[i];
                sglSumH2 = sglSumH2 + (h[i] * h[i]);
                sglSumPH = sglSumPH + (h[i] * p[i]);
            }
            // Least-squares slope with numerator and denominator both negated from n*Σhp - Σh*Σp
            // over n*Σh² - (Σh)²; equal depths everywhere make the denominator 0. Example: h =
            // {100, 200}, p = {1, 2} give (900 - 1000) / (90000 - 100000) = 0.01.
            double sglK = ((sglSumH * sglSumP) - (sglSumPH * n)) / ((sglSumH * sglSumH) - (n * sglSumH2));
            // Only the fitted slope is used; the line passes through (30, 0.15), so realh = 130
            // gives 0.15 + 0.01 * 100 = 1.15.
            double sglP2 = sglP + (sglK * (realh - sglP0));
            return sglP2;
        }

        /// <summary>
        /// 以最深的测点为基点，按测点两两之间的平均斜率外推计算瓦斯压力值
        /// </summary>
        /// <param name="h">测点的深度数组</param>
        /// <param name="p">瓦斯压力数组</param>
        /// <param name="n">统计钻孔的个数</param>
        /// <param name="realh">计算深度</param>
        /// <returns></returns>
        public static double GetTectonicDisappearGeoCellDeepP(double[] p, double[] h, double realh, int n)
        { 
            // The deepest point becomes the base, and on tied depths the first one found stays.
            // Example: h = {100, 300}, p = {1, 2} give base (300, 2), slope 0.005, and 2.5 at
            // realh = 400.
            double sglBaseH = h[0];
            double sglBaseP = p[0];
            //求出地层引用的最大深度为底端
            for (int i = 0; i < n; i++)
            {
                if (sglBaseH < h[i])
                {
                    sglBaseH = h[i];
                    sglBaseP = p[i];
                }
            }
            //这里的n表示的是一个数值的大小，不能等于一对负值，如果等于2要注意。
            if (n == 2)
                return sglBaseP + (TwoPointM(p[0],p[1],h[0],h[1]) *(realh -sglBaseH));
            else
            {
                // For n other than 2 the slope is the mean of all pairwise absolute slopes; for n
                // = 2 it is the single absolute slope of points 0 and 1.
                long lngCountTestPoints = 0;
                return sglBaseP + (GasPCalculateUtil.ZeroThreeMoreSumM(p, h, n, out lngCountTestPoints)
                                   / lngCountTestPoints) * (realh - sglBaseH);
            }
        }
        /// <summary>
        /// 以边界点为基点，按测点两两之间的平均斜率外推计算瓦斯压力值
        /// </summary>
        /// <param name="h">测点的深度数组</param>
        /// <param name="p">瓦斯压力数组</param>
        /// <param name="n">统计钻孔的个数</param>
        /// <param name="realh">计算深度</param>
        /// <param name="BaseP">边界瓦斯压力</param>
        /// <param name="BaseH">边界深度</param>
        /// <returns></returns>
        public static double GetTectonicDisappearGeoCellDeepP(double[] p, double[] h, double realh, int n,double BaseP,double BaseH)
        {
            // Writes the boundary point into slot n, so p and h need at least n + 1 elements, and
            // the caller's arrays are changed.
            p[n] = BaseP;
            h[n] = BaseH;
            //这里的n表示的是一个数值的大小，不能等于一对负值，如果等于2要注意。
            if (n==1)
                return BaseP + (TwoPointM(p[0],p[1],h[0],h[1])*(realh - BaseH));
            else
            {
                // With the boundary there are n + 1 points: n = 1 uses the slope between the
                // sample and the boundary, otherwise the mean over (n + 1)n / 2 pairs, e.g. 3 for
                // n = 2, is extended from the boundary depth.
                long lngCountTestPoints = 0;
                return BaseP + (GasPCalculateUtil.ZeroThreeMoreSumM(p, h, n+1, out lngCountTestPoints)
                                   / lngCountTestPoints) * (realh - BaseH);
            }
        }

        /// <summary>
        /// 计算栅格方法
        /// </summary>
        /// <param name="pPoint">计算点</param>
        /// <param name="pRasterOverlayer">上覆栅格图层</param>
        /// <param name="pRasterUnderlayer">下垫栅格图层</param>
        /// <returns>二者之间的栅格相减结果</returns>
        public static double GetRasterH(IPoint pPoint, IRasterLayer pRasterOverlayer, IRasterLayer pRasterUnderlayer)
        {
            double sglH = 0.0F;//计算结果区域
            try
            {
                IRaster pGndRaster = pRasterOverlayer.Raster;//展示地面的栅格
                // Band 0 of each raster is wrapped as a surface so GetElevation can sample it at
                // the point.
                IRasterSurface pGndRasterSurface = new RasterSurfaceClass();//将栅格转化为空间分析可以调用的面
                pGndRasterSurface.PutRaster(pGndRaster, 0);
                ISurface pGndSurface = pGndRasterSurface as ISurface;

                IRaster pCoalRaster = pRasterUnderlayer.Raster;//展示煤体顶面的栅格
                IRasterSurface pCoalRasterSurface = new RasterSurfaceClass();//将栅格转化为空间分析可以调用的面
                pCoalRasterSurface.PutRaster(pCoalRaster, 0);
                ISurface pCoalSurface = pCoalRasterSurface as ISurface;

                // Overlayer minus underlayer; callers pass the ground raster first, which gives
                // the seam's burial depth, and any failure yields 0, the same value as a true zero
                // depth.
                sglH = pGndSurface.GetElevation(pPoint) - pCoalSurface.GetElevation(pPoint);
                return sglH;
            }
            catch
            {
                return 0.0F;
            }  
        }
    }
}
