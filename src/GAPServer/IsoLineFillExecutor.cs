/*
 * Splits each polygon of a map's geo-cell layer into pieces along isolines and labels every piece,
 * either with a running class number or as inside or outside a value range set in
 * IsoLineFillInitInfo. ExectuIsoLineFill and ExecuteDepthIsoLineFill walk the geo-cell features
 * and hand each one to ExecuteGeoCellIsoLineFill. That method gets its cutting lines either from a
 * new GasValueIsolineBuilder built for the cell (gas content, pressure, emission) or from the
 * caller's array (depth contours made once by BuildDepthIsoLine from a raster). It then cuts the
 * cell with CutPolygonToSomePolygonsByPolylines and decides each piece by a vote of the builder's
 * grid nodes. The settings, the builder and the latest result list are shared instance state, and
 * BuildDepthIsoLine overwrites the settings before the depth fill reads them. Results can be
 * written to the fill layer after the current user's earlier rows are deleted, both inside the
 * delegate given to GAPCommonUtil.SaveInEditSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Carto;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.ZipName;
using IXVOTEC.TELVOZO.MapLayerManagerLib;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using IXVOTEC.TELVOZO.ServerCommon;
using IXVOTEC.TELVOZO.IsolineBuilder;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Display;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// Holds the settings, map, layers and isoline builder for fill runs. Which public methods work
    /// depends on the constructor used, because only the first constructor looks up the geo-cell,
    /// fill and depth raster layers.
    /// </summary>
    public class IsoLineFillExecutor
    {

        #region 字段

        /// <summary>
        /// Fill settings: value type, range type, the IsoValueFrom and IsoValueTo thresholds,
        /// forecast options, coal seam code and the classification switch. BuildDepthIsoLine
        /// replaces this object with its argument, so every later fill compares against the
        /// thresholds given there.
        /// </summary>
        private IsoLineFillInitInfo m_pIsoLineFillInitInfo = null;
        /// <summary>
        /// Supplies both the gas isolines and the grid nodes used for voting. On the gas path
        /// ExecuteGeoCellIsoLineFill replaces it for every cell; on the depth or forced path it is
        /// created once and then reused for all cells.
        /// </summary>
        private GasValueIsolineBuilder m_pGasValueIsolineBuilder = null;
        /// <summary>
        /// Results of the latest ExectuIsoLineFill or ExecuteDepthIsoLineFill run; stays null until
        /// one of them reaches its end.
        /// </summary>
        private List<IsoLineFillResultInfo> m_pListIsoLineFillResultInfo = null;//填充结果集合

        /// <summary>
        /// Polygon layer whose features are the cells to split; each feature is processed in cursor
        /// order. Only the first constructor sets it.
        /// </summary>
        private IFeatureLayer m_pGeoCellFatureLayer = null;//要素类图层
        /// <summary>
        /// Set by the first constructor for gas content and gas pressure fills only; the gas
        /// isolines used for cutting are rebuilt per cell by the builder instead.
        /// </summary>
        private IFeatureLayer m_pIsoLineFeatureLayer = null;//等值线要素图层
        /// <summary>
        /// Target polygon layer for saved results; each saved row gets a UserID, an ISFILLED value
        /// and the piece's shape.
        /// </summary>
        private IFeatureLayer m_pIsoLineFillFeatureLayer = null;//等值线填充结果要素图层
        /// <summary>
        /// Found only when the fill value type is Depth; ExecuteDepthIsoLineFill contours it once
        /// for all cells.
        /// </summary>
        private IRasterLayer m_pDepthRasterLayer = null;//深度栅格图层

        /// <summary>
        /// Used for layer lookups, is passed to every builder, and its active view receives each
        /// intermediate line drawn during cutting.
        /// </summary>
        private IMap m_pMap = null;
        /// <summary>
        /// Written into every saved row and used in the delete filter, so a save replaces only the
        /// current user's earlier results. Stays empty with the second constructor.
        /// </summary>
        private string m_UserLoginID = "";
        /// <summary>
        /// Passed unchanged to each GasValueIsolineBuilder.
        /// </summary>
        private string m_MineCode = "";

        #endregion

        #region 属性

        /// <summary>
        /// 填充结果集合
        /// </summary>
        public List<IsoLineFillResultInfo> ListIsoLineFillResultInfo
        {
            // Returns the stored list itself, not a copy, so changes a caller makes to it also
            // change the executor's results.
            get { return m_pListIsoLineFillResultInfo; }
        }

        /// <summary>
        /// 等值线提取器
        /// </summary>
        public GasValueIsolineBuilder GasValueIsolineBuilder
        {
            // Null until the first cell has been processed or a builder has been created.
            get { return m_pGasValueIsolineBuilder; }
        }

        #endregion

        #region 构造函数

        //map包含的工作空间图层名中包含的煤层名称必须一致

        /// <summary>
        /// 构造函数1
        /// </summary>
        /// <param name="pIsoLineFillInitInfo">填充执行器初始化信息对象</param>
        /// <param name="pMap">当前地图对象</param>
        public IsoLineFillExecutor(IsoLineFillInitInfo pIsoLineFillInitInfo, string MineCode, IMap pMap, string UserLoginID)
        {
            // All layers are found by a full name built from a layer kind, the coal seam code in
            // the settings and a geometry type, so the map must hold the geo-cell, fill and
            // isoline or raster layers named for the same coal seam.
            m_UserLoginID = UserLoginID;
            m_pMap = pMap;
            m_MineCode = MineCode;
            m_pIsoLineFillInitInfo = pIsoLineFillInitInfo;
            m_pGeoCellFatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.GeoCell,
                pIsoLineFillInitInfo.CoalSeamCode, EnumGeometryType.Polygon));

            m_pIsoLineFillFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName
                (EnumLayerName.IsoLineFill, pIsoLineFillInitInfo.CoalSeamCode, EnumGeometryType.Polygon));
            // Only one line source is resolved per value type: an isoline layer for gas content or
            // pressure, the depth raster for Depth, and nothing for gas emission or any other
            // value.
            switch (m_pIsoLineFillInitInfo.FillValueType)
            {
                case EnumFillValueType.GasContent:
                    m_pIsoLineFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName
                        (EnumLayerName.GasContentIsoline, pIsoLineFillInitInfo.CoalSeamCode, EnumGeometryType.Polyline));
                    break;
                case EnumFillValueType.GasPressure:
                    m_pIsoLineFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName
                        (EnumLayerName.GasPressureIsoline, pIsoLineFillInitInfo.CoalSeamCode, EnumGeometryType.Polyline));
                    break;
                case EnumFillValueType.GasEmission:
                    break;
                case EnumFillValueType.Depth:
                    m_pDepthRasterLayer = MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName
                        (EnumLayerName.DepthRaster, pIsoLineFillInitInfo.CoalSeamCode, EnumGeometryType.Raster));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 构造函数2
        /// </summary>
        /// <param name="pMap">当前地图对象</param>
        /// <param name="CoalSeamCode">煤层编码</param>
        public IsoLineFillExecutor(IMap pMap, string CoalSeamCode, string MineCode)
        {
            // Sets no layers and no user ID, so ExectuIsoLineFill and ExecuteDepthIsoLineFill need
            // an instance from the first constructor. This form serves callers that pass their own
            // inputs, such as a raster layer to BuildDepthIsoLine or a feature to
            // ExecuteGeoCellIsoLineFill.
            m_pMap = pMap;
            // The defaults are a Depth fill with range GreaterThan, both thresholds 0 and
            // classification off. BuildDepthIsoLine later overwrites them with the settings it
            // receives.
            m_MineCode = MineCode;
            //初始化参数
            m_pIsoLineFillInitInfo = new IsoLineFillInitInfo(0.0, 0.0, EnumFillRangeType.GreaterThan, EnumFillValueType.Depth,
                EnumGasValueForecastMethod.DepthRegression, EnumGAPGasValueForecastState.Original, CoalSeamCode, false);
        }

        #endregion

        #region 函数

        /// <summary>
        /// 执行等值线填充
        /// </summary>
        /// <param name="IsSaveToFeatureLayer"></param>
        /// <returns></returns>
        public List<IsoLineFillResultInfo> ExectuIsoLineFill(bool IsSaveToFeatureLayer)
        {
            // Collects the pieces of every cell into one list, in cursor order and, within a cell,
            // in the order the callee returns them.
            List<IsoLineFillResultInfo> pListIsoLineFillResultInfo = new List<IsoLineFillResultInfo>();

            // With no query filter and a non-recycling cursor every feature of the geo-cell layer
            // is visited, and each returned feature stays valid after the cursor moves on.
            IFeatureCursor pGeoCellfeaturecursor = m_pGeoCellFatureLayer.FeatureClass.Search(null, false);
            IFeature pFeature = pGeoCellfeaturecursor.NextFeature();
            // Running piece counter across all cells, never reset per cell, so class numbers are
            // unique over the whole layer. If the first cell yields 3 pieces they get 0, 1 and 2,
            // and 2 pieces from the second cell get 3 and 4.
            int ii = 0;
            while (pFeature != null)
            {
                IPolygon pNowPolygon = (pFeature.ShapeCopy as IPolygon);
                // A fresh empty array goes to the callee. On the gas path the callee replaces it
                // with its own isolines. On the Depth path it stays empty, so the cell is not cut
                // and is only split into its rings.
                IArray pIsolineArray = new ArrayClass();
                List<IsoLineFillResultInfo> pListTempIsoLineFillResultInfo = ExecuteGeoCellIsoLineFill(pFeature, pIsolineArray, false);
                for (int i = 0; i < pListTempIsoLineFillResultInfo.Count; i++)
                {
                    // The counter advances for every piece, but it is written only when
                    // IsClassification is set; otherwise the piece keeps its in-range flag.
                    if (m_pIsoLineFillInitInfo.IsClassification) pListTempIsoLineFillResultInfo[i].FillClassification = ii;
                    pListIsoLineFillResultInfo.Add(pListTempIsoLineFillResultInfo[i]);
                    ii++;
                }
                pFeature = pGeoCellfeaturecursor.NextFeature();
            }
            // The field is set before any save, so the property already shows this run's results
            // if the save then fails.
            m_pListIsoLineFillResultInfo = pListIsoLineFillResultInfo;

            if (IsSaveToFeatureLayer == true)
            {
                // The delete and the inserts share one delegate, so the user's old rows are
                // removed before the new ones are added.
                GAPCommonUtil.SaveInEditSession(delegate
                {
                    // Doubling single quotes keeps the login ID a valid SQL string literal, so an
                    // ID of a'b becomes USERID='a''b'; a null ID matches rows whose USERID is an
                    // empty string.
                    string strFilter = "USERID='" + (m_UserLoginID ?? "").Replace("'", "''") + "'";
                    GAPCommonUtil.DeleteFeatuerFormFeatureClassByFilter(m_pIsoLineFillFeatureLayer, strFilter);//根据用户删除数据
                    SaveIsoLineFillResultToFeatureLayer(pListIsoLineFillResultInfo);
                });
            }
            // The same list object that was stored in the field is returned.
            return pListIsoLineFillResultInfo;
        }

        /// <summary>
        /// 从源文件创建深度等值线
        /// </summary>
        /// <param name="pIsoLineFillInitInfo"></param>
        /// <param name="pDepthRasterLayer"></param>
        /// <returns></returns>
        public IArray BuildDepthIsoLine(IsoLineFillInitInfo pIsoLineFillInitInfo, IRasterLayer pDepthRasterLayer)
        {
            // Overwrites the shared settings, so a later ExecuteGeoCellIsoLineFill on this
            // instance votes against these thresholds and this range type.
            m_pIsoLineFillInitInfo = pIsoLineFillInitInfo;
            IArray pArray = new ArrayClass();
            IGeoDataset pGeodataset = pDepthRasterLayer.Raster as IGeoDataset;

            // Contour is called with interval 1000 and the tested threshold as base value, so one
            // line runs exactly at the threshold and others at 1000-unit steps from it within the
            // raster's range. A threshold of 450 on a raster spanning 0 to 2000 yields lines at
            // 450 and 1450.
            ISurfaceOp pSurfaceOp = new RasterSurfaceOpClass();
            object oContourValue = null;
            // Each range type contours at the threshold it tests: IsoValueFrom for LessThan,
            // IsoValueTo for GreaterThan and both for Between. Any other range type returns an
            // empty array.
            switch (pIsoLineFillInitInfo.FillRangeType)
            {
                case EnumFillRangeType.LessThan:
                    oContourValue = pIsoLineFillInitInfo.IsoValueFrom;
                    IGeoDataset polylinegeodataset = pSurfaceOp.Contour(pGeodataset, 1000, ref oContourValue);
                    IFeatureClass polylinefeatureclass = polylinegeodataset as IFeatureClass;
                    IFeatureCursor polylinefeaturecursor = polylinefeatureclass.Search(null, false);
                    IFeature polylinefeature = polylinefeaturecursor.NextFeature();
                    while (polylinefeature != null)
                    {
                        IPolyline pline = polylinefeature.ShapeCopy as IPolyline;
                        // Features whose shape is not a polyline or is empty are skipped.
                        if ((pline != null) && (!pline.IsEmpty))
                        {
                            ITopologicalOperator pToplogicalOp = (ITopologicalOperator)pline;
                            // Simplify makes the line topologically correct before Smooth turns it
                            // into curves, with 0.1 as the largest allowed offset from the
                            // original line.
                            pToplogicalOp.Simplify();  
                            pline.Smooth(0.1);
                            // Each kept line is drawn on the map's active view as it is collected,
                            // so the map must be set before this call.
                            MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, pline as IGeometry);
                            pArray.Add(pline);
                        }
                        polylinefeature = polylinefeaturecursor.NextFeature();
                    }
                    break;
                case EnumFillRangeType.GreaterThan:
                    oContourValue = pIsoLineFillInitInfo.IsoValueTo;
                    polylinegeodataset = pSurfaceOp.Contour(pGeodataset, 1000, ref oContourValue);
                    polylinefeatureclass = polylinegeodataset as IFeatureClass;
                    polylinefeaturecursor = polylinefeatureclass.Search(null, false);
                    polylinefeature = polylinefeaturecursor.NextFeature();
                    while (polylinefeature != null)
                    {
                        IPolyline pline = polylinefeature.ShapeCopy as IPolyline;
                        if ((pline != null) && (!pline.IsEmpty))
                        {
                            ITopologicalOperator pToplogicalOp = (ITopologicalOperator)pline;
                            pToplogicalOp.Simplify(); 
                            pline.Smooth(0.1);
                            MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, pline as IGeometry);
                            pArray.Add(pline);
                        }
                        polylinefeature = polylinefeaturecursor.NextFeature();
                    }
                    break;
                case EnumFillRangeType.Between:
                    oContourValue = pIsoLineFillInitInfo.IsoValueFrom;
                    polylinegeodataset = pSurfaceOp.Contour(pGeodataset, 1000, ref oContourValue);
                    polylinefeatureclass = polylinegeodataset as IFeatureClass;
                    polylinefeaturecursor = polylinefeatureclass.Search(null, false);
                    polylinefeature = polylinefeaturecursor.NextFeature();
                    while (polylinefeature != null)
                    {
                        IPolyline pline = polylinefeature.ShapeCopy as IPolyline;
                        if ((pline != null) && (!pline.IsEmpty))
                        {
                            ITopologicalOperator pToplogicalOp = (ITopologicalOperator)pline;
                            pToplogicalOp.Simplify(); 
                            pline.Smooth(0.1);
                            MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, pline as IGeometry);
                            pArray.Add(pline);
                        }
                        polylinefeature = polylinefeaturecursor.NextFeature();
                    }

                    // The second pass reuses the same variables and appends to the same array, so
                    // the IsoValueFrom lines come first and the IsoValueTo lines after them.
                    oContourValue = pIsoLineFillInitInfo.IsoValueTo;
                    polylinegeodataset = pSurfaceOp.Contour(pGeodataset, 1000, ref oContourValue);
                    polylinefeatureclass = polylinegeodataset as IFeatureClass;
                    polylinefeaturecursor= polylinefeatureclass.Search(null, false);
                    polylinefeature = polylinefeaturecursor.NextFeature();
                    while (polylinefeature != null)
                    {
                        IPolyline pline = polylinefeature.ShapeCopy as IPolyline;
                        if ((pline != null) && (!pline.IsEmpty))
                        {
                            ITopologicalOperator pToplogicalOp = (ITopologicalOperator)pline;
                            pToplogicalOp.Simplify(); 
                            pline.Smooth(0.1);
                            MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, pline as IGeometry);
                            pArray.Add(pline);
                        }
                        polylinefeature = polylinefeaturecursor.NextFeature();
                    }
                    break;
                default:
                    break;
            }
            return pArray;
        }

        /// <summary>
        /// 生成分析区某一深度范围内的采空区
        /// </summary>
        /// <returns></returns>
        public List<IsoLineFillResultInfo> ExecuteDepthIsoLineFill()
        {
            // The contours are built once from m_pDepthRasterLayer, which only the first
            // constructor sets and only for a Depth fill. The same lines are then offered to every
            // cell.
            List<IsoLineFillResultInfo> pListIsoLineFillResultInfo = new List<IsoLineFillResultInfo>();
            IArray pArrayIsoline = BuildDepthIsoLine(m_pIsoLineFillInitInfo, m_pDepthRasterLayer);

            IFeatureCursor pGeoCellfeaturecursor = m_pGeoCellFatureLayer.FeatureClass.Search(null, false);
            IFeature pFeature = pGeoCellfeaturecursor.NextFeature();
            while (pFeature != null)
            { 
                // Passing true makes the callee keep the supplied contour lines and compare node
                // Depth, even when the settings name a gas value type.
                List<IsoLineFillResultInfo> pListTempIsoLineFillResultInfo = ExecuteGeoCellIsoLineFill(pFeature, pArrayIsoline, true);
                // Unlike ExectuIsoLineFill, this loop assigns no class numbers and saves nothing;
                // the pieces are only collected and stored in the field.
                for (int i = 0; i < pListTempIsoLineFillResultInfo.Count; i++)
                {
                    pListIsoLineFillResultInfo.Add(pListTempIsoLineFillResultInfo[i]);
                }
                pFeature = pGeoCellfeaturecursor.NextFeature();
            }
            m_pListIsoLineFillResultInfo = pListIsoLineFillResultInfo;
            return pListIsoLineFillResultInfo;
        }

        /// <summary>
        /// 根据等值线分割区域
        /// </summary>
        /// <param name="pPolygon"></param>
        /// <param name="pArrayPolylines"></param>
        /// <returns></returns>
        private IArray CutPolygonToSomePolygonsByPolylines(IPolygon pPolygon, IArray pArrayPolylines)
        {
            // Cuts the polygon in two stages. First come the parts enclosed by closed lines, each
            // clipped to the polygon. Then the remainder is cut in turn by every open line that
            // crosses the boundary.
            IArray pNewPolygonArray = new ArrayClass();//新分割出来的多边形数组
            IArray pPolygonArray = new ArrayClass();//从边界线切割出来的多边形数组
            IArray pCutPolylineArray = new ArrayClass();//有效的切割线
            // The input polygon is validated first, so Boundary, Intersect and Difference below
            // work on a topologically valid shape.
            GAPCommonUtil.MakePolygonTopoValid(pPolygon);
            ITopologicalOperator pTopoOptPolygon = pPolygon as ITopologicalOperator;
            IPolyline pBoundaryPolyline = pTopoOptPolygon.Boundary as IPolyline;

            for (int i = 0; i < pArrayPolylines.Count; i++)//从其中一点切分
            {
                IPolyline pTmpPolyline = pArrayPolylines.get_Element(i) as IPolyline;
                // Every candidate line is drawn on the map, whether or not it is kept for cutting.
                MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, pTmpPolyline as IGeometry);
                ITopologicalOperator pTopoOptTmpPolyline = pTmpPolyline as ITopologicalOperator;
                // Taking the boundary's spatial reference and snapping to it puts the line on the
                // same coordinate grid as the cell, so crossing points are computed consistently.
                ISpatialReference ptempsr = pBoundaryPolyline.SpatialReference;
                pTmpPolyline.SpatialReference = ptempsr;
                pTmpPolyline.SnapToSpatialReference();

                // From here pTopoOptPolygon refers to the boundary line, which the open-line test
                // intersects with.
                pTopoOptPolygon = pBoundaryPolyline as ITopologicalOperator;
                // A closed line outlines a region, so it is turned into a polygon and intersected
                // with the cell; only the part of that region lying inside the cell is kept.
                if (pTmpPolyline.IsClosed)//如果线是封闭的
                {
                    IPolygon pTmpPolygon = GAPCommonUtil.ConvertClosedPolylineToPolygon(pTmpPolyline);
                    if (pTmpPolygon != null)
                    {
                        pTopoOptTmpPolyline = pTmpPolygon as ITopologicalOperator;
                        pTmpPolygon = pTopoOptTmpPolyline.Intersect(pPolygon, esriGeometryDimension.esriGeometry2Dimension) as IPolygon;//注意 线的闭合性不要求严格的闭合
                    }
                    if (pTmpPolygon != null && !pTmpPolygon.IsEmpty)
                    {
                        GAPCommonUtil.MakePolygonTopoValid(pTmpPolygon);//20120620 添加该行代码
                        pPolygonArray.Add(pTmpPolygon);
                    }
                }
                else
                {
                    // An open line is kept only when it meets the boundary in at least two points,
                    // since a line must enter and leave the cell to split it. A line that touches
                    // the boundary once, or not at all, is dropped.
                    IPointCollection pCollectionIntersectPoints = pTopoOptPolygon.Intersect(pTmpPolyline, esriGeometryDimension.esriGeometry0Dimension) as IPointCollection;
                    if (!(pCollectionIntersectPoints == null || pCollectionIntersectPoints.PointCount < 2))
                    {
                        pCutPolylineArray.Add(pTmpPolyline);
                    }
                }
            }

            // Each enclosed piece is emitted as is and subtracted from the remaining cell, so the
            // open-line cutting below works only on the area no closed line enclosed.
            IPolygon pCurrentPolygon = pPolygon;
            for (int i = 0; i < pPolygonArray.Count; i++)//切割出闭合的那部分
            {
                IPolygon pPolygonClip = pPolygonArray.get_Element(i) as IPolygon;
                pNewPolygonArray.Add(pPolygonClip);
                pTopoOptPolygon = pCurrentPolygon as ITopologicalOperator;
                pCurrentPolygon = pTopoOptPolygon.Difference(pPolygonClip) as IPolygon;//移除
                GAPCommonUtil.MakePolygonTopoValid(pCurrentPolygon);
            }

            // The pieces made by each open line become the input for the next one. With two open
            // lines crossing the cell, the first gives 2 pieces and the second may cut each of
            // them again, for up to 4.
            IArray pTempPolygonArray = new ArrayClass();
            pTempPolygonArray.Add(pCurrentPolygon);
            IArray pTempNewPolygonArray = new ArrayClass();
            //切割不封闭的有效线
            for (int i = 0; i < pCutPolylineArray.Count; i++)
            {
                for (int ii = 0; ii < pTempPolygonArray.Count; ii++)
                {
                    IPolygon pTempPolygon = pTempPolygonArray.get_Element(ii) as IPolygon;
                    IPolyline pTempPolyline = pCutPolylineArray.get_Element(i) as IPolyline;
                    ITopologicalOperator pTopoOptTmpPolyline = pTempPolygon as ITopologicalOperator;
                    IGeometry pTmpFirstGeometry = new PolygonClass();
                    IGeometry pTmpSencondGeometry = new PolygonClass();
                    try
                    {
                        IRelationalOperator pRelationalOperatorPolygonContainLine = (pTempPolyline) as IRelationalOperator;
                        // Only pieces the line actually touches are cut; all others pass to the
                        // next generation unchanged.
                        if (!(pRelationalOperatorPolygonContainLine.Disjoint(pTempPolygon)))
                        {
                            // Cut returns the left and right parts. Both are kept only when
                            // neither is empty; otherwise the line only grazed the piece, and the
                            // piece is kept whole.
                            pTopoOptTmpPolyline.Cut(pTempPolyline, out pTmpSencondGeometry, out pTmpFirstGeometry);
                            if (pTmpFirstGeometry != null && !pTmpFirstGeometry.IsEmpty && pTmpSencondGeometry != null && !pTmpSencondGeometry.IsEmpty)
                            {

                                GAPCommonUtil.MakePolygonTopoValid(pTmpSencondGeometry as IPolygon);
                                GAPCommonUtil.MakePolygonTopoValid(pTmpFirstGeometry as IPolygon);

                                pTempNewPolygonArray.Add(pTmpSencondGeometry);
                                pTempNewPolygonArray.Add(pTmpFirstGeometry);
                            }
                            else
                            {
                                pTempNewPolygonArray.Add(pTempPolygon);
                            }
                        }
                        else
                        {
                            pTempNewPolygonArray.Add(pTempPolygon);
                        }
                    }
                    catch (Exception)
                    {
                        pTempNewPolygonArray.Add(pTempPolygon);//切割失败时保留未切割的多边形
                    }
                }
                // The new generation replaces the working set, and a fresh collector is started
                // for the next line.
                pTempPolygonArray = pTempNewPolygonArray;
                pTempNewPolygonArray = new ArrayClass();
            }
            // The enclosed pieces and the pieces from the open-line stage are combined by
            // GAPCommonUtil.UnionTwoArray into the returned array.
            pNewPolygonArray = GAPCommonUtil.UnionTwoArray(pNewPolygonArray, pTempPolygonArray);

            return pNewPolygonArray;
        }

        /// <summary>
        /// 等值线填充
        /// </summary>
        /// <param name="pGeoCellFeature">填充的图形</param>
        /// <param name="pArrayIsoline">等值线集合</param>
        /// <param name="IsForceCreateDepthIsoline">强制创建深度等值线 用于生成采深等值线和分析区某一范围的采空区</param>
        /// <returns>填充生成图形的集合</returns>
        public List<IsoLineFillResultInfo> ExecuteGeoCellIsoLineFill(IFeature pGeoCellFeature, IArray pArrayIsoline, bool IsForceCreateDepthIsoline)
        {
            // Returns one result per single-part piece of the cell, in piece order.
            List<IsoLineFillResultInfo> pListIsoLineFillResultInfo = new List<IsoLineFillResultInfo>();
            // ShapeCopy gives a copy of the geometry, so cutting never alters the feature's stored
            // shape.
            IPolygon pGeoCellPolygon = pGeoCellFeature.ShapeCopy as IPolygon;

            // On the gas path the caller's array is ignored and replaced by isolines built for
            // this cell alone. On the depth path, and for forced calls, the supplied array is used
            // as given.
            if (m_pIsoLineFillInitInfo.FillValueType != EnumFillValueType.Depth && !IsForceCreateDepthIsoline)
            {
                pArrayIsoline = new ArrayClass();

                // The range type picks the isoline levels. LessThan and GreaterThan build a single
                // level at their threshold, with equal from and to values and interval 1000.
                // Between builds from IsoValueFrom to IsoValueTo with an interval equal to their
                // difference, so 4 to 8 gives interval 4.
                switch (m_pIsoLineFillInitInfo.FillRangeType)
                {
                    case EnumFillRangeType.LessThan:
                        switch (m_pIsoLineFillInitInfo.FillValueType)
                        {
                            case EnumFillValueType.GasContent:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo1 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueFrom, 
                                    m_pIsoLineFillInitInfo.IsoValueFrom, 1000, EnumGasValueType.GasContent, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod,
                                    m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState, m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                // Each cell gets a new builder, which replaces the one held in the
                                // field and is used afterwards for voting.
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo1, m_MineCode, m_pMap, m_UserLoginID);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo1 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                // The builder's result is keyed by level. Looking up IsoValueFrom
                                // throws KeyNotFoundException if the builder returned no entry for
                                // exactly that value.
                                List<IsolineResultInfo> pList1 = dictionaryIsolineResultInfo1[m_pIsoLineFillInitInfo.IsoValueFrom];
                                for (int i = 0; i < pList1.Count; i++)
                                {
                                    IsolineResultInfo isolineResultInfo = pList1[i];
                                    pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                }
                                break;
                            case EnumFillValueType.GasPressure:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo2 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueFrom, 
                                    m_pIsoLineFillInitInfo.IsoValueFrom, 1000, EnumGasValueType.GasPressure, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod,
                                    m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState, m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo2, m_MineCode, m_pMap, m_UserLoginID);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo2 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                List<IsolineResultInfo> pList2 = dictionaryIsolineResultInfo2[m_pIsoLineFillInitInfo.IsoValueFrom];
                                for (int i = 0; i < pList2.Count; i++)
                                {
                                    IsolineResultInfo isolineResultInfo = pList2[i];
                                    pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                }
                                break;
                            case EnumFillValueType.GasEmission:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo3 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueFrom, 
                                    m_pIsoLineFillInitInfo.IsoValueFrom, 1000, EnumGasValueType.GasEmission, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod,
                                    m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState, m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo3, m_MineCode, m_pMap, m_UserLoginID);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo3 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                List<IsolineResultInfo> pList3 = dictionaryIsolineResultInfo3[m_pIsoLineFillInitInfo.IsoValueFrom];
                                for (int i = 0; i < pList3.Count; i++)
                                {
                                    IsolineResultInfo isolineResultInfo = pList3[i];
                                    pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    case EnumFillRangeType.GreaterThan:
                        switch (m_pIsoLineFillInitInfo.FillValueType)
                        {
                            case EnumFillValueType.GasContent:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo1 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueTo, 
                                    m_pIsoLineFillInitInfo.IsoValueTo, 1000, EnumGasValueType.GasContent, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod,
                                    m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState, m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo1, m_MineCode, m_pMap, m_UserLoginID);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo1 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                // Same as the LessThan branch, but the single level and the key
                                // looked up are IsoValueTo.
                                List<IsolineResultInfo> pList1 = dictionaryIsolineResultInfo1[m_pIsoLineFillInitInfo.IsoValueTo];
                                for (int i = 0; i < pList1.Count; i++)
                                {
                                    IsolineResultInfo isolineResultInfo = pList1[i];
                                    pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                }
                                break;
                            case EnumFillValueType.GasPressure:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo2 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueTo, 
                                    m_pIsoLineFillInitInfo.IsoValueTo, 1000, EnumGasValueType.GasPressure, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod,
                                    m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState, m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo2, m_MineCode, m_pMap, m_UserLoginID);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo2 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                List<IsolineResultInfo> pList2 = dictionaryIsolineResultInfo2[m_pIsoLineFillInitInfo.IsoValueTo];
                                for (int i = 0; i < pList2.Count; i++)
                                {
                                    IsolineResultInfo isolineResultInfo = pList2[i];
                                    pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                }
                                break;
                            case EnumFillValueType.GasEmission:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo3 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueTo, 
                                    m_pIsoLineFillInitInfo.IsoValueTo, 1000, EnumGasValueType.GasEmission, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod,
                                    m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState, m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo3, m_MineCode, m_pMap, m_UserLoginID);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo3 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                List<IsolineResultInfo> pList3 = dictionaryIsolineResultInfo3[m_pIsoLineFillInitInfo.IsoValueTo];
                                for (int i = 0; i < pList3.Count; i++)
                                {
                                    IsolineResultInfo isolineResultInfo = pList3[i];
                                    pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    case EnumFillRangeType.Between:
                        switch (m_pIsoLineFillInitInfo.FillValueType)
                        {
                            case EnumFillValueType.GasContent:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo1 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueFrom, 
                                    m_pIsoLineFillInitInfo.IsoValueTo, m_pIsoLineFillInitInfo.IsoValueTo - m_pIsoLineFillInitInfo.IsoValueFrom,
                                    EnumGasValueType.GasContent, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod, m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState,
                                    m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo1, m_MineCode, m_pMap, m_UserLoginID);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo1 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                // Lines of all levels are taken regardless of their key, and each
                                // is drawn on the map before it is added.
                                IList<List<IsolineResultInfo>> pList1Values = dictionaryIsolineResultInfo1.Values;
                                for (int i = 0; i < pList1Values.Count; i++)
                                {
                                    List<IsolineResultInfo> pList = pList1Values[i];
                                    for (int j = 0; j < pList.Count; j++)
                                    {
                                        IsolineResultInfo isolineResultInfo = pList[j];
                                        MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, isolineResultInfo.ResultLine);
                                        pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                    }
                                    
                                }
                                break;
                            case EnumFillValueType.GasPressure:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo2 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueFrom, 
                                    m_pIsoLineFillInitInfo.IsoValueTo, m_pIsoLineFillInitInfo.IsoValueTo - m_pIsoLineFillInitInfo.IsoValueFrom,
                                    EnumGasValueType.GasPressure, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod, m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState,
                                    m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo2, m_MineCode, m_pMap, m_UserLoginID);
                                // For pressure and emission the builder's grid is prepared
                                // explicitly before the isolines are built; the content branch
                                // makes no such call.
                                m_pGasValueIsolineBuilder.CreateGridDataNodeValueInfo(pGeoCellFeature);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo2 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                IList<List<IsolineResultInfo>> pList2Values = dictionaryIsolineResultInfo2.Values;
                                for (int i = 0; i < pList2Values.Count; i++)
                                {
                                    List<IsolineResultInfo> pList = pList2Values[i];
                                    for (int j = 0; j < pList.Count; j++)
                                    {
                                        IsolineResultInfo isolineResultInfo = pList[j];
                                        MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, isolineResultInfo.ResultLine);
                                        pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                    }

                                }
                                break;
                            case EnumFillValueType.GasEmission:
                                IsoLineBuildInitInfo pIsoLineBuildInitInfo3 = new IsoLineBuildInitInfo(m_pIsoLineFillInitInfo.IsoValueFrom,
                                    m_pIsoLineFillInitInfo.IsoValueTo, m_pIsoLineFillInitInfo.IsoValueTo - m_pIsoLineFillInitInfo.IsoValueFrom,
                                    EnumGasValueType.GasEmission, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod, m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState,
                                    m_pIsoLineFillInitInfo.CoalSeamCode, false);
                                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo3, m_MineCode, m_pMap, m_UserLoginID);
                                m_pGasValueIsolineBuilder.CreateGridDataNodeValueInfo(pGeoCellFeature);
                                SortedList<double, List<IsolineResultInfo>> dictionaryIsolineResultInfo3 = m_pGasValueIsolineBuilder.BuildGeoCellIsoLine(pGeoCellFeature);
                                IList<List<IsolineResultInfo>> pList3Values = dictionaryIsolineResultInfo3.Values;
                                for (int i = 0; i < pList3Values.Count; i++)
                                {
                                    List<IsolineResultInfo> pList = pList3Values[i];
                                    for (int j = 0; j < pList.Count; j++)
                                    {
                                        IsolineResultInfo isolineResultInfo = pList[j];
                                        MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, isolineResultInfo.ResultLine);
                                        pArrayIsoline.Add(isolineResultInfo.ResultLine);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (m_pGasValueIsolineBuilder == null)
            {
                // On the depth or forced path a builder is created once, with a zero range and
                // GasContent type, only to supply grid nodes; an existing builder is reused as is.
                IsoLineBuildInitInfo pIsoLineBuildInitInfo = new IsoLineBuildInitInfo(0, 0, 0,
                                 EnumGasValueType.GasContent, m_pIsoLineFillInitInfo.EnumGasValueForecastMethod, m_pIsoLineFillInitInfo.EnumGAPGasValueForecastState, m_pIsoLineFillInitInfo.CoalSeamCode, false);
                m_pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo, m_MineCode, m_pMap, m_UserLoginID);
            }

            IArray pArrayCutPolygon = CutPolygonToSomePolygonsByPolylines(pGeoCellPolygon, pArrayIsoline);
            //Convert polygon to simple polygon(singleGeometry)
            IArray pArraySimplePolygon = new ArrayClass();
            // Every part of every piece becomes its own polygon, inner rings included, so a
            // multipart piece is voted on and saved part by part.
            for (int i = 0; i < pArrayCutPolygon.Count; i++)
            {
                IPolygon pTempPolygon = pArrayCutPolygon.get_Element(i) as IPolygon;
                IGeometryCollection pGeometryCollection = pTempPolygon as IGeometryCollection;
                for (int ii = 0; ii < pGeometryCollection.GeometryCount; ii++)
                {
                    IGeometry pTempGeometry = pGeometryCollection.get_Geometry(ii);
                    IGeometryCollection pNewGeometryCollection = new PolygonClass();
                    // Passing Type.Missing for both the before and after positions appends the
                    // ring to the new polygon.
                    Object Missing = Type.Missing;
                    pNewGeometryCollection.AddGeometry(pTempGeometry, ref Missing, ref Missing);
                    pArraySimplePolygon.Add(pNewGeometryCollection);
                }
            }
            if (m_pIsoLineFillInitInfo.IsClassification)//分类
            {
                for (int i = 0; i < pArraySimplePolygon.Count; i++)
                {
                    IGeometry pTempPolygon = pArraySimplePolygon.get_Element(i) as IGeometry;
                    // Each piece takes the cell's spatial reference and is snapped to it before
                    // its result is made.
                    pTempPolygon.SpatialReference = pGeoCellFeature.ShapeCopy.SpatialReference;
                    pTempPolygon.SnapToSpatialReference();
                    // Every result here gets an int argument of 0; when ExectuIsoLineFill drives
                    // the call, it then sets FillClassification from its running counter.
                    IsoLineFillResultInfo pIsoLineFillResultInfo = new IsoLineFillResultInfo(pTempPolygon as IPolygon, 0, pGeoCellFeature);
                    pListIsoLineFillResultInfo.Add(pIsoLineFillResultInfo);
                }
            }
            else//填充
            {
                // Vote counters per piece: one for grid nodes inside the piece that meet the
                // range, one for nodes inside it that do not. The keys are the same objects read
                // back from pArraySimplePolygon below.
                Dictionary<IPolygon, int> pDicTrueValue = new Dictionary<IPolygon, int>();
                Dictionary<IPolygon, int> pDicFalseValue = new Dictionary<IPolygon, int>();
                ISimpleFillSymbol pFillSymbol = new SimpleFillSymbolClass();
                IRgbColor pColor = new RgbColorClass();
                for (int i = 0; i < pArraySimplePolygon.Count; i++)
                {//po从数组拿得的话必须是IPolygon类型，否则字典相应的值永远为0
                    IGeometry pTempPolygon = pArraySimplePolygon.get_Element(i) as IGeometry;
                    pTempPolygon.SpatialReference = pGeoCellFeature.ShapeCopy.SpatialReference;
                    pTempPolygon.SnapToSpatialReference();
                    pColor.RGB = pColor.RGB + 10000;
                    //这个就是传说中的改色法,用于出错时改变颜色
                    pFillSymbol.Color = pColor;
                    // Both counters start at 0 for every piece, so each piece has an entry even if
                    // no node falls inside it.
                    pDicTrueValue.Add(pTempPolygon as IPolygon, 0);
                    pDicFalseValue.Add(pTempPolygon as IPolygon, 0);
                }
                // The grid is rebuilt for this cell on the depth or forced path, or when the
                // builder has no grid yet. Otherwise the grid the builder already holds is used.
                if (m_pGasValueIsolineBuilder.GridDataNodeValueInfoArray == null || IsForceCreateDepthIsoline || m_pIsoLineFillInitInfo.FillValueType == EnumFillValueType.Depth)
                {
                    m_pGasValueIsolineBuilder.CreateGridDataNodeValueInfo(pGeoCellFeature);
                }
                GridDataNodeValueInfo[,] pGridDataNodeValueInfoArray = m_pGasValueIsolineBuilder.GridDataNodeValueInfoArray;
                // The last row and the last column of the grid are never visited: in a 5 by 4 grid
                // only the 4 by 3 = 12 nodes with lower indices are tested.
                for (int i = 0; i < pGridDataNodeValueInfoArray.GetLength(0) - 1; i++)
                {
                    for (int ii = 0; ii < pGridDataNodeValueInfoArray.GetLength(1) - 1; ii++)
                    {
                        GridDataNodeValueInfo pTempGridDataNodeValueInfo = pGridDataNodeValueInfoArray[i, ii];
                        // Nodes outside the valid area cast no vote for any piece.
                        if (pTempGridDataNodeValueInfo.IsWithinValidArea)
                        {
                            for (int iii = 0; iii < pArraySimplePolygon.Count; iii++)
                            {
                                IPolygon pTempPolygon = pArraySimplePolygon.get_Element(iii) as IPolygon;
                                IRelationalOperator pNodeRelationalOperator = pTempGridDataNodeValueInfo.esriPoint as IRelationalOperator;
                                
                                // Within is false for a point on a piece's edge, so a node lying
                                // exactly on a cutting line counts for neither neighbouring piece.
                                if (pNodeRelationalOperator.Within(pTempPolygon))
                                {
                                    // All bounds are inclusive. LessThan tests x <= IsoValueFrom,
                                    // GreaterThan tests x >= IsoValueTo, and Between tests
                                    // IsoValueFrom <= x <= IsoValueTo. Here x is the node's Depth
                                    // on the depth or forced path and its Value otherwise.
                                    switch (m_pIsoLineFillInitInfo.FillRangeType)
                                    {
                                        case EnumFillRangeType.LessThan:
                                            if (m_pIsoLineFillInitInfo.FillValueType == EnumFillValueType.Depth || IsForceCreateDepthIsoline)
                                            {
                                                if (pTempGridDataNodeValueInfo.Depth <= m_pIsoLineFillInitInfo.IsoValueFrom)
                                                {
                                                    pDicTrueValue[pTempPolygon]++;
                                                }
                                                else
                                                {
                                                    pDicFalseValue[pTempPolygon]++;
                                                }
                                            }
                                            else
                                            {
                                                if (pTempGridDataNodeValueInfo.Value <= m_pIsoLineFillInitInfo.IsoValueFrom)
                                                {
                                                    pDicTrueValue[pTempPolygon]++;
                                                }
                                                else
                                                {
                                                    pDicFalseValue[pTempPolygon]++;
                                                }
                                            }
                                            break;
                                        case EnumFillRangeType.GreaterThan:
                                            if (m_pIsoLineFillInitInfo.FillValueType == EnumFillValueType.Depth || IsForceCreateDepthIsoline)
                                            {
                                                if (pTempGridDataNodeValueInfo.Depth >= m_pIsoLineFillInitInfo.IsoValueTo)
                                                {
                                                    pDicTrueValue[pTempPolygon]++;
                                                }
                                                else
                                                {
                                                    pDicFalseValue[pTempPolygon]++;
                                                }
                                            }
                                            else
                                            {
                                                if (pTempGridDataNodeValueInfo.Value >= m_pIsoLineFillInitInfo.IsoValueTo)
                                                {
                                                    pDicTrueValue[pTempPolygon]++;
                                                }
                                                else
                                                {
                                                    pDicFalseValue[pTempPolygon]++;
                                                }
                                            }
                                            break;
                                        case EnumFillRangeType.Between:
                                            if (m_pIsoLineFillInitInfo.FillValueType == EnumFillValueType.Depth || IsForceCreateDepthIsoline)
                                            {
                                                if (pTempGridDataNodeValueInfo.Depth <= m_pIsoLineFillInitInfo.IsoValueTo && pTempGridDataNodeValueInfo.Depth >= m_pIsoLineFillInitInfo.IsoValueFrom)
                                                {
                                                    pDicTrueValue[pTempPolygon]++;
                                                }
                                                else
                                                {
                                                    pDicFalseValue[pTempPolygon]++;
                                                }
                                            }
                                            else
                                            {
                                                if (pTempGridDataNodeValueInfo.Value <= m_pIsoLineFillInitInfo.IsoValueTo && pTempGridDataNodeValueInfo.Value >= m_pIsoLineFillInitInfo.IsoValueFrom)
                                                {
                                                    pDicTrueValue[pTempPolygon]++;
                                                }
                                                else
                                                {
                                                    pDicFalseValue[pTempPolygon]++;
                                                }
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                // The majority decides: a piece is in range when its in-range votes are at least
                // its out-of-range votes. A 3 to 3 tie counts as in range, and so does a piece
                // with no node inside, at 0 to 0.
                for (int i = 0; i < pArraySimplePolygon.Count; i++)
                {
                    IPolygon pTempPolygon = pArraySimplePolygon.get_Element(i) as IPolygon;
                    // The dictionary lookups below use the same object reference as before, so
                    // both counts are found whatever the validation changes.
                    GAPCommonUtil.MakePolygonTopoValid(pTempPolygon);
                    IsoLineFillResultInfo pIsoLineFillResultInfo;
                    if (pDicTrueValue[pTempPolygon] >= pDicFalseValue[pTempPolygon])
                    {
                        pIsoLineFillResultInfo = new IsoLineFillResultInfo(pTempPolygon, true, pGeoCellFeature);
                    }
                    else
                    {
                        pIsoLineFillResultInfo = new IsoLineFillResultInfo(pTempPolygon, false, pGeoCellFeature);
                    }
                    pListIsoLineFillResultInfo.Add(pIsoLineFillResultInfo);
                }
            }
            return pListIsoLineFillResultInfo;
        }

        /// <summary>
        /// 删除图层中某些要素,并将等值线进行填充结果添加到结果图层中 
        /// </summary>
        /// <param name="lstIsoLineFillResultInfo">要进行填充的结果集合</param>
		private void SaveIsoLineFillResultToFeatureLayer(List<IsoLineFillResultInfo> lstIsoLineFillResultInfo)
        {
            //添加所有结果
            for (int i = 0; i < lstIsoLineFillResultInfo.Count; i++)
            {
                // Must run inside an edit session, as ExectuIsoLineFill arranges; one new row is
                // created per result, in list order.
                IsoLineFillResultInfo pIsoLineFillResultInfo = lstIsoLineFillResultInfo[i];
                IFeature pNewIsoLineFillFeature = m_pIsoLineFillFeatureLayer.FeatureClass.CreateFeature();
                // Fields are found by name on each new row, so the fill layer must have UserID and
                // ISFILLED fields.
                pNewIsoLineFillFeature.set_Value(pNewIsoLineFillFeature.Fields.FindField("UserID"), m_UserLoginID);
                // ISFILLED holds the class number when classifying; otherwise it is 1 for pieces
                // in range and 0 for the rest.
                if (m_pIsoLineFillInitInfo.IsClassification)
                {
                    pNewIsoLineFillFeature.set_Value(pNewIsoLineFillFeature.Fields.FindField("ISFILLED"), pIsoLineFillResultInfo.FillClassification);
                }
                else
                {
                    if (pIsoLineFillResultInfo.IsInFillRange)
                    {
                        pNewIsoLineFillFeature.set_Value(pNewIsoLineFillFeature.Fields.FindField("ISFILLED"), 1);
                    }
                    else
                    {
                        pNewIsoLineFillFeature.set_Value(pNewIsoLineFillFeature.Fields.FindField("ISFILLED"), 0);
                    }
                }
                pNewIsoLineFillFeature.Shape = pIsoLineFillResultInfo.FillPolygon as IGeometry;
                // Store writes the new row with its shape and attribute values to the feature
                // class.
                pNewIsoLineFillFeature.Store();
            }
        }
        #endregion
    }
}
