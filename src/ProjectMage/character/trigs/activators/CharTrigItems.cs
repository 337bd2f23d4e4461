/*
 * Runs item and consumable effects for animation trigger IDs. TryTrigs switches on the trig number
 * and, per ID, spawns particles and sounds, consumes the item a player is using, and spawns or
 * updates a helper character. Other IDs post messages or start chaos gifts, bombs and haze phases.
 * Several cases read the player's equipment, either the selected tool or useItemIdx into invItem,
 * and pick an effect from the item's LootDef flags; later flag checks override earlier ones. State
 * changes are gated by ownership or network role, such as IsLocalPlayer or IsHost. Unlisted IDs
 * return false and handled ones return true.
 */
using System;

using Common;
using Cyrira.character.def;
using Bestiary.monsters;
using Chronicler.missions;
using Chronicler.dialog;
using LootHero.loot;
using LootHero.loot.types;
using ProjectMage.director;
using ProjectMage.gamestate;
using ProjectMage.gamestate.chaosgifts;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.particles;
using ProjectMage.particles.particles.debris;
using ProjectMage.player;
using ProjectMage.player.menu.levels;
using ProjectMage.character.buffs;
using ProjectMage.sfx;

namespace ProjectMage.character.trigs.activators
{
    public class CharTrigItems : CharTrigActivator
    {
        /// <summary>
        /// Shared by all instances; it supplies every random angle, speed, offset and coin toss in
        /// this class.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Only trigger 83 reads the face argument; every other case that needs a facing uses
        /// c.face.
        /// </summary>
        override public bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            switch (trig)
            {
                case 63:
                case 64:
                    {
                        // The glass marker is placed only while the network manager is searching
                        // for a faction lobby, an ally or an invasion; otherwise this trigger does
                        // nothing.
                        if(NetworkMgr.Instance.FindingLobbyAsFaction != PlayerFactions.Invalid || NetworkMgr.Instance.FindingAlly || NetworkMgr.Instance.FindingInvasion)
                        {
                            // Trigger 64 always uses type 2. Trigger 63 starts at 1 and may be
                            // replaced based on the local player's selected tool.
                            int glassType = 2;
                            if (trig == 63)
                            {
                                glassType = 1;
                                if (c.IsLocalPlayer())
                                {
                                    Player p = PlayerMgr.player[c.playerIdx];
                                    // The selected tool sits at TOOLS_IDX plus selTool in the
                                    // equipped slots; an empty slot leaves type 1.
                                    PlayerItem pitem = p.equipment.GetEquippedPlayerItem(PlayerEquipment.TOOLS_IDX + p.equipment.selTool);
                                    if (pitem != null)
                                    {
                                        // The flag checks run in sequence without else, so the
                                        // last matching flag wins: a tool with both 26 and 89
                                        // yields 11.
                                        LootDef ldef = LootCatalog.lootDef[pitem.lootIdx];
                                        if (ldef.HasFlag(26))
                                        {
                                            glassType = 0;
                                        }
                                        if (ldef.HasFlag(57))
                                        {
                                            glassType = 8;
                                        }
                                        if (ldef.HasFlag(32))
                                        {
                                            glassType = 4;
                                        }
                                        if (ldef.HasFlag(88))
                                        {
                                            glassType = 10;
                                        }
                                        if (ldef.HasFlag(89))
                                        {
                                            glassType = 11;
                                        }
                                    }
                                }
                            }
                            // Pass 0 scans particle list 1 and pass 1 scans list 4. Every existing
                            // type-85 particle is cleared, so only the new marker remains
                            // afterwards.
                            for (int ii = 0; ii < 2; ii++)
                            {
                                int pType = 4;
                                if (ii == 0)
                                {
                                    pType = 1;
                                }
                                for (int jj = 0; jj < ParticleManager.particleList[pType].totalParticles; jj++)
                                {
                                    if (ParticleManager.particleList[pType].particle[jj].exists && ParticleManager.particleList[pType].particle[jj].type == 85)
                                    {
                                        ParticleManager.particleList[pType].particle[jj].exists = false;
                                    }
                                }
                            }
                            float rot = 0f;
                            if (trig == 64)
                            {
                                // c.face * -2 + 1 maps face 0 to +1 and face 1 to -1, so the
                                // marker is turned a quarter turn one way or the other from
                                // rotation.
                                rot = rotation + (float)(Math.PI / 2f) * (c.face * -2 + 1);
                            }
                            int idx = ParticleManager.AddParticle(1, 85, location, new Vector2(), 0f, rot, 0, glassType, c.ID);
                            if (idx > -1)
                            {
                                // The marker is added to list 1, so its face is set there to match
                                // the character; the index is checked because AddParticle can
                                // return -1.
                                ParticleManager.particleList[1].particle[idx].face = c.face;
                            }
                        }
                        break;
                    }
                case 111:
                    {
                        int idx = -1;
                        // Finds the first existing character whose monster def is named healpot; a
                        // new one is spawned only when none is found.
                        for (int ii = 0; ii < CharMgr.character.Length; ii++)
                        {
                            if (CharMgr.character[ii].exists && MonsterCatalog.monsterDef[CharMgr.character[ii].monsterIdx].name == "healpot")
                            {
                                idx = ii;
                                break;
                            }
                        }
                        if (idx == -1)
                        {
                            idx = CharMgr.AddCharacter(location, c.face, "healpot");
                        }
                        // AddCharacter can return -1, in which case nothing further happens.
                        if (idx > -1)
                        {
                            Character healpot = CharMgr.character[idx];
                            healpot.loc = location;
                            // The Y is snapped to the ground found by probing from the trigger
                            // location offset by (0, -32).
                            healpot.loc.Y = CharCols.GetGround(healpot.loc + new Vector2(0f, -32));
                            healpot.anim.SetAnim("potout", true, true);
                            healpot.boss = true;
                            // Registration needs an active arena whose index is within the arena
                            // count; outside an arena the healpot is only marked as a boss.
                            if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && GameSessionMgr.gameSession.mapMgr.arenas.arena.Count > GameSessionMgr.gameSession.mapMgr.arenas.active)
                            {
                                MapArena marena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
                                bool found = false;
                                if (marena.boss != null && marena.boss.Count > 0)
                                {
                                    // Scans the arena's boss list so a reused healpot is not added
                                    // a second time.
                                    for (int ii = 0; ii < marena.boss.Count; ii++)
                                    {
                                        if (marena.boss[ii] == idx)
                                        {
                                            found = true;
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    marena.boss.Add(idx);
                                }
                            }
                        }
                        break;
                    }
                case 112:
                    {
                        int idx = -1;
                        for (int ii = 0; ii < CharMgr.character.Length; ii++)
                        {
                            if (CharMgr.character[ii].exists && MonsterCatalog.monsterDef[CharMgr.character[ii].monsterIdx].name == "healpot")
                            {
                                idx = ii;
                                break;
                            }
                        }
                        // Does nothing when no healpot exists; otherwise only its animation
                        // changes.
                        if (idx > -1)
                        {
                            Character healpot = CharMgr.character[idx];
                            healpot.anim.SetAnim("empty", true, true);
                        }
                        break;
                    }
                case 72:
                    {
                        for (int jj = 0; jj < 4; jj++)
                        {
                            // Four particles, each offset up to 30 units per axis and moving up to
                            // 40 units per axis.
                            ParticleManager.AddNormalParticle(44, location + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 30, Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 40, 1f, 0f, 0, 3, c.ID);
                        }
                        break;
                    }
                case 107:
                    {
                        ParticleManager.AddNormalParticle(44, location, Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 40, 1f, Rand.GetRandomFloat(0f, (float)Math.PI * 2f), 0, 7, c.ID);
                        break;
                    }
                case 83:
                    {
                        // Only the local player's client consumes the item and adds the gift.
                        if (c.IsLocalPlayer())
                        {
                            // Good is the default, and it also applies when no valid item is in
                            // use.
                            ChaosGiftType ctype = ChaosGiftType.Good;
                            if (c.playerIdx > -1)
                            {
                                Player p = c.GetPlayer();
                                int idx = p.equipment.useItemIdx;
                                // useItemIdx is range-checked against invItem, so a stale or -1
                                // index skips both the flag lookup and the consumption.
                                if (idx > -1 && idx < p.equipment.invItem.Count)
                                {
                                    PlayerItem pitem = p.equipment.invItem[idx];
                                    LootDef lDef = LootCatalog.lootDef[pitem.lootIdx];
                                    // The checks run in order without else, so surprise overrides
                                    // bad and bad overrides good; surprise picks Good or Evil on a
                                    // 50/50 coin toss.
                                    if (lDef.flags.Contains(LootConsumable.FLAG_CHAOSGIFT_GOOD))
                                    {
                                        ctype = ChaosGiftType.Good;
                                    }
                                    if (lDef.flags.Contains(LootConsumable.FLAG_CHAOSGIFT_BAD))
                                    {
                                        ctype = ChaosGiftType.Evil;
                                    }
                                    if (lDef.flags.Contains(LootConsumable.FLAG_CHAOSGIFT_SURPRISE))
                                    {
                                        ctype = Rand.CoinToss(0.5f) ? ChaosGiftType.Good : ChaosGiftType.Evil;
                                    }
                                    // One unit of the used item is removed before the gift is
                                    // added.
                                    p.equipment.RemoveItem(idx, 1);
                                }
                            }
                            // Uses the face argument, not c.face, and passes -1 as the last
                            // argument.
                            GameSessionMgr.gameSession.chaosGiftMgr.AddGift(location, face, ctype, -1);
                        }
                        break;
                    }
                case 87:
                    {
                        BlastMgr.SetBlast(location, 0.5f, 0.2f);
                        if (c.playerIdx > -1)
                        {
                            // Marks the player's stats as hazeburnt; non-player characters get
                            // only the blast and particles.
                            c.GetPlayer().stats.hazeburnt = true;
                        }
                        for (int ii = 0; ii < 32; ii++)
                        {
                            float rot = Rand.GetRandomFloat(0, (float)Math.PI * 2);
                            // Each particle starts at 1% of its velocity away from the centre:
                            // speed 500 puts it 5 units out.
                            Vector2 vel = new Vector2((float)Math.Cos(rot), (float)Math.Sin(rot)) * Rand.GetRandomFloat(100, 1000);
                            ParticleManager.AddNormalParticle(96, location + vel * 0.01f, vel, 0f, rot, 3, 0, c.ID);
                        }
                        break;
                    }
                case 80:
                    {
                        if (c.playerIdx > -1)
                        {
                            Player player = c.GetPlayer();
                            if (player.isLocal)
                            {
                                // The cast expects the menu level at screen 57 to be a
                                // LevelWriteMessage. Its word buffer and length are posted locally
                                // and also sent over the network for the current warp area.
                                LevelWriteMessage msg = (LevelWriteMessage)player.menu.GetLevelByScreen(57);
                                GameSessionMgr.gameSession.messagePostMgr.AddMessage(location, msg.wordLength, c.face, 1, msg.wordBuffer);
                                NetworkMgr.Instance.PostTemporaryMessage(GameSessionMgr.gameSession.worldWarpArea, msg.wordLength, msg.wordBuffer, location);
                            }
                        }
                        else
                        {
                            // Non-player characters post an empty message with no word buffer.
                            GameSessionMgr.gameSession.messagePostMgr.AddMessage(location, 0, c.face, 1, null);
                        }
                        break;
                    }
                case 85:
                    {
                        // Posts an empty message like the non-player branch of trigger 80, but
                        // with 2 instead of 1 as the fourth argument.
                        GameSessionMgr.gameSession.messagePostMgr.AddMessage(location, 0, c.face, 2, null);
                        break;
                    }
                case 81:
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "chaosgood", location, false, -1);
                        // Triggers 81 and 82 differ only in the sound and in the gift type passed
                        // to MakeBomb.
                        ChaosGiftBit.MakeBomb(location, ChaosGiftType.Good, c.ID);
                        break;
                    }
                case 82:
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "chaosbad", location, false, -1);
                        ChaosGiftBit.MakeBomb(location, ChaosGiftType.Evil, c.ID);
                        break;
                    }
                case 84:
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "chaosgift", location, false, -1);
                        Sound.PlaySnd(Sound.sfxIdx, "pickup", location, false, -1);
                        for (int ii = 0; ii < 16; ii++)
                        {
                            // Sixteen particles start in a narrow band around the location and
                            // move with vertical velocity between -1500 and 0.
                            ParticleManager.AddNormalParticle(96, location + Rand.GetRandomVec2(-20, 20, -5, 0), Rand.GetRandomVec2(-10, 10, -1500, 0), 0f, 0f, 2, 0, c.ID);
                        }
                        if (c.playerIdx > -1)
                        {
                            int iterations = 1;
                            // Runs a single pass. gear_up1 is granted only when it exists in the
                            // catalog and the tier adjustor reports that upgrade drops need
                            // splitting.
                            for (int ii = 0; ii < iterations; ii++)
                            {
                                int gearIdx = LootCatalog.GetLootIdxOrNegative("gear_up1");
                                if (gearIdx > -1 && GameSessionMgr.gameSession.missionTierAdjustor.NeedsSplitUpgradeItemDrops(gearIdx))
                                {
                                    Mission m = GameSessionMgr.gameSession.activeMission > -1 ? MissionCatalog.mission[GameSessionMgr.gameSession.activeMission] : null;
                                    // With an active mission, the mission drives the adjustment;
                                    // without one, c is passed instead, so exactly one of the two
                                    // is non-null.
                                    int actualIdx = GameSessionMgr.gameSession.missionTierAdjustor.AdjustUpgradeItem(gearIdx, m, m == null ? c : null, false, false, true, -1, null);
                                    // The player receives the adjusted item index, not gear_up1
                                    // itself.
                                    c.GetPlayer().AddItem(actualIdx, 1);
                                }
                            }
                        }
                        break;
                    }
                case 86:
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "chaosgift", location, false, -1);
                        Sound.PlaySnd(Sound.sfxIdx, "skullshort", location, false, -1);
                        for (int ii = 0; ii < 16; ii++)
                        {
                            ParticleManager.AddNormalParticle(96, location + Rand.GetRandomVec2(-20, 20, -5, 0), Rand.GetRandomVec2(-10, 10, -1500, 0), 0f, 0f, 2, 1, c.ID);
                        }
                        // Only the host starts the chaos haze phase, with 60 as its duration
                        // argument; every client still gets the sounds and particles.
                        if (NetworkMgr.Instance.IsHost())
                        {
                            GameSessionMgr.gameSession.SetHazePhase(GameSession.HazePhaseMode.Chaos, 60f);
                        }
                        break;
                    }
                case 71:
                    {
                        // c.face is passed as the particle variant, so the effect differs with the
                        // facing.
                        ParticleManager.AddBackNormalParticle(95, location, new Vector2(), 0f, 0f, 0, c.face, c.ID);
                        if (c.playerIdx > -1)
                        {
                            Player player = c.GetPlayer();
                            int lootIdx = player.equipment.useItemIdx;
                            if (lootIdx > -1 && lootIdx < player.equipment.invItem.Count)
                            {
                                PlayerItem pitem = player.equipment.invItem[lootIdx];
                                LootDef lDef = LootCatalog.lootDef[pitem.lootIdx];
                                // One unit of the used item is removed. The debuff then goes to
                                // every active player in slots 0 to 6, the user included, with 120
                                // as its duration.
                                player.equipment.RemoveItem(lootIdx, 1);
                                for (int ii = 0; ii < 7; ii++)
                                {
                                    Player p = PlayerMgr.player[ii];
                                    if (p.active)
                                    {
                                        CharBuff.ApplyCenserDebuff(p.GetCharacter(), 120f);
                                    }
                                }
                            }
                        }
                        break;
                    }
                case 73:
                case 74:
                case 108:
                    {
                        // Trigger 73 gives type 5, trigger 108 gives type 9, and trigger 74 keeps
                        // 6.
                        int type = 6;
                        if (trig == 73)
                        {
                            type = 5;
                        }
                        else if(trig == 108)
                        {
                            type = 9;
                        }
                        for (int ii = 0; ii < 2; ii++)
                        {
                            // Two refracted particles at rotations 0 and π, with 94 and 95 as the
                            // sixth argument.
                            ParticleManager.AddRefractParticle(87, location, new Vector2(), 1f, (float)Math.PI * (float)ii, 94 + ii, type, c.ID);
                        }
                        for (int jj = 0; jj < 25; jj++)
                        {
                            float targRot = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                            // r in 0 to 100 sets both the spawn offset (r × 0.1, up to 10 units)
                            // and the outward speed (r × 10, up to 1000), so particles that start
                            // farther out also move faster.
                            float r = Rand.GetRandomFloat(0, 100f);
                            ParticleManager.AddRefractParticle(87, location + new Vector2((float)Math.Cos(targRot), (float)Math.Sin(targRot)) * r * 0.1f, new Vector2((float)Math.Cos(targRot), (float)Math.Sin(targRot)) * r * 10f, 1f, targRot, Rand.GetRandomInt(120, 123), type, c.ID);
                        }
                        break;
                    }
                case 69:
                    {
                        // Players and NPCs take separate paths; a character that is neither gets
                        // no effect.
                        if (c.playerIdx > -1)
                        {
                            Player p = c.GetPlayer();
                            if (p.equipment.useItemIdx > -1)
                            {
                                int idx = p.equipment.useItemIdx;
                                // Same range check as the other consumables; an out-of-range index
                                // produces no effect.
                                if (idx > -1 && idx < p.equipment.invItem.Count)
                                {
                                    PlayerItem pitem = p.equipment.invItem[idx];
                                    LootDef lDef = LootCatalog.lootDef[pitem.lootIdx];
                                    // The burst runs once per flag on the used item, so an item
                                    // with three flags plays three bursts. Each flag equal to
                                    // FLAG_RESTORE_REVIVE gives the revive look and any other flag
                                    // gives the sand look.
                                    foreach (int flag in lDef.flags)
                                    {
                                        if (flag == LootConsumable.FLAG_RESTORE_REVIVE)
                                        {
                                            BlastMgr.SetBlast(location, 1f, 0.5f);
                                            Sound.PlaySnd(Sound.sfxIdx, "retrieve", location, false, -1);
                                            for (int ii = 0; ii < 16; ii++)
                                            {
                                                float theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                                ParticleManager.AddAdditiveParticle(61, location, new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 5000), 1f, theta, 0, 7, c.ID);
                                                theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                                ParticleManager.AddRefractParticle(61, location, new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 5000), 1f, theta, 0, 8, c.ID);
                                            }
                                        }
                                        else
                                        {
                                            // The sand look uses a weaker blast and spawns its 32
                                            // particles up to 100 units out, moving at 500 to 700.
                                            BlastMgr.SetBlast(location, 1f, 0.1f);
                                            Sound.PlaySnd(Sound.sfxIdx, "sand", location, false, -1);
                                            for (int ii = 0; ii < 16; ii++)
                                            {
                                                float theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                                ParticleManager.AddBackRefractParticle(6, location + new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(0, 100), new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 700), 1f, theta, 0, 0, c.ID);
                                                theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                                ParticleManager.AddAdditiveParticle(6, location + new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(0, 100), new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 700), 1f, theta, 0, 2, c.ID);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (c.npcIdx > -1)
                        {
                            BlastMgr.SetBlast(location, 1f, 0.5f);
                            Sound.PlaySnd(Sound.sfxIdx, "retrieve", location, false, -1);
                            for (int ii = 0; ii < 16; ii++)
                            {
                                float theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                ParticleManager.AddAdditiveParticle(61, location, new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 5000), 1f, theta, 0, 7, c.ID);
                                theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                ParticleManager.AddRefractParticle(61, location, new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 5000), 1f, theta, 0, 8, c.ID);
                            }
                            // An NPC always gets the revive look, and its dialog entry has
                            // needsUseShard and hazeburnt cleared.
                            DialogMgr.npcDialog[c.npcIdx].needsUseShard = false;
                            DialogMgr.npcDialog[c.npcIdx].hazeburnt = false;
                        }
                        break;
                    }
                case 70:
                case 91:
                    {
                        bool presetAsLong = false;
                        // presetAsLong holds only when c is anchored to a character whose monster
                        // def has type 3 and flag 5 or 7; the null check guards Contains.
                        if (c.grabAnchor > -1)
                        {
                            Character grabChar = CharMgr.character[c.grabAnchor];
                            MonsterDef gMonster = MonsterCatalog.monsterDef[grabChar.monsterIdx];
                            if (gMonster.flags != null && gMonster.type == 3)
                            {
                                if (gMonster.flags.Contains(5) || gMonster.flags.Contains(7))
                                {
                                    presetAsLong = true;
                                }
                            }
                        }
                        // The central particle uses variant 24 for the long preset and 14
                        // otherwise.
                        ParticleManager.AddAdditiveParticle(61, location, new Vector2(), 0f, 0f, 0, presetAsLong ? 24 : 14, c.ID);
                        for (int ii = 0; ii < 4; ii++)
                        {
                            ParticleManager.AddRefractParticle(61, location, new Vector2(), 0f, ii / 4f * (float)Math.PI * 2 + Rand.GetRandomFloat(-0.5f, 0.5f), 0, presetAsLong ? 12 : 12, c.ID);
                        }
                        // Trigger 91 gives the small version with 16 refracted particles. Trigger
                        // 70 gives the large one with two additive particles per pass over 32
                        // passes, 64 in all.
                        int parts = 32;
                        if (trig == 91)
                        {
                            // Blast and quake strength are 0.1 here, against 1 for trigger 70.
                            BlastMgr.SetBlast(location, 0.1f, 0.5f);
                            QuakeManager.SetQuake(0.1f, location);
                            Sound.PlaySnd(Sound.sfxIdx, "lilcheckpoint", location, false, -1);
                            for (int ii = 0; ii < 16; ii++)
                            {
                                float theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                ParticleManager.AddRefractParticle(61, location, new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 2000), 1f, theta, 0, presetAsLong ? 13 : 13, c.ID);
                            }
                        }
                        else
                        {
                            BlastMgr.SetBlast(location, 1f, 0.5f);
                            QuakeManager.SetQuake(1f, location);
                            Sound.PlaySnd(Sound.sfxIdx, "checkpoint", location, false, -1);
                            for (int ii = 0; ii < parts; ii++)
                            {
                                float theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                // The long preset shifts both additive variants by 10, from 9 and
                                // 10 to 19 and 20.
                                ParticleManager.AddAdditiveParticle(61, location, new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 1500), 1f, theta, 0, presetAsLong ? 19 : 9, c.ID);
                                theta = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                                ParticleManager.AddAdditiveParticle(61, location, new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta)) * Rand.GetRandomFloat(500, 5000), 1f, theta, 0, presetAsLong ? 20 : 10, c.ID);
                            }
                        }
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }
            return true;
        }
    }
}
