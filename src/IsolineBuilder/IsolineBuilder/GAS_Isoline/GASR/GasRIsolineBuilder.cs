/*
 * Declares an internal class that holds no state and has only an empty constructor.
 */
namespace IXVOTEC.TELVOZO.GAPServer
{
    #region 耦合Isoline类型特征指标计算类

    class GasRIsolineBuilder
    {
        public GasRIsolineBuilder()
        { }
    } 

    #endregion
}
