/*
 * Handles the ranged and thrown animation triggers for a character: tool throws and revive
 * effects, boss impact bursts, channel powder, weapon projectiles with their cooldown and ammo
 * use, multi-shot and lobbed magic, and thrown potions. TryTrigs switches on the trigger number,
 * returns true when it handles one, and returns false otherwise. Projectiles spawn only where the
 * shooter has authority: a monster on the host, and a player on its own machine. Each spawn is
 * mirrored through NetworkEvents.OnAddParticle. Several cases first wrap part.drawRotation into
 * [-pi, pi] and build the launch direction from it, reversed when the character faces left.
 */
using System;
using System.Linq;
using Common;
using Cyrira.character;
using Cyrira.character.def;
using Cyrira.character.script;
using Cyrira.character.draw;
using ProjectMage.player;
using ProjectMage.particles;
using Bestiary.monsters;
using LootHero.loot;
using LootHero.loot.types;
using Bestiary.monsters.types;
using ProjectMage.particles.particles.ranged;
using ProjectMage.gamestate;
using ProjectMage.map;

namespace ProjectMage.character.trigs.activators
{
    public class CharTrigRanged : CharTrigActivator
    {
        /// <summary>
        /// Per-instance random source for burst directions and the ammo-saving roll.
        /// </summary>
        Rand Rand = new Rand();

        public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Cyrira.character.def.Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            float speed;
            int dir;

