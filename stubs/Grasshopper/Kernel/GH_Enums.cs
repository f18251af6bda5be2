// Stand-in for the Grasshopper kernel's enumerations used by the plug-in.
namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    /// <summary>
    /// Unlike Grasshopper's enum, this one has no quinary, senary or septenary levels.
    /// </summary>
    public enum GH_Exposure { hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, obscure = 65536 }

    public enum GH_GetterResult { success, cancel, accept }

    public enum GH_Conversion { Exact, Primary, Secondary, Both }

    public enum GH_DataMapping { None, Flatten, Graft }

    public enum GH_ParameterSide { Input, Output }

    public enum GH_LibraryLicense { unset, free, opensource, trial, commercial }
}
