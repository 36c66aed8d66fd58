/*
 * Declares an internal class whose only member is an empty public constructor, so its instances
 * carry no state.
 */
namespace IXVOTEC.TELVOZO.GAPServer
{
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;

    internal class GasCIsolineBuilder
    {
        public GasCIsolineBuilder()
        {
        }
    }
}
