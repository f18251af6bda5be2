// Stand-in for Grasshopper's global instances: the active canvas (holding the document) and the editor window.
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper
{
    public static partial class Instances
    {
        public static GH_Canvas ActiveCanvas { get; set; } = new GH_Canvas();
        public static GH_DocumentEditor DocumentEditor { get; } = new GH_DocumentEditor();
    }
}
