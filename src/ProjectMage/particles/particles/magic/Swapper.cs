/*
 * Runs the swap spell as a particle. Init stores a target character index in p.face. Update keeps
 * the particle on the target's midpoint and cancels it if the caster is knocked into a hit
 * reaction. At the end of its three-unit life it tries to teleport the target to the caster's swap
 * destination. A successful swap plays swap animations on both characters, sets off a blast, and
 * confuses the target on the machine that handles that character, sending the buff over the
 * network. Draw renders three orbiting sprites that fade in, spin and collapse inward near the
 * end.
 */
using System;
using Bestiary.monsters;
using Common;

using ProjectMage.character;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.hit;
using ProjectMage.texturesheet;



namespace ProjectMage.particles.particles.magic
{
    public class Swapper : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj,
            float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 3;
            p.owner = owner;

            // target selection uses flags.
            p.face = flags;

            // When the particle has an owner, the owner overrides the caller's target: an active
            // AI's current target wins, otherwise the nearest candidate is searched. With no
            // owner, the flags value stays as the target index.
            if (p.owner > -1)
            {
                Character ownerChar = CharMgr.character[p.owner];
                if (ownerChar.charAI.active)
                {
                    p.face = ownerChar.charAI.targetIdx;
                }
                else
                {
                    p.face = FindNearestTarget(p);
                }
            }

