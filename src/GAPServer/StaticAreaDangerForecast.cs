/*
 * Builds a static regional outburst-danger map for one coal seam and saves it as polygons graded 0
 * to 3 in the area result layer. The constructor resolves the seam's layers and helper objects
 * from the map. ExecuteStaictAreaDangerForecast first copies the seam's outburst level into
 * m_intCoalDngLevel, which the geology, grid and grading methods all read, so it must be set
 * before they run. It then groups buffers around tectonic lines and per-cell isoline fills by
 * grade, unions each grade, and carves them out of the mine border in the order 0, 3, 2, grading
 * whatever is left 1. The login's old rows are deleted and the new ones stored in a single edit
 * session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using IXVOTEC.TELVOZO.MapLayerManagerLib;
using IXVOTEC.TELVOZO.ZipName;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.IsolineBuilder;
using IXVOTEC.TELVOZO.MetadataLib;
using IXVOTEC.TELVOZO.ServerCommon;
namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// Holds one seam's layers, averaged parameters and outburst level for a single forecast run.
    /// Each instance is bound to the mine, seam, login and map given to its constructor, and
    /// ExecuteStaictAreaDangerForecast is the entry point that drives the private forecast methods.
    /// </summary>
    public class StaticAreaDangerForecast
    {
        //地图对象
        private IMap m_pMap = null;
        //活动视图
        private IActiveView m_pActiveView = null;
        //用户登录名
        private string m_UserLoginID = "";
        //矿井编码
        private string m_MineCode = "";
        //突出情况（用于和综合突出危险情况进行比较）
        private int m_intCoalDngLevel = 0;
        //预测规则设置信息
        private GAPForecastRuleSettingInfo m_pGAPForecastRuleSettingInfo = null;
        //测点瓦斯值预测类
        private PointGasValueForecast m_pPointGasValueForecast = null;
        //煤层信息参数表信息
        private GAPCoalSeamParamInfo m_pGAPCoalSeamParamInfo = null;
        //区域危险预测初始信息
        private AreaDangerForecastInitInfo m_pAreaDangerForecastInitInfo = null;
        //煤层参数平均值
        private GAPParamAvgValueInfo m_pGAPParamAvgValueInfo = null;
        //工作面参数测点图层
        private IFeatureLayer m_pForecastParaPointFeatureLayer = null;
        //构造带图层
        private IFeatureLayer m_pObrtAcidPointFeatureLayer = null;
        //区域危险预测结果图层
        private IFeatureLayer m_pAreaDngResultFeatureLayer = null;
        //当前煤层界限图层
        private IFeatureLayer m_pMineBorderLayer = null;
        //地质预测区域图层
        private IFeatureLayer m_pGeoCellFeatureLayer = null;
        //构造线图层
        private IFeatureLayer m_pTectonicFeatureLayer = null;
        //地面标高图层
        private IRasterLayer m_pGroundRasterLayer = null;
        //煤层底板标高图层
        private IRasterLayer m_pCoalSeamRasterLayer = null;
        //采掘工程平面图—煤层顶板等标高面图层
        private IRasterLayer m_pDepthRasterLayer = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="MineCode"></param>
        /// <param name="pAreaDangerForecastInitInfo"></param>
        /// <param name="UserLoginID"></param>
        /// <param name="pMap"></param>
        public StaticAreaDangerForecast(string MineCode, AreaDangerForecastInitInfo pAreaDangerForecastInitInfo, string UserLoginID, IMap pMap)
        {
            // Each layer is found by a name built from an EnumLayerName, a geometry type and, for
            // most layers, the seam code. The structural-point layer and the ground raster are
            // looked up without the seam code, so their names do not depend on the seam.
            try
            {
                this.m_pAreaDangerForecastInitInfo = pAreaDangerForecastInitInfo;
                this.m_UserLoginID = UserLoginID;
                this.m_MineCode = MineCode;
                this.m_pMap = pMap;
                this.m_pActiveView = this.m_pMap as IActiveView;
                // Created before PointGasValueForecast because that helper receives this same
                // rule-settings object. DoGridForecast later reads its SmoothMaxAllowableOffset.
                this.m_pGAPForecastRuleSettingInfo = new GAPForecastRuleSettingInfo();
                // Supplies the CoalDngLevel, CoalType and Toward values that the grading and
                // bore-phenomena methods read.
                this.m_pGAPCoalSeamParamInfo = new GAPCoalSeamParamInfo(MineCode, pAreaDangerForecastInitInfo.CoalSeamCode);
                // The bisection helpers use this to get the gas pressure at a given depth inside a
                // geological cell. It is built with the forecast method and state chosen in the
                // init info.
                this.m_pPointGasValueForecast = new PointGasValueForecast(m_pMap, MineCode, pAreaDangerForecastInitInfo.CoalSeamCode, m_pGAPForecastRuleSettingInfo, pAreaDangerForecastInitInfo.EnumGasValueForecastMethod, pAreaDangerForecastInitInfo.EnumGAPGasValueForecastState);
                this.m_pGeoCellFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.GeoCell, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, EnumGeometryType.Polygon));//地质预测单元
                this.m_pForecastParaPointFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.ForecastPara, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, EnumGeometryType.Point));//工作面参数测点
                this.m_pObrtAcidPointFeatureLayer= MapLayerAOUtil.FindFeatureLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.ObrtAcid, EnumGeometryType.Point));//构造带
                this.m_pTectonicFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.Tectonic, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, EnumGeometryType.Polyline));//构造线图层
                this.m_pMineBorderLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.MineBorder, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, EnumGeometryType.Polygon));//井田边界
                this.m_pAreaDngResultFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.AreaDngResult, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, EnumGeometryType.Polygon));//区域预测结果
                // The three rasters feed the depth work below. The ground and seam rasters go to
                // GetPointDepth and GetFParaPointsInCurentGeoCell, and the depth raster is what
                // BuildDepthIsoLine contours.
                this.m_pCoalSeamRasterLayer = MapLayerAOUtil.FindRasterLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.PostingCoalSeam, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, EnumGeometryType.Grid));
                this.m_pGroundRasterLayer = MapLayerAOUtil.FindRasterLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.Ground, EnumGeometryType.Grid));
                this.m_pDepthRasterLayer = MapLayerAOUtil.FindRasterLayerByNameFromMap(this.m_pMap, ZipClassName.GetLayerFullName(EnumLayerName.PostingCoalDepth, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, EnumGeometryType.Grid));
                // The averages are read from the parameter-point layer, so this call must come
                // after that layer is looked up. Their LooseFirm and DeltaP values are the
                // fallbacks for cells and points that have no f or ΔP of their own.
                this.m_pGAPParamAvgValueInfo = GAPParamAvgValueInfo.GetGAPParamAvgValueInfo(m_pForecastParaPointFeatureLayer);
            }
            catch (System.Exception)
            {
                // A bare throw rethrows with the original stack trace, so a failed layer lookup or
                // helper constructor reaches the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// 执行静态区域危险预测
        /// </summary>
        public void ExecuteStaictAreaDangerForecast()
        {
            // This must run before any forecast. DoGeologyForecast, DoGridForecastUpgrade and
            // CalclateDangerGradeFromParams branch on this level: 1 selects the severe grade 3
            // where they allow it, and any other level gives grade 2 in the geology and
            // grid-upgrade methods.
            this.m_intCoalDngLevel = this.m_pGAPCoalSeamParamInfo.CoalDngLevel;
            // This is null when no structural point is tagged with this seam. In that case
            // DoGridForecastUpgrade switches from a depth-based fill to a gas fill at 0.74.
            IPoint pLowestObrtAcidPoint = GetLowestObrtAcidPoint();
            List<StaticAreaDangerFResultInfo> pFaPolygonList = DoGeologyForecast();//地质构造预测结果
            List<StaticAreaDangerFResultInfo> pGridPolygonList = DoGridForecastUpgrade(pLowestObrtAcidPoint);//网格预测结果
            // Bore-phenomena results are merged with the same grade mapping as the geology list
            // below.
            List<StaticAreaDangerFResultInfo> pBorePolygonList  = new List<StaticAreaDangerFResultInfo>();//钻孔动力现象相关
            // Receives at most one entry each for grades 0, 3, 2 and 1, added in that order by the
            // carving steps below.
            List<StaticAreaDangerFResultInfo> pResultPolygonList = new List<StaticAreaDangerFResultInfo>();//合并后的预测结果

            // One bag per grade collects polygons from every source, so each grade is unioned only
            // once. The grade-0 bag is filled only from the grid list, because the geology and
            // bore loops have no grade-0 branch.
            IGeometryCollection pThresholdGeoCollection = new GeometryBag();//突出威胁区
            IGeometryCollection pNormalGeoCollection = new GeometryBag();//一般突出威胁区
            IGeometryCollection pSevereGeoCollection = new GeometryBag();//严重突出威胁区
            IGeometryCollection pUnassignGeoCollection = new GeometryBag();//未分配区
            // Passing Type.Missing for both optional index arguments makes AddGeometry append each
            // polygon at the end of the bag.
            object misValue = Type.Missing;
            // A grid polygon whose grade is outside 0 to 3 matches no branch and is left out of
            // every bag.
            for (int i = 0; i < pGridPolygonList.Count; i++)
            {
                #region 合并网格范围的结果
                //释放多边形拓扑
                GAPCommonUtil.MakePolygonTopoValid(pGridPolygonList[i].AreaPolygon);

                //稍微打大点以便于合并到地质结果中
                ITopologicalOperator pTopOp = pGridPolygonList[i].AreaPolygon as ITopologicalOperator;
                // The 0.1 buffer makes touching polygons from different sources overlap slightly,
                // so ConstructUnion later merges them instead of leaving hairline gaps. The
                // enlarged polygon also replaces the original in the list.
                pGridPolygonList[i].AreaPolygon = pTopOp.Buffer(0.1) as IPolygon;

                if (pGridPolygonList[i].AreaDangerGrade == 0)
                {
                    //此级别为非突出威胁区
                    pUnassignGeoCollection.AddGeometry(pGridPolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                else if (pGridPolygonList[i].AreaDangerGrade == 1)
                {
                    //此级别为突出威胁区
                    pThresholdGeoCollection.AddGeometry(pGridPolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                else if (pGridPolygonList[i].AreaDangerGrade == 2)
                {
                    //此级别为一般突出威胁区
                    pNormalGeoCollection.AddGeometry(pGridPolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                else if (pGridPolygonList[i].AreaDangerGrade == 3)
                {
                    //此级别为严重突出威胁区
                    pSevereGeoCollection.AddGeometry(pGridPolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                #endregion
            }

            // DoGeologyForecast only produces grades 2 and 3. A grade-0 polygon here would match
            // no branch and be dropped.
            for (int i = 0; i < pFaPolygonList.Count; i++)
            {
                #region 合并地质预测的结果
                //释放多边形拓扑
                GAPCommonUtil.MakePolygonTopoValid(pFaPolygonList[i].AreaPolygon);

                //稍微打大点以便于合并到网格结果中
                ITopologicalOperator pTopOp = pFaPolygonList[i].AreaPolygon as ITopologicalOperator;
                pFaPolygonList[i].AreaPolygon = pTopOp.Buffer(0.1) as IPolygon;

                if (pFaPolygonList[i].AreaDangerGrade == 1)
                {
                    //此级别为突出威胁区
                    pThresholdGeoCollection.AddGeometry(pFaPolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                else if (pFaPolygonList[i].AreaDangerGrade == 2)
                {
                    //此级别为一般突出威胁区
                    pNormalGeoCollection.AddGeometry(pFaPolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                else if (pFaPolygonList[i].AreaDangerGrade == 3)
                {
                    //此级别为严重突出威胁区
                    pSevereGeoCollection.AddGeometry(pFaPolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                #endregion
            }

            // Handled the same way as the geology loop: buffered by 0.1, then bagged by grade,
            // with no grade-0 branch.
            for (int i = 0; i < pBorePolygonList.Count; i++)
            {
                #region 合并钻孔动力现象的结果
                //释放多边形拓扑
                GAPCommonUtil.MakePolygonTopoValid(pBorePolygonList[i].AreaPolygon);
                //稍微打大点以便于合并到网格结果中
                ITopologicalOperator pTopOp = pBorePolygonList[i].AreaPolygon as ITopologicalOperator;
                pBorePolygonList[i].AreaPolygon = pTopOp.Buffer(0.1) as IPolygon;

                if (pBorePolygonList[i].AreaDangerGrade == 1)
                {
                    //此级别为突出威胁区
                    pThresholdGeoCollection.AddGeometry(pBorePolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                else if (pBorePolygonList[i].AreaDangerGrade == 2)
                {
                    //此级别为一般突出威胁区
                    pNormalGeoCollection.AddGeometry(pBorePolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                else if (pBorePolygonList[i].AreaDangerGrade == 3)
                {
                    //此级别为严重突出威胁区
                    pSevereGeoCollection.AddGeometry(pBorePolygonList[i].AreaPolygon as IGeometry, ref misValue, ref misValue);
                }
                #endregion
            }

            // Each grade-2 polygon is drawn as a map graphic before clipping, using a colour
            // derived from a fresh RgbColor's default value. This is display only and does not
            // affect what is stored.
            for (int i = 0; i < pNormalGeoCollection.GeometryCount; i++)
            {
                ISimpleFillSymbol pFillSymbol = new SimpleFillSymbol();
                IRgbColor pColor = new RgbColor();
                pColor.RGB += 10000;
                pFillSymbol.Color = pColor as IColor;
                MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pNormalGeoCollection.get_Geometry(i), pFillSymbol as ISymbol);
            }

            //把结果裁剪到本井延展范围内
            IQueryFilter pQueryFilter = new QueryFilter();
            // PurposeType picks the border feature that bounds this mine's forecast.
            // DoGeologyForecast and DoBorePowerPhenomenaForecast use the same filter.
            pQueryFilter.WhereClause = "PurposeType=" + System.Convert.ToInt32(EnumMineBorderPurposeType.BorerParallelOprgWrkFaceOpr);
            // Only the first matching border feature is used. If none matches, NextFeature returns
            // null and reading ShapeCopy throws, ending the run before anything is deleted or
            // saved.
            IGeometry pOutGeo = m_pMineBorderLayer.FeatureClass.Search(pQueryFilter, false).NextFeature().ShapeCopy;

            // pBlockGeometry is the part of the border not yet claimed, and each grade cut from it
            // below shrinks it. Grades claimed earlier therefore win where polygons overlap. For
            // example, a spot inside both the severe and general unions ends up grade 3, because
            // the severe area is removed before the general union is clipped.
            IGeometry pBlockGeometry = pOutGeo;

            // Grade 0 is claimed first and stored as its full union, not clipped to the border. It
            // can therefore reach past the border that limits the other grades.
            if(pUnassignGeoCollection.GeometryCount >0)
            {
                IGeometry pUnassignGeo = new Polygon() as IGeometry;
                ITopologicalOperator pUnassignTopOperator = pUnassignGeo as ITopologicalOperator;
                // ConstructUnion fills the empty polygon with the union of every polygon in the
                // bag in one pass.
                pUnassignTopOperator.ConstructUnion(pUnassignGeoCollection as IEnumGeometry);
                GAPCommonUtil.MakePolygonTopoValid(pUnassignGeo as IPolygon);
                // Each intermediate geometry takes the border's spatial reference and is snapped
                // to it. This keeps the following Difference and Intersect calls working at the
                // same resolution.
                pUnassignGeo.SpatialReference = pOutGeo.SpatialReference;
                pUnassignGeo.SnapToSpatialReference();

                //第一步:组合成无值区
                StaticAreaDangerFResultInfo pUnassignResultInfo = new StaticAreaDangerFResultInfo(pUnassignGeo as IPolygon, 0);
                pResultPolygonList.Add(pUnassignResultInfo);

                pUnassignTopOperator = pBlockGeometry as ITopologicalOperator;
                // Removing the grade-0 area from the block keeps grades 3, 2 and 1 from covering
                // it.
                pBlockGeometry = pUnassignTopOperator.Difference(pUnassignGeo) as IGeometry;
                GAPCommonUtil.MakePolygonTopoValid(pBlockGeometry as IPolygon);
                pBlockGeometry.SpatialReference = pOutGeo.SpatialReference;
                pBlockGeometry.SnapToSpatialReference();
            }

            if (pSevereGeoCollection.GeometryCount > 0)
            {
                IGeometry pSevereGeo = new Polygon() as IGeometry;
                ITopologicalOperator pSevereTopOperator = pSevereGeo as ITopologicalOperator;
                pSevereTopOperator.ConstructUnion(pSevereGeoCollection as IEnumGeometry);
                GAPCommonUtil.MakePolygonTopoValid(pSevereGeo as IPolygon);
                pSevereGeo.SpatialReference = pOutGeo.SpatialReference;
                pSevereGeo.SnapToSpatialReference();

                //第二步:组合成严重突出危险区
                pSevereTopOperator = pSevereGeo as ITopologicalOperator;
                // Clipping to the remaining block drops both the grade-0 area and anything outside
                // the border before the severe result is stored.
                pSevereGeo = pSevereTopOperator.Intersect(pBlockGeometry, esriGeometryDimension.esriGeometry2Dimension);
                GAPCommonUtil.MakePolygonTopoValid(pSevereGeo as IPolygon);
                pSevereGeo.SpatialReference = pOutGeo.SpatialReference;
                pSevereGeo.SnapToSpatialReference();
                StaticAreaDangerFResultInfo pSevereResultInfo = new StaticAreaDangerFResultInfo(pSevereGeo as IPolygon, 3);
                pResultPolygonList.Add(pSevereResultInfo);

                pSevereTopOperator = pBlockGeometry as ITopologicalOperator;
                // The stored, clipped severe area is subtracted rather than the raw union. This
                // keeps the block exactly complementary to everything claimed so far.
                pBlockGeometry = pSevereTopOperator.Difference(pSevereGeo) as IGeometry;
                GAPCommonUtil.MakePolygonTopoValid(pBlockGeometry as IPolygon);
                pBlockGeometry.SpatialReference = pOutGeo.SpatialReference;
                pBlockGeometry.SnapToSpatialReference();
            }


            if (pNormalGeoCollection.GeometryCount > 0)
            {
                //修复拓扑
                IGeometry pNormalGeo = new Polygon() as IGeometry;
                ITopologicalOperator pNormalTopOperator = pNormalGeo as ITopologicalOperator;
                pNormalTopOperator.Simplify();
                pNormalTopOperator.ConstructUnion(pNormalGeoCollection as IEnumGeometry);
                GAPCommonUtil.MakePolygonTopoValid(pNormalGeo as IPolygon);
                pNormalGeo.SpatialReference = pOutGeo.SpatialReference;
                pNormalGeo.SnapToSpatialReference();
                
                //第三步:组合成一般突出危险区
                try
                {
                    pNormalTopOperator = pNormalGeo as ITopologicalOperator;
                    // Only the general union gets a second 0.1 buffer. It widens the union by that
                    // amount before the clip, so narrow gaps up to that width along its edge join
                    // grade 2 rather than being left for grade 1.
                    pNormalGeo = pNormalTopOperator.Buffer(0.1);
                    pNormalTopOperator = pNormalGeo as ITopologicalOperator;
                    // If any step in this try block throws, the exception is swallowed and no
                    // grade-2 result is stored. The Difference below then subtracts whatever
                    // pNormalGeo held when the failure happened, so that area is neither grade 2
                    // nor part of the grade-1 remainder.
                    pNormalGeo = pNormalTopOperator.Intersect(pBlockGeometry, esriGeometryDimension.esriGeometry2Dimension);
                    GAPCommonUtil.MakePolygonTopoValid(pNormalGeo as IPolygon);
                    pNormalGeo.SpatialReference = pOutGeo.SpatialReference;
                    pNormalGeo.SnapToSpatialReference();
                    StaticAreaDangerFResultInfo pNormalResultInfo = new StaticAreaDangerFResultInfo(pNormalGeo as IPolygon, 2);
                    pResultPolygonList.Add(pNormalResultInfo);
                }
                catch (Exception)
                { }


                pNormalTopOperator = pBlockGeometry as ITopologicalOperator;
                pBlockGeometry = pNormalTopOperator.Difference(pNormalGeo) as IGeometry;
                GAPCommonUtil.MakePolygonTopoValid(pBlockGeometry as IPolygon);
                pBlockGeometry.SpatialReference = pOutGeo.SpatialReference;
                pBlockGeometry.SnapToSpatialReference();
            }

            // Whatever the three cuts left inside the border becomes grade 1. For example, a
            // 100-unit border with 10 units graded 0, 20 graded 3 and 30 graded 2, none
            // overlapping, leaves 40 units graded 1.
            if (pBlockGeometry != null && !pBlockGeometry.IsEmpty)
            {
                //组合成突出威胁区
                StaticAreaDangerFResultInfo pThresholdResultInfo = new StaticAreaDangerFResultInfo(pBlockGeometry as IPolygon, 1);
                pResultPolygonList.Add(pThresholdResultInfo);
            }


            // Deletion and insertion run inside one edit session, so this login's earlier results
            // are replaced by the new set. The TSTPERSON filter leaves rows written under other
            // logins untouched.
            GAPCommonUtil.SaveInEditSession(delegate
            {
                // Single quotes in the login are doubled so the value stays one SQL string
                // literal. A null login is treated as an empty string.
                string strFilter = "TSTPERSON='" + (this.m_UserLoginID ?? "").Replace("'", "''") + "'";
                GAPCommonUtil.DeleteFeatuerFormFeatureClassByFilter(m_pAreaDngResultFeatureLayer, strFilter);

                // Red, green and blue are set just before the grade 3, grade 2 and grade 1 fill
                // symbols are assigned, respectively. Grade 0 is drawn later with DrawGraphic's
                // default symbol.
                IRgbColor pRgbColor = new RgbColor();
                pRgbColor.Red = 255; pRgbColor.Green = 0; pRgbColor.Blue = 0;
                ISimpleFillSymbol pSevereFillSymbol = new SimpleFillSymbol();
                pSevereFillSymbol.Color = pRgbColor ;
                pRgbColor.Red = 0; pRgbColor.Green = 255; pRgbColor.Blue = 0;
                ISimpleFillSymbol pNormalFillSymbol = new SimpleFillSymbol();
                pNormalFillSymbol.Color = pRgbColor;
                pRgbColor.Red = 0; pRgbColor.Green = 0; pRgbColor.Blue = 255;
                ISimpleFillSymbol pThresholdFillSymbol = new SimpleFillSymbol();
                pThresholdFillSymbol.Color = pRgbColor;

                // Each result becomes one new feature tagged with the login. The raw login is
                // written here, because the quote doubling above applies only to the SQL filter.
                for (int i = 0; i < pResultPolygonList.Count; i++)
                {
                    IFeature pFeature = m_pAreaDngResultFeatureLayer.FeatureClass.CreateFeature();
                    pFeature.set_Value(pFeature.Fields.FindField("TSTPERSON"), m_UserLoginID);
                    // DNGGRADE and NAME mirror the grade. A result with a grade outside 0 to 3
                    // would still be stored, with only TSTPERSON set and no shape.
                    if (pResultPolygonList[i].AreaDangerGrade == 0)
                    {

                        MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pResultPolygonList[i].AreaPolygon as IGeometry);
                        pFeature.set_Value(pFeature.Fields.FindField("DNGGRADE"), 0);
                        pFeature.set_Value(pFeature.Fields.FindField("NAME"), "非突出危险区");
                        pFeature.Shape = pResultPolygonList[i].AreaPolygon as IGeometry;
                    }
                    else if (pResultPolygonList[i].AreaDangerGrade == 1)
                    {
                        MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pResultPolygonList[i].AreaPolygon as IGeometry, pThresholdFillSymbol as ISymbol);
                        pFeature.set_Value(pFeature.Fields.FindField("DNGGRADE"), 1);
                        pFeature.set_Value(pFeature.Fields.FindField("NAME"), "突出威胁区");
                        pFeature.Shape = pResultPolygonList[i].AreaPolygon as IGeometry;
                    }
                    else if (pResultPolygonList[i].AreaDangerGrade == 2)
                    {
                        MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pResultPolygonList[i].AreaPolygon as IGeometry, pNormalFillSymbol as ISymbol);
                        pFeature.set_Value(pFeature.Fields.FindField("DNGGRADE"), 2);
                        pFeature.set_Value(pFeature.Fields.FindField("NAME"), "一般突出危险区");
                        pFeature.Shape = pResultPolygonList[i].AreaPolygon as IGeometry;
                    }
                    else if (pResultPolygonList[i].AreaDangerGrade == 3)
                    {
                        MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pResultPolygonList[i].AreaPolygon as IGeometry, pSevereFillSymbol as ISymbol);
                        pFeature.set_Value(pFeature.Fields.FindField("DNGGRADE"), 3);
                        pFeature.set_Value(pFeature.Fields.FindField("NAME"), "严重突出危险区");
                        pFeature.Shape = pResultPolygonList[i].AreaPolygon as IGeometry;
                    }
                    // Store runs for every created feature, inside the edit session that
                    // SaveInEditSession opens around this delegate.
                    pFeature.Store();
                }
            });
        }

        /// <summary>
        /// 静态煤层危险区域预测规则一
        /// </summary>
        /// <returns></returns>
        private int StaticCoalSeamDangerGrade()
        {
            IQueryFilter pQueryFilter = new QueryFilter();
            string strFilter = "ToCoal='" + m_pAreaDangerForecastInitInfo.CoalSeamCode + "'";
            pQueryFilter.WhereClause = strFilter;

            IFeatureCursor pFeatureCursor = this.m_pObrtAcidPointFeatureLayer.FeatureClass.Search(pQueryFilter, false);
            IFeature pFeature = pFeatureCursor.NextFeature();

            return 1;
        }

        /// <summary>
        /// 获取最低构造带测点
        /// </summary>
        /// <returns></returns>
        private IPoint GetLowestObrtAcidPoint()
        {
            // The SpatialFilter carries only a WhereClause and no geometry. The search therefore
            // selects every structural point whose ToCoal equals the seam code.
            ISpatialFilter pSpatialFilter = new SpatialFilter();
            string strFilter = "ToCoal='" + m_pAreaDangerForecastInitInfo.CoalSeamCode + "'";
            pSpatialFilter.WhereClause = strFilter;

            IFeatureCursor pFeatureCursor = this.m_pObrtAcidPointFeatureLayer.FeatureClass.Search(pSpatialFilter as IQueryFilter, false);
            IFeature pFeature = pFeatureCursor.NextFeature();

            // 10000 is the starting depth to beat, so only a point whose depth is below it can be
            // chosen. For example, depths of 420, 385 and 510 leave the 385 point, whose Z is then
            // set to 385.
            double dblDeepth = 10000;
            IPoint pReturnPoint = null;
            if (pFeature != null)
            {
                while (pFeature != null)
                {
                    // ShapeCopy gives a separate point, so writing Z on the chosen point below
                    // does not change the stored feature.
                    IPoint pPoint = pFeature.ShapeCopy as IPoint;
                    // The depth comes from the ground and seam rasters at the point's position,
                    // not from the point's own Z.
                    double GridValue = SpatialOpUtil.GetPointDepth(pPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);
                    if (dblDeepth > GridValue)
                    {
                        pReturnPoint = pPoint;
                        dblDeepth = GridValue;
                    }
                    pFeature = pFeatureCursor.NextFeature();
                }
                // The point is made Z-aware so it can carry the depth in Z, which the grid methods
                // use as both ends of the depth fill range. This step needs a chosen point, which
                // means at least one depth below 10000.
                IZAware pZ = pReturnPoint as IZAware;
                pZ.ZAware = true;
                pReturnPoint.Z = dblDeepth;
            }
            else
            {
                pReturnPoint = null;
            }

            return pReturnPoint;
        }

        /// <summary>
        /// 根据参数计算危险等级
        /// </summary>
        /// <param name="GasP"></param>
        /// <param name="dblf"></param>
        /// <param name="dblDeltaP"></param>
        /// <param name="dblDepth"></param>
        /// <returns></returns>
        private int CalclateDangerGradeFromParams(double GasP, double dblf, double dblDeltaP, double dblDepth)
        {
            // D is the composite index (0.0075·H/f − 3)·(P − 0.74), and K is ΔP/f. For example, H
            // = 600, f = 0.5 and P = 1.0 give (9 − 3)·0.26 = 1.56, and ΔP = 12 gives K = 24.
            double dblD = (0.0075 * dblDepth / dblf - 3) * (GasP - 0.74);
            double dblK = dblDeltaP / dblf;
            // When both factors are at or below zero, their product can still be a positive D, so
            // this case is forced to grade 1 before any threshold is checked. For example, f = 1,
            // H = 200 and P = 0.5 give −1.5·−0.24 = 0.36, which would otherwise pass the 0.25
            // threshold.
            if ((0.0075 * dblDepth / dblf - 3) < 0.00001 && (GasP - 0.74) < 0.00001)
            {
                return 1;
            }
            if (m_intCoalDngLevel == 0)//无突出
            {
                // Level 0 never yields grade 3. D must reach 0.25, and K must reach 20 for coal
                // type Ash or 15 otherwise. With D = 1.56 and K = 24 from the example above, both
                // coal types give grade 2.
                if (this.m_pGAPCoalSeamParamInfo.CoalType == EnumCoalyType.Ash)
                {
                    if (dblD >= 0.25 && dblK >= 20)
                        return 2;
                    else
                        return 1;
                }
                else
                {
                    if (dblD >= 0.25 && dblK >= 15)
                        return 2;
                    else
                        return 1;
                }
            }
            else if (m_intCoalDngLevel == 1)
            {
                // Level 1 adds grade 3 once D reaches 2. With K = 24 and D = 1.56 the result is
                // grade 2; raising P to 1.2 gives D = 6·0.46 = 2.76 and therefore grade 3.
                if (this.m_pGAPCoalSeamParamInfo.CoalType == EnumCoalyType.Ash)
                {
                    if (dblD >= 2 && dblK >= 20)
                        return 3;
                    else if (dblD >= 0.25 && dblK >= 20)
                        return 2;
                    else
                        return 1;
                }
                else
                {
                    if (dblD >= 2 && dblK >= 15)
                        return 3;
                    else if (dblD >= 0.25 && dblK >= 15)
                        return 2;
                    else
                        return 1;
                }
            }
            else
            {
                // Any level other than 0 or 1 grades every cell 1.
                return 1;
            }

        }

        /// <summary>
        /// 计算网格节点的危险等级
        /// </summary>
        private void CalclateGridDangerGrade(int idxD1, int idxD2,
             GridDataNodeValueInfo[,] pSrcGridDataNodeValueInfo, IFeature pGeoCellFeature,
             IArray pArrayFPPoints, double dblAvgF, double dblAvgDeltaP)
        {
            // The cell whose first-index, second-index corner is [idxD1, idxD2] gathers its four
            // corners here, so the caller must keep idxD1 + 1 and idxD2 + 1 inside the array. The
            // cell's polygon and grade are written back onto that same node.
            GridDataNodeValueInfo[] pAryGridPoints = new GridDataNodeValueInfo[4];
            pAryGridPoints[0] = pSrcGridDataNodeValueInfo[idxD1, idxD2];
            pAryGridPoints[1] = pSrcGridDataNodeValueInfo[idxD1, idxD2 + 1];
            pAryGridPoints[2] = pSrcGridDataNodeValueInfo[idxD1 + 1, idxD2];
            pAryGridPoints[3] = pSrcGridDataNodeValueInfo[idxD1 + 1, idxD2 + 1];


            // Only corners inside the valid area count toward the averages. For example, three
            // valid corners with values 0.8, 0.9 and 1.0 and depths 400, 410 and 420 give averages
            // of 0.9 and 410.
            int intVaildCount = 0;
            double dblSumValue = 0, dblSumDepth = 0;
            for (int i = 0; i < 4; i++)
            {
                if (pAryGridPoints[i].IsWithinValidArea)
                {
                    intVaildCount++;
                    dblSumValue += pAryGridPoints[i].Value;
                    dblSumDepth += pAryGridPoints[i].Depth;
                }
            }
            // When no corner is valid nothing is written, so the node keeps whatever esriPolygon
            // and intValue it already held.
            if (intVaildCount > 0)
            {
                dblSumValue = dblSumValue / intVaildCount;
                if (this.m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod == EnumGasValueForecastMethod.ValueBaseOnRealAdsorbConstant)
                    dblSumValue = PointGasValueForecast.GetGasPFromCByAdsorbConstant(dblSumValue, this.m_pGAPParamAvgValueInfo);
                dblSumDepth = dblSumDepth / intVaildCount;

                IPolygon pGridPolygon = new Polygon();
                IPointCollection ppc = pGridPolygon as IPointCollection;
                object misValue = System.Reflection.Missing.Value;
                // Corners are added around the perimeter, (i,j), (i,j+1), (i+1,j+1), (i+1,j),
                // rather than in the array order used above, which would make the ring cross
                // itself.
                ppc.AddPoint(pSrcGridDataNodeValueInfo[idxD1, idxD2].esriPoint, ref misValue, ref misValue);
                ppc.AddPoint(pSrcGridDataNodeValueInfo[idxD1, idxD2 + 1].esriPoint, ref misValue, ref misValue);
                ppc.AddPoint(pSrcGridDataNodeValueInfo[idxD1 + 1, idxD2 + 1].esriPoint, ref misValue, ref misValue);
                ppc.AddPoint(pSrcGridDataNodeValueInfo[idxD1 + 1, idxD2].esriPoint, ref misValue, ref misValue);
                GAPCommonUtil.MakePolygonTopoValid(pGridPolygon);
                pGridPolygon.SpatialReference = pGeoCellFeature.ShapeCopy.SpatialReference;
                pGridPolygon.SnapToSpatialReference();

                //只有全部点都有效时，才不截取网格，保证栅格值与矢量值接边
                if (intVaildCount == 4)
                {
                    pSrcGridDataNodeValueInfo[idxD1, idxD2].esriPolygon = pGridPolygon;
                }
                else
                {
                    ITopologicalOperator pTopOp = pGeoCellFeature.ShapeCopy as ITopologicalOperator;
                    // Intersect keeps only the part of the square inside the cell's shape. A
                    // square lying wholly outside gives an empty polygon, which DoGridForecast
                    // skips when grouping.
                    IPolygon pPolygon = pTopOp.Intersect(pGridPolygon as IGeometry, esriGeometryDimension.esriGeometry2Dimension) as IPolygon;
                    GAPCommonUtil.MakePolygonTopoValid(pPolygon);
                    pPolygon.SpatialReference = pGeoCellFeature.ShapeCopy.SpatialReference;
                    pPolygon.SnapToSpatialReference();
                    pSrcGridDataNodeValueInfo[idxD1, idxD2].esriPolygon = pPolygon;
                }


                int intDangerGrade = 0;
                bool blnHaveFPoint = false;
                // The first parameter point strictly within the unclipped square overrides the
                // averages, and the loop stops there. A point lying exactly on the square's edge
                // does not count as within.
                for (int i = 0; i < pArrayFPPoints.Count; i++)
                {
                    IFeature pFeature = pArrayFPPoints.get_Element(i) as IFeature;
                    IRelationalOperator pRop = pFeature.ShapeCopy as IRelationalOperator;
                    if (pRop.Within(pGridPolygon as IGeometry))
                    {
                        double dblfOfFPPoint;
                        double dblDeltaPOfFPPoint;
                        double dblFPPointValue;

                        // A null or empty f falls back to the seam average passed in. The same
                        // fallback applies to ΔP just below.
                        if ((pFeature.get_Value(pFeature.Fields.FindField("LooseFirm")) == null) || pFeature.get_Value(pFeature.Fields.FindField("LooseFirm")).ToString() == "")
                        {
                            dblfOfFPPoint = dblAvgF;
                        }
                        else
                        {
                            dblfOfFPPoint = (double)pFeature.get_Value(pFeature.Fields.FindField("LooseFirm"));//坚固性系数f
                        }

                        if ((pFeature.get_Value(pFeature.Fields.FindField("DELTAP")) == null) || pFeature.get_Value(pFeature.Fields.FindField("DELTAP")).ToString() == "")
                        {
                            dblDeltaPOfFPPoint = dblAvgDeltaP;
                        }
                        else
                        {
                            dblDeltaPOfFPPoint = (double)pFeature.get_Value(pFeature.Fields.FindField("DELTAP"));
                        }

                        // Under the methane-pressure method, the measured CH4Pressure is used
                        // directly. Under any other method, GasContent is passed through
                        // GetGasPFromCByAdsorbConstant.
                        if (this.m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod == EnumGasValueForecastMethod.ValueBaseOnMethaneFactPressure)
                            dblFPPointValue = (double)pFeature.get_Value(pFeature.Fields.FindField("CH4Pressure"));//瓦斯压力
                        else
                        {
                            dblFPPointValue = (double)pFeature.get_Value(pFeature.Fields.FindField("GasContent"));//瓦斯含量
                            dblFPPointValue = PointGasValueForecast.GetGasPFromCByAdsorbConstant(dblFPPointValue, this.m_pGAPParamAvgValueInfo);
                        }

                        IPoint pPointDepth = pFeature.ShapeCopy as IPoint;


                        blnHaveFPoint = true;
                        // A measured point uses its own Z as depth. The fallback below uses the
                        // averaged corner depth instead.
                        intDangerGrade = CalclateDangerGradeFromParams(dblFPPointValue, dblfOfFPPoint, dblDeltaPOfFPPoint, pPointDepth.Z);
                        break;
                    }
                }
                if (!blnHaveFPoint)
                {
                    intDangerGrade = CalclateDangerGradeFromParams(dblSumValue, dblAvgF, dblAvgDeltaP, dblSumDepth);
                }
                // The grade is stored on the same node as the cell polygon, so the grouping loop
                // in DoGridForecast can pair them.
                pSrcGridDataNodeValueInfo[idxD1, idxD2].intValue = intDangerGrade;
            }
        }

        /// <summary>
        /// 网格预测
        /// </summary>
        /// <returns></returns>
        private List<StaticAreaDangerFResultInfo> DoGridForecast(IPoint pLowestObrtAcidPoint)
        {
            // The mode depends on whether a lowest structural point exists. With one, a single
            // depth isoline set at that point's depth is built from the depth raster and reused
            // for every cell. Without one, each cell gets its own gas fill at 0.74 from a new
            // executor.
            List<StaticAreaDangerFResultInfo> PolygonList = new List<StaticAreaDangerFResultInfo>();
            IsoLineFillInitInfo pDepthIsoLineFillInitInfo = null;
            IsoLineFillExecutor pDepthIsoLineFillExecutor = null;
            IArray pIsoResult = new ESRI.ArcGIS.esriSystem.Array();

            if (pLowestObrtAcidPoint != null)
            {
                pDepthIsoLineFillInitInfo = new IsoLineFillInitInfo(pLowestObrtAcidPoint.Z, pLowestObrtAcidPoint.Z,
                    EnumFillRangeType.CustomFillRange, EnumFillValueType.Depth, m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod,
                    EnumGAPGasValueForecastState.HistoryData, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, false);
                pDepthIsoLineFillExecutor = new IsoLineFillExecutor(pDepthIsoLineFillInitInfo, "", null, "");
                pIsoResult = pDepthIsoLineFillExecutor.BuildDepthIsoLine(pDepthIsoLineFillInitInfo, this.m_pDepthRasterLayer);
            }

            // A null filter returns every geological cell.
            IFeatureCursor pFeatureCursor = this.m_pGeoCellFeatureLayer.FeatureClass.Search(null, false);
            IFeature pFeature = pFeatureCursor.NextFeature();

            while (pFeature != null)
            {
                IPolygon GeoCellPolygon = pFeature.ShapeCopy as IPolygon;//地质预测单元多边形

                List<IsoLineFillResultInfo> GridIsoLineFillResultList = null;
                GridDataNodeValueInfo[,] pGridDataNodeValueInfo = null;
                // The same null test as above picks the branch, so pDepthIsoLineFillExecutor is
                // only used here after it has been created.
                if (pLowestObrtAcidPoint != null)
                {
                    GridIsoLineFillResultList = pDepthIsoLineFillExecutor.ExecuteGeoCellIsoLineFill(pFeature, pIsoResult, true);
                    // The node grid is read from the executor right after this cell's fill call
                    // and is then graded below.
                    pGridDataNodeValueInfo = pDepthIsoLineFillExecutor.GasValueIsolineBuilder.GridDataNodeValueInfoArray;
                }
                else
                {
                    IsoLineFillInitInfo pIsoLineFillInitInfo = new IsoLineFillInitInfo(0.74, 0.74,
                        EnumFillRangeType.CustomFillRange, EnumFillValueType.Gas, m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod,
                        EnumGAPGasValueForecastState.HistoryData, m_pAreaDangerForecastInitInfo.CoalSeamCode, false);
                    IsoLineFillExecutor pIsoLineFillExecutor = new IsoLineFillExecutor(pIsoLineFillInitInfo, m_MineCode, m_pMap, m_UserLoginID);
                    GridIsoLineFillResultList = pIsoLineFillExecutor.ExecuteGeoCellIsoLineFill(pFeature, null, false);
                    pGridDataNodeValueInfo = pIsoLineFillExecutor.GasValueIsolineBuilder.GridDataNodeValueInfoArray;
                }


                for (int i = 0; i < GridIsoLineFillResultList.Count; i++)
                {
                    IsoLineFillResultInfo pIsoLineFillResultInfo = GridIsoLineFillResultList[i];
                    // Fill polygons in range become grade 0 here. DoGridForecastUpgrade grades the
                    // same in-range polygons 1 instead.
                    if (pIsoLineFillResultInfo.IsInFillRange)
                    {
                        //小于0.74的是非突出危险区
                        StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pIsoLineFillResultInfo.FillPolygon, 0);
                        PolygonList.Add(pStaticAreaDangerFResultInfo);
                    }
                }

                // A positive average f is required because f divides into both D and K. Without
                // one, the cell contributes only its grade-0 fill polygons.
                if (this.m_pGAPParamAvgValueInfo.LooseFirm > 0)
                {
                    double dblAvgDeltaP = this.m_pGAPParamAvgValueInfo.DeltaP;
                    double dblAvgF = this.m_pGAPParamAvgValueInfo.LooseFirm;
                    IArray pArrayFPPoints = PointGasValueForecast.GetFParaPointsInCurentGeoCell(pFeature, this.m_pForecastParaPointFeatureLayer, this.m_pGroundRasterLayer, this.m_pCoalSeamRasterLayer, this.m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod);

                    //计算每个网格的危险等级
                    for (int i = 0; i < pGridDataNodeValueInfo.GetLength(0) - 1; i++)
                    {
                        // Both loops stop one short of the array length, because each cell also
                        // uses the next node in each dimension. The last row and column of nodes
                        // serve only as corners.
                        for (int j = 0; j < pGridDataNodeValueInfo.GetLength(1) - 1; j++)
                        {
                            CalclateGridDangerGrade(i, j, pGridDataNodeValueInfo, pFeature, pArrayFPPoints, dblAvgF, dblAvgDeltaP);
                        }
                    }

                    IGeometryCollection pThresholdGeoCollection = new GeometryBag();//突出威胁区
                    IGeometryCollection pNormalGeoCollection = new GeometryBag();//一般突出危险区
                    IGeometryCollection pSevereGeoCollection = new GeometryBag();//严重突出危险区
                    object misValue = System.Reflection.Missing.Value;
                    for (int i = 0; i < pGridDataNodeValueInfo.GetLength(0) - 1; i++)
                    {
                        for (int j = 0; j < pGridDataNodeValueInfo.GetLength(1) - 1; j++)
                        {
                            // Nodes with no polygon, or an empty one after clipping, are skipped.
                            // An intValue of 0, or anything other than 1 to 3, matches no case.
                            if (pGridDataNodeValueInfo[i, j].esriPolygon != null && !pGridDataNodeValueInfo[i, j].esriPolygon.IsEmpty)
                            {
                                switch (pGridDataNodeValueInfo[i, j].intValue)
                                {
                                    case 1:
                                        pThresholdGeoCollection.AddGeometry(pGridDataNodeValueInfo[i, j].esriPolygon as IGeometry, ref misValue, ref misValue);
                                        break;
                                    case 2:
                                        pNormalGeoCollection.AddGeometry(pGridDataNodeValueInfo[i, j].esriPolygon as IGeometry, ref misValue, ref misValue);
                                        break;
                                    case 3:
                                        pSevereGeoCollection.AddGeometry(pGridDataNodeValueInfo[i, j].esriPolygon as IGeometry, ref misValue, ref misValue);
                                        break;
                                }
                            }
                        }
                    }

                    //合并突出威胁区
                    IPolygon pUnionPolygon = new Polygon();
                    // Each grade is unioned, smoothed with the rule setting's maximum offset, and
                    // snapped to the cell's spatial reference. An empty bag gives an empty
                    // polygon, which the IsEmpty check leaves out of the list.
                    ITopologicalOperator pTopOp = pUnionPolygon as ITopologicalOperator;
                    pTopOp.ConstructUnion(pThresholdGeoCollection as IEnumGeometry);
                    pUnionPolygon.Smooth(this.m_pGAPForecastRuleSettingInfo.SmoothMaxAllowableOffset);
                    GAPCommonUtil.MakePolygonTopoValid(pUnionPolygon);
                    pUnionPolygon.SpatialReference = GeoCellPolygon.SpatialReference;
                    pUnionPolygon.SnapToSpatialReference();
                    if (pUnionPolygon != null && !pUnionPolygon.IsEmpty)
                    {
                        StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pUnionPolygon, 1);
                        PolygonList.Add(pStaticAreaDangerFResultInfo);
                        ISimpleFillSymbol pFillSymbol = new SimpleFillSymbol();
                        IRgbColor pColor = new RgbColor();
                        pColor.Green = 255; pColor.Red = 0; pColor.Blue = 0;
                        pFillSymbol.Color = pColor as IColor;
                        MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pUnionPolygon as IGeometry, pFillSymbol as ISymbol);
                    }

                    //合并一般突出危险区
                    pUnionPolygon = new Polygon();
                    pTopOp = pUnionPolygon as ITopologicalOperator;
                    pTopOp.ConstructUnion(pNormalGeoCollection as IEnumGeometry);
                    pUnionPolygon.Smooth(this.m_pGAPForecastRuleSettingInfo.SmoothMaxAllowableOffset);
                    GAPCommonUtil.MakePolygonTopoValid(pUnionPolygon);
                    pUnionPolygon.SpatialReference = GeoCellPolygon.SpatialReference;
                    pUnionPolygon.SnapToSpatialReference();
                    if (pUnionPolygon != null && !pUnionPolygon.IsEmpty)
                    {
                        StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pUnionPolygon, 2);
                        PolygonList.Add(pStaticAreaDangerFResultInfo);
                        ISimpleFillSymbol pFillSymbol = new SimpleFillSymbol();
                        IRgbColor pColor = new RgbColor();
                        pColor.Green = 0; pColor.Red = 0; pColor.Blue = 255;
                        pFillSymbol.Color = pColor as IColor;
                        MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pUnionPolygon as IGeometry, pFillSymbol as ISymbol);
                    }

                    //合并严重突出危险区
                    pUnionPolygon = new Polygon();
                    pTopOp = pUnionPolygon as ITopologicalOperator;
                    pTopOp.ConstructUnion(pSevereGeoCollection as IEnumGeometry);
                    pUnionPolygon.Smooth(this.m_pGAPForecastRuleSettingInfo.SmoothMaxAllowableOffset);
                    GAPCommonUtil.MakePolygonTopoValid(pUnionPolygon);
                    pUnionPolygon.SpatialReference = GeoCellPolygon.SpatialReference;
                    pUnionPolygon.SnapToSpatialReference();
                    if (pUnionPolygon != null && !pUnionPolygon.IsEmpty)
                    {
                        StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pUnionPolygon, 3);
                        PolygonList.Add(pStaticAreaDangerFResultInfo);
                        ISimpleFillSymbol pFillSymbol = new SimpleFillSymbol();
                        IRgbColor pColor = new RgbColor();
                        pColor.Green = 0; pColor.Red = 255; pColor.Blue = 0;
                        pFillSymbol.Color = pColor as IColor;
                        MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pUnionPolygon as IGeometry, pFillSymbol as ISymbol);
                    }
                }

                pFeature = pFeatureCursor.NextFeature();
            }

            // Results from all cells come back in one list. It can hold one entry per grade for
            // each cell, plus every in-range fill polygon.
            return PolygonList;
        }


        /// <summary>
        /// 地质预测
        /// </summary>
        private List<StaticAreaDangerFResultInfo> DoGeologyForecast()
        {
            try
            {
                List<StaticAreaDangerFResultInfo> PolygonList = new List<StaticAreaDangerFResultInfo>();

                IQueryFilter pQueryFilter = new QueryFilter();
                pQueryFilter.WhereClause = "PurposeType=" + System.Convert.ToInt32(EnumMineBorderPurposeType.BorerParallelOprgWrkFaceOpr);


                // The first border feature of this purpose supplies the clip polygon for extended
                // fracture lines. Its envelope supplies the Y limits those lines are extended to.
                IPolygon pMingBorder = this.m_pMineBorderLayer.FeatureClass.Search(pQueryFilter, false).NextFeature().ShapeCopy as IPolygon;//井田范围查询
                IEnvelope pMingBorderEnvelope = pMingBorder.Envelope;
                IQueryFilter pSearchFilter = new QueryFilter();
                // An empty QueryFilter returns every tectonic line, whatever its TYPE.
                IFeatureCursor pFeatureCursor = m_pTectonicFeatureLayer.FeatureClass.Search(pSearchFilter, false);
                IFeature pFeature = pFeatureCursor.NextFeature();

                while (pFeature != null)
                {
                    // TYPE 1 lines are sized either by nearby structural points or by fault throw.
                    // Every other TYPE gets a fixed 40-unit buffer in the outer else branch.
                    int GeoType = System.Convert.ToInt32(pFeature.get_Value(pFeature.Fields.FindField("TYPE")));
                    ITopologicalOperator TopOp;
                    //裂隙带
                    if (GeoType == 1)
                    {
                        IPolyline pPolyline = pFeature.ShapeCopy as IPolyline;
                        TopOp = pPolyline as ITopologicalOperator;
                        // A 50-unit buffer around the line selects nearby structural points. No
                        // selected point can be farther than 50 from the line, which is why 50
                        // also starts the minimum distance.
                        IPolygon pBuffPolygon = TopOp.Buffer(50) as IPolygon;

                        ISpatialFilter pSpatialFilter = new SpatialFilter();
                        pSpatialFilter.Geometry = pBuffPolygon;
                        pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                        IFeatureCursor pFpointFeatureCursor = this.m_pObrtAcidPointFeatureLayer.FeatureClass.Search(pSpatialFilter as IQueryFilter, false);
                        IFeature pFpointFeature = pFpointFeatureCursor.NextFeature();
                        double dblMinDx = 50;//最小测点距
                        int intPointCount = 0;//测点数

                        while (pFpointFeature != null)
                        {
                            intPointCount += 1;
                            ICurve pCurve = pPolyline;
                            IPoint pNearestPoint = new PointClass();
                            double dblDistanceAlongCurve = 0;
                            double dblDx = 0;
                            bool blnOutside = false;
                            // With asRatio false, dblDx is the plain distance from the point to
                            // the line, and it feeds the running minimum. For example, points at
                            // 32 and 18 give a final buffer width of 18.
                            pCurve.QueryPointAndDistance(esriSegmentExtension.esriNoExtension, pFpointFeature.ShapeCopy as IPoint, false, pNearestPoint, ref dblDistanceAlongCurve, ref dblDx, ref blnOutside);


                            if (dblDx < dblMinDx)
                            {
                                dblMinDx = dblDx;
                            }
                            pFpointFeature = pFpointFeatureCursor.NextFeature();
                        }

                        // If at least one point is nearby, the line is extended to the border's
                        // envelope and buffered by the closest point's distance. If none is, the
                        // fault throw sets the width instead.
                        if (intPointCount > 0)
                        {
                            // The line is extended from its higher end up to the envelope's YMax
                            // and from its lower end down to YMin, each along the slope of its end
                            // segment. For example, a first segment from (0, 100) to (10, 80) has
                            // slope −2 and intercept 100, so with YMax = 200 the new first vertex
                            // is (−50, 200).
                            if (pPolyline.FromPoint.Y > pPolyline.ToPoint.Y)
                            {
                                object misValue = System.Reflection.Missing.Value;
                                IPoint pHighPoint = pPolyline.FromPoint;
                                IPointCollection ppc = pPolyline as IPointCollection;

                                double dblk = (ppc.get_Point(0).Y - ppc.get_Point(1).Y) / (ppc.get_Point(0).X - ppc.get_Point(1).X);//斜率
                                double dblb = pHighPoint.Y - dblk * pHighPoint.X;//截距
                                double x1 = ((pMingBorderEnvelope.YMax - dblb) / dblk);
                                double y1 = pMingBorderEnvelope.YMax;
                                IPoint pHighPoint2 = new PointClass();
                                pHighPoint2.PutCoords(x1, y1);
                                // InsertPoints at index 0 puts the new vertex before the start.
                                // get_Point(PointCount - 1) and get_Point(PointCount - 2) below
                                // therefore still read the original last segment.
                                ppc.InsertPoints(0, 1, ref  pHighPoint2);

                                IPoint pLowPoint = pPolyline.ToPoint;

                                double dblk2 = (ppc.get_Point(ppc.PointCount - 1).Y - ppc.get_Point(ppc.PointCount - 2).Y) / (ppc.get_Point(ppc.PointCount - 1).X - ppc.get_Point(ppc.PointCount - 2).X);//斜率
                                double dblb2 = pLowPoint.Y - dblk2 * pLowPoint.X;//截距
                                double x2 = ((pMingBorderEnvelope.YMin - dblb2) / dblk2);
                                double y2 = pMingBorderEnvelope.YMin;
                                IPoint pLowPoint2 = new PointClass();
                                pLowPoint2.PutCoords(x2, y2);
                                ppc.AddPoint(pLowPoint2, ref misValue, ref misValue);
                            }
                            else
                            {
                                object misValue = System.Reflection.Missing.Value;
                                // Here the end point is the higher one, so YMax is reached from
                                // the last segment and YMin from the first. Appending first leaves
                                // indexes 0 and 1 on the original first segment for the second
                                // slope.
                                IPoint pHighPoint3 = pPolyline.ToPoint;

                                IPointCollection ppc = pPolyline as IPointCollection;
                                double dblk = (ppc.get_Point(ppc.PointCount - 1).Y - ppc.get_Point(ppc.PointCount - 2).Y) / (ppc.get_Point(ppc.PointCount - 1).X - ppc.get_Point(ppc.PointCount - 2).X);//斜率（终点所在的末段）
                                double dblb = pHighPoint3.Y - dblk * pHighPoint3.X;//截距
                                double x1 = ((pMingBorderEnvelope.YMax - dblb) / dblk);
                                double y1 = pMingBorderEnvelope.YMax;
                                IPoint pHighPoint2 = new PointClass();
                                pHighPoint2.PutCoords(x1, y1);
                                ppc.AddPoint(pHighPoint2, ref misValue, ref misValue);

                                IPoint pLowPoint3 = pPolyline.FromPoint;

                                double dblk2 = (ppc.get_Point(0).Y - ppc.get_Point(1).Y) / (ppc.get_Point(0).X - ppc.get_Point(1).X);//斜率（起点所在的首段）
                                double dblb2 = pLowPoint3.Y - dblk2 * pLowPoint3.X;//截距
                                double x2 = ((pMingBorderEnvelope.YMin - dblb2) / dblk2);
                                double y2 = pMingBorderEnvelope.YMin;
                                IPoint pLowPoint2 = new PointClass();
                                pLowPoint2.PutCoords(x2, y2);
                                ppc.InsertPoints(0, 1, ref  pLowPoint2);
                            }

                            TopOp = pPolyline as ITopologicalOperator;
                            // Intersecting in one dimension keeps only the parts of the extended
                            // line inside the border. The extensions therefore stop at the border
                            // rather than at the envelope edge.
                            pPolyline = TopOp.Intersect(pMingBorder, esriGeometryDimension.esriGeometry1Dimension) as IPolyline;
                            TopOp = pPolyline as ITopologicalOperator;
                            IPolygon pPolygon = TopOp.Buffer(dblMinDx) as IPolygon;

                            GAPCommonUtil.MakePolygonTopoValid(pPolygon);
                            pPolygon.SpatialReference = pFeature.ShapeCopy.SpatialReference;
                            pPolygon.SnapToSpatialReference();

                            MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pPolygon);
                            // Seam level 1 gives grade 3 and any other level gives grade 2. The
                            // throw-based and other-TYPE buffers below follow the same rule.
                            if (m_intCoalDngLevel == 1)
                            {
                                StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pPolygon, 3);
                                PolygonList.Add(pStaticAreaDangerFResultInfo);
                            }
                            else
                            {
                                StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pPolygon, 2);
                                PolygonList.Add(pStaticAreaDangerFResultInfo);
                            }
                        }
                        else
                        {
                            //断层落差的威胁
                            if (!System.Convert.IsDBNull(pFeature.get_Value(pFeature.Fields.FindField("Fall"))))
                            {
                                // Lines without a throw value produce no polygon. The width steps
                                // with the throw: up to 0.5 gives 5, up to 1 gives 10, up to 2
                                // gives 20, and above 2 gives 30. For example, a throw of 1.5
                                // gives a 20-unit buffer.
                                double dblFall = System.Convert.ToDouble(pFeature.get_Value(pFeature.Fields.FindField("Fall")));
                                double dblBuffer = 0;


                                if (dblFall <= 0.5)
                                {
                                    dblBuffer = 5;
                                }
                                else if (dblFall <= 1)
                                {
                                    dblBuffer = 10;
                                }
                                else if (dblFall <= 2)
                                {
                                    dblBuffer = 20;
                                }
                                else if (dblFall > 2)
                                {
                                    dblBuffer = 30;
                                }

                                TopOp = pPolyline as ITopologicalOperator;
                                // This buffer uses the line as stored, without the extension or
                                // border clip used in the branch above.
                                IPolygon pPolygon = TopOp.Buffer(dblBuffer) as IPolygon;
                                GAPCommonUtil.MakePolygonTopoValid(pPolygon);
                                pPolygon.SpatialReference = pFeature.ShapeCopy.SpatialReference;
                                pPolygon.SnapToSpatialReference();

                                if (m_intCoalDngLevel == 1)
                                {
                                    StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pPolygon, 3);
                                    PolygonList.Add(pStaticAreaDangerFResultInfo);
                                }
                                else
                                {
                                    StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pPolygon, 2);
                                    PolygonList.Add(pStaticAreaDangerFResultInfo);
                                }
                            }
                        }
                    }
                    else
                    {
                        TopOp = pFeature.ShapeCopy as ITopologicalOperator;
                        // Features of any other TYPE get a 40-unit buffer of their stored shape,
                        // also not clipped to the border.
                        IPolygon pPolygon = TopOp.Buffer(40) as IPolygon;
                        GAPCommonUtil.MakePolygonTopoValid(pPolygon);
                        pPolygon.SpatialReference = pFeature.ShapeCopy.SpatialReference;
                        pPolygon.SnapToSpatialReference();


                        MapLayerAOUtil.DrawGraphic(this.m_pMap as IActiveView, pPolygon);
                        if (m_intCoalDngLevel == 1)
                        {
                            StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pPolygon, 3);
                            PolygonList.Add(pStaticAreaDangerFResultInfo);
                        }
                        else
                        {
                            StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pPolygon, 2);
                            PolygonList.Add(pStaticAreaDangerFResultInfo);
                        }
                    }

                    pFeature = pFeatureCursor.NextFeature();
                }


                return PolygonList;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// 钻孔动力现象预测
        /// </summary>
        /// <returns></returns>
        private List<StaticAreaDangerFResultInfo> DoBorePowerPhenomenaForecast()
        {
            List<StaticAreaDangerFResultInfo> PolygonList = new List<StaticAreaDangerFResultInfo>();
            IQueryFilter pQueryFilter = new QueryFilter();
            pQueryFilter.WhereClause = "PurposeType=" + System.Convert.ToInt32(EnumMineBorderPurposeType.BorerParallelOprgWrkFaceOpr);
            // The first border feature of this purpose is passed as the area argument to
            // GetFParaPointsInCurentGeoCell, with the bore-hole-power method.
            IFeature pFeature = this.m_pMineBorderLayer.FeatureClass.Search(pQueryFilter, false).NextFeature();
            IArray pArray = GAPServer.PointGasValueForecast.GetFParaPointsInCurentGeoCell(pFeature, this.m_pForecastParaPointFeatureLayer, this.m_pGroundRasterLayer, this.m_pCoalSeamRasterLayer, EnumGasValueForecastMethod.BoreHolePower);

            // 1000 marks a class with no qualifying point, and each class keeps the smallest Z
            // among its points. A point at exactly depth 1000 cannot be told apart from having no
            // point.
            double dblDepth1 = 1000, dblDepth2 = 1000, dblDepth3 = 1000;
            for (int i = 0; i < pArray.Count; i++)
            {
                IFeature pFPFeature = pArray.get_Element(i) as IFeature;
                IPoint pPoint = pFPFeature.ShapeCopy as IPoint;

                // For seam level 0, any of STOPDRILL, BLOCKPIPE or GASGUSH set to Yes puts the
                // point in class 2. Otherwise, any non-null flag puts it in class 1.
                if (m_intCoalDngLevel == 0)
                {
                    if ((pFPFeature.get_Value(pFPFeature.Fields.FindField("STOPDRILL")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("STOPDRILL"))) == (int)(EnumYesOrNo.Yes))
                        || (pFPFeature.get_Value(pFPFeature.Fields.FindField("BLOCKPIPE")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("BLOCKPIPE"))) == (int)(EnumYesOrNo.Yes))
                        || (pFPFeature.get_Value(pFPFeature.Fields.FindField("GASGUSH")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("GASGUSH"))) == (int)(EnumYesOrNo.Yes)))
                    {
                        if (dblDepth2 > pPoint.Z)
                        {
                            dblDepth2 = pPoint.Z;
                        }
                    }
                    else
                    {
                        if (pFPFeature.get_Value(pFPFeature.Fields.FindField("STOPDRILL")) != null
                        || pFPFeature.get_Value(pFPFeature.Fields.FindField("BLOCKPIPE")) != null
                        || pFPFeature.get_Value(pFPFeature.Fields.FindField("GASGUSH")) != null)
                        {
                            if (dblDepth1 > pPoint.Z)
                            {
                                dblDepth1 = pPoint.Z;
                            }
                        }
                    }
                }
                else if (m_intCoalDngLevel == 1)
                {
                    // For seam level 1, any Yes flag gives class 3, otherwise any No flag gives
                    // class 2, otherwise any non-null flag gives class 1. Levels other than 0 and
                    // 1 classify no point.
                    if ((pFPFeature.get_Value(pFPFeature.Fields.FindField("STOPDRILL")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("STOPDRILL"))) == (int)(EnumYesOrNo.Yes))
                        || (pFPFeature.get_Value(pFPFeature.Fields.FindField("BLOCKPIPE")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("BLOCKPIPE"))) == (int)(EnumYesOrNo.Yes))
                        || (pFPFeature.get_Value(pFPFeature.Fields.FindField("GASGUSH")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("GASGUSH"))) == (int)(EnumYesOrNo.Yes)))
                    {
                        if (dblDepth3 > pPoint.Z)
                        {
                            dblDepth3 = pPoint.Z;
                        }
                    }
                    else
                    {
                        if ((pFPFeature.get_Value(pFPFeature.Fields.FindField("STOPDRILL")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("STOPDRILL"))) == (int)(EnumYesOrNo.No))
                        || (pFPFeature.get_Value(pFPFeature.Fields.FindField("BLOCKPIPE")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("BLOCKPIPE"))) == (int)(EnumYesOrNo.No))
                        || (pFPFeature.get_Value(pFPFeature.Fields.FindField("GASGUSH")) != null
                        && System.Convert.ToInt32(pFPFeature.get_Value(pFPFeature.Fields.FindField("GASGUSH"))) == (int)(EnumYesOrNo.No)))
                        {
                            if (dblDepth2 > pPoint.Z)
                            {
                                dblDepth2 = pPoint.Z;
                            }
                        }
                        else
                        {
                            if (pFPFeature.get_Value(pFPFeature.Fields.FindField("STOPDRILL")) != null
                            || pFPFeature.get_Value(pFPFeature.Fields.FindField("BLOCKPIPE")) != null
                            || pFPFeature.get_Value(pFPFeature.Fields.FindField("GASGUSH")) != null)
                            {
                                if (dblDepth1 > pPoint.Z)
                                {
                                    dblDepth1 = pPoint.Z;
                                }
                            }
                        }

                    }
                }
            }

            // Each class that was found is shifted by sin·cos of Toward, times 10 below 45 degrees
            // or times 30 otherwise, then depth-filled at that single value. For example, Toward
            // 30 gives 0.5·0.866·10 ≈ 4.33, so a class depth of 420 becomes about 415.67. Toward
            // 60 gives the same product times 30, about 12.99.
            if (System.Math.Abs(dblDepth1 - 1000) > 0.00001)
            {
                if (m_pGAPCoalSeamParamInfo.Toward < 45)
                {
                    dblDepth1 = dblDepth1 - (System.Math.Sin(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward) * System.Math.Cos(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward)) * 10;
                }
                else
                {
                    dblDepth1 = dblDepth1 - (System.Math.Sin(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward) * System.Math.Cos(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward)) * 30;
                }
                // These fills use DefaultFillRange, unlike the CustomFillRange of the grid
                // methods, with the shifted depth as both bounds.
                IsoLineFillInitInfo pPowerLineFillInitInfo = new IsoLineFillInitInfo(dblDepth1, dblDepth1,
                    EnumFillRangeType.DefaultFillRange, EnumFillValueType.Depth, m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod,
                    EnumGAPGasValueForecastState.HistoryData, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, false);
                IsoLineFillExecutor pPowerIsoLineFillExecutor = new IsoLineFillExecutor(pPowerLineFillInitInfo, m_MineCode, m_pMap, m_UserLoginID);
                List<IsoLineFillResultInfo> pResultList = pPowerIsoLineFillExecutor.ExecuteDepthIsoLineFill();
                for (int i = 0; i < pResultList.Count; i++)
                {
                    IsoLineFillResultInfo pResultInfo = pResultList[i];
                    // In-range fill polygons get grade 1 for class 1. The two blocks below repeat
                    // this step with grades 2 and 3.
                    if (pResultInfo.IsInFillRange)
                    {
                        StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pResultInfo.FillPolygon, 1);
                        PolygonList.Add(pStaticAreaDangerFResultInfo);
                    }
                }
            }

            if (System.Math.Abs(dblDepth2 - 1000) > 0.00001)
            {
                if (m_pGAPCoalSeamParamInfo.Toward < 45)
                {
                    dblDepth2 = dblDepth2 - (System.Math.Sin(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward) * System.Math.Cos(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward)) * 10;
                }
                else
                {
                    dblDepth2 = dblDepth2 - (System.Math.Sin(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward) * System.Math.Cos(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward)) * 30;
                }
                IsoLineFillInitInfo pPowerLineFillInitInfo = new IsoLineFillInitInfo(dblDepth2, dblDepth2,
                    EnumFillRangeType.DefaultFillRange, EnumFillValueType.Depth, m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod,
                    EnumGAPGasValueForecastState.HistoryData, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, false);
                IsoLineFillExecutor pPowerIsoLineFillExecutor = new IsoLineFillExecutor(pPowerLineFillInitInfo, m_MineCode, m_pMap, m_UserLoginID);
                List<IsoLineFillResultInfo> pResultList = pPowerIsoLineFillExecutor.ExecuteDepthIsoLineFill();
                for (int i = 0; i < pResultList.Count; i++)
                {
                    IsoLineFillResultInfo pResultInfo = pResultList[i];
                    if (pResultInfo.IsInFillRange)
                    {
                        StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pResultInfo.FillPolygon, 2);
                        PolygonList.Add(pStaticAreaDangerFResultInfo);
                    }
                }
            }

            if (System.Math.Abs(dblDepth3 - 1000) > 0.00001)
            {
                if (m_pGAPCoalSeamParamInfo.Toward < 45)
                {
                    dblDepth3 = dblDepth3 - (System.Math.Sin(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward) * System.Math.Cos(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward)) * 10;
                }
                else
                {
                    dblDepth3 = dblDepth3 - (System.Math.Sin(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward) * System.Math.Cos(System.Math.PI / 180 * m_pGAPCoalSeamParamInfo.Toward)) * 30;
                }
                IsoLineFillInitInfo pPowerLineFillInitInfo = new IsoLineFillInitInfo(dblDepth3, dblDepth3,
                    EnumFillRangeType.DefaultFillRange, EnumFillValueType.Depth, m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod,
                    EnumGAPGasValueForecastState.HistoryData, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, false);
                IsoLineFillExecutor pPowerIsoLineFillExecutor = new IsoLineFillExecutor(pPowerLineFillInitInfo, m_MineCode, m_pMap, m_UserLoginID);
                List<IsoLineFillResultInfo> pResultList = pPowerIsoLineFillExecutor.ExecuteDepthIsoLineFill();
                for (int i = 0; i < pResultList.Count; i++)
                {
                    IsoLineFillResultInfo pResultInfo = pResultList[i];
                    if (pResultInfo.IsInFillRange)
                    {
                        StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pResultInfo.FillPolygon, 3);
                        PolygonList.Add(pStaticAreaDangerFResultInfo);
                    }
                }
            }
            return PolygonList;
        }

        /// <summary>
        /// 其他一般动力现象预测
        /// </summary>
        /// <returns></returns>
        private List<StaticAreaDangerFResultInfo> DoOtherGeneralPhenomenaForecast()
        {
            // Returns null rather than an empty list, so a caller must test for null before
            // iterating.
            return null;
        }

        /// <summary>
        /// 网格预测增强
        /// </summary>
        /// <param name="pLowestObrtAcidPoint"></param>
        /// <returns></returns>
        private List<StaticAreaDangerFResultInfo> DoGridForecastUpgrade(IPoint pLowestObrtAcidPoint)
        {
            List<StaticAreaDangerFResultInfo> PolygonList = new List<StaticAreaDangerFResultInfo>();
            IsoLineFillInitInfo pDepthIsoLineFillInitInfo = null;
            IsoLineFillExecutor pDepthIsoLineFillExecutor = null;
            IsoLineFillExecutor pGasPIsoLineFillExecutor = null;
            IArray pIsoResult = new ESRI.ArcGIS.esriSystem.Array();
            // One executor is made up front for the depth mode and reused for every cell. The gas
            // mode below builds a fresh executor for each cell.
            pDepthIsoLineFillExecutor = new IsoLineFillExecutor(m_pMap, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, m_MineCode);
            if (pLowestObrtAcidPoint != null)
            {
                pDepthIsoLineFillInitInfo = new IsoLineFillInitInfo(pLowestObrtAcidPoint.Z, pLowestObrtAcidPoint.Z,
                    EnumFillRangeType.CustomFillRange, EnumFillValueType.Depth, m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod,
                    EnumGAPGasValueForecastState.HistoryData, this.m_pAreaDangerForecastInitInfo.CoalSeamCode, false);
                // The depth isolines are built once, with the lowest structural point's Z from
                // GetLowestObrtAcidPoint as both ends of the custom range.
                pIsoResult = pDepthIsoLineFillExecutor.BuildDepthIsoLine(pDepthIsoLineFillInitInfo, this.m_pDepthRasterLayer);
            }
            

            IFeatureCursor pFeatureCursor = this.m_pGeoCellFeatureLayer.FeatureClass.Search(null, false);
            IFeature pFeature = pFeatureCursor.NextFeature();

            while (pFeature != null)
            {
                List<IsoLineFillResultInfo> pGasPIsoResult = null;
                if (pLowestObrtAcidPoint != null)
                {
                    pGasPIsoResult = pDepthIsoLineFillExecutor.ExecuteGeoCellIsoLineFill(pFeature, pIsoResult, true);
                }
                else
                {
                    // Without a structural point, each cell is filled at gas value 0.74. The
                    // forecast state here comes from the init info rather than being fixed to
                    // historical data.
                    IsoLineFillInitInfo pIsoLineFillInitInfo = new IsoLineFillInitInfo(0.74, 0.74,
                        EnumFillRangeType.CustomFillRange, EnumFillValueType.Gas, m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod,
                        m_pAreaDangerForecastInitInfo.EnumGAPGasValueForecastState, m_pAreaDangerForecastInitInfo.CoalSeamCode, false);
                    pGasPIsoLineFillExecutor = new IsoLineFillExecutor(pIsoLineFillInitInfo, m_MineCode, m_pMap, m_UserLoginID);
                    pGasPIsoResult = pGasPIsoLineFillExecutor.ExecuteGeoCellIsoLineFill(pFeature, null, false);

                }


                // Every fill polygon is kept. In range gives grade 1; out of range gives grade 3
                // when the seam level is 1 and grade 2 otherwise. No polygon from here gets grade
                // 0.
                for (int i = 0; i < pGasPIsoResult.Count; i++)
                {
                    IsoLineFillResultInfo pResultInfo = pGasPIsoResult[i];
                    if (pResultInfo.IsInFillRange)
                    {
                        //小于0.74的是突出威胁区
                        StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pResultInfo.FillPolygon, 1);
                        PolygonList.Add(pStaticAreaDangerFResultInfo);
                    }
                    else
                    {
                        if (m_intCoalDngLevel == 1)
                        {
                            //有突出史的设置成严重突出危险区
                            StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pResultInfo.FillPolygon, 3);
                            PolygonList.Add(pStaticAreaDangerFResultInfo);
                        }
                        else
                        {
                            //无突出史的设置成一般突出危险区
                            StaticAreaDangerFResultInfo pStaticAreaDangerFResultInfo = new StaticAreaDangerFResultInfo(pResultInfo.FillPolygon, 2);
                            PolygonList.Add(pStaticAreaDangerFResultInfo);
                        }
                    }
                }


                pFeature = pFeatureCursor.NextFeature();
            }
            return PolygonList;
        }

        /// <summary>
        /// 二分法求指定综合指标D对应的深度
        /// </summary>
        /// <param name="FromDepth"></param>
        /// <param name="dblD"></param>
        /// <param name="intGeoCellOID"></param>
        /// <returns></returns>
        private double GetDetpThByD(double FromDepth, double dblD, int intGeoCellOID)
        {
            // Bisects depth between FromDepth and 2000 until DDifference at the low end is within
            // 0.001 of zero, then returns that low end. It returns 0 when both ends give the same
            // sign, which means no crossing is bracketed.
            double dblLowDepth = FromDepth;
            double dblHighDepth = 2000;
            double dblPrecision = 0.001;
            // Every test re-evaluates DDifference, and each evaluation queries the gas forecast,
            // so one iteration costs several GetPointGasValue calls.
            while (System.Math.Abs(DDifference(dblLowDepth, dblD, intGeoCellOID)) > dblPrecision)
            {
                if (DDifference(dblLowDepth, dblD, intGeoCellOID) * DDifference(dblHighDepth, dblD, intGeoCellOID) > 0)
                {
                    return 0;
                }
                double dblMidDepth = (dblLowDepth + dblHighDepth) / 2;
                // If low and mid share a sign, the crossing lies in the upper half and low moves
                // up; otherwise high moves down. Starting from 0 and 2000, the first mid is 1000,
                // then 500 or 1500, halving the interval each time.
                if (DDifference(dblLowDepth, dblD, intGeoCellOID) * DDifference(dblMidDepth, dblD, intGeoCellOID) > 0)
                {
                    if (DDifference(dblMidDepth, dblD, intGeoCellOID) * DDifference(dblHighDepth, dblD, intGeoCellOID) > 0)
                    {
                        return 0;
                    }
                    dblLowDepth = dblMidDepth;
                }
                else
                {
                    if (DDifference(dblMidDepth, dblD, intGeoCellOID) * DDifference(dblHighDepth, dblD, intGeoCellOID) < 0)
                    {
                        return 0;
                    }
                    dblHighDepth = dblMidDepth;
                }
            }
            return dblLowDepth;
        }

        /// <summary>
        /// 指定深度处的综合指标D与目标值之差
        /// </summary>
        /// <param name="Depth"></param>
        /// <param name="dblD"></param>
        /// <param name="intGeoCellOID"></param>
        /// <returns></returns>
        private double DDifference(double Depth, double dblD, int intGeoCellOID)
        {
            double dblGasP = this.m_pPointGasValueForecast.GetPointGasValue(intGeoCellOID, Depth, null, EnumGasValueType.GasPressure,
                this.m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod, EnumGAPGasValueForecastState.HistoryData);
            // Uses the seam's average f, which must be nonzero. The pressure is the forecast for
            // this cell at this depth, based on historical data.
            double dblValue = (0.0075 * Depth / this.m_pGAPParamAvgValueInfo.LooseFirm - 3) * (dblGasP - 0.74) - dblD;
            return dblValue;
        }

        /// <summary>
        /// 二分法求指定瓦斯压力对应的深度
        /// </summary>
        /// <param name="GasP"></param>
        /// <param name="intGeoCellOID"></param>
        /// <returns></returns>
        private double GetDepthByGasP(double GasP, int intGeoCellOID)
        {
            // Same bisection as GetDetpThByD, but starting at depth 0 and targeting a gas
            // pressure. Because the low end starts at 0, a crossing exactly at depth 0 and the
            // no-bracket result both return 0.
            double dblLowDepth = 0;
            double dblHighDepth = 2000;
            double dblPrecision = 0.001;
            while (System.Math.Abs(GasPDifference(dblLowDepth, GasP, intGeoCellOID)) > dblPrecision)
            {
                if (GasPDifference(dblLowDepth, GasP, intGeoCellOID) * GasPDifference(dblHighDepth, GasP, intGeoCellOID) > 0)
                {
                    return 0;
                }
                double dblMidDepth = (dblLowDepth + dblHighDepth) / 2;
                if (GasPDifference(dblLowDepth, GasP, intGeoCellOID) * GasPDifference(dblMidDepth, GasP, intGeoCellOID) > 0)
                {
                    if (GasPDifference(dblMidDepth, GasP, intGeoCellOID) * GasPDifference(dblHighDepth, GasP, intGeoCellOID) > 0)
                    {
                        return 0;
                    }
                    dblLowDepth = dblMidDepth;
                }
                else
                {
                    if (GasPDifference(dblMidDepth, GasP, intGeoCellOID) * GasPDifference(dblHighDepth, GasP, intGeoCellOID) < 0)
                    {
                        return 0;
                    }
                    dblHighDepth = dblMidDepth;
                }
            }
            return dblLowDepth;
        }

        /// <summary>
        /// 指定深度处的瓦斯压力与目标值之差
        /// </summary>
        /// <param name="Depth"></param>
        /// <param name="GasP"></param>
        /// <param name="intGeoCellOID"></param>
        /// <returns></returns>
        private double GasPDifference(double Depth, double GasP, int intGeoCellOID)
        {
            double dblGasP = this.m_pPointGasValueForecast.GetPointGasValue(intGeoCellOID, Depth, null, EnumGasValueType.GasPressure,
                this.m_pAreaDangerForecastInitInfo.EnumGasValueForecastMethod, EnumGAPGasValueForecastState.HistoryData);
            // Positive when the forecast pressure at this depth is above the target.
            return dblGasP - GasP;
        }

        /// <summary>
        /// 修改节点的危险等级
        /// </summary>
        /// <param name="ArrGridNodeDangerInfo"></param>
        /// <param name="intXIdx"></param>
        /// <param name="intYIdx"></param>
        /// <param name="intMaxX"></param>
        /// <param name="intMaxY"></param>
        /// <returns></returns>
        private int ReviseGridDangerLaevel(ref GridDataNodeValueInfo[,] ArrGridNodeDangerInfo, int intXIdx, int intYIdx, int intMaxX, int intMaxY)
        {
            // -1 marks a node without a grade. Neighbours are visited in a fixed order: the first
            // graded one sets intGrade, and any later graded neighbour that differs makes the
            // method return the node's own value. If all graded neighbours agree, that grade is
            // returned; if none is graded, the result is -1.
            int intGrade = 0;
            // This probe and the next read [x+1, y] and [x+1, y+1] without checking y. Callers
            // must therefore keep intXIdx + 1 and intYIdx + 1 inside the array.
            if (ArrGridNodeDangerInfo[intXIdx + 1, intYIdx].intValue != -1)
            {
                intGrade = ArrGridNodeDangerInfo[intXIdx + 1, intYIdx].intValue;
            }
            if (intXIdx + 1 <= intMaxX)
            {
                if (ArrGridNodeDangerInfo[intXIdx + 1, intYIdx + 1].intValue != -1)
                {
                    // An intGrade of 0 counts as not yet set, so a neighbour graded 0 never blocks
                    // a later one. For example, neighbours graded 0, 2, 2 return 2, while
                    // neighbours graded 2 then 3 return the node's own value.
                    if (intGrade == 0)
                    {
                        intGrade = ArrGridNodeDangerInfo[intXIdx + 1, intYIdx + 1].intValue;
                    }
                    else
                    {
                        if (intGrade != ArrGridNodeDangerInfo[intXIdx + 1, intYIdx + 1].intValue)
                        {
                            return ArrGridNodeDangerInfo[intXIdx, intYIdx].intValue;
                        }
                    }
                }
            }
            if (intYIdx + 1 <= intMaxY)
            {
                if (ArrGridNodeDangerInfo[intXIdx, intYIdx + 1].intValue != -1)
                {
                    if (intGrade == 0)
                    {
                        intGrade = ArrGridNodeDangerInfo[intXIdx, intYIdx + 1].intValue;
                    }
                    else
                    {
                        if (intGrade != ArrGridNodeDangerInfo[intXIdx, intYIdx + 1].intValue)
                        {
                            return ArrGridNodeDangerInfo[intXIdx, intYIdx].intValue;
                        }
                    }
                }
            }
            if ((intXIdx - 1 >= 0) && (intYIdx + 1 <= intMaxY))
            {
                if (ArrGridNodeDangerInfo[intXIdx - 1, intYIdx + 1].intValue != -1)
                {
                    if (intGrade == 0)
                    {
                        intGrade = ArrGridNodeDangerInfo[intXIdx - 1, intYIdx + 1].intValue;
                    }
                    else
                    {
                        if (intGrade != ArrGridNodeDangerInfo[intXIdx - 1, intYIdx + 1].intValue)
                        {
                            return ArrGridNodeDangerInfo[intXIdx, intYIdx].intValue;
                        }
                    }
                }
            }
            if (intXIdx - 1 >= 0)
            {
                if (ArrGridNodeDangerInfo[intXIdx - 1, intYIdx].intValue != -1)
                {
                    if (intGrade == 0)
                    {
                        intGrade = ArrGridNodeDangerInfo[intXIdx - 1, intYIdx].intValue;
                    }
                    else
                    {
                        if (intGrade != ArrGridNodeDangerInfo[intXIdx - 1, intYIdx].intValue)
                        {
                            return ArrGridNodeDangerInfo[intXIdx, intYIdx].intValue;
                        }
                    }
                }
            }
            if ((intXIdx - 1 >= 0) && (intYIdx - 1 >= 0))
            {
                if (ArrGridNodeDangerInfo[intXIdx - 1, intYIdx - 1].intValue != -1)
                {
                    if (intGrade == 0)
                    {
                        intGrade = ArrGridNodeDangerInfo[intXIdx - 1, intYIdx - 1].intValue;
                    }
                    else
                    {
                        if (intGrade != ArrGridNodeDangerInfo[intXIdx - 1, intYIdx - 1].intValue)
                        {
                            return ArrGridNodeDangerInfo[intXIdx, intYIdx].intValue;
                        }
                    }
                }
            }
            if (intYIdx - 1 >= 0)
            {
                if (ArrGridNodeDangerInfo[intXIdx, intYIdx - 1].intValue != -1)
                {
                    if (intGrade == 0)
                    {
                        intGrade = ArrGridNodeDangerInfo[intXIdx, intYIdx - 1].intValue;
                    }
                    else
                    {
                        if (intGrade != ArrGridNodeDangerInfo[intXIdx, intYIdx - 1].intValue)
                        {
                            return ArrGridNodeDangerInfo[intXIdx, intYIdx].intValue;
                        }
                    }
                }
            }
            if ((intXIdx - 1 >= 0) && (intYIdx + 1 < intMaxY))
            {
                if (ArrGridNodeDangerInfo[intXIdx - 1, intYIdx + 1].intValue != -1)
                {
                    if (intGrade == 0)
                    {
                        intGrade = ArrGridNodeDangerInfo[intXIdx - 1, intYIdx + 1].intValue;
                    }
                    else
                    {
                        if (intGrade != ArrGridNodeDangerInfo[intXIdx - 1, intYIdx + 1].intValue)
                        {
                            return ArrGridNodeDangerInfo[intXIdx, intYIdx].intValue;
                        }
                    }
                }
            }
            // An agreed grade of 0 is reported as -1, the same result as having no graded
            // neighbour.
            if (intGrade == 0)
            {
                intGrade = -1;
            }
            return intGrade;
        }
    }
}
