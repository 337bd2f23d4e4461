/*
 * Pairs an ancestry's display name, kept as a mutable StringBuilder, with the texture path prefix
 * that AncestryCatalog joins to a sex path.
 */
using System.Text;

namespace Bestiary.cosmetics
{
    public class Ancestry
    {
        public StringBuilder name;
        public string path; // What the texture is referenced as.
        #region Methods
        public Ancestry(string name, string path)
        {
            this.name = new StringBuilder(name);
            this.path = path;
        }

        #endregion
    }
}
