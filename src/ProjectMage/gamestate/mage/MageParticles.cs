/*
 * Emits the particle effects for one mage: a steady body effect and hints that lead the player
 * toward it. Both update methods take the previous and current frame values and emit only when a
 * counter crosses a step boundary, so output follows elapsed frames rather than call count. Hints
 * point from the scroll position toward the mage, with the offset clamped to an 800 by 400 box. A
 * countdown in the mage's megaHintFrame adds a denser burst and a directional signal sound.
 */
using Common;
using Bestiary.monsters;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.sfx;

namespace ProjectMage.gamestate.mage
{
    class MageParticles
    {

        static Rand Rand = new Rand();

        /// <summary>
        /// The owning mage; its flags, cycle counters and megaHintFrame drive the hint rules.
        /// </summary>
        Mage mage;
        public MageParticles(Mage mage)
        {
            this.mage = mage;
        }
        public void UpdateBaseParticles(float pDrawFrame, float drawFrame, Character character, MonsterDef mageDef)
        {
            // Emits once per quarter unit of drawFrame: 0.24 to 0.26 gives 0 and 1, so particles
            // are added.
            if ((int)(pDrawFrame * 4) != (int)(drawFrame * 4))
            {
                Vector2 realLoc = ScrollManager.GetScreenLoc(character.loc, 0);
                if (realLoc.X > -mageDef.boxWidth && realLoc.X < ScrollManager.screenSize.X + mageDef.boxWidth && realLoc.Y > 0 && realLoc.Y < ScrollManager.screenSize.Y)
                {
                    ProjectMage.particles.ParticleManager.AddSubtractiveParticle(29, character.loc, Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f, mageDef.shadowWidth * 0.01f, 0f, 0, 0, character.ID);
                    ProjectMage.particles.ParticleManager.AddBackSubtractiveParticle(29, character.loc, Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f, mageDef.shadowWidth * 0.001f, 0f, 0, 0, character.ID);
                }
            }
        }

        public void UpdateHintEffects(Character character, MonsterDef mageDef, float frame, float pFrame, float frameTime)
        {
            // No hints for optional mages, or while haze charge is under the tracking threshold.
            if (mage.optional || GameSessionMgr.gameSession.hazeburntMgr.hazeCharge < GameSessionMgr.gameSession.hazeburntMgr.chargeToTrack)
            {
                return;
            }
            // While roamingMageHintFrame is positive these checks are skipped. Afterwards an
            // invisible mage hints only outside a switch mission, on the host or in remote co-op,
            // from halfway through its cycles, and only if no other invisible mage with a live
            // character is on a later cycle.
            if (mage.missionInvisible && GameSessionMgr.gameSession.roamingMageHintFrame <= 0)
            {
                if (GameSessionMgr.gameSession.switchMissionParentIdx > -1 ||
                    (!NetworkMgr.Instance.IsHost() && !NetworkMgr.Instance.IsRemoteCoopMode()) ||
                    mage.cycle < mage.totalCycles / 2)    
                {
                    return;
                }

                for (int i = 0; i < GameSessionMgr.gameSession.mageMgr.mage.Length; i++)
                {
                    Mage checkActive = GameSessionMgr.gameSession.mageMgr.mage[i];
                    if (checkActive != mage && checkActive.missionInvisible && checkActive.charIdx > -1)
                    {
                        Character activeCharacter = CharMgr.character[checkActive.charIdx];
                        if (activeCharacter.mageIdx > -1 && activeCharacter.exists && checkActive.cycle > mage.cycle)
                        {
                            return;
                        }
                    }
                }
            }
            
            // Emits a mega hint at each 1/60 step of the countdown, or each 1/30 step below 0.5.
            // Crossing 0.95 plays the signal 100 units from the scroll position toward the mage.
            if (mage.megaHintFrame > 0)
            {
                float lastFrameCount = mage.megaHintFrame;
                mage.megaHintFrame -= frameTime;
                float framesPerSecond = 60;
                if (mage.megaHintFrame < 0.5f)
                {
                    framesPerSecond = 30;
                }
                if ((int)(lastFrameCount * framesPerSecond) != (int)(mage.megaHintFrame * framesPerSecond))
                {
                    CreateMegaHint(character, mageDef);
                }
                if (lastFrameCount > 0.95f && mage.megaHintFrame <= 0.95f)
                {
                    Vector2 scroll = ScrollManager.scroll;
                    Vector2 directionVec = (character.loc + new Vector2(0, -mageDef.shadowHeight * 0.5f)) - scroll;
                    directionVec.Normalize();
                    Sound.PlaySnd(Sound.sfxIdx, "magesignal", ScrollManager.scroll + directionVec * 100, false, -1);
                }
            }

            // Every fifth of a frame unit, the scroll-to-mage offset is clamped into the box by
            // uniform scaling, so (1600, 200) becomes (800, 100) and keeps its direction.
            if ((int)(pFrame * 5) != (int)(frame * 5))
            {

                Vector2 scroll = ScrollManager.scroll;
                Vector2 directionVec = (character.loc + new Vector2(0, -mageDef.boxHeight * 0.5f)) - scroll;
                Vector2 scalar = directionVec;
                float maxX = 800;
                float maxY = 400;
                if (scalar.X > maxX)
                {
                    scalar *= maxX / scalar.X;
                }
                if (scalar.X < -maxX)
                {
                    scalar *= -maxX / scalar.X;
                }

                if (scalar.Y > maxY)
                {
                    scalar *= maxY / scalar.Y;
                }

                if (scalar.Y < -maxY)
                {
                    scalar *= -maxY / scalar.Y;
                }

                int elem = mageDef.gameMonster.GetElem(character);
                Vector2 outsideLoc = Rand.GetRandomVec2(character.loc.X - mageDef.shadowWidth * 0.5f, character.loc.X + mageDef.shadowWidth * 0.5f,
                                                        character.loc.Y - mageDef.shadowHeight, character.loc.Y);
                Vector2 topLeftScreenReal = ScrollManager.GetRealLoc(default(Vector2), 0);
                Vector2 botRightScreenReal = ScrollManager.GetRealLoc(ScrollManager.screenSize, 0);

                // When the mage's body box overlaps the screen in world space, three particles
                // spawn inside that box.
                if (character.loc.X - mageDef.shadowWidth * 0.5f < botRightScreenReal.X && character.loc.Y - mageDef.shadowHeight < botRightScreenReal.Y
                    && character.loc.X + mageDef.shadowWidth * 0.5f > topLeftScreenReal.X && character.loc.Y > topLeftScreenReal.Y)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        ParticleManager.particleList[7].AddParticle(41, Rand.GetRandomVec2(character.loc.X - mageDef.shadowWidth * 0.5f, character.loc.X + mageDef.shadowWidth * 0.5f,
                                                        character.loc.Y - mageDef.shadowHeight, character.loc.Y), default(Vector2), 1f, 0f, 0, k, mage.charIdx);
                    }
                }
                // A mage outside the box around the scroll position gets extra refract particles
                // at the edge in its direction, and outsideLoc moves to that edge point.
                if (!(directionVec.X > -maxX && directionVec.X < maxX && directionVec.Y > -maxY && directionVec.Y < maxY))
                {
                    if ((int)(GameSessionMgr.gameSession.mapMgr.map.delta * 0.6f) % 3 == 0)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            Vector2 subBaseVec = scalar;

                            subBaseVec *= Rand.GetRandomFloat(0.5f, 1f);


                            subBaseVec += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 50;
                            ParticleManager.AddRefractParticle(41, ScrollManager.scroll + subBaseVec, subBaseVec * Rand.GetRandomFloat(0.25f, 0.4f), 1f, 0f, 0, 10 + k % 2, mage.charIdx);

                        }
                    }

