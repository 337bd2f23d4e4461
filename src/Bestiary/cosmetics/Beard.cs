/*
 * Describes one beard style: a display name plus a normal and a helm-cover image name, each
 * resolved once to a texture index when the object is built.
 */
using System.Text;

namespace Bestiary.cosmetics
{
    public class Beard
    {
        // The img pair {Normal,Helm Cover} is optional.  One may be null and that's okay.

        public const int IDX_NORMAL = 0;
        public const int IDX_HELM_COVER = 1;

        private const int TOTAL_IDX = 2;

        public StringBuilder name;
        public string[] img;
        public int[] imgIdx;

        #region Functions

        public Beard(string img, string name, string helmCoverImg)
        {
            this.img = new string[TOTAL_IDX];
            imgIdx = new int[TOTAL_IDX];

            this.img[IDX_NORMAL] = img;
            this.img[IDX_HELM_COVER] = helmCoverImg;
            // A null name stores -1 in that slot and skips the texture lookup, so -1 marks a slot
            // with nothing to draw.
            if (img == null) {
                imgIdx[IDX_NORMAL] = -1;
            } else {
                imgIdx[IDX_NORMAL] = ProjectMage.texturesheet.Textures.GetTextureIdx(this.img[IDX_NORMAL]);
            }

            if (helmCoverImg == null) {
                imgIdx[IDX_HELM_COVER] = -1;
            } else {
                imgIdx[IDX_HELM_COVER] = ProjectMage.texturesheet.Textures.GetTextureIdx(this.img[IDX_HELM_COVER]);
            }

            this.name = new StringBuilder(name);
        }

        #endregion
    }
}
