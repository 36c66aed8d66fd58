// ArcObjects 替身（stand-in）：要素类、要素、游标。库中要素类 = PostgreSQL 表（OBJECTID serial、SHAPE WKT 文本、属性列）；
// 内存要素类给 Contour 的结果用。查询先把行全部读出，再用 NetTopologySuite 做空间关系过滤。
using System;
using System.Collections.Generic;
using System.Globalization;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Geometries.Prepared;
using NetTopologySuite.IO;
using Npgsql;
using NpgsqlTypes;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;
using NtsEnvelope = NetTopologySuite.Geometries.Envelope;
using NtsFactory = NetTopologySuite.Geometries.GeometryFactory;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>字段表：名字（库中原样）与 .NET 类型。</summary>
    internal sealed class FieldsImpl : IFields
    {
        internal readonly string[] Names;
        internal readonly Type[] Types;
        internal readonly NpgsqlDbType?[] DbTypes;
        internal readonly int ShapeIndex, OidIndex;

        internal FieldsImpl(string[] names, Type[] types, NpgsqlDbType?[] dbTypes)
        {
            Names = names; Types = types; DbTypes = dbTypes;
            ShapeIndex = FindField("SHAPE"); OidIndex = FindField("OBJECTID");
        }

        public int FindField(string Name)
        {
            for (int i = 0; i < Names.Length; i++)
                if (string.Equals(Names[i], Name, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        internal int Count { get { return Names.Length; } }
    }

    /// <summary>要素类公共部分：查询、计数、新建；行存储由子类提供（形状列存 WKT 文本）。</summary>
    internal abstract class FeatureClassBase : IFeatureClass, IDataset, IGeoDataset
    {
        internal readonly FieldsImpl Fields;
        private readonly string m_Name;

        protected FeatureClassBase(string name, FieldsImpl fields) { m_Name = name; Fields = fields; }

        public string Name { get { return m_Name; } }
        public int FindField(string Name) { return Fields.FindField(Name); }

        public IFeatureCursor Search(IQueryFilter filter, bool Recycling) { return new FeatureCursor(this, Select(filter)); }
        public int FeatureCount(IQueryFilter QueryFilter) { return Select(QueryFilter).Count; }

        /// <summary>
        /// In ArcObjects, CreateFeature inserts the row at once and assigns an OID. This stub only
        /// builds an unsaved feature filled with DBNull, so OID stays -1 and nothing reaches
        /// storage until the first Store. A Delete before that Store only marks the object deleted.
        /// </summary>
        public IFeature CreateFeature()
        {
            object[] values = new object[Fields.Count];
            for (int i = 0; i < values.Length; i++) values[i] = DBNull.Value;
            return new Feature(this, values, true);
        }

        internal abstract List<object[]> ReadRows(string where);
        internal abstract int InsertRow(List<int> cols, List<object> values);
        internal abstract void UpdateRow(int oid, List<int> cols, List<object> values);
        internal abstract void DeleteRow(int oid);

        internal List<object[]> Select(IQueryFilter filter)
        {
            string where = filter == null ? null : filter.WhereClause;
            List<object[]> rows = ReadRows(string.IsNullOrWhiteSpace(where) ? null : where);
            ISpatialFilter sf = filter as ISpatialFilter;
            if (sf == null || sf.Geometry == null) return rows;
            if (Fields.ShapeIndex < 0) throw new InvalidOperationException(Name + " 没有 SHAPE 字段，不能做空间查询");
            IPreparedGeometry q = PreparedGeometryFactory.Prepare(QueryGeometry(sf.Geometry));
            WKTReader reader = new WKTReader();
            List<object[]> result = new List<object[]>();
            foreach (object[] row in rows)
            {
                string wkt = row[Fields.ShapeIndex] as string;
                if (string.IsNullOrWhiteSpace(wkt)) continue;
                NtsGeometry g = reader.Read(wkt);
                if (g.IsEmpty) continue;
                bool hit;
                // This stub handles only intersects and contains. Any other relation that
                // ArcObjects supports, such as within or touches, throws NotSupportedException
                // here.
                switch (sf.SpatialRel)
                {
                    case esriSpatialRelEnum.esriSpatialRelIntersects: hit = q.Intersects(g); break;
                    case esriSpatialRelEnum.esriSpatialRelContains: hit = q.Contains(g); break;
                    default: throw new NotSupportedException("SpatialRel " + sf.SpatialRel);
                }
                if (hit) result.Add(row);
            }
            return result;
        }

        private static NtsGeometry QueryGeometry(IGeometry g)
        {
            IEnvelope e = g as IEnvelope;
            if (e != null) return new NtsFactory().ToGeometry(new NtsEnvelope(e.XMin, e.XMax, e.YMin, e.YMax));
            return GeometryConvert.ToNts(g);
        }

        /// <summary>所有形状的外包（无形状时 null），给地图范围用。</summary>
        internal NtsEnvelope GetExtent()
        {
            if (Fields.ShapeIndex < 0) return null;
            NtsEnvelope env = new NtsEnvelope();
            WKTReader reader = new WKTReader();
            foreach (object[] row in ReadRows(null))
            {
                string wkt = row[Fields.ShapeIndex] as string;
                if (!string.IsNullOrWhiteSpace(wkt)) env.ExpandToInclude(reader.Read(wkt).EnvelopeInternal);
            }
            return env.IsNull ? null : env;
        }
    }

    /// <summary>库中的要素类：一张 PostgreSQL 表，每次操作用一个短连接（连接池）。</summary>
    internal sealed class PgFeatureClass : FeatureClassBase
    {
        private readonly string m_ConnStr, m_Table;

        internal PgFeatureClass(string connStr, string table, FieldsImpl fields) : base(table, fields)
        {
            m_ConnStr = connStr; m_Table = table;
        }

        /// <summary>打开表：读取列名与类型（表不存在时抛异常）。</summary>
        internal static PgFeatureClass Open(string connStr, string table)
        {
            using (NpgsqlConnection conn = PgUtil.Open(connStr))
            using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT * FROM " + table + " LIMIT 0", conn))
            using (NpgsqlDataReader r = cmd.ExecuteReader())
            {
                int n = r.FieldCount;
                string[] names = new string[n]; Type[] types = new Type[n]; NpgsqlDbType?[] dbTypes = new NpgsqlDbType?[n];
                for (int i = 0; i < n; i++)
                {
                    names[i] = r.GetName(i); types[i] = r.GetFieldType(i); dbTypes[i] = PgUtil.DbTypeOf(r.GetDataTypeName(i));
                }
                return new PgFeatureClass(connStr, table, new FieldsImpl(names, types, dbTypes));
            }
        }

        internal override List<object[]> ReadRows(string where)
        {
            string sql = "SELECT * FROM " + m_Table + (where == null ? "" : " WHERE " + where)
                + (Fields.OidIndex >= 0 ? " ORDER BY " + PgUtil.Quote(Fields.Names[Fields.OidIndex]) : "");
            List<object[]> rows = new List<object[]>();
            using (NpgsqlConnection conn = PgUtil.Open(m_ConnStr))
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
            using (NpgsqlDataReader r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    object[] row = new object[Fields.Count];
                    for (int i = 0; i < row.Length && i < r.FieldCount; i++) row[i] = r.GetValue(i);
                    rows.Add(row);
                }
            }
            return rows;
        }

        internal override int InsertRow(List<int> cols, List<object> values)
        {
            if (Fields.OidIndex < 0) throw new InvalidOperationException(m_Table + " 没有 OBJECTID 字段");
            string oid = PgUtil.Quote(Fields.Names[Fields.OidIndex]);
            using (NpgsqlConnection conn = PgUtil.Open(m_ConnStr))
            using (NpgsqlCommand cmd = new NpgsqlCommand("", conn))
            {
                if (cols.Count == 0)
                    cmd.CommandText = "INSERT INTO " + m_Table + " DEFAULT VALUES RETURNING " + oid;
                else
                {
                    string[] names = new string[cols.Count], ps = new string[cols.Count];
                    for (int i = 0; i < cols.Count; i++)
                    {
                        names[i] = PgUtil.Quote(Fields.Names[cols[i]]); ps[i] = "@p" + i;
                        cmd.Parameters.Add(Param("p" + i, cols[i], values[i]));
                    }
                    cmd.CommandText = "INSERT INTO " + m_Table + " (" + string.Join(",", names) + ") VALUES ("
                        + string.Join(",", ps) + ") RETURNING " + oid;
                }
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        internal override void UpdateRow(int oid, List<int> cols, List<object> values)
        {
            if (cols.Count == 0) return;
            using (NpgsqlConnection conn = PgUtil.Open(m_ConnStr))
            using (NpgsqlCommand cmd = new NpgsqlCommand("", conn))
            {
                string[] sets = new string[cols.Count];
                for (int i = 0; i < cols.Count; i++)
                {
                    sets[i] = PgUtil.Quote(Fields.Names[cols[i]]) + "=@p" + i;
                    cmd.Parameters.Add(Param("p" + i, cols[i], values[i]));
                }
                cmd.CommandText = "UPDATE " + m_Table + " SET " + string.Join(",", sets) + " WHERE "
                    + PgUtil.Quote(Fields.Names[Fields.OidIndex]) + "=@oid";
                cmd.Parameters.AddWithValue("oid", oid);
                cmd.ExecuteNonQuery();
            }
        }

        internal override void DeleteRow(int oid)
        {
            using (NpgsqlConnection conn = PgUtil.Open(m_ConnStr))
            using (NpgsqlCommand cmd = new NpgsqlCommand("DELETE FROM " + m_Table + " WHERE "
                + PgUtil.Quote(Fields.Names[Fields.OidIndex]) + "=@oid", conn))
            {
                cmd.Parameters.AddWithValue("oid", oid);
                cmd.ExecuteNonQuery();
            }
        }

        private NpgsqlParameter Param(string name, int col, object value)
        {
            NpgsqlDbType? t = Fields.DbTypes[col];
            if (value == null) value = DBNull.Value;
            if (!t.HasValue && !(value is DBNull)) return new NpgsqlParameter(name, value); // 类型由值推断
            NpgsqlParameter p = new NpgsqlParameter(name, t ?? NpgsqlDbType.Unknown);
            p.Value = value;
            return p;
        }
    }

    /// <summary>内存要素类（不进数据库）：Contour 的结果。不支持 where 子句。</summary>
    internal sealed class MemoryFeatureClass : FeatureClassBase
    {
        private readonly List<object[]> m_Rows = new List<object[]>();
        private int m_NextOid = 1;

        internal MemoryFeatureClass(string name, string[] names, Type[] types)
            : base(name, new FieldsImpl(names, types, new NpgsqlDbType?[names.Length])) { }

        internal override List<object[]> ReadRows(string where)
        {
            if (where != null) throw new NotSupportedException("内存要素类不支持 where 子句");
            return m_Rows.ConvertAll(r => (object[])r.Clone());
        }

        internal override int InsertRow(List<int> cols, List<object> values)
        {
            object[] row = new object[Fields.Count];
            for (int i = 0; i < row.Length; i++) row[i] = DBNull.Value;
            int oid = m_NextOid++;
            row[Fields.OidIndex] = oid;
            for (int i = 0; i < cols.Count; i++) row[cols[i]] = values[i];
            m_Rows.Add(row);
            return oid;
        }

        internal override void UpdateRow(int oid, List<int> cols, List<object> values)
        {
            object[] row = m_Rows.Find(r => (int)r[Fields.OidIndex] == oid);
            if (row != null) for (int i = 0; i < cols.Count; i++) row[cols[i]] = values[i];
        }

        internal override void DeleteRow(int oid) { m_Rows.RemoveAll(r => (int)r[Fields.OidIndex] == oid); }
    }

    /// <summary>游标：行已全部读出，每次 NextFeature 给新要素对象（recycling 恒为 false）。</summary>
    internal sealed class FeatureCursor : IFeatureCursor
    {
        private readonly FeatureClassBase m_Class;
        private readonly List<object[]> m_Rows;
        private int m_Pos;

        internal FeatureCursor(FeatureClassBase cls, List<object[]> rows) { m_Class = cls; m_Rows = rows; }

        public IFeature NextFeature()
        {
            if (m_Pos >= m_Rows.Count) return null;
            return new Feature(m_Class, m_Rows[m_Pos++], false);
        }
    }

    /// <summary>一行。形状在库中是 WKT，需要时才解析；Shape 赋值不 Store 也会出现在后来的 ShapeCopy 里。</summary>
    internal sealed class Feature : IFeature
    {
        private readonly FeatureClassBase m_Class;
        private readonly object[] m_Values;
        private readonly HashSet<int> m_Dirty = new HashSet<int>();
        private bool m_IsNew, m_Deleted, m_ShapeLoaded;
        private IGeometry m_Shape;

        internal Feature(FeatureClassBase cls, object[] values, bool isNew) { m_Class = cls; m_Values = values; m_IsNew = isNew; }

        private FieldsImpl F { get { return m_Class.Fields; } }

        public IFields Fields { get { return F; } }
        public IObjectClass Class { get { return m_Class; } }

        public int OID
        {
            get { return F.OidIndex < 0 || m_Values[F.OidIndex] is DBNull ? -1 : Convert.ToInt32(m_Values[F.OidIndex]); }
        }

        public object get_Value(int Index)
        {
            CheckIndex(Index);
            if (Index == F.ShapeIndex) return Shape;
            return m_Values[Index];
        }

        public void set_Value(int Index, object Value)
        {
            CheckIndex(Index);
            if (Index == F.ShapeIndex) { Shape = Value as IGeometry; return; }
            if (Index == F.OidIndex) throw new InvalidOperationException("OBJECTID 字段不可写");
            m_Values[Index] = Coerce(Value, F.Types[Index]);
            m_Dirty.Add(Index);
        }

        public IGeometry Shape
        {
            get
            {
                if (!m_ShapeLoaded) { m_Shape = F.ShapeIndex < 0 ? null : GeometryConvert.FromWkt(m_Values[F.ShapeIndex] as string); m_ShapeLoaded = true; }
                return m_Shape;
            }
            set { m_Shape = value; m_ShapeLoaded = true; }
        }

        public IGeometry ShapeCopy
        {
            get
            {
                if (!m_ShapeLoaded) return F.ShapeIndex < 0 ? null : GeometryConvert.FromWkt(m_Values[F.ShapeIndex] as string);
                return CopyGeometry(m_Shape);
            }
        }

        /// <summary>直接给形状列 WKT（内存要素类用）。</summary>
        internal void SetShapeWkt(string wkt)
        {
            m_Values[F.ShapeIndex] = wkt; m_Dirty.Add(F.ShapeIndex); m_Shape = null; m_ShapeLoaded = false;
        }

        public void Store()
        {
            if (m_Deleted) throw new InvalidOperationException("要素已删除");
            List<int> cols = new List<int>();
            List<object> vals = new List<object>();
            foreach (int i in m_Dirty) { cols.Add(i); vals.Add(m_Values[i]); }
            if (m_ShapeLoaded && F.ShapeIndex >= 0)
            {
                // 活的几何可能被改过：加载过就写回
                object wkt = m_Shape == null ? (object)DBNull.Value : GeometryConvert.ToWkt(m_Shape);
                cols.Add(F.ShapeIndex); vals.Add(wkt);
            }
            if (m_IsNew)
            {
                int oid = m_Class.InsertRow(cols, vals);
                if (F.OidIndex >= 0) m_Values[F.OidIndex] = oid;
                m_IsNew = false;
            }
            else
            {
                if (F.OidIndex < 0) throw new InvalidOperationException("没有 OBJECTID 字段，不能更新");
                m_Class.UpdateRow(OID, cols, vals);
            }
            if (m_ShapeLoaded && F.ShapeIndex >= 0) m_Values[F.ShapeIndex] = vals[vals.Count - 1];
            m_Dirty.Clear();
        }

        public void Delete()
        {
            if (!m_IsNew && !m_Deleted)
            {
                if (F.OidIndex < 0) throw new InvalidOperationException("没有 OBJECTID 字段，不能删除");
                m_Class.DeleteRow(OID);
            }
            m_Deleted = true;
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= m_Values.Length)
                throw new ArgumentOutOfRangeException("Index", index, "字段下标越界（" + m_Class.Name + "）");
        }

        private static object Coerce(object v, Type t)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (t == null || t == typeof(object) || t.IsInstanceOfType(v) || !(v is IConvertible)) return v;
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        /// <summary>深拷贝：几何支持 IClone 就用它，否则经 NetTopologySuite 转一圈。</summary>
        internal static IGeometry CopyGeometry(IGeometry g)
        {
            if (g == null) return null;
            IClone c = g as IClone;
            if (c != null) return (IGeometry)c.Clone();
            return GeometryConvert.FromNts(GeometryConvert.ToNts(g));
        }
    }
}
