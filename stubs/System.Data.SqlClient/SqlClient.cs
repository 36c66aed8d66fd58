// 本文件是 System.Data.SqlClient 的替身（stand-in for System.Data.SqlClient）。
// 产品原来运行在 SQL Server 上；这里用同一个连接串把 SQL 交给 Npgsql，在 PostgreSQL 上执行。
// SQL 文本和其中的 @name 参数按原样执行（Npgsql 接受 @name）。
// 只提供代码用到的成员：SqlConnection、SqlCommand、Parameters.AddWithValue、SqlDataReader。
using System;
using Npgsql;

namespace System.Data.SqlClient
{
    /// <summary>
    /// 数据库连接（交给 NpgsqlConnection）
    /// </summary>
    public sealed class SqlConnection : IDisposable
    {
        private readonly NpgsqlConnection m_Conn;

        public SqlConnection(string connectionString)
        {
            m_Conn = new NpgsqlConnection(connectionString);
        }

        public void Open()
        {
            m_Conn.Open();
        }

        public void Dispose()
        {
            m_Conn.Dispose();
        }

        internal NpgsqlConnection Inner
        {
            get { return m_Conn; }
        }
    }

    /// <summary>
    /// SQL 命令（交给 NpgsqlCommand）
    /// </summary>
    public sealed class SqlCommand
    {
        private readonly NpgsqlCommand m_Cmd;
        private readonly SqlParameterCollection m_Parameters;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            m_Cmd = new NpgsqlCommand(cmdText, connection == null ? null : connection.Inner);
            m_Parameters = new SqlParameterCollection(m_Cmd.Parameters);
        }

        public SqlParameterCollection Parameters
        {
            get { return m_Parameters; }
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(m_Cmd.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return m_Cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 命令参数集合
    /// </summary>
    public sealed class SqlParameterCollection
    {
        private readonly NpgsqlParameterCollection m_Params;

        internal SqlParameterCollection(NpgsqlParameterCollection parameters)
        {
            m_Params = parameters;
        }

        /// <summary>
        /// 按名称加参数（"@MineCode" 或 "MineCode" 均可）。
        /// 与 SqlClient 一样，枚举值按其整数值传递。
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            if (value != null && value.GetType().IsEnum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }
            // This method returns nothing, unlike SqlClient's AddWithValue, which returns the new
            // SqlParameter so the caller can still set its type or size.
            m_Params.AddWithValue(parameterName, value);
        }
    }

    /// <summary>
    /// 只进结果读取器（交给 NpgsqlDataReader）
    /// </summary>
    public sealed class SqlDataReader : IDisposable
    {
        private readonly NpgsqlDataReader m_Reader;

        internal SqlDataReader(NpgsqlDataReader reader)
        {
            m_Reader = reader;
        }

        public bool Read()
        {
            return m_Reader.Read();
        }

        public string GetString(int i)
        {
            return m_Reader.GetString(i);
        }

        public double GetDouble(int i)
        {
            return m_Reader.GetDouble(i);
        }

        public DateTime GetDateTime(int i)
        {
            return m_Reader.GetDateTime(i);
        }

        public int GetInt32(int i)
        {
            return m_Reader.GetInt32(i);
        }

        public void Close()
        {
            m_Reader.Close();
        }

        public void Dispose()
        {
            m_Reader.Dispose();
        }
    }
}
