// Stand-in for SmartPen_Lib, another product's library: only the member this project calls.
namespace SmartPen_Lib
{
    public static class Param_PortToken
    {
        // The file name of the cached login token (the one LoginForm writes).
        public static string token = "mesh.a";
    }
}
