/*
 * Defines the contract shared by the server and its remote clients: the server interface, the
 * client listener base class and the event-argument type. A client derives from GAPListenerBase
 * and adds the listener's public callback methods to the server's events. Because the listener is
 * a MarshalByRefObject, the server holds only a proxy, and each event call runs back in the
 * client's process. There the callback forwards to a protected virtual hook, which does nothing
 * unless it is overridden. Event arguments and parameter objects cross the boundary as serialized
 * copies.
 */
using System;
using System.Collections.Generic;

namespace IXVOTEC.TELVOZO.GAPCommon
{
    /// <summary>
    /// 服务器数据更新后通知客户端
    /// </summary>
    public delegate void ServerSdeMapUpDateDelegate(object sender, GAPCommonEventArgs e);

    /// <summary>
    /// 单点瓦斯指标预测完毕后通知客户端
    /// </summary>
    public delegate void GAPGasValueForecastFinishedDelegate(object sender, GAPCommonEventArgs e, PointGasValueForecastInitInfo pPointGasValueForecastInitInfo, double GasValue);

    /// <summary>
    /// 服务端通知客户端（如服务即将关闭）
    /// </summary>
    public delegate void GAPNotifyDelegate(object sender);

    /// <summary>
    /// 瓦斯评价分析系统服务端接口，客户端通过.NET Remoting调用
    /// </summary>
    public interface IGAPServer
    {
        /// <summary>
        /// The three event delegates match the three public callbacks of GAPListenerBase one for
        /// one, so each callback can be added to its event directly.
        /// </summary>
        event ServerSdeMapUpDateDelegate OnServerSdeMapUpDate;
        event GAPGasValueForecastFinishedDelegate OnGAPGasValueForecastFinished;
        event GAPNotifyDelegate OnNotifyClientServerWillShutdown;

        List<GAPListenerBase> OnlineClientInfo { get; }
        string GroupCode { get; }
        string MineCode { get; }
        string GAPServiceName { get; }

        /// <summary>
        /// There are two overloads. This one identifies the caller by a listener object and returns
        /// only a success flag; the next identifies it by mine code and user login ID and returns
        /// the forecast value itself.
        /// </summary>
        bool ForecastPointGasValue(PointGasValueForecastInitInfo pPointGasValueForecastInitInfo, GAPListenerBase pGAPListenerBase);
        double ForecastPointGasValue(PointGasValueForecastInitInfo pPointGasValueForecastInitInfo, string MineCode, string UserLoginID);
        bool CreateGasValueIsoline(IsoLineBuildInitInfo pIsoLineBuildInitInfo, GAPListenerBase pGAPListenerBase);
        bool DoIsoLineFill(IsoLineFillInitInfo pIsoLineFillInitInfo, GAPListenerBase pGAPListenerBase);
        bool DoAreaDangerForecast(AreaDangerForecastInitInfo pAreaDangerForecastInitInfo, GAPListenerBase pGAPListenerBase);
    }

    /// <summary>
    /// 客户端监听器基类：客户端派生此类并以其方法订阅服务端事件
    /// </summary>
    public abstract class GAPListenerBase : MarshalByRefObject
    {
        private string m_MineCode = "";
        private string m_UserLoginID = "";
        private string m_ClientName = "";
        private string m_ClientIP = "";
        private string m_ClientSubSystemID = "";

        /// <summary>
        /// Arguments are stored as given with no checks; the "" initializers are always
        /// overwritten, so passing null leaves the matching property null.
        /// </summary>
        protected GAPListenerBase(string MineCode, string UserLoginID, string ClientName, string ClientIP, string ClientSubSystemID)
        {
            m_MineCode = MineCode;
            m_UserLoginID = UserLoginID;
            m_ClientName = ClientName;
            m_ClientIP = ClientIP;
            m_ClientSubSystemID = ClientSubSystemID;
        }

        /// <summary>
        /// 矿井代码
        /// </summary>
        public string MineCode
        {
            get { return m_MineCode; }
        }

