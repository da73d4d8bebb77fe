// Stand-in for the LWF Flash-animation runtime's colour transform: a multiply colour (r, g, b, a)
// and an add colour (r, g, b, a) for a movie; nothing is drawn.
namespace LWF
{
    public class ColorTransform
    {
        readonly float multiRed, multiGreen, multiBlue, multiAlpha;
        readonly float addRed, addGreen, addBlue, addAlpha;

        public ColorTransform(float multiRed, float multiGreen, float multiBlue, float multiAlpha,
            float addRed, float addGreen, float addBlue, float addAlpha)
        {
            this.multiRed = multiRed;
            this.multiGreen = multiGreen;
            this.multiBlue = multiBlue;
            this.multiAlpha = multiAlpha;
            this.addRed = addRed;
            this.addGreen = addGreen;
            this.addBlue = addBlue;
            this.addAlpha = addAlpha;
        }
    }
}