            switch (trig)
            {
                case 9:
                    // Trigger 9 acts only for a local player. Its meaning depends on the current
                    // animation: revive, blue ritual, or throwing the selected tool.
                    if(c.IsLocalPlayer())
                    {
                        Player player = PlayerMgr.player[c.playerIdx];
                        if (c.anim.animName == "revive")
                        {
                            // Effect 63 is drawn locally and mirrored to the network with 5 as the
                            // list argument.
                            ParticleManager.AddAdditiveParticle(63, location, Vector2.Zero, 1f, 0f, 0, 0, c.ID);
                            NetworkEvents.OnAddParticle(5, 63, location, Vector2.Zero, 1f, 0f, 0, 0, c.ID);
                            // In co-op the reviver takes on the partner's hazeburnt state, and
                            // then the partner is revived.
                            if (PlayerMgr.IsLocalOrRemoteCoopMode())
                            {
                                Player otherPlayer = PlayerMgr.GetOtherPlayer(player);
                                if (player.ID != otherPlayer.ID)
                                {
                                    Character otherCharacter = otherPlayer.GetCharacter();
                                    if (otherCharacter != null)
                                    {
                                        if( otherCharacter.GetPlayer().stats.hazeburnt)
                                        {
                                            player.stats.hazeburnt = true;
                                        }
                                        if (otherCharacter.IsLocalPlayer())
                                        {
                                            // Layers are compared at a point 4 units above each
                                            // character. A partner on a different layer is moved
                                            // to the reviver's location before being revived.
                                            if (CharCols.GetLayer(otherCharacter.loc + new Vector2(0, -4)) != CharCols.GetLayer(c.loc + new Vector2(0, -4)))
                                            {
                                                otherCharacter.loc = c.loc;
                                            }
                                            otherCharacter.GetPlayer().stats.hazeburnt = true;
                                            // A local partner is revived directly: it is marked
                                            // hazeburnt, given reviveFrame 2, announced to the
                                            // network, and given back XP. A remote partner is
                                            // instead asked to revive over the network.
                                            otherCharacter.reviveFrame = 2;
                                            NetworkEvents.OnPlayerRevived(otherCharacter.ID, false);
                                            otherPlayer.stats.RecoverXP();
                                        }
                                        else
                                        {
                                            NetworkEvents.OnRevivePlayer();
                                        }
                                    }
                                }
                            }
                        }
                        else if (c.anim.animName == "blueritual")
                        {
                            ParticleManager.AddAdditiveParticle(65, location, Vector2.Zero, 1f, 0f, 0, 0, c.ID);
                            NetworkEvents.OnAddParticle(5, 65, location, Vector2.Zero, 1f, 0f, 0, 0, c.ID);
                        }
                        else
                        {
                            // The selected tool lives in equipment slot 9 + selTool, and throwing
                            // it needs at least one in stock.
                            PlayerItem pItem = player.equipment.GetEquippedPlayerItem(9 + player.equipment.selTool);
                            if (pItem != null && pItem.count > 0)
                            {
                                LootDef lootDef = LootCatalog.lootDef[pItem.lootIdx];

                                // Wraps the angle into [-pi, pi] by whole turns, so 4 becomes
                                // about -2.28.
                                while (part.drawRotation > Math.PI)
                                {
                                    part.drawRotation -= (float)Math.PI * 2f;
                                }
                                while (part.drawRotation < -Math.PI)
                                {
                                    part.drawRotation += (float)Math.PI * 2f;
                                }

                                // The unit launch direction comes from the part's angle and is
                                // mirrored for a left-facing character. The throw starts at the
                                // part's world position.
                                straj = new Vector2((float)Math.Cos(part.drawRotation), (float)Math.Sin(part.drawRotation));
                                location = c.loc + part.drawLoc;
                                if (c.face == Character.FACE_LEFT)
                                {
                                    straj *= -1;
                                }

                                float toolSpeed = 1600;
                                int dir2 = 0;
                                // The item's altImg is passed to the projectile as the argument
                                // ahead of dir2.
                                int particle2 = lootDef.altImg;

                                int refVal = -1;
                                bool flipSign = false;
                                // Ammo flags choose the firebomb's variant, and when several are
                                // present the last one in the list wins. Only FLAG_FIREBOMB makes
                                // the tool throwable. FLAG_ALCHEMY marks it for the alchemy
                                // modifier.
                                foreach (int lootFlag in lootDef.flags)
                                {
                                    if (lootFlag == LootConsumable.FLAG_INCENDIARY_AMMO)
                                    {
                                        dir2 = Firebomb.AUX_INCENDIARY_AMMO;
                                    }
                                    else if(lootFlag == LootConsumable.FLAG_EXPLOSIVE_AMMO)
                                    {
                                        dir2 = Firebomb.AUX_EXPLOSIVE_AMMO;
                                    }
                                    else if (lootFlag == LootConsumable.FLAG_POISON_AMMO)
                                    {
                                        dir2 = Firebomb.AUX_POISON_AMMO;
                                    }
                                    else if (lootFlag == LootConsumable.FLAG_CRYO_AMMO)
                                    {
                                        dir2 = Firebomb.AUX_CRYO_AMMO;
                                    }
                                    else if (lootFlag == LootConsumable.FLAG_DIVINE_AMMO)
                                    {
                                        dir2 = Firebomb.AUX_DIVINE_AMMO;
                                    }
                                    else if (lootFlag == LootConsumable.FLAG_CURSED_AMMO)
                                    {
                                        dir2 = Firebomb.AUX_CURSED_AMMO;
                                    }
                                    else if (lootFlag == LootConsumable.FLAG_FIREBOMB)
                                    {
                                        refVal = ParticleCatalog.FIREBOMB;
                                    }
                                    else if ( lootFlag == LootConsumable.FLAG_ALCHEMY)
                                    {
                                        flipSign = true;
                                    }
                                }
                                // A tool without FLAG_FIREBOMB leaves refVal at -1, so nothing is
                                // thrown or used up.
                                if (refVal > -1)
                                {
                                    if (refVal == ParticleCatalog.FIREBOMB && flipSign)
                                    {
                                        // Alchemy adds a fixed offset to the variant. For example,
                                        // an alchemical incendiary bomb carries
                                        // AUX_INCENDIARY_AMMO + AUX_ALCHEMY_MOD.
                                        dir2 += Firebomb.AUX_ALCHEMY_MOD;
                                    }
                                    // Authority check: monsters fire only on the host, and players
                                    // only on their own local machine. The throw is then mirrored
                                    // to the network.
                                    if ((c.playerIdx < 0 && NetworkMgr.Instance.IsHost()) || (c.playerIdx > -1 && PlayerMgr.player[c.playerIdx].isLocal))
                                    {
                                        ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, refVal, location, straj * toolSpeed, 1, rotation, particle2, dir2, c.ID);
                                        NetworkEvents.OnAddParticle(ParticleManager.FORE_NORMAL, refVal, location, straj * toolSpeed, 1, rotation, particle2, dir2, c.ID);
                                        // Each throw removes one tool from the equipped slot.
                                        if (c.playerIdx > -1 && player.equipment.equippedItem[9 + player.equipment.selTool] > -1)
                                        {
                                            player.equipment.RemoveItem(player.equipment.equippedItem[9 + player.equipment.selTool], 1);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    
                    break;
                case 88:
                    // Only bosses and mechano traps burst: one particle 72, plus 13 particles 73
                    // thrown in random directions at 500 to 1500.
                    if ((mDef.type == MonsterCategory.TYPE_MONSTER && mDef.flags.Contains(MonsterMonster.FLAG_BOSS)) || (mDef.type == MonsterCategory.TYPE_TRAP && mDef.flags.Contains(MonsterTrap.FLAG_MECHANO)))
                    {
                        ParticleManager.AddNormalParticle(72, location, Vector2.Zero, 0f, 0f, 0, 8, c.ID);
                        for (int i = 0; i < 13; i++)
                        {
                            float a = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                            ParticleManager.AddNormalParticle(73, location, new Vector2((float)Math.Cos(a), (float)Math.Sin(a)) * Rand.GetRandomFloat(500f, 1500f), 0f, 0f, 0, 8, c.ID);
                        }
                    }
                    break;
                case 67:
                    {
                        // Three channel-powder puffs fly along the part's angle at speeds 200, 300
                        // and 400. The angle is used without wrapping, since cosine and sine
                        // repeat every full turn.
                        straj = new Vector2((float)Math.Cos(part.drawRotation), (float)Math.Sin(part.drawRotation));
                        location = c.loc + part.drawLoc;
                        if (c.face == Character.FACE_LEFT)
                        {
                            straj *= -1;
                        }
                        for (int i = 0; i < 3; i++)
                        {
                            ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.CHANNEL_POWDER, location, straj * (i + 2) * 100, 1f, rotation, 0, 0, c.ID);
                        }
                    }
                    break;
                case 26:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 49:
                case 51:
                case 58:
                case 77:
                case 68:
                case 79:
                    // Maps the trigger to the projectile's Ranged aux type. Speed stays -1 except
                    // for arrows (26) and bolts (41), and only those two enter the cooldown
                    // calculation below.
                    dir = 0;
                    speed = -1;
                    switch (trig)
                    {
                        case 26:
                            dir = Ranged.AUX_ARROW;
                            speed = 1;
                            break;
                        case 42:
                            dir = Ranged.AUX_DAGGERS;
                            break;
                        case 44:
                            dir = Ranged.AUX_BALLISTA;
                            break;
                        case 43:
                            dir = Ranged.AUX_FLINT;
                            break;
                        case 41:
                            dir = Ranged.AUX_BOLT;
                            speed = 1;
                            break;
                        case 45:
                            dir = Ranged.AUX_RIFLE;
                            break;
                        case 49:
                            dir = Ranged.AUX_THROW_AXE;
                            break;
                        case 51:
                            dir = Ranged.AUX_CROOKED_JAVELIN;
                            break;
                        case 58:
                            dir = Ranged.AUX_CROOKED_DAGGER;
                            break;
                        case 77:
                            dir = Ranged.AUX_BLOWGUN;
                            break;
                        case 68:
                            dir = Ranged.AUX_CHANNEL_BLAST;
                            break;
                        case 79:
                            dir = Ranged.AUX_THROWN;
                            break;
                    }
                    // useRangedCooldown is cleared for every shot. Arrows and bolts then store a
                    // cooldown time in rangedCooldown.
                    c.update.useRangedCooldown = false;
                    // The definition index is range-checked against charDefList before it is used
                    // to index it.
                    if (speed > -1 && mDef.gameMonster.defIdx > -1 && mDef.gameMonster.defIdx < ProjectMage.character.def.CharDefMgr.charDefList.Length)
                    {
                        Animation animation = ProjectMage.character.def.CharDefMgr.charDefList[mDef.gameMonster.defIdx].animation[c.anim.anim];
                        int cooldown = 0;
                        bool foundOne = false;
                        // Sums keyframe durations up to and including the first keyframe with an
                        // activate-switch script command, or all keyframes if none has one. For
                        // example, durations 4, 6 and 5 with the command on the second keyframe
                        // give 10.
                        for(int f = 0; f < animation.keyFrame.Count; f++)
                        {
                            cooldown += animation.keyFrame[f].duration;
                            if (animation.keyFrame[f].script != null)
                            {
                                for (int g = 0; g < animation.keyFrame[f].script.Count; g++)
                                {
                                    if (animation.keyFrame[f].scriptCommand[g].command == ScriptCommandParser.COMMAND_ACTIVATE_SWITCH)
                                    {
                                        foundOne = true;
                                        break;
                                    }
                                }
                            }
                            if (foundOne)
                            {
                                break;
                            }
                        }
                        // The frame total becomes a time by dividing by 30, so 10 frames give
                        // about 0.333.
                        speed = (cooldown / 30f);
                        c.update.rangedCooldown = speed;
                    }

                    // Every weapon projectile launches at 1600, whatever the cooldown path
                    // computed.
                    speed = 1600;
                    int particle = 0;
                    if (c.playerIdx > -1)
                    {
                        Player player = PlayerMgr.player[c.playerIdx];
                        player.equipment.GetLoot(PlayerEquipment.EQUIPMENT_RANGED);
                        // The stamina cost drops by artifact 3, read as a percent: a cost of 10
                        // with artifact 25 becomes 7.5. Setting burnedStamina marks the cost as
                        // paid, and the melee triggers check that flag before charging again.
                        float cost = player.equipment.GetRangedStamina();
                        cost *= 1 - (player.equipment.GetArtifactVal(3) * 0.01f);
                        c.stamina -= cost;
                        c.update.burnedStamina = true;
                        // Special ammunition sets the projectile variant. With several ammo flags
                        // the last one wins, and with no ammunition the variant stays 0.
                        LootDef lDef = player.equipment.GetLoot(PlayerEquipment.EQUIPMENT_AMMUNITION);
                        if (lDef != null)
                        {
                            foreach (int lootFlag in lDef.flags)
                            {
                                if (lootFlag == LootConsumable.FLAG_INCENDIARY_AMMO)
                                {
                                    particle = Ranged.FLAG_INCENDIARY_AMMO;
                                }
                                else if (lootFlag == LootConsumable.FLAG_EXPLOSIVE_AMMO)
                                {
                                    particle = Ranged.FLAG_EXPLOSIVE_AMMO;
                                }
                                else if (lootFlag == LootConsumable.FLAG_POISON_AMMO)
                                {
                                    particle = Ranged.FLAG_POISON_AMMO;
                                }
                                else if (lootFlag == LootConsumable.FLAG_CRYO_AMMO)
                                {
                                    particle = Ranged.FLAG_CRYO_AMMO;
                                }
                                else if (lootFlag == LootConsumable.FLAG_DIVINE_AMMO)
                                {
                                    particle = Ranged.FLAG_DIVINE_AMMO;
                                }
                                else if (lootFlag == LootConsumable.FLAG_CURSED_AMMO)
                                {
                                    particle = Ranged.FLAG_CURSED_AMMO;
                                }
                            }
                        }
                    }
                    while (part.drawRotation > Math.PI)
                    {
                        part.drawRotation -= (float)Math.PI * 2f;
                    }
                    while (part.drawRotation < -Math.PI)
                    {
                        part.drawRotation += (float)Math.PI * 2f;
                    }

                    straj = new Vector2((float)Math.Cos(part.drawRotation), (float)Math.Sin(part.drawRotation));
                    location = c.loc + part.drawLoc;
                    if (c.face == Character.FACE_LEFT)
                    {
                        straj *= -1;
                    }

                    if ((c.playerIdx < 0 && NetworkMgr.Instance.IsHost()) || (c.playerIdx > -1 && PlayerMgr.player[c.playerIdx].isLocal))
                    {
                        ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.RANGED, location, straj * speed, 1, rotation, particle, dir, c.ID);
                        NetworkEvents.OnAddParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.RANGED, location, straj * speed, 1, rotation, particle, dir, c.ID);

                        if (c.playerIdx > -1)
                        {
                            Player player = PlayerMgr.player[c.playerIdx];
                            if (player.equipment.equippedItem[PlayerEquipment.EQUIPMENT_AMMUNITION] > -1)
                            {
                                // Artifact 27 is a percent chance to keep the ammunition, so 30
                                // means a 30% chance that no round is removed.
                                float chance = player.equipment.GetArtifactVal(27) * 0.01f;
                                if (!Rand.CoinToss(chance))
                                {
                                    player.equipment.RemoveItem(player.equipment.equippedItem[PlayerEquipment.EQUIPMENT_AMMUNITION], 1);
                                }
                            }
                        }
                    }
                    break;
                case 46:
                    int elem = mDef.gameMonster.GetElem(c);
                    // GetList gives the particle list for this element's projectile. It is used as
                    // the first argument, where other cases pass FORE_NORMAL.
                    int type = ParticleCatalog.particle[ParticleCatalog.MAGIC_RANGED].GetList(elem);
                    float speed3 = 1600;

                    while (part.drawRotation > Math.PI)
                    {
                        part.drawRotation -= (float)Math.PI * 2f;
                    }
                    while (part.drawRotation < -Math.PI)
                    {
                        part.drawRotation += (float)Math.PI * 2f;
                    }

                    // The element's spread array runs from min up to max - 1, with one projectile
                    // for each value a, offset by a times the spread. For example, min -1, max 2
                    // and spread 0.2 give offsets -0.2, 0 and 0.2.
                    int startMulti = ParticleCatalog.particle[ParticleCatalog.MAGIC_RANGED].GetRangedArrayMin(elem);
                    int maxMulti = ParticleCatalog.particle[ParticleCatalog.MAGIC_RANGED].GetRangedArrayMax(elem);

                    // An AI-driven blue dragon fire aims at a point half its target's shadow
                    // height above the target's location. The launch location is set in the same
                    // call.
                    if (elem == (int)ParticleManager.magicRangedAux.blue_dragon_fire_ranged && c.charAI.active && c.charAI.targetIdx > -1)
                    {
                        Character manjTargetChar = CharMgr.character[c.charAI.targetIdx];
                        part.drawRotation = Trig.GetAngle(location = c.loc + part.drawLoc, manjTargetChar.loc + new Vector2(0, MonsterCatalog.monsterDef[manjTargetChar.monsterIdx].shadowHeight * -0.5f));
                        // Facing right adds pi here. Facing left is handled instead by the
                        // direction reversal inside the loop.
                        if (c.face == Character.FACE_RIGHT)
                        {
                            part.drawRotation += (float)Math.PI;
                        }
                    }

                    for (int a = startMulti; a < maxMulti; a++)
                    {
                        float angle = part.drawRotation;
                        angle += a * ParticleCatalog.particle[ParticleCatalog.MAGIC_RANGED].GetRangedArraySpread(elem);

                        straj = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                        location = c.loc + part.drawLoc;
                        if (c.face == Character.FACE_LEFT)
                        {
                            straj *= -1;
                        }

                        // Each projectile checks authority, is mirrored to the network, and uses
                        // up one round if the player has ammunition equipped. A three-way shot
                        // therefore uses three rounds.
                        if ((c.playerIdx < 0 && NetworkMgr.Instance.IsHost()) || (c.playerIdx > -1 && PlayerMgr.player[c.playerIdx].isLocal))
                        {
                            ParticleManager.AddHiPriParticle(type, ParticleCatalog.MAGIC_RANGED, location, straj * speed3, 1, rotation, 0, elem, c.ID);
                            NetworkEvents.OnAddParticle(type, ParticleCatalog.MAGIC_RANGED, location, straj * speed3, 1, rotation, 0, elem, c.ID);

                            if (c.playerIdx > -1 )
                            {
                                Player player = PlayerMgr.player[c.playerIdx];
                                if (player.equipment.equippedItem[PlayerEquipment.EQUIPMENT_AMMUNITION] > -1)
                                {
                                    player.equipment.RemoveItem(player.equipment.equippedItem[PlayerEquipment.EQUIPMENT_AMMUNITION], 1);
                                }
                            }
                        }

                    }
                    break;
                case 50:
                    int elem2 = mDef.gameMonster.GetElem(c);
                    int type2 = ParticleCatalog.particle[ParticleCatalog.MAGIC_RANGED].GetList(elem2);
                    // Fires a single lobbed magic projectile at 1000, using the same element
                    // lookup as trigger 46.
                    float speed2 = 1000;

                    while (part.drawRotation > Math.PI)
                    {
                        part.drawRotation -= (float)Math.PI * 2f;
                    }
                    while (part.drawRotation < -Math.PI)
                    {
                        part.drawRotation += (float)Math.PI * 2f;
                    }

                    straj = new Vector2((float)Math.Cos(part.drawRotation), (float)Math.Sin(part.drawRotation));
                    location = c.loc + part.drawLoc;
                    if (c.face == Character.FACE_LEFT)
                    {
                        straj *= -1;
                    }

                    if ((c.playerIdx < 0 && NetworkMgr.Instance.IsHost()) || (c.playerIdx > -1 && PlayerMgr.player[c.playerIdx].isLocal))
                    {
                        ParticleManager.AddHiPriParticle(type2, ParticleCatalog.MAGIC_LOBBED, location, straj * speed2, 1, rotation, 0, elem2, c.ID);
                        NetworkEvents.OnAddParticle(type2, ParticleCatalog.MAGIC_LOBBED, location, straj * speed2, 1, rotation, 0, elem2, c.ID);
                    }

                    break;                
                case 59:
                case 60:
                    float speed4 = 1000;
                    int type3 = 0;
                    // Trigger 59 throws potion variant 0, and trigger 60 throws variant 1.
                    if(trig == 60)
                    {
                        type3 = 1;
                    }

                    while (part.drawRotation > Math.PI)
                    {
                        part.drawRotation -= (float)Math.PI * 2f;
                    }
                    while (part.drawRotation < -Math.PI)
                    {
                        part.drawRotation += (float)Math.PI * 2f;
                    }

                    straj = new Vector2((float)Math.Cos(part.drawRotation), (float)Math.Sin(part.drawRotation));
                    location = c.loc + part.drawLoc;
                    if (c.face == Character.FACE_LEFT)
                    {
                        straj *= -1;
                    }

                    if ((c.playerIdx < 0 && NetworkMgr.Instance.IsHost()) || (c.playerIdx > -1 && PlayerMgr.player[c.playerIdx].isLocal))
                    {
                        ParticleManager.AddHiPriParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.THROW_POTION, location, straj * speed4, 1, rotation, 0, type3, c.ID);
                        NetworkEvents.OnAddParticle(ParticleManager.FORE_NORMAL, ParticleCatalog.THROW_POTION, location, straj * speed4, 1, rotation, 0, type3, c.ID);
                    }
                    break;
                // Any other trigger is reported as not handled.
                default:
                    return false;
            }
            return true;
        }
    }
}
