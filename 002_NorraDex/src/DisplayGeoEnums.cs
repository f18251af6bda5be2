/*
 * Status codes for meshing results, plus displayable geometry kinds.
 */
namespace NorraDex
{
    public enum MeshState
    {
        Error = 0,  // 错误状态
        Repeat=101, // 重复状态
        Succeed=200, // 成功状态
        /// <summary>
        /// Unapplicable implicitly takes 201, one after Succeed.
        /// </summary>
        Unapplicable
    }

    // 显示几何类型枚举
    public enum DisplayGeoType
    {
        Point = 1, Curve, Surface, Brep, Circle, Line
    }

}
