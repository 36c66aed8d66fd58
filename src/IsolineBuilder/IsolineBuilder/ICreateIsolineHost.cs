namespace IXVOTEC.TELVOZO.IsolineBuilder
{
    /// <summary>
    /// 等值线生成的宿主回调（由调用方实现，如 GasValueIsolineBuilder）
    /// </summary>
    public interface ICreateIsolineHost
    {
        /// <summary>
        /// 计算某一坐标处的节点值
        /// </summary>
        IsoNodeValueBaseInfo CalcNodeValue(double XPos, double YPos);

        /// <summary>
        /// 显示值点
        /// </summary>
        void DrawPoint(double XPos, double YPos);

        /// <summary>
        /// 显示文本
        /// </summary>
        void DrawText(string text, double XPOS, double YPOS);
    }
}