        /// <summary>
        /// 用户登录ID
        /// </summary>
        public string UserLoginID
        {
            get { return m_UserLoginID; }
        }

        /// <summary>
        /// 客户端计算机名
        /// </summary>
        public string ClientName
        {
            get { return m_ClientName; }
        }

        /// <summary>
        /// 客户端IP
        /// </summary>
        public string ClientIP
        {
            get { return m_ClientIP; }
        }

        /// <summary>
        /// 客户端所属子系统
        /// </summary>
        public string ClientSubSystemID
        {
            get { return m_ClientSubSystemID; }
        }

        #region 订阅服务端事件用的方法
        //客户端以下面三个方法订阅服务端事件：方法声明在GAPCommon中，服务端不必装载客户端程序集，
        //客户端重写对应的受保护方法处理通知

        /// <summary>
        /// 订阅OnServerSdeMapUpDate
        /// </summary>
        public void ServerSdeMapUpDateCallback(object sender, GAPCommonEventArgs e)
        {
            // Each callback is non-virtual and only forwards its arguments unchanged; an exception
            // thrown by an overriding hook travels back through the remoting call to the server
            // that raised the event.
            OnServerSdeMapUpDate(sender, e);
        }

        /// <summary>
        /// 订阅OnGAPGasValueForecastFinished
        /// </summary>
        public void GAPGasValueForecastFinishedCallback(object sender, GAPCommonEventArgs e, PointGasValueForecastInitInfo pPointGasValueForecastInitInfo, double GasValue)
        {
            OnGAPGasValueForecastFinished(sender, e, pPointGasValueForecastInitInfo, GasValue);
        }

        /// <summary>
        /// 订阅OnNotifyClientServerWillShutdown
        /// </summary>
        public void NotifyClientServerWillShutdownCallback(object sender)
        {
            OnNotifyClientServerWillShutdown(sender);
        }

        /// <summary>
        /// 服务器数据更新后
        /// </summary>
        protected virtual void OnServerSdeMapUpDate(object sender, GAPCommonEventArgs e)
        {
        }

        /// <summary>
        /// 单点瓦斯指标预测完毕后
        /// </summary>
        protected virtual void OnGAPGasValueForecastFinished(object sender, GAPCommonEventArgs e, PointGasValueForecastInitInfo pPointGasValueForecastInitInfo, double GasValue)
        {
        }

        /// <summary>
        /// 服务即将关闭时
        /// </summary>
        protected virtual void OnNotifyClientServerWillShutdown(object sender)
        {
        }

        #endregion

        /// <summary>
        /// 监听器在客户端退出前一直存在
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // Null gives the remoting lease no expiry, so the runtime never disconnects the
            // listener for being idle, and the server can still raise events to it after long
            // quiet periods.
            return null;
        }
    }

    /// <summary>
    /// 服务端广播给客户端的事件参数
    /// </summary>
    [Serializable]
    public class GAPCommonEventArgs : EventArgs
    {
        private string m_UserLoginID = "";
        private string m_ClientName = "";
        private string m_ClientSubSystemID = "";

        /// <summary>
        /// Only string fields, so the whole object serializes and each client gets its own copy;
        /// values are stored as given, including null.
        /// </summary>
        public GAPCommonEventArgs(string UserLoginID, string ClientName, string ClientSubSystemID)
        {
            m_UserLoginID = UserLoginID;
            m_ClientName = ClientName;
            m_ClientSubSystemID = ClientSubSystemID;
        }

        /// <summary>
        /// 发起操作的用户
        /// </summary>
        public string UserLoginID
        {
            get { return m_UserLoginID; }
        }

        /// <summary>
        /// 发起操作的客户端
        /// </summary>
        public string ClientName
        {
            get { return m_ClientName; }
        }

        /// <summary>
        /// 发起操作的子系统
        /// </summary>
        public string ClientSubSystemID
        {
            get { return m_ClientSubSystemID; }
        }
    }
}
