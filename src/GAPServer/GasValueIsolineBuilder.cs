/*
 * Builds gas isolines (content, emission or pressure, picked by the gas value type) for one
 * natural-block polygon or for every block of a coal seam, and can write them to a polyline layer.
 * The constructors find the rasters and layers from the map by names built from the coal seam
 * code, and set up a PointGasValueForecast that gives the gas value at any point. For each block,
 * CreateGridDataNodeValueInfo samples a regular grid over the block's envelope and forecasts
 * values inside the block. It then fills edge nodes just outside by extrapolation or boundary
 * intersection, and fills single missing corners of grid cells. BuildGeoCellIsoLine passes that
 * grid, or the grid merged with densified protected-area points, to RasterIsolineCreator with this
 * instance as host. Most steps also draw marker and line graphics on the map's active view.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using IXVOTEC.TELVOZO.ZipName;
using IXVOTEC.TELVOZO.GAPCommon;



namespace IXVOTEC.TELVOZO.GAPServer
{

    /// <summary>
    /// 瓦斯压力等值线构建
    /// </summary>
    public class GasValueIsolineBuilder : IXVOTEC.TELVOZO.IsolineBuilder.ICreateIsolineHost
    {
        /// <summary>
        /// Grid built by the last CreateGridDataNodeValueInfo call; the first index follows X and
        /// the second follows Y, and each node stores its own indices in D1 and D2.
        /// </summary>
        IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo[,] m_pGridDataNodeValueInfo;

        /// <summary>
        /// Extent of the last sampled grid; it is replaced in CreateGridDataNodeValueInfo, so the
        /// grid must be built before this envelope is handed to RasterIsolineCreateInfo.
        /// </summary>
        IEnvelope m_pDataNodesEnvelope = new EnvelopeClass();


        GAPForecastRuleSettingInfo m_pGAPForecastRuleSettingInfo = null;//GAP瓦斯预测规则设置

        IsoLineBuildInitInfo m_pIsoLineBuildInitInfo = null;

        IXVOTEC.TELVOZO.IsolineBuilder.GridIsolineCreateInfo m_pGridIsolineCreateInfo = null; //格网等值线创建信息

        PointGasValueForecast m_pPointGasValueForecast = null;//单点瓦斯参数预测

        IFeature m_pAreaFeature = null;//当前自然块要素

        IRasterLayer m_pGroundRasterLayer = null; //基岩标高栅格图层

        IRasterLayer m_pCoalSeamRasterLayer = null; //煤层栅格图层

        /// <summary>
        /// Mine border polygons; the first one whose PurposeType is the gas-protection review
        /// boundary serves as the forecast boundary in the edge-node pass.
        /// </summary>
        IFeatureLayer m_pPgMineBorderFeatureLayer = null;

        /// <summary>
        /// Natural-block polygons: the single block picked by GeoCellOID, every block in whole-seam
        /// mode, and the neighbours searched in the edge-node pass.
        /// </summary>
        IFeatureLayer m_pGeoCellFeatureLayer = null;

        /// <summary>
        /// Output polyline layer, chosen in the constructor from the gas value type; saving first
        /// deletes this user's earlier features in it.
        /// </summary>
        IFeatureLayer m_pIsoLineFeatureLayer = null;

        /// <summary>
        /// Map whose active view receives all debug graphics and text drawn by this class.
        /// </summary>
        IMap m_pMap = null;

        /// <summary>
        /// 登录账号
        /// </summary>
        string m_UserLoginID = "";

        /// <summary>
        /// Y distance between the first two sampled points of the last grid column; it is written
        /// during grid sampling and not read anywhere in this file.
        /// </summary>
        double m_GridSpacePlus = 0d;

        /// <summary>
        /// Node list used instead of the grid array when it is not null; it is only set for the
        /// LossPre and HuaShi forecast states and then stays set for later builds on this instance.
        /// </summary>
        List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo> m_lstSrcGridDataNodeValueInfo = null;

        /// <summary>
        /// 瓦斯含量(GAS) 等值线构建
        /// </summary>
        /// <param name="pGAPForecastRuleSettingInfo">GAP瓦斯预测规则设置</param>
        /// <param name="pIsoLineBuildInitInfo">等值线生成初始化参数</param>
        /// <param name="MineCode">矿井编码</param>
        public GasValueIsolineBuilder(GAPForecastRuleSettingInfo pGAPForecastRuleSettingInfo, IsoLineBuildInitInfo pIsoLineBuildInitInfo
            , string MineCode, IMap pMap,string UserLoginID)
        {
            // The login ID tags every saved isoline in its USERID field and selects which old
            // isolines are deleted before a save.
            m_UserLoginID = UserLoginID;

            m_pGAPForecastRuleSettingInfo = pGAPForecastRuleSettingInfo;
            m_pIsoLineBuildInitInfo = pIsoLineBuildInitInfo;
            m_pMap = pMap;
            // The forecaster gets the same rule settings and forecast method/state as this
            // builder, and later answers each point-value request from the grid and edge passes.
            m_pPointGasValueForecast = new PointGasValueForecast(pMap,
                MineCode, pIsoLineBuildInitInfo.CoalSeamCode, pGAPForecastRuleSettingInfo
                , pIsoLineBuildInitInfo.EnumGasValueForecastMethod, pIsoLineBuildInitInfo.EnumGAPGasValueForecastState);

            // Every layer name below is built from the coal seam code plus a layer kind and a
            // geometry type.
            string LayerFullName = pIsoLineBuildInitInfo.CoalSeamCode;

            // This raster is sampled along each grid column; its values are subtracted from the
            // bedrock elevation to give the depth of a node.
            m_pCoalSeamRasterLayer = MapLayerManagerLib.MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.Coal_Density, LayerFullName, EnumGeometryType.RAS));

            m_pGroundRasterLayer = MapLayerManagerLib.MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.ElevationBedrockSurface, LayerFullName, EnumGeometryType.RAS));

            m_pPgMineBorderFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.BorderMine, LayerFullName, EnumGeometryType.POLYGON));

            m_pGeoCellFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.Pieces, LayerFullName, EnumGeometryType.POLYGON));


            // The isoline output layer depends on the gas value type: content and emission have
            // their own layers, and any other type falls to the pressure layer.
            switch (pIsoLineBuildInitInfo.EnumGasValueType)
            {
                case EnumGasValueType.GAS://瓦斯含量
                    m_pIsoLineFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                       ZipClassName.GetLayerFullName(EnumLayerName.GAS_Isoline, LayerFullName, EnumGeometryType.POLYLINE));
                    break;
                case EnumGasValueType.WindEmissionGas://瓦斯涌出量
                    m_pIsoLineFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                       ZipClassName.GetLayerFullName(EnumLayerName.GAS_Geosphere_emission_Isoline, LayerFullName, EnumGeometryType.POLYLINE));
                    break;
                default://瓦斯压力
                    m_pIsoLineFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                       ZipClassName.GetLayerFullName(EnumLayerName.GasPressureIsoline, LayerFullName, EnumGeometryType.POLYLINE));
                    break;
            }
        }







        public GasValueIsolineBuilder(IsoLineBuildInitInfo pIsoLineBuildInitInfo
           , string MineCode, IMap pMap, string UserLoginID)
        {
            // Same as the other constructor, except that the rule settings start from a new
            // GAPForecastRuleSettingInfo with its default values, so grid spacing and forecast
            // rules come from those defaults.
            m_UserLoginID = UserLoginID;

            m_pMap = pMap;
            m_pIsoLineBuildInitInfo = pIsoLineBuildInitInfo;
            // The same default settings object is shared with the forecaster, so both use one
            // GFGridSpace and one rule set.
            m_pGAPForecastRuleSettingInfo = new GAPForecastRuleSettingInfo();//初始值设置
            m_pPointGasValueForecast = new PointGasValueForecast(pMap,
                MineCode, pIsoLineBuildInitInfo.CoalSeamCode, m_pGAPForecastRuleSettingInfo
                , pIsoLineBuildInitInfo.EnumGasValueForecastMethod, pIsoLineBuildInitInfo.EnumGAPGasValueForecastState);


            string LayerFullName = pIsoLineBuildInitInfo.CoalSeamCode;


            m_pCoalSeamRasterLayer = MapLayerManagerLib.MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap,
             ZipClassName.GetLayerFullName(EnumLayerName.Coal_Density, LayerFullName, EnumGeometryType.RAS));

            // Here the bedrock raster name is built from the layer kind and geometry type only,
            // without the coal seam code.
            m_pGroundRasterLayer = MapLayerManagerLib.MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.ElevationBedrockSurface, EnumGeometryType.RAS));

            m_pPgMineBorderFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.BorderMine, LayerFullName, EnumGeometryType.POLYGON));

            m_pGeoCellFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                ZipClassName.GetLayerFullName(EnumLayerName.Pieces, LayerFullName, EnumGeometryType.POLYGON));


            switch (pIsoLineBuildInitInfo.EnumGasValueType)
            {
                case EnumGasValueType.GAS://瓦斯含量GAS等值线图层
                    m_pIsoLineFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                       ZipClassName.GetLayerFullName(EnumLayerName.GAS_Isoline, LayerFullName, EnumGeometryType.POLYLINE));
                    break;
                case EnumGasValueType.WindEmissionGas://瓦斯涌出量等值线图层
                    m_pIsoLineFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                       ZipClassName.GetLayerFullName(EnumLayerName.GAS_Geosphere_emission_Isoline, LayerFullName, EnumGeometryType.POLYLINE));
                    break;
                default://瓦斯压力等值线图层
                    m_pIsoLineFeatureLayer = MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,
                       ZipClassName.GetLayerFullName(EnumLayerName.GasPressureIsoline, LayerFullName, EnumGeometryType.POLYLINE));
                    break;
            }
        }



        #region  等值线构建

        /// <summary>
        /// 瓦斯压力（GAP）等值线构建
        /// </summary>
        /// <returns>等值线生成返回结果列表</returns>
        public SortedList<double, List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo>> BuildIsoLine(bool IsSaveToFeatureLayer)
        {
            // Keys are isoline values; SortedList keeps them in ascending order, and each key
            // holds every line piece with that value.
            SortedList<double, List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo>> slistIsoLineRsltInfo =
               new SortedList<double, List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo>>();


            // Single-block mode builds only the block whose OID is GeoCellOID; whole-seam mode
            // walks every feature of the block layer.
            if (!m_pIsoLineBuildInitInfo.IsBuildWholeCoalSeamIsoLines)
            {
                // The block returned here is passed straight to BuildGeoCellIsoLine, which reads
                // its shape and OID.
                IFeature pPgFeature = GAPCommonUtil.GetFeatureByOID(m_pGeoCellFeatureLayer, m_pIsoLineBuildInitInfo.GeoCellOID);
                slistIsoLineRsltInfo = BuildGeoCellIsoLine(pPgFeature);

                if (IsSaveToFeatureLayer)
                {
                    // Deletion and insertion run together through SaveInEditSession, so the user's
                    // old isolines in the layer are replaced by this result.
                    GAPCommonUtil.SaveInEditSession(delegate
                    {
                        // Single quotes in the login ID are doubled so the ID stays inside the SQL
                        // string literal; a null ID gives USERID=''.
                        string Filter = "USERID='" + (m_UserLoginID ?? "").Replace("'", "''") + "'";
                        GAPCommonUtil.DeleteFeatuerFormFeatureClassByFilter(m_pIsoLineFeatureLayer, Filter);
                        SaveIsoLineToFeatureLayer(slistIsoLineRsltInfo);
                    });
                }

                return slistIsoLineRsltInfo;


            }
            else
            {
                // Recycling is off, so each NextFeature call returns a separate feature object
                // that can be kept while the cursor moves on.
                IFeatureCursor pFeatureCursor = m_pGeoCellFeatureLayer.FeatureClass.Search(null, false);
                IFeature pPgFeature = pFeatureCursor.NextFeature();
                while (pPgFeature != null)
                {
                    // BuildGeoCellIsoLine rebuilds this grid for the same block before it uses it.
                    m_pGridDataNodeValueInfo = CreateGridDataNodeValueInfo(pPgFeature);
                    SortedList<double, List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo>> slistIsoLineGeoCellIsoLineRsltInfo = BuildGeoCellIsoLine(pPgFeature);

                    // Merges one block's result into the seam-wide list: pieces with a value
                    // already present are appended to that key's list, and new values are added as
                    // new keys.
                    foreach (KeyValuePair<double, List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo>> kvp in slistIsoLineGeoCellIsoLineRsltInfo)//轮询值集
                    {
                        // Example: if block A yields 0.5 MPa lines [a1] and block B yields [b1,
                        // b2] at 0.5, the merged key 0.5 holds [a1, b1, b2].
                        if (slistIsoLineRsltInfo.Keys.Contains(kvp.Key))
                        {
                            List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo> lstIsoLineRsltInfo = slistIsoLineRsltInfo[kvp.Key];
                            for (int i = 0; i < kvp.Value.Count; i++)
                            {
                                lstIsoLineRsltInfo.Add(kvp.Value[i]);
                            }
                            slistIsoLineRsltInfo[kvp.Key] = lstIsoLineRsltInfo;
                        }
                        else
                        {
                            slistIsoLineRsltInfo.Add(kvp.Key, kvp.Value);
                        }
                    }

                    pPgFeature = pFeatureCursor.NextFeature();
                }


                if (IsSaveToFeatureLayer)
                {
                    GAPCommonUtil.SaveInEditSession(delegate
                    {
                        string Filter = "USERID='" + (m_UserLoginID ?? "").Replace("'", "''") + "'";
                        GAPCommonUtil.DeleteFeatuerFormFeatureClassByFilter(m_pIsoLineFeatureLayer, Filter);
                        SaveIsoLineToFeatureLayer(slistIsoLineRsltInfo);
                    });
                }

                return slistIsoLineRsltInfo;

            }
        }



        /// <summary>
        ///  瓦斯含量（GAS）煤层结构图等值线构建
        /// </summary>
        /// <returns>等值线生成返回结果列表</returns>
        public SortedList<double, List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo>> BuildGeoCellIsoLine(IFeature pAreaFeature)
        {
            //保存当前自然块要素
            m_pAreaFeature = pAreaFeature;

            //创建当前自然块要素标高与等值线值节点坐标数组
            m_pGridDataNodeValueInfo = CreateGridDataNodeValueInfo(pAreaFeature);

            //获取等值线构建源数据
            List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo> pProtectedCoalSeamDensifyPoints = null;
            // Only the LossPre and HuaShi states add the densified protected-area points; every
            // other state leaves the node list alone and so uses the plain grid.
            switch (m_pIsoLineBuildInitInfo.EnumGAPGasValueForecastState)
            {
                case EnumGAPGasValueForecastState.LossPre://瓦斯压力损失累计预测
                case EnumGAPGasValueForecastState.HuaShi://当前处于回损时期
                    pProtectedCoalSeamDensifyPoints = CalProtectedCoalSeamDensifyPoints();
                    m_lstSrcGridDataNodeValueInfo = UniteLstGridDataNodeValueInfo(pProtectedCoalSeamDensifyPoints);
                    break;
            }


            // Both branches use the same value range, interval, clip polygon and envelope; they
            // differ only in the node source, which is the grid array or the merged point list.
            IXVOTEC.TELVOZO.IsolineBuilder.RasterIsolineCreateInfo pRasterIsolineCreateInfo = null;

            // The list is null unless a LossPre or HuaShi build has already run on this instance.
            if (m_lstSrcGridDataNodeValueInfo == null)
            {
                pRasterIsolineCreateInfo = new IXVOTEC.TELVOZO.IsolineBuilder.RasterIsolineCreateInfo(m_pIsoLineBuildInitInfo.IsoValueFrom
                , m_pIsoLineBuildInitInfo.IsoValueTo
                , m_pIsoLineBuildInitInfo.IsoValueInterval
                , pAreaFeature.ShapeCopy as IPolygon
                , m_pDataNodesEnvelope
                , m_pGridDataNodeValueInfo);
            }
            else
            {
                pRasterIsolineCreateInfo = new IXVOTEC.TELVOZO.IsolineBuilder.RasterIsolineCreateInfo(m_pIsoLineBuildInitInfo.IsoValueFrom
                , m_pIsoLineBuildInitInfo.IsoValueTo
                , m_pIsoLineBuildInitInfo.IsoValueInterval
                , pAreaFeature.ShapeCopy as IPolygon
                , m_pDataNodesEnvelope
                , m_lstSrcGridDataNodeValueInfo);
            }

            // The spatial reference of the block shape is passed on so the created lines share the
            // block's coordinate system.
            pRasterIsolineCreateInfo.PointLayerSpatialRefrence = pAreaFeature.Shape.SpatialReference;
            // Source node spacing equals the grid step used when sampling, GFGridSpace.
            pRasterIsolineCreateInfo.SrcNodeSpace = m_pGAPForecastRuleSettingInfo.GFGridSpace;

            //继承实现ICreateIsolineHost问题
            IXVOTEC.TELVOZO.IsolineBuilder.RasterIsolineCreator pRasterIsolineCreator = new IXVOTEC.TELVOZO.IsolineBuilder.RasterIsolineCreator(pRasterIsolineCreateInfo, this);
            // IsNeedClip decides whether the lines are clipped to the block polygon given above;
            // the lines are then read from the creator's ResultInfo.
            pRasterIsolineCreator.CreateIsoLines(pRasterIsolineCreateInfo, m_pIsoLineBuildInitInfo.IsNeedClip);
            return pRasterIsolineCreator.ResultInfo;
        }

        /// <summary>
        /// 当前自然块要素标高与等值线值节点坐标数组
        /// 建立格网节点二维数组，将格网数据框间距设定为GAP，建立三维的数据格网
        /// </summary>
        public IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo[,] GridDataNodeValueInfoArray
        {
            // Returns the grid of the latest build, or null before any grid has been built.
            get { return m_pGridDataNodeValueInfo; }
        }

        //创建当前自然块要素标高与等值线值节点坐标数组
        public IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo[,] CreateGridDataNodeValueInfo(IFeature pAreaFeature)
        {
            // This local is not used; the loops read GFGridSpace directly.
            double dGridInterval = m_pGAPForecastRuleSettingInfo.GFGridSpace;

            IQueryFilter pQueryFilter = new QueryFilterClass();
            // The where clause compares PurposeType with the integer value of the gas-protection
            // review boundary enum member.
            pQueryFilter.WhereClause = "PurposeType=" +
                    System.Convert.ToInt32((EnumMineBorderPurposeType.瓦斯保护范围复核边界));
            IFeatureCursor pFeatureCursor = m_pPgMineBorderFeatureLayer.FeatureClass.Search(pQueryFilter, false);
            // Only the first matching border feature is used; its shape is the forecast boundary
            // for every edge-node call below, so at least one such feature must exist when an edge
            // pair is found.
            IFeature pFeature = pFeatureCursor.NextFeature();
            IEnvelope pEnvelope = pAreaFeature.ShapeCopy.Envelope;//自然块的数据范围

            // Minimum corners are truncated to integers and moved out by 1, and maximum corners
            // are truncated and extended by one grid step, so the grid covers the whole envelope.
            int iXMin = (int)pEnvelope.XMin - 1;
            int iYMin = (int)pEnvelope.YMin - 1;
            int iXMax = (int)((int)pEnvelope.XMax + m_pGAPForecastRuleSettingInfo.GFGridSpace);
            int iYMax = (int)((int)pEnvelope.YMax + m_pGAPForecastRuleSettingInfo.GFGridSpace);
            // Node counts per axis are the integer part of span/step. Example: X from 1000.7 to
            // 1200.3 with step 50 gives iXMin 999, iXMax 1250, 251/50 → 5, so 6 nodes at X 999,
            // 1049, 1099, 1149, 1199, 1249.
            int iRow = (int)((iXMax - iXMin) / m_pGAPForecastRuleSettingInfo.GFGridSpace);
            int iCol = (int)((iYMax - iYMin) / m_pGAPForecastRuleSettingInfo.GFGridSpace);

            IEnvelope pEnvelopeResult = new EnvelopeClass();
            pEnvelopeResult.XMin = iXMin;
            pEnvelopeResult.YMin = iYMin;
            pEnvelopeResult.XMax = iXMax;
            pEnvelopeResult.YMax = iYMax;
            m_pDataNodesEnvelope = pEnvelopeResult;
            // The array is sized count+1 in each direction to hold both end nodes of each axis.
            IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo[,] result = new IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo[(int)(iRow + 1), (int)(iCol + 1)];


            int m = 0, n = 0;
            // Each pass samples one vertical line at X = dCurX from iYMin to iYMax; m counts these
            // columns and becomes the first array index.
            for (double dCurX = iXMin; dCurX <= iXMax; dCurX += m_pGAPForecastRuleSettingInfo.GFGridSpace)
            {
                // Points come back carrying Z from the coal seam raster, sampled at the grid step
                // along the column.
                IPointCollection pTempPCCoalSeam = GAPCommonUtil.LinkToPointsToHasZPolyline(dCurX, iYMin, dCurX, iYMax
                  , m_pGAPForecastRuleSettingInfo.GFGridSpace, m_pCoalSeamRasterLayer) as IPointCollection;
                m_GridSpacePlus = pTempPCCoalSeam.get_Point(1).Y - pTempPCCoalSeam.get_Point(0).Y;

                //获取基岩面的标高栅格数据
                IPointCollection pTempPCGround = GAPCommonUtil.LinkToPointsToHasZPolyline(dCurX, iYMin, dCurX, iYMax
                    , m_pGAPForecastRuleSettingInfo.GFGridSpace, m_pGroundRasterLayer) as IPointCollection;


                // The last sampled point of the column is skipped; each remaining point i fills
                // array slot [m, i].
                for (int i = 0; i < pTempPCCoalSeam.PointCount - 1; i++)
                {
                    IPoint point = pTempPCCoalSeam.get_Point(i);
                    IRelationalOperator pPGMineBorderRO = point as IRelationalOperator;
                    IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo gridValueInfoPoint = null;
                    // Depth of the node is bedrock elevation minus the coal seam raster value at
                    // the same sample index; this depth is the value passed to the forecaster.
                    point.Z = pTempPCGround.get_Point(i).Z - pTempPCCoalSeam.get_Point(i).Z;
                    double value = 0d;
                    // Only nodes strictly inside the block polygon are forecast; nodes outside
                    // keep value 0 and both flags false so the edge pass can find them.
                    if (pPGMineBorderRO.Within(pAreaFeature.ShapeCopy)) //在瓦斯预测边界内部
                    {
                        MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, point as IGeometry);

                        //计算当前点瓦斯指标值
                        value = m_pPointGasValueForecast.GetPointGasValue(pAreaFeature.OID,
                            point.Z, point, m_pIsoLineBuildInitInfo.EnumGasValueType
                            , m_pIsoLineBuildInitInfo.EnumGasValueForecastMethod
                            , m_pIsoLineBuildInitInfo.EnumGAPGasValueForecastState);

                        // Both flags are set true, which the later passes read as
                        // IsWithinValidArea and IsValid.
                        gridValueInfoPoint = new IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo(point.X, point.Y, value, point.Z, true, true);
                    }
                    else //不在瓦斯预测自然块内部
                    {
                        gridValueInfoPoint = new IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo(point.X, point.Y, 0d, point.Z, false, false);
                    }                    
                    // Storing the array indices on the node lets CalcEageNodeGasP find the node
                    // behind HaveP without searching.
                    gridValueInfoPoint.D1 = m; gridValueInfoPoint.D2 = i;
                    result[m, i] = gridValueInfoPoint;
                }
                m++;
            }

            //建立格网节点瓦斯预测数据二维数组
            ISpatialFilter pSpatialFilter = new SpatialFilterClass();
            // Blocks that intersect the current block, itself included, are kept so an edge node
            // outside this block can be forecast with the neighbour block that holds it.
            pSpatialFilter.Geometry = pAreaFeature.ShapeCopy;
            pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;//与目标要素有部分相交关系
            IArray pArrayRelatedGeoCells = new ESRI.ArcGIS.esriSystem.ArrayClass();//当前自然块的相关自然块要素集合
            IFeatureCursor pFeatureCursorSpatialFilter = m_pGeoCellFeatureLayer.FeatureClass.Search(pSpatialFilter, false);
            IFeature pFeatureSpatialFilter = pFeatureCursorSpatialFilter.NextFeature();
            while (pFeatureSpatialFilter != null)
            {
                pArrayRelatedGeoCells.Add(pFeatureSpatialFilter);
                pFeatureSpatialFilter = pFeatureCursorSpatialFilter.NextFeature();
            }

            //主计算
            for (int i = 0; i < result.GetLength(0) - 1; i++)
            {
                // IsWithinValidArea never changes in this loop, so the four tests depend only on
                // block membership; a node on several edges can be filled more than once, and the
                // last call wins.
                for (int j = 1; j < result.GetLength(1); j++)
                {
                    // Outside node at [i,j] with an inside node after it along the first index;
                    // the node beyond the outside one is [i-1,j], or none when i is 0.
                    if (!result[i, j].IsWithinValidArea && result[i + 1, j].IsWithinValidArea)
                    {
                        if ((i - 1) >= 0)//i的左侧边界
                        {
                            CalcEageNodeGasP(result[i + 1, j], result[i, j], result[i - 1, j], pAreaFeature, pArrayRelatedGeoCells, pFeature.ShapeCopy, result);
                        }
                        else
                        {
                            CalcEageNodeGasP(result[i + 1, j], result[i, j], null, pAreaFeature, pArrayRelatedGeoCells, pFeature.ShapeCopy, result);//处理边界情况2
                        }
                    }
                    // Inside node with an outside node before it along the second index; the
                    // second outside node is [i,j-2] when that index exists.
                    if (result[i, j].IsWithinValidArea && !result[i, j - 1].IsWithinValidArea)
                    {
                        if ((j - 2) >= 0)//j的下侧边界
                        {
                            CalcEageNodeGasP(result[i, j], result[i, j - 1], result[i, j - 2], pAreaFeature, pArrayRelatedGeoCells, pFeature.ShapeCopy, result);
                        }
                        else
                        {
                            CalcEageNodeGasP(result[i, j], result[i, j - 1], null, pAreaFeature, pArrayRelatedGeoCells, pFeature.ShapeCopy, result);//处理边界情况3
                        }
                    }
                    // Inside node with an outside node after it along the first index; the second
                    // outside node is [i+2,j] only when i+2 is still inside the array.
                    if (result[i, j].IsWithinValidArea && !result[i + 1, j].IsWithinValidArea)
                    {
                        if ((i + 2) < result.GetLength(0))//i的右侧边界
                        {
                            CalcEageNodeGasP(result[i, j], result[i + 1, j], result[i + 2, j], pAreaFeature, pArrayRelatedGeoCells, pFeature.ShapeCopy, result);
                        }
                        else
                        {
                            CalcEageNodeGasP(result[i, j], result[i + 1, j], null, pAreaFeature, pArrayRelatedGeoCells, pFeature.ShapeCopy, result);//处理边界情况
                        }
                    }
                    // Outside node at [i,j] with an inside node before it along the second index;
                    // the node beyond is [i,j+1] when it exists.
                    if (!result[i, j].IsWithinValidArea && result[i, j - 1].IsWithinValidArea)
                    {
                        if ((j + 1) < result.GetLength(1))//j的上侧边界
                        {
                            CalcEageNodeGasP(result[i, j - 1], result[i, j], result[i, j + 1], pAreaFeature, pArrayRelatedGeoCells, pFeature.ShapeCopy, result);
                        }
                        else
                        {
                            CalcEageNodeGasP(result[i, j - 1], result[i, j], null, pAreaFeature, pArrayRelatedGeoCells, pFeature.ShapeCopy, result);
                        }
                    }
                }
            }

            #region 顶点小正方体
            // Blue 4-point marker used to draw each node filled by the gap pass below.
            ISymbol pSymbol = new SimpleMarkerSymbolClass();
            ISimpleMarkerSymbol pSimpleMarkerSymbol = pSymbol as ISimpleMarkerSymbol;
            pSimpleMarkerSymbol.Size = 4;
            IRgbColor pColor = new RgbColorClass();
            pColor.Blue = 255;
            pColor.Green = 0;
            pColor.Red = 0;
            pSimpleMarkerSymbol.Color = pColor;
            #endregion


            //生成完线之后，中间的空缺补齐
            for (int i = 0; i < result.GetLength(0) - 1; i++)
            {
                // Each 2×2 cell with exactly three valid corners gets the fourth by assuming a
                // plane: missing = sum of its two cell neighbours minus the opposite corner; nodes
                // filled here count as valid for cells scanned later.
                for (int j = 0; j < result.GetLength(1) - 1; j++)
                {
                    if (result[i, j].IsValid && result[i, j + 1].IsValid
                        && result[i + 1, j].IsValid && !result[i + 1, j + 1].IsValid)
                    {
                        double dDistance = GAPCommonUtil.GetTwoPointDistance(result[i, j + 1].esriPoint, result[i + 1, j].esriPoint);
                        // Example: [i,j]=10, [i,j+1]=12, [i+1,j]=14 give dAve 13 and [i+1,j+1] =
                        // (13−10)·2+10 = 16, which is 12+14−10; dDistance is not used.
                        double dAve = (result[i, j + 1].Value - result[i + 1, j].Value) / 2 + result[i + 1, j].Value;
                        result[i + 1, j + 1].Value = (dAve - result[i, j].Value)
                            * 2 + result[i, j].Value;
                        result[i + 1, j + 1].IsValid = true;
                        MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, result[i + 1, j + 1].esriPoint, pSymbol);
                    }
                    else if (!result[i, j].IsValid && result[i, j + 1].IsValid
                        && result[i + 1, j].IsValid && result[i + 1, j + 1].IsValid)
                    {
                        double dDistance = GAPCommonUtil.GetTwoPointDistance(result[i, j + 1].esriPoint, result[i + 1, j].esriPoint);
                        // Fills [i,j] from its neighbours [i,j+1] and [i+1,j] minus the opposite
                        // corner [i+1,j+1].
                        double dAve = (result[i, j + 1].Value - result[i + 1, j].Value) / 2 + result[i + 1, j].Value;
                        result[i, j].Value = (dAve - result[i + 1, j + 1].Value)
                            * 2 + result[i + 1, j + 1].Value;
                        result[i, j].IsValid = true;
                        MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, result[i, j].esriPoint, pSymbol);
                    }
                    else if (result[i, j].IsValid && !result[i, j + 1].IsValid
                        && result[i + 1, j].IsValid && result[i + 1, j + 1].IsValid)
                    {
                        double dDistance = GAPCommonUtil.GetTwoPointDistance(result[i, j].esriPoint, result[i + 1, j + 1].esriPoint);
                        // Fills [i,j+1] as [i,j] + [i+1,j+1] − [i+1,j], using the other diagonal
                        // for the midpoint.
                        double dAve = (result[i + 1, j + 1].Value - result[i, j].Value) / 2 + result[i, j].Value;
                        result[i, j + 1].Value = (dAve - result[i + 1, j].Value)
                            * 2 + result[i + 1, j].Value;
                        result[i, j + 1].IsValid = true;
                        MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, result[i, j + 1].esriPoint, pSymbol);
                    }
                    else if (result[i, j].IsValid && result[i, j + 1].IsValid
                        && !result[i + 1, j].IsValid && result[i + 1, j + 1].IsValid)
                    {
                        double dDistance = GAPCommonUtil.GetTwoPointDistance(result[i, j].esriPoint, result[i + 1, j + 1].esriPoint);
                        // Fills [i+1,j] as [i,j] + [i+1,j+1] − [i,j+1].
                        double dAve = (result[i + 1, j + 1].Value - result[i, j].Value) / 2 + result[i, j].Value;
                        result[i + 1, j].Value = (dAve - result[i, j + 1].Value)
                            * 2 + result[i, j + 1].Value;
                        result[i + 1, j].IsValid = true;
                        MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, result[i + 1, j].esriPoint, pSymbol);
                    }
                }
            }


            // The filled grid becomes the shared grid read by GridDataNodeValueInfoArray and
            // UniteLstGridDataNodeValueInfo.
            m_pGridDataNodeValueInfo = result;

            return result;
        }

        /// <summary>
        /// 计算边缘点处的瓦斯值
        /// </summary>
        private void CalcEageNodeGasP(IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo HaveP
            , IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo NoP
            , IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo NoP2
            , IFeature pGeoCellFeature, IArray pArryCurrentGeoCellRelatedGeoCell
            , IGeometry pPgMineBorder, IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo[,] pSrcArrayPInfo)
        {
            //新的替代旧的
            IRelationalOperator pRO = NoP.esriPoint as IRelationalOperator;

            // HaveP is a valid node inside the block, NoP is its outside neighbour and NoP2 is the
            // next node beyond NoP or null; values are written into these node objects, which are
            // the array entries themselves.
            ISymbol pSymbol = new SimpleMarkerSymbolClass();
            ISimpleMarkerSymbol pSimpleMarkerSymbol = pSymbol as ISimpleMarkerSymbol;
            pSimpleMarkerSymbol.Size = 4;
            IRgbColor pColor = new RgbColorClass();
            pColor.Blue = 255;
            pColor.Green = 0;
            pColor.Red = 0;
            pSimpleMarkerSymbol.Color = pColor;

            // A NoP inside the mine forecast boundary is forecast directly with the first related
            // block that contains it; if no related block contains it, NoP keeps its current value
            // and flag.
            if (pRO.Within(pPgMineBorder))//位于预测边界内部
            {

                for (int i = 0; i < pArryCurrentGeoCellRelatedGeoCell.Count; i++)
                {
                    IFeature pFeature = pArryCurrentGeoCellRelatedGeoCell.get_Element(i) as IFeature;
                    if (pRO.Within(pFeature.ShapeCopy))
                    {
                        MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, NoP.esriPoint, pSymbol);
                        // The depth stored during sampling is reused, and the neighbour block's
                        // OID is passed instead of the current block's.
                        NoP.Value = m_pPointGasValueForecast.GetPointGasValue(pFeature.OID, NoP.Depth, NoP.esriPoint, m_pIsoLineBuildInitInfo.EnumGasValueType
                            , m_pIsoLineBuildInitInfo.EnumGasValueForecastMethod, m_pIsoLineBuildInitInfo.EnumGAPGasValueForecastState);
                        NoP.IsValid = true;
                        break;
                    }
                }//在相关的自然块中查找当前的求值点
                // NoP2 is forecast the same way when inside the boundary; otherwise it is
                // extrapolated one more step along HaveP→NoP.
                if (NoP2 != null)
                {
                    IRelationalOperator pRO2 = NoP2.esriPoint as IRelationalOperator;
                    if (pRO2.Within(pPgMineBorder))//位于预测边界内部
                    {
                        for (int i = 0; i < pArryCurrentGeoCellRelatedGeoCell.Count; i++)
                        {
                            IFeature pFeature = pArryCurrentGeoCellRelatedGeoCell.get_Element(i) as IFeature;
                            if (pRO2.Within(pFeature.ShapeCopy))
                            {
                                NoP2.Value = m_pPointGasValueForecast.GetPointGasValue(pFeature.OID, NoP2.Depth, NoP2.esriPoint, m_pIsoLineBuildInitInfo.EnumGasValueType
                                    , m_pIsoLineBuildInitInfo.EnumGasValueForecastMethod, m_pIsoLineBuildInitInfo.EnumGAPGasValueForecastState);
                                NoP2.IsValid = true;
                                break;
                            }
                        }//在相关的自然块中查找当前的求值点                      
                    }
                    else
                    {
                        // Example: HaveP 1.0 and NoP 1.4 give NoP2 = (1.4−1.0)·2+1.0 = 1.8.
                        NoP2.Value = (NoP.Value - HaveP.Value) * 2 + HaveP.Value;
                        NoP2.IsValid = true;
                    }//NoP2不在边界内
                    // NoP2 is drawn whichever way it got its value.
                    MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, NoP2.esriPoint, pSymbol);
                }//NoP2不为null

            }//新点在边界内部
            else//位于预测边界外部
            {
                //根据之前的点，与预测边界相交的点求值
                IPolyline pLine = new PolylineClass();
                // The segment runs from the outside node back to the inside one; its length is one
                // grid step, kept as DistanceBigger.
                pLine.FromPoint = NoP.esriPoint;
                pLine.ToPoint = HaveP.esriPoint;
                double DistanceBigger = pLine.Length;//搜索过的点线长度

                ITopologicalOperator pPO = pPgMineBorder as ITopologicalOperator;
                // The boundary of the forecast polygon is intersected with the segment to find
                // where the data stops.
                IPolyline pLineBorder = pPO.Boundary as IPolyline;//预测边界

                pPO = pLine as ITopologicalOperator;

                ISymbol pSymbolLine1 = new SimpleLineSymbolClass();
                ILineSymbol pLineSymbol = pSymbolLine1 as ILineSymbol;
                IRgbColor pColorLine = new RgbColorClass();
                pColorLine.Red = 255;
                pColorLine.Blue = 0;
                pColorLine.Green = 0;
                pLineSymbol.Color = pColorLine;
                // Red debug drawing of the search segment and of the whole forecast boundary.
                MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, pLine, pSymbolLine1);
                MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, pLineBorder, pSymbolLine1);

                // Zero-dimension intersection yields the crossing points; null or empty means the
                // segment does not cross the boundary.
                IPointCollection pPC = pPO.Intersect(pLineBorder, esriGeometryDimension.esriGeometry0Dimension) as IPointCollection;
                if (pPC == null || pPC.PointCount == 0)//未与预测边界有交点
                {
                    // Equal D1 means the pair differs only in the second index; the node one step
                    // lower than HaveP in that index is used for linear extrapolation if it exists
                    // and is valid.
                    if (NoP.D1 == HaveP.D1)//纵向点对
                    {
                        //前一列是否存在
                        if (HaveP.D2 - 1 >= 0 && pSrcArrayPInfo[(int)NoP.D1, (int)HaveP.D2 - 1] != null && pSrcArrayPInfo[(int)NoP.D1, (int)HaveP.D2 - 1].IsValid)
                        {
                            // The division by and multiplication with pLine.Length cancel, so this
                            // is 2·HaveP − previous; example: previous 8 and HaveP 10 give 12.
                            NoP.Value = (HaveP.Value - pSrcArrayPInfo[(int)NoP.D1, (int)HaveP.D2 - 1].Value) / pLine.Length * 2 * pLine.Length + pSrcArrayPInfo[(int)NoP.D1, (int)HaveP.D2 - 1].Value;
                            NoP.IsValid = true;
                        }

                    }
                    else //横向点对
                    {
                        // For pairs that differ only in the first index, the node one step lower
                        // than HaveP in that index is used the same way; pairs with neither index
                        // equal are left unchanged.
                        if (NoP.D2 == HaveP.D2)
                        {
                            //前一行是否存在
                            if (HaveP.D1 - 1 >= 0 && pSrcArrayPInfo[(int)HaveP.D1 - 1, (int)NoP.D2] != null && pSrcArrayPInfo[(int)HaveP.D1 - 1, (int)NoP.D2].IsValid)
                            {
                                NoP.Value = (HaveP.Value - pSrcArrayPInfo[(int)HaveP.D1 - 1, (int)NoP.D2].Value) / pLine.Length * 2 * pLine.Length + pSrcArrayPInfo[(int)HaveP.D1 - 1, (int)NoP.D2].Value;
                                NoP.IsValid = true;
                            }
                        }
                    }
                }
                else
                {
                    //有交点

                    IPoint pIntersectPoint = pPC.get_Point(0);
                    //查找交点处的瓦斯含量值
                    double HaveDepth = SpatialOpUtil.GetPointDepth(pIntersectPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);
                    // The boundary crossing is forecast with the current block's OID and a depth
                    // read from the bedrock and coal seam rasters at that point.
                    double NoPValue = m_pPointGasValueForecast.GetPointGasValue(pGeoCellFeature.OID, HaveDepth, pIntersectPoint, m_pIsoLineBuildInitInfo.EnumGasValueType
                            , m_pIsoLineBuildInitInfo.EnumGasValueForecastMethod, m_pIsoLineBuildInitInfo.EnumGAPGasValueForecastState);

                    // The segment is shortened to run from the crossing to HaveP, so its length is
                    // now the distance over which the value changes from HaveP to the boundary
                    // value.
                    pLine.FromPoint = pIntersectPoint;
                    pLine.ToPoint = HaveP.esriPoint;

                    MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, NoP.esriPoint, pSymbol);
                    // The HaveP→boundary gradient is extended over a full grid step. Example:
                    // HaveP 1.0, boundary 1.3 at 20 m, step 50 → 1.0 + 0.3/20·50 = 1.75.
                    NoP.Value = (NoPValue - HaveP.Value) / pLine.Length * DistanceBigger + HaveP.Value;
                    NoP.IsValid = true;
                    // A NoP2 that already has a value is kept; otherwise it gets the same gradient
                    // over two steps, 2.5 in the example above.
                    if (NoP2 != null && !NoP2.IsValid)//NoP2不为null，而且无值
                    {
                        MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, NoP2.esriPoint, pSymbol);
                        NoP2.Value = (NoPValue - HaveP.Value) / pLine.Length * 2 * DistanceBigger + HaveP.Value;
                        NoP2.IsValid = true;
                    }

                }

            }
        }



        #endregion

        /// <summary>
        /// 保存等值线构建结果到指定的图层
        /// </summary>
        /// <param name="slistIsoLineRsltInfo">等值线生成返回结果列表</param>
        private void SaveIsoLineToFeatureLayer(SortedList<double, List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo>> slistIsoLineRsltInfo)
        {
            // Each list holds all line pieces for one isoline value; every piece becomes its own
            // feature.
            using (IEnumerator<List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo>> pEnumerator = slistIsoLineRsltInfo.Values.GetEnumerator())
            {
                while (pEnumerator.MoveNext())
                {
                    List<IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo> lstResultInfo = pEnumerator.Current;
                    for (int i = 0; i < lstResultInfo.Count; i++)
                    {

                        IXVOTEC.TELVOZO.IsolineBuilder.IsolineResultInfo pIsolineResultInfo = lstResultInfo[i];

                        // New features are created in the output layer; this method runs inside
                        // the edit-session delegate after the user's old features are deleted.
                        IFeature pNewIsoLIneFeature = m_pIsoLineFeatureLayer.FeatureClass.CreateFeature();

                        // The USERID field ties the line to the login ID so the next save can
                        // delete it.
                        pNewIsoLIneFeature.set_Value(pNewIsoLIneFeature.Fields.FindField("USERID"), m_UserLoginID);//设置工作空间ID

                        // The value is rounded to two decimals through a formatted string, e.g.
                        // 1.2345 → "1.23" → 1.23; both conversions use the current culture.
                        string strIsoValue = pIsolineResultInfo.IsoValue.ToString("0.00");
                        pNewIsoLIneFeature.set_Value(pNewIsoLIneFeature.Fields.FindField("VALUE"), Convert.ToDouble(strIsoValue));

                        pNewIsoLIneFeature.Shape = pIsolineResultInfo.ResultLine;
                        // Store writes the feature with the shape and both field values set above.
                        pNewIsoLIneFeature.Store();
                    }
                }
            }
        }

        /// <summary>
        /// 计算保护层密化后的点
        /// </summary>
        /// <returns>保护层密化的结果点</returns>
        private List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo> CalProtectedCoalSeamDensifyPoints()
        { 
            // Every vertex of every protected area from the forecaster becomes a node carrying
            // that area's gas pressure.
            List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo> pSourceValidNodes = new List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo>();
            for (int i = 0; i < m_pPointGasValueForecast.lstProtectedAreaResultInfo.Count; i++)
            {
                ProtectedAreaResultInfo protectedAreaResultInfo = m_pPointGasValueForecast.lstProtectedAreaResultInfo[i];

                IClone pProtectedPolyonClone = protectedAreaResultInfo.ProtectedArea as IClone;
                // The polygon is cloned first so that densifying does not change the
                // protected-area geometry held by the forecaster.
                IPolygon protectedPolygon = pProtectedPolyonClone.Clone() as IPolygon;
                // Vertices are added so that no segment is longer than 30 map units, which spreads
                // the fixed pressure along the whole outline.
                protectedPolygon.Densify(30, 0);
                IPointCollection pPC = protectedPolygon as IPointCollection;
                for (int j = 0; j < pPC.PointCount; j++)
                {
                    IPoint pPoint = pPC.get_Point(j);
                    // The last flag marks the node as valid so the isoline creator treats it as a
                    // data point.
                    IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo pNodeinfo = new IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo(pPoint.X, pPoint.Y, protectedAreaResultInfo.GasPressure, true);
                    pSourceValidNodes.Add(pNodeinfo);
                }

            }
            return pSourceValidNodes;
        }

        /// <summary>
        /// 合并计算的结果
        /// </summary>
        /// <returns>合并后的结果</returns>
        private List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo> UniteLstGridDataNodeValueInfo(List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo> lstProtectedAreaNodeInfo)
        {
            // Only grid nodes that are valid and not NaN are kept; nodes outside the block that
            // were never filled are left out.
            List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo> result = new List<IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo>();
            for (int i = 0; i < m_pGridDataNodeValueInfo.GetLength(0); i++)
            {
                for (int j = 0; j < m_pGridDataNodeValueInfo.GetLength(1); j++)
                {
                    IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo pNodeInfo = m_pGridDataNodeValueInfo[i, j];
                    // Every array slot is read here, so this runs after
                    // CreateGridDataNodeValueInfo has filled the grid of the current block.
                    if (pNodeInfo.IsValid && !double.IsNaN(pNodeInfo.Value))
                    {
                        result.Add(pNodeInfo);
                    }
                }

            }

            // Protected-area points are appended after the grid nodes; points at the same location
            // as a grid node are not merged.
            for (int i = 0; i < lstProtectedAreaNodeInfo.Count; i++)
            {
                result.Add(lstProtectedAreaNodeInfo[i]);
            }
            // The merged list is also stored, so BuildGeoCellIsoLine uses it instead of the grid
            // array.
            m_lstSrcGridDataNodeValueInfo = result;
            return result;
        }

        /// <summary>
        /// 计算某一个值
        /// </summary>
        /// <param name="XPos">值所在的X坐标</param>
        /// <param name="YPos">值所在的Y坐标</param>
        public IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo CalcNodeValue(double XPos, double YPos)
        {
            // Forecasts the value at any X,Y, using the block stored by the last
            // BuildGeoCellIsoLine call; before that call m_pAreaFeature is null.
            IPoint p = new PointClass();
            p.X = XPos;
            p.Y = YPos;
            // This overload takes no depth argument, unlike the grid and edge passes, which pass
            // the sampled depth.
            double dValue = m_pPointGasValueForecast.GetPointGasValue(m_pAreaFeature.OID, p, m_pIsoLineBuildInitInfo.EnumGasValueType
                , m_pIsoLineBuildInitInfo.EnumGasValueForecastMethod, m_pIsoLineBuildInitInfo.EnumGAPGasValueForecastState);
            IXVOTEC.TELVOZO.IsolineBuilder.IsoNodeValueBaseInfo nodeValueInfo = new IXVOTEC.TELVOZO.IsolineBuilder.GridDataNodeValueInfo(XPos, YPos, dValue);
            return nodeValueInfo;
        }
        /// <summary>
        /// 显示Hook类的值点

        /// </summary>
        public void DrawPoint(double XPos, double YPos)
        {
            // Marks a value point with a red 5-point marker on the map's active view.
            IPoint pPoint = new PointClass();
            pPoint.PutCoords(XPos, YPos);

            ISimpleMarkerSymbol pSymbol = new SimpleMarkerSymbolClass();
            pSymbol.Size = 5;
            IRgbColor pRgbColor = new RgbColorClass();
            pRgbColor.Red = 255;
            pRgbColor.Green = 0;
            pRgbColor.Blue = 0;
            pSymbol.Color = pRgbColor;

            // The marker is drawn through MapLayerManagerLib on the map cast to IActiveView.
            MapLayerManagerLib.MapLayerAOUtil.DrawGraphic(m_pMap as IActiveView, pPoint, pSymbol as ISymbol);
        }
        /// <summary>
        /// 显示文本
        /// </summary>
        public void DrawText(string text, double XPOS, double YPOS)
        {
            // Adds a text element at the given coordinates to the map's graphics container.
            ITextElement pElement = new TextElementClass();
            pElement.Text = text;
            IElement pEle = pElement as IElement;
            IPoint pGeometry = new PointClass();
            pGeometry.PutCoords(XPOS, YPOS);
            pEle.Geometry = pGeometry as IGeometry;
            IActiveView pGraphAcView = m_pMap as IActiveView;
            // The element is added at index 0 and no refresh is made in this method.
            pGraphAcView.GraphicsContainer.AddElement(pElement as IElement, 0);
        }
    }


}
