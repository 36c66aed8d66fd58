/*
 * Provides one shared instance whose property reads TELVOZOSdeDBConnString from appSettings on
 * every call, with no caching here; a missing key gives null, which ServerMapEntity passes to the
 * workspace factory unchanged.
 */
using System.Configuration;

namespace IXVOTEC.TELVOZO.SystemConfig
{
    /// <summary>
    /// TELVOZO基础配置，取自服务程序配置文件的appSettings
    /// </summary>
    public class TELVOZOBaseConfig
    {
        private static readonly TELVOZOBaseConfig m_Instance = new TELVOZOBaseConfig();

        private TELVOZOBaseConfig()
        {
        }

        public static TELVOZOBaseConfig Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// 空间数据库（SDE）连接串
        /// </summary>
        public string TELVOZOSdeDBConnString
        {
            get { return ConfigurationManager.AppSettings["TELVOZOSdeDBConnString"]; }
        }
    }
}
