// Stand-in for the obfuscator's runtime and string tables, which are missing. Nothing is
// decoded: every hidden string comes back as a placeholder made of its index alone, and the
// init calls do nothing.
namespace Initialization
{
    public static class Initializer
    {
        public static void Prepare() { }
    }
}

namespace Strings
{
    public static class StringTable
    {
        public static string GetString(int n) => "UNREADABLE_" + n;
        public static string Get(int n) => GetString(n);
        public static string Jmt5To9Ky0(int n) => GetString(n);
    }
}

namespace NMm9oxQwfewCPbG6WR
{
    public static class oWQmNG4VaFtwNWmpCc
    {
        // Its callers parse GUIDs from it, so the index stands in an all-zero GUID.
        public static string xHRbfjT9wT(int n) => "00000000-0000-0000-0000-" + n.ToString("D12");
    }
}

namespace Asoa5B1bvAlnf1ZWnR
{
    public static class bOll2tW8H6hVDDFNY9
    {
        public static string qZ8rVmFEDx(int n) => Strings.StringTable.GetString(n);
    }
}

namespace iORLeAMJAhXsYpZ7qB
{
    public static class Hh8mkXRiQcoWqEupHM
    {
        public static void yq403PNzejDsR() { }
    }
}

namespace qtFQwLAxk4WbpnFRql
{
    public static class EfofmSLPJHniJMiEcV
    {
        public static string k6LGVL1Uk6(int n) => Strings.StringTable.GetString(n);
    }
}

namespace ud1ZLIGostHUeOMREn
{
    // Hidden bitmaps: each comes back blank.
    public static class eiew7yqeZ5WZHJZBV6
    {
        static System.Drawing.Bitmap Blank() => new System.Drawing.Bitmap(24, 24);
        public static System.Drawing.Bitmap tgnDfoRRXI() => Blank();
        public static System.Drawing.Bitmap HNrD99IE7L() => Blank();
        public static System.Drawing.Bitmap TD6XpWu3TE() => Blank();
        public static System.Drawing.Bitmap tZvXhaoREJ() => Blank();
        public static System.Drawing.Bitmap YO7DzGU55T() => Blank();
        public static System.Drawing.Bitmap lZvXD3NDV9() => Blank();
    }
}
