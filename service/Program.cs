/*
 * Runs the GAP remoting service. It reads the group, mine and port from the application settings,
 * builds one GAPServerObject, publishes it over a TCP channel and then blocks in WaitForStop. Once
 * a stop arrives, it tells clients the service is closing, pauses, withdraws the object and
 * removes the channel, in that order, and returns 0.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.GAPServer;
using IXVOTEC.TELVOZO.ServerCommon;

namespace IXVOTEC.TELVOZO.GAPService
{
    /// <summary>
    /// GAP服务程序：读取配置，装载服务端地图，创建并发布GAPServerObject；
    /// 收到Ctrl+C、SIGTERM或输入结束时通知客户端服务即将关闭，然后退出
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            string GroupCode = ConfigurationManager.AppSettings["GroupCode"];
            string MineCode = ConfigurationManager.AppSettings["MineCode"];
            // int.Parse throws when GAPServerPort is absent or is not an integer, so the process
            // ends before any channel opens.
            int Port = int.Parse(ConfigurationManager.AppSettings["GAPServerPort"]);

            GAPServerObject pGAPServer = new GAPServerObject(GroupCode, MineCode, ServerMapEntity.Instance.SdeMap);

            //客户端要订阅服务端事件，两端的格式化器都需要Full级别
            BinaryServerFormatterSinkProvider pServerProvider = new BinaryServerFormatterSinkProvider();
            pServerProvider.TypeFilterLevel = TypeFilterLevel.Full;
            BinaryClientFormatterSinkProvider pClientProvider = new BinaryClientFormatterSinkProvider();
            IDictionary pChannelProperties = new Hashtable();
            pChannelProperties["name"] = "GAPServerChannel";
            pChannelProperties["port"] = Port;
            TcpChannel pChannel = new TcpChannel(pChannelProperties, pClientProvider, pServerProvider);
            ChannelServices.RegisterChannel(pChannel, false);
            // Publishes this one existing instance under GAPServiceName, so every client shares it
            // and its state; the same name is the URI path printed below.
            RemotingServices.Marshal(pGAPServer, pGAPServer.GAPServiceName, typeof(IGAPServer));

            Console.WriteLine("{0} listening on tcp://localhost:{1}/{2} (group {3}, mine {4}); Ctrl+C, SIGTERM or end of input stops it",
                pGAPServer.GAPServiceName, Port, pGAPServer.GAPServiceName, GroupCode, MineCode);

            WaitForStop();

            // Clients are told while the object is still published and the channel still open;
            // after Disconnect and UnregisterChannel they could no longer reach it.
            pGAPServer.NotifyClientServerWillShutdown();
            Thread.Sleep(1000); //通知是异步发出的，稍等送达
            RemotingServices.Disconnect(pGAPServer);
            ChannelServices.UnregisterChannel(pChannel);
            Console.WriteLine("{0} stopped", pGAPServer.GAPServiceName);
            return 0;
        }

        /// <summary>
        /// 等待SIGINT、SIGTERM或标准输入结束
        /// </summary>
        private static void WaitForStop()
        {
            // Whichever watcher thread finishes first sets this event. Both are background
            // threads, so the one still waiting does not keep the process alive after Main
            // returns.
            ManualResetEvent pStopEvent = new ManualResetEvent(false);

            Thread pSignalThread = new Thread(() =>
            {
                UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
                pStopEvent.Set();
            });
            pSignalThread.IsBackground = true;
            pSignalThread.Start();

            Thread pInputThread = new Thread(() =>
            {
                // Lines typed are discarded. ReadLine returns null only at end of input, so with
                // input already at its end (for example, redirected from an empty file) the
                // service stops right after starting.
                while (Console.In.ReadLine() != null) { }
                pStopEvent.Set();
            });
            pInputThread.IsBackground = true;
            pInputThread.Start();

            pStopEvent.WaitOne();
        }
    }
}
