/*
 * A placed message marker with up to ten word indices, a facing and a type. Init sets its lifetime
 * by type, and Update counts that down, emitting a particle about once per unit while above 1.5
 * and clearing exists at 0. Draw renders the marker with a fade derived from the same counter.
 */
using Common;
using ProjectMage.texturesheet;
using LootHero.loot;
using ProjectMage.particles;

namespace ProjectMage.gamestate.messageposts
{
    public class MessagePost
    {
        const int IMG_MESSAGE = 95;
        const int IMG_BASE = 96;
        public Vector2 loc;
        public short[] words;
        public int wordCount;
        public int face;
        public float frame;
        public int type;
        public bool exists;
        public const int TYPE_READ = 0;
        public const int TYPE_WRITE = 1;
        public const int TYPE_BASE = 2;
        public const int MAX_WORDS = 10;
        public const float MAX_FRAME = 60f;
        public MessagePost()
        {
            words = new short[MAX_WORDS];
        }
        /// <summary>
        /// wordCount must not exceed MAX_WORDS, the size of words, and entries beyond wordCount
        /// keep earlier values. Lifetimes are 60 for read posts, 2 for base posts and 10 for write
        /// posts.
        /// </summary>
        public void Init(Vector2 loc, int wordCount, int face, int type, short[] wordBuffer)
        {
            this.loc = loc;
            this.face = face;
            this.type = type;
            this.wordCount = wordCount;
            if(wordCount > 0)
            {
                for(int i=0;i<wordCount;i++)
                {
                    words[i] = wordBuffer[i];
                }
            }
            if(this.type == TYPE_READ)
            {
                frame = MAX_FRAME;
            }
            else if(this.type == TYPE_BASE)
            {
                frame = 2f;
            }
            else
            {
                frame = 10f;
            }
            exists = true;
        }
        public void Update(float frameTime, Rand Rand)
        {
            float prevFrame = frame;
            frame -= frameTime;
            if(frame <= 0f)
            {
                exists = false;
            }
            else
            {
                // A particle spawns whenever the counter crosses a whole number, for example from
                // 10.02 to 9.99, but only above 1.5 and never for base posts.
                if((int)prevFrame != (int)frame && frame > 1.5f && type != TYPE_BASE)
                {
                    int particleIdx = ParticleManager.AddNormalParticle(44,
                        loc + Rand.GetRandomVec2(-10f, 10f, -17f, -17f), new Vector2(),
                        0f, 0f, 0, 6, -1);
                }
            }
        }
        public void Draw(float globalAlpha)
        {
            int img = type == TYPE_READ || type == TYPE_WRITE ? IMG_MESSAGE : IMG_BASE;
            Vector2 drawAt = ScrollManager.GetScreenLoc(loc, 0);
            float depth = ScrollManager.cannedDepth[0];
            // Alpha follows the remaining frame, so the last unit fades out. A read post starting
            // at 60 also fades in over its first unit; for example, frame 59.75 gives 0.25.
            float drawAlpha = frame;
            if(drawAlpha > 1f)
            {
                drawAlpha = 1f;
            }
            if(frame > (MAX_FRAME - 1f))
            {
                drawAlpha = MAX_FRAME - frame;
            }
            // Face 1 mirrors the sprite. Sprite 95 is used for read and write posts, and 96 for
            // base posts.
            if(face == 1)
            {
                texturesheet.Textures.tex[LootCatalog.consumablesTexIdx].DrawFlipped(drawAt,
                    img, new Vector2(1f, 1f) * depth * 0.5f, 0f, 1f, 1f, 1f, drawAlpha * globalAlpha);
            }
            else
            {
                texturesheet.Textures.tex[LootCatalog.consumablesTexIdx].Draw(drawAt,
                    img, new Vector2(1f, 1f) * depth * 0.5f, 0f, 1f, 1f, 1f, drawAlpha * globalAlpha, 0.65005004f);
            }
        }
    }
}
