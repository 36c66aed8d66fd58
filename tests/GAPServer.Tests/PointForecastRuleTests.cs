/*
 * Checks the rules behind single-point gas forecasts. These cover the depth curve drawn through
 * test points, conversion by adsorption constants, which curve a point's situation selects, the
 * pump-area and protected-area adjustments, and failures. TestSeams is an xUnit class fixture: it
 * builds the derived seams N0 to N3 once before these tests by copying seam 3's tables with
 * filters, reloads the map, and drops the copies at the end. Expected values are built from the
 * slopes M0 and M1 and from depths given by SampleMine.Depth.
 */
using System;
using Xunit;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.MapLayerManagerLib;
using IXVOTEC.TELVOZO.ServerCommon;

namespace IXVOTEC.TELVOZO.GAPServer.Tests
{
    /// <summary>
    /// 由样例煤层复制出的测试煤层：N0无测点，N1一个单元一个测点，N2两个单元、测点都在1号单元，
    /// N3在井田北侧加一个无测点的3号单元和一条关键点落在1、3号单元交界上的断层F3
    /// </summary>
    public class TestSeams : IDisposable
    {
        /// <summary>
        /// These six tables are copied for every derived seam. Only GAP_GEOCELL and GAP_FPPOINT get
        /// filters; the others are copied whole.
        /// </summary>
        private static readonly string[] m_Layers = { "GAP_GEOCELL", "GAP_FPPOINT", "GAP_TECTONIC", "GAP_MINEBORDER", "GAP_PUMPAREA", "GAP_PROTECTEDAREA" };

        public TestSeams()
        {
            // "TRUE" and "FALSE" are SQL conditions: N0 gets every geocell but an empty copy of
            // the test-point table with the same columns.
            CreateSeam("N0", "TRUE", "FALSE");
            CreateSeam("N1", "OBJECTID=1", "CH4PRESSURE=0.6");
            CreateSeam("N2", "TRUE", "CH4PRESSURE IN (0.6, 0.8)");
            CreateSeam("N3", "TRUE", "TRUE");
            // N3's border is widened to 2000×1200 so that the new 200 m strip for geocell 3 lies
            // inside it. F3's end points (500,1000) and (1500,1100) lie at 610 m and 840 m.
            SampleMine.Execute("UPDATE GAP_MINEBORDER_N3 SET SHAPE='POLYGON((0 0,0 1200,2000 1200,2000 0,0 0))';"
                + " INSERT INTO GAP_GEOCELL_N3 (OBJECTID, SHAPE, NAME) VALUES (3, 'POLYGON((0 1000,0 1200,2000 1200,2000 1000,0 1000))', '3号地质单元');"
                + " INSERT INTO GAP_TECTONIC_N3 (OBJECTID, SHAPE, NAME, FDirect, Fall, TYPE) VALUES (3, 'LINESTRING (500 1000,1500 1100)', 'F3', 0, 20, 1)");
            // The map must be reloaded after the tables exist, or servers built on ServerMapEntity
            // would not find the new seams' layers.
            ServerMapEntity.Instance.ReloadSdeMapLayer();
        }

        private static void CreateSeam(string CoalSeamCode, string GeoCellWhere, string FPPointWhere)
        {
            foreach (string strLayer in m_Layers)
            {
                string strWhere = strLayer == "GAP_GEOCELL" ? GeoCellWhere : strLayer == "GAP_FPPOINT" ? FPPointWhere : "TRUE";
                // DROP TABLE IF EXISTS lets setup run even if an earlier run never reached
                // Dispose.
                SampleMine.Execute(string.Format("DROP TABLE IF EXISTS {0}_{1}; CREATE TABLE {0}_{1} AS SELECT * FROM {0}_3 WHERE {2}",
                    strLayer, CoalSeamCode, strWhere));
            }
            // Each seam also needs its own coal seam raster row, copied by name from seam 3's.
            SampleMine.Execute(string.Format("DELETE FROM RASTER_DATASET WHERE NAME='GAP_COALSEAM_TS_{0}';"
                + " INSERT INTO RASTER_DATASET SELECT 'GAP_COALSEAM_TS_{0}', ASCIIGRID FROM RASTER_DATASET WHERE NAME='GAP_COALSEAM_TS_3'", CoalSeamCode));
        }

        public void Dispose()
        {
            foreach (string strSeam in new[] { "N0", "N1", "N2", "N3" })
            {
                // The copied tables and raster rows are removed, and the following reload drops
                // the layers from the shared map.
                foreach (string strLayer in m_Layers) SampleMine.Execute("DROP TABLE " + strLayer + "_" + strSeam);
                SampleMine.Execute("DELETE FROM RASTER_DATASET WHERE NAME='GAP_COALSEAM_TS_" + strSeam + "'");
            }
            ServerMapEntity.Instance.ReloadSdeMapLayer();
        }
    }

