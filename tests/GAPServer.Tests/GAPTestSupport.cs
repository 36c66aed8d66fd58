/*
 * Shared helpers for the GAP server tests. TestListener stores whatever the server pushes and
 * signals one wait handle per kind of notification. SampleMine builds servers the way the service
 * does and runs raw SQL against the SDE database through Npgsql. The tests share one database and
 * the ServerMapEntity map singleton, so the assembly attribute makes them run one at a time.
 */
using System.Collections.Generic;
using System.Threading;
using Npgsql;
using Xunit;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.ServerCommon;
using IXVOTEC.TELVOZO.SystemConfig;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVOTEC.TELVOZO.GAPServer.Tests
{
    /// <summary>
    /// 测试用的客户端监听器：记录服务端推送的通知
    /// </summary>
    public class TestListener : GAPListenerBase
    {
        /// <summary>
        /// A ManualResetEvent stays set once signalled, so a WaitOne that starts after the callback
        /// has already run still succeeds.
        /// </summary>
        public readonly ManualResetEvent MapUpdated = new ManualResetEvent(false);
        public readonly ManualResetEvent ForecastFinished = new ManualResetEvent(false);
        public readonly ManualResetEvent ServerWillShutdown = new ManualResetEvent(false);
        /// <summary>
        /// Both the map-update callback and the forecast callback overwrite this, so it holds the
        /// arguments of whichever notification came last.
        /// </summary>
        public GAPCommonEventArgs LastArgs;
        public object Sender;
        public double ForecastValue;

        /// <summary>
        /// Only the login ID differs between listeners; the server writes it into the user columns
        /// that the tests filter on.
        /// </summary>
        public TestListener(string UserLoginID) : base("TLZ01", UserLoginID, "TESTCLIENT", "127.0.0.1", "GAP")
        {
        }

        protected override void OnServerSdeMapUpDate(object sender, GAPCommonEventArgs e)
        {
            // The fields are stored before Set, so a test that reads them after WaitOne returns
            // sees the values of this notification.
            LastArgs = e;
            MapUpdated.Set();
        }

        protected override void OnGAPGasValueForecastFinished(object sender, GAPCommonEventArgs e, PointGasValueForecastInitInfo pInfo, double GasValue)
        {
            Sender = sender;
            LastArgs = e;
            ForecastValue = GasValue;
            ForecastFinished.Set();
        }

        protected override void OnNotifyClientServerWillShutdown(object sender)
        {
            ServerWillShutdown.Set();
        }
    }

    /// <summary>
    /// 样例矿井（TLZ集团TLZ01矿3号煤层）上的服务对象与数据库查询
    /// </summary>
    public static class SampleMine
    {
        /// <summary>
        /// The code is used as the suffix of the seam's tables and layers, for example
        /// GAP_GEOCELL_3.
        /// </summary>
        public const string CoalSeamCode = "3";

        /// <summary>
        /// 与服务程序相同的方式创建服务对象：地图取自ServerMapEntity
        /// </summary>
        public static GAPServerObject NewServer()
        {
            // Every server built here shares the singleton map, so it sees reloads made by other
            // code, such as the map reload in TestSeams.
            return new GAPServerObject("TLZ", "TLZ01", ServerMapEntity.Instance.SdeMap);
        }

        public static PointGasValueForecastInitInfo PointInfo(double x, double y, int GeoCellOID, EnumGasValueType pType,
            EnumGasValueForecastMethod pMethod, EnumGAPGasValueForecastState pState)
        {
            // Only position, seam, geocell and the three enum choices are set; every other field
            // keeps its default.
            PointGasValueForecastInitInfo pInfo = new PointGasValueForecastInitInfo();
            pInfo.CoalSeamCode = CoalSeamCode;
            pInfo.XPos = x;
            pInfo.YPos = y;
            pInfo.GeoCellFeatureOID = GeoCellOID;
            pInfo.EnumGasValueType = pType;
            pInfo.EnumGasValueForecastMethod = pMethod;
            pInfo.EnumGAPGasValueForecastState = pState;
            return pInfo;
        }

        public static double Pressure(GAPServerObject pServer, double x, double y, int GeoCellOID, EnumGAPGasValueForecastState pState)
        {
            // The forecast always uses the isoline method with height effect and the user
            // "tester"; only the forecast state varies.
            return pServer.ForecastPointGasValue(PointInfo(x, y, GeoCellOID, EnumGasValueType.GasPressure,
                EnumGasValueForecastMethod.IsoLineMoveHeightAffect, pState), "TLZ01", "tester");
        }

        /// <summary>
        /// 煤层埋深：样例库的地面与煤层底板都是平面
        /// </summary>
        public static double Depth(double x, double y)
        {
            // For example, (300,500) gives 400+66+50 = 516 m and (700,300) gives 584 m.
            return 400 + 0.22 * x + 0.1 * y;
        }

        public static List<object[]> Rows(string Sql)
        {
            List<object[]> lstRows = new List<object[]>();
            // Each call opens its own connection. All columns of every row are copied in order,
            // and a query with no rows returns an empty list.
            using (NpgsqlConnection pConn = new NpgsqlConnection(TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
            {
                pConn.Open();
                using (NpgsqlCommand pCmd = new NpgsqlCommand(Sql, pConn))
                using (NpgsqlDataReader pReader = pCmd.ExecuteReader())
                {
                    while (pReader.Read())
                    {
                        object[] row = new object[pReader.FieldCount];
                        pReader.GetValues(row);
                        lstRows.Add(row);
                    }
                }
            }
            return lstRows;
        }

        public static void Execute(string Sql)
        {
            using (NpgsqlConnection pConn = new NpgsqlConnection(TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
            {
                pConn.Open();
                using (NpgsqlCommand pCmd = new NpgsqlCommand(Sql, pConn))
                {
                    // Callers pass several statements separated by semicolons in one string; they
                    // run in a single command.
                    pCmd.ExecuteNonQuery();
                }
            }
        }
    }
}