            base.Init(p, loc, traj,
                size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // A negative target ends the particle before anything else runs.
            if (p.face < 0)
            {
                p.exists = false;
                return;
            }

            // fizz protection.
            if (p.owner > -1)
            {
                Character owner = CharMgr.character[p.owner];
                if (owner.monsterIdx > -1)
                {
                    MonsterDef omd = MonsterCatalog.monsterDef[owner.monsterIdx];
                    CharAnim oAnim = owner.anim;
                    String myAnim = oAnim.animName;
                    // Any of these hit or lift reactions on the caster cancels the spell, but the
                    // update still goes on to base.Update.
                    if (myAnim == "hit" || myAnim == "hoverhit" 
                            || myAnim == "fhit" || myAnim == "jhit"
                            || myAnim == "jlift")
                    {
                        p.exists = false;
                    }
                    if (p.exists)
                    {
                        // target still valid?
                        if (p.face > -1)
                        {
                            Character t = CharMgr.character[p.face];
                            if (t.monsterIdx > -1)
                            {
                                MonsterDef md = MonsterCatalog.monsterDef[t.monsterIdx];
                                // Follows the target on every update, placed half the monster box
                                // height above its loc.
                                p.loc = t.loc + new Vector2(0, md.boxHeight * -0.5f);

                                // Looks ahead by this step's frameTime, so the swap is tried on
                                // the update where frame would reach zero. The particle is then
                                // removed whether or not the swap succeeded.
                                if (p.frame - frameTime <= 0.0f)
                                {
                                    Vector2 dest = owner.update.swapDest;
                                    // The squared distance is compared against 1000 squared, which
                                    // avoids a square root. A destination more than 1000 units
                                    // from the caster falls back to the caster's own position.
                                    if ((dest - owner.loc).LengthSquared() > 1000.0f * 1000.0f)
                                        dest = owner.loc;
                                    // Both points must lie on the same collision layer; the target
                                    // is sampled 10 units above its loc.
                                    int destL = CharCols.GetLayer(t.loc + new Vector2(0, -10));
                                    int foundL = CharCols.GetLayer(dest);
                                    Boolean dLayerOk = true;
                                    if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 &&
                                        GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active].IsInRect(dest) == false)
                                        dLayerOk = false;
                                    // The swap is refused while the caster is dying or when the
                                    // target has a negative playerIdx, as well as when the
                                    // destination is outside an active arena.
                                    if (owner.dyingFrame > 0 || t.playerIdx < 0)
                                        dLayerOk = false;

                                    // Final gate: the layers match, none of the checks above
                                    // refused the swap, and there is no collision at the
                                    // destination.
                                    if (
                                    (destL == foundL) &&
                                    dLayerOk &&
                                    CharCols.TestCol(dest, false, 0) == false)
                                    {
                                        t.loc = dest;
                                        t.face = owner.face;
                                        t.anim.SetAnim("chairswap", false, true);
                                        owner.anim.SetAnim("swapburn", false, true);
                                        // The hover trajectory and hover target are reset at the
                                        // new location, so no hover motion from before the swap
                                        // carries over.
                                        t.state = 1;
                                        t.hoverTraj = Vector2.Zero;
                                        t.hoverTarg = t.loc;
                                        // Fills the shared hit values from the caster's monster;
                                        // the physical value then becomes the confusion amount
                                        // below.
                                        omd.gameMonster.PopulateHVals(HitManager.hVals, owner);
                                        BlastMgr.SetBlast(t.loc + new Vector2(0, md.boxHeight * -0.5f), 0.5f, 0.5f);

                                        // for dizzify effect.
                                        if (t.IsLocalPlayer() || (NetworkMgr.Instance.IsHost() && !t.IsPlayer()))
                                        {
                                            // Only the local player's own character, or a
                                            // non-player character on the host, gets the debuff.
                                            // The physical value is adjusted for the target and
                                            // truncated to an int, and the same amount goes into
                                            // both SetBuff and the network event.
                                            HitManager.hVals[HitManager.HVAL_PHYS] = 
                                                HitManager.GetAdjustedDamage(HitManager.hVals[HitManager.HVAL_PHYS], HitManager.HVAL_PHYS, t);
                                            t.buffs.SetBuff(character.buffs.CharBuffs.DEBUFF_CONFUSED, (int)HitManager.hVals[HitManager.HVAL_PHYS], 
                                                20f, 1f);

                                            NetworkEvents.OnSetBuff(t.ID, character.buffs.CharBuffs.DEBUFF_CONFUSED
                                                , (int)HitManager.hVals[HitManager.HVAL_PHYS]
                                                , 20f
                                                , 1f
                                                , -1, 0);
                                        }
                                    }
                                    p.exists = false;
                                }

                            }
                        }
                    }

                }
            }

            // Runs on every update that gets past the missing-target check, including the one
            // where the particle was just removed.
            base.Update(p, frameTime);


        }

        /// <summary>
        /// Every element uses the same particle list, 5.
        /// </summary>
        public override int GetList(int elem)
        {
            return 5;
        }

        public override void Draw(Particle p, float brite)
        {

            // Draws three sprites a third of a turn apart; adding frame to the angle makes the
            // ring turn as frame counts down.
            for (int i = 0; i < 3; ++i)
            {
                // 2pi/3
                // 360/3
                float angle = i / 3.0f * MathHelper.TwoPi
                        + p.frame;
                float rad = 1;
                if (p.frame < 0.5f)
                {
                    // Over the last half unit the ring collapses. The offset is scaled by rad
                    // twice, so the distance is 200 × rad²; for example, 50 units at frame 0.25.
                    rad = p.frame * 2;
                }
                Vector2 offset = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * rad;
                Vector2 drawLoc = ScrollManager.GetScreenLoc(p.loc + offset * rad * 200 );
                Vector2 depth = ScrollManager.cannedDepth[0] * new Vector2(1, 1);
                int subTex = 52;
                int subTexOutline = 193;
                
                // fade out time control.
                float occlude = 1.0f;
                // Fades in over the first quarter unit, from frame 3 to 2.75, and fades out over
                // the last quarter; at frame 2.9 alpha is (3 − 2.9) × 4 = 0.4.
                if (p.frame < 0.25f)
                {
                    occlude = p.frame * 4;
                }
                if (p.frame > 2.75f)
                {
                    occlude = (3 - p.frame) * 4;
                }
                // Each sprite is drawn twice with the same tint and alpha: the fill turned half a
                // turn, and the outline at the plain angle.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc,
                    subTex, depth,
                    angle + MathHelper.Pi, 1, 0.5f, 0.1f, occlude,
                    0.65005f);
                Textures.tex[ParticleManager.spritesTexIdx].Draw(drawLoc,
                    subTexOutline, depth,
                    angle, 1, 0.5f, 0.1f, occlude,
                    0.65005f);
            }
        }
    }

}
