/*
 * Runs a family of spell-effect particles whose behaviour is chosen by p.aux. Init sets each
 * variant's countdown in p.frame, its position, trajectory and facing, often from the owner
 * character or that owner's AI target. Update counts p.frame down by frame time and passes control
 * to a per-variant method while time remains; when the countdown hits zero it either ends the
 * particle or, for aux 20 and 26, sets off a burst. Most variants act as emitters that spawn child
 * particles through ParticleManager and hand on their hit values with AdoptHVals; PopulateHVals
 * fills those values from the owner's weapon or monster stats. Draw renders the variants that have
 * their own visuals, and GetList picks the particle list for each variant.
 */
using Bestiary.monsters;
using Common;
using ProjectMage.character;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.hit;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
using System;
namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// One instance handles every variant, so per-variant state lives in the shared Particle
    /// fields. face, flags, size and rDir take different meanings for different aux values, as the
    /// methods below show. The hv random generator is reseeded in Init and used by all update and
    /// draw paths.
    /// </summary>
    public class MagicBombFarm : BaseParticle
    {
        /// <summary>
        /// Copies the arguments into p, then lets the aux switch change lifetime, placement and
        /// motion. Any case may overwrite the loc, traj, face, flags or size the caller supplied.
        /// When aux has no case here, as for 14 and 24, the lifetime stays at the default of 1.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 1f;
            // The seed is the sum of the truncated coordinates. For example, loc (120.7, -40.2)
            // seeds 120 + -40 = 80, so spawns whose truncated X+Y match start from the same seed.
            this.hv = new Rand((int)loc.X + (int)loc.Y);
            // Every case reads CharMgr.character[p.owner] only after checking p.owner > -1. With
            // an owner of -1, the caller's location and trajectory are kept, apart from fixed
            // overrides such as the books velocity or the blood speed.
            switch (p.aux)
            {
                case 44:
                    p.frame = 3f;
                    break;
                // For this variant, handled by UpdateBooks, p.face holds a character index to home
                // on, with -1 meaning none yet. It starts at -1 and takes the owner's AI target
                // when the AI is active. The launch velocity is ±100 in X by the owner's facing
                // and -200 in Y.
                case 12:
                    p.frame = 10f;
                    p.face = -1;
                    p.rotation = 1.57079637f;
                    if (p.owner > -1)
                    {
                        // Copies the owner's facing, which UpdateHunger uses to mirror the orbit
                        // and Draw uses to mirror the sprites.
                        Character character = CharMgr.character[p.owner];
                        if (character.face == 1)
                        {
                            p.traj.X = 100f;
                        }
                        else
                        {
                            p.traj.X = -100f;
                        }
                        if (character.charAI.active)
                        {
                            p.face = character.charAI.targetIdx;
                        }
                    }
                    p.traj.Y = -200f;
                    break;
                case 38:
                    p.frame = 10f;
                    if (p.owner > -1)
                    {
                        p.face = CharMgr.character[p.owner].face;
                    }
                    break;
                // Lands the effect on a target, 4 seconds before expiry. The target is the owner's
                // AI target when that AI is active, otherwise the nearest target. A second block
                // scopes targetIdx, which the cases for 16 and 17 declare again.
                case 15:
                    p.frame = 4f;
                    {
                        int targetIdx = -1;
                        p.face = 0;
                        if (p.owner > -1)
                        {
                            Character ownerChar = CharMgr.character[p.owner];
                            p.face = ownerChar.face;
                            if (ownerChar.charAI.active)
                            {
                                if (ownerChar.charAI.targetIdx > -1)
                                {
                                    targetIdx = ownerChar.charAI.targetIdx;
                                }
                            }
                            else
                            {
                                // Only an owner whose AI is inactive searches for the nearest
                                // target. An AI owner without a target leaves targetIdx at -1, so
                                // the effect stays at the caller's location.
                                targetIdx = this.FindNearestTarget(p);
                            }
                        }
                        if (targetIdx > -1)
                        {
                            p.loc = CharMgr.character[targetIdx].loc;
                        }
                        // Whatever the X, Y is snapped to the ground there, so UpdateForce's spawn
                        // offsets of 600 and 200 are measured from ground level.
                        p.loc.Y = CharCols.GetGround(p.loc);
                        break;
                    }
                // flags gets a random 0 to 99, which DrawDemonRunes turns into rune tile indices
                // through flags % 18. The circle is placed ahead of the owner and drifts at 10
                // units per second in the facing direction.
                case 10:
                    Sound.PlaySnd(Sound.sfxIdx, "magicbuild2", p.loc, false, -1);
                    p.frame = 3f;
                    p.flags = this.hv.GetRandomInt(0, 100);
                    if (p.owner > -1)
                    {
                        // For example, an owner at (1000, 500) facing 1 puts the circle at (1300,
                        // -100). Facing 0 would put it at (700, -100).
                        p.loc = CharMgr.character[p.owner].loc + new Vector2((CharMgr.character[p.owner].face == 1) ? 300f : -300f, -600f);
                        if (CharMgr.character[p.owner].face == 1)
                        {
                            p.traj = new Vector2(10f, 0f);
                        }
                        else
                        {
                            p.traj = new Vector2(-10f, 0f);
                        }
                    }
                    // rDir is a rotation speed in radians per second, which UpdateDemon applies to
                    // p.rotation every frame.
                    p.rDir = this.hv.GetRandomFloat(-0.1f, 0.1f);
                    break;
                // Aims at the nearest target first and falls back to the owner's AI target. After
                // that, X is moved halfway toward the owner.
                case 16:
                    Sound.PlaySnd(Sound.sfxIdx, "holybuild", p.loc, false, -1);
                    p.frame = 7f;
                    {
                        int targetIdx = this.FindNearestTarget(p);
                        if (targetIdx > -1)
                        {
                            p.loc = CharMgr.character[targetIdx].loc;
                        }
                        else
                        {
                            // The owner's existence and active AI are both checked before its
                            // targetIdx is used as an index.
                            if (p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1)
                            {
                                p.loc = CharMgr.character[CharMgr.character[p.owner].charAI.targetIdx].loc;
                            }
                        }
                        if (p.owner > -1 && CharMgr.character[p.owner].exists)
                        {
                            // For example, a target at X 2000 and an owner at X 1000 give X 1500.
                            // With no target found, the midpoint is taken from the caller's own
                            // location.
                            p.loc.X = (p.loc.X + CharMgr.character[p.owner].loc.X) / 2f;
                        }
                        // The ground is probed from 300 above the spot, and the result is then
                        // lifted a further 100 to 300 by subtracting from Y, so the effect hovers
                        // over the ground.
                        p.loc.Y = CharCols.GetGround(p.loc + new Vector2(0f, -300f)) - this.hv.GetRandomFloat(100f, 300f);
                        break;
                    }
                // The lifetime of 7.5 seconds matches the first threshold in UpdateTime, so that
                // method's first spawn happens on the very first update. size is forced to 1,
                // which scales the slowing circle's radius and the drawn rings.
                case 6:
                    p.frame = 7.5f;
                    p.size = 1f;
                    Sound.PlaySnd(Sound.sfxIdx, "timecircle", p.loc, false, -1);
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        Character timeCaster = CharMgr.character[p.owner];
                        p.traj = new Vector2((float)((timeCaster.face == 1) ? 1 : -1) * 300f, 0f);
                    }
                    break;
                // Variants 5, 1, 3, 13 and 7 get a lifetime of 1, 2 gets 3, and 8 gets 2. Variants
                // 5, 3, 7 and 13 end on their first live Update, so for them only a positive frame
                // matters.
                case 5:
                    p.frame = 1f;
                    break;
                case 1:
                    p.frame = 1f;
                    break;
                case 2:
                    p.frame = 3f;
                    break;
                // Offsets the spot 300 ahead of the caster, then moves it onto a target. An active
                // AI uses its target; otherwise FindNearestTarget is called with its second
                // argument set to true. A monster target raises the spot by half its shadowHeight.
                // A target without a monsterIdx ends the particle at once.
                case 4:
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        Character poisonCaster = CharMgr.character[p.owner];
                        p.loc.X += (float)((poisonCaster.face == 1) ? 1 : -1) * 300f;
                        if (poisonCaster.charAI.active && poisonCaster.charAI.targetIdx > -1)
                        {
                            Character target = CharMgr.character[poisonCaster.charAI.targetIdx];
                            if (target.monsterIdx > -1)
                            {
                                p.loc = target.loc + new Vector2(0f, MonsterCatalog.monsterDef[target.monsterIdx].shadowHeight * -0.5f);
                            }
                            else
                            {
                                p.exists = false;
                            }
                        }
                        else
                        {
                            int nearestIdx = this.FindNearestTarget(p, true);
                            if (nearestIdx > -1)
                            {
                                Character nearestChar = CharMgr.character[nearestIdx];
                                if (nearestChar.monsterIdx > -1)
                                {
                                    p.loc = nearestChar.loc + new Vector2(0f, MonsterCatalog.monsterDef[nearestChar.monsterIdx].shadowHeight * -0.5f);
                                }
                                else
                                {
                                    p.exists = false;
                                }
                            }
                        }
                    }
                    break;
                case 3:
                    p.frame = 1f;
                    break;
                case 13:
                    p.frame = 1f;
                    break;
                case 8:
                    p.frame = 2f;
                    break;
                // p.face picks the side the skull faces and fires toward: 1 mirrors the sprite, 0
                // adds pi to the firing angle. A player owner uses its own facing. An AI owner
                // with a target places the skull 500 above that target and beside it. Otherwise
                // the random 0 or 1 stays.
                case 19:
                    p.frame = 5f;
                    Sound.PlaySnd(Sound.sfxIdx, "skullbarf", p.loc, false, -1);
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        Character undeadCaster = CharMgr.character[p.owner];
                        p.face = this.hv.GetRandomInt(0, 2);
                        if (undeadCaster.playerIdx > -1)
                        {
                            p.face = undeadCaster.face;
                        }
                        else
                        {
                            if (undeadCaster.charAI.active && undeadCaster.charAI.targetIdx > -1)
                            {
                                p.loc = CharMgr.character[undeadCaster.charAI.targetIdx].loc + new Vector2(0f, -500f);
                                // For example, with the caster at X 1000 facing 1 and the target
                                // at X 1500, which is within 800, face becomes 0. The skull then
                                // moves to X 2000, past the target on the far side.
                                if (p.loc.X > undeadCaster.loc.X - 800f && p.loc.X < undeadCaster.loc.X + 800f)
                                {
                                    p.face = 1 - undeadCaster.face;
                                }
                                else
                                {
                                    p.face = undeadCaster.face;
                                }
                                if (p.face == 0)
                                {
                                    p.loc.X += 500f;
                                }
                                else
                                {
                                    p.loc.X -= 500f;
                                }
                            }
                        }
                    }
                    break;
                // Fast horizontal dashes that live 0.3 seconds. With an owner, X is first set to
                // face - 0.5, giving -0.5 or 0.5, so that only its sign is used.
                case 18:
                case 34:
                    p.frame = 0.3f;
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        p.traj.X = (float)CharMgr.character[p.owner].face - 0.5f;
                    }
                    // Only the sign survives: X becomes ±3200 and Y becomes 0. Without an owner,
                    // the caller's traj.X decides, and an X of exactly 0 goes to +3200.
                    if ((double)p.traj.X < 0.0)
                    {
                        p.traj.X = -3200f;
                    }
                    else
                    {
                        p.traj.X = 3200f;
                    }
                    p.traj.Y = 0f;
                    break;
                case 7:
                    p.frame = 1f;
                    break;
                // The bomb starts airborne with a random spin of ±5 radians per second. Its sprite
                // angle is taken from Trig.GetAngle of the launch trajectory against the origin.
                case 9:
                    p.frame = 3f;
                    p.grounded = false;
                    p.rDir = this.hv.GetRandomFloat(-5f, 5f);
                    p.rotation = Trig.GetAngle(p.traj, default(Vector2));
                    break;
                // Stays on the nearest target, or on the owner's AI target, for one second with no
                // motion. Update spawns its hits.
                case 17:
                    p.frame = 1f;
                    {
                        int targetIdx = this.FindNearestTarget(p);
                        if (targetIdx == -1 && p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].charAI.active && CharMgr.character[p.owner].charAI.targetIdx > -1)
                        {
                            targetIdx = CharMgr.character[p.owner].charAI.targetIdx;
                        }
                        if (targetIdx > -1)
                        {
                            p.loc = CharMgr.character[targetIdx].loc;
                        }
                        p.traj = default(Vector2);
                        break;
                    }
                // traj stores the offset from the owner rather than a velocity. Update then keeps
                // loc at owner loc + traj, so the effect rides along with its owner.
                case 20:
                    p.frame = 1f;
                    p.traj = default(Vector2);
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        p.traj = p.loc - CharMgr.character[p.owner].loc;
                    }
                    break;
                case 26:
                    p.frame = 1.5f;
                    p.traj = default(Vector2);
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        p.traj = p.loc - CharMgr.character[p.owner].loc;
                    }
                    break;
                // Lifetime 1, with face used as a spawn counter that starts at 0 for
                // UpdateRedFire's alternation.
                case 23:
                    p.frame = 1f;
                    p.face = 0;
                    break;
            }
            // base.Init receives the original arguments, not the values adjusted above.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        /// <summary>
        /// p.frame is a countdown in seconds, and pFrame holds its value before this frame's
        /// decrement. Many checks below compare (int)(pFrame * N) with (int)(p.frame * N), which
        /// fires N times per second of countdown. For example, with N = 30 and frame going from
        /// 1.00 to 0.98, 30 differs from 29, so it fires. Other checks test for crossing a fixed
        /// time, so they fire exactly once.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            float pFrame = p.frame;
            p.frame -= frameTime;
            // Expiry: aux 20 and 26 explode, and every other variant is simply removed.
            if (p.frame <= 0f)
            {
                switch (p.aux)
                {
                    case 20:
                    case 26:
                        switch (p.aux)
                        {
                            case 20:
                                Sound.PlaySnd(Sound.sfxIdx, "mindblast2", p.loc, false, -1);
                                break;
                            case 26:
                                Sound.PlaySnd(Sound.sfxIdx, "blast2", p.loc, false, -1);
                                break;
                        }
                        // Blast and quake are centred on the current loc, which Update has kept at
                        // the owner's offset.
                        BlastMgr.SetBlast(p.loc, 1f, 1f);
                        QuakeManager.SetQuake(1f, p.loc);
                        {
                            // The list comes from particle type 24's own GetList for this aux, and
                            // the same list is used for every spawn in the burst. The central
                            // particle takes p's hit values at full scale.
                            int list = ParticleCatalog.particle[24].GetList(p.aux);
                            int particleIdx = ParticleManager.AddParticle(list, 24, p.loc, default(Vector2), 1f, 0f, -1, p.aux, p.owner);
                            if (particleIdx > -1)
                            {
                                ParticleManager.particleList[list].particle[particleIdx].AdoptHVals(p, 1f);
                            }
                            // Ring speed: 2000 for aux 20 and 3000 for aux 26.
                            float speed = 2000f;
                            if (p.aux == 26)
                            {
                                speed = 3000f;
                            }
                            // Each of the 32 steps spawns two particles. Type 74 uses the slot
                            // angle jittered by ±0.1 and a random speed of 1000 to 3000. Type 24
                            // uses the exact angle at the fixed ring speed. Both are rotated by pi
                            // so they point back toward the centre.
                            for (int i = 0; i < 32; i++)
                            {
                                float rotation = (float)i / 32f * 6.28318548f + this.hv.GetRandomFloat(-0.1f, 0.1f);
                                ParticleManager.AddParticle(list, 74, p.loc, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * this.hv.GetRandomFloat(1000f, 3000f), 1f, rotation + 3.14159274f, p.flags, p.aux, p.owner);
                                rotation = (float)i / 32f * 6.28318548f;
                                // flags for the ring particles comes from GetRandomIntIncl(9, 16).
                                // Only the type 24 ring copies p's hit values; the type 74 ones
                                // get p.flags and no AdoptHVals.
                                particleIdx = ParticleManager.AddParticle(list, 24, p.loc, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * speed, 1f, rotation + 3.14159274f, this.hv.GetRandomIntIncl(9, 16), p.aux, p.owner);
                                if (particleIdx > -1)
                                {
                                    ParticleManager.particleList[list].particle[particleIdx].AdoptHVals(p, 1f);
                                }
                            }
                            // Falls through its own break, so the particle ends after one burst.
                            p.exists = false;
                            break;
                        }
                    default:
                        p.exists = false;
                        break;
                }
            }
            else
            {
                // While the countdown runs, each variant with behaviour gets one handler call per
                // frame. An aux not listed here does nothing until expiry.
                switch (p.aux)
                {
                    case 1:
                        this.UpdateFire(p, frameTime, pFrame);
                        return;
                    case 2:
                        this.UpdateWater(p, frameTime, pFrame);
                        return;
                    case 3:
                        this.UpdateLightning(p, frameTime, pFrame);
                        return;
                    case 4:
                        this.UpdatePoison(p, frameTime, pFrame);
                        return;
                    case 5:
                        this.UpdateEarth(p, frameTime, pFrame);
                        return;
                    case 6:
                        this.UpdateTime(p, frameTime, pFrame);
                        return;
                    case 7:
                        // Spawns two type 24 particles whose flags are the loop index, 0 and 1,
                        // then ends.
                        for (int i = 0; i < 2; i++)
                        {
                            ParticleManager.AddNormalParticle(24, p.loc, p.traj, 0f, 0f, i, p.aux, p.owner);
                        }
                        p.exists = false;
                        return;
                    case 8:
                        this.UpdateFungus(p, frameTime, pFrame);
                        return;
                    case 9:
                        this.UpdateMech(p, frameTime, pFrame);
                        return;
                    case 10:
                        this.UpdateDemon(p, frameTime, pFrame);
                        return;
                    case 12:
                        this.UpdateBooks(p, frameTime, pFrame);
                        return;
                    case 13:
                        this.UpdateAir(p, frameTime, pFrame);
                        return;
                    case 14:
                        this.UpdateIce(p, frameTime, pFrame);
                        return;
                    case 15:
                        this.UpdateForce(p, frameTime, pFrame);
                        return;
                    case 16:
                        this.UpdateDivine(p, frameTime, pFrame);
                        return;
                    case 17:
                        // Three times per second it drops a hit particle within ±800 in X and -300
                        // to 0 in Y of the spot.
                        if ((int)(p.frame * 3f) != (int)(pFrame * 3f))
                        {
                            ParticleManager.AddAdditiveParticle(24, p.loc + this.hv.GetRandomVec2(-800f, 800f, -300f, 0f), default(Vector2), 0f, 0f, p.flags, p.aux, p.owner);
                            return;
                        }
                        break;
                    case 18:
                        this.UpdateBlood(p, frameTime, pFrame);
                        return;
                    case 19:
                        this.UpdateUndead(p, frameTime, pFrame);
                        return;
                    case 20:
                    case 26:
                        // Without an existing owner this breaks out and the effect stays where it
                        // is until expiry, when it still bursts.
                        if (p.owner > -1 && CharMgr.character[p.owner].exists)
                        {
                            string animName = CharMgr.character[p.owner].anim.animName;
                            if (animName == "hit" || animName == "subdued" || animName == "die")
                            {
                                p.exists = false;
                            }
                            // loc is still updated on the frame where one of those owner
                            // animations removes the particle.
                            p.loc = CharMgr.character[p.owner].loc + p.traj;
                            return;
                        }
                        break;
                    case 23:
                        this.UpdateRedFire(p, frameTime, pFrame);
                        return;
                    case 24:
                        this.UpdateMummy(p, frameTime, pFrame);
                        return;
                    case 34:
                        this.UpdateSheriff(p, frameTime, pFrame);
                        return;
                    case 38:
                        this.UpdateHunger(p, frameTime, pFrame);
                        return;
                    case 44:
                        this.UpdateTraitor(p, frameTime, pFrame);
                        return;
                    default:
                        return;
                }
            }
        }
        /// <summary>
        /// Stays on its owner and ends early if the owner plays "hit" or "die". Until frame 0.5 it
        /// emits rising sparks; at the 0.5 crossing it buffs the owner and bursts. It then lingers
        /// without spawning until Update removes it at 0.
        /// </summary>
        private void UpdateTraitor(Particle p, float frameTime, float pFrame)
        {
            if (p.owner > -1)
            {
                p.loc = CharMgr.character[p.owner].loc;
                if (CharMgr.character[p.owner].anim.animName == "hit" || CharMgr.character[p.owner].anim.animName == "die")
                {
                    p.exists = false;
                    return;
                }
            }
            // Fifteen times per second, one spark goes to the back additive layer and one to the
            // front additive layer. Each is placed within ±300 in X and -300 to 100 in Y, with a Y
            // velocity of -400.
            if ((double)p.frame > 0.5 && (int)(pFrame * 15f) != (int)(p.frame * 15f))
            {
                ParticleManager.AddBackAdditiveParticle(74, p.loc + this.hv.GetRandomVec2(-300f, 300f, -300f, 100f), this.hv.GetRandomVec2(-10f, 10f, -400f, -400f), 1f, 1.57079637f, -1, p.aux, p.owner);
                ParticleManager.AddAdditiveParticle(74, p.loc + this.hv.GetRandomVec2(-300f, 300f, -300f, 100f), this.hv.GetRandomVec2(-10f, 10f, -400f, -400f), 1f, 1.57079637f, -1, p.aux, p.owner);
            }
            // This threshold test runs once, on the frame the countdown crosses 0.5.
            if ((double)pFrame > 0.5 && (double)p.frame <= 0.5)
            {
                if (p.owner > -1)
                {
                    CharMgr.character[p.owner].buffs.SetBuff(16, 1f, 15f);
                }
                Sound.PlaySnd(Sound.sfxIdx, "blast2", p.loc, false, -1);
                Sound.PlaySnd(Sound.sfxIdx, "ebomb", p.loc, false, -1);
                BlastMgr.SetBlast(p.loc, 1f, 1f);
                QuakeManager.SetQuake(1f, p.loc);
                int list = ParticleCatalog.particle[24].GetList(p.aux);
                int particleIdx = ParticleManager.AddParticle(list, 24, p.loc, default(Vector2), 1f, 0f, -1, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[list].particle[particleIdx].AdoptHVals(p, 1f);
                }
                // The ring of 40 is centred 200 above the particle. Fast type 74 streaks at 2000
                // to 5000 go behind, and type 24 hit particles at 3500 go in front, each with p's
                // hit values.
                Vector2 center = p.loc + new Vector2(0f, -200f);
                int count = 40;
                for (int i = 0; i < count; i++)
                {
                    float rotation = (float)i / (float)count * 6.28318548f + this.hv.GetRandomFloat(-0.1f, 0.1f);
                    ParticleManager.AddBackAdditiveParticle(74, center, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * this.hv.GetRandomFloat(2000f, 5000f), 1f, rotation + 3.14159274f, 0, p.aux, p.owner);
                    rotation = (float)i / (float)count * 6.28318548f;
                    particleIdx = ParticleManager.AddAdditiveParticle(24, center, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * 3500f, 1f, rotation + 3.14159274f, this.hv.GetRandomIntIncl(9, 16), p.aux, p.owner);
                    if (particleIdx > -1)
                    {
                        ParticleManager.particleList[list].particle[particleIdx].AdoptHVals(p, 1f);
                    }
                }
            }
        }
        /// <summary>
        /// Fifteen times per second it spawns a hit particle, alternating sides by the parity of
        /// the face counter. The distance grows as the countdown falls. For example, at frame 0.6
        /// the offset is (1.1 - 0.6) * 1600 = 800; face 1 (odd) goes to -800 and face 2 to +800.
        /// </summary>
        private void UpdateRedFire(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 15f) != (int)(p.frame * 15f))
            {
                p.face++;
                Vector2 spawnLoc = p.loc;
                spawnLoc.X += (1.1f - p.frame) * (float)((p.face % 2 == 0) ? 1 : -1) * 1600f;
                spawnLoc += this.hv.GetRandomVec2(-100f, 100f, -50f, 50f);
                int particleIdx = ParticleManager.AddAdditiveParticle(24, spawnLoc, default(Vector2), 0f, 0f, p.flags, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[5].particle[particleIdx].AdoptHVals(p, 1f);
                }
            }
        }
        /// <summary>
        /// Moves by traj and re-targets, homing on character index p.face. Between 8 and 5 seconds
        /// remaining it fires a volley of bolts along p.rotation.
        /// </summary>
        private void UpdateBooks(Particle p, float frameTime, float pFrame)
        {
            p.loc += p.traj * frameTime;
            // Thirty times per second X speed grows by 1% while frame is above 5.5, then shrinks
            // by 2%, and Y speed gains 1.
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                if ((double)p.frame > 5.5)
                {
                    p.traj.X *= 1.01f;
                }
                else
                {
                    p.traj.X *= 0.98f;
                }
                p.traj.Y += 1f;
            }
            // HomeOnTarget is given the character and a rate of 5. The existence check comes after
            // the call.
            if (p.face > -1)
            {
                Character character = CharMgr.character[p.face];
                this.HomeOnTarget(p, character, frameTime, 5f);
                if (!character.exists)
                {
                    p.face = 0;
                }
            }
            // Re-targeting runs only ten times per second, and only while no index is held, which
            // limits calls to FindNearestTarget.
            if (p.face < 0 && (int)(p.frame * 10f) != (int)(pFrame * 10f))
            {
                p.face = this.FindNearestTarget(p);
            }
            if ((double)p.frame > 1.0 && (int)(p.frame * 6f) != (int)(pFrame * 6f))
            {
                Sound.PlaySnd(Sound.sfxIdx, "bassloop", p.loc, false, -1);
            }
            // About eight bolts per second, each turning the aim by ±0.1. Bolts leave at 700 along
            // the current rotation and carry the book's hit values.
            if ((double)p.frame < 8.0 && (double)p.frame > 5.0 && (int)(p.frame * 8f) != (int)(pFrame * 8f))
            {
                p.rotation += this.hv.GetRandomFloat(-0.1f, 0.1f);
                Sound.PlaySnd(Sound.sfxIdx, "holybolt", p.loc, false, -1);
                int particleIdx = ParticleManager.AddAdditiveParticle(24, p.loc, new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * 700f, 0f, p.rotation, p.flags, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[5].particle[particleIdx].AdoptHVals(p, 1f);
                }
            }
        }
        /// <summary>
        /// Orbits an ellipse around the owner's body and steers toward a jittered point on it. It
        /// swaps between the back list and the front normal list so it passes behind and in front
        /// of the owner. size doubles as a hit cooldown.
        /// </summary>
        private void UpdateHunger(Particle p, float frameTime, float pFrame)
        {
            if (p.owner > -1)
            {
                Character character = CharMgr.character[p.owner];
                // The angle advances 3 radians per second from 0 at frame 10. For example, at
                // frame 9.5 the angle is -1.5. The ellipse is 200 wide and 60 tall, and X is
                // mirrored when face is not 1.
                float angle = (p.frame - 10f) * 3f;
                Vector2 orbit = new Vector2((float)Math.Cos((double)angle), (float)Math.Sin((double)angle)) * new Vector2((float)((p.face == 1) ? 1 : -1), 1f) * new Vector2(200f, -60f);
                Vector2 goal = character.loc + new Vector2(0f, -65f) + orbit;
                // Thirty times per second the goal is jittered by up to ±50. traj is set to 7
                // times the remaining gap, so about a seventh of a second closes it. A type 74
                // trail particle is dropped at the same time.
                if ((int)(pFrame * 30f) != (int)(p.frame * 30f))
                {
                    goal += this.hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f;
                    p.traj = (goal - p.loc) * 7f;
                    ParticleManager.AddNormalParticle(74, p.loc, default(Vector2), p.size, p.rotation, 1, p.aux, p.owner);
                }
                p.loc += p.traj * frameTime;
                // A copy made by AddNormalParticle, read back from list 4, gets flags 1. A copy in
                // the back list, list 1, gets flags 0. When orbit.Y's sign says the particle
                // belongs in the other layer, a copy is made there with the same frame, face and
                // hit values, and this one ends. If the spawn fails, the particle stays put and
                // retries next frame.
                if ((double)orbit.Y > 0.0 && p.flags == 0)
                {
                    int frontIdx = ParticleManager.AddNormalParticle(23, p.loc, p.traj, p.size, p.rotation, 1, p.aux, p.owner);
                    if (frontIdx > -1)
                    {
                        ParticleManager.particleList[4].particle[frontIdx].frame = p.frame;
                        ParticleManager.particleList[4].particle[frontIdx].face = p.face;
                        ParticleManager.particleList[4].particle[frontIdx].AdoptHVals(p, 1f);
                        p.exists = false;
                    }
                }
                else
                {
                    if ((double)orbit.Y <= 0.0 && p.flags == 1)
                    {
                        int backIdx = ParticleManager.AddBackNormalParticle(23, p.loc, p.traj, p.size, p.rotation, 0, p.aux, p.owner);
                        if (backIdx > -1)
                        {
                            ParticleManager.particleList[1].particle[backIdx].frame = p.frame;
                            ParticleManager.particleList[1].particle[backIdx].face = p.face;
                            ParticleManager.particleList[1].particle[backIdx].AdoptHVals(p, 1f);
                            p.exists = false;
                        }
                    }
                }
                // A negative size means ready to hit. After a hit, size becomes 0.1 and counts
                // down by frame time until it goes below 0 again. For example, at 60 frames per
                // second that takes 6 frames.
                if (p.size < 0f && HitManager.CheckHit(p))
                {
                    p.size = 0.1f;
                }
                if (p.size >= 0f)
                {
                    p.size -= frameTime;
                }
            }
        }
        /// <summary>
        /// Only aux 38 overrides poise attack, with a fixed 5; the others defer to the base.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            if (p.aux == 38)
            {
                return 5f;
            }
            return base.GetPoiseAtk(p);
        }
        /// <summary>
        /// For aux 38 a block makes sparks, and an unblocked hit makes crunch and slash sounds, a
        /// spatter thrown against traj.X, a stab and death spatter. base.MakeGore runs afterwards
        /// for every aux, 38 included.
        /// </summary>
        internal override void MakeGore(Particle p, Character targ, HitGore hitGore, int block)
        {
            if (p.aux == 38)
            {
                if (block > 0)
                {
                    HitManager.hitGore.MakeSparks(p, targ, block);
                }
                else
                {
                    Sound.PlaySnd(Sound.sfxIdx, "crunch", p.loc, false, -1);
                    Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false, -1);
                    hitGore.MakeSpatter(p.loc, this.hv.GetRandomVec2(0.8f, 1.4f, -1.5f, -0.5f) * new Vector2((p.traj.X < 0f) ? 1f : -1f, 1f), p.owner, targ);
                    hitGore.MakeStab(p.loc, p.traj * 0.3f, p.owner, targ);
                    hitGore.MakeDeathSpatter(targ, p);
                }
            }
            base.MakeGore(p, targ, hitGore, block);
        }
        /// <summary>
        /// Every variant asks for hit values, because its children inherit them through AdoptHVals.
        /// </summary>
        public override bool NeedsHVals(Particle p)
        {
            return true;
        }
        /// <summary>
        /// With no existing owner, nothing is written and hVals keeps what it held. A player owner
        /// gets the equipped weapon's values scaled per aux. Any other owner gets the monster
        /// attack power written into specific slots.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character character = CharMgr.character[p.owner];
                if (character.playerIdx > -1)
                {
                    Player player = character.GetPlayer();
                    player.equipment.PopulateHVals(hVals, player.equipment.GetWeaponSlotIdx(), true, true);
                    float scale = 1f;
                    // For example, a weapon value of 40 becomes 20 for aux 4, 80 for aux 10, 24
                    // for aux 14 and 12 for aux 38. Aux 8 keeps scale 1 but clears slot 2 and
                    // doubles slot 3.
                    switch (p.aux)
                    {
                        case 4:
                            scale = 0.5f;
                            break;
                        case 8:
                            hVals[2] = 0f;
                            hVals[3] *= 2f;
                            break;
                        case 10:
                            scale = 2f;
                            break;
                        case 14:
                            scale = 0.6f;
                            break;
                        case 38:
                            scale = 0.3f;
                            break;
                    }
                    // The scale covers every entry of the array, including slots the weapon left
                    // untouched.
                    for (int i = 0; i < hVals.Length; i++)
                    {
                        hVals[i] *= scale;
                    }
                    return;
                }
                // Aux 12 splits the power evenly into slots 4 and 5, and aux 44 into slots 4 and
                // 1. Every other aux puts the full power in slot 0. The other slots are left as
                // they were passed in.
                MonsterDef monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
                float monsterAttackPower = this.GetMonsterAttackPower(character, monsterDef);
                switch (p.aux)
                {
                    case 12:
                        hVals[4] = monsterAttackPower * 0.5f;
                        hVals[5] = monsterAttackPower * 0.5f;
                        return;
                    case 44:
                        hVals[4] = monsterAttackPower * 0.5f;
                        hVals[1] = monsterAttackPower * 0.5f;
                        return;
                    default:
                        hVals[0] = monsterAttackPower;
                        break;
                }
            }
        }
        /// <summary>
        /// Plays sounds at the 0.29 and 0.2 crossings and moves the dash at its ±3200 speed. Thirty
        /// times per second it leaves a hit particle and a type 74 particle with a vertical spread
        /// of ±90. The type 74 particle gets face 1 and a random size of 3 to 3.5.
        /// </summary>
        private void UpdateBlood(Particle p, float frameTime, float pFrame)
        {
            if ((double)pFrame > 0.29 && (double)p.frame <= 0.29)
            {
                Sound.PlaySnd(Sound.sfxIdx, "swish", p.loc, false, -1);
            }
            if ((double)pFrame > 0.2 && (double)p.frame < 0.2)
            {
                Sound.PlaySnd(Sound.sfxIdx, "swoosh", p.loc, false, -1);
            }
            p.loc += p.traj * frameTime;
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                ParticleManager.AddNormalParticle(24, p.loc + this.hv.GetRandomVec2(0f, 0f, -90f, 90f), p.traj, 0f, 0f, p.flags, p.aux, p.owner);
                int particleIdx = ParticleManager.AddNormalParticle(74, p.loc + this.hv.GetRandomVec2(0f, 0f, -90f, 90f), p.traj, 0f, 0f, p.flags, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[4].particle[particleIdx].face = 1;
                    ParticleManager.particleList[4].particle[particleIdx].size = this.hv.GetRandomFloat(3f, 3.5f);
                }
            }
        }
        /// <summary>
        /// Like UpdateBlood, but the trajectory curves and each tick spawns two pairs plus a sound.
        /// </summary>
        private void UpdateSheriff(Particle p, float frameTime, float pFrame)
        {
            if ((double)pFrame > 0.29 && (double)p.frame <= 0.29)
            {
                Sound.PlaySnd(Sound.sfxIdx, "timesword", p.loc, false, -1);
            }
            if ((double)pFrame > 0.2 && (double)p.frame < 0.2)
            {
                Sound.PlaySnd(Sound.sfxIdx, "swoosh", p.loc, false, -1);
            }
            // Y speed drops by 8000 per second. Over the full 0.3 seconds that adds -2400 to Y
            // while X stays at ±3200.
            p.traj.Y -= 8000f * frameTime;
            p.loc += p.traj * frameTime;
            if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
            {
                Sound.PlaySnd(Sound.sfxIdx, "timesword", p.loc, false, -1);
                for (int i = 0; i < 2; i++)
                {
                    ParticleManager.AddNormalParticle(24, p.loc + this.hv.GetRandomVec2(0f, 0f, -90f, 90f), p.traj, 0f, 0f, p.flags, p.aux, p.owner);
                    int particleIdx = ParticleManager.AddNormalParticle(74, p.loc + this.hv.GetRandomVec2(0f, 0f, -90f, 90f), p.traj, 0f, 0f, p.flags, p.aux, p.owner);
                    if (particleIdx > -1)
                    {
                        ParticleManager.particleList[4].particle[particleIdx].face = 1;
                    }
                }
            }
        }
        /// <summary>
        /// Three overlapping windows run. Type 24 hits at 60 per second go from 6.25 down to 1.0,
        /// and type 90 particles of size 0.3 to 0.5 at 30 per second from 6.75 down to 0.5. The
        /// sound plays 7 times per second from 6.25 down to 1.25. Hits and visuals land at random
        /// points within a 350 radius.
        /// </summary>
        private void UpdateDivine(Particle p, float frameTime, float pFrame)
        {
            float radius = 350f;
            if ((double)p.frame < 6.25 && (double)p.frame > 1.0 && (int)(pFrame * 60f) != (int)(p.frame * 60f))
            {
                float rotation = this.hv.GetRandomFloat(0f, 6.28318548f);
                ParticleManager.AddAdditiveParticle(24, p.loc + new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * this.hv.GetRandomFloat(0f, radius), default(Vector2), 1f, 0f, p.flags, p.aux, p.owner);
            }
            if ((double)p.frame < 6.75 && (double)p.frame > 0.5 && (int)(pFrame * 30f) != (int)(p.frame * 30f))
            {
                float rotation = this.hv.GetRandomFloat(0f, 6.28318548f);
                ParticleManager.AddAdditiveParticle(90, p.loc + new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * this.hv.GetRandomFloat(0f, radius), default(Vector2), this.hv.GetRandomFloat(0.3f, 0.5f), 0f, p.flags, p.aux, p.owner);
            }
            if ((double)p.frame < 6.25 && (double)p.frame > 1.25 && (int)(pFrame * 7f) != (int)(p.frame * 7f))
            {
                Sound.PlaySnd(Sound.sfxIdx, "holysword", p.loc + this.hv.GetRandomVec2(-300f, 300f, -300f, 300f), false, -1);
            }
        }
        /// <summary>
        /// Spawns two hit particles at set times on the 4-second countdown. At 3.8 one appears 600
        /// above, rotated by pi. At 3.0 one appears 400 to the side (+400 for face 0) and 200
        /// above, rotated -pi/2 for face 0 and +pi/2 otherwise.
        /// </summary>
        private void UpdateForce(Particle p, float frameTime, float pFrame)
        {
            if ((double)pFrame > 3.8 && (double)p.frame <= 3.8)
            {
                ParticleManager.AddNormalParticle(24, p.loc + new Vector2(0f, -600f), default(Vector2), 0f, 3.14159274f, p.flags, p.aux, p.owner);
            }
            if ((double)pFrame > 3.0 && (double)p.frame <= 3.0)
            {
                ParticleManager.AddNormalParticle(24, p.loc + new Vector2((p.face == 0) ? 400f : -400f, -200f), default(Vector2), 0f, -1.57079637f * (float)((p.face == 0) ? 1 : -1), p.flags, p.aux, p.owner);
            }
        }
        /// <summary>
        /// traj is cleared each frame, so the circle stays in place despite Init's ±300 trajectory.
        /// Once the countdown falls past the circle time of 5 seconds, it registers a slowing
        /// circle and keeps spawning refracting hit particles.
        /// </summary>
        private void UpdateTime(Particle p, float frameTime, float pFrame)
        {
            p.traj = default(Vector2);
            float circleTime = 5f;
            // Init starts frame at exactly 7.5, so the first update crosses this threshold and
            // spawns the type 74 particle once.
            if ((double)pFrame >= 7.5 && (double)p.frame < 7.5)
            {
                ParticleManager.AddAdditiveParticle(74, p.loc, default(Vector2), p.size, 0f, 0, p.aux, p.owner);
            }
            if ((double)pFrame > (double)circleTime && (double)p.frame <= (double)circleTime)
            {
                BlastMgr.SetBlast(p.loc, 0.5f, 0.5f);
                Sound.PlaySnd(Sound.sfxIdx, "timeslow", p.loc, false, -1);
                // The circle's radius is 270 times size, 270 with Init's size of 1. It is
                // registered with a duration of 4.5, half a second less than the remaining
                // countdown.
                ParticleManager.particleAffectingCircles.AddCircle(p.loc, 0, 270f * p.size, p.owner, circleTime - 0.5f, false, 0f);
                p.traj = default(Vector2);
            }
            // For a player owner, one second is skipped inside this window. For example, a frame
            // that reaches 4.84 jumps to 3.84, which is below 3.85, so the skip happens once.
            if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1 && (double)p.frame > 3.85 && (double)p.frame < 4.85)
            {
                p.frame -= 1f;
            }
            // Thirty times per second after the circle forms, it spawns a refract particle within
            // 190 times size of the centre.
            if ((double)p.frame <= (double)circleTime && (int)(pFrame * 30f) != (int)(p.frame * 30f))
            {
                float rotation = this.hv.GetRandomFloat(0f, 6.28318548f);
                Vector2 sLoc = p.loc + new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * this.hv.GetRandomFloat(0f, 190f) * p.size;
                ParticleManager.AddRefractParticle(24, sLoc, default(Vector2), 0f, p.rotation, p.flags, p.aux, p.owner);
            }
        }
        /// <summary>
        /// Spins the rune circle each frame. Build-up sounds play at 2.5 and 1.5, and at the 1.0
        /// crossing the circle fires once.
        /// </summary>
        private void UpdateDemon(Particle p, float frameTime, float pFrame)
        {
            p.rotation += p.rDir * frameTime;
            if ((double)pFrame > 2.5 && (double)p.frame <= 2.5)
            {
                Sound.PlaySnd(Sound.sfxIdx, "magicdartbuild2", p.loc, false, -1);
            }
            if ((double)pFrame > 1.5 && (double)p.frame <= 1.5)
            {
                Sound.PlaySnd(Sound.sfxIdx, "glassbuild", p.loc, false, -1);
            }
            if ((double)pFrame > 1.0 && (double)p.frame <= 1.0)
            {
                Sound.PlaySnd(Sound.sfxIdx, "glassblast", p.loc, false, -1);
                // Only traj.X's sign is used. For example, traj.X 10 gives a burst of (600, 1500),
                // and the hit particle leaves at double that, (1200, 3000). Sixteen type 15
                // particles follow at 0.5 to 4 times the burst vector.
                Vector2 burstTraj = new Vector2((p.traj.X > 0f) ? 600f : -600f, 1500f);
                int particleIdx = ParticleManager.AddAdditiveParticle(24, p.loc, burstTraj * 2f, 0f, 0f, p.flags, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[5].particle[particleIdx].AdoptHVals(p, 1f);
                }
                for (int i = 0; i < 16; i++)
                {
                    ParticleManager.AddBackAdditiveParticle(15, p.loc + this.hv.GetRandomVec2(-100f, 100f, -100f, 100f), burstTraj * this.hv.GetRandomFloat(0.5f, 4f), this.hv.GetRandomFloat(1f, 2f), this.hv.GetRandomFloat(0f, 6.28318548f), p.flags, p.aux, p.owner);
                }
            }
        }
        /// <summary>
        /// Leaves a type 74 trail 32 times per second throughout. Between 4 and 1 seconds remaining
        /// it plays a sound once per whole second and fires 60 hit particles per second from the
        /// skull's mouth.
        /// </summary>
        private void UpdateUndead(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 32f) != (int)(p.frame * 32f))
            {
                ParticleManager.AddNormalParticle(74, p.loc, this.hv.GetRandomVec2(-100f, 100f, -100f, 100f), 0f, 0f, p.flags, p.aux, p.owner);
            }
            if ((double)pFrame > 4.0 && (double)p.frame <= 4.0)
            {
                Sound.PlaySnd(Sound.sfxIdx, "skull1", p.loc, false, -1);
            }
            if ((double)p.frame < 4.0 && (double)p.frame > 1.0)
            {
                if ((int)pFrame != (int)p.frame)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "skull1", p.loc, false, -1);
                }
                if ((int)(pFrame * 60f) != (int)(p.frame * 60f))
                {
                    float rotation = 0f;
                    // The aim sweeps as time passes and is capped at 3. For example, at frame 3.5
                    // the spread is 1.5, so the angle is 0.6 radians for face 1. For face 0 it is
                    // -0.6 + pi, the mirror on the other side.
                    float spread = 5f - p.frame;
                    if ((double)spread > 3.0)
                    {
                        spread = 3f;
                    }
                    rotation += spread * 0.4f * (float)((p.face == 1) ? 1 : -1);
                    if (p.face == 0)
                    {
                        rotation += 3.14159274f;
                    }
                    rotation += this.hv.GetRandomFloat(-0.1f, 0.1f);
                    // The muzzle sits 70 below the skull's loc and ±5 in X by face. Shots travel
                    // at 3000.
                    int particleIdx = ParticleManager.AddNormalParticle(24, p.loc + new Vector2(((float)p.face - 0.5f) * 10f, 70f), new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * 3000f, 0f, rotation, p.flags, p.aux, p.owner);
                    if (particleIdx > -1)
                    {
                        // The skull's hit values are passed on with 0.1 as AdoptHVals' second
                        // argument, unlike the 1 used by every other spawner here.
                        ParticleManager.particleList[4].particle[particleIdx].AdoptHVals(p, 0.1f);
                    }
                }
            }
        }
        /// <summary>
        /// Four times per second it drops a mine within ±800 in X of the owner's AI target, 100
        /// above it, or of its own loc when there is no such target.
        /// </summary>
        private void UpdateFungus(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 4f) != (int)(p.frame * 4f))
            {
                Vector2 targetLoc = p.loc;
                if (p.owner > -1 && CharMgr.character[p.owner].exists)
                {
                    Character character = CharMgr.character[p.owner];
                    if (character.charAI.active && character.charAI.targetIdx > -1)
                    {
                        targetLoc = CharMgr.character[character.charAI.targetIdx].loc + new Vector2(0f, -100f);
                    }
                }
                Vector2 spawnLoc = targetLoc + this.hv.GetRandomVec2(-800f, 800f, 0f, 0f);
                Sound.PlaySnd(Sound.sfxIdx, "fungusmine", spawnLoc, false, -1);
                int particleIdx = ParticleManager.AddNormalParticle(24, spawnLoc, default(Vector2), 0f, 0f, p.flags, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[4].particle[particleIdx].AdoptHVals(p, 1f);
                }
            }
        }
        /// <summary>
        /// On its first update it spawns one type 26 particle 1200 ahead of the owner, moving back
        /// toward the owner at 300, then ends. Without an owner it ends without spawning.
        /// </summary>
        private void UpdateAir(Particle p, float frameTime, float pFrame)
        {
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character character = CharMgr.character[p.owner];
                ParticleManager.AddNormalParticle(26, p.loc + new Vector2((character.face == 1) ? 1200f : -1200f, 0f), new Vector2((character.face == 1) ? -300f : 300f, 0f), 0f, 0f, p.flags, p.aux, p.owner);
            }
            p.exists = false;
        }
        /// <summary>
        /// A one-shot spawn of a type 33 particle 400 above the owner's AI target, or at its own
        /// loc. Its flags are 0, not this particle's flags.
        /// </summary>
        private void UpdateMummy(Particle p, float frameTime, float pFrame)
        {
            Vector2 targetLoc = p.loc;
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character character = CharMgr.character[p.owner];
                if (character.charAI.active && character.charAI.targetIdx > -1)
                {
                    targetLoc = CharMgr.character[character.charAI.targetIdx].loc + new Vector2(0f, -400f);
                }
            }
            ParticleManager.AddNormalParticle(33, targetLoc, default(Vector2), 0f, 0f, 0, p.aux, p.owner);
            p.exists = false;
        }
        /// <summary>
        /// A one-shot that spawns two type 26 particles moving apart at ±100. The second has 0.25
        /// taken off its countdown so the pair do not finish together.
        /// </summary>
        private void UpdateLightning(Particle p, float frameTime, float pFrame)
        {
            ParticleManager.AddAdditiveParticle(26, p.loc, new Vector2(-100f, 0f), 0f, 0f, 0, p.aux, p.owner);
            int particleIdx = ParticleManager.AddAdditiveParticle(26, p.loc, new Vector2(100f, 0f), 0f, 0f, 0, p.aux, p.owner);
            if (particleIdx > -1)
            {
                ParticleManager.particleList[5].particle[particleIdx].frame -= 0.25f;
            }
            p.exists = false;
        }
        /// <summary>
        /// A one-shot ring of 24 hit particles, each at a random angle and a speed of 600 to 1200,
        /// carrying the hit values.
        /// </summary>
        private void UpdateEarth(Particle p, float frameTime, float pFrame)
        {
            for (int i = 0; i < 24; i++)
            {
                float rotation = this.hv.GetRandomFloat(0f, 6.28318548f);
                float speed = this.hv.GetRandomFloat(600f, 1200f);
                int particleIdx = ParticleManager.AddNormalParticle(24, p.loc, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * speed, 1f, rotation, p.flags, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[4].particle[particleIdx].AdoptHVals(p, 1f);
                }
            }
            p.exists = false;
        }
        /// <summary>
        /// Once the countdown is below 2.5, four times per second it drops a particle 600 above a
        /// point within ±1200 in X.
        /// </summary>
        private void UpdateWater(Particle p, float frameTime, float pFrame)
        {
            if ((double)p.frame < 2.5 && (int)(pFrame * 4f) != (int)(p.frame * 4f))
            {
                ParticleManager.AddAdditiveParticle(24, p.loc + this.hv.GetRandomVec2(-1200f, 1200f, -600f, -600f), default(Vector2), 1f, 0f, -1, p.aux, p.owner);
            }
        }
        /// <summary>
        /// Ten times per second it spawns a hit particle 300 from loc at a random angle between 0
        /// and pi. The point is found by subtracting, so sin's range of 0 to 1 keeps the Y offset
        /// at or below zero.
        /// </summary>
        private void UpdatePoison(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 10f) != (int)(p.frame * 10f))
            {
                float rotation = this.hv.GetRandomFloat(0f, 3.14159274f);
                int particleIdx = ParticleManager.AddAdditiveParticle(24, p.loc - new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * 300f, default(Vector2), 1f, rotation, -1, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[5].particle[particleIdx].AdoptHVals(p, 1f);
                }
            }
        }
        /// <summary>
        /// Ten times per second it picks a point within ±800 and -600 to -60 of loc and snaps its Y
        /// to the ground. It then adds a type 24 particle to the back list paired with this
        /// variant's list.
        /// </summary>
        private void UpdateFire(Particle p, float frameTime, float pFrame)
        {
            if ((int)(pFrame * 10f) != (int)(p.frame * 10f))
            {
                Vector2 spawnLoc = p.loc + this.hv.GetRandomVec2(-800f, 800f, -600f, -60f);
                spawnLoc.Y = CharCols.GetGround(spawnLoc);
                int backList = ParticleManager.GetBackList(this.GetList(p.aux));
                ParticleManager.particleList[backList].AddParticle(24, spawnLoc, default(Vector2), 1f, 0f, -1, p.aux, p.owner);
            }
        }
        /// <summary>
        /// Spawns only while frame is above 0.75. From Init's default lifetime of 1, with small
        /// steps, the crossings at 1.0, 0.9 and 0.8 give one spike each.
        /// </summary>
        private void UpdateIce(Particle p, float frameTime, float pFrame)
        {
            if ((double)p.frame > 0.75 && (int)(pFrame * 10f) != (int)(p.frame * 10f))
            {
                float minHeight = 300f;
                float maxHeight = 700f;
                if (p.owner > -1 && CharMgr.character[p.owner].exists)
                {
                    // With an owner, spike heights follow its monster's shadowHeight: for example,
                    // 200 gives 100 to 300. Otherwise they are 300 to 700.
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[CharMgr.character[p.owner].monsterIdx];
                    minHeight = monsterDef.shadowHeight / 2f;
                    maxHeight = monsterDef.shadowHeight + 100f;
                }
                // face 0 or 1 becomes ±0.5, so spikes appear 150 to 300 units on one side. With no
                // owner there is no facing (Init sets no face for aux 14), so face 1 is used.
                int face = (p.owner > -1) ? CharMgr.character[p.owner].face : 1;
                Vector2 loc = p.loc + new Vector2(((float)face - 0.5f) * this.hv.GetRandomFloat(-300f, -600f), this.hv.GetRandomFloat(-minHeight, -maxHeight));
                int list = this.GetList(p.aux);
                int particleIdx = ParticleManager.particleList[list].AddParticle(24, loc, default(Vector2), 1f, 0f, -1, p.aux, p.owner);
                if (particleIdx > -1)
                {
                    ParticleManager.particleList[list].particle[particleIdx].AdoptHVals(p, 1f);
                }
            }
        }
        /// <summary>
        /// A thrown bomb with gravity, bouncing and settling, that explodes once the countdown
        /// reaches 0.5.
        /// </summary>
        private void UpdateMech(Particle p, float frameTime, float pFrame)
        {
            // The pre-move loc is kept so that on a collision Y can go back to where it was and
            // leave the bomb outside the collider.
            Vector2 loc = p.loc;
            p.loc += p.traj * frameTime;
            p.rotation += p.rDir * frameTime;
            if (!p.grounded)
            {
                p.rotation += p.rDir * frameTime;
                // Keeps rotation within -pi to pi so the easing toward 0 or ±pi below chooses the
                // nearest upright angle.
                while (p.rotation > 3.14159274f)
                {
                    p.rotation -= 6.28318548f;
                }
                while (p.rotation < -3.14159274f)
                {
                    p.rotation += 6.28318548f;
                }
                p.traj.Y += frameTime * 2000f;
                // A hard landing bounces. For example, traj (500, 800) becomes (300, -400) with a
                // new random spin. A landing at 300 or below grounds the bomb and stops it.
                if (CharCols.TestCol(p.loc, true, 0f))
                {
                    p.loc.Y = loc.Y;
                    if ((double)p.traj.Y > 300.0)
                    {
                        p.traj.X *= 0.6f;
                        p.traj.Y *= -0.5f;
                        p.rDir = this.hv.GetRandomFloat(-5f, 5f);
                    }
                    else
                    {
                        p.grounded = true;
                        p.rDir = 0f;
                        p.traj = default(Vector2);
                    }
                }
            }
            else
            {
                // Once grounded, 60 times per second the rotation moves a quarter of the way
                // toward 0 or ±pi, whichever side it is on, so it comes to rest lying flat.
                if ((int)(p.frame * 60f) != (int)(pFrame * 60f))
                {
                    float rotation = 0f;
                    if (p.rotation > 1.57079637f)
                    {
                        rotation = 3.14159274f;
                    }
                    if (p.rotation < -1.57079637f)
                    {
                        rotation = -3.14159274f;
                    }
                    p.rotation += (rotation - p.rotation) * 0.25f;
                }
            }
            // The explosion is an even ring of 16 hit particles at 1000. Eight rounds follow, each
            // of a front and a back type 31 particle and a type 14 particle in type 14's own list.
            // The bomb ends in the same frame, so the explosion happens once.
            if ((double)p.frame <= 0.5)
            {
                BlastMgr.SetBlast(p.loc, 1f, 0.5f);
                Sound.PlaySnd(Sound.sfxIdx, "bomb", p.loc, false, -1);
                for (int i = 0; i < 16; i++)
                {
                    float rotation = (float)i / 16f * 6.28318548f;
                    ParticleManager.AddAdditiveParticle(24, p.loc, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * 1000f, 0f, rotation, p.flags, p.aux, p.owner);
                }
                for (int i = 0; i < 8; i++)
                {
                    float rotation = this.hv.GetRandomFloat(0f, 6.28318548f);
                    ParticleManager.AddNormalParticle(31, p.loc, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * this.hv.GetRandomFloat(500f, 2500f), 0f, rotation, p.flags, p.aux, p.owner);
                    rotation = this.hv.GetRandomFloat(0f, 6.28318548f);
                    ParticleManager.AddBackNormalParticle(31, p.loc, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * this.hv.GetRandomFloat(500f, 2500f), 0f, rotation, p.flags, p.aux, p.owner);
                    rotation = this.hv.GetRandomFloat(0f, 6.28318548f);
                    int list = ParticleCatalog.particle[14].GetList(p.aux);
                    ParticleManager.particleList[list].AddParticle(14, p.loc, new Vector2((float)Math.Cos((double)rotation), (float)Math.Sin((double)rotation)) * this.hv.GetRandomFloat(500f, 4000f), 1f, 0f, 0, p.aux, p.owner);
                }
                p.exists = false;
            }
        }
        /// <summary>
        /// glow and glowSize stay 0 unless a case sets them, and only aux 19 does. Variants with no
        /// case here draw nothing of their own.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            float glow = 0f;
            float glowSize = 0f;
            switch (p.aux)
            {
                // Shows only after the circle forms at 5 seconds remaining. grow reaches 1 within
                // 0.05 seconds: for example, frame 4.98 gives 0.4. Four rings are each rotated by
                // i * frame * 0.5.
                case 6:
                    if (p.frame < 5f)
                    {
                        float grow = (5f - p.frame) * 20f;
                        if (grow > 1f)
                        {
                            grow = 1f;
                        }
                        for (int i = 0; i < 4; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 109, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * grow * 3f * p.size, p.rotation + (float)i * p.frame * 0.5f, 0.1f, this.hv.GetRandomFloat(0f, 1f), 0.1f, p.frame * 2f, 0.65005f);
                        }
                    }
                    break;
                // The bomb sprite is drawn at half scale. Three random sparks sit at a fuse point
                // 81 * 0.5 = 40.5 screen units along the current rotation.
                case 9:
                    {
                        Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
                        float scale = ScrollManager.cannedDepth[0];
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 147, scale * 0.5f * new Vector2(1f, 1f), p.rotation, 1f, 1f, 1f, 1f, 0.65005f);
                        Vector2 fuseLoc = screenLoc + new Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * 81f * 0.5f;
                        for (int i = 0; i < 3; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(fuseLoc, 0, scale * this.hv.GetRandomVec2(0.15f, 0.5f, 0f, 0.1f), this.hv.GetRandomFloat(0f, 6.28318548f), 0.4f, 1f, 0.4f, 1f, 0.65005f);
                        }
                        break;
                    }
                case 10:
                    this.DrawDemonRunes(p, ScrollManager.GetScreenLoc(p.loc, 0), 1f, 1f, ScrollManager.cannedDepth[0], p.rotation);
                    break;
                case 12:
                    this.DrawBooks(p);
                    break;
                // alpha fades in over the first second (7 - frame), holds at 1, and fades out over
                // the last second. For example, frame 6.5 gives 0.5. It is drawn at 0.3 times
                // alpha.
                case 16:
                    {
                        float alpha = p.frame;
                        if ((double)alpha > 1.0)
                        {
                            alpha = 1f;
                        }
                        if ((double)p.frame > 6.0)
                        {
                            alpha = 7f - p.frame;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * 6f, p.rotation, 1f, 1f, 0.8f, alpha * 0.3f, 0.65005f);
                        break;
                    }
                // The skull leans with the same spread as its firing aim, at half the rate. It
                // shakes by ±2 only while firing.
                case 19:
                    {
                        float angle = 0f;
                        float lean = 5f - p.frame;
                        if ((double)lean > 3.0)
                        {
                            lean = 3f;
                        }
                        angle += lean * 0.2f * (float)((p.face == 1) ? 1 : -1);
                        Vector2 drawLoc = p.loc;
                        if ((double)p.frame < 4.0 && (double)p.frame > 1.0)
                        {
                            drawLoc += this.hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 2f;
                            angle += this.hv.GetRandomFloat(-0.1f, 0.1f);
                        }
                        float scale = ScrollManager.cannedDepth[0] * 2f;
                        drawLoc = ScrollManager.GetScreenLoc(drawLoc, 0);
                        // Tile 103 is used outside the firing window, 104 just around its edges
                        // (4.1 to 0.9), and 105 while firing.
                        int tileIdx = 103;
                        if ((double)p.frame < 4.1 && (double)p.frame > 0.9)
                        {
                            tileIdx = 104;
                        }
                        if ((double)p.frame < 4.0 && (double)p.frame > 1.0)
                        {
                            tileIdx = 105;
                        }
                        // Fades in over the first second and is capped at 0.65. The same alpha
                        // drives the glow added below.
                        float alpha = p.frame;
                        if ((double)p.frame > 4.0)
                        {
                            alpha = 5f - p.frame;
                        }
                        if ((double)alpha > 0.65000003576278687)
                        {
                            alpha = 0.65f;
                        }
                        float tint = 1f;
                        if (p.face == 1)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(drawLoc, tileIdx, scale * new Vector2(1f, 1f), angle, tint, tint, tint, alpha);
                        }
                        else
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc, tileIdx, scale * new Vector2(1f, 1f), angle, tint, tint, tint, alpha, 0.65005f);
                        }
                        glow = alpha;
                        glowSize = 2f;
                        break;
                    }
                // fade covers the effect's start. Aux 20 goes from 0 at frame 1 toward 0.5 by
                // frame 0.5. Aux 26 uses (1.5 - frame) * 2, from 0 at 1.5 to 1 at 1.0.
                case 20:
                case 26:
                    {
                        float fade = 1f;
                        if (p.aux == 20)
                        {
                            if ((double)p.frame > 0.5)
                            {
                                fade = 1f - p.frame;
                            }
                        }
                        else
                        {
                            if ((double)p.frame > 1.0)
                            {
                                fade = (1.5f - p.frame) * 2f;
                            }
                        }
                        // phase is the fractional part of j * 0.1 + frame, so the 20 elements are
                        // staggered and cycle once per second. For example, j 3 at frame 0.45
                        // gives phase 0.75.
                        for (int j = 0; j < 20; j++)
                        {
                            float phase = (float)j * 0.1f + p.frame;
                            phase -= (float)((int)phase);
                            // Aux 26 draws streaks that move outward along angle j * 2 to a
                            // distance of phase * 300. Over the first and last fifth of each cycle
                            // they fade by edgeFade.
                            if (p.aux == 26)
                            {
                                float edgeFade = 1f;
                                if ((double)phase > 0.8)
                                {
                                    edgeFade = (1f - phase) * 5f;
                                }
                                if ((double)phase < 0.2)
                                {
                                    edgeFade = phase * 5f;
                                }
                                float angle = (float)j * 2f;
                                int tileIdx = 9 + j % 8;
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos((double)angle), (float)Math.Sin((double)angle)) * phase * 300f, 0), tileIdx, ScrollManager.cannedDepth[0] * new Vector2(3f, 1f), angle, 0.68f, 0.68f, 0.68f, edgeFade * fade * 1f, 0.65005f);
                            }
                            else
                            {
                                // Aux 20 draws centred rings that grow with phase and fade past
                                // phase 0.5. In the last half second grow follows cos((0.5 -
                                // frame) * pi), which drops to 0 at frame 0.
                                float tail = (phase > 0.5f) ? (1f - phase) : 1f;
                                float grow = (p.frame <= 0.5f) ? ((float)Math.Cos((double)((0.5f - p.frame) * 3.14159274f))) : 1f;
                                int tileIdx = 94 + j % 4;
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), tileIdx, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * phase * 2f * grow, (float)j * 2f, 0.7f, 1f, 0f, tail * fade * 10f, 0.65005f);
                            }
                        }
                        break;
                    }
                // Three sprites (tiles 211, 210, 211) spin at 14, 21 and 28 times frame, mirrored
                // by face. Alpha fades in over the first 0.25 seconds and out over the last 0.5.
                case 38:
                    {
                        Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
                        float scale = ScrollManager.cannedDepth[0] * 0.7f;
                        float alpha = 1f;
                        if ((double)p.frame > 9.75)
                        {
                            alpha = (10f - p.frame) * 4f;
                        }
                        if ((double)p.frame < 0.5)
                        {
                            alpha = p.frame * 2f;
                        }
                        for (int i = 0; i < 3; i++)
                        {
                            int tileIdx = 210 + ((i == 0 || i == 2) ? 1 : 0);
                            if (p.face == 1)
                            {
                                Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, tileIdx, scale * new Vector2(1f, 1f), p.frame * (float)(-(float)(14 + i * 7)), 1f, 1f, 1f, alpha * 0.7f, 0.65005f);
                            }
                            else
                            {
                                Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(screenLoc, tileIdx, scale * new Vector2(1f, 1f), p.frame * (float)(14 + i * 7), 1f, 1f, 1f, alpha * 0.7f);
                            }
                        }
                        break;
                    }
                // alpha rises as frame falls: 0 at frame 3, 1 at frame 1, 1.25 at 0.5. Below 0.5
                // it is scaled down by frame / 0.5, so 0.25 gives 1.375 * 0.5 = 0.6875. A
                // flattened sprite is drawn at the feet and a fainter round one 200 above.
                case 44:
                    {
                        float alpha = (3f - p.frame) / 2f;
                        if ((double)p.frame < 0.5)
                        {
                            alpha *= p.frame / 0.5f;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0] * new Vector2(1f, 0.4f) * 6f, p.rotation, 0.5f, 0.8f, 1f, alpha, 0.65005f);
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0f, -200f), 0), 0, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f) * 6f, p.rotation, 0.5f, 0.8f, 1f, alpha * 0.2f, 0.65005f);
                        break;
                    }
            }
            // Adds a glow at the particle's screen position, with brightness glow in all three
            // channels and size glowSize times depth.
            if ((double)glow > 0.0)
            {
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, ScrollManager.GetScreenLoc(p.loc, 0), glow, glow, glow, ScrollManager.cannedDepth[0] * glowSize, 0);
            }
        }
        /// <summary>
        /// Fades in over the first second of the 10-second life and out over the last. Four page
        /// sprites, tiles 9 to 12, turn at rates of (i - 1.5) times frame.
        /// </summary>
        private void DrawBooks(Particle p)
        {
            float alpha;
            if ((double)p.frame > 9.0)
            {
                alpha = 10f - p.frame;
            }
            else
            {
                if ((double)p.frame > 1.0)
                {
                    alpha = 1f;
                }
                else
                {
                    alpha = p.frame;
                }
            }
            for (int i = 0; i < 4; i++)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 9 + i, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f), ((float)i - 1.5f) * p.frame, 1f, 0.9f, 0.8f, alpha * 1f, 0.65005f);
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0] * new Vector2(2f, 0.2f), p.rotation, 1f, 0.9f, 0.8f, alpha * 1f, 0.65005f);
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f), 0f, 0f, 0f, 0f, alpha * 1f, 0.65005f);
            // Cycles through 18 tiles starting at 154, three steps per second of countdown.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 154 + (int)(p.frame * 3f) % 18, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f), 0f, 1f, 0.9f, 0.8f, alpha, 0.65005f);
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 154 + (int)(p.frame * 3f) % 18, ScrollManager.cannedDepth[0] * new Vector2(1f, 1f), 0f, 1f, 0.9f, 0.8f, alpha, 0.65005f);
        }
        /// <summary>
        /// Chooses the particle list for a variant. 6 and 20 go to list 7, 44 to list 2, and 5, 7,
        /// 9, 12, 15, 19, 26 and 38 to list 4. Every other value, including 1, 10 and 14, goes to
        /// list 5. UpdateFire and UpdateIce call this directly.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 1:
                case 10:
                case 14:
                    return 5;
                case 5:
                case 7:
                case 9:
                case 12:
                case 15:
                case 19:
                case 26:
                case 38:
                    return 4;
                case 6:
                case 20:
                    return 7;
                case 44:
                    return 2;
                default:
                    return 5;
            }
        }
        /// <summary>
        /// Draws a central rune and three rings of seven glyphs around p.loc, jittered by the hv
        /// generator. Alpha fades in over the first half second and out over the last. Near frame
        /// 1.0, when UpdateDemon fires, it flashes brighter and shakes harder.
        /// </summary>
        private void DrawDemonRunes(Particle p, Vector2 sLoc, float w, float h, float size, float rotation)
        {
            float radiusScale = 1.2f;
            size *= radiusScale;
            float alpha = 1f;
            if ((double)p.frame > 2.5)
            {
                alpha = (3f - p.frame) * 2f;
            }
            if ((double)p.frame < 0.5)
            {
                alpha = p.frame * 2f;
            }
            alpha *= 0.8f;
            float jitter = 2f;
            // For example, at frame 1.05 alpha becomes 0.8 * 1.1 = 0.88 and jitter 2 * ((0.88 -
            // 0.8) * 50 + 1) = 10. At exactly 1.0, alpha is 0.96 and jitter 18.
            if ((double)p.frame < 1.1 && (double)p.frame > 0.9)
            {
                if ((double)p.frame > 1.0)
                {
                    alpha *= 1f + (1.1f - p.frame) * 2f;
                }
                else
                {
                    alpha *= 1f + (p.frame - 0.9f) * 2f;
                }
                jitter *= (alpha - 0.8f) * 50f + 1f;
            }
            // The central rune tile comes from flags % 18, so Init's random flags pick one of 18
            // tiles.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 154 + p.flags % 18, new Vector2(w * 1f, h) * size * 1f, rotation / 8f, 1f, 0.8f, 0.8f, alpha * this.hv.GetRandomFloat(0.95f, 1f), 0.65005f);
            // The rings use radii 150, 34 and 108 times 1.2, giving 180, 40.8 and 129.6. Each ring
            // turns with p.rotation. The outer rune ring offsets its tiles by i + flags + 1, so
            // neighbouring glyphs differ.
            for (int i = 0; i < 7; i++)
            {
                float angle = (float)i / 7f * 6.28318548f;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos((double)(p.rotation + angle)), (float)Math.Sin((double)(p.rotation + angle))) * 150f * radiusScale + this.hv.GetRandomVec2(-1f, 1f, -1f, 1f) * jitter, 0);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 52, new Vector2(w, h * 0.75f) * size * 1.5f, rotation + angle + 3.14159274f, 1f, 0.8f, 0.8f, alpha * this.hv.GetRandomFloat(0.95f, 1f), 0.65005f);
            }
            for (int i = 0; i < 7; i++)
            {
                float angle = (float)i / 7f * 6.28318548f;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos((double)(p.rotation + angle)), (float)Math.Sin((double)(p.rotation + angle))) * 34f * radiusScale + this.hv.GetRandomVec2(-1f, 1f, -1f, 1f) * jitter, 0);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 193, new Vector2(w * this.hv.GetRandomFloat(1.4f, 1.5f), h * 0.6f) * size * 1.5f, rotation + angle + 1.57079637f, 1f, 0.8f, 0.8f, alpha * this.hv.GetRandomFloat(0.95f, 1f), 0.65005f);
            }
            for (int i = 0; i < 7; i++)
            {
                float angle = (float)i / 7f * 6.28318548f;
                sLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos((double)(p.rotation + angle)), (float)Math.Sin((double)(p.rotation + angle))) * 108f * radiusScale + this.hv.GetRandomVec2(-1f, 1f, -1f, 1f) * jitter, 0);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 154 + (i + p.flags + 1) % 18, new Vector2(w * 1f, h) * size * 1.1f, (rotation + angle + 1.57079637f) / 4f, 1f, 0.8f, 0.8f, alpha * this.hv.GetRandomFloat(0.95f, 1f), 0.65005f);
            }
        }
    }
}
