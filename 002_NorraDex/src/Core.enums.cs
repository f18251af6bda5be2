namespace NorraDex
{
    // 材料类型枚举
    internal enum Materials
    {
        Steel=0,    // 钢材
        Aluminum,   // 铝合金
        Nylon,      // 尼龙
        ABS,        // ABS塑料
        /// <summary>
        /// Set apart at 999 so new built-in materials never shift it.
        /// </summary>
        User=999    // 用户自定义
    }
    
    // 细胞类型枚举
    internal enum Celltype
    {
        triangle=0,   // 三角形(2D)
        tetrahedron, // 四面体(3D)
    }

    // 维度
    internal static class Dimension
    {
        public const int Three = 3;
    }
}
