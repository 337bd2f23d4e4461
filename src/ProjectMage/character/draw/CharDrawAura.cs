/*
 * Draws a character's faction aura: a tinted ground shadow, a faint additive glow over each body
 * part with occasional sparks, and for the BlueHeart faction up to three orbs that circle above
 * the character and shed particles. Draw is the entry point. It switches the sprite batch to
 * additive blending, calls DrawShadow only when the character is grounded, and writes tint values
 * into the shared CharDraw. The orbit angle and the orb positions are kept on the instance between
 * calls, so the orbs ease toward their targets over several frames instead of jumping.
 */
using System;
using System.Linq;
using Chronicler.dialog;
using Common;
using ProjectMage.map;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.texturesheet;
using Cyrira.character;
using Cyrira.character.def;
using Cyrira.character.draw;

namespace ProjectMage.character.draw
{
    public class CharDrawAura
    {
        /// <summary>
        /// Shared by every instance and used for the spark and orb particle rolls.
        /// </summary>
        private static Rand Rand = new Rand();
        CharDraw charDraw;
        /// <summary>
        /// Orbit angle in radians. It advances by 0.02 on each Draw call while the faction is
        /// BlueHeart.
        /// </summary>
        float hazeOrbitRot;
        /// <summary>
        /// Smoothed world positions of the three orbs. A zero vector marks an orb that is not
        /// placed yet, and that orb snaps straight to its target.
        /// </summary>
        Vector2[] orbPos = new Vector2[3];

        public CharDrawAura(CharDraw charDraw)
        {
            this.charDraw = charDraw;
        }

        public void DrawShadow(Vector3 color)
        {
            // The shadow's vertical squash grows with its tilt: a shadowRotation of 0.5, of either
            // sign, gives 0.3 + 0.15 = 0.45.
            float cutoff = 0.3f;
            cutoff += Math.Abs(charDraw.character.update.shadowRotation) * 0.3f;
        
            float alpha = 0.5f;
            float mult = 0.008f;
            if (charDraw.character.warp.active)
            {
                float warpAlpha = charDraw.character.warp.GetWarpAlpha();
                // A player in the warp phase before warpPoint gets a shadow that brightens and
                // grows. Any other warping character just fades out with warpAlpha.
                if (charDraw.character.playerIdx > -1 && charDraw.character.warp.warpFrame < charDraw.character.warp.warpPoint)
                {
                    // Both formulas give alpha 1 at warpAlpha 0.9. Below that point alpha rises
                    // from 0.5 (at warpAlpha 0) to 1. Above it alpha falls to 0.5 at 0.95 and to 0
                    // at 1.
                    if (warpAlpha > 0.9f)
                    {
                        alpha = (1 - warpAlpha) * 10f;
                    }
                    else
                    {
                        alpha = 1 - (0.9f - warpAlpha) / 0.9f * 0.5f;
                    }
                    // Any alpha above 0.75 is added to all three channels, so alpha 1 lifts each
                    // channel by 0.25.
                    if (alpha > 0.75f)
                    {
                        float extraAlpha = alpha - 0.75f;
                        color.X += extraAlpha;
                        color.Y += extraAlpha;
                        color.Z += extraAlpha;
                    }
                    // Size follows alpha: alpha 1 makes the shadow 1.5 times its base size, and
                    // alpha 0.5 leaves it unchanged.
                    mult *= 1 + (alpha - 0.5f);
                }
                else
                {
                    alpha *= 1 - warpAlpha;
                }
            }


            // The base width is depth * 100 * 0.008, which is 0.8 times the level depth. The
            // height is that width times cutoff.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(charDraw.character.loc, (int)ScrollManager.eLayer.Level), 0,
                ScrollManager.cannedDepth[(int)ScrollManager.eLayer.Level] * 100 * new Vector2(1, cutoff) * mult,
                charDraw.character.update.shadowRotation, 
                color.X, color.Y, color.Z, alpha, 0.65005f);
        }

