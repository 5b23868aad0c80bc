// Stand-in for the drawing library that the form imports: a pen and a solid brush that carry the
// colour the map draws with.
using System.Drawing;

namespace XrossOne.Drawing
{
    public class PenX
    {
        public Color Color { get; }

        public PenX(Color color) { Color = color; }
    }

    public class SolidBrushX
    {
        public Color Color { get; }

        public SolidBrushX(Color color) { Color = color; }
    }
}
