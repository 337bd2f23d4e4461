/*
 * Short-lived harvesting and prop effects in one particle class switched on p.aux: mining dust and
 * debris, plant bits, incense and burner flames, smoke puffs, and a floating message sprite. Init
 * sets a default frame, spin and random image, then each aux overrides the frame, size and image.
 * Update ages the particle, removes it once frame reaches zero and applies per-aux forces, and
 * Draw builds color, alpha and scale from frame. Censer smoke reads the owner character's player
 * equipment on every draw, so its tint follows the item currently selected for use.
 */
using System;
using System.Linq;
using Common;
using ProjectMage.texturesheet;
using ProjectMage.gamestate;
using ProjectMage.sfx;
using ProjectMage.character;
using ProjectMage.player;
using LootHero.loot;

namespace ProjectMage.particles.particles.items
{
    public class HarvestBit : BaseParticle
    {
        public const int AUX_MINE_DUST = 0;
        public const int AUX_MINE_CRASH = 1;
        public const int AUX_PLANT = 2;
        public const int AUX_INCENSE = 3;
        public const int AUX_BURNER = 4;
        public const int AUX_BURNER_SMOKE = 5;
        public const int AUX_MESSAGE = 6;
        public const int AUX_CENSER_SMOKE = 7;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            // These defaults serve the debris roles (dust, crash, plant), which live 0.4 to 0.8.
            // The smoke, flame and message roles replace frame with values of 1 or more.
            p.frame = hv.GetRandomFloat(.4f, .8f);
            p.rDir = hv.GetRandomFloat(-1f, 1f);

