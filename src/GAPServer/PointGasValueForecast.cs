/*
 * Forecasts gas pressure or gas content at a map point for one mine and coal seam, working from
 * ArcGIS map layers. The constructor first finds the geocell, forecast-point, tectonic,
 * mine-border and pump-area layers and two rasters by names built from the seam code. It then
 * sorts the seam by how many reliable forecast points it has and where they lie, and builds either
 * one shared depth model or a per-geocell dictionary of models tied together by key points taken
 * from tectonic line ends. Each query turns the point into a depth from the two rasters and reads
 * a base value from the chosen model. It converts between pressure and content by closed formulas
 * or a bisection search, and then lowers the value for pump areas or protected areas according to
 * the requested state. Pump and protected-area data are loaded only in the constructor, so a query
 * state needs the matching data to have been prepared there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using IXVOTEC.TELVOZO.MapLayerManagerLib;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.ZipName;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// Holds the layers and precomputed depth models for one mine and seam. An instance is built
    /// once and then queried per point through the public GetPointGasValue overloads, none of which
    /// calls the build steps again.
    /// </summary>
    public class PointGasValueForecast
    {
        #region

        /// <summary>
        /// Method fixed at construction. It decides the where clause used to pick forecast points
        /// and which regolith value the no-point case uses; a per-call method passed to
        /// GetPointGasValue can differ from it.
        /// </summary>
        private EnumGasValueForecastMethod m_pEnumGasValueForecastMethod;
        /// <summary>
        /// Set once by IntiAllGeoCellCalculateData. It selects which model the private depth lookup
        /// reads and what IsNeedInputGeoCell reports.
        /// </summary>
        private enumFParaPointCountGasPType m_enumFParaPointCountGasPType;

        /// <summary>
        /// Supplies the regolith pressure, regolith content and regolith depth for the no-point
        /// case, and is handed to every GeoCellMAndFParaPoints built here.
        /// </summary>
        GAPForecastRuleSettingInfo m_pGAPForecastRuleSettingInfo = null;
        PointGasValueForecastInitInfo m_pPointGasValueForecastInitInfo = null;
        /// <summary>
        /// Averaged coal parameters read from the forecast-point layer; every pressure/content
        /// conversion and every pump-area record reads from this object.
        /// </summary>
        GAPParamAvgValueInfo m_pGAPParamAvgValueInfo = null;
        /// <summary>
        /// Only its GroundTemperature is read in this class, inside the coal-sample conversion.
        /// </summary>
        GAPCoalSeamParamInfo m_pGAPCoalSeamParamInfo = null;

        IMap m_pMap = null;

        string m_CoalSeamCode = "";
        string m_MineCode = "";

        IActiveView m_pActiveView = null;
        IFeatureLayer m_pForecastParaPointFeatuerLayer = null;
        IFeatureLayer m_pGeoCellFeatureLayer = null;
        IFeatureLayer m_pTectonicFeatureLayer = null;
        IFeatureLayer m_pPumpAreaFeatureLayer = null;

        /// <summary>
        /// Paired with the seam raster in every SpatialOpUtil.GetPointDepth call to turn a planar
        /// point into a depth.
        /// </summary>
        IRasterLayer m_pGroundRasterLayer = null;
        IRasterLayer m_pCoalSeamRasterLayer = null;

        bool m_IsInputEfflorescentZone = false;
        /// <summary>
        /// Mine-border polygons: the first feature bounds the key points, and the CoalBoreHoleBound
        /// feature bounds the forecast points in the single-geocell case.
        /// </summary>
        IFeatureLayer m_pPgMineBorederFeatureLayer = null;

        /// <summary>
        /// Key points keyed by their own Index, filled by GetAllKeyPoints; the same dictionary
        /// instance is passed to every per-cell model.
        /// </summary>
        private Dictionary<int, GAPKeyPointInfo> m_DicKeyPoints = null;
        /// <summary>
        /// Per-geocell models keyed by geocell OID; built only in the MultiPointsNotInSameGeoCell
        /// case and null otherwise.
        /// </summary>
        private Dictionary<int, GeoCellMAndFParaPoints> m_DicGeoCellMAndFParaPoints = null;

        /// <summary>
        /// One record per pump-area feature; filled only when the constructor state is
        /// PumpDescendAffect or CoalBedBothEffects.
        /// </summary>
        private List<GasPumpStatisticalInfo> m_lstGasPumpStatisticalInfo = null;
        /// <summary>
        /// The single model used for both OneFPPoint and MultiPointsInSameGeoCell; not assigned in
        /// the other two cases.
        /// </summary>
        private GeoCellMAndFParaPoints m_pPublicGeoCellMAndFParaPoints = null;

        private ProtectedCoalSeamBoundCalc m_pProtectedCoalSeamBoundCalc = null;
        /// <summary>
        /// Protected areas with their pressures, filled only when the constructor state is
        /// CoalBedExploitAffect or CoalBedBothEffects; GetProtecedAreaGasP scans it.
        /// </summary>
        private List<ProtectedAreaResultInfo> m_lstProtectedAreaResultInfo = null;

        /// <summary>
        /// Builds all models up front so that later per-point queries only do lookups. The order of
        /// steps matters: the layers, rule settings and method must be set before
        /// IntiAllGeoCellCalculateData reads them, and the average values must exist before the
        /// pump records are built.
        /// </summary>
        public PointGasValueForecast(IMap pMap, string MineCode, string CoalSeamCode, EnumGasValueForecastMethod pEnumGasValueForecastMethod, EnumGAPGasValueForecastState pEnumGAPGasValueForecastState)
        {
            try
            {
                m_pMap = pMap;
                m_pActiveView = pMap as IActiveView;
                m_CoalSeamCode = CoalSeamCode;
                m_MineCode = MineCode;


                // This overload uses default rule settings; the other constructor takes them from
                // the caller.
                m_pGAPForecastRuleSettingInfo = new GAPForecastRuleSettingInfo();

                m_pGAPCoalSeamParamInfo = new GAPCoalSeamParamInfo(MineCode, CoalSeamCode);


                m_pEnumGasValueForecastMethod = pEnumGasValueForecastMethod;


                // Layer names come from ZipClassName, using the seam code and geometry type, so
                // each seam reads its own geocell, forecast-point and tectonic layers.
                m_pGeoCellFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_GEOCELL, CoalSeamCode, EnumGeometryType.POLYGON));
                m_pForecastParaPointFeatuerLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_FP_POINT, CoalSeamCode, EnumGeometryType.POINT));
                m_pTectonicFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_TECTONIC, CoalSeamCode, EnumGeometryType.POLYLINE));
                

                m_pCoalSeamRasterLayer = MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_COALSEAM_TS, CoalSeamCode, EnumGeometryType.Dataset));
                // The ground raster name takes no seam code, so all seams share one ground
                // surface.
                m_pGroundRasterLayer = MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_GROUND_TS, EnumGeometryType.Dataset));

                m_pPgMineBorederFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_PGMINEBORDER, CoalSeamCode, EnumGeometryType.POLYGON));
                m_pPumpAreaFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_PUMPAREA, CoalSeamCode, EnumGeometryType.POLYGON));
                // Must be read before InitListGasPumpStatisticalInfo below, which hands this
                // object to each pump-area record.
                m_pGAPParamAvgValueInfo = GAPParamAvgValueInfo.GetGAPParamAvgValueInfo(m_pForecastParaPointFeatuerLayer);


                // Classifies the seam and builds the depth model(s); everything it reads has been
                // set by the lines above.
                m_enumFParaPointCountGasPType = IntiAllGeoCellCalculateData();

           

                // Pump records are built only for the two pump-related states; queries in those
                // states later walk this list.
                if (pEnumGAPGasValueForecastState == EnumGAPGasValueForecastState.PumpDescendAffect || pEnumGAPGasValueForecastState == EnumGAPGasValueForecastState.CoalBedBothEffects)
                {
                    InitListGasPumpStatisticalInfo();
                }

                if (pEnumGAPGasValueForecastState == EnumGAPGasValueForecastState.CoalBedExploitAffect || pEnumGAPGasValueForecastState == EnumGAPGasValueForecastState.CoalBedBothEffects)
                {
                    // Receives this instance after the models are already built, so anything it
                    // asks of this object sees a finished classification.
                    m_pProtectedCoalSeamBoundCalc = new ProtectedCoalSeamBoundCalc(this.m_pMap, this);
                    m_lstProtectedAreaResultInfo = m_pProtectedCoalSeamBoundCalc.GetProtectedAreasOfCurCoalSeam(this.m_MineCode, this.m_CoalSeamCode);
                }

            }
            catch (System.Exception ex)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }


        /// <summary>
        /// Same build sequence as the other constructor, except that the rule settings come from
        /// the caller; a change to one constructor has to be repeated in the other to keep them in
        /// step.
        /// </summary>
        public PointGasValueForecast(IMap pMap, string MineCode, string CoalSeamCode, GAPForecastRuleSettingInfo pGAPForecastRuleSettingInfo, EnumGasValueForecastMethod pEnumGasValueForecastMethod, EnumGAPGasValueForecastState pEnumGAPGasValueForecastState)
        {
            try
            {
                m_pMap = pMap;
                m_pActiveView = pMap as IActiveView;
                m_CoalSeamCode = CoalSeamCode;
                m_MineCode = MineCode;


                // Kept by reference, so later changes the caller makes to this object reach the
                // regolith values and any per-cell model that reads them.
                m_pGAPForecastRuleSettingInfo = pGAPForecastRuleSettingInfo;

                m_pGAPCoalSeamParamInfo = new GAPCoalSeamParamInfo(MineCode, CoalSeamCode);


                m_pEnumGasValueForecastMethod = pEnumGasValueForecastMethod;


                m_pGeoCellFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_GEOCELL, CoalSeamCode, EnumGeometryType.POLYGON));
                m_pForecastParaPointFeatuerLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_FP_POINT, CoalSeamCode, EnumGeometryType.POINT));
                m_pTectonicFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_TECTONIC, CoalSeamCode, EnumGeometryType.POLYLINE));


                m_pCoalSeamRasterLayer = MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_COALSEAM_TS, CoalSeamCode, EnumGeometryType.Dataset));
                m_pGroundRasterLayer = MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_GROUND_TS, EnumGeometryType.Dataset));

                m_pPgMineBorederFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_PGMINEBORDER, CoalSeamCode, EnumGeometryType.POLYGON));
                m_pPumpAreaFeatureLayer = MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap, ZipClassName.GetLayerFullName(EnumLayerName.MAP_LAYER_PUMPAREA, CoalSeamCode, EnumGeometryType.POLYGON));
                m_pGAPParamAvgValueInfo = GAPParamAvgValueInfo.GetGAPParamAvgValueInfo(m_pForecastParaPointFeatuerLayer);


                m_enumFParaPointCountGasPType = IntiAllGeoCellCalculateData();



                if (pEnumGAPGasValueForecastState == EnumGAPGasValueForecastState.PumpDescendAffect || pEnumGAPGasValueForecastState == EnumGAPGasValueForecastState.CoalBedBothEffects)
                {
                    InitListGasPumpStatisticalInfo();
                }

                if (pEnumGAPGasValueForecastState == EnumGAPGasValueForecastState.CoalBedExploitAffect || pEnumGAPGasValueForecastState == EnumGAPGasValueForecastState.CoalBedBothEffects)
                {
                    m_pProtectedCoalSeamBoundCalc = new ProtectedCoalSeamBoundCalc(this.m_pMap, this);
                    m_lstProtectedAreaResultInfo = m_pProtectedCoalSeamBoundCalc.GetProtectedAreasOfCurCoalSeam(this.m_MineCode, this.m_CoalSeamCode);
                }

            }
            catch (System.Exception ex)
            {
                throw;
            }



        }

        /// <summary>
        /// Entry point that takes all inputs from one info object: it stores the object, builds a
        /// planar point from XPos and YPos, and passes on the geocell OID, value type, method and
        /// state.
        /// </summary>
        public double GetPointGasValue(PointGasValueForecastInitInfo pPointGasValueForecastInitInfo)
        {
            m_pPointGasValueForecastInitInfo = pPointGasValueForecastInitInfo;
            IPoint pPoint = new ESRI.ArcGIS.Geometry.PointClass();
            // Only X and Y are set; the next overload takes the depth from the rasters rather than
            // from the point.
            pPoint.PutCoords(pPointGasValueForecastInitInfo.XPos, pPointGasValueForecastInitInfo.YPos);
            return GetPointGasValue(pPointGasValueForecastInitInfo.GeoCellFeatureOID,
                                    pPoint,
                                    pPointGasValueForecastInitInfo.EnumGasValueType,
                                    pPointGasValueForecastInitInfo.EnumGasValueForecastMethod,
                                    pPointGasValueForecastInitInfo.EnumGAPGasValueForecastState);
        }

        /// <summary>
        /// Core query. It takes a base value from the private depth lookup and then adjusts it by
        /// state: PumpDescendAffect subtracts the pump area's drop, CoalBedExploitAffect replaces
        /// the value with a protected-area pressure, and CoalBedBothEffects returns the lower of
        /// the two. The pump states need m_lstGasPumpStatisticalInfo, and the exploit states need
        /// m_lstProtectedAreaResultInfo, so the constructor must have been given a state that loads
        /// them. Any combination not listed returns 0.
        /// </summary>
        public double GetPointGasValue(int intGeoCellOID, double dblPointDepth, IPoint pPoint,EnumGasValueType pEnumGasValueType, EnumGasValueForecastMethod pEnumGasValueForecastMethod, EnumGAPGasValueForecastState pEnumGAPGasValueForecastState)
        {

             // The outer switch picks the kind of result (pressure or content), the middle one the
             // method, and the inner one the state.
             switch (pEnumGasValueType)
             {
                case EnumGasValueType.GasP:
                     switch (pEnumGasValueForecastMethod)
                     {
                         // With this method the base value from the depth lookup is already a
                         // pressure, so no conversion is needed.
                         case EnumGasValueForecastMethod.IsoLineMoveHeightAffect:
                             switch (pEnumGAPGasValueForecastState)
                             {
                                 case EnumGAPGasValueForecastState.OriginalCoalBed:
                                     return GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                 case EnumGAPGasValueForecastState.PumpDescendAffect:
                                     {
                                         // Gives null when the point lies within no pump area, in
                                         // which case the unreduced base value is returned.
                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             return GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                         }
                                         else
                                         {
                                             // Example: a base pressure of 2.0 with a
                                             // PumpDescendGasP of 0.5 returns 1.5.
                                             return GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod) - pGasPumpStatisticalInfo.PumpDescendGasP;
                                         }
                                     }
                                 case EnumGAPGasValueForecastState.CoalBedExploitAffect:
                                     {
                                         double dblProtectedGasP = 0;
                                         // On true, the protected-area pressure replaces the
                                         // depth-based value entirely rather than being subtracted
                                         // from it.
                                         if (GetProtecedAreaGasP(pPoint, out dblProtectedGasP))
                                         {
                                             return dblProtectedGasP;
                                         }
                                         else
                                         {
                                             return GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                         }
                                     }
                                 // Both effects return the smaller value. Example: a base of 2.0
                                 // and a pump drop of 0.5 give 1.5; if the point also lies in a
                                 // protected area at 0.8 the result is 0.8, and if it lies in none
                                 // the comparison is 1.5 against 2.0, which returns 1.5.
                                 case EnumGAPGasValueForecastState.CoalBedBothEffects:
                                     {

                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         double dblPumpAreaGasP = 0;
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             dblPumpAreaGasP = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                         }
                                         else
                                         {
                                             dblPumpAreaGasP = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod) - pGasPumpStatisticalInfo.PumpDescendGasP;
                                         }

                                         double dblProtectedGasP = 0;
                                         bool blnIsProtectedArea = GetProtecedAreaGasP(pPoint, out dblProtectedGasP);
                                         if (!blnIsProtectedArea)
                                         {
                                             // Outside every protected area the comparison value
                                             // falls back to the unreduced base, so only the pump
                                             // reduction can lower the result.
                                             dblProtectedGasP = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                         }

                                         if (dblPumpAreaGasP > dblProtectedGasP)
                                         {
                                             return dblProtectedGasP;
                                         }
                                         else
                                         {
                                             return dblPumpAreaGasP;
                                         }

                                     }

                                 default:
                                     return 0;
                             }
                         // Here the depth lookup yields a content, which is converted to a
                         // pressure by the bisection in GetGasPFromCByAdsorbConstant; a result of
                         // 0 can also mean that the search found no pressure in its range.
                         case EnumGasValueForecastMethod.GasContentAdsorbConstant:
                             double dblGasC = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                             switch (pEnumGAPGasValueForecastState)
                             {
                                 case EnumGAPGasValueForecastState.OriginalCoalBed:
                                     return GetGasPFromCByAdsorbConstant(dblGasC);
                                 case EnumGAPGasValueForecastState.PumpDescendAffect:
                                     {
                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             return GetGasPFromCByAdsorbConstant(dblGasC);
                                         }
                                         else
                                         {
                                             // The pump's per-ton content is subtracted before the
                                             // conversion, so the reduction is applied on the
                                             // content scale and not on the pressure scale.
                                             dblGasC = dblGasC - pGasPumpStatisticalInfo.PumpGasContentIn1TCoal;
                                             return GetGasPFromCByAdsorbConstant(dblGasC);
                                         }
                                     }
                                 case EnumGAPGasValueForecastState.CoalBedExploitAffect:
                                     {
                                         double dblProtectedGasP = 0;
                                         if (GetProtecedAreaGasP(pPoint, out dblProtectedGasP))
                                         {
                                             return dblProtectedGasP;
                                         }
                                         else
                                         {
                                             return GetGasPFromCByAdsorbConstant(dblGasC);
                                         }
                                     }
                                 case EnumGAPGasValueForecastState.CoalBedBothEffects:
                                     {

                                         double dblPumpAreaGasP = 0;
                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             dblPumpAreaGasP = GetGasPFromCByAdsorbConstant(dblGasC);
                                         }
                                         else
                                         {
                                             // This reassigns dblGasC, so when the point is in a
                                             // pump area the fallback below also starts from the
                                             // reduced content.
                                             dblGasC = dblGasC - pGasPumpStatisticalInfo.PumpGasContentIn1TCoal;
                                             dblPumpAreaGasP = GetGasPFromCByAdsorbConstant(dblGasC);
                                         }

                                         double dblProtectedGasP = 0;
                                         bool blnIsProtectedArea = GetProtecedAreaGasP(pPoint, out dblProtectedGasP);
                                         if (!blnIsProtectedArea)
                                         {
                                             // Reached only when the point lies within no
                                             // protected area.
                                             dblProtectedGasP = GetGasPFromCByAdsorbConstant(dblGasC);
                                         }

                                         if (dblPumpAreaGasP > dblProtectedGasP)
                                         {
                                             return dblProtectedGasP;
                                         }
                                         else
                                         {
                                             return dblPumpAreaGasP;
                                         }


                                     }

                                 default:
                                     return 0;
                             }
                        
                        
                         // Only the two methods above produce a pressure; every other method
                         // returns 0 for GasP.
                         default:
                             return 0;
                     }
                    
                case EnumGasValueType.GasContent:
                     switch (pEnumGasValueForecastMethod)
                     {
                         // Here the depth lookup yields a content directly, and a protected-area
                         // pressure is converted to content before it is used.
                         case EnumGasValueForecastMethod.GasContentIsoLineMoveHeightAffect:
                             switch (pEnumGAPGasValueForecastState)
                             {
                                 case EnumGAPGasValueForecastState.OriginalCoalBed:
                                     return GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                 case EnumGAPGasValueForecastState.PumpDescendAffect:
                                     {
                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             return GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                         }
                                         else
                                         {
                                             return GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod) - pGasPumpStatisticalInfo.PumpGasContentIn1TCoal;
                                         }
                                     }
                                 case EnumGAPGasValueForecastState.CoalBedExploitAffect:
                                     {
                                         double dblProtectedGasP = 0;
                                         if (GetProtecedAreaGasP(pPoint, out dblProtectedGasP))
                                         {
                                             // Protected areas carry a pressure, so it is turned
                                             // into a content with the closed formula before being
                                             // returned.
                                             return this.GetGasCFromPByAdsorbConstant(dblProtectedGasP);
                                         }
                                         else
                                         {
                                             return GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                         }
                                     }
                                 // Both effects again return the lower value, now on the content
                                 // scale: the pump-reduced content against either the converted
                                 // protected pressure or the unreduced base content.
                                 case EnumGAPGasValueForecastState.CoalBedBothEffects:
                                     {

                                         double dblPumpAreaGasC = 0;
                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             dblPumpAreaGasC = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                         }
                                         else
                                         {
                                             dblPumpAreaGasC = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod) - pGasPumpStatisticalInfo.PumpGasContentIn1TCoal;
                                         }

                                         double dblProtectedGasC = 0;
                                         double dblProtectedGasP = 0;
                                         bool blnIsProtectedArea = GetProtecedAreaGasP(pPoint, out dblProtectedGasP);
                                         if (blnIsProtectedArea)
                                         {
                                             dblProtectedGasC = this.GetGasCFromPByAdsorbConstant(dblProtectedGasP);
                                         }
                                         else
                                         {
                                             dblProtectedGasC = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                                         }

                                         if (dblPumpAreaGasC > dblProtectedGasC)
                                         {
                                             return dblProtectedGasC;
                                         }
                                         else
                                         {
                                             return dblPumpAreaGasC;
                                         }

                                     }

                                 default:
                                     return 0;
                             }
                         // The depth lookup yields a pressure here; it is converted to content
                         // once, and any pump reduction is subtracted after the conversion.
                         case EnumGasValueForecastMethod.AdsorbConstant:
                             double dblGasP = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                             switch (pEnumGAPGasValueForecastState)
                             {
                                 case EnumGAPGasValueForecastState.OriginalCoalBed:
                                     return this.GetGasCFromPByAdsorbConstant(dblGasP);
                                 case EnumGAPGasValueForecastState.PumpDescendAffect:
                                     {
                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             return this.GetGasCFromPByAdsorbConstant(dblGasP);
                                         }
                                         else
                                         {
                                             // Example: a converted content of 12 with a
                                             // PumpGasContentIn1TCoal of 3 returns 9.
                                             return this.GetGasCFromPByAdsorbConstant(dblGasP) - pGasPumpStatisticalInfo.PumpGasContentIn1TCoal;
                                         }
                                     }
                                 case EnumGAPGasValueForecastState.CoalBedExploitAffect:
                                     {
                                         double dblProtectedGasP = 0;
                                         if (GetProtecedAreaGasP(pPoint, out dblProtectedGasP))
                                         {
                                             return this.GetGasCFromPByAdsorbConstant(dblProtectedGasP);
                                         }
                                         else
                                         {
                                             return this.GetGasCFromPByAdsorbConstant(dblGasP);
                                         }
                                     }
                                 case EnumGAPGasValueForecastState.CoalBedBothEffects:
                                     {

                                         double dblPumpAreaGasC = 0;
                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             dblPumpAreaGasC = this.GetGasCFromPByAdsorbConstant(dblGasP);
                                         }
                                         else
                                         {
                                             dblPumpAreaGasC = this.GetGasCFromPByAdsorbConstant(dblGasP) - pGasPumpStatisticalInfo.PumpGasContentIn1TCoal;
                                         }

                                         double dblProtectedGasC = 0;
                                         double dblProtectedGasP = 0;
                                         bool blnIsProtectedArea = GetProtecedAreaGasP(pPoint, out dblProtectedGasP);
                                         if (blnIsProtectedArea)
                                         {
                                             dblProtectedGasC = this.GetGasCFromPByAdsorbConstant(dblProtectedGasP);
                                         }
                                         else
                                         {
                                             dblProtectedGasC = this.GetGasCFromPByAdsorbConstant(dblGasP);
                                         }

                                         if (dblPumpAreaGasC > dblProtectedGasC)
                                         {
                                             return dblProtectedGasC;
                                         }
                                         else
                                         {
                                             return dblPumpAreaGasC;
                                         }


                                     }

                                 default:
                                     return 0;
                             }
                         // Uses the coal-sample formula for the conversion; only the original and
                         // pump states are handled, and the exploit and both-effects states return
                         // 0.
                         case EnumGasValueForecastMethod.CoalSampleParameter:
                             // dblGasP is the variable declared in the AdsorbConstant section; all
                             // sections of one switch share a single scope, so it is assigned here
                             // rather than declared again.
                             dblGasP = GetPointGasValue(intGeoCellOID, dblPointDepth, pEnumGasValueForecastMethod);
                             switch (pEnumGAPGasValueForecastState)
                             {
                                 case EnumGAPGasValueForecastState.OriginalCoalBed:
                                     return this.GetGasCFromPByCoalSampleParameter(dblGasP);
                                 case EnumGAPGasValueForecastState.PumpDescendAffect:
                                     {
                                         GasPumpStatisticalInfo pGasPumpStatisticalInfo = GetCurGasPumpStatisticalInfo(pPoint);
                                         if (pGasPumpStatisticalInfo == null)
                                         {
                                             return this.GetGasCFromPByCoalSampleParameter(dblGasP);
                                         }
                                         else
                                         {
                                             return this.GetGasCFromPByCoalSampleParameter(dblGasP) - pGasPumpStatisticalInfo.PumpGasContentIn1TCoal;
                                         }
                                     }
                                 case EnumGAPGasValueForecastState.CoalBedExploitAffect:
                                     return 0;
                                 default:
                                     return 0;
                             }

                         default:
                             return 0;
                     }
                // An IsoLine request yields no value from this method.
                case EnumGasValueType.IsoLine:
                     return 0;
             }
             return 0;
        }

        /// <summary>
        /// Computes the depth from the ground and seam rasters at the planar point, then passes it
        /// on with the other inputs unchanged.
        /// </summary>
        public double GetPointGasValue(int GeoCellOID, IPoint pPoint, EnumGasValueType pEnumGasValueType, EnumGasValueForecastMethod pEnumGasValueForecastMethod, EnumGAPGasValueForecastState pEnumGAPGasValueForecastState)
        {
            double dblPointDepth = SpatialOpUtil.GetPointDepth(pPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);
            return GetPointGasValue(GeoCellOID, dblPointDepth, pPoint, pEnumGasValueType, pEnumGasValueForecastMethod, pEnumGAPGasValueForecastState);
        }

        /// <summary>
        /// Returns the depth-based base value, pressure or content according to the method, from
        /// the model chosen at construction. The geocell OID is used only in the
        /// MultiPointsNotInSameGeoCell case; the other cases ignore it.
        /// </summary>
        private double GetPointGasValue(int intGeoCellOID, double dblPointDepth, EnumGasValueForecastMethod pEnumGasValueForecastMethod)
        {
            switch (m_enumFParaPointCountGasPType)
            {
                // No reliable forecast points: the value comes from depth alone, using the
                // regolith depth from the rule settings together with either the regolith pressure
                // or the regolith content.
                case enumFParaPointCountGasPType.NoFPPoint:
                    switch (pEnumGasValueForecastMethod)
                    {
                        case EnumGasValueForecastMethod.IsoLineMoveHeightAffect:
                        case EnumGasValueForecastMethod.CoalSampleParameter:
                        case EnumGasValueForecastMethod.AdsorbConstant:

                            return GasPCalculateUtilUpgrade.Get0FParaPointGasP(dblPointDepth
                                                                                ,m_pGAPForecastRuleSettingInfo.GasRegolithPressure
                                                                                ,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
                        case EnumGasValueForecastMethod.GasContentAdsorbConstant:
                        case EnumGasValueForecastMethod.GasContentIsoLineMoveHeightAffect:

                            // The content-based methods pass the regolith content in place of the
                            // pressure to the same depth function.
                            return GasPCalculateUtilUpgrade.Get0FParaPointGasP(dblPointDepth
                                                                                ,m_pGAPForecastRuleSettingInfo.GasRegolithContent
                                                                                ,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
                        default:
                            return 0;
                    }

                case enumFParaPointCountGasPType.OneFPPoint:
                case enumFParaPointCountGasPType.MultiPointsInSameGeoCell:

                    // Both cases share one model, so any geocell OID gives the same answer for a
                    // given depth.
                    return m_pPublicGeoCellMAndFParaPoints.CalGasPByDepth(dblPointDepth);
                   
                case enumFParaPointCountGasPType.MultiPointsNotInSameGeoCell:
                    
                    // The Dictionary indexer throws KeyNotFoundException for an OID that is not a
                    // geocell in the layer; IsNeedInputGeoCell tells callers when a real OID is
                    // required.
                    GeoCellMAndFParaPoints pGeoCellMAndFParaPoints= m_DicGeoCellMAndFParaPoints[intGeoCellOID];

                    return pGeoCellMAndFParaPoints.CalGasPByDepth(dblPointDepth);
            }
            // Reached only for a classification value not listed in the switch.
            return 0;
        }

        #endregion

        #region
        /// <summary>
        /// Collects the reliable forecast points that lie strictly inside one polygon feature, each
        /// with its depth stored as Z. It is used for geocells and also for the mine-border polygon
        /// in the single-geocell case.
        /// </summary>
        public static IArray GetFParaPointsInCurentGeoCell(IFeature pGeoCellFeature, IFeatureLayer pForecastParaPointFeatuerLayer, IRasterLayer pRasterLayerUp, IRasterLayer pRasterLayerLow, EnumGasValueForecastMethod pEnumGasValueForecastMethod)
        {
            try
            {
                IArray pArrayFeatures = new ArrayClass();
                ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                // ShapeCopy gives the filter its own geometry, so the feature's shape is not
                // shared with the filter.
                pSpatialFilter.Geometry = pGeoCellFeature.ShapeCopy;
                // Contains excludes the boundary, so a forecast point lying exactly on a polygon
                // edge is not collected.
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;
                // The pressure-based methods need a CH4PRESSURE value and the content-based ones a
                // GasContent value; Other needs only RELIABILITY=1, and any unlisted method sets
                // no where clause.
                switch (pEnumGasValueForecastMethod)
                {
                    case EnumGasValueForecastMethod.IsoLineMoveHeightAffect:
                    case EnumGasValueForecastMethod.CoalSampleParameter:
                    case EnumGasValueForecastMethod.AdsorbConstant:
                        pSpatialFilter.WhereClause = "CH4PRESSURE is Not Null And RELIABILITY=1";
                        break;
                    case EnumGasValueForecastMethod.GasContentAdsorbConstant:
                    case EnumGasValueForecastMethod.GasContentIsoLineMoveHeightAffect:
                        pSpatialFilter.WhereClause = "GasContent is Not Null And RELIABILITY=1";
                        break;
                    case EnumGasValueForecastMethod.Other:
                        pSpatialFilter.WhereClause = "RELIABILITY=1";
                        break;
                }
                // Recycling is off, so each NextFeature returns a separate object; this is needed
                // because the features are kept in the array after the cursor moves on.
                IFeatureCursor pCSR_FPPoints = pForecastParaPointFeatuerLayer.FeatureClass.Search(pSpatialFilter, false);
                IFeature pFeatureFPPoint = pCSR_FPPoints.NextFeature();
                while (pFeatureFPPoint != null)
                {
                    IPoint pPoint = pFeatureFPPoint.ShapeCopy as IPoint;
                    // Depth is sampled between the two rasters passed in and stored as the point's
                    // Z, making the point Z-aware first so that the value is kept.
                    double dblPointDepth = SpatialOpUtil.GetPointDepth(pPoint, pRasterLayerUp, pRasterLayerLow);
                    IZAware pZAware = pPoint as IZAware;
                    pZAware.ZAware = true;
                    pPoint.Z = dblPointDepth;
                    // This replaces the shape only on the in-memory feature object; no Store call
                    // is made here, so the feature class itself is not written.
                    pFeatureFPPoint.Shape = pPoint;
                    pArrayFeatures.Add(pFeatureFPPoint);
                    pFeatureFPPoint = pCSR_FPPoints.NextFeature();
                }
                return pArrayFeatures;
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// True only when per-cell models exist, meaning callers must pass the real geocell OID to
        /// GetPointGasValue; any classification not listed is also treated as needing one.
        /// </summary>
        public bool IsNeedInputGeoCell
        {
            get
            {
                switch (m_enumFParaPointCountGasPType)
                {
                    case enumFParaPointCountGasPType.NoFPPoint:
                    case enumFParaPointCountGasPType.OneFPPoint:
                    case enumFParaPointCountGasPType.MultiPointsInSameGeoCell:
                        return false;
                    case enumFParaPointCountGasPType.MultiPointsNotInSameGeoCell:
                        return true;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// The method fixed at construction, which may differ from the method passed to an
        /// individual query.
        /// </summary>
        public EnumGasValueForecastMethod EnumGasValueForecastMethod
        {
            get
            {
                return m_pEnumGasValueForecastMethod;
            }
        }

        /// <summary>
        /// Null unless the constructor state was CoalBedExploitAffect or CoalBedBothEffects.
        /// </summary>
        public List<ProtectedAreaResultInfo> lstProtectedAreaResultInfo
        {
            get
            {
                return m_lstProtectedAreaResultInfo;
            }
        }

        #endregion

        #region
        /// <summary>
        /// Sorts the seam into one of four cases and builds the matching model. No reliable points
        /// gives NoFPPoint with no model. Exactly one point, whatever the geocell count, gives
        /// OneFPPoint. Several points in a single-geocell seam, or all in one geocell, give one
        /// shared model. Otherwise it builds per-cell models linked through key points.
        /// </summary>
        private enumFParaPointCountGasPType IntiAllGeoCellCalculateData()
        {
            IQueryFilter pQueryFilterAll = new QueryFilterClass();
            // With any method not listed, no where clause is set and every forecast point in the
            // layer is counted.
            switch (m_pEnumGasValueForecastMethod)
            {
                case EnumGasValueForecastMethod.IsoLineMoveHeightAffect:
                case EnumGasValueForecastMethod.CoalSampleParameter:
                case EnumGasValueForecastMethod.AdsorbConstant:
                    pQueryFilterAll.WhereClause = "CH4PRESSURE is Not Null And RELIABILITY=1";
                    break;
                case EnumGasValueForecastMethod.GasContentAdsorbConstant:
                case EnumGasValueForecastMethod.GasContentIsoLineMoveHeightAffect:
                    pQueryFilterAll.WhereClause = "GasContent is Not Null And RELIABILITY=1";
                    break;
            }
            int intFPointsCount = m_pForecastParaPointFeatuerLayer.FeatureClass.FeatureCount(pQueryFilterAll);
            if (intFPointsCount == 0)
            {
                return enumFParaPointCountGasPType.NoFPPoint;
            }
            // A null filter counts every geocell feature.
            int intGeoCellCount = m_pGeoCellFeatureLayer.FeatureClass.FeatureCount(null);
            if (intGeoCellCount == 1)
            {
                if (intFPointsCount == 1)
                {
                    IArray pArrayFPPoints = new ArrayClass();
                    // The count above is exactly one, so the first matching feature is the only
                    // one.
                    IFeature pOnlyFParaPoint = m_pForecastParaPointFeatuerLayer.FeatureClass.Search(pQueryFilterAll, false).NextFeature();
                    pArrayFPPoints.Add(pOnlyFParaPoint);
                    // The geocell argument is null because this model is shared and not tied to
                    // any one geocell.
                    m_pPublicGeoCellMAndFParaPoints = new GeoCellMAndFParaPoints(null, pArrayFPPoints, m_pGAPForecastRuleSettingInfo, m_pEnumGasValueForecastMethod, this.m_pGroundRasterLayer, this.m_pCoalSeamRasterLayer);
                    return enumFParaPointCountGasPType.OneFPPoint;
                }
                else
                {
                    IQueryFilter pQueryPumpAreaBoundMineBorderPurposeType = new QueryFilterClass();
                    // The enum member is turned into its integer value so it can be matched
                    // against the PurposeType field.
                    pQueryPumpAreaBoundMineBorderPurposeType.WhereClause = "PurposeType=" + Convert.ToInt32(EnumMineBorderPurposeType.CoalBoreHoleBound);
                    // With a single geocell, the forecast points are collected from the first
                    // mine-border polygon whose PurposeType matches, and not from the geocell
                    // itself.
                    IArray pArrayFPPoints = GetFParaPointsInCurentGeoCell(m_pPgMineBorederFeatureLayer.FeatureClass.Search(pQueryPumpAreaBoundMineBorderPurposeType, false).NextFeature()
                                                                            , m_pForecastParaPointFeatuerLayer
                                                                            , m_pGroundRasterLayer
                                                                            , m_pCoalSeamRasterLayer
                                                                            , m_pEnumGasValueForecastMethod);
                    m_pPublicGeoCellMAndFParaPoints = new GeoCellMAndFParaPoints(null, pArrayFPPoints, m_pGAPForecastRuleSettingInfo, m_pEnumGasValueForecastMethod, this.m_pGroundRasterLayer, this.m_pCoalSeamRasterLayer);
                    return enumFParaPointCountGasPType.MultiPointsInSameGeoCell;
                }
            }
            else
            {
                if (intFPointsCount == 1)
                {
                    IArray pArrayFPPoints = new ArrayClass();
                    IFeature pOnlyFParaPoint = m_pForecastParaPointFeatuerLayer.FeatureClass.Search(pQueryFilterAll, false).NextFeature();
                    pArrayFPPoints.Add(pOnlyFParaPoint);
                    m_pPublicGeoCellMAndFParaPoints = new GeoCellMAndFParaPoints(null, pArrayFPPoints, m_pGAPForecastRuleSettingInfo, m_pEnumGasValueForecastMethod, this.m_pGroundRasterLayer, this.m_pCoalSeamRasterLayer);
                    return enumFParaPointCountGasPType.OneFPPoint;
                }
                else
                {
                    IArray pArrayFPPoints = null;
                    // On true, pArrayFPPoints holds the points of the one geocell that contains
                    // them all.
                    if (IsAllForecastParaPointInSameGeoCell(intFPointsCount, out pArrayFPPoints))
                    {
                        m_pPublicGeoCellMAndFParaPoints = new GeoCellMAndFParaPoints(null, pArrayFPPoints, m_pGAPForecastRuleSettingInfo, m_pEnumGasValueForecastMethod, this.m_pGroundRasterLayer, this.m_pCoalSeamRasterLayer);
                        return enumFParaPointCountGasPType.MultiPointsInSameGeoCell;
                    }
                    else
                    {
                        // The order is required. Key points must exist before the per-cell models
                        // receive the key-point dictionary. The dictionary must be filled before
                        // key points are linked to cells by OID. The links must exist before the
                        // pressures at the key points can be spread across cells.
                        GetAllKeyPoints();
                        FillGeoCellMAndFParaPointsDictionary();
                        RelateKeyPointsInGeoCell();
                        CalculateAllKeyPointsGasP();
                        // The loop ends when Current comes back null, which happens once MoveNext
                        // has moved past the last value.
                        Dictionary<int, GeoCellMAndFParaPoints>.ValueCollection.Enumerator dataEnumerator = m_DicGeoCellMAndFParaPoints.Values.GetEnumerator();
                        dataEnumerator.MoveNext();
                        GeoCellMAndFParaPoints pGeoCellMAndFParaPoints = dataEnumerator.Current;

                        while (pGeoCellMAndFParaPoints != null)
                        {
                            // Final step for each cell: all forecast and key points are merged
                            // into the cell's model.
                            pGeoCellMAndFParaPoints.AddAllFParaPointsAndKeyPointsSortDepthAndCalM();
                            dataEnumerator.MoveNext();
                            pGeoCellMAndFParaPoints = dataEnumerator.Current;
                        }
                        return enumFParaPointCountGasPType.MultiPointsNotInSameGeoCell;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the geocells and lets the first geocell containing any reliable points decide the
        /// answer. Example: with 5 points in total, a first non-empty cell holding all 5 returns
        /// true with its array, while one holding 3 returns false. Cells with no points are
        /// skipped. If no cell contains any point (for example because the points lie on cell
        /// edges), the loop finishes and the method returns true with a null array.
        /// </summary>
        private bool IsAllForecastParaPointInSameGeoCell(int CoalSeamFPPointCount, out IArray pArrayFPPoints)
        {
            IFeatureCursor pGeoCellCursor = m_pGeoCellFeatureLayer.FeatureClass.Search(null, false);
            IFeature pFeatureGeoCell = pGeoCellCursor.NextFeature();
            while (pFeatureGeoCell != null)
            {
                pArrayFPPoints = GetFParaPointsInCurentGeoCell(pFeatureGeoCell
                                , m_pForecastParaPointFeatuerLayer
                                , m_pGroundRasterLayer
                                , m_pCoalSeamRasterLayer
                                , m_pEnumGasValueForecastMethod);


                if (pArrayFPPoints.Count == CoalSeamFPPointCount)
                {
                    return true;
                }
                else
                {
                    if (pArrayFPPoints.Count > 0)
                    {
                        return false;
                    }
                }
                pFeatureGeoCell = pGeoCellCursor.NextFeature();
            }
            // The out parameter must be assigned on every path, so the array is set to null when
            // no cell contained any points.
            pArrayFPPoints = null;
            return true;
        }

        /// <summary>
        /// Builds key points from the two ends of the selected tectonic lines that fall inside the
        /// first mine-border polygon, recording each point's depth from the rasters. Indices stay
        /// unique but can have gaps. Example: a line with both ends inside gives indices 0 and 1,
        /// and the next line starts at 2. If only the first line's start is inside, it gets 0,
        /// index 1 is skipped, and the next line starts at 2.
        /// </summary>
        private void GetAllKeyPoints()
        {
            IQueryFilter pQueryFilter = new QueryFilterClass();
            // Tectonic features are selected by these literal field values as written.
            pQueryFilter.WhereClause = "FDirect=0 And Fall>10 And Type=1";
            m_DicKeyPoints = new Dictionary<int, GAPKeyPointInfo>();
            // Takes the first mine-border feature of any purpose type as the bounding polygon.
            IGeometry pGeometry = m_pPgMineBorederFeatureLayer.Search(null, false).NextFeature().ShapeCopy;
            IFeatureCursor pCSR_Tectonics = m_pTectonicFeatureLayer.Search(pQueryFilter, false);
            IFeature pFeatureKeyPoint = pCSR_Tectonics.NextFeature();
            int indx = 0;
            while (pFeatureKeyPoint != null)
            {
                IPolyline pPolyline = pFeatureKeyPoint.ShapeCopy as IPolyline;
                IRelationalOperator pRelationalOperator = pPolyline.FromPoint as IRelationalOperator;
                // Within excludes the boundary, so a line end lying exactly on the mine border is
                // not used.
                if (pRelationalOperator.Within(pGeometry))
                {
                    double dblFromPointDepth = SpatialOpUtil.GetPointDepth(pPolyline.FromPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);
                    GAPKeyPointInfo pGAPKeyPointInfo = new GAPKeyPointInfo(indx, dblFromPointDepth, pPolyline.FromPoint);
                    m_DicKeyPoints.Add(indx, pGAPKeyPointInfo);
                    indx++;
                }
                pRelationalOperator = pPolyline.ToPoint as IRelationalOperator;
                if (pRelationalOperator.Within(pGeometry))
                {
                    double dblToPointDepth = SpatialOpUtil.GetPointDepth(pPolyline.ToPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);
                    GAPKeyPointInfo pGAPKeyPointInfo = new GAPKeyPointInfo(indx, dblToPointDepth, pPolyline.ToPoint);
                    // The To point gets the current index without incrementing here; the increment
                    // at the bottom of the loop is what advances past it.
                    m_DicKeyPoints.Add(indx, pGAPKeyPointInfo);
                }
                pFeatureKeyPoint = pCSR_Tectonics.NextFeature();
                indx++;
            }
        }

        /// <summary>
        /// Creates one model for every geocell, including cells with no forecast points, so that
        /// later lookups by any geocell OID find an entry.
        /// </summary>
        private void FillGeoCellMAndFParaPointsDictionary()
        {
            m_DicGeoCellMAndFParaPoints = new Dictionary<int, GeoCellMAndFParaPoints>();
            IFeatureCursor pGeoCellCursor = m_pGeoCellFeatureLayer.FeatureClass.Search(null, false);
            IFeature pFeatureGeoCell = pGeoCellCursor.NextFeature();
            while (pFeatureGeoCell != null)
            {
                IArray pArrayFPPoints = GetFParaPointsInCurentGeoCell(pFeatureGeoCell
                                , m_pForecastParaPointFeatuerLayer
                                , m_pGroundRasterLayer
                                , m_pCoalSeamRasterLayer
                                , m_pEnumGasValueForecastMethod);
                // Each model gets its cell feature, its contained points, and the shared key-point
                // dictionary, whose entries it will later find through KeyPointsIndx.
                GeoCellMAndFParaPoints pGeoCellMAndFParaPoints = new GeoCellMAndFParaPoints(pFeatureGeoCell, pArrayFPPoints, m_DicKeyPoints, m_pGAPForecastRuleSettingInfo, m_pEnumGasValueForecastMethod, this.m_pGroundRasterLayer, this.m_pCoalSeamRasterLayer);

                // OIDs are unique within a feature class, so Add never meets a duplicate key here.
                m_DicGeoCellMAndFParaPoints.Add(pFeatureGeoCell.OID, pGeoCellMAndFParaPoints);
                pFeatureGeoCell = pGeoCellCursor.NextFeature();
            }
        }

        /// <summary>
        /// Links each geocell to the key points touching it, in both directions: the cell receives
        /// a list of key-point indices, and each key point records the OIDs of its cells.
        /// </summary>
        private void RelateKeyPointsInGeoCell()
        {
            IFeatureCursor pGeoCellCursor = m_pGeoCellFeatureLayer.FeatureClass.Search(null, false);
            IFeature pFeatureGeoCell = pGeoCellCursor.NextFeature();
            while (pFeatureGeoCell != null)
            {
                List<int> pGeoCellBound_List_RelateKeyPoints = new List<int>();
                Dictionary<int, GAPKeyPointInfo>.ValueCollection.Enumerator dataEnumerator = m_DicKeyPoints.Values.GetEnumerator();
                // If there are no key points, Current is null after the first MoveNext and the
                // inner loop does not run, leaving every cell with an empty list.
                dataEnumerator.MoveNext();
                GAPKeyPointInfo pGAPKeyPointInfo = dataEnumerator.Current;

                while (pGAPKeyPointInfo != null)
                {
                    IPoint pPoint = pGAPKeyPointInfo.Point;
                    IRelationalOperator pRelationalOperator = pPoint as IRelationalOperator;
                    // Not disjoint includes touching the boundary, so a key point lying on an edge
                    // shared by two cells is linked to both.
                    if (!pRelationalOperator.Disjoint(pFeatureGeoCell.ShapeCopy))
                    {
                        pGeoCellBound_List_RelateKeyPoints.Add(pGAPKeyPointInfo.Index);

                        // The check stops an OID being recorded twice for the same key point.
                        if (!pGAPKeyPointInfo.lstRelateGeoCells.Contains(pFeatureGeoCell.OID))
                        {
                            pGAPKeyPointInfo.lstRelateGeoCells.Add(pFeatureGeoCell.OID);
                        }
                    }
                    dataEnumerator.MoveNext();
                    pGAPKeyPointInfo = dataEnumerator.Current;
                }
                // Relies on FillGeoCellMAndFParaPointsDictionary having already created an entry
                // for every geocell OID.
                GeoCellMAndFParaPoints pGeoCellMAndFParaPoints = m_DicGeoCellMAndFParaPoints[pFeatureGeoCell.OID];
                pGeoCellMAndFParaPoints.KeyPointsIndx = pGeoCellBound_List_RelateKeyPoints;
                pFeatureGeoCell = pGeoCellCursor.NextFeature();
            }
        }

        /// <summary>
        /// Two passes. First, every cell with at least one forecast point computes its key-point
        /// pressures. Then any key point whose IsCaled flag is still false is handed by index to
        /// each cell it touches.
        /// </summary>
        private void CalculateAllKeyPointsGasP()
        {
            Dictionary<int, GeoCellMAndFParaPoints>.ValueCollection.Enumerator dataEnumerator = m_DicGeoCellMAndFParaPoints.Values.GetEnumerator();
            dataEnumerator.MoveNext();
            GeoCellMAndFParaPoints pGeoCellMAndFParaPoints = dataEnumerator.Current;

            while (pGeoCellMAndFParaPoints != null)
            {
                // Cells without forecast points are skipped in this pass; they reach their key
                // points only through the second pass.
                if (pGeoCellMAndFParaPoints.FParaPointsCount > 0)
                {
                    pGeoCellMAndFParaPoints.CalKeyPointsGasP();
                }
                dataEnumerator.MoveNext();
                pGeoCellMAndFParaPoints = dataEnumerator.Current;
            }

            Dictionary<int, GAPKeyPointInfo>.ValueCollection.Enumerator keyPointEnumerator = m_DicKeyPoints.Values.GetEnumerator();
            keyPointEnumerator.MoveNext();
            GAPKeyPointInfo pGAPKeyPointInfo = keyPointEnumerator.Current;

            while (pGAPKeyPointInfo != null)
            {
                if (!pGAPKeyPointInfo.IsCaled)
                {
                    // Every cell in the key point's list receives the index, so a key point on a
                    // shared edge is added to each neighbour.
                    for (int i = 0; i < pGAPKeyPointInfo.lstRelateGeoCells.Count; i++)
                    {
                        pGeoCellMAndFParaPoints = m_DicGeoCellMAndFParaPoints[pGAPKeyPointInfo.lstRelateGeoCells[i]];
                        pGeoCellMAndFParaPoints.AddKeyPointsSortDepthAndCalM(pGAPKeyPointInfo.Index);
                    }
                }
                keyPointEnumerator.MoveNext();
                pGAPKeyPointInfo = keyPointEnumerator.Current;
            }
        }
        #endregion


        /// <summary>
        /// Coal-sample conversion from pressure to content, taken as the sum of two terms. GasC1 is
        /// 10·P·f0. GasC2 divides 65.5·(100−Aad−Mad) by a product of factors in P, Vdaf, ground
        /// temperature and Mad. Unlike the adsorption-constant formula, it uses P as given, without
        /// adding 0.1.
        /// </summary>
        private double GetGasCFromPByCoalSampleParameter(double GasP)
        {
            double GasC1 = 0;
            double GasC2 = 0;
            GasC1 = 10 * GasP * m_pGAPParamAvgValueInfo.f0;

            // Example: with Vdaf = 20, para1 = 2.4 + 4.2 = 6.6 and para2 = 1 − 0.08 = 0.92, so the
            // pressure factor in the denominator becomes 0.66·P + 0.92.
            double para1 = 2.4 + 0.21 * m_pGAPParamAvgValueInfo.Vdaf;
            double para2 = 1 - 0.004 * m_pGAPParamAvgValueInfo.Vdaf;
            // The ground temperature enters only through the exponent, as
            // exp(0.02·GroundTemperature).
            double para3 = 0.02 * m_pGAPCoalSeamParamInfo.GroundTemperature;
            GasC2 = 65.5 * (100 - m_pGAPParamAvgValueInfo.Aad - m_pGAPParamAvgValueInfo.Mad) / ((para1 / 10 * GasP + para2) * Math.Pow(m_pGAPParamAvgValueInfo.Vdaf, 0.146) * Math.Exp(para3) * (1 + 0.31 * m_pGAPParamAvgValueInfo.Mad) * 100);

            return GasC1 + GasC2;
        }

        /// <summary>
        /// Instance shortcut that uses this object's averaged parameters.
        /// </summary>
        private double GetGasCFromPByAdsorbConstant(double GasP)
        {
            return GetGasCFromPByAdsorbConstant(GasP, m_pGAPParamAvgValueInfo);
        }

        /// <summary>
        /// Closed-form conversion from pressure to content. It takes a saturating term
        /// a·b·P/(1+b·P), scales it by 1/(1+0.31·Mad), by (100−Ad−Mad)/100 and by a temperature
        /// exponent in Ts−T, and adds a term linear in P involving f0, T and ARD. It is also the
        /// function inverted by the bisection below.
        /// </summary>
        public static double GetGasCFromPByAdsorbConstant(double GasP, GAPParamAvgValueInfo pGAPParamAvgValueInfo)
        {
            // The pressure is shifted up by 0.1 before every term, so an input of 0 is evaluated
            // at 0.1 and generally gives a content that is not zero.
            GasP += 0.1;
            double dblRet = pGAPParamAvgValueInfo.a * pGAPParamAvgValueInfo.b * GasP / (1 + pGAPParamAvgValueInfo.b * GasP) *
                1 / (1 + 0.31 * pGAPParamAvgValueInfo.Mad) * (100 - pGAPParamAvgValueInfo.Ad - pGAPParamAvgValueInfo.Mad) / 100 *
                Math.Exp(0.02 / (0.993 + 0.07 * GasP) * (pGAPParamAvgValueInfo.Ts - pGAPParamAvgValueInfo.T)) + 2694.3 * pGAPParamAvgValueInfo.f0 * GasP / ((273 + pGAPParamAvgValueInfo.T) * pGAPParamAvgValueInfo.ARD * 100);

            return dblRet;
        }

        /// <summary>
        /// Instance shortcut for the inverse conversion, using this object's averaged parameters.
        /// </summary>
        public double GetGasPFromCByAdsorbConstant(double GasC)
        {
            return GetGasPFromCByAdsorbConstant(GasC, m_pGAPParamAvgValueInfo);
        }

        /// <summary>
        /// Inverts the content formula by bisection on pressures from 0 to 20, stopping once the
        /// content at the lower end is within 0.000001 of GasC and returning that lower end. It
        /// returns 0 when the content difference has the same sign at both ends, so a content
        /// outside the range covered between P=0 and P=20 gives 0. Each pass halves the bracket:
        /// 20, 10, 5, and so on, so about 30 passes narrow it below 0.00000002.
        /// </summary>
        public static double GetGasPFromCByAdsorbConstant(double GasC, GAPParamAvgValueInfo pGAPParamAvgValueInfo)
        {
            double a1 = 0, b1 = 20, r = 0.000001;


            while (Math.Abs(GasCDifference(a1, pGAPParamAvgValueInfo, GasC)) > r)
            {
                // Checks at every pass that the bracket still straddles a sign change; if it does
                // not, the search gives up and returns 0.
                if (GasCDifference(a1, pGAPParamAvgValueInfo, GasC) * GasCDifference(b1, pGAPParamAvgValueInfo, GasC) > 0)
                {
                    return 0;
                }
                else
                {
                    // Example: the first pass tests P = 10; if the sign change lies between 0 and
                    // 10, the bracket becomes 0 to 10.
                    double middle = (a1 + b1) / 2;
                    // The same sign at a1 and middle means the root lies in the upper half, so a1
                    // moves up; otherwise the upper bound moves down.
                    if (GasCDifference(a1, pGAPParamAvgValueInfo, GasC) * GasCDifference(middle, pGAPParamAvgValueInfo, GasC) > 0)
                    {
                        if (GasCDifference(middle, pGAPParamAvgValueInfo, GasC) * GasCDifference(b1, pGAPParamAvgValueInfo, GasC) > 0)
                        {
                            return 0;
                        }
                        else
                            a1 = middle;
                    }
                    else
                    {
                        if (GasCDifference(middle, pGAPParamAvgValueInfo, GasC) * GasCDifference(b1, pGAPParamAvgValueInfo, GasC) < 0)
                        {
                            return 0;
                        }
                        else
                            b1 = middle;
                    }
                }
            }
            // a1 is the lower bracket end, whose difference passed the tolerance test.
            return a1;
        }

        /// <summary>
        /// Zero exactly where the content computed from GasP equals GasC; the bisection uses only
        /// the sign and size of this value.
        /// </summary>
        public static double GasCDifference(double GasP, GAPParamAvgValueInfo pGAPParamAvgValueInfo, double GasC)
        {
            return GetGasCFromPByAdsorbConstant(GasP, pGAPParamAvgValueInfo) - GasC;
        }

        /// <summary>
        /// Creates one pump record per pump-area feature, passing the mine code, seam code and
        /// averaged parameters to each. The list is assigned to the field only after the loop, so
        /// the field is never left holding a partly filled list.
        /// </summary>
        private void InitListGasPumpStatisticalInfo()
        {
            List<GasPumpStatisticalInfo> lstGasPumpStatisticalInfo = new List<GasPumpStatisticalInfo>();

            IFeatureCursor pFeatureCursor = m_pPumpAreaFeatureLayer.FeatureClass.Search(null, false);
            IFeature pFeature = pFeatureCursor.NextFeature();

            while (pFeature != null)
            {
                GasPumpStatisticalInfo pInfo = new GasPumpStatisticalInfo(pFeature, m_MineCode, m_CoalSeamCode,m_pGAPParamAvgValueInfo);

                lstGasPumpStatisticalInfo.Add(pInfo);

                pFeature = pFeatureCursor.NextFeature();
            }

            m_lstGasPumpStatisticalInfo = lstGasPumpStatisticalInfo;
        }

        /// <summary>
        /// Returns the first pump record whose area contains the point, in cursor order, so where
        /// pump areas overlap the earlier record wins. Within excludes the boundary, and the result
        /// is null when no area contains the point.
        /// </summary>
        private GasPumpStatisticalInfo GetCurGasPumpStatisticalInfo(IPoint pPoint)
        {
            GasPumpStatisticalInfo retInfo = null;

            for (int i = 0; i < m_lstGasPumpStatisticalInfo.Count; i++)
            {
                GasPumpStatisticalInfo pInfo = m_lstGasPumpStatisticalInfo[i];
                IRelationalOperator pIRelationalOperator = pPoint as IRelationalOperator;
                if (pIRelationalOperator.Within(pInfo.PumpArea))
                {
                    retInfo = pInfo;
                    break;
                }
            }

            return retInfo;
        }

        /// <summary>
        /// Finds the lowest pressure among all protected areas that contain the point. Example:
        /// with containing areas at 0.9 and 0.6 it sets GasP to 0.6 and returns true. With none it
        /// returns false and leaves GasP at the 1000 starting value, which callers then ignore.
        /// </summary>
        private bool GetProtecedAreaGasP(IPoint pPoint, out double GasP)
        {
            bool bRet = false;

            IRelationalOperator pIRelationalOperator = pPoint as IRelationalOperator;
            // A starting value of 1000 lets the first containing area's pressure replace it; only
            // an area whose pressure is below this value can set the result.
            GasP = 1000;
            for (int i = 0; i < m_lstProtectedAreaResultInfo.Count; i++)
            {               

                if (pIRelationalOperator.Within(m_lstProtectedAreaResultInfo[i].ProtectedArea))
                {
                    // Only a strictly lower pressure replaces the current one, so among equal
                    // pressures the first area found is kept.
                    if (GasP > m_lstProtectedAreaResultInfo[i].GasPressure)
                    {
                        GasP = m_lstProtectedAreaResultInfo[i].GasPressure;
                        bRet = true;
                    }                    
                }
            }

            return bRet;
        }
    }
}
