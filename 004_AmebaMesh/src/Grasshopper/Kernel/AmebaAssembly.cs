/*
 * An extension method that gates any Grasshopper component on the shared
 * GlobalVariable.MeshAssembly. It checks four conditions in order. These are a missing object,
 * Error state, Unapplicable state and a null Assembly. The first one that fails adds a warning to
 * the component and returns false. It returns true only when all four pass.
 */
using Grasshopper.Kernel;

using NorraDex;
using System.Runtime.CompilerServices;

namespace Grasshopper.Kernel
{
    public static class AmebaAssembly
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Verify(this IGH_Component component)
        {
            // This check must come first, because every later branch reads MeshAssembly's members.
            if (GlobalVariable.MeshAssembly == null)
            {
                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, " Error！Please drag and drop the Ameba_SetUp component into the panel！");
                return false;
            }
            else if (GlobalVariable.MeshAssembly.State == MeshState.Error)
            {
                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Error！Please connect the Ameba_SetUp component to the Wind_ReadMesh component！");
                return false;
            }

            else if (GlobalVariable.MeshAssembly.State == MeshState.Unapplicable)
            {
                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Error！The Ameba_SetUp component is not applicable to the current component！");
                return false;
            }
            else if (GlobalVariable.MeshAssembly.Assembly == null)
            {
                // Even when the state is neither Error nor Unapplicable, a null Assembly still
                // fails. It repeats the Error message.
                component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Error！Please connect the Ameba_SetUp component to the Wind_ReadMesh component！");
                return false;
            }
            return true;
        }
    }
}
