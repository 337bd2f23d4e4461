/*
 * Describes one hair style with three image names: the plain look, the look when a helm covers the
 * head and the look under a hat. Each is paired with a texture index resolved once in the
 * constructor. A null image name skips the lookup and stores -1 in that slot, so the bald entry,
 * which passes null for all three, ends with -1, -1, -1.
 */
using Microsoft.Xna.Framework;
using ProjectMage.texturesheet;
using System.Text;

namespace Bestiary.cosmetics
{
    public class Hair
    {
        public const int IDX_NORMAL = 0;
        public const int IDX_HELM_COVER = 1;
        public const int IDX_HAT_COVER = 2;
        private const int TOTAL_IDX = 3;

        /// <summary>
        /// Indexed by the IDX_ constants, as is imgIdx.
        /// </summary>
        public string[] img;
        public int[] imgIdx;
        public StringBuilder name;

        public Hair(string img, string name, string helmCoverImg, string hatCoverImg)
        {
            this.img = new string[TOTAL_IDX];
            imgIdx = new int[TOTAL_IDX];
            this.img[IDX_NORMAL] = img;
            this.img[IDX_HELM_COVER] = helmCoverImg;
            this.img[IDX_HAT_COVER] = hatCoverImg;

            if (img == null)
            {
                imgIdx[IDX_NORMAL] = -1;
            }
            else
            {
                imgIdx[IDX_NORMAL] = Textures.GetTextureIdx(this.img[IDX_NORMAL]);
            }

            if (helmCoverImg == null)
            {
                imgIdx[IDX_HELM_COVER] = -1;
            }
            else
            {
                imgIdx[IDX_HELM_COVER] = Textures.GetTextureIdx(this.img[IDX_HELM_COVER]);
            }

            if(hatCoverImg == null)
            {
                imgIdx[IDX_HAT_COVER] = -1;
            }
            else
            {
                imgIdx[IDX_HAT_COVER] = Textures.GetTextureIdx(this.img[IDX_HAT_COVER]);
            }

            this.name = new StringBuilder(name);
        }
    }
}
