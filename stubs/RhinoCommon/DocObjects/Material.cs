// Stand-in for Rhino's render material: diffuse colour and transparency.
using System.Drawing;

namespace Rhino.DocObjects
{
    public class Material
    {
        public Color DiffuseColor { get; set; } = Color.White;
        public double Transparency { get; set; }

        public static Material DefaultMaterial => new Material();
    }
}
