/*
 * Records one forecast task. The constructor only stores the codes, the user and four enum
 * choices, and SaveToDB writes them as a new GAP_FORECASTLOG row over a connection opened for that
 * call, so each SaveToDB call adds another row.
 */
using System;
using System.Data.SqlClient;
using IXVOTEC.TELVOZO.SystemConfig;

namespace IXVOTEC.TELVOZO.GAPCommon
{
    /// <summary>
    /// GAP预测日志：每次预测任务写一条记录
    /// </summary>
    public class GAPForecastLogInfo
    {
        /// <summary>
        /// The empty defaults are replaced by whatever the constructor receives, null included;
        /// SaveToDB turns null into an empty string.
        /// </summary>
        private string m_MineCode = "";
        private string m_CoalSeamCode = "";
        private string m_UserLoginID = "";
        private EnumGAPForecastTaskType m_EnumGAPForecastTaskType;
        private EnumGasValueType m_EnumGasValueType;
        private EnumGasValueForecastMethod m_EnumGasValueForecastMethod;
        private EnumGAPGasValueForecastState m_EnumGAPGasValueForecastState;

        public GAPForecastLogInfo(string MineCode, string CoalSeamCode, string UserLoginID, EnumGAPForecastTaskType pEnumGAPForecastTaskType,
            EnumGasValueType pEnumGasValueType, EnumGasValueForecastMethod pEnumGasValueForecastMethod, EnumGAPGasValueForecastState pEnumGAPGasValueForecastState)
        {
            m_MineCode = MineCode;
            m_CoalSeamCode = CoalSeamCode;
            m_UserLoginID = UserLoginID;
            m_EnumGAPForecastTaskType = pEnumGAPForecastTaskType;
            m_EnumGasValueType = pEnumGasValueType;
            m_EnumGasValueForecastMethod = pEnumGasValueForecastMethod;
            m_EnumGAPGasValueForecastState = pEnumGAPGasValueForecastState;
        }

        /// <summary>
        /// 保存日志到数据库
        /// </summary>
        /// <returns>保存成功返回true</returns>
        public bool SaveToDB()
        {
            string strSql = "Insert Into GAP_FORECASTLOG (MineCode,CoalSeamCode,UserLoginID,TaskType,GasValueType,ForecastMethod,ForecastState,ForecastTime)"
                + " Values (@MineCode,@CoalSeamCode,@UserLoginID,@TaskType,@GasValueType,@ForecastMethod,@ForecastState,@ForecastTime)";
            using (SqlConnection sqlConn = new SqlConnection(TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
            {
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(strSql, sqlConn);
                sqlCmd.Parameters.AddWithValue("@MineCode", (object)m_MineCode ?? string.Empty);
                sqlCmd.Parameters.AddWithValue("@CoalSeamCode", (object)m_CoalSeamCode ?? string.Empty);
                sqlCmd.Parameters.AddWithValue("@UserLoginID", (object)m_UserLoginID ?? string.Empty);
                // Enums are stored as their integer values, so aliases such as GasP and
                // GasPressure produce the same number in the log.
                sqlCmd.Parameters.AddWithValue("@TaskType", (int)m_EnumGAPForecastTaskType);
                sqlCmd.Parameters.AddWithValue("@GasValueType", (int)m_EnumGasValueType);
                sqlCmd.Parameters.AddWithValue("@ForecastMethod", (int)m_EnumGasValueForecastMethod);
                sqlCmd.Parameters.AddWithValue("@ForecastState", (int)m_EnumGAPGasValueForecastState);
                // The time is taken when the row is saved, in local time, not when the object was
                // built.
                sqlCmd.Parameters.AddWithValue("@ForecastTime", DateTime.Now);
                // Returns true only when exactly one row was inserted; a failure to connect or
                // execute throws instead of returning false.
                return sqlCmd.ExecuteNonQuery() == 1;
            }
        }
    }
}
