using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Xunit;
using IXVOTEC.TELVOZO.GAPCommon;

namespace IXVOTEC.TELVOZO.GAPServer.Tests
{
    /// <summary>
    /// 像用户那样启动GAP服务程序，作为客户端经TCP远程调用它
    /// </summary>
    public class GAPServiceTests
    {
        [Fact]
        public void GAPService_PublishesTheServerAndNotifiesClientsWhenItsInputEnds()
        {
            //客户端通道：端口0，接收服务端回调
            BinaryServerFormatterSinkProvider pServerProvider = new BinaryServerFormatterSinkProvider();
            pServerProvider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary pProperties = new Hashtable();
            pProperties["name"] = "GAPTestClientChannel";
            pProperties["port"] = 0;
            TcpChannel pChannel = new TcpChannel(pProperties, new BinaryClientFormatterSinkProvider(), pServerProvider);
            ChannelServices.RegisterChannel(pChannel, false);

            ProcessStartInfo pStartInfo = new ProcessStartInfo("mono", "GAPService.exe");
            pStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            pStartInfo.UseShellExecute = false;
            pStartInfo.RedirectStandardInput = true;
            pStartInfo.RedirectStandardOutput = true;
            Process pService = Process.Start(pStartInfo);
            try
            {
                Assert.Contains("listening on tcp://localhost:", pService.StandardOutput.ReadLine());

                IGAPServer pServer = (IGAPServer)Activator.GetObject(typeof(IGAPServer),
                    "tcp://localhost:" + ConfigurationManager.AppSettings["GAPServerPort"] + "/GAPServer");
                TestListener pListener = new TestListener("job1");
                pServer.OnServerSdeMapUpDate += pListener.ServerSdeMapUpDateCallback;
                pServer.OnNotifyClientServerWillShutdown += pListener.NotifyClientServerWillShutdownCallback;

                Assert.Equal("TLZ01", pServer.MineCode);
                Assert.Equal("job1", Assert.Single(pServer.OnlineClientInfo).UserLoginID);
                //服务程序从数据库装载了地图
                Assert.Equal(0.80, pServer.ForecastPointGasValue(SampleMine.PointInfo(700, 300, 1, EnumGasValueType.GasPressure,
                    EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed), "TLZ01", "job1"), 6);

                pService.StandardInput.Close();

                Assert.True(pListener.ServerWillShutdown.WaitOne(20000));
                Assert.True(pService.WaitForExit(20000));
                Assert.Equal(0, pService.ExitCode);
            }
            finally
            {
                if (!pService.HasExited) pService.Kill();
                ChannelServices.UnregisterChannel(pChannel);
            }
        }
    }
}
