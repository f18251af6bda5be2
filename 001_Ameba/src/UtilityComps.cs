/*
 * Registers two components that reuse the NorraDex 2D and 3D non-design-domain components under
 * the Ameba category. Each passes its name and the category to the base constructor and gives its
 * own fixed component GUID.
 */
using System;
using System.Runtime.CompilerServices;
using NorraDex.Attribute;

namespace Ameba
{
    public class NondesignDomain2D : NorraDex.NondesignDomain2D
    {
        public NondesignDomain2D() : base("NondesignDomain2D", "Ameba") { }

        public override Guid ComponentGuid
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get { return new Guid("AE73CA85-55BE-4FF2-AFC0-89E227725517"); }
        }
    }

    public class NondesignDomain3D : NorraDex.NondesignDomain3D
    {
        public NondesignDomain3D() : base("NondesignDomain3D", "Ameba") { }

        public override Guid ComponentGuid
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get { return new Guid("D69037DE-D081-4D70-B9BF-5983E1863B6E"); }
        }
    }
}
