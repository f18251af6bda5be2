/*
 * Stores two class names as string constants for lookup by name.
 */
namespace NorraDex
{
    public static class MeshConst
    {
        public const string MeshClassName = "AmebaMesh_P.ProFunction";
        public const string DualClassName = "AmebaMesh_P.DualwithBoundaries";
    }
}
