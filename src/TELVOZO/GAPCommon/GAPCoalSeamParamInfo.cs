/*
 * Loads one coal seam's parameters by mine code and seam code from GAP_COALSEAMPARAM in the
 * constructor, using the connection string from TELVOZOBaseConfig; the properties only return what
 * was read. When no row matches, every value keeps its default of 0.
 */
using System.Data.SqlClient;
using IXVOTEC.TELVOZO.SystemConfig;

namespace IXVOTEC.TELVOZO.GAPCommon
{
    /// <summary>
    /// 煤层参数信息，从煤层参数表读取
    /// </summary>
    public class GAPCoalSeamParamInfo
    {
        private double m_GroundTemperature = 0;
        private int m_CoalDngLevel = 0;
        /// <summary>
        /// 0 is not a named EnumCoalyType member, so CoalType is 0 until a row supplies a value.
        /// </summary>
        private EnumCoalyType m_CoalType = 0;
        private double m_Toward = 0;

        public GAPCoalSeamParamInfo(string MineCode, string CoalSeamCode)
        {
            string strSql = "Select GroundTemperature,CoalDngLevel,CoalType,Toward From GAP_COALSEAMPARAM"
                + " Where MineCode=@MineCode And CoalSeamCode=@CoalSeamCode";
            using (SqlConnection sqlConn = new SqlConnection(TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
            {
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(strSql, sqlConn);
                // A null code is sent as an empty string so the parameter always carries a value.
                sqlCmd.Parameters.AddWithValue("@MineCode", (object)MineCode ?? string.Empty);
                sqlCmd.Parameters.AddWithValue("@CoalSeamCode", (object)CoalSeamCode ?? string.Empty);
                SqlDataReader reader = sqlCmd.ExecuteReader();
                // Only the first matching row is read, by column position, so the select list
                // order must stay as written; a NULL or differently typed column makes the Get
                // call throw.
                if (reader.Read())
                {
                    m_GroundTemperature = reader.GetDouble(0);
                    m_CoalDngLevel = reader.GetInt32(1);
                    // The cast accepts any integer, including ones with no named member.
                    m_CoalType = (EnumCoalyType)reader.GetInt32(2);
                    m_Toward = reader.GetDouble(3);
                }
            }
        }

        /// <summary>
        /// 地温（℃）
        /// </summary>
        public double GroundTemperature
        {
            get { return m_GroundTemperature; }
        }

        /// <summary>
        /// 煤层突出情况：0无突出史，1有突出史
        /// </summary>
        public int CoalDngLevel
        {
            get { return m_CoalDngLevel; }
        }

        /// <summary>
        /// 煤的类别
        /// </summary>
        public EnumCoalyType CoalType
        {
            get { return m_CoalType; }
        }

        /// <summary>
        /// 煤层走向（度）
        /// </summary>
        public double Toward
        {
            get { return m_Toward; }
        }
    }
}
