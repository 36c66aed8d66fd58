// ArcObjects 替身（stand-in）：栅格表面。高程在格心之间双线性插值，格心外包之外或碰到 NODATA 为 NaN。
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using NetTopologySuite.Geometries;
using IGeometry = ESRI.ArcGIS.Geometry.IGeometry;
using IPoint = ESRI.ArcGIS.Geometry.IPoint;
using GeometryConvert = ESRI.ArcGIS.Geometry.GeometryConvert;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Analyst3D
{
    public interface IRasterSurface
    {
        void PutRaster(IRaster raster, int bandIndex);
    }

    public class RasterSurfaceClass : IRasterSurface, ISurface
    {
        private AsciiGrid m_Grid;

        /// <summary>
        /// In this stub bandIndex is ignored and only the stub's own Raster type is accepted; any
        /// other IRaster throws ArgumentException. ArcObjects instead builds the surface from the
        /// given band of any IRaster.
        /// </summary>
        public void PutRaster(IRaster raster, int bandIndex)
        {
            Geodatabase.Raster r = raster as Geodatabase.Raster;
            if (r == null) throw new ArgumentException("不是本工作空间的栅格", "raster");
            m_Grid = r.Grid;
        }

        private AsciiGrid Grid
        {
            get { if (m_Grid == null) throw new InvalidOperationException("尚未 PutRaster"); return m_Grid; }
        }

        public double GetElevation(IPoint point) { return Grid.Interpolate(point.X, point.Y); }

        public double get_Z(double X, double Y) { return Grid.Interpolate(X, Y); }

        public void InterpolateShapeVertices(IGeometry inShape, out IGeometry outShape)
        {
            outShape = null;
            if (inShape == null) return;
            bool outside = false;
            NtsGeometry g = WithZ(GeometryConvert.ToNts(inShape), ref outside);
            if (!outside) outShape = GeometryConvert.FromNts(g);
        }

        // 按顶点重建几何，顶点带上表面的 Z
        private NtsGeometry WithZ(NtsGeometry g, ref bool outside)
        {
            GeometryFactory f = g.Factory;
            if (g is Point)
                return g.IsEmpty ? g : f.CreatePoint(Z(g.Coordinate, ref outside));
            if (g is LinearRing) return f.CreateLinearRing(Z(g.Coordinates, ref outside));
            if (g is LineString) return f.CreateLineString(Z(g.Coordinates, ref outside));
            if (g is Polygon)
            {
                Polygon p = (Polygon)g;
                if (p.IsEmpty) return p;
                LinearRing[] holes = new LinearRing[p.NumInteriorRings];
                for (int i = 0; i < holes.Length; i++) holes[i] = (LinearRing)WithZ(p.GetInteriorRingN(i), ref outside);
                return f.CreatePolygon((LinearRing)WithZ(p.ExteriorRing, ref outside), holes);
            }
            if (g is GeometryCollection)
            {
                List<NtsGeometry> parts = new List<NtsGeometry>();
                for (int i = 0; i < g.NumGeometries; i++) parts.Add(WithZ(g.GetGeometryN(i), ref outside));
                if (g is MultiLineString) return f.CreateMultiLineString(parts.ConvertAll(x => (LineString)x).ToArray());
                if (g is MultiPolygon) return f.CreateMultiPolygon(parts.ConvertAll(x => (Polygon)x).ToArray());
                if (g is MultiPoint) return f.CreateMultiPoint(parts.ConvertAll(x => (Point)x).ToArray());
                return f.CreateGeometryCollection(parts.ToArray());
            }
            throw new NotSupportedException(g.GeometryType);
        }

        private Coordinate[] Z(Coordinate[] cs, ref bool outside)
        {
            Coordinate[] r = new Coordinate[cs.Length];
            for (int i = 0; i < cs.Length; i++) r[i] = Z(cs[i], ref outside);
            return r;
        }

        private Coordinate Z(Coordinate c, ref bool outside)
        {
            double z = Grid.Interpolate(c.X, c.Y);
            if (double.IsNaN(z)) outside = true;
            return new CoordinateZ(c.X, c.Y, z);
        }
    }
}
