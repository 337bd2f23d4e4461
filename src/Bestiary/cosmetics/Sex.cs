/*
 * Pairs a display name, copied into a StringBuilder, with a path string stored unchanged.
 */
using ProjectMage.texturesheet;
using System.Text;

namespace Bestiary.cosmetics
{
    public class Sex
    {
        public StringBuilder name;
        public string path;

        public Sex(string name, string path)
        {
            this.name = new StringBuilder(name);
            this.path = path;
        }
    }
}
