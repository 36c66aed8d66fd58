/*
 * Runs gas-content forecasts, isoline builds, isoline fills and area outburst forecasts for remote
 * clients against one in-memory map that all calls share, then tells subscribed client listeners
 * about the result. Each task method takes lock(this), builds a worker object over m_MemoryMap,
 * runs it, writes a GAPForecastLogInfo record to the database and then broadcasts. The three
 * events keep their own backing delegate fields, and their add/remove accessors are Synchronized,
 * which also locks on this. So a client subscribing or unsubscribing waits while a task is
 * running. When invoking a subscriber throws, that subscriber is removed from the event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Net.Sockets;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry; //几何
using ESRI.ArcGIS.Geodatabase;//地理数据库，ISchemaLockManager

using IXVOTEC.TELVOZO.MetadataLib;
using IXVOTEC.TELVOZO.MapLayerManagerLib;
using IXVOTEC.TELVOZO.ZipName;
using IXVOTEC.TELVOZO.ServerCommon;
using IXVOTEC.TELVOZO.GAPCommon;
using IXVOTEC.TELVOZO.SubSystemManager;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// 瓦斯评价分析系统的服务端对象类
    /// </summary>
    public class GAPServerObject : MarshalByRefObject, IXVOTEC.TELVOZO.GAPCommon.IGAPServer
    {
        #region 外部成员

        /// <summary>
        /// 当服务器数据更改时通知各客户端
        /// </summary>
        public event ServerSdeMapUpDateDelegate OnServerSdeMapUpDate
        {
            // On an instance method, MethodImplOptions.Synchronized locks on this, the same
            // monitor the task methods take with lock(this), so subscription changes and running
            // tasks never overlap.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_ServerSdeMapUpDate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_ServerSdeMapUpDate -= value; }
        }

        /// <summary>
        /// 当某个客户端预测完瓦斯含量后，通知其它客户端预测完毕
        /// </summary>
        public event GAPGasValueForecastFinishedDelegate OnGAPGasValueForecastFinished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_GAPGasValueForecastFinished += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_GAPGasValueForecastFinished -= value; }
        }

        /// <summary>
        /// 服务端通知客户端某种状态即将发生（如即将关闭），客户端根据通知作相应处理
        /// </summary>
        public event GAPNotifyDelegate OnNotifyClientServerWillShutdown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_NotifyClientServerWillShutDown += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_NotifyClientServerWillShutDown -= value; }
        }

        #endregion

        #region 成员变量声明

        /// <summary>
        /// Backing stores for the three events. Broadcasts read them through GetInvocationList, and
        /// failed subscribers are removed either here directly (synchronous failure) or through the
        /// event accessor (failure reported in an async callback).
        /// </summary>
        private IXVOTEC.TELVOZO.GAPCommon.ServerSdeMapUpDateDelegate m_ServerSdeMapUpDate;
        private IXVOTEC.TELVOZO.GAPCommon.GAPGasValueForecastFinishedDelegate m_GAPGasValueForecastFinished;
        private IXVOTEC.TELVOZO.GAPCommon.GAPNotifyDelegate m_NotifyClientServerWillShutDown;

        /// <summary>
        /// 集团公司代码
        /// </summary>
        private string m_GroupCode = "";
        /// <summary>
        /// 子矿井代码
        /// </summary>
        private string m_MineCode = "";
        /// <summary>
        /// 内存地图
        /// </summary>
        private IMap m_MemoryMap = null;

        #endregion

        #region 构造函数和析构函数
        /// <summary>
        /// Stores the arguments as given without checks; a null map is passed on to every worker
        /// later.
        /// </summary>
        public GAPServerObject(string GroupCode, string MineCode, IMap pMemoryMap)
        {
            m_GroupCode = GroupCode;
            m_MineCode = MineCode;
            m_MemoryMap = pMemoryMap;
        }
        #endregion

        #region 外部方法
        /// <summary>
        /// 通知客户端服务器即将关闭
        /// </summary>
        public void NotifyClientServerWillShutdown()
        {
            // Dispatches with BeginInvoke and no callback, so the method returns without waiting
            // for clients. Only an exception thrown by BeginInvoke itself removes a subscriber
            // here, and any exception that escapes is logged rather than thrown.
            try
            {
                if (m_NotifyClientServerWillShutDown == null) return;
                // GetInvocationList returns a snapshot array and delegates are immutable, so
                // removing a subscriber inside the loop does not disturb the iteration.
                foreach (Delegate del in m_NotifyClientServerWillShutDown.GetInvocationList())
                {
                    GAPNotifyDelegate d = del as GAPNotifyDelegate;
                    try
                    {
                        // Subscribers whose target is not a GAPListenerBase are skipped: they are
                        // neither notified nor removed.
                        if (del.Target is GAPListenerBase)
                        {
                            d.BeginInvoke(this, null, null);
                        }
                    }
                    catch
                    {
                        // Removes the subscriber whose BeginInvoke threw so that later broadcasts
                        // skip it.
                        m_NotifyClientServerWillShutDown -= d;
                    }
                }
            }
            catch (Exception e)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);
            }
        }

        #endregion

        #region IGAPServer 成员
        /// <summary>
        /// 在线客户列表
        /// </summary>
        public List<GAPListenerBase> OnlineClientInfo
        {
            // Builds the list from the current subscribers of the map-update event; there is no
            // separate registry. A client that subscribed only to the other events is not listed,
            // a listener subscribed twice appears twice, and with no subscribers the result is an
            // empty list.
            get
            {
                List<GAPListenerBase> l = new List<GAPListenerBase>();
                if (m_ServerSdeMapUpDate == null)
                    return l;
                foreach (Delegate del in m_ServerSdeMapUpDate.GetInvocationList())
                {
                    IXVOTEC.TELVOZO.GAPCommon.ServerSdeMapUpDateDelegate d = del as IXVOTEC.TELVOZO.GAPCommon.ServerSdeMapUpDateDelegate;
                    try
                    {
                        if (del.Target is GAPListenerBase)
                        {
                            GAPListenerBase lcl = del.Target as GAPListenerBase;
                            l.Add(lcl);
                        }
                    }
                    catch
                    {
                        m_ServerSdeMapUpDate -= d;
                    }
                }
                return l;
            }
        }

        /// <summary>
        /// 代表集团的代码
        /// </summary>
        public string GroupCode
        {
            get { return m_GroupCode; }
        }
        /// <summary>
        /// 代表子矿井的代码
        /// </summary>
        public string MineCode
        {
            get { return m_MineCode; }
        }
        /// <summary>
        /// 服务的名称
        /// </summary>
        public string GAPServiceName
        {
            // Same literal that ToString and ClassToString return, so all three names agree.
            get { return "GAPServer"; }
        }

        /// <summary>
        /// 返回服务的名称
        /// </summary>
        public override string ToString()
        {
            return "GAPServer";
        }
        /// <summary>
        /// 返回服务的名称
        /// </summary>
        public static string ClassToString()
        {
            return "GAPServer";
        }

        /// <summary>
        /// 重写以使远程对象可以“永久”存在
        /// </summary>
        public override object InitializeLifetimeService()
        {
            //返回空意味着该对象永远不会消失，除非应用程序域被拆卸或使用GC.Collect方法显式处理仍然存在的对象
            return null;
        }
        #endregion

        #region IGAPServer 成员

        /// <summary>
        /// 异步预测单点瓦斯含量,所有数据均从服务器上读取
        /// </summary>
        /// <param name="pPointGasValueForecastInitInfo">单点瓦斯含量预测初始参数</param>
        /// <param name="pGAPListenerBase">客户端监听器对象</param>
        /// <returns>预测成功或失败。true：成功；false：失败</returns>
        public bool ForecastPointGasValue(PointGasValueForecastInitInfo pPointGasValueForecastInitInfo, GAPListenerBase pGAPListenerBase)
        {

            // Holds lock(this) for the whole forecast, log write and broadcast, so no other task
            // or subscription change runs in between. It returns true once the value is computed
            // and logged, even when nobody is subscribed. Any exception from the forecast or the
            // log write is logged and yields false, and then nothing is broadcast.
            try
            {
                lock (this)
                {
                    // The mine code comes from the requesting listener, not from the server's
                    // m_MineCode, so one server object can serve several mines.
                    PointGasValueForecast pForecast = new PointGasValueForecast(m_MemoryMap,
                                                                        pGAPListenerBase.MineCode,
                                                                        pPointGasValueForecastInitInfo.CoalSeamCode,
                                                                        pPointGasValueForecastInitInfo.EnumGasValueForecastMethod,
                                                                        pPointGasValueForecastInitInfo.EnumGAPGasValueForecastState);

                    double dbGasValue = pForecast.GetPointGasValue(pPointGasValueForecastInitInfo);

                    // The log is written only after GetPointGasValue succeeds; if the forecast
                    // throws, no log record exists.
                    GAPForecastLogInfo pGAPForecastLogInfo = new GAPForecastLogInfo(pGAPListenerBase.MineCode, pPointGasValueForecastInitInfo.CoalSeamCode,
                                                                                        pGAPListenerBase.UserLoginID,
                                                                                EnumGAPForecastTaskType.SinglePointGasValueForecast,
                                                                                pPointGasValueForecastInitInfo.EnumGasValueType,
                                                                                pPointGasValueForecastInitInfo.EnumGasValueForecastMethod,
                                                                                pPointGasValueForecastInitInfo.EnumGAPGasValueForecastState);
                    pGAPForecastLogInfo.SaveToDB();

                    /* 构建信息接受者 */
                    GAPCommonEventArgs pGAPCommonEventArgs = new GAPCommonEventArgs(pGAPListenerBase.UserLoginID, pGAPListenerBase.ClientName, pGAPListenerBase.ClientSubSystemID);
                    // Returning here leaves the lock block, so the monitor is released. The event
                    // args carry the requester's identity to the recipients.
                    if (m_GAPGasValueForecastFinished == null) return true;

                    /* 广播信息 */
                    foreach (Delegate del in m_GAPGasValueForecastFinished.GetInvocationList())
                    {
                        GAPGasValueForecastFinishedDelegate d = del as IXVOTEC.TELVOZO.GAPCommon.GAPGasValueForecastFinishedDelegate;
                        try
                        {
                            if (del.Target is GAPListenerBase)
                            {
                                GAPListenerBase l = del.Target as GAPListenerBase;
                                // Sends the result only to subscribers whose client name or client
                                // IP matches the requester, ignoring case; for example, a listener
                                // named "ws01" matches a requester "WS01". A null ClientName or
                                // ClientIP on a subscriber throws inside the try, and the catch
                                // below then drops that subscriber. Failures that only show up at
                                // EndInvoke are handled in the completion callback, which
                                // unsubscribes through the synchronized event accessor.
                                if (l.ClientName.ToUpper() == pGAPListenerBase.ClientName.ToUpper() || l.ClientIP.ToUpper() == pGAPListenerBase.ClientIP.ToUpper())
                                    d.BeginInvoke(this, pGAPCommonEventArgs, pPointGasValueForecastInitInfo, dbGasValue, delegate(IAsyncResult ar)
                                    {
                                        /* 异步调用的失败在EndInvoke时才抛出：此代理对象不好用，从回调代理中去除 */
                                        try { d.EndInvoke(ar); }
                                        catch (Exception) { OnGAPGasValueForecastFinished -= d; }
                                    }, null);
                            }
                        }
                        catch(Exception)
                        {
                            /* 此代理对象不好用，需从回调代理中去除此代理 */
                            m_GAPGasValueForecastFinished -= d;  /* 不用捕获异常 */
                        }
                    }
                }

                // Reached after the broadcast loop; per-subscriber failures never change the
                // result.
                return true;
            }
            catch (Exception e)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);

                return false;
            }
        }

        /// <summary>
        /// 服务端同步预测单点瓦斯含量,所有数据均从服务器上读取。
        /// </summary>
        /// <param name="pPointGasValueForecastInitInfo">单点瓦斯含量预测初始参数</param>
        /// <param name="MineCode">矿井代码</param>
        /// <param name="UserLoginID">用户登录ID</param>
        /// <returns>预测成功；预测结果值double。如果预测失败,返回32767</returns>
        public double ForecastPointGasValue(PointGasValueForecastInitInfo pPointGasValueForecastInitInfo, string MineCode, string UserLoginID)
        {
            // Synchronous overload: no listener and no broadcast. The caller supplies the mine
            // code and login ID, and the computed value is returned directly.
            try
            {
                lock (this)
                {
                    PointGasValueForecast pForecast = new PointGasValueForecast(m_MemoryMap,
                                                                        MineCode,
                                                                        pPointGasValueForecastInitInfo.CoalSeamCode,
                                                                        pPointGasValueForecastInitInfo.EnumGasValueForecastMethod,
                                                                        pPointGasValueForecastInitInfo.EnumGAPGasValueForecastState);

                    double dbGasValue = pForecast.GetPointGasValue(pPointGasValueForecastInitInfo);

                    GAPForecastLogInfo pGAPForecastLogInfo = new GAPForecastLogInfo(MineCode, pPointGasValueForecastInitInfo.CoalSeamCode,
                                                                                        UserLoginID,
                                                                                EnumGAPForecastTaskType.SinglePointGasValueForecast,
                                                                                pPointGasValueForecastInitInfo.EnumGasValueType,
                                                                                pPointGasValueForecastInitInfo.EnumGasValueForecastMethod,
                                                                                pPointGasValueForecastInitInfo.EnumGAPGasValueForecastState);
                    pGAPForecastLogInfo.SaveToDB();

                    // Returning from inside the lock releases it before the caller gets the value.
                    return dbGasValue;
                }
            }
            catch (Exception e)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);

                // 32767 is the failure value for this overload; it is returned for any exception
                // from the forecast or from the log write.
                return 32767;
            }
        }

        /// <summary>
        /// 创建区域预测图属性值等值线。
        /// </summary>
        /// <param name="pIsoLineBuildInitInfo">等值线创建参数类</param>
        /// <param name="pGAPListenerBase">客户端监听器对象</param>
        /// <returns>异步预测区域预测图属性值等值线创建成功，更新服务器地图;失败，false</returns>
        public bool CreateGasValueIsoline(IsoLineBuildInitInfo pIsoLineBuildInitInfo, GAPListenerBase pGAPListenerBase)
        {
            // BuildIsoLine(true) runs under the lock, then the task is logged, then
            // ProcessClientMapUpdated notifies every listener and reloads the server map. True is
            // returned regardless of ProcessClientMapUpdated's own result, because that method
            // logs its own failures.
            try
            {
                lock (this)
                {
                    GasValueIsolineBuilder pGasValueIsolineBuilder = new GasValueIsolineBuilder(pIsoLineBuildInitInfo,
                                                                                            pGAPListenerBase.MineCode,
                                                                                            m_MemoryMap,
                                                                                            pGAPListenerBase.UserLoginID);

                    pGasValueIsolineBuilder.BuildIsoLine(true);

                    GAPForecastLogInfo pGAPForecastLogInfo = new GAPForecastLogInfo(pGAPListenerBase.MineCode, pIsoLineBuildInitInfo.CoalSeamCode,
                                                                                        pGAPListenerBase.UserLoginID,
                                                                                EnumGAPForecastTaskType.GasValueIsoLineBuilder,
                                                                                pIsoLineBuildInitInfo.EnumGasValueType,
                                                                                pIsoLineBuildInitInfo.EnumGasValueForecastMethod,
                                                                                pIsoLineBuildInitInfo.EnumGAPGasValueForecastState);
                    pGAPForecastLogInfo.SaveToDB();

                    //修改广播内容：不仅要通知所有的客户端刷新服务器地图，而且还要通知有这张空间数据的客户端地图进行刷新图层
                    //推送结果到预测结果图层的客户端
                    GAPCommonEventArgs pGAPCommonEventArgs = new GAPCommonEventArgs(pGAPListenerBase.UserLoginID, pGAPListenerBase.ClientName, pGAPListenerBase.ClientSubSystemID);
                    ProcessClientMapUpdated(pGAPCommonEventArgs);
                }

                return true;

            }
            catch (Exception e)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);

                return false;
            }
        }

        /// <summary>
        /// 创建区域预测瓦斯等级填充图层。
        /// </summary>
        /// <param name="pIsoLineFillInitInfo">区域预测瓦斯等级填充参数</param>
        /// <param name="pGAPListenerBase">客户端监听器对象</param>
        /// <returns>异步创建区域预测瓦斯等级填充图层成功，更新服务器地图;失败，false</returns>
        public bool DoIsoLineFill(IsoLineFillInitInfo pIsoLineFillInitInfo, GAPListenerBase pGAPListenerBase)
        {
            try
            {
                lock (this)
                {
                    // Same sequence as CreateGasValueIsoline, using the fill executor.
                    IsoLineFillExecutor pIsoLineFillExecutor = new IsoLineFillExecutor(pIsoLineFillInitInfo, pGAPListenerBase.MineCode, m_MemoryMap, pGAPListenerBase.UserLoginID);
                    pIsoLineFillExecutor.ExectuIsoLineFill(true);

                    // FillValueType is cast to EnumGasValueType, so the log records the fill type
                    // by its numeric value.
                    GAPForecastLogInfo pGAPForecastLogInfo = new GAPForecastLogInfo(pGAPListenerBase.MineCode, pIsoLineFillInitInfo.CoalSeamCode
                                                                                    , pGAPListenerBase.UserLoginID, 
                                                                                    EnumGAPForecastTaskType.GasValueFillIsoLine,
                                                                                    (EnumGasValueType)pIsoLineFillInitInfo.FillValueType,
                                                                                    pIsoLineFillInitInfo.EnumGasValueForecastMethod,
                                                                                    pIsoLineFillInitInfo.EnumGAPGasValueForecastState);
                    pGAPForecastLogInfo.SaveToDB();

                    //修改广播内容：不仅要通知所有的客户端刷新服务器地图，而且还要通知有这张空间数据的客户端地图进行刷新图层
                    //推送结果到预测结果图层的客户端
                    GAPCommonEventArgs pGAPCommonEventArgs = new GAPCommonEventArgs(pGAPListenerBase.UserLoginID, pGAPListenerBase.ClientName, pGAPListenerBase.ClientSubSystemID);
                    ProcessClientMapUpdated(pGAPCommonEventArgs);
                }

                return true;

            }
            catch (Exception e)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);

                return false;
            }

        }

        /// <summary>
        /// 区域静态突出预测
        /// </summary>
        /// <param name="pAreaDangerForecastInitInfo">区域静态突出预测初始化参数类</param>
        /// <param name="pGAPListenerBase">客户端监听器类</param>
        /// <returns>预测成功或失败。true:成功;false:失败</returns>
        public bool DoAreaDangerForecast(AreaDangerForecastInitInfo pAreaDangerForecastInitInfo, GAPListenerBase pGAPListenerBase)
        {
            try
            {
                lock (this)
                {
                    // Runs the static area outburst forecast against the shared map; any exception
                    // from it is logged and returns false, and then no log or notification
                    // happens.
                    StaticAreaDangerForecast pStaticAreaDangerForecast =
                            new StaticAreaDangerForecast(pGAPListenerBase.MineCode
                                                        , pAreaDangerForecastInitInfo
                                                        , pGAPListenerBase.UserLoginID
                                                        , m_MemoryMap);

                    /* 执行预测 */
                    pStaticAreaDangerForecast.ExecuteStaictAreaDangerForecast();

                    // The value type is fixed to AbsluteGas for this task, whatever the init info
                    // contains.
                    GAPForecastLogInfo pGAPForecastLogInfo = new GAPForecastLogInfo(pGAPListenerBase.MineCode
                                                                        , pAreaDangerForecastInitInfo.CoalSeamCode
                                                                        , pGAPListenerBase.UserLoginID,
                                                                        EnumGAPForecastTaskType.AreaDangerForecast,
                                                                        EnumGasValueType.AbsluteGas,
                                                                        pAreaDangerForecastInitInfo.EnumGasValueForecastMethod,
                                                                        pAreaDangerForecastInitInfo.EnumGAPGasValueForecastState);
                    pGAPForecastLogInfo.SaveToDB();

                    //修改广播内容：不仅要通知所有的客户端刷新服务器地图，而且还要通知有这张空间数据的客户端地图进行刷新图层
                    //推送结果到预测结果图层的客户端
                    GAPCommonEventArgs pGAPCommonEventArgs = new GAPCommonEventArgs(pGAPListenerBase.UserLoginID, pGAPListenerBase.ClientName, pGAPListenerBase.ClientSubSystemID);
                    ProcessClientMapUpdated(pGAPCommonEventArgs);
                }

                return true;

            }
            catch (Exception e)
            {
                IXVOTEC.TELVOZO.SubSystemManager.EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);

                return false;
            }

        }


        /// <summary>
        /// 处理客户端更新服务器数据的消息
        /// </summary>
        private bool ProcessClientMapUpdated(GAPCommonEventArgs Args)
        {
            // Called while the task method still holds lock(this). Notifications are only queued
            // with BeginInvoke, so the server map reload below starts without waiting for clients
            // to handle them.
            try
            {
                //修改广播内容：不仅要通知所有的客户端刷新服务器地图，而且还要通知有这张空间数据的客户端地图进行刷新图层
                NotifyClientMapUpdated(Args);

                //更新服务器数据
                ServerMapEntity.Instance.ReloadSdeMapLayer();

                return true;
            }
            catch (Exception e)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);

                return false;
            }
        }

        /// <summary>
        /// 通知客户端服务器数据被修改
        /// </summary>
        /// <param name="Args">事件参数</param>
        private bool NotifyClientMapUpdated(GAPCommonEventArgs Args)
        {

            // Unlike the forecast-finished broadcast, this one goes to every GAPListenerBase
            // subscriber without filtering by name or IP. With no subscribers it returns true and
            // sends nothing.
            try
            {

                if (m_ServerSdeMapUpDate == null) return true;

                foreach (Delegate del in m_ServerSdeMapUpDate.GetInvocationList())
                {
                    IXVOTEC.TELVOZO.GAPCommon.ServerSdeMapUpDateDelegate d = del as IXVOTEC.TELVOZO.GAPCommon.ServerSdeMapUpDateDelegate;
                    try
                    {
                        if (del.Target is GAPListenerBase)
                        {
                            // Failures raised at EndInvoke unsubscribe through the
                            // OnServerSdeMapUpDate accessor, which takes the instance lock on the
                            // callback's thread.
                            d.BeginInvoke(this, Args, delegate(IAsyncResult ar)
                            {
                                /* 异步调用的失败在EndInvoke时才抛出：此代理对象不好用，从回调代理中去除 */
                                try { d.EndInvoke(ar); }
                                catch (Exception) { OnServerSdeMapUpDate -= d; }
                            }, null);
                        }
                    }
                    catch (Exception)
                    {
                        // Removes a subscriber whose BeginInvoke threw at once, straight from the
                        // backing field.
                        m_ServerSdeMapUpDate -= d;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                EventLoggerFactory.GetLoggerFactory().FirstEventLogger.LogEvent(e);

                return false;
            }
        }

        #endregion

    }
}
