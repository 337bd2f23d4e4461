/*
 * Holds one selectable colour as normalized RGBA plus a burnt variant: the mean of the 0–255
 * channels scaled by 0.7, 0.75 and 0.8, a slightly blue-tinted grey.
 */
using System.Text;

namespace Bestiary.cosmetics
{
    public class CosmeticColor
    {
        public Common.Color color;
        public Common.Color burntColor;
        public StringBuilder name;

        public CosmeticColor(int r, int g, int b, string name)
        {
            color = new Common.Color(r / 255f, g / 255f, b / 255f, 1f);

            float avg = ((r + g + b) / 255f) / 3f;
            burntColor = new Common.Color(avg * .7f, avg * .75f, avg * .8f, 1);

            this.name = new StringBuilder(name);
        }
    }
}