        public void Draw( PlayerFactions faction, Frame frame)
        {
            // The current batch must end before the additive one begins. Everything drawn below,
            // the shadow included, is blended additively.
            SpriteTools.End();
            SpriteTools.BeginAdditive();

            Vector3 color = PlayerFaction.GetFactionColor(faction);

            if (charDraw.character.state == Character.STATE_GROUNDED)
            {
                DrawShadow(color);
            }

            // The tint is the faction color lowered by 0.7 per channel, so 1.0 becomes 0.3. These
            // values are stored on CharDraw for its own drawing.
            float compVal = -0.7f;
            charDraw.tintR = color.X + compVal;
            charDraw.tintG = color.Y + compVal;
            charDraw.tintB = color.Z + compVal;
            charDraw.tintVal = 0.1f;
            charDraw.tintThresh = 0;

            // The glow dims as the warp progresses. At warpAlpha 1 the color is black, which adds
            // nothing under additive blending.
            if (charDraw.character.warp.active)
            {
                color *= 1f - charDraw.character.warp.GetWarpAlpha();
            }

            for (int i = 0; i < frame.part.Length; i++)
            {
                Part part = frame.GetPart(i);
                // Only part indices 0 through 383 get a glow. The sprite cell cycles through eight
                // cells starting at 9, chosen by idx % 8.
                if (part.idx > -1 && part.idx < 384)
                {
                    Vector2 drawLoc = ScrollManager.GetScreenLoc(charDraw.character.loc + part.drawLoc, (int)ScrollManager.eLayer.Level);

                    Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc, 9 + part.idx % 8,
                        new Vector2(1f, 1f) * 0.5f * ScrollManager.cannedDepth[(int)ScrollManager.eLayer.Level],
                        part.drawRotation + (charDraw.drawDelta * 0.2f), color.X, color.Y, color.Z, 0.2f, 0.65005f);

                    // Sparks spawn only on frames flagged updatePhysicsDraw, with a 10% chance per
                    // part. They drift up at up to 100 and sideways at up to 40.
                    if (charDraw.updatePhysicsDraw && Rand.CoinToss(0.1f))
                    {
                        ParticleManager.AddBackAdditiveParticle(57, charDraw.character.loc + part.drawLoc, Rand.GetRandomVec2(-40f, 40f, -100f, 0f), 0.5f, 0f, 0, (int)faction, 
                            charDraw.character.ID);
                    }
                }
            }
            if (faction == PlayerFactions.BlueHeart)
            {
                // There is one orb per three haze stolen, capped at three. For example, hazeStolen
                // 7 gives 2 orbs spaced pi apart.
                int orbit = Math.Min(charDraw.character.GetPlayer().faction.hazeStolen / 3, orbPos.Count());
                hazeOrbitRot += 0.02f;
                for (int i = 0; i < orbPos.Count(); i++)
                {
                    if (i < orbit)
                    {
                        // This division is reached only when i < orbit, so orbit is at least 1
                        // here.
                        double rot = hazeOrbitRot + (i * 2d * Math.PI / orbit);
                        Vector2 loc = charDraw.character.loc + new Vector2(0, -100);
                        // The target lies on a flat ellipse, 100 wide and 20 tall, around a point
                        // 100 above the character.
                        Vector2 endPos = loc + new Vector2(100 * (float)Math.Cos(rot), 20 * (float)Math.Sin(rot));
                        if (orbPos[i].Length() == 0)
                        {
                            orbPos[i] = endPos;
                        }
                        else
                        {
                            Vector2 step = endPos - orbPos[i];
                            // An orb more than 50 from its target, such as after a fast move,
                            // first drifts 5% toward the ellipse center. Otherwise it closes 5% of
                            // the gap to its target on each call.
                            if (step.Length() > 50f)
                            {
                                orbPos[i] += (loc - orbPos[i]) * 0.05f;
                            }
                            else
                            {
                                orbPos[i] += step * 0.05f;
                            }
                        }
                        // On the back half of the orbit (negative sine) the orb emits into the
                        // back particle layers, so it appears behind the character. On the front
                        // half it uses the foreground layers.
                        if (Math.Sin(rot) < 0)
                        {
                            ParticleManager.AddBackAdditiveParticle(45, orbPos[i], Rand.GetRandomVec2(-10, 10, -50, -20) + new Vector2(charDraw.character.traj.X * 0.75f, 0), 0.1f, 0, 0, 0, 
                                charDraw.character.ID);
                            ParticleManager.AddBackSubtractiveParticle(45, orbPos[i], Rand.GetRandomVec2(-10, 10, -90, -20) + new Vector2(charDraw.character.traj.X * 0.75f, 0), 0.15f, 0, 0, 3,
                                charDraw.character.ID);
                        }
                        else
                        {
                            ParticleManager.AddAdditiveParticle(45, orbPos[i], Rand.GetRandomVec2(-10, 10, -50, -20) + new Vector2(charDraw.character.traj.X * 0.75f, 0), 0.1f, 0, 0, 0,
                                charDraw.character.ID);
                            ParticleManager.AddSubtractiveParticle(45, orbPos[i], Rand.GetRandomVec2(-10, 10, -90, -20) + new Vector2(charDraw.character.traj.X * 0.75f, 0), 0.15f, 0, 0, 3,
                                charDraw.character.ID);
                        }
                    }
                    else
                    {
                        // Clearing an unused orb makes it snap into place when the orb count rises
                        // again.
                        orbPos[i] = Vector2.Zero;
                    }
                }
            }
        }
    }
}
