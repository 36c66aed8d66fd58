// ArcObjects 替身（stand-in）：几何对象与 NetTopologySuite / WKT 之间的桥（ArcObjects 本身没有此类）。
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geometry
{
    public static class GeometryConvert
    {
        internal static readonly GeometryFactory Factory = new GeometryFactory();

        /// <summary>转成 NTS 几何（保留 Z）。多边形的环按方向分外环（顺时针）和洞（逆时针），洞归入包含它的外环。</summary>
        public static NtsGeometry ToNts(IGeometry g)
        {
            if (g == null) return null;
            var point = g as PointClass;
            if (point != null)
                return point.IsEmpty ? Factory.CreatePoint() : Factory.CreatePoint(point.Coordinate);
            var envelope = g as EnvelopeClass;
            if (envelope != null)
                return envelope.IsEmpty ? (NtsGeometry)Factory.CreatePolygon()
                    : Factory.ToGeometry(new Envelope(envelope.XMin, envelope.XMax, envelope.YMin, envelope.YMax));
            var polygon = g as Polygon;
            if (polygon != null) return PolygonToNts(polygon.Vertices.Parts);
            var polyline = g as PolylineClass;
            if (polyline != null) return LinesToNts(polyline.Vertices.Parts);
            var multipoint = g as Multipoint;
            if (multipoint != null)
                return Factory.CreateMultiPoint(multipoint.Vertices.Parts.SelectMany(p => p)
                    .Select(c => Factory.CreatePoint(c.Copy())).ToArray());
            var ring = g as Ring;
            if (ring != null) return PolygonToNts(ring.Vertices.Parts);
            var bag = g as GeometryBag;
            if (bag != null) return Factory.CreateGeometryCollection(bag.Items.Select(ToNts).ToArray());
            throw new System.NotSupportedException("GeometryConvert.ToNts: " + g.GetType().Name);
        }

        /// <summary>Point→PointClass，(Multi)LineString→PolylineClass，(Multi)Polygon→PolygonClass，MultiPoint→Multipoint；
        /// 混合集合→GeometryBag。多边形外环写成顺时针、洞逆时针。坐标带 Z 时 ZAware。</summary>
        public static IGeometry FromNts(NtsGeometry g)
        {
            if (g == null) return null;
            bool hasZ = g.Coordinates.Any(c => !double.IsNaN(c.Z));
            if (g is Point)
            {
                var p = new PointClass();
                if (!g.IsEmpty) p.Coordinate = new CoordinateZ(g.Coordinate.X, g.Coordinate.Y, g.Coordinate.Z);
                p.ZAware = hasZ;
                return p;
            }
            if (g is LineString || g is MultiLineString)
            {
                var line = new PolylineClass();
                for (int i = 0; i < g.NumGeometries; i++)
                    if (!g.GetGeometryN(i).IsEmpty) line.Vertices.Parts.Add(Copy(g.GetGeometryN(i).Coordinates));
                line.ZAware = hasZ;
                return line;
            }
            if (g is NetTopologySuite.Geometries.Polygon || g is MultiPolygon)
            {
                var polygon = new PolygonClass();
                polygon.Vertices.Parts.AddRange(RingsFromNts(g));
                polygon.ZAware = hasZ;
                return polygon;
            }
            if (g is MultiPoint)
            {
                var mp = new Multipoint();
                if (!g.IsEmpty) mp.Vertices.Parts.Add(Copy(g.Coordinates));
                mp.ZAware = hasZ;
                return mp;
            }
            var bag = new GeometryBag();
            for (int i = 0; i < g.NumGeometries; i++) bag.Items.Add(FromNts(g.GetGeometryN(i)));
            return bag;
        }

        /// <summary>WKT；几何 ZAware 时带 Z（未赋值的 Z 写 0）。</summary>
        public static string ToWkt(IGeometry g)
        {
            if (g == null) return null;
            var nts = ToNts(g);
            var zAware = g as IZAware;
            if (zAware != null && zAware.ZAware)
            {
                nts = nts.Copy();
                foreach (var c in nts.Coordinates)
                    if (double.IsNaN(c.Z)) c.Z = 0;
                nts.GeometryChanged();
                return new WKTWriter(3).Write(nts);
            }
            return new WKTWriter(2).Write(nts);
        }

        /// <summary>空文本返回 null。</summary>
        public static IGeometry FromWkt(string wkt)
        {
            if (string.IsNullOrWhiteSpace(wkt)) return null;
            return FromNts(new WKTReader(NetTopologySuite.NtsGeometryServices.Instance).Read(wkt));
        }

        internal static List<CoordinateZ> Copy(IEnumerable<Coordinate> coordinates)
        {
            return coordinates.Select(c => new CoordinateZ(c.X, c.Y, c.Z)).ToList();
        }

        /// <summary>多边形的环：每个多边形先外环（顺时针）后洞（逆时针）。</summary>
        internal static List<List<CoordinateZ>> RingsFromNts(NtsGeometry g)
        {
            var rings = new List<List<CoordinateZ>>();
            for (int i = 0; i < g.NumGeometries; i++)
            {
                var p = g.GetGeometryN(i) as NetTopologySuite.Geometries.Polygon;
                if (p == null || p.IsEmpty) continue;
                rings.Add(Oriented(p.Shell, false));
                foreach (var hole in p.Holes) rings.Add(Oriented(hole, true));
            }
            return rings;
        }

        static List<CoordinateZ> Oriented(LineString ring, bool counterClockwise)
        {
            var coords = Copy(ring.Coordinates);
            if (Orientation.IsCCW(ring.CoordinateSequence) != counterClockwise) coords.Reverse();
            return coords;
        }

        static NtsGeometry LinesToNts(List<List<CoordinateZ>> parts)
        {
            var lines = parts.Where(p => p.Count >= 2)
                .Select(p => Factory.CreateLineString(p.Select(c => (Coordinate)c.Copy()).ToArray())).ToArray();
            if (lines.Length == 0) return Factory.CreateLineString();
            return lines.Length == 1 ? (NtsGeometry)lines[0] : Factory.CreateMultiLineString(lines);
        }

        static NtsGeometry PolygonToNts(List<List<CoordinateZ>> parts)
        {
            var shells = new List<LinearRing>();
            var holes = new List<LinearRing>();
            foreach (var part in parts)
            {
                var ring = ToLinearRing(part);
                if (ring == null) continue;
                if (Orientation.IsCCW(ring.CoordinateSequence)) holes.Add(ring);
                else shells.Add(ring);
            }
            // 洞归入包含它的最小外环；不在任何外环内的逆时针环自成外环
            var holesOf = shells.ToDictionary(s => s, s => new List<LinearRing>());
            foreach (var hole in holes)
            {
                var owner = shells.Where(s => Contains(s, hole))
                    .OrderBy(s => s.EnvelopeInternal.Area).FirstOrDefault();
                if (owner != null) holesOf[owner].Add(hole);
                else
                {
                    var shell = (LinearRing)hole.Reverse();
                    shells.Add(shell);
                    holesOf[shell] = new List<LinearRing>();
                }
            }
            var polygons = shells.Select(s => Factory.CreatePolygon(s, holesOf[s].ToArray())).ToArray();
            if (polygons.Length == 0) return Factory.CreatePolygon();
            return polygons.Length == 1 ? (NtsGeometry)polygons[0] : Factory.CreateMultiPolygon(polygons);
        }

        static LinearRing ToLinearRing(List<CoordinateZ> part)
        {
            var coords = part.Select(c => (Coordinate)c.Copy()).ToList();
            for (int i = coords.Count - 1; i > 0; i--)
                if (coords[i].Equals2D(coords[i - 1])) coords.RemoveAt(i);
            if (coords.Count > 1 && coords[0].Equals2D(coords[coords.Count - 1])) coords.RemoveAt(coords.Count - 1);
            if (coords.Count < 3) return null;
            coords.Add(coords[0].Copy());
            return Factory.CreateLinearRing(coords.ToArray());
        }

        static bool Contains(LinearRing shell, LinearRing hole)
        {
            if (!shell.EnvelopeInternal.Covers(hole.EnvelopeInternal)) return false;
            foreach (var c in hole.Coordinates)
            {
                var location = PointLocation.LocateInRing(c, shell.Coordinates);
                if (location != Location.Boundary) return location == Location.Interior;
            }
            return true;
        }
    }
}
