/*
 * Borehole-count cases for area gas-pressure calculation, numbered from 1 to 4.
 */
namespace IXVOTEC.TELVOZO.GAPServer
{
    public enum enumFParaPointCountGasPType
    {
        NoFPPoint=1,//没有可供计算参考的钻孔
        OneFPPoint,//F区内只有1个参考钻孔
        MultiPointsInSameGeoCell,//F区内多个点并且位于同一个网格单元
        MultiPointsNotInSameGeoCell//F区内多个点并且位于不同网格单元上
    }
}
