/*
 * Hands out one shared logger through a static factory. LogEvent writes one line to standard error
 * with the local time and the exception's ToString text, which includes type, message and stack
 * trace; a null exception prints only the timestamp.
 */
using System;

namespace IXVOTEC.TELVOZO.SubSystemManager
{
    /// <summary>
    /// 事件日志工厂
    /// </summary>
    public class EventLoggerFactory
    {
        private static readonly EventLoggerFactory m_pLoggerFactory = new EventLoggerFactory();

        private readonly EventLogger m_pFirstEventLogger = new EventLogger();

        public static EventLoggerFactory GetLoggerFactory()
        {
            return m_pLoggerFactory;
        }

        /// <summary>
        /// 首选的事件日志
        /// </summary>
        public EventLogger FirstEventLogger
        {
            get { return m_pFirstEventLogger; }
        }
    }

    /// <summary>
    /// 事件日志：把错误写到服务程序的标准错误输出
    /// </summary>
    public class EventLogger
    {
        public void LogEvent(Exception e)
        {
            Console.Error.WriteLine("[{0:yyyy-MM-dd HH:mm:ss}] {1}", DateTime.Now, e);
        }
    }
}