    /// <summary>
    /// 单点瓦斯指标预测所依据的规则
    /// </summary>
    public class PointForecastRuleTests : IClassFixture<TestSeams>
    {
        //样例库：瓦斯风化带下界0.2MPa、250m；1号单元测点 516m 0.60MPa，584m 0.80MPa
        private const double M0 = (0.6 - 0.2) / (516 - 250.0);
        private const double M1 = (0.8 - 0.6) / (584 - 516.0);

        private static IFeatureLayer FeatureLayer(string Name)
        {
            return MapLayerAOUtil.FindFeatureLayerByNameFromMap(ServerMapEntity.Instance.SdeMap, Name);
        }

        private static IRasterLayer RasterLayer(string Name)
        {
            return MapLayerAOUtil.FindRasterLayerByNameFromMap(ServerMapEntity.Instance.SdeMap, Name);
        }

        [Fact]
        public void CalGasPByDepth_ExtrapolatesAboveAndBelowTheTestPointsAndFollowsAParabolaBetweenThem()
        {
            IRasterLayer pGround = RasterLayer("GAP_GROUND_TS");
            IRasterLayer pCoalSeam = RasterLayer("GAP_COALSEAM_TS_3");
            // Collects geocell 1's test points, with depths taken from the ground and coal seam
            // rasters, for the curve object below.
            IArray pFPPoints = PointGasValueForecast.GetFParaPointsInCurentGeoCell(GAPCommonUtil.GetFeatureByOID(FeatureLayer("GAP_GEOCELL_3"), 1),
                FeatureLayer("GAP_FPPOINT_3"), pGround, pCoalSeam, EnumGasValueForecastMethod.IsoLineMoveHeightAffect);
            GeoCellMAndFParaPoints pGeoCell = new GeoCellMAndFParaPoints(null, pFPPoints, new GAPForecastRuleSettingInfo(),
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, pGround, pCoalSeam);

            // Above 516 m the curve extends along M0 and below 584 m along M1. At 550 m, t = 34;
            // at t = 68 the parabola gives 0.6+68·M0+68·(M1−M0) = 0.6+68·M1 = 0.8, so it meets
            // both points.
            Assert.Equal(0.6 + (450 - 516) * M0, pGeoCell.CalGasPByDepth(450), 9);
            Assert.Equal(0.8 + (650 - 584) * M1, pGeoCell.CalGasPByDepth(650), 9);
            Assert.Equal(0.6 + 34 * M0 + 34 * 34 * (M1 - M0) / (584 - 516), pGeoCell.CalGasPByDepth(550), 9);
        }

        [Fact]
        public void ForecastPointGasValue_ConvertsPressureToContentAndContentToPressureByTheAdsorptionConstants()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            // Both conversion directions use the averaged parameters of seam 3's test points.
            GAPParamAvgValueInfo pAvg = GAPParamAvgValueInfo.GetGAPParamAvgValueInfo(FeatureLayer("GAP_FPPOINT_3"));

            double dblGasC = pServer.ForecastPointGasValue(SampleMine.PointInfo(300, 500, 1, EnumGasValueType.GasContent,
                EnumGasValueForecastMethod.AdsorbConstant, EnumGAPGasValueForecastState.OriginalCoalBed), "TLZ01", "rules");
            double dblGasP = pServer.ForecastPointGasValue(SampleMine.PointInfo(300, 500, 1, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.GasContentAdsorbConstant, EnumGAPGasValueForecastState.OriginalCoalBed), "TLZ01", "rules");

            Assert.Equal(PointGasValueForecast.GetGasCFromPByAdsorbConstant(0.6, pAvg), dblGasC, 9);
            // Converting the content-based pressure back to content gives 7.0, within 4 places.
            Assert.Equal(7.0, PointGasValueForecast.GetGasCFromPByAdsorbConstant(dblGasP, pAvg), 4);
            Assert.Equal(0.6, PointGasValueForecast.GetGasPFromCByAdsorbConstant(dblGasC, pAvg), 4);
            //超出0~20MPa的含量求不出压力
            Assert.Equal(0, PointGasValueForecast.GetGasPFromCByAdsorbConstant(1000, pAvg));
        }

        /// <summary>
        /// Depths: (300,500) 516 m, so N0 gives 0.2+0.0008·266 = 0.4128; (700,300) 584 m;
        /// (1300,500) 736 m; (1000,1100) 730 m.
        /// </summary>
        [Theory]
        [InlineData("N0", 300, 500, 1, 0.2 + 0.2 / 250 * (516 - 250))]    //无测点：按瓦斯风化带梯度
        [InlineData("N1", 700, 300, 1, 0.6 + (584 - 516) * M0)]           //一个单元一个测点
        [InlineData("N2", 1300, 500, 2, 0.8 + (736 - 584) * M1)]          //测点都在同一单元：全煤层用这一条曲线
        [InlineData("3", 1300, 500, 2, 1.3)]                              //测点在不同单元：用所在单元的测点
        [InlineData("N3", 1000, 1100, 3, 0.8 + 26 * M1 + (0.6 + 26 * M1) / 3)] //无测点的单元：由F3的两个关键点（埋深610、840）外推
        public void ForecastPointGasValue_UsesTheCurveThatTheTestPointSituationCallsFor(string CoalSeamCode, double x, double y, int GeoCellOID, double GasP)
        {
            PointGasValueForecastInitInfo pInfo = SampleMine.PointInfo(x, y, GeoCellOID, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed);
            // PointInfo always sets seam "3", so the case's seam code is put in afterwards.
            pInfo.CoalSeamCode = CoalSeamCode;

            Assert.Equal(GasP, SampleMine.NewServer().ForecastPointGasValue(pInfo, "TLZ01", "rules"), 9);
        }

