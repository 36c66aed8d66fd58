// ArcObjects 替身（stand-in）：SDE 工作空间换成 PostgreSQL（Npgsql）。要素类 = 当前 schema 中有 shape 列的表；
// 栅格数据集 = 表 raster_dataset 的行（name, asciigrid）。编辑会话不开事务：每次写立即提交。
using System;
using System.Collections.Generic;
using Npgsql;
using NpgsqlTypes;

namespace ESRI.ArcGIS.Geodatabase
{
    internal static class PgUtil
    {
        internal static NpgsqlConnection Open(string connStr)
        {
            NpgsqlConnection conn = new NpgsqlConnection(connStr);
            conn.Open();
            return conn;
        }

        internal static string Quote(string identifier) { return "\"" + identifier.Replace("\"", "\"\"") + "\""; }

        /// <summary>列的库类型名 -> 参数类型（写 NULL 时也要类型）；认不出时 null。</summary>
        internal static NpgsqlDbType? DbTypeOf(string pgType)
        {
            string t = (pgType ?? "").ToLowerInvariant();
            if (t.StartsWith("double")) return NpgsqlDbType.Double;
            if (t.StartsWith("integer") || t == "int4" || t == "serial") return NpgsqlDbType.Integer;
            if (t.StartsWith("bigint") || t == "int8") return NpgsqlDbType.Bigint;
            if (t.StartsWith("smallint") || t == "int2") return NpgsqlDbType.Smallint;
            if (t.StartsWith("real") || t == "float4") return NpgsqlDbType.Real;
            if (t.StartsWith("numeric")) return NpgsqlDbType.Numeric;
            if (t.StartsWith("text")) return NpgsqlDbType.Text;
            if (t.StartsWith("character varying") || t.StartsWith("varchar")) return NpgsqlDbType.Varchar;
            if (t.StartsWith("character") || t.StartsWith("bpchar")) return NpgsqlDbType.Char;
            if (t.StartsWith("timestamp with")) return NpgsqlDbType.TimestampTz;
            if (t.StartsWith("timestamp")) return NpgsqlDbType.Timestamp;
            if (t == "date") return NpgsqlDbType.Date;
            if (t.StartsWith("bool")) return NpgsqlDbType.Boolean;
            return null;
        }
    }

    internal sealed class DatasetName : IDatasetName
    {
        internal DatasetName(string name) { Name = name; }
        public string Name { get; private set; }
    }

    internal sealed class EnumDatasetName : IEnumDatasetName
    {
        private readonly List<IDatasetName> m_Names;
        private int m_Pos;
        internal EnumDatasetName(List<IDatasetName> names) { m_Names = names; }
        public void Reset() { m_Pos = 0; }
        public IDatasetName Next() { return m_Pos < m_Names.Count ? m_Names[m_Pos++] : null; }
    }

    /// <summary>OpenFromString 返回的工作空间。每次操作一个短连接（连接池）。</summary>
    internal sealed class PgWorkspace : IWorkspace, IWorkspaceEdit, IFeatureWorkspace, IRasterWorkspaceEx
    {
        internal const string RasterTable = "raster_dataset";
        private readonly string m_ConnStr;
        private bool m_Editing;

        internal PgWorkspace(string connStr)
        {
            m_ConnStr = connStr;
            using (PgUtil.Open(connStr)) { } // 连接串不对时在此就报错
        }

        public IEnumDatasetName get_DatasetNames(esriDatasetType DatasetType)
        {
            List<IDatasetName> names = new List<IDatasetName>();
            bool any = DatasetType == esriDatasetType.esriDTAny;
            using (NpgsqlConnection conn = PgUtil.Open(m_ConnStr))
            {
                if (any || DatasetType == esriDatasetType.esriDTFeatureClass)
                    AddNames(conn, names, TablesSql(true));
                if (any || DatasetType == esriDatasetType.esriDTTable)
                    AddNames(conn, names, TablesSql(false));
                if (any || DatasetType == esriDatasetType.esriDTRasterDataset)
                {
                    using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT to_regclass('" + RasterTable + "') IS NOT NULL", conn))
                        if ((bool)cmd.ExecuteScalar())
                            AddNames(conn, names, "SELECT name FROM " + RasterTable + " ORDER BY name");
                }
            }
            return new EnumDatasetName(names);
        }

        private static string TablesSql(bool withShape)
        {
            return "SELECT t.table_name FROM information_schema.tables t WHERE t.table_schema = current_schema()"
                + " AND t.table_type = 'BASE TABLE' AND t.table_name <> '" + RasterTable + "' AND "
                + (withShape ? "" : "NOT ") + "EXISTS (SELECT 1 FROM information_schema.columns c"
                + " WHERE c.table_schema = t.table_schema AND c.table_name = t.table_name AND lower(c.column_name) = 'shape')"
                + " ORDER BY t.table_name";
        }

        private static void AddNames(NpgsqlConnection conn, List<IDatasetName> names, string sql)
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
            using (NpgsqlDataReader r = cmd.ExecuteReader())
                while (r.Read()) names.Add(new DatasetName(r.GetString(0)));
        }

        public IFeatureClass OpenFeatureClass(string Name) { return PgFeatureClass.Open(m_ConnStr, Name); }

        public IRasterDataset OpenRasterDataset(string Name)
        {
            using (NpgsqlConnection conn = PgUtil.Open(m_ConnStr))
            using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT name, asciigrid FROM " + RasterTable
                + " WHERE lower(name) = lower(@n) ORDER BY (name = @n) DESC LIMIT 1", conn))
            {
                cmd.Parameters.AddWithValue("n", Name);
                using (NpgsqlDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read()) throw new ArgumentException("栅格数据集不存在：" + Name);
                    return new RasterDataset(r.GetString(0), r.IsDBNull(1) ? "" : r.GetString(1));
                }
            }
        }

        // 编辑会话：写操作都是立即提交的，这里只记状态。StopEditing(false) 不能撤销已写的数据。
        public bool IsBeingEdited() { return m_Editing; }
        public void StartEditing(bool withUndoRedo) { m_Editing = true; }
        public void StartEditOperation() { }
        public void StopEditOperation() { }
        public void StopEditing(bool saveEdits) { m_Editing = false; }
    }
}
