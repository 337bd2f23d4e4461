/*
 * Renders one piece of a slash effect. The flags argument to Init chooses its kind, which is kept
 * in p.face: slash, arc or elemental arc, or one of the two wisp kinds. On their first Update,
 * slash and arc pieces spawn wisp children from ParticleCatalog entry 125, using p.grounded as a
 * one-shot flag. Every piece slows its trajectory once per thirtieth of frame, at a rate set by
 * its face. Draw builds the sprite, scale and fade from the face and then picks colour-like
 * factors from p.aux.
 */
#region using

using Common;

#endregion

namespace ProjectMage.particles.particles.magic
{
    public class MagicSlashBit : BaseParticle
    {
        #region Constants

        /// <summary>
        /// These values are passed in as Init's flags argument and kept in p.face; Update and Draw
        /// branch on them.
        /// </summary>
        public const int FACE_SLASH = 0, FACE_WISP = 1, FACE_ARC = 2, FACE_ARC_WISP = 3, FACE_ELEM_ARC = 4;

        #endregion

        #region Public Methods

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
            int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // p.flags gets a random sprite index 9–16 here. Draw uses it for wisp faces, and the
            // incoming flags argument goes to p.face instead.
            p.flags = hv.GetRandomIntIncl(9, 16);
            p.aux = aux;
            p.owner = owner;
            p.frame = 0.2f;
            p.rDir = 0f;
            p.face = FACE_SLASH;

            // This random spin replaces the 0 set above. Only the wisp faces apply it, in Update.
            p.rDir = hv.GetRandomFloat(-2f, 2f);
            p.face = flags;
            switch (flags)
            {
                case FACE_ELEM_ARC:
                case FACE_ARC:
                    // Arc faces move twice as fast and start up to 20 units off their given
                    // location in each axis.
                    p.traj *= 2f;
                    p.loc += hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 20f;
                    break;
                case FACE_WISP:
                    p.traj *= hv.GetRandomFloat(0.5f, 1.1f);
                    p.frame = 1f;
                    break;
                case FACE_ARC_WISP:
                    // The two random factors compound, so an arc wisp's speed ends up between 0.5
                    // and 11 times the given traj.
                    p.traj *= hv.GetRandomFloat(0.5f, 1.1f);
                    p.frame = 0.5f;
                    p.traj *= hv.GetRandomFloat(1f, 10f);
                    break;
            }

            // grounded = true means children have not been spawned yet; Update clears it before
            // spawning.
            p.grounded = true;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Child spawning comes before base.Update, so the children start from this piece's
            // location and traj before base.Update runs.
            if (p.face == FACE_SLASH || p.face == FACE_ARC || p.face == FACE_ELEM_ARC)
            {
                if (p.grounded)
                {
                    p.grounded = false;
                    // The list comes from entry 125's GetList for this aux, so which list is used
                    // depends on the element.
                    int list = ParticleCatalog.particle[125].GetList(p.aux);
                    int num = 3;
                    if (p.face == FACE_ARC || p.face == FACE_ELEM_ARC)
                    {
                        num = 1;
                    }

                    // A slash spawns three FACE_WISP children and an arc spawns one FACE_ARC_WISP.
                    // They are passed as the flags argument, the value this class's Init stores as
                    // face.
                    for (int num2 = 0; num2 < num; num2++)
                    {
                        ParticleManager.AddParticle(list, 125, p.loc, p.traj, 0.1f,
                            p.rotation, (p.face == FACE_SLASH) ? FACE_WISP : FACE_ARC_WISP, p.aux, p.owner);
                    }
                }
            }

            float pFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
            {
                return;
            }

