/*
 * Starts the real GAP service under mono from its own build output folder and uses it as a remote
 * client would, over .NET Remoting TCP. The test first registers its own TCP channel, so the
 * service can call back into the listeners that live in this process. It then waits for the
 * service to print that it is listening, and only after that connects to the IGAPServer URL.
 * Through the proxy it checks a forecast push, the dropping of a disconnected listener and a clean
 * shutdown. The shutdown is triggered by closing the service's standard input.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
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
        public void GAPService_PushesEventsToAClientWhoseAssemblyItCannotLoad()
        {
            //客户端通道：端口0，接收服务端回调
            BinaryServerFormatterSinkProvider pServerProvider = new BinaryServerFormatterSinkProvider();
            // Full deserialization lets the callbacks that come in from the server carry object
            // references and event arguments; the Low filter level would reject them.
            pServerProvider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary pProperties = new Hashtable();
            pProperties["name"] = "GAPTestClientChannel";
            // Port 0 lets the system pick a free port, and object references passed to the server
            // carry that address back to this channel.
            pProperties["port"] = 0;
            TcpChannel pChannel = new TcpChannel(pProperties, new BinaryClientFormatterSinkProvider(), pServerProvider);
            ChannelServices.RegisterChannel(pChannel, false);

            //像README那样从服务程序自己的输出目录启动：那里没有本测试程序集
            ProcessStartInfo pStartInfo = new ProcessStartInfo("mono", "GAPService.exe");
            // The path climbs from the test's output folder to the service's net48 output, so the
            // service runs without this test assembly beside it.
            pStartInfo.WorkingDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../service/bin/Debug/net48"));
            pStartInfo.UseShellExecute = false;
            // Standard input is redirected because closing it later is how the test asks the
            // service to shut down.
            pStartInfo.RedirectStandardInput = true;
            pStartInfo.RedirectStandardOutput = true;
            Process pService = Process.Start(pStartInfo);
            try
            {
                // ReadLine blocks until the service writes its first line, so the proxy below is
                // not created before the service listens.
                Assert.Contains("listening on tcp://localhost:", pService.StandardOutput.ReadLine());

                IGAPServer pServer = (IGAPServer)Activator.GetObject(typeof(IGAPServer),
                    "tcp://localhost:" + ConfigurationManager.AppSettings["GAPServerPort"] + "/GAPServer");
                TestListener pListener = new TestListener("service");
                pServer.OnServerSdeMapUpDate += pListener.ServerSdeMapUpDateCallback;
                pServer.OnGAPGasValueForecastFinished += pListener.GAPGasValueForecastFinishedCallback;
                pServer.OnNotifyClientServerWillShutdown += pListener.NotifyClientServerWillShutdownCallback;

                Assert.Equal("TLZ01", pServer.MineCode);
                Assert.Same(pListener, Assert.Single(pServer.OnlineClientInfo));
                //服务程序从数据库装载了地图，预测值推送给了监听器
                Assert.True(pServer.ForecastPointGasValue(SampleMine.PointInfo(700, 300, 1, EnumGasValueType.GasPressure,
                    EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed), pListener));
                Assert.True(pListener.ForecastFinished.WaitOne(20000));
                // (700,300) lies at 400+154+30 = 584 m, the depth of the 0.80 MPa test point.
                Assert.Equal(0.80, pListener.ForecastValue, 6);
                //服务对象以IGAPServer发布：客户端不必装载GAPServerObject所引用的ESRI程序集
                Assert.False(pListener.Sender is GAPServerObject);

                //客户端撤下的监听器：地图更新的通知送不到它，服务端把它从订阅中去除
                TestListener pGoneListener = new TestListener("gone");
                pServer.OnServerSdeMapUpDate += pGoneListener.ServerSdeMapUpDateCallback;
                Assert.Equal(2, pServer.OnlineClientInfo.Count);
                RemotingServices.Disconnect(pGoneListener);
                // The fill job ends with a map update pushed to every subscriber, and the delivery
                // to the disconnected listener fails.
                Assert.True(pServer.DoIsoLineFill(new IsoLineFillInitInfo(0.74, 0.74, EnumFillRangeType.LessThan, EnumFillValueType.GasPressure,
                    EnumGasValueForecastMethod.IsoLineMoveHeightAffect, EnumGAPGasValueForecastState.OriginalCoalBed, "3", false), pListener));
                Assert.True(pListener.MapUpdated.WaitOne(20000));
                // Removing the dead subscriber can finish after pListener is signalled, so the
                // count is polled up to 100 times at 200 ms, about 20 s in total.
                int intOnline = 2;
                for (int i = 0; i < 100 && intOnline != 1; i++)
                {
                    System.Threading.Thread.Sleep(200);
                    intOnline = pServer.OnlineClientInfo.Count;
                }
                Assert.Equal(1, intOnline);

                pService.StandardInput.Close();

                // Closing standard input must first produce the shutdown notice, then a process
                // exit with code 0.
                Assert.True(pListener.ServerWillShutdown.WaitOne(20000));
                Assert.True(pService.WaitForExit(20000));
                Assert.Equal(0, pService.ExitCode);
            }
            finally
            {
                // Killing the service and unregistering the named channel keep a failed run from
                // leaving a running process or a registered channel for later tests.
                if (!pService.HasExited) pService.Kill();
                ChannelServices.UnregisterChannel(pChannel);
            }
        }
    }
}