        [Fact]
        public void ForecastPointGasValue_LowersThePressureInsideAPumpAreaByWhatThePumpRecordsDrained()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            // The first pump-area feature of seam 3 is used; the point (400,400) below lies inside
            // it.
            IFeature pPumpArea = FeatureLayer("GAP_PUMPAREA_3").FeatureClass.Search(null, false).NextFeature();
            GasPumpStatisticalInfo pPump = new GasPumpStatisticalInfo(pPumpArea, "TLZ01", "3",
                GAPParamAvgValueInfo.GetGAPParamAvgValueInfo(FeatureLayer("GAP_FPPOINT_3")));

            //两条抽放记录各91天，每分钟20*0.9*0.35 m3，煤量 400*400*3.0*1.4 t
            Assert.Equal(2 * 91 * 24 * 60 * 20 * 0.9 * 0.35 / (400 * 400 * 3.0 * 1.4), pPump.PumpGasContentIn1TCoal, 9);
            Assert.True(pPump.PumpDescendGasP > 0);
            Assert.Equal(SampleMine.Pressure(pServer, 400, 400, 1, EnumGAPGasValueForecastState.OriginalCoalBed) - pPump.PumpDescendGasP,
                SampleMine.Pressure(pServer, 400, 400, 1, EnumGAPGasValueForecastState.PumpDescendAffect), 9);
            // (700,300) lies outside the pump area, so it keeps the measured 0.80 MPa.
            Assert.Equal(0.8, SampleMine.Pressure(pServer, 700, 300, 1, EnumGAPGasValueForecastState.PumpDescendAffect), 9);
            //煤厚为空的抽放区算不出抽放量，不降低压力
            SampleMine.Execute("UPDATE GAP_PUMPAREA_3 SET CoalSeamThick=NULL");
            try
            {
                Assert.Equal(SampleMine.Pressure(pServer, 400, 400, 1, EnumGAPGasValueForecastState.OriginalCoalBed),
                    SampleMine.Pressure(pServer, 400, 400, 1, EnumGAPGasValueForecastState.PumpDescendAffect), 9);
            }
            finally
            {
                // The thickness is set back to 3.0, the value used in the tonnage above, even when
                // the assertion fails.
                SampleMine.Execute("UPDATE GAP_PUMPAREA_3 SET CoalSeamThick=3.0");
            }
        }

        [Fact]
        public void ForecastPointGasValue_TakesTheResidualPressureInsideAProtectedAreaAndTheLowerValueUnderBothEffects()
        {
            GAPServerObject pServer = SampleMine.NewServer();

            // (1600,400) lies in the protected area and takes the residual 0.35 MPa, while
            // (1300,500) outside it keeps 1.3.
            Assert.Equal(0.35, SampleMine.Pressure(pServer, 1600, 400, 2, EnumGAPGasValueForecastState.CoalBedExploitAffect), 9);
            Assert.Equal(1.3, SampleMine.Pressure(pServer, 1300, 500, 2, EnumGAPGasValueForecastState.CoalBedExploitAffect), 9);
            // With both effects the lower result wins: the protected residual here, and the
            // pump-lowered pressure at (400,400).
            Assert.Equal(0.35, SampleMine.Pressure(pServer, 1600, 400, 2, EnumGAPGasValueForecastState.CoalBedBothEffects), 9);
            Assert.Equal(SampleMine.Pressure(pServer, 400, 400, 1, EnumGAPGasValueForecastState.PumpDescendAffect),
                SampleMine.Pressure(pServer, 400, 400, 1, EnumGAPGasValueForecastState.CoalBedBothEffects), 9);
        }

        [Fact]
        public void ForecastPointGasValue_OutsideTheSeamsGeoCells_Fails()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            PointGasValueForecastInitInfo pInfo = SampleMine.PointInfo(300, 500, 99, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed);
            TestListener pListener = new TestListener("rules");
            pServer.OnGAPGasValueForecastFinished += pListener.GAPGasValueForecastFinishedCallback;

            // Geocell 99 is not in the seam. The value overload returns 32767, and the listener
            // overload returns false without raising an event within 500 ms.
            Assert.Equal(32767, pServer.ForecastPointGasValue(pInfo, "TLZ01", "rules"));
            Assert.False(pServer.ForecastPointGasValue(pInfo, pListener));
            Assert.False(pListener.ForecastFinished.WaitOne(500));
            //没有图层的煤层：初始化失败即预测失败
            pInfo.CoalSeamCode = "9";
            Assert.Equal(32767, pServer.ForecastPointGasValue(pInfo, "TLZ01", "rules"));
        }
    }
}