            switch (p.face)
            {
                // Speed drops once per thirtieth of frame: slashes keep 40% each time, wisps 50%
                // and arc wisps 35%. Example: a slash at 1000 falls to 400, then 160. Arc faces
                // are never slowed.
                case FACE_SLASH:
                    if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                    {
                        p.traj *= 0.40f;
                    }

                    break;
                case FACE_WISP:
                    p.rotation += p.rDir * frameTime;
                    if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                    {
                        p.traj *= 0.50f;
                    }

                    break;
                case FACE_ARC_WISP:
                    p.rotation += p.rDir * frameTime;
                    if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                    {
                        p.traj *= 0.35f;
                    }

                    break;
            }
        }

        /// <summary>
        /// Element 20 maps to list 3. Elements 3, 4, 8, 17, 18 and 28 map to 4, and any other
        /// element maps to 5.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 20:
                    return 3;
                case 3:
                case 4:
                case 8:
                case 17:
                case 18:
                case 28:
                    return 4;
                default:
                    return 5;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Defaults, left unchanged by any face or aux without a case: num to num3 are 1, num4
            // is the frame, num5 scales the sprite by 1, and num6 by num7 is 2 by 1. Sprite 40 is
            // used.
            float num = 1f,
                num2 = 1f,
                num3 = 1f,
                num4 = p.frame,
                num5 = 1f,
                num6 = 2f,
                num7 = 1f;
            int num8 = 40;
            float rotation = p.rotation;
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
            switch (p.face)
            {
                case FACE_ARC:
                    // Starting from Init's frame 0.2, the value is 0 at frame 0.2 and 0.875 at
                    // 0.175. It then climbs to 1.5 at 0.15 and falls linearly below that.
                    num4 = p.frame * 10f;
                    if (p.frame > 0.15f)
                    {
                        num4 *= (0.2f - p.frame) * 20f;
                    }

                    num7 *= p.frame;
                    num6 = 0.5f;
                    break;
                case FACE_ELEM_ARC:
                    num4 = p.frame * 10f;
                    if (p.frame > 0.15f)
                    {
                        num4 *= (0.2f - p.frame) * 20f;
                    }

                    num7 *= p.frame;
                    num6 = 0.5f;
                    // The elemental arc repeats the arc curve at half strength.
                    num4 *= 0.5f;
                    break;
                case FACE_SLASH:
                    num4 = p.frame * 10f;
                    if (p.frame > 0.15f)
                    {
                        num4 *= (0.2f - p.frame) * 20f;
                    }

                    num7 *= p.frame;
                    num6 = 0.5f;

                    break;
                case FACE_WISP:
                    // Wisps use their random sprite from Init (9–16) and a smaller, dimmer draw.
                    // Arc wisps get a larger fade factor than plain wisps.
                    num8 = p.flags;
                    num4 = p.frame * 0.2f;
                    num5 = 0.75f;
                    break;
                case FACE_ARC_WISP:
                    num8 = p.flags;
                    num4 = p.frame * 0.5f;
                    num5 = 0.5f;
                    break;
            }

