// Stand-in for Rhino's display material: the colour and transparency a shaded preview would use.
using System.Drawing;
using Rhino.DocObjects;

namespace Rhino.Display
{
    public class DisplayMaterial
    {
        public DisplayMaterial(Material material) : this(material.DiffuseColor, material.Transparency) { }

        public DisplayMaterial(Color diffuse, double transparency)
        {
            Diffuse = diffuse;
            Transparency = transparency;
        }

        public Color Diffuse { get; set; }
        public double Transparency { get; set; }

        public override string ToString() => "material(" + Diffuse.Name + ", transparency=" + Transparency + ")";
    }
}
