/*
 * Runs the server's contour building, contour filling and area danger forecast jobs on the sample
 * mine. It then reads the shapes those jobs wrote back through SQL as WKT text and checks where
 * they lie, mostly by which stored piece contains a chosen point or by the depth at each piece's
 * centroid. The queries pick out each test's rows by the ID handed to its TestListener, so every
 * test uses its own ID. Tests that change shared tables restore them in a finally block right
 * after the job, before any check on its output, so a throwing job cannot leave the change behind.
 */
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Xunit;
using ESRI.ArcGIS.Geodatabase;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.ServerCommon;

namespace IXVOTEC.TELVOZO.GAPServer.Tests
{
    /// <summary>
    /// 等值线、等值线填充与区域突出危险性预测所依据的规则
    /// </summary>
    public class AreaForecastRuleTests
    {
        /// <summary>
        /// One reader is shared by all tests and helpers, and every SHAPE value read here is WKT
        /// text parsed with it.
        /// </summary>
        private static readonly WKTReader m_pWktReader = new WKTReader();

        /// <summary>
        /// Parses only the first column of each returned row, so the SQL must select SHAPE first
        /// and that column must come back as a string.
        /// </summary>
        private static List<Geometry> Shapes(string Sql)
        {
            return SampleMine.Rows(Sql).Select(r => m_pWktReader.Read((string)r[0])).ToList();
        }

        /// <summary>
        /// Stands for a whole piece by the depth the sample mine gives at its centroid; for a
        /// concave piece that point may lie outside the piece itself.
        /// </summary>
        private static double CentroidDepth(Geometry g)
        {
            return SampleMine.Depth(g.Centroid.X, g.Centroid.Y);
        }

        /// <summary>
        /// Runs a gas-pressure fill with the forecast method, forecast state and seam fixed. Only
        /// the two bound values, the range type and classification vary, and the listener ID is
        /// what the later queries match in USERID.
        /// </summary>
        private static bool Fill(string UserLoginID, double IsoValueFrom, double IsoValueTo, EnumFillRangeType pRangeType, bool IsClassification)
        {
            return SampleMine.NewServer().DoIsoLineFill(new IsoLineFillInitInfo(IsoValueFrom, IsoValueTo, pRangeType, EnumFillValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed, SampleMine.CoalSeamCode, IsClassification),
                new TestListener(UserLoginID));
        }

        [Fact]
        public void CreateGasValueIsoline_UnderProtectiveSeamMining_DrawsTheLowPressureRoundTheProtectedArea()
        {
            // The first two values are both 0.5, and cell 2 is chosen so that away from the
            // protected area its pressures never reach that level.
            IsoLineBuildInitInfo pInfo = new IsoLineBuildInitInfo(0.5, 0.5, 0.25, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.LossPre, SampleMine.CoalSeamCode, true);
            pInfo.GeoCellOID = 2;

            Assert.True(SampleMine.NewServer().CreateGasValueIsoline(pInfo, new TestListener("lossPre")));

            //2号单元压力都在1.0以上，只有被保护区（残余压力0.35）周围才有0.5的等值线
            List<Geometry> lstLines = Shapes("SELECT SHAPE FROM GAP_GASPRESSURE_ISOLINE_3 WHERE USERID='lossPre'");
            Geometry pProtectedArea = m_pWktReader.Read("POLYGON((1400 200,1400 600,1800 600,1800 200,1400 200))");
            Assert.NotEmpty(lstLines);
            // Every vertex of every stored line must lie within 100 units of the protected square
            // (x 1400–1800, y 200–600), so a contour drawn anywhere else in the cell fails.
            // NotEmpty comes first because All passes on an empty list.
            Assert.All(lstLines.SelectMany(g => g.Coordinates), c => Assert.True(pProtectedArea.Distance(new Point(c)) < 100));
        }

