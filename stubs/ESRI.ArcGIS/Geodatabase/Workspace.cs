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
            switch (pgType)
            {
                case "double precision": return NpgsqlDbType.Double;
                case "integer": return NpgsqlDbType.Integer;
                case "text": return NpgsqlDbType.Text;
                case "timestamp without time zone": return NpgsqlDbType.Timestamp;
                default: return null;
            }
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
            using (NpgsqlConnection conn = PgUtil.Open(m_ConnStr))
            {
                // Any dataset type other than these two gives an empty enumeration here, whereas
                // ArcObjects enumerates the datasets of whatever type is requested.
                if (DatasetType == esriDatasetType.esriDTFeatureClass)
                    AddNames(conn, names, "SELECT t.table_name FROM information_schema.tables t WHERE t.table_schema = current_schema()"
                        + " AND t.table_type = 'BASE TABLE' AND EXISTS (SELECT 1 FROM information_schema.columns c"
                        + " WHERE c.table_schema = t.table_schema AND c.table_name = t.table_name AND c.column_name = 'shape')"
                        + " ORDER BY t.table_name");
                else if (DatasetType == esriDatasetType.esriDTRasterDataset)
                    AddNames(conn, names, "SELECT name FROM " + RasterTable + " ORDER BY name");
            }
            return new EnumDatasetName(names);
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
                    // A missing raster dataset raises ArgumentException here, while ArcObjects
                    // raises COMException.
                    if (!r.Read()) throw new ArgumentException("栅格数据集不存在：" + Name);
                    return new RasterDataset(r.GetString(0), r.IsDBNull(1) ? "" : r.GetString(1));
                }
            }
        }

        // 编辑会话：写操作都是立即提交的，这里只记状态。AbortEditOperation、StopEditing(false) 不能撤销已写的数据。
        public bool IsBeingEdited() { return m_Editing; }
        /// <summary>
        /// withUndoRedo is ignored here; in ArcObjects it decides whether edits made in the session
        /// can be undone and redone.
        /// </summary>
        public void StartEditing(bool withUndoRedo) { m_Editing = true; }
        public void StartEditOperation() { }
        public void StopEditOperation() { }
        public void AbortEditOperation() { }
        public void StopEditing(bool saveEdits) { m_Editing = false; }
    }
}