            // Each case replaces the three factors; an aux without a case keeps 1, 1, 1. Some
            // cases also branch on the face.
            switch (p.aux)
            {
                case 145:
                    num = 1f;
                    num2 = 1f;
                    num3 = 0.4f;
                    break;
                case 38:
                    num = 0.4f;
                    num2 = 0.4f;
                    num3 = 1f;
                    break;
                case 41:
                    num = 1f;
                    num2 = 0.1f;
                    num3 = 0.1f;
                    break;
                case 39:
                    num = 1f;
                    num2 = 1f;
                    num3 = 1f;
                    if (p.face == FACE_ARC_WISP || p.face == FACE_WISP)
                    {
                        num = 0.3f;
                        num3 = 0.4f;
                    }

                    break;
                case 37:
                    num = 1f;
                    num2 = 0.8f;
                    num3 = 0.6f;
                    break;
                case 9:
                    num = 1f;
                    num2 = 0.5f;
                    num3 = 0.7f;
                    break;
                case 6:
                    num = 0.8f;
                    num2 = 0.6f;
                    num3 = 0.4f;
                    break;
                case 8:
                    num = 0.1f;
                    num2 = 0.4f;
                    num3 = 0.1f;
                    break;
                case 28:
                    num = 0.6f;
                    num2 = 0.6f;
                    num3 = 0.6f;
                    break;
                case 10:
                    num = 1f;
                    num2 = 0.1f;
                    num3 = 0.1f;
                    break;
                case 5:
                    num = 1f;
                    num2 = 0.8f;
                    num3 = 0.5f;
                    break;
                case 15:
                    if (p.face == FACE_WISP || p.face == FACE_ARC_WISP)
                    {
                        // Aux 15 wisps get two extra sprite 133 draws, at 0 and at 1.5707964 * i,
                        // a quarter turn, so they form a cross. The three factors stay at 1.
                        for (int i = 0; i < 2; i++)
                        {
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 133,
                                0.2f * new Vector2(hv.GetRandomFloat(0.5f, 0.6f), 2f), 1.5707964f * i, 0.5f,
                                0.5f, 0.5f, p.frame * 10f, 0.65005f);
                        }
                    }

                    break;
                case 17:
                    num = 1f;
                    num2 = 0f;
                    num3 = 0f;
                    break;
                case 4:
                    num = 0.6f;
                    num2 = 0.55f;
                    num3 = 0.5f;
                    break;
                case 1:
                    num = 0.2f;
                    num2 = 0.3f;
                    num3 = 0.5f;
                    break;
                case 0:
                    num = 1f;
                    num2 = 0.8f;
                    num3 = 0.4f;
                    if (p.face == FACE_ELEM_ARC || p.face == FACE_ARC)
                    {
                        // For arc faces, aux 0 swaps to sprite 150–153 picked by flags % 4 and
                        // doubles the height, which tracks frame.
                        num8 = p.flags % 4 + 150;
                        num7 *= 2f;
                    }

                    break;
                case 13:
                    num = 0.8f;
                    num2 = 0.9f;
                    num3 = 1f;
                    break;
                case 3:
                    num = 0f;
                    num2 = 1f;
                    num3 = 0f;
                    break;
                case 16:
                    num = 1f;
                    num2 = 0.9f;
                    num3 = 0.8f;
                    break;
                case 20:
                    num = 0.9f;
                    num2 = 1f;
                    num3 = 0.9f;
                    if (p.face == FACE_ARC_WISP || p.face == FACE_WISP)
                    {
                        num = 0f;
                        num3 = 0f;
                    }

                    break;
                case 54:
                    num = 0.5f;
                    num2 = 0.8f;
                    num3 = 1f;
                    break;
                case 55:
                    num = 1f;
                    num2 = 0.8f;
                    num3 = 0f;
                    break;
                case 2:
                    num = 1f;
                    num2 = 1f;
                    num3 = 0f;
                    if (p.face == FACE_SLASH)
                    {
                        // Aux 2 slashes use a random sprite 43–45 at a fixed half height. Aux 2
                        // arcs also use it, but narrower and flatter; the fixed height replaces
                        // the frame-driven one.
                        num8 = hv.GetRandomIntIncl(43, 45);
                        num7 = 0.5f;
                    }
                    else if (p.face == FACE_ARC || p.face == FACE_ELEM_ARC)
                    {
                        num8 = hv.GetRandomIntIncl(43, 45);
                        num6 = 0.45f;
                        num7 = 0.2f;
                    }

                    break;
                case 18:
                    num = 0.6f;
                    num2 = 0.4f;
                    num3 = 0.6f;
                    break;
            }

            // The final scale is (num6, num7) times num5 times the screen depth factor, and the
            // rotation is the particle's own.
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                screenLoc,
                num8,
                new Vector2(num6, num7) * num5 * ScrollManager.cannedDepth[0],
                rotation, num, num2, num3, num4,
                0.65005f);
        }

        #endregion
    }
}