                    scalar *= Rand.GetRandomFloat(0.8f, 1.5f);
                    scalar += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 50;
                    outsideLoc = ScrollManager.scroll + scalar;
                    ParticleManager.AddRefractParticle(25, outsideLoc, default(Vector2), 1f, 0f, 0, 100, mage.charIdx);
                }

                // The last hint particle goes to the list particle 25 uses for the mage's element,
                // either on the body or at the edge.
                int particleList = ParticleCatalog.particle[25].GetList(elem);
                ParticleManager.particleList[particleList].AddParticle(25, outsideLoc, default(Vector2), 1f, 0f, 0, elem, mage.charIdx);
            }
        }

        /// <summary>
        /// Places two refract particles between the scroll position and the clamped direction, with
        /// velocity two to three times the offset so they burst outward.
        /// </summary>
        private void CreateMegaHint(Character character, MonsterDef mageDef)
        {
            Vector2 scroll = ScrollManager.scroll;
            Vector2 directionVec = (character.loc + new Vector2(0, -mageDef.shadowHeight * 0.5f)) - scroll;

            for (int i = 0; i < 2; i++)
            {
                Vector2 scalar = directionVec;
                float maxX = 800;
                float maxY = 400;
                if (scalar.X > maxX)
                {
                    scalar *= maxX / scalar.X;
                }
                if (scalar.X < -maxX)
                {
                    scalar *= -maxX / scalar.X;
                }

                if (scalar.Y > maxY)
                {
                    scalar *= maxY / scalar.Y;
                }

                if (scalar.Y < -maxY)
                {
                    scalar *= -maxY / scalar.Y;
                }

                scalar *= Rand.GetRandomFloat(0.1f, 1f);
                scalar += Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 50;
                Vector2 outsideLoc = scroll + scalar;
                ParticleManager.AddRefractParticle(41, outsideLoc, scalar * Rand.GetRandomFloat(2f, 3f), 1f, 0f, 0, 8 + i, mage.charIdx);
            }
        }
    }
}
