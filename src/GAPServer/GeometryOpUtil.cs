/*
 * Holds one static method that accepts an ArcGIS active view and returns at once, without reading,
 * drawing or changing anything.
 */
namespace IXVOTEC.TELVOZO.GAPServer
{
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;

    internal static class GeometryOpUtil
    {
        public static void DrawGeometryGraphic(IActiveView pActiveView)
        {
        }
    }
}
