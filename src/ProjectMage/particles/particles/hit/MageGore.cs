/*
 * Handles many gore and spirit sprite variants in one particle class, chosen by aux. Init starts
 * from a common default, then each case picks a sprite range, rotation, spin rate in p.rDir and
 * lifetime in p.frame. Update moves the particle by traj, calls base.Update, then applies that
 * variant's gravity, drag or steering. The spirit variants also leave trail particles and turn
 * back toward the view when they stray off screen. Draw turns frame, size and velocity into the
 * scale, shading and altFrame passed to the sprite sheet.
 */
using System;

using Common;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class MageGore : BaseParticle
    {
        public const int AUX_BLEED = 0;
        public const int AUX_SPLOSION = 1;
        public const int AUX_HEART_SPLOSION = 2;
        public const int AUX_RIPPING = 3;
        public const int AUX_CLOUD = 4;
        public const int AUX_GLOB = 5;
        public const int AUX_SPIRIT = 6;
        public const int AUX_SPIRIT_TRAIL = 7;
        public const int AUX_SPIRIT_CLOUD = 8;
        public const int AUX_BLOOD_BLAST = 9;
        public const int AUX_DRIP = 10;

        public const int AUX_INV_SPIRIT = 11;
        public const int AUX_INV_SPIRIT_TRAIL = 12;
        public const int AUX_INV_SPIRIT_CLOUD = 13;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            // Every variant gets these defaults first. RIPPING and INV_SPIRIT_CLOUD have no case
            // below, so they keep them and use the default path in Update.
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.flags = hv.GetRandomInt(17, 21);
            p.aux = aux;
            p.owner = owner;
            p.frame = hv.GetRandomFloat(0.15f, 0.3f);
            switch (aux)
            {
                case AUX_DRIP:
                    p.rotation = 0;
                    p.flags = hv.GetRandomInt(17, 21);
                    p.rDir = 0;
                    // Drip starts at size 0. Update grows it over time, and Draw uses that size as
                    // the drip's length.
                    p.frame = 0.4f;
                    p.size = 0;
                    break;

                case AUX_SPIRIT_CLOUD:
                    p.rotation = Trig.GetAngle(traj, new Vector2(0, 0));
                    p.flags = hv.GetRandomInt(9, 17);
                    p.rDir = hv.GetRandomFloat(-1, 1) * 2;
                    p.frame = hv.GetRandomFloat(3, 4);
                    break;

                case AUX_CLOUD:
                    p.rotation = hv.GetRandomFloat(0, (float)Math.PI * 2);
                    p.flags = hv.GetRandomInt(9, 17);
                    p.rDir = hv.GetRandomFloat(-1, 1) * 2;
                    p.frame = hv.GetRandomFloat(0.5f, 0.6f);
                    break;

                case AUX_SPLOSION:
                    p.rotation = Trig.GetAngle(traj, new Vector2(0, 0));
                    p.flags = hv.GetRandomInt(31, 34);
                    p.frame = hv.GetRandomFloat(0.4f, 0.5f);
                    break;

                case AUX_BLEED:
                    p.rotation = (float)Math.PI * 0.5f;
                    p.flags = hv.GetRandomInt(31, 34);
                    p.frame = hv.GetRandomFloat(0.5f, 0.6f);
                    break;

                case AUX_HEART_SPLOSION:
                    p.rotation = Trig.GetAngle(traj, new Vector2(0, 0));
                    p.flags = hv.GetRandomInt(31, 34);
                    p.frame = hv.GetRandomFloat(0.4f, 0.5f);
                    break;

                case AUX_GLOB:
                    p.flags = hv.GetRandomInt(34, 37);
                    p.frame = hv.GetRandomFloat(0.4f, 0.5f);
                    p.rDir = hv.GetRandomFloat(-1, 1) * 5.0f;
                    break;

                case AUX_BLOOD_BLAST:
                    p.rotation = Trig.GetAngle(traj, new Vector2(0, 0));
                    p.flags = hv.GetRandomInt(34, 37);
                    p.frame = hv.GetRandomFloat(0.4f, 0.5f);
                    break;

				case AUX_SPIRIT:
				case AUX_INV_SPIRIT:
					p.rotation = Trig.GetAngle(traj, new Vector2(0, 0));
					p.rDir = hv.GetRandomFloat(-1, 1);
					p.flags = hv.GetRandomInt(9, 17);
					// Spirits start with frame 4. The trail and turning logic in Update depends on
					// how p.frame changes.
					p.frame = 4;
					break;
                case AUX_SPIRIT_TRAIL:
                case AUX_INV_SPIRIT_TRAIL:
                    p.flags = hv.GetRandomInt(9, 17);
                    p.rotation = rotation;
                    p.frame = hv.GetRandomFloat(0.4f, 0.5f);
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;

			// The move uses traj from before this frame's variant changes, so those changes apply
			// on the next update.
			p.loc += p.traj * frameTime;
			base.Update(p, frameTime);
            if (p.exists == true)
            {
                switch (p.aux)
                {
                    case AUX_DRIP:
                        // p.rDir acts as a growth speed here. It rises by 100 per time unit, so
                        // the size grows faster and faster.
                        p.rDir += frameTime * 100;
                        p.size += p.rDir * frameTime;
                        break;
					case AUX_SPIRIT:
					case AUX_INV_SPIRIT:
						p.rotation += p.rDir * frameTime;
						// The heading turns by rDir per time unit, and traj is rebuilt as a unit
						// vector at speed 400. This means spirits never speed up or slow down.
						p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 400;
						// Every 0.05 step of p.frame, the turn rate takes a random step clamped to
						// ±5, and a trail particle is dropped. Normal spirits use list 6 and
						// inverse ones use list 7. The trail gets the matching trail aux and twice
						// this particle's size.
						if ((int)(frame * 20) != (int)(p.frame * 20))
						{
							float maxDir = 5.0f;
							p.rDir += hv.GetRandomFloat(-1, 1) * 2;
							if (p.rDir > maxDir)
							{
								p.rDir = maxDir;
							}
							if (p.rDir < -maxDir)
							{
								p.rDir = -maxDir;
							}
                            ParticleManager.AddParticle(p.aux == AUX_SPIRIT ? 6 : 7, 16, p.loc, new Vector2(0, 0), p.size * 2, p.rotation, -1, p.aux == AUX_SPIRIT ? AUX_SPIRIT_TRAIL : AUX_INV_SPIRIT_TRAIL, p.owner);
						}

						Vector2 sloc = ScrollManager.GetScreenLoc(p.loc, 0);
						// If the spirit is more than 100 pixels outside the screen, its last step
						// is undone. It is then turned to face ScrollManager.scroll with the same
						// GetAngle(target, from) order used elsewhere, and its turn rate is
						// cleared, so it flies straight back.
						if (sloc.X < -100 || sloc.Y < -100 || sloc.X > ScrollManager.screenSize.X + 100 || sloc.Y > ScrollManager.screenSize.Y + 100)
						{
							p.loc -= p.traj * frameTime;
							p.rotation = Trig.GetAngle(ScrollManager.scroll, p.loc);
							p.rDir = 0;
						}
						break;
                    case AUX_BLOOD_BLAST:                    
                        // Drag steps follow the frame boundaries. Blood blast loses 10% every 1/30
                        // of frame, and the splosion, cloud and glob variants lose half every 1/8.
                        if ((int)(frame * 30) != (int)(p.frame * 30))
                        {
                            p.traj *= 0.9f;
                        }
                        p.traj.Y += 300 * frameTime;
                        break;
                    case AUX_SPIRIT_CLOUD:
                        if ((int)(frame * 8) != (int)(p.frame * 8))
                        {
                            p.traj *= 0.5f;
                        }
                        break;
                    case AUX_SPIRIT_TRAIL:
                    case AUX_INV_SPIRIT_TRAIL:
                        p.traj.Y += 100 * frameTime;
                        break;
                    case AUX_CLOUD:
                        p.rotation += p.rDir * frameTime;
                        break;
                    case AUX_SPLOSION:
                    case AUX_HEART_SPLOSION:
                        if ((int)(frame * 8) != (int)(p.frame * 8))
                        {
                            p.traj *= 0.5f;
                        }
                        p.traj.Y += 600 * frameTime;
                        break;
                    case AUX_BLEED:
                        p.traj.Y += 800 * frameTime;
                        break;
                    case AUX_GLOB:
                        p.traj.Y += 1200 * frameTime;
                        p.rotation += p.rDir * frameTime;
                        if ((int)(frame * 8) != (int)(p.frame * 8))
                        {
                            p.traj *= 0.5f;
                        }
                        break;
                    default:
                        p.traj.Y += 1200 * frameTime;
                        // The default path turns the sprite to face its falling direction on every
                        // update.
                        p.rotation = Trig.GetAngle(p.traj, new Vector2(0, 0));
                        break;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float mod1 = 1;
            float mod2 = 1;
            float altFrame = p.frame * 2;
            float mod3 = 1;
            float mod4 = 1;
            float mod5 = 1;

            float size = p.size;

            switch (p.aux)
            {
                case AUX_DRIP:
                    // For drip, length comes from size (size 10 gives X scale 2). Width shrinks
                    // with frame, and the overall size is fixed at 0.5. Rotation is set to
                    // straight down here in Draw, so this writes particle state.
                    mod1 = p.size * 0.2f;
                    size = 0.5f;
                    mod2 = p.frame * 2;
                    p.rotation = (float)Math.PI * 0.5f;
                    break;

                case AUX_SPIRIT_CLOUD:
                    // Above frame 3.25, the cloud starts stretched and thin. At frame 3.5, mod1 is
                    // 1 + 0.75 + 0.125 = 1.875 and mod2 is 1 - 0.25 + 0.125 = 0.875. Both then
                    // grow by 0.25 per unit of frame below 4.
                    if (p.frame > 3.25f)
                    {
                        mod1 = 1 + (p.frame - 3.25f) * 3;
                        mod2 -= (p.frame - 3.25f);
                    }
                    mod1 += (4 - p.frame) * 0.25f;
                    mod2 += (4 - p.frame) * 0.25f;
                    altFrame = p.frame * .125f;
                    break;

                case AUX_BLOOD_BLAST:
                    mod2 = 0.3f;
                    break;

                case AUX_SPIRIT:
                case AUX_INV_SPIRIT:
                    mod2 = 0.25f;
                    break;

                case AUX_SPIRIT_TRAIL:
                case AUX_INV_SPIRIT_TRAIL:
                    // Trails draw a thin sprite, and the last two colour arguments are set to 0.
                    mod2 = 0.2f;
                    mod4 = 0;
                    mod5 = 0;
                    break;

                case AUX_CLOUD:
                    // The cloud grows as frame falls from 0.6 by 0.85 per unit, starting from half
                    // of p.size.
                    size = (0.6f - p.frame) * 0.85f + p.size * 0.5f;
                    break;

                case AUX_SPLOSION:
                case AUX_HEART_SPLOSION:
                    altFrame = p.frame * 2;
                    mod1 = p.frame * 2 + 0.2f;
                    break;

                case AUX_BLEED:
                    // Bleed stretches with its falling speed. At traj.Y 300, the X scale is 1.0.
                    mod1 = p.traj.Y * 0.003f + 0.1f;
                    mod2 = p.frame;
                    break;

                case AUX_GLOB:                    
                    altFrame = p.frame * 3;
                    break;
            }

            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0),
                p.flags,
                ScrollManager.cannedDepth[0] * new Vector2(mod1, mod2) * size,
                p.rotation,
                mod3, mod4, mod5,
                altFrame, 0.65005004f
            );
            base.Draw(p, brite);
        }
    } //End MageGore
}
