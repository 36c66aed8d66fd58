// ArcObjects 替身（stand-in）：ITopologicalOperator / IRelationalOperator 的实现，转成 NetTopologySuite 运算后再转回。
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.Operation.Polygonize;
using NetTopologySuite.Operation.Union;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;
using NtsPolygon = NetTopologySuite.Geometries.Polygon;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Spatial references only ride along onto the results here. ArcObjects runs these operations
    /// with the XY tolerance and resolution of the spatial reference, while this stub uses
    /// NetTopologySuite's arithmetic and, in Cut, a tolerance scaled from the polygon's extent.
    /// </summary>
    internal static class Topology
    {
        /// <summary>转成 NTS；不合法的面先修复（自相交、重叠外环等）。</summary>
        internal static NtsGeometry Nts(IGeometry g)
        {
            var nts = GeometryConvert.ToNts(g);
            if (nts is IPolygonal && !nts.IsValid) nts = GeometryFixer.Fix(nts);
            return nts;
        }

        static int DimensionOf(IGeometry g)
        {
            if (g is Polygon || g is EnvelopeClass || g is Ring) return 2;
            if (g is PolylineClass) return 1;
            return 0;
        }

        /// <summary>取结果中指定维数的部分，做成相应种类的几何（空则为空几何）。</summary>
        internal static IGeometry OfDimension(NtsGeometry g, int dimension, ISpatialReference spatialReference)
        {
            var parts = new List<NtsGeometry>();
            Collect(g, parts);
            NtsGeometry result;
            var f = GeometryConvert.Factory;
            if (dimension == 2)
                result = f.CreateMultiPolygon(parts.OfType<NtsPolygon>().Where(p => !p.IsEmpty).ToArray());
            else if (dimension == 1)
                result = f.CreateMultiLineString(parts.OfType<LineString>().Where(p => !p.IsEmpty).ToArray());
            else
            {
                // 交点；线状重叠部分取其端点
                var points = parts.OfType<Point>().Where(p => !p.IsEmpty).Select(p => p.Coordinate)
                    .Concat(parts.OfType<LineString>().Where(l => !l.IsEmpty)
                        .SelectMany(l => new[] { l.StartPoint.Coordinate, l.EndPoint.Coordinate }))
                    .Distinct().Select(c => f.CreatePoint(c)).ToArray();
                result = f.CreateMultiPoint(points);
            }
            var geometry = GeometryConvert.FromNts(result);
            geometry.SpatialReference = spatialReference;
            return geometry;
        }

        static void Collect(NtsGeometry g, List<NtsGeometry> parts)
        {
            if (g is GeometryCollection)
                for (int i = 0; i < g.NumGeometries; i++) Collect(g.GetGeometryN(i), parts);
            else parts.Add(g);
        }

        internal static IGeometry Intersect(IGeometry self, IGeometry other, esriGeometryDimension dimension)
        {
            int dim = dimension == esriGeometryDimension.esriGeometry2Dimension ? 2
                : dimension == esriGeometryDimension.esriGeometry1Dimension ? 1 : 0;
            return OfDimension(Nts(self).Intersection(Nts(other)), dim, self.SpatialReference);
        }

        internal static IGeometry Difference(IGeometry self, IGeometry other)
        {
            return OfDimension(Nts(self).Difference(Nts(other)), DimensionOf(self), self.SpatialReference);
        }

        internal static IGeometry Buffer(IGeometry self, double distance)
        {
            return OfDimension(Nts(self).Buffer(distance), 2, self.SpatialReference);
        }

        /// <summary>合并枚举中的全部几何，结果取 self 的维数。</summary>
        internal static IGeometry Union(IGeometry self, IEnumGeometry geometries)
        {
            var all = new List<NtsGeometry>();
            geometries.Reset();
            for (var g = geometries.Next(); g != null; g = geometries.Next()) all.Add(Nts(g));
            var union = all.Count == 0 ? GeometryConvert.Factory.CreateGeometryCollection() : UnaryUnionOp.Union(all);
            return OfDimension(union, DimensionOf(self), self.SpatialReference);
        }

        internal static bool Within(IGeometry self, IGeometry other)
        {
            return Nts(self).Within(Nts(other));
        }

        internal static bool Disjoint(IGeometry self, IGeometry other)
        {
            return Nts(self).Disjoint(Nts(other));
        }

        /// <summary>
        /// 用折线切多边形：边界与切割线打断后重新成面，取原多边形内的面，按在切割线左/右侧归入两边。
        /// 切不开（少于两块）时两边都是空多边形，不抛异常。
        /// </summary>
        internal static void Cut(Polygon self, IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom)
        {
            leftGeom = new PolygonClass { SpatialReference = self.SpatialReference };
            rightGeom = new PolygonClass { SpatialReference = self.SpatialReference };
            var polygon = Nts(self);
            var line = Nts(cutter);
            if (polygon.IsEmpty || line.IsEmpty) return;

            var polygonizer = new Polygonizer();
            polygonizer.Add(polygon.Boundary.Union(line));
            var pieces = polygonizer.GetPolygons().Where(p => polygon.Contains(p.InteriorPoint)).ToList();
            if (pieces.Count < 2) return;

            var segments = new List<LineSegment>();
            for (int i = 0; i < line.NumGeometries; i++)
            {
                var c = line.GetGeometryN(i).Coordinates;
                for (int j = 1; j < c.Length; j++) segments.Add(new LineSegment(c[j - 1], c[j]));
            }
            double tolerance = 1e-9 * Math.Max(1, polygon.EnvelopeInternal.Width + polygon.EnvelopeInternal.Height);
            var left = new List<NtsGeometry>();
            var right = new List<NtsGeometry>();
            foreach (NtsPolygon piece in pieces)
            {
                if (IsLeftOf(piece, segments, tolerance)) left.Add(piece);
                else right.Add(piece);
            }
            if (left.Count == 0 || right.Count == 0) return;
            leftGeom = OfDimension(UnaryUnionOp.Union(left), 2, self.SpatialReference);
            rightGeom = OfDimension(UnaryUnionOp.Union(right), 2, self.SpatialReference);
        }

        /// <summary>块的外环取逆时针（内部在左）；找一条落在切割线上的边，与切割线同向则块在切割线左侧。</summary>
        static bool IsLeftOf(NtsPolygon piece, List<LineSegment> cutter, double tolerance)
        {
            var shell = piece.Shell.Coordinates;
            if (!NetTopologySuite.Algorithm.Orientation.IsCCW(shell)) shell = shell.Reverse().ToArray();
            for (int i = 1; i < shell.Length; i++)
            {
                var edge = new LineSegment(shell[i - 1], shell[i]);
                var mid = edge.MidPoint;
                foreach (var s in cutter)
                    if (s.Distance(mid) <= tolerance)
                        return (edge.P1.X - edge.P0.X) * (s.P1.X - s.P0.X) + (edge.P1.Y - edge.P0.Y) * (s.P1.Y - s.P0.Y) > 0;
            }
            return true; // 不与切割线相邻的块（多部分多边形中未被切到的部分）归左侧
        }
    }
}
