/*
 * Runs each job of a GAPServerObject against the sample mine and checks what it leaves behind: the
 * value it returns, the rows it writes to the database and the notifications it pushes to
 * listeners. The jobs covered are point forecasts, whole-seam isolines, isoline fill, area danger
 * grading, the client list and shutdown notice. Every test builds a fresh server over the shared
 * ServerMapEntity map and subscribes a TestListener before calling the job. It then reads the
 * result tables through SampleMine.Rows, filtered by the listener's login ID. Geometry comes back
 * as WKT text and is parsed for depth and area checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Xunit;
using ESRI.ArcGIS.Carto;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.ServerCommon;

namespace IXVOTEC.TELVOZO.GAPServer.Tests
{
    /// <summary>
    /// GAPServerObject的各项任务，在样例矿井上运行
    /// </summary>
    public class GAPServerJobTests
    {
        /// <summary>
        /// One reader is shared by all tests; each SHAPE column is selected as text and parsed here
        /// into NetTopologySuite geometries.
        /// </summary>
        private static readonly WKTReader m_pWktReader = new WKTReader();

        [Fact]
        public void ForecastPointGasValue_AtATestPoint_GivesItsMeasuredPressureAndSavesALogRow()
        {
            // By SampleMine.Depth, (300,500) lies at 400+66+50 = 516 m, the depth of the 0.60 MPa
            // test point in geocell 1, so the forecast must reproduce the measured value.
            GAPServerObject pServer = SampleMine.NewServer();

            // This overload returns the value directly; "point" is the user login ID, and it is
            // what the log query below filters on.
            double dblGasP = pServer.ForecastPointGasValue(SampleMine.PointInfo(300, 500, 1, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed), "TLZ01", "point");

            Assert.Equal(0.60, dblGasP, 6);
            // Filtering on this test's login ID keeps rows written by other tests out;
            // Assert.Single then requires exactly one log row per forecast call.
            List<object[]> lstLogs = SampleMine.Rows("SELECT MineCode, CoalSeamCode, TaskType, GasValueType, ForecastMethod, ForecastState FROM GAP_FORECASTLOG WHERE UserLoginID='point'");
            Assert.Single(lstLogs);
            // Enum settings are stored as their int values, while the coal seam code is stored as
            // the text "3".
            Assert.Equal(new object[] { "TLZ01", "3", (int)EnumGAPForecastTaskType.SinglePointGasValueForecast, (int)EnumGasValueType.GasPressure,
                (int)EnumGasValueForecastMethod.IsoLineMoveHeightAffect, (int)EnumGAPGasValueForecastState.OriginalCoalBed }, lstLogs[0]);
        }

        [Fact]
        public void ForecastPointGasValue_ForAListener_PushesTheValueToIt()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            TestListener pListener = new TestListener("listener");
            // The listener overload only starts the job and returns a bool; the value arrives
            // later through this event, which is why the test waits on the listener instead of
            // reading a return value.
            pServer.OnGAPGasValueForecastFinished += pListener.GAPGasValueForecastFinishedCallback;

            Assert.True(pServer.ForecastPointGasValue(SampleMine.PointInfo(1300, 500, 2, EnumGasValueType.GasContent,
                EnumGasValueForecastMethod.GasContentIsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed), pListener));

            Assert.True(pListener.ForecastFinished.WaitOne(10000));
            // (1300,500) lies in geocell 2 at 400+286+50 = 736 m.
            Assert.Equal(10.5, pListener.ForecastValue, 6);
            Assert.Equal("listener", pListener.LastArgs.UserLoginID);
        }

        [Fact]
        public void CreateGasValueIsoline_ForTheWholeSeam_SavesPressureIsolinesForTheUserAndReloadsTheMap()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            TestListener pListener = new TestListener("isoline");
            pServer.OnServerSdeMapUpDate += pListener.ServerSdeMapUpDateCallback;
            // The layer object is kept so the test can check that the map reload after the job put
            // a new layer object at index 0.
            ILayer pLayerBefore = ServerMapEntity.Instance.SdeMap.get_Layer(0);
            // A range from 0.5 to 1.5 in steps of 0.25 gives the five values 0.5, 0.75, 1.0, 1.25
            // and 1.5 that are checked below.
            IsoLineBuildInitInfo pInfo = new IsoLineBuildInitInfo(0.5, 1.5, 0.25, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed, SampleMine.CoalSeamCode, false);
            pInfo.IsBuildWholeCoalSeamIsoLines = true;

            Assert.True(pServer.CreateGasValueIsoline(pInfo, pListener));

            List<object[]> lstLines = SampleMine.Rows("SELECT VALUE, SHAPE FROM GAP_GASPRESSURE_ISOLINE_3 WHERE USERID='isoline'");
            // One value can span several rows, so rows are grouped by VALUE and the depth is
            // averaged over every vertex of all lines that share that value.
            Dictionary<double, double> dicMeanDepth = lstLines.GroupBy(r => (double)r[0]).ToDictionary(g => g.Key,
                g => g.SelectMany(r => m_pWktReader.Read((string)r[1]).Coordinates).Average(c => SampleMine.Depth(c.X, c.Y)));
            Assert.Equal(new[] { 0.5, 0.75, 1.0, 1.25, 1.5 }, dicMeanDepth.Keys.OrderBy(v => v).ToArray());
            //压力随埋深增大：数值越大的等值线越深
            Assert.True(dicMeanDepth[0.75] < dicMeanDepth[1.0] && dicMeanDepth[1.0] < dicMeanDepth[1.25]);
            Assert.True(pListener.MapUpdated.WaitOne(10000));
            Assert.Equal("isoline", pListener.LastArgs.UserLoginID);
            Assert.NotSame(pLayerBefore, ServerMapEntity.Instance.SdeMap.get_Layer(0));
        }

        [Fact]
        public void DoIsoLineFill_BelowTheOutburstPressure_SplitsTheGeoCellsIntoFilledShallowAndUnfilledDeepPieces()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            TestListener pListener = new TestListener("fill");
            pServer.OnServerSdeMapUpDate += pListener.ServerSdeMapUpDateCallback;
            // Cells below 0.74 MPa are filled, so the split runs along the depth at which the
            // forecast pressure reaches 0.74.
            IsoLineFillInitInfo pInfo = new IsoLineFillInitInfo(0.74, 0.74, EnumFillRangeType.LessThan, EnumFillValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed, SampleMine.CoalSeamCode, false);

            Assert.True(pServer.DoIsoLineFill(pInfo, pListener));

            List<object[]> lstPieces = SampleMine.Rows("SELECT ISFILLED, SHAPE FROM GAP_ISOLINEFILL_3 WHERE USERID='fill'");
            // ISFILLED separates the pieces: 1 marks a filled piece and 0 an unfilled one.
            Geometry[] pFilled = lstPieces.Where(r => (int)r[0] == 1).Select(r => m_pWktReader.Read((string)r[1])).ToArray();
            Geometry[] pUnfilled = lstPieces.Where(r => (int)r[0] == 0).Select(r => m_pWktReader.Read((string)r[1])).ToArray();
            Assert.NotEmpty(pFilled);
            Assert.NotEmpty(pUnfilled);
            //各块拼起来正好是两个地质单元
            Assert.Equal(2000000, lstPieces.Sum(r => m_pWktReader.Read((string)r[1]).Area), 0);
            // Every filled centroid must be shallower than every unfilled one, because pressure
            // grows with depth.
            Assert.True(pFilled.Max(g => SampleMine.Depth(g.Centroid.X, g.Centroid.Y)) < pUnfilled.Min(g => SampleMine.Depth(g.Centroid.X, g.Centroid.Y)));
            Assert.True(pListener.MapUpdated.WaitOne(10000));
        }

        [Fact]
        public void DoAreaDangerForecast_GradesTheMineFieldAndSavesTheZones()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            TestListener pListener = new TestListener("danger");
            pServer.OnServerSdeMapUpDate += pListener.ServerSdeMapUpDateCallback;
            // Only the seam code is set; every other grading setting keeps the value from the
            // info's constructor.
            AreaDangerForecastInitInfo pInfo = new AreaDangerForecastInitInfo();
            pInfo.CoalSeamCode = SampleMine.CoalSeamCode;

            Assert.True(pServer.DoAreaDangerForecast(pInfo, pListener));

            // TSTPERSON carries the login ID here, and ORDER BY DNGGRADE fixes the order that
            // Distinct returns below.
            List<object[]> lstZones = SampleMine.Rows("SELECT DNGGRADE, NAME, SHAPE FROM GAP_AREADNGRESULT_3 WHERE TSTPERSON='danger' ORDER BY DNGGRADE");
            Assert.Equal(new object[] { 1, 3 }, lstZones.Select(r => r[0]).Distinct().ToArray());
            Assert.Equal(new object[] { "突出威胁区", "严重突出危险区" }, lstZones.Select(r => r[1]).Distinct().ToArray());
            //比最浅的突出点（埋深约672.5m）浅的是突出威胁区，深的（有突出史）是严重突出危险区，两个地质单元都是
            Assert.Equal(new object[] { 1, 3, 1, 3 }, new[] { new Point(200, 200), new Point(900, 950), new Point(1100, 50), new Point(1600, 500) }
                .Select(p => lstZones.First(r => m_pWktReader.Read((string)r[2]).Contains(p))[0]).ToArray());
            Assert.True(pListener.MapUpdated.WaitOne(10000));
        }

        [Fact]
        public void OnlineClientInfo_ListsTheSubscribedListener()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            TestListener pListener = new TestListener("online");
            pServer.OnServerSdeMapUpDate += pListener.ServerSdeMapUpDateCallback;

            // OnlineClientInfo yields the subscribed listener objects themselves, so one
            // subscription gives exactly one entry, and it is the same instance.
            Assert.Same(pListener, Assert.Single(pServer.OnlineClientInfo));
            Assert.Equal(new[] { "TLZ", "TLZ01", "GAPServer" }, new[] { pServer.GroupCode, pServer.MineCode, pServer.GAPServiceName });
        }

        [Fact]
        public void NotifyClientServerWillShutdown_TellsTheSubscribedListener()
        {
            GAPServerObject pServer = SampleMine.NewServer();
            TestListener pListener = new TestListener("shutdown");
            pServer.OnNotifyClientServerWillShutdown += pListener.NotifyClientServerWillShutdownCallback;

            pServer.NotifyClientServerWillShutdown();

            // The wait is needed because the notice reaches the listener through its callback,
            // which may not have run by the time NotifyClientServerWillShutdown returns.
            Assert.True(pListener.ServerWillShutdown.WaitOne(10000));
        }
    }
}