            switch (p.aux)
            {
                case AUX_MINE_DUST:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
                case AUX_MINE_CRASH:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
                case AUX_PLANT:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
                case AUX_INCENSE:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    // Frame starts above 1 while Draw hides these roles until frame drops to 1.
                    // The extra 0 to 0.4 therefore acts as a random delay before the incense
                    // appears.
                    p.frame = hv.GetRandomFloat(1f, 1.4f);
                    p.size = hv.GetRandomFloat(.5f, 1f);
                    break;
                case AUX_BURNER:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.frame = hv.GetRandomFloat(1f, 1.1f);
                    p.size = hv.GetRandomFloat(.5f, 1f);
                    break;
                case AUX_BURNER_SMOKE:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.frame = hv.GetRandomFloat(1f, 1.1f);
                    p.size = hv.GetRandomFloat(.15f, .25f);
                    break;
                case AUX_CENSER_SMOKE:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    // Starting at exactly 1 means censer smoke is visible from its first draw.
                    p.frame = 1f;
                    p.size = hv.GetRandomFloat(.25f, .35f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    break;
                case AUX_MESSAGE:
                    // The message lives 2 units of frame. Draw unfolds it over the first unit and
                    // fades it with frame after that.
                    p.frame = 2f;
                    p.size = hv.GetRandomFloat(.5f, 1f);
                    p.rotation = hv.GetRandomFloat(-.15f, .15f);
                    // Draw flips the sprite when face is 0.
                    p.face = hv.GetRandomInt(0, 2);
                    p.flags = 149;
                    p.rDir = 0f;                    
                    break;
            }
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            // Saved before TrimFrame and the decrement so the debris branch can spot crossings of
            // multiples of 0.1.
            float oldFrame = p.frame;
            TrimFrame(p, frameTime);

            p.rotation += p.rDir * frameTime;
            p.loc += p.traj * frameTime;
            p.frame -= frameTime;

            // Dead particles return here and skip the per-aux forces.
            if (p.frame <= 0f)
            {
                p.exists = false;
                return;
            }
            switch (p.aux)
            {
                case AUX_INCENSE:
                    // Subtracting from Y pushes upward, so incense and burner flames rise with an
                    // acceleration of 50 per unit of frameTime.
                    p.traj.Y -= frameTime * 50f;
                    break;
                case AUX_BURNER:
                    p.traj.Y -= frameTime * 50f;
                    break;
                case AUX_BURNER_SMOKE:
                    // Burner smoke rises faster, at 140, and drifts toward +X at 10. Censer smoke
                    // below rises faster still, at 240.
                    p.traj.Y -= frameTime * 140f;
                    p.traj.X += frameTime * 10f;
                    break;
                case AUX_CENSER_SMOKE:
                    p.traj.Y -= frameTime * 240f;
                    p.traj.X += frameTime * 10f;
                    break;
                // The message keeps its launch velocity unchanged.
                case AUX_MESSAGE:
                    break;
                // Debris (dust, crash, plant) drops to 70% speed each time frame crosses a
                // multiple of 0.1. For example, going from 0.61 to 0.59 gives 6 versus 5. Gravity
                // then adds 400 downward.
                default:
                    if ((int)(p.frame * 10) != (int)(oldFrame * 10))
                    {
                        p.traj *= .7f;
                    }
                    p.traj.Y += 400f * frameTime;
                    break;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float r = 1f;
            float g = 1f;
            float b = 1f;
            // The default alpha is frame * 2, which stays under 1.6 for debris that starts below
            // 0.8.
            float alpha = p.frame * 2f;
            float sizeX = 1f;
            float sizeY = 1f;
            float normCoeff = p.size;
            float rand = 0f;

            switch (p.aux)
            {
                case AUX_BURNER:
                    // Hidden while frame is above 1. After that, alpha climbs from 0 at frame 1 to
                    // 0.5 at frame 0.5 and falls back to 0, peaking at 0.35 after the 0.7 factor.
                    if (p.frame > 1f)
                    {
                        return;
                    }
                    if (p.frame > .5f)
                    {
                        alpha = 1f - p.frame;
                    }
                    else
                    {
                        alpha = p.frame;
                    }

                    
                    r = .1f;
                    g = .45f;
                    b = .45f;

                    alpha *= .7f;
                    break;
                

                case AUX_BURNER_SMOKE:
                    // Same delay and triangle fade as burner flames, with a violet tint.
                    if (p.frame > 1f)
                    {
                        return;
                    }
                    if (p.frame > .5f)
                    {
                        alpha = 1f - p.frame;
                    }
                    else
                    {
                        alpha = p.frame;
                    }


                    r = .4f;
                    g = .1f;
                    b = 1f;

                    alpha *= .7f;
                    break;


                case AUX_CENSER_SMOKE:
                    // Same delay and triangle fade, starting from a 0.7 gray.
                    if (p.frame > 1f)
                    {
                        return;
                    }
                    if (p.frame > .5f)
                    {
                        alpha = 1f - p.frame;
                    }
                    else
                    {
                        alpha = p.frame;
                    }

                    r = .7f;
                    g = .7f;
                    b = .7f;


                    // The tint comes from the owner's equipped use item. Each step stops quietly
                    // if the owner is -1, the character has no player, the index is outside
                    // invItem, or the item has no loot entry. The first flag that matches, checked
                    // in the order 66, 69, 67, 77, picks the tint; if none match, the gray stays.
                    if (p.owner > -1)
                    {
                        Character character = CharMgr.character[p.owner];
                        if (character.playerIdx > -1)
                        {
                            Player player = character.GetPlayer();
                            int itemIdx = player.equipment.useItemIdx;
                            if (itemIdx > -1 && itemIdx < player.equipment.invItem.Count)
                            {
                                PlayerItem item = player.equipment.invItem[itemIdx];
                                if (item.lootIdx > -1)
                                {
                                    LootDef loot = LootHero.loot.LootCatalog.lootDef[item.lootIdx];
                                    if (loot.HasFlag(66))
                                    {
                                        r = 1f;
                                        g = .5f;
                                        b = .5f;
                                    }
                                    else if (loot.HasFlag(69))
                                    {
                                        r = .5f;
                                        g = 1f;
                                        b = .5f;
                                    }
                                    else if (loot.HasFlag(67))
                                    {
                                        r = 1f;
                                        g = .9f;
                                        b = .5f;
                                    }
                                    else if (loot.HasFlag(77))
                                    {
                                        r = .5f;
                                        g = .6f;
                                        b = 1f;
                                    }
                                    
                                }
                            }
                        }
                    }


                    alpha *= .7f;
                    // Width grows from 1 at frame 1 to 2 at frame 0 as the smoke spreads.
                    sizeX += 1f - p.frame;
                    break;
                case AUX_INCENSE:
                    // Same delay and triangle fade with a light gray tint.
                    if (p.frame > 1f)
                    {
                        return;
                    }
                    if (p.frame > .5f)
                    {
                        alpha = 1f - p.frame;
                    }
                    else
                    {
                        alpha = p.frame;
                    }

                    r = .65f;
                    g = .65f;
                    b = .65f;

                    alpha *= .7f;
                    break;
                case AUX_MINE_DUST:
                    // Dust starts smaller than p.size and grows: at frame 0.8 the coefficient is
                    // size - 0.3, and at 0.3 it is size + 0.2. Width shrinks from 1.36 toward 0.8
                    // as the dust ages, and alpha is capped at 0.5.
                    normCoeff += .5f - p.frame;
                    sizeY = .8f;
                    sizeX = .8f + p.frame * .7f;
                    if (alpha > .5f)
                    {
                        alpha = .5f;
                    }
                    break;
                case AUX_MINE_CRASH:
                    // Crash bits use the same growth but a small fixed 0.3 by 0.2 shape.
                    normCoeff += .5f - p.frame;
                    sizeY = .2f;
                    sizeX = .3f;
                    break;
                case AUX_PLANT:
                    r = .4f;
                    g = .6f;
                    b = .3f;
                    sizeX = .5f;
                    sizeY = .5f;
                    break;
                case AUX_MESSAGE:
                    // rand is 2 - frame, capped at 1, so the message unfolds over its first unit
                    // of frame. For example, frame 1.5 gives height 0.5 and width 0.75. From frame
                    // 1 on it stays 1 by 1 while alpha follows frame down.
                    rand = 2f - p.frame;
                    if (rand > 1f)
                    {
                        rand = 1f;
                    }
                    sizeY = rand;
                    alpha = p.frame;
                    sizeX = .5f + rand/2f;
                    // Flipped messages draw and return here, so they skip the shared Draw call and
                    // base.Draw. The early returns for hidden smoke skip base.Draw as well.
                    if (p.face == 0)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(Common.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                            new Vector2(sizeX, sizeY) * normCoeff * Common.ScrollManager.cannedDepth[0], p.rotation, r, g, b, alpha);
                        return;
                    }
                    break;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                new Vector2(sizeX, sizeY) * normCoeff * Common.ScrollManager.cannedDepth[0], p.rotation, r, g, b, alpha);
            base.Draw(p, brite);
        }
    }
}