        [Fact]
        public void DoIsoLineFill_GreaterThanAndBetweenFillTheDeepPiecesAndTheBand()
        {
            Assert.True(Fill("fillGreater", 0.74, 0.74, EnumFillRangeType.GreaterThan, false));
            Assert.True(Fill("fillBetween", 0.6, 0.74, EnumFillRangeType.Between, false));

            List<Geometry> lstDeep = Shapes("SELECT SHAPE FROM GAP_ISOLINEFILL_3 WHERE USERID='fillGreater' AND ISFILLED=1");
            List<Geometry> lstShallow = Shapes("SELECT SHAPE FROM GAP_ISOLINEFILL_3 WHERE USERID='fillGreater' AND ISFILLED=0");
            // Every unfilled piece must sit shallower than every filled one: the deepest unfilled
            // centroid has to be above the shallowest filled one. Max and Min throw on an empty
            // list, so both kinds of piece must exist.
            Assert.True(lstShallow.Max(CentroidDepth) < lstDeep.Min(CentroidDepth));
            //0.6~0.74之间的带：比0.6浅的块和比0.74深的块都不填充
            List<Geometry> lstBand = Shapes("SELECT SHAPE FROM GAP_ISOLINEFILL_3 WHERE USERID='fillBetween' AND ISFILLED=1");
            List<Geometry> lstOutside = Shapes("SELECT SHAPE FROM GAP_ISOLINEFILL_3 WHERE USERID='fillBetween' AND ISFILLED=0");
            Assert.NotEmpty(lstBand);
            // The band must be bounded on both sides: one unfilled piece lies shallower than the
            // shallowest band piece and another deeper than the deepest.
            Assert.Contains(lstOutside, g => CentroidDepth(g) < lstBand.Min(CentroidDepth));
            Assert.Contains(lstOutside, g => CentroidDepth(g) > lstBand.Max(CentroidDepth));
        }

        [Fact]
        public void DoIsoLineFill_ByDepth_ClassifiesEachGeoCellByItsOwnNodes()
        {
            Assert.True(SampleMine.NewServer().DoIsoLineFill(new IsoLineFillInitInfo(600, 600, EnumFillRangeType.LessThan, EnumFillValueType.Depth,
                EnumGasValueForecastMethod.DepthRegression, EnumGAPGasValueForecastState.OriginalCoalBed, SampleMine.CoalSeamCode, false),
                new TestListener("fillDepth")));

            //1号单元埋深400~720m，多数节点浅于600m；2号单元埋深620m以上
            List<object[]> lstPieces = SampleMine.Rows("SELECT ISFILLED, SHAPE FROM GAP_ISOLINEFILL_3 WHERE USERID='fillDepth'");
            // Single demands that exactly one stored piece contains each point, throwing on none
            // or several. The point in cell 1 must be filled (1) and the one in cell 2 unfilled
            // (0).
            Assert.Equal(new object[] { 1, 0 }, new[] { new Point(500, 500), new Point(1500, 500) }
                .Select(p => lstPieces.Single(r => m_pWktReader.Read((string)r[1]).Contains(p))[0]).ToArray());
        }

        [Fact]
        public void DoIsoLineFill_WithClassification_NumbersEveryPiece()
        {
            Assert.True(Fill("fillClass", 0.6, 0.74, EnumFillRangeType.Between, true));

            List<object[]> lstPieces = SampleMine.Rows("SELECT ISFILLED FROM GAP_ISOLINEFILL_3 WHERE USERID='fillClass' ORDER BY ISFILLED");
            // More than two pieces means classification gives at least three numbers, not just a
            // filled/unfilled split.
            Assert.True(lstPieces.Count > 2);
            // The sorted ISFILLED values must be exactly 0, 1, …, n−1, so each number is used once
            // with no gap; with four pieces they must read 0, 1, 2, 3.
            Assert.Equal(Enumerable.Range(0, lstPieces.Count).Cast<object>().ToArray(), lstPieces.Select(r => r[0]).ToArray());
        }

        [Fact]
        public void DoAreaDangerForecast_WithoutOutburstHistory_GradesTheDeepZoneAsGeneralDanger()
        {
            AreaDangerForecastInitInfo pInfo = new AreaDangerForecastInitInfo();
            pInfo.CoalSeamCode = SampleMine.CoalSeamCode;
            // The job runs with the seam's CoalDngLevel at 0. The finally block writes 1 back even
            // when the job throws, before the zones are checked.
            SampleMine.Execute("UPDATE GAP_COALSEAMPARAM SET CoalDngLevel=0");
            try
            {
                Assert.True(SampleMine.NewServer().DoAreaDangerForecast(pInfo, new TestListener("dngLevel0")));
            }
            finally
            {
                SampleMine.Execute("UPDATE GAP_COALSEAMPARAM SET CoalDngLevel=1");
            }

            List<object[]> lstZones = SampleMine.Rows("SELECT DNGGRADE, SHAPE FROM GAP_AREADNGRESULT_3 WHERE TSTPERSON='dngLevel0'");
            // Only grades 1 and 2 may appear, each at least once; Distinct and OrderBy make the
            // check independent of how many zones there are and of row order.
            Assert.Equal(new object[] { 1, 2 }, lstZones.Select(r => r[0]).Distinct().OrderBy(v => v).ToArray());
            // If zones overlap, First takes the first zone containing the point, and that zone
            // must have grade 2.
            Assert.Equal(2, lstZones.First(r => m_pWktReader.Read((string)r[1]).Contains(new Point(1600, 500)))[0]);
        }

        [Fact]
        public void DoAreaDangerForecast_MarksTheZonesAlongFissuresAndFaults()
        {
            AreaDangerForecastInitInfo pInfo = new AreaDangerForecastInitInfo();
            pInfo.CoalSeamCode = SampleMine.CoalSeamCode;
            //一条落差为空的裂隙带，一条终点高于起点、近突出点的折线裂隙带
            SampleMine.Execute("INSERT INTO GAP_TECTONIC_3 (SHAPE, NAME, FDirect, Fall, TYPE) VALUES"
                + " ('LINESTRING (100 100,150 300)', 'L1', 1, NULL, 1), ('LINESTRING (1000 520,700 600,600 800)', 'L2', 1, 20, 1)");
            try
            {
                Assert.True(SampleMine.NewServer().DoAreaDangerForecast(pInfo, new TestListener("geology")));
            }
            finally
            {
                SampleMine.Execute("DELETE FROM GAP_TECTONIC_3 WHERE NAME IN ('L1', 'L2')");
            }

            //浅部（埋深不到672.5m）只有构造带是严重突出危险区：F2两侧，L2沿末段延到井田边界
            List<object[]> lstZones = SampleMine.Rows("SELECT DNGGRADE, SHAPE FROM GAP_AREADNGRESULT_3 WHERE TSTPERSON='geology'");
            // (525, 950) lies on L2's last segment, (700,600)→(600,800), carried past its end:
            // from (600,800), stepping 150 in y moves −75 in x. (200, 200) is about 73 units from
            // L1, yet it must stay grade 1.
            Assert.Equal(new object[] { 3, 3, 1 }, new[] { new Point(400, 850), new Point(525, 950), new Point(200, 200) }
                .Select(p => lstZones.First(r => m_pWktReader.Read((string)r[1]).Contains(p))[0]).ToArray());
        }

        [Fact]
        public void AreaJobs_InsideAnOpenEditSession_LeaveItOpen()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            TestListener pListener = new TestListener("editing");
            IsoLineBuildInitInfo pIsolineInfo = new IsoLineBuildInitInfo(0.5, 1.5, 0.25, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed, SampleMine.CoalSeamCode, false);
            pIsolineInfo.GeoCellOID = 1;
            AreaDangerForecastInitInfo pDangerInfo = new AreaDangerForecastInitInfo();
            pDangerInfo.CoalSeamCode = SampleMine.CoalSeamCode;
            IWorkspaceEdit pWorkspaceEdit = ServerMapEntity.Instance.CurWorkSpace as IWorkspaceEdit;
            // StartEditing(false) opens the session without undo/redo. After each job below the
            // session must still be open, not stopped or saved by the job.
            pWorkspaceEdit.StartEditing(false);
            try
            {
                Assert.True(pServer.CreateGasValueIsoline(pIsolineInfo, pListener));
                Assert.True(pWorkspaceEdit.IsBeingEdited());
                Assert.True(pServer.DoIsoLineFill(new IsoLineFillInitInfo(0.74, 0.74, EnumFillRangeType.LessThan, EnumFillValueType.GasPressure,
                    EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed, SampleMine.CoalSeamCode, false), pListener));
                Assert.True(pWorkspaceEdit.IsBeingEdited());
                Assert.True(pServer.DoAreaDangerForecast(pDangerInfo, pListener));
                Assert.True(pWorkspaceEdit.IsBeingEdited());
            }
            finally
            {
                // StopEditing(true) ends the session and saves what the jobs wrote, even when an
                // assertion fails.
                pWorkspaceEdit.StopEditing(true);
            }
        }

        [Fact]
        public void AreaJobs_ThatCannotRun_ReportFailure()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            TestListener pListener = new TestListener("failures");
            IsoLineBuildInitInfo pIsolineInfo = new IsoLineBuildInitInfo(0.5, 1.5, 0.25, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed, SampleMine.CoalSeamCode, false);
            // Cell 99 and seam "9" must make each job fail by returning false; an exception would
            // fail the test as well.
            pIsolineInfo.GeoCellOID = 99;
            AreaDangerForecastInitInfo pDangerInfo = new AreaDangerForecastInitInfo();
            pDangerInfo.CoalSeamCode = "9";

            Assert.False(pServer.CreateGasValueIsoline(pIsolineInfo, pListener));
            Assert.False(pServer.DoIsoLineFill(new IsoLineFillInitInfo(0.74, 0.74, EnumFillRangeType.LessThan, EnumFillValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed, "9", false), pListener));
            Assert.False(pServer.DoAreaDangerForecast(pDangerInfo, pListener));
        }
    }
}
