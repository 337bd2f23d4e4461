/*
 * Wraps a bestiary MonsterDef and answers, for a given Character, the questions that combat,
 * movement, sound and animation code ask: stats, ranges, cooldowns, defense, stamina, and which
 * animation to set or test for. Most methods switch on mDef.type. Type 1 reads values and
 * animation names from mDef.monsterField by fixed index, characters with a playerIdx above -1
 * defer to that player's stats and equipment, and the rest get fixed numbers and generic animation
 * names. Until ProcessFlags runs, the flags, equipment, speeds and element keep their constructor
 * defaults. Sound indices and the type 5 element are looked up on first use and cached.
 */
using Bestiary.monsters;
using Common;
using ProjectMage.character;
using ProjectMage.player;
using ProjectMage.sfx;
using Cyrira.character.def;
namespace ProjectMage.Monsters
{
    public class GameMonster
    {
        /// <summary>
        /// Monster field ids by the names other code reads them with.
        /// </summary>
        public static class MonsterFields
        {
            /// <summary>
            /// Takes its value from MonsterMonster.FIELD_MISSION_AREA, so it changes whenever that
            /// constant does; a const may alias another const because both are compile-time values.
            /// </summary>
            public const int HazeburntLairType = Bestiary.monsters.types.MonsterMonster.FIELD_MISSION_AREA;
        }

        /// <summary>
        /// Every per-type branch in this class reads mDef.type, and the typed getters index
        /// mDef.monsterField directly; it is set once in the constructor and never reassigned here.
        /// </summary>
        MonsterDef mDef;                        //Pointer to the Bestiary Monster Definition this is a form of.
        public int defIdx;                      //The index of this monster in the Bestiary (for non-players)
        public bool longDeath;                  //For large monsters with a longer death animation.
        public bool mage;                       //This character is a mage type of monster.
        public bool dummy;                      //This character should remain stationary and not respond to attacks
        public bool minion;                     //This character is a minion.
        public bool undead;                     //This monster uses the undead anim set.
        public bool mob;                        //This monster tends to come in groups of the same type.
        /// <summary>
        /// Set to 0 through 3 by type 1 flags 70 to 73, each of which also forces monsterElem to
        /// 43; it stays -1 when none of those flags is present.
        /// </summary>
        public int maskIdx = -1;                //Which of the various monster masks does this monster use (if any)?
        public bool hazeBurnt;                  //Monster uses sombrero hat and burnt coat
        public bool hover;                      //Monster uses hover animations rather than sticking to the ground.
        public bool fliesAway;                  //Monster despawns after a time of flying away.
        public bool giant;                      //Monster uses "giant" anims - slow turns, long sweeping run starts, etc.
        public bool refractWraith;              //Monster is a refracted wraith - has special effects.
        public bool shadow;                     //Monster has no render (except the player's weapon)
        public bool prism;                      //Monster has been warped by prism magic
        public bool canLeap;                    //Monster has a leaping ground attack
        public bool canWarp;                    //Monster is flagged as a teleporter (red sparkles)
        public bool treeHeart;                  //Monster is a tree heart for missions.
        public bool canGrappleAtk;              //Monster has a grapple attack
        public bool treeGhost;                  //Monster uses tree ghost parameters
        public bool mimic;                      //Monster disguises as a chest.
        public bool symbioteBoss;               //Voltrex boss battle
        public bool devourable;                 //A devourable monster for treasure hunter
        public bool phantomRect;                //Phantom turns into a RECT when idle
        public bool beamBuff;                   //Monster has a beam that buffs monsters
        public bool facingInvis;                //Monster is invisible when facing away
        public bool canDodge;                   //Character has a dodge animation
        /// <summary>
        /// aim360 through smoothHoverRope carry no descriptions. In this class they are written
        /// only by ProcessFlags: type 4 flag 4 sets aim360, type 4 flag 5 sets friendlyToMonsters,
        /// and type 1 flags 65, 66, 68, 69, 75 and 76 set the rest in declaration order.
        /// </summary>
        public bool aim360;
        public bool friendlyToMonsters;
        public bool minimalHeight;
        public bool canFallOff;
        public bool noBossCol;
        public bool maskArms;
        public bool dieTierBig;
        public bool smoothHoverRope;
        /// <summary>
        /// Starts at 0, or at -1 for type 5 definitions. ProcessFlags assigns it from flags, and
        /// GetElem resolves the type 5 case and applies a character's script override on top of it.
        /// </summary>
        public int monsterElem;                 //Monster elemental attack (magic.GetMagicFromMonsterFlag)
        /// <summary>
        /// An index into MonsterCatalog.monsterDef, found by name from type 1 field 67; it stays -1
        /// when that name is null, empty or matches no definition.
        /// </summary>
        public int linkedMonster = -1;          //Monster linked to this monster
        /// <summary>
        /// runSpeed, hoverSpeed and hoverAccel are filled from type 1 fields 9, 42 and 43.
        /// GetRunSpeed, GetHoverSpeed and GetHoverAccel return them only for type 1; every other
        /// type gets 450 from those getters.
        /// </summary>
        public float runSpeed;                  //Monster running speed
        public float hoverSpeed;                //Monster max hover speed
        public float hoverAccel;                //Monster hovering acceleration
        public int stepSndIdx = -1;             //Monster's step sound -1 = not loaded
        /// <summary>
        /// Set only when the character definition has all three of backupstart, backup and
        /// backupend. This lets GetIdleOrRunning (type 1) and GetBackingUp recognise those
        /// animation names.
        /// </summary>
        public bool canBackup;                  //Supports back up anims
        public int[] voxSndIdx;                 //Voice sound idx - see VOX_ constants.
        public const int VOX_JAB = 0;           //These correspond to positions in voxSndIdx[] and the equivalent
        public const int VOX_FIERCE = 1;        //Monster vox in sfx.Sound
        public const int VOX_GROWL = 2;
        public const int VOX_LAUGH = 3;
        public const int VOX_SCREAM = 4;
        public const int VOX_HIT = 5;
        public const int VOX_DIE = 6;
        /// <summary>
        /// Sizes voxSndIdx, one slot for each VOX_ constant from 0 to 6.
        /// </summary>
        public const int TOTAL_VOX = 7;
        /// <summary>
        /// Six slots. ProcessFlags fills slots 0 to 3 from type 0 fields, and slots 4 and 5 are
        /// never written here.
        /// </summary>
        public LootHero.loot.LootDef[] equipment;//Monster equipment. These are the same values that are used for Chars
        /// <summary>
        /// Eleven ints. Type 0 fields 4 through 11 land in slots 0 through 7 (the field id minus
        /// four), and slots 8 to 10 stay 0 here.
        /// </summary>
        public int[] cosmetic;                  //Cosmetic half of the monster's equipment
        /// <summary>
        /// Filled from the iData of type 1 field 64, not from fData as the other numeric fields in
        /// ProcessFlags are.
        /// </summary>
        public float riposteDist;               //Within this distance, monster can do a parry, fromFatk, or fromStrong
        private const int EQUIPMENT_TOTAL = 6;

        /// <summary>
        /// Only allocates arrays and sets sentinels; the definition's fields and flags are not read
        /// until ProcessFlags.
        /// </summary>
        public GameMonster(MonsterDef mDef)
        {
            this.mDef = mDef;
            // -1 marks the element as unresolved, so GetElem looks it up on its first call; every
            // other type starts at the int default of 0.
            if (mDef.type == 5)
            {
                monsterElem = -1;
            }

            // Every slot starts at -1, which PlayVox treats as "not looked up yet".
            voxSndIdx = new int[TOTAL_VOX];
            for (int i = 0; i < voxSndIdx.Length; i++)
            {
                voxSndIdx[i] = -1;
            }

            // Slots start null, and a slot that ProcessFlags does not assign stays null.
            equipment = new LootHero.loot.LootDef[EQUIPMENT_TOTAL];
            cosmetic = new int[11];
        }

        /// <summary>
        /// Plays one of the VOX_ sounds at a world position. For type 1 definitions, the bank index
        /// is looked up from a monster field string on first use and then cached. Hit sounds are
        /// throttled per character.
        /// </summary>
        internal void PlayVox(int idx, Vector2 location, Character c)
        {
            // The lookup happens only while the cached slot is -1, so a resolved index is reused
            // on every later call on this instance.
            if (voxSndIdx[idx] == -1)
            {
                switch (mDef.type)
                {
                    case 1:
                        {
                            // Maps each VOX_ slot to a field id: jab 18, fierce 19, hit 20, die
                            // 21, laugh 22, scream 23, growl 24. Growl is slot 2 but reads the
                            // highest field, so the two orders do not match.
                            int fieldVal = 18;
                            switch (idx)
                            {
                                case GameMonster.VOX_JAB:       fieldVal = 18;  break;
                                case GameMonster.VOX_FIERCE:    fieldVal = 19;  break;
                                case GameMonster.VOX_HIT:       fieldVal = 20;  break;
                                case GameMonster.VOX_DIE:       fieldVal = 21;  break;
                                case GameMonster.VOX_SCREAM:    fieldVal = 23;  break;
                                case GameMonster.VOX_LAUGH:     fieldVal = 22;  break;
                                case GameMonster.VOX_GROWL:     fieldVal = 24;  break;
                            }

                            // The field string is read through the definition's gameMonster and
                            // names an entry in the vox bank.
                            voxSndIdx[idx] = Sound.soundMgr.GetBankSoundIdx(Sound.voxIdx, mDef.gameMonster.GetFieldString(fieldVal));
                        }
                        break;
                    
                }
            }
            // This cooldown test runs after the lookup, so a throttled hit still resolves and
            // caches its index.
            if (idx == GameMonster.VOX_HIT)
            {
                // Example: a hit at cooldown 0 plays and sets the cooldown to 1.5, and a second
                // hit while it is still positive returns without sound. The cooldown lives on
                // c.vox, so it applies per character, not per definition.
                if (c.vox.hitCooldown <= 0)   //Attempts to reduce the number of hit sounds playing at the same time.
                {
                    c.vox.hitCooldown = 1.5f;
                }
                else
                {
                    return;
                }
            }

            // Types other than 1 never fill the slot in this method, so they play nothing unless
            // other code has written voxSndIdx.
            if (voxSndIdx[idx] > -1)
            {
                Sound.PlaySnd(Sound.voxIdx, voxSndIdx[idx], location);
            }
        }
        /// <summary>
        /// Plays the footstep sound. On the first call it resolves and caches stepSndIdx by
        /// definition type: type 1 uses field 40, type 6 uses field 0, and type 0 uses the player's
        /// equipment or the generic footstep bank entry.
        /// </summary>
        internal void PlayStep(Vector2 location, Character c)
        {
            if (stepSndIdx == -1)
            {
                switch (mDef.type)
                {
                    case 1:
                        stepSndIdx = Sound.soundMgr.GetBankSoundIdx(Sound.sfxIdx, mDef.gameMonster.GetFieldString(40));
                        break;
                    case 0:
                        {
                            // Because the result is cached, a player's equipment is asked only
                            // once; later calls on this instance reuse that index.
                            if (c.playerIdx > -1)
                            {
                                Player p = PlayerMgr.player[c.playerIdx];
                                stepSndIdx = p.equipment.GetStepSndIdx();
                            }
                            else
                            {
                                stepSndIdx = Sound.soundMgr.GetBankSoundIdx(Sound.sfxIdx, "footstep");
                            }
                        }
                        break;
                    case 6:
                        stepSndIdx = Sound.soundMgr.GetBankSoundIdx(Sound.sfxIdx, mDef.gameMonster.GetFieldString(0));
                        break;
                }
            }

            // Types other than 0, 1 and 6 leave the index at -1 and play nothing.
            if (stepSndIdx > -1)  {
                Sound.PlaySnd(Sound.sfxIdx,stepSndIdx,location);
            }
        }
        /// <summary>
        /// Copies a definition's animations, fields and flags into this object's plain members, in
        /// three passes: animation checks, then fields, then flags. Later passes and later list
        /// entries overwrite earlier ones, so when several flags set monsterElem, the last one in
        /// mDef.flags wins.
        /// </summary>
        internal void ProcessFlags(CharDef charDef)
        {
            // All three backup animations must exist for canBackup to be set. Neither canBackup
            // nor canDodge is ever cleared here, so a second call can only turn them on.
            if (charDef.GetHasAnimation("backupstart")
                && charDef.GetHasAnimation("backupend")
                && charDef.GetHasAnimation("backup"))
            {
                canBackup = true;
            }
            if (charDef.GetHasAnimation("dodge"))
            {
                canDodge = true;
            }

            // The type switch sits inside the loop, so every field is visited and only the branch
            // for this definition's type acts on it. Field ids not listed are ignored.
            for (int i = 0; i < mDef.monsterField.Count; i++)
            {
                switch (mDef.type)
                {
                    case 0:
                        switch (mDef.monsterField[i].ID)
                        {
                            // Field ids 1 and 0 go to equipment slots 0 and 1 respectively, while
                            // ids 2 and 3 keep their own slot numbers.
                            case 1:
                                equipment[0] = LootHero.loot.LootCatalog.GetLoot(mDef.monsterField[i].strData);
                                break;
                            case 0:
                                equipment[1] = LootHero.loot.LootCatalog.GetLoot(mDef.monsterField[i].strData);
                                break;
                            case 2:
                                equipment[2] = LootHero.loot.LootCatalog.GetLoot(mDef.monsterField[i].strData);
                                break;
                            case 3:
                                equipment[3] = LootHero.loot.LootCatalog.GetLoot(mDef.monsterField[i].strData);
                                break;
                            // Cosmetic ids 4 to 11 land in slot id minus four; for example, id 9
                            // writes cosmetic[5].
                            case 5:
                                cosmetic[1] = mDef.monsterField[i].iData;
                                break;
                            case 4:
                                cosmetic[0] = mDef.monsterField[i].iData;
                                break;
                            case 7:
                                cosmetic[3] = mDef.monsterField[i].iData;
                                break;
                            case 8:
                                cosmetic[4] = mDef.monsterField[i].iData;
                                break;
                            case 9:
                                cosmetic[5] = mDef.monsterField[i].iData;
                                break;
                            case 10:
                                cosmetic[6] = mDef.monsterField[i].iData;
                                break;
                            case 11:
                                cosmetic[7] = mDef.monsterField[i].iData;
                                break;
                            case 6:
                                cosmetic[2] = mDef.monsterField[i].iData;
                                break;
                        }
                        break;
                    case 1:
                        switch (mDef.monsterField[i].ID)
                        {
                            case 9:
                                runSpeed = mDef.monsterField[i].fData;
                                break;
                            case 42:
                                hoverSpeed = mDef.monsterField[i].fData;
                                break;
                            case 43:
                                hoverAccel = mDef.monsterField[i].fData;
                                break;
                            case 64:
                                riposteDist = mDef.monsterField[i].iData;
                                break;
                            // Scans the whole catalog by exact name without breaking, so if
                            // several definitions share that name, the index of the last match is
                            // kept.
                            case 67:
                                if (mDef.monsterField[i].strData != null && mDef.monsterField[i].strData != "")
                                {
                                    for (int j = 0; j < MonsterCatalog.monsterDef.Count; j++)
                                    {
                                        if (MonsterCatalog.monsterDef[j].name == mDef.monsterField[i].strData)
                                        {
                                            linkedMonster = j;
                                        }
                                    }
                                }
                                break;
                        }
                        break;
                }

            }

            // Flags are handled per type. Type 4 sets element, friendliness and aim360; type 6
            // sets appearance and movement booleans; type 1 sets behaviour booleans and elements.
            // Flags of any other type change nothing.
            for (int i = 0; i < mDef.flags.Count; i++)
            {
                int flag = mDef.flags[i];
                switch (mDef.type)
                {
                    case 4:
                        switch (flag)
                        {
                            // Type 4 flag 4 sets both element 27 and aim360, and flags 2, 3 and 6
                            // set only the element.
                            case 6:     monsterElem = 43;                   break;
                            case 5:     friendlyToMonsters = true;          break;
                            case 4:     monsterElem = 27;   aim360 = true;  break;
                            case 3:     monsterElem = 9;                    break;
                            case 2:     monsterElem = 8;                    break;
                        }
                        break;
                    case 6:
                        switch (flag)
                        {
                            case 4:     hazeBurnt = true;   break;
                            case 7:     hover = true;       break;
                            case 1:     fliesAway = true;   break;
                        }
                        break;
                    case 1:
                        switch (flag)
                        {
                            case 76:    smoothHoverRope = true;     break;
                            case 69:    maskArms = true;            break;
                            // Flags 70 to 73 pick mask 0 to 3 and force element 43. If two mask
                            // flags are present, the later one in mDef.flags decides maskIdx.
                            case 70:    maskIdx = 0;        monsterElem = 43; break;
                            case 71:    maskIdx = 1;   monsterElem = 43; break;
                            case 72:    maskIdx = 2;     monsterElem = 43; break;
                            case 73:    maskIdx = 3;   monsterElem = 43; break;
                            case 68:    noBossCol = true;           break;
                            case 66:    canFallOff = true;          break;
                            case 65:    minimalHeight = true;       break;
                            case 52:    beamBuff = true;            break;
                            case 0:     mage = true;                break;
                            case 64:    dummy = true;               break;
                            case 2:     minion = true;              break;
                            case 36:    undead = true;              break;
                            case 1:     mob = true;                 break;
                            case 30:    hazeBurnt = true;           break;
                            case 63:    facingInvis = true;         break;
                            case 3:     hover = true;               break;
                            case 41:    treeGhost = true;           break;
                            case 47:    devourable = true;          break;
                            case 49:    phantomRect = true;         break;
                            case 40:    treeHeart = true;           break;
                            case 53:    longDeath = true;           break;
                            case 56:    canGrappleAtk = true;       break;
                            case 4:     giant = true;               break;
                            // refractWraith also sets element 28, and a later element-setting flag
                            // in the list overwrites it.
                            case 31:    refractWraith = true;       monsterElem = 28;    break;
                            case 38:    shadow = true;              break;
                            case 43:    mimic = true;               break;
                            case 45:    symbioteBoss = true;        break;
                            case 39:    prism = true;               break;
                            case 28:    canLeap = true;             break;
                            case 29:    canWarp = true;             break;
                            case 75:    dieTierBig = true;          break;
                            // Each of these flag ids gets its element from
                            // Magic.GetMagicFromMonsterFlag rather than a fixed number here. A
                            // type 1 flag not listed in any case, such as 26, 27 or 34, changes
                            // nothing.
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                            case 17:
                            case 18:
                            case 19:
                            case 20:
                            case 21:
                            case 22:
                            case 23:
                            case 24:
                            case 25:
                            case 32:
                            case 33:
                            case 35:
                            case 37:
                            case 42:
                            case 44:
                            case 46:
                            case 48:
                            case 50:
                            case 51:
                            case 54:
                            case 55:
                            case 57:
                            case 58:
                            case 59:
                            case 60:
                            case 61:
                            case 62:
                            case 67:
                            case 74:
                            case 77:
                                monsterElem = ProjectMage.particles.particles.magic.Magic.GetMagicFromMonsterFlag(flag);
                                break;
                        }

                        break;
                }
            }
        }
        /// <summary>
        /// Returns the element used by a character's attacks. A script element above 0 on the
        /// character takes precedence over the definition's element, and for type 5 the element is
        /// borrowed once from another definition named in field 15.
        /// </summary>
        internal int GetElem(Character character)
        {
            if (mDef.type == 5
                && monsterElem == -1)
            {
                // Set to 0 before the lookup, so that a missing name or an unknown monster still
                // leaves a resolved value and this branch never runs again for this instance.
                monsterElem = 0;
                if (mDef.monsterField[15].strData != null
                    && mDef.monsterField[15].strData != "")
                {
                    // Copies the other definition's monsterElem as it stands right now. If that
                    // definition has not processed its flags yet, its constructor default is what
                    // gets cached here.
                    int elemIdx = MonsterCatalog.GetMonsterIdx(mDef.monsterField[15].strData);
                    if (elemIdx > -1)
                    {
                        MonsterDef elemMonDef = MonsterCatalog.monsterDef[elemIdx];
                        monsterElem = elemMonDef.gameMonster.monsterElem;
                    }
                }
            }

            // character may be null, in which case the definition's element is returned as is.
            // Example: scriptElem 12 returns 12 regardless of monsterElem, while scriptElem 0
            // falls through to monsterElem.
            if (character != null && character.script.scriptElem > 0)
            {
                return character.script.scriptElem;
            }

            return monsterElem;
        }
        /// <summary>
        /// True for a held block pose. A player's equipment animations are checked first. After
        /// that, every type, players included, also matches the generic shield, shieldadv and
        /// shieldret names, because the switch has only a default.
        /// </summary>
        internal bool IsBlockIdle(Character character)
        {
            if (character.playerIdx > -1
                && PlayerMgr.player[character.playerIdx].equipment.anim.IsBlockIdle(character, character.anim.animName))
            { return true; }

            switch (mDef.type)
            {
                default:
                    switch (character.anim.animName)
                    {
                        case "shield":
                        case "shieldadv":
                        case "shieldret":
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Same as IsBlockIdle, but also counts the moves into blocking: shieldin and gshieldin.
        /// </summary>
        internal bool IsBlockIdleOrIn(Character character)
        {
            if (character.playerIdx > -1
                && PlayerMgr.player[character.playerIdx].equipment.anim.IsBlockIdleOrIn(character, character.anim.animName))
            { return true; }

            switch (mDef.type)
            {
                default:
                    switch (character.anim.animName)
                    {
                        case "gshieldin":
                        case "shield":
                        case "shieldadv":
                        case "shieldret":
                        case "shieldin":
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// The throw predicates and setters act only on player characters (playerIdx above -1); for
        /// anyone else the predicates return false and the setters do nothing.
        /// </summary>
        internal bool IsThrowIdle(Character character)
        {
            if (character.playerIdx > -1)
            {
                switch (character.anim.animName)
                {
                    case "throw":
                    case "throwadv":
                    case "throwret":
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// fthrow is both the idle state here and the animation set by SetAnimFThrow, so
        /// IsFThrowIdle and IsAnimFThrow give the same answer.
        /// </summary>
        internal bool IsFThrowIdle(Character character)
        {
            if (character.playerIdx > -1)
            {
                switch (character.anim.animName)
                {
                    case "fthrow":
                        return true;
                }
            }
            return false;
        }
        internal bool IsFThrowIn(Character character)
        {
            if (character.playerIdx > -1)
            {
                switch (character.anim.animName)
                {
                    case "fthrowin":
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike IsThrowIdle, this matches only the plain throw animation, not throwadv or
        /// throwret.
        /// </summary>
        internal bool IsAnimThrow(Character character)
        {
            if (character.playerIdx > -1)
            {
                switch (character.anim.animName)
                {
                    case "throw":
                        return true;
                }
            }
            return false;
        }
        internal bool IsAnimFThrow(Character character)
        {
            if (character.playerIdx > -1)
            {
                switch (character.anim.animName)
                {
                    case "fthrow":
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// CharAttack(true) is called by the throw, fthrow, throwatk and fthrowatk setters, but not
        /// by the out, adv or ret ones.
        /// </summary>
        internal void SetAnimThrow(Character character)
        {
            if (character.playerIdx > -1)
            {
                character.buffs.CharAttack(true);
                // consumableIdx is captured before SetAnim and written back after it, so the drawn
                // consumable stays the same whatever SetAnim does to that field; every throw
                // setter repeats this pattern.
                int cIdx = character.draw.consumableIdx;
                character.anim.SetAnim("throw");
                character.draw.consumableIdx = cIdx;
            }
        }
        internal void SetAnimFThrow(Character character)
        {
            if (character.playerIdx > -1)
            {
                character.buffs.CharAttack(true);
                int cIdx = character.draw.consumableIdx;
                character.anim.SetAnim("fthrow");
                character.draw.consumableIdx = cIdx;
            }
        }
        internal void SetAnimThrowOut(Character character)
        {
            if (character.playerIdx > -1)
            {
                int cIdx = character.draw.consumableIdx;
                character.anim.SetAnim("throwout");
                character.draw.consumableIdx = cIdx;
            }
        }
        internal void SetAnimFThrowOut(Character character)
        {
            if (character.playerIdx > -1)
            {
                int cIdx = character.draw.consumableIdx;
                character.anim.SetAnim("fthrowout");
                character.draw.consumableIdx = cIdx;
            }
        }
        internal void SetAnimThrowAtk(Character character)
        {
            if (character.playerIdx > -1)
            {
                character.buffs.CharAttack(true);
                int cIdx = character.draw.consumableIdx;
                character.anim.SetAnim("throwatk");
                character.draw.consumableIdx = cIdx;
            }
        }
        internal void SetAnimFThrowAtk(Character character)
        {
            if (character.playerIdx > -1)
            {
                character.buffs.CharAttack(true);
                int cIdx = character.draw.consumableIdx;
                character.anim.SetAnim("fthrowatk");
                character.draw.consumableIdx = cIdx;
            }
        }
        internal void SetAnimThrowAdv(Character character)
        {
            if (character.playerIdx > -1)
            {
                int cIdx = character.draw.consumableIdx;
                character.anim.SetAnim("throwadv");
                character.draw.consumableIdx = cIdx;
            }
        }
        internal void SetAnimThrowRet(Character character)
        {
            if (character.playerIdx > -1)
            {
                int cIdx = character.draw.consumableIdx;
                character.anim.SetAnim("throwret");
                character.draw.consumableIdx = cIdx;
            }
        }
        internal bool IsThrowIn(Character character)
        {
            if (character.playerIdx > -1)
            {
                switch (character.anim.animName)
                {
                    case "throwin":
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// For players, the equipment decides first. After that check, type 1 always returns false,
        /// and other types match the generic fbow name.
        /// </summary>
        internal bool IsFRangedIdle(Character character)
        {
            if (character.playerIdx > -1
                && PlayerMgr.player[character.playerIdx].equipment.anim.IsFRanged(character))
            { return true; }

            switch (mDef.type)
            {
                case 1:
                    return false;
                default:
                    switch (character.anim.animName)
                    {
                        case "fbow":
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// The player check here passes only the animation name, whereas IsFRangedIdle passes the
        /// whole character; type 1 is again excluded from the generic names.
        /// </summary>
        internal bool IsRangedIdle(Character character)
        {
            if (character.playerIdx > -1
                && PlayerMgr.player[character.playerIdx].equipment.anim.IsRangedIdle(character.anim.animName))
            { return true; }

            switch (mDef.type)
            {
                case 1:
                    return false;
                default:
                    switch (character.anim.animName)
                    {
                        case "bow":
                        case "bowadv":
                        case "bowret":
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// No type is excluded here, so a type 1 character in bowin counts, unlike in IsRangedIdle.
        /// </summary>
        internal bool IsRangedIn(Character character)
        {
            if (character.playerIdx > -1
                && PlayerMgr.player[character.playerIdx].equipment.anim.IsRangedIn(character.anim.animName))
            { return true; }

            switch (mDef.type)
            {
                default:
                    switch (character.anim.animName)
                    {
                        case "bowin":
                            return true;
                    }
                    break;
            }
            return false;
        }
        internal bool IsFRangedIn(Character character)
        {
            if (character.playerIdx > -1
                && PlayerMgr.player[character.playerIdx].equipment.anim.IsFRangedIn(character.anim.animName))
            { return true; }

            switch (mDef.type)
            {
                default:
                    switch (character.anim.animName)
                    {
                        case "fbowin":
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Type 1 returns the value ProcessFlags read from field 9, which stays 0 until
        /// ProcessFlags runs; all other types get 450.
        /// </summary>
        internal float GetRunSpeed()
        {
            switch (mDef.type)
            {
                case 1:
                    return runSpeed;
            }
            return 450;
        }
        internal float GetHoverSpeed()
        {
            switch (mDef.type)
            {
                case 1:
                    return hoverSpeed;
            }
            return 450;
        }
        internal float GetHoverAccel()
        {
            switch (mDef.type)
            {
                case 1:
                    return hoverAccel;
            }
            return 450;
        }
        /// <summary>
        /// Fills hVals for the character through PopulateHVals, then moves the whole total into one
        /// slot. Example: a populated {0, 20, 0, 0, 0, 20} with field 3 becomes all zeros except
        /// hVals[3] = 40.
        /// </summary>
        internal void ConcentrateHVals(float[] hVals, int field, Character character)
        {
            PopulateHVals(hVals, character);

            float fac = 0;
            for (int i = 0; i < hVals.Length; i++)
            {
                fac += hVals[i];
                hVals[i] = 0;
            }
            hVals[field] = fac;
        }
        /// <summary>
        /// The same collapse without populating first, for arrays the caller has already filled.
        /// Each entry is added before it is zeroed, so field may be any index inside the array.
        /// </summary>
        internal void ConcentratePopulatedHVals(float[] hVals, int field)
        {
            float fac = 0;
            for (int i = 0; i < hVals.Length; i++)
            {
                fac += hVals[i];
                hVals[i] = 0;
            }
            hVals[field] = fac;
        }
        /// <summary>
        /// Writes the damage split for one hit into hVals, one slot per damage type index. It
        /// zeroes the array, fills one or two slots from field 0 (type 4) or field 1 (type 1),
        /// scaled by the session's mission tier attack adjust, and then applies the character's
        /// buffs. Other types leave every slot at zero.
        /// </summary>
        internal void PopulateHVals(float[] hVals, Character character)
        {
            for (int i = 0; i < hVals.Length; i++)
            {
                hVals[i] = 0;
            }
            // targIdx defaults to slot 0, so a type 1 element of 0 or one not listed below puts
            // all damage in slot 0. The switch reads monsterElem directly, so a script element
            // returned by GetElem does not change the split.
            int targIdx = 0;
            int targIdx2 = -1;

            switch (mDef.type)
            {
                case 4:
                    // Type 4 puts the full adjusted field 0 value in slot 0. The type 1 table
                    // writes indices up to 5, so the array needs at least six slots for that type.
                    hVals[targIdx] = GetFieldFloat(0) * ProjectMage.gamestate.GameSessionMgr.gameSession.missionTierAdjustor.GetAttackAdjust(character);
                    break;
                case 1:
                    if (monsterElem > 0)
                    {
                        switch (monsterElem)
                        {
                            case 10:    targIdx = 1;    targIdx2 = 5;   break;
                            case 11:    targIdx = 1;    targIdx2 = 3;   break;
                            case 14:    targIdx = 2;                    break;
                            case 2:     targIdx = 2;    targIdx2 = 5;   break;
                            case 15:    targIdx = 4;    targIdx2 = 0;   break;
                            case 16:    targIdx = 4;                    break;
                            case 17:    targIdx = 4;    targIdx2 = 2;   break;
                            case 18:
                            case 25:
                                targIdx = 5;
                                targIdx2 = 3;
                                break;
                            case 20:    targIdx = 3;    targIdx2 = 4;   break;
                            case 7:     targIdx = 2;    targIdx2 = 0;   break;
                            case 12:    targIdx = 5;    targIdx2 = 4;   break;
                            case 1:     targIdx = 1;                    break;
                            case 6:     targIdx = 1;    targIdx2 = 0;   break;
                            case 4:     targIdx = 3;                    break;
                            case 9:     targIdx = 3;    targIdx2 = 0;   break;
                            case 21:    targIdx = 5;                    break;
                            case 19:    targIdx = 5;    targIdx2 = 0;   break;
                            case 8:     targIdx = 2;    targIdx2 = 3;   break;
                            case 3:
                            case 22:
                                targIdx = 1;
                                targIdx2 = 4;
                                break;
                            case 13:    targIdx = 2;    targIdx2 = 1;   break;
                            case 26:    targIdx = 5;                    break;
                        }
                    }

                    // Two-slot elements split the damage evenly. With field 1 at 40 and an adjust
                    // of 1, element 10 gives hVals[1] = 20 and hVals[5] = 20, while element 14
                    // gives hVals[2] = 40.
                    if (targIdx2 > -1)
                    {
                        hVals[targIdx] = GetFieldFloat(1) * 0.5f * ProjectMage.gamestate.GameSessionMgr.gameSession.missionTierAdjustor.GetAttackAdjust(character);    //<- Monster element damage
                        hVals[targIdx2] = hVals[targIdx];
                    }
                    else
                    {
                        hVals[targIdx] = GetFieldFloat(1) * ProjectMage.gamestate.GameSessionMgr.gameSession.missionTierAdjustor.GetAttackAdjust(character); //<- Monster element damage
                    }
                    break;
            }

            // With a null character, the buff multipliers are skipped.
            if (character != null)
            {
                // Buff slots 21 and 16 stack multiplicatively across every slot: 20 becomes 40
                // with the first, 30 with the second alone, and 60 with both.
                if (character.buffs.buff[21].duration > 0)
                {
                    for (int i = 0; i < hVals.Length; i++)
                    {
                        hVals[i] *= 2;
                    }
                }
                if (character.buffs.buff[16].duration > 0)
                {
                    for (int i = 0; i < hVals.Length; i++)
                    {
                        hVals[i] *= 1.5f;
                    }
                }
            }
        }
        /// <summary>
        /// Returns a block factor. A type 0 player gets the equipped weapon's loot field 31 as a
        /// percentage (40 gives 0.4), or 0.5 when there is no equipped weapon item or its loot
        /// entry is null. Every non-player and every other type gets 1.
        /// </summary>
        internal float GetBlockDamage(Character character)
        {
            switch (mDef.type)
            {
                case 0:
                    {
                        if (character.playerIdx > -1)
                        {
                            Player p = character.GetPlayer();
                            PlayerItem pItm = p.equipment.GetEquippedPlayerItem(p.equipment.GetWeaponSlotIdx());
                            if (pItm != null)
                            {
                                LootHero.loot.LootDef iLoot = LootHero.loot.LootCatalog.lootDef[pItm.lootIdx];
                                if (iLoot != null)
                                {
                                    return iLoot.lootField[31].fData / 100;
                                }
                            }
                            return 0.5f;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                default:
                    {
                        return 1;
                    }
            }
        }
        /// <summary>
        /// Returns 0 when field is at or past the end of monsterField, so a short definition reads
        /// as zero instead of throwing.
        /// </summary>
        internal float GetFieldFloat(int field)
        {
            if (field < mDef.monsterField.Count)
            {
                return mDef.monsterField[field].fData;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Returns an empty string past the end; PlayVox and PlayStep pass this result straight to
        /// the sound bank lookup.
        /// </summary>
        internal string GetFieldString(int field)
        {
            if (field < mDef.monsterField.Count)
            {
                return mDef.monsterField[field].strData;
            }
            else
            {
                return "";
            }
        }
        internal int GetFieldInt(int field)
        {
            if (field < mDef.monsterField.Count)
            {
                return mDef.monsterField[field].iData;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Players use their own stats. Type 1 scales field 0 by the mission tier HP adjust, so 200
        /// with an adjust of 1.5 gives 300, and every other type gets 100.
        /// </summary>
        internal float GetMaxHP(Character character)
        {
            //Get the character's max HP
            if (character.playerIdx > -1)
            {
                return PlayerMgr.player[character.playerIdx].stats.GetMaxHP(true);
            }

            switch (mDef.type)
            {
                case 1:
                    return GetFieldFloat(0) * ProjectMage.gamestate.GameSessionMgr.gameSession.missionTierAdjustor.GetHPAdjust(character);
            }
            return 100;
        }
        /// <summary>
        /// Non-players of every type get a fixed 10 for rage, and GetMaxMP does the same for MP.
        /// </summary>
        internal float GetMaxRage(Character character)
        {
            //Get the character's max Rage
            if (character.playerIdx > -1)
            {
                return PlayerMgr.player[character.playerIdx].stats.GetMaxRage();
            }
            return 10;
        }
        internal float GetMaxMP(Character character)
        {
            //Get the character's max MP
            if (character.playerIdx > -1)
            {
                return PlayerMgr.player[character.playerIdx].stats.GetMaxMP(true);
            }
            return 10;
        }
        /// <summary>
        /// Type 1 stamina comes straight from field 17 with no tier adjust, and other non-players
        /// get 100.
        /// </summary>
        internal float GetMaxStamina(Character character)
        {
            //Get the character's max Stamina
            if (character.playerIdx > -1)
            {
                return PlayerMgr.player[character.playerIdx].stats.GetMaxStamina(true);
            }

            switch (mDef.type)
            {
                case 1:
                    return GetFieldFloat(17);
            }
            return 100;
        }
        /// <summary>
        /// Type 1 poise grows with the ally count for bosses and for characters with a mageIdx:
        /// bonus = 1 + 0.6 × allies, so with 2 allies a field 39 of 50 becomes 2.2 × 50 = 110.
        /// Other non-players get 0.
        /// </summary>
        internal float GetMaxPoise(Character character)
        {
            //Get the character's max Poise
            if (character.playerIdx > -1)
            {
                return PlayerMgr.player[character.playerIdx].stats.GetMaxPoise();
            }

            switch (mDef.type)
            {
                case 1:
                    {
                        float bonus = 1;
                        if (character.boss || character.mageIdx > -1)
                        {
                            bonus += 0.6f * NetworkMgr.Instance.GetAllyCount();
                        }

                        return bonus * GetFieldFloat(39);
                    }
            }
            return 0;
        }
        /// <summary>
        /// Defense against one damage type index from 0 to 5. Type 1 reads fields 2 to 7 (the
        /// damage type plus two) and adds warpDef. Players use their equipment, which gets no warp
        /// bonus.
        /// </summary>
        internal float GetDefense(int damageType,Character character)
        {
            // warpDef is 1000 only in the first half of an active warp; with warpDuration 30,
            // frames above 0 and below 15 qualify. It is computed for every type but used only in
            // the type 1 branch.
            float warpDef = 0;
            if (character.warp.active
                && character.warp.warpFrame > 0
                && character.warp.warpFrame < character.warp.warpDuration / 2)
            {
                warpDef = 1000;
            }

            switch (mDef.type)
            {
                case 0:
                    if (character.playerIdx > -1)
                    {
                        return PlayerMgr.player[character.playerIdx].equipment.GetDefense(damageType, true);
                    }
                    break;
                case 1:
                    switch (damageType)
                    {
                        case 0: return mDef.monsterField[2].fData + warpDef;
                        case 1: return mDef.monsterField[3].fData + warpDef;
                        case 2: return mDef.monsterField[4].fData + warpDef;
                        case 3: return mDef.monsterField[5].fData + warpDef;
                        case 4: return mDef.monsterField[6].fData + warpDef;
                        case 5: return mDef.monsterField[7].fData + warpDef;
                    }
                    // A type 1 damage type outside 0 to 5, a type 0 non-player and any other type
                    // all end at 0.
                    break;
            }

            return 0;
        }
        /// <summary>
        /// Reports whether stamina may regenerate in the character's current animation, and at what
        /// rate through fac. fac is left untouched when the result is false, so it only carries a
        /// value after a true return.
        /// </summary>
        internal bool GetStaminaRegain(Character character, ref float fac)
        {
            // Idle or running gives the full rate for every type; the animation-specific rates
            // below apply only to type 0.
            if (GetIdleOrRunning(character))
            {
                fac = 1;
                return true;
            }

            switch (mDef.type)
            {
                case 0:
                    switch (character.anim.animName)
                    {
                        // fly regains at half rate, landing and ladder at full rate, and hit
                        // reactions at 0.45.
                        case "fly":
                            fac = 0.5f;
                            return true;
                        case "land":
                        case "ladder":
                        case "hitland":
                            fac = 1;
                            return true;
                        case "hit":
                        case "jlift":
                        case "bounce":
                        case "lhit":
                            fac = 0.45f;
                            return true;
                        default:
                            if (character.playerIdx > -1)
                            {
                                // Other animations regain only for players with charm 12 or buff
                                // 23, and only while blocking, aiming ranged or flying idle.
                                // Example: a charm value of 2 plus the buff gives 3, which times
                                // 0.1 is a rate of 0.3.
                                float extraStamina = character.GetPlayer().equipment.GetCharmVal(12);
                                if (character.buffs.buff[23].duration > 0)
                                {
                                    extraStamina++;
                                }
                                if (extraStamina > 0)
                                {
                                    extraStamina *= 0.1f;
                                    // These checks go through mDef.gameMonster rather than this,
                                    // so they use whichever GameMonster the definition holds.
                                    if (mDef.gameMonster.IsBlockIdleOrIn(character) || mDef.gameMonster.IsRangedIdle(character) || mDef.gameMonster.GetIdleFlying(character))
                                    {
                                        fac = extraStamina;
                                        return true;
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// For type 1, the idle and run animation names come from fields 10 to 13, the same fields
        /// played by SetAnimIdle, SetAnimRunStart, SetAnimRunEnd and SetAnimRun. Backup animations
        /// also count when canBackup is set.
        /// </summary>
        internal bool GetIdleOrRunning(Character character)
        {
            switch (mDef.type)
            {
                case 1:
                    if (character.anim.animName == mDef.monsterField[10].strData
                        || character.anim.animName == mDef.monsterField[11].strData
                        || character.anim.animName == mDef.monsterField[12].strData
                        || character.anim.animName == mDef.monsterField[13].strData)
                    { return true; }
                    else if (canBackup && (character.anim.animName == "backupstart"
                        || character.anim.animName == "backupend"
                        || character.anim.animName == "backup")) { return true; }

                    break;
                // For all other types, the player's equipment set is checked first, then a fixed
                // list of walk, run, sprint, hover, bound and idle names.
                default:
                    if (character.playerIdx > -1 && PlayerMgr.player[character.playerIdx].equipment.anim.IsRunStartOrRunningOrEndOrIdle(character.anim.animName))
                    {
                        return true;
                    }

                    switch (character.anim.animName)
                    {
                        case "sprintend":
                        case "sprintrun":
                        case "walkstart":
                        case "walkend":
                        case "walk":
                        case "walkrun":
                        case "runwalk":
                        case "runstart":
                        case "runend":
                        case "run":
                        case "landrun":
                        case "landrunstart":
                        case "hidle":
                        case "boundidle":
                        case "boundrunstart":
                        case "boundrunend":
                        case "boundrun":
                        case "hrunstart":
                        case "hrunend":
                        case "hrun":
                        case "idle":
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Matches flying and parachute animations. The switch has only a default, so the answer is
        /// the same for every type and for players.
        /// </summary>
        internal bool GetIdleFlying(Character character)
        {
            switch (mDef.type)
            {
                default:
                    switch (character.anim.animName)
                    {
                        case "fly":
                        case "chute":
                        case "chuteout":
                        case "chutecatch":
                        case "chuteloss":
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Depends on canBackup from ProcessFlags, not on the type; without all three backup
        /// animations this always returns false.
        /// </summary>
        internal bool GetBackingUp(Character character)
        {
            if (canBackup)
            {
                switch (character.anim.animName)
                {
                    case "backup":
                    case "backupstart":
                    case "backupend":
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Like GetIdleOrRunning, but without the idle animations: type 1 checks only fields 11 to
        /// 13, and the fixed list drops idle, hidle and boundidle. Backup animations are not
        /// counted here.
        /// </summary>
        internal bool GetRunning(Character character)
        {
            switch (mDef.type)
            {
                case 1:
                    if (character.anim.animName == mDef.monsterField[11].strData
                        || character.anim.animName == mDef.monsterField[12].strData
                        || character.anim.animName == mDef.monsterField[13].strData)
                    { return true; }
                    break;
                default:
                    // Players are checked with the equipment's run test that leaves out idle,
                    // before the fixed list.
                    if (character.playerIdx > -1 && PlayerMgr.player[character.playerIdx].equipment.anim.IsRunStartOrRunningOrEnd(character.anim.animName))
                    {
                        return true;
                    }

                    switch (character.anim.animName)
                    {
                        case "sprintstart":
                        case "sprintrun":
                        case "walkstart":
                        case "walkend":
                        case "walk":
                        case "walkrun":
                        case "runwalk":
                        case "runstart":
                        case "runend":
                        case "run":
                        case "landrun":
                        case "landrunstart":
                        case "boundrunstart":
                        case "boundrunend":
                        case "boundrun":
                        case "hrunstart":
                        case "hrunend":
                        case "hrun":
                            return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Deducts stamina for one action. The base cost is 5 for type 1 and for non-players, or
        /// the player's equipment stamina value, multiplied by fac.
        /// </summary>
        internal void BurnStamina(Character c)
        {
            float fac = 1f;
            // fac starts from the character's staminaFac when that is positive, else 1. A player's
            // artifact 3 value then cuts it by that many percent, and the weapon adjust multiplies
            // it. Example: staminaFac 0, artifact 20 and weapon adjust 1.2 give 1 × 0.8 × 1.2 =
            // 0.96, so a cost of 5 becomes 4.8.
            if (c.staminaFac > 0)
            {
                fac = c.staminaFac;
            }
            if (c.playerIdx > -1)
            {
                Player p = c.GetPlayer();
                fac *= 1 - p.equipment.GetArtifactVal(3) * 0.01f;
                fac *= p.equipment.GetWeaponStaminaBurnAdjust();
            }

            // Nothing here clamps the result, so stamina can drop below zero; SetSprintAttack
            // checks for stamina >= 0 before setting a player's sprint attack.
            switch (mDef.type)
            {
                case 1:
                    c.stamina -= 5f * fac;
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        Player player = PlayerMgr.player[c.playerIdx];
                        // The equipment stamina value is scaled by the same fac, so the artifact
                        // and weapon adjustments apply to it exactly once.
                        c.stamina -= player.equipment.GetEquipmentStamina() * fac;
                    }
                    else
                    {
                        c.stamina -= 5f*fac;
                    }
                    break;
            }
        }
        /// <summary>
        /// Type 1 uses the same field 14 animation as its normal attack. A player's CharAttack
        /// still runs when negative stamina stops the equipment sprint attack from being set.
        /// </summary>
        internal void SetSprintAttack(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[14].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        c.buffs.CharAttack(true);
                        if (c.stamina >= 0)
                        {
                            PlayerMgr.player[c.playerIdx].equipment.anim.SetSprintAttack(c);
                        }
                    }
                    else
                    {
                        c.anim.SetAnim("swordattack");
                    }
                    break;
            }
        }
        /// <summary>
        /// Only type 1 plays reachatk; every other type keeps its current animation.
        /// </summary>
        internal void SetAnimReachAtk(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("reachatk");
                    break;
            }
        }

        /// <summary>
        /// Type 1 plays field 14. Players get the ground attack from idle or running and the normal
        /// attack otherwise, and other characters play swordattack.
        /// </summary>
        internal void SetAnimAttack(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[14].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        c.buffs.CharAttack(true);
                        Player p = PlayerMgr.player[c.playerIdx];
                        if (p.equipment.anim.IsIdleOrRunning(c))
                        {
                            p.equipment.anim.SetGAttack(c);
                        }
                        else
                        {
                            p.equipment.anim.SetAttack(c);
                        }
                    }
                    else
                    {
                        c.anim.SetAnim("swordattack");
                    }
                    break;
            }
        }
        /// <summary>
        /// Type 1 plays field 15. Players pick the ground strong attack only from idle, a narrower
        /// test than the idle-or-running one in SetAnimAttack.
        /// </summary>
        internal void SetAnimStrong(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[15].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        c.buffs.CharAttack(true);
                        Player p = PlayerMgr.player[c.playerIdx];
                        if (p.equipment.anim.IsIdle(c))
                        {
                            p.equipment.anim.SetGStrong(c);
                        }
                        else
                        {
                            p.equipment.anim.SetStrong(c);
                        }
                    }
                    else
                    {
                        c.anim.SetAnim("swordstrong");
                    }
                    break;
            }
        }
        /// <summary>
        /// Type 1 has no separate fatk, fstrong or roll attack; all three play field 14, like a
        /// normal attack.
        /// </summary>
        internal void SetAnimFatk(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[14].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        c.buffs.CharAttack(true);
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetFAtk(c);
                    }
                    else
                    {
                        c.anim.SetAnim("fatk");
                    }
                    break;
            }
        }
        internal void SetAnimFstrong(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[14].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        c.buffs.CharAttack(true);
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetFStrong(c);
                    }
                    else
                    {
                        c.anim.SetAnim("fstrong");
                    }
                    break;
            }
        }
        /// <summary>
        /// Unlike the other player attack setters, the roll attack does not call CharAttack.
        /// </summary>
        internal void SetAnimRollAttack(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[14].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetRollAttack(c);
                    }
                    else
                    {
                        c.anim.SetAnim("swordrollatk");
                    }
                    break;
            }
        }
        /// <summary>
        /// Players also start a parry when the block begins, but only if the parry cooldown has run
        /// out; type 1 and non-players only change animation.
        /// </summary>
        internal void SetAnimBlockIn(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("shieldin");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        Player p = PlayerMgr.player[c.playerIdx];
                        if (p.equipment.anim.IsIdleOrRunning(c))
                        {
                            p.equipment.anim.SetGBlockIn(c);
                        }
                        else
                        {
                            p.equipment.anim.SetBlockIn(c);
                        }

                        // parryCooldown lives on c.update. Entering block again while it is still
                        // positive starts no parry.
                        if (c.update.parryCooldown <= 0)
                        {
                            c.update.SetParry();
                        }
                    }
                    else
                    {
                        c.anim.SetAnim("shieldin");
                    }
                    break;
            }
        }
        /// <summary>
        /// The ranged setters share one pattern: type 1 and non-players play the fixed bow name,
        /// while players let their equipment choose the animation.
        /// </summary>
        internal void SetAnimRangedIn(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("bowin");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetRangedIn(c);
                    }
                    else
                    {
                        c.anim.SetAnim("bowin");
                    }
                    break;
            }
        }
        internal void SetAnimFRangedIn(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("fbowin");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetFRangedIn(c);
                    }
                    else
                    {
                        c.anim.SetAnim("fbowin");
                    }
                    break;
            }
        }
        internal void SetAnimFRangedOut(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("fbowout");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetFRangedOut(c);
                    }
                    else
                    {
                        c.anim.SetAnim("fbowout");
                    }
                    break;
            }
        }
        /// <summary>
        /// A type 0 player gets charm 25 at one tenth plus the weapon's loot field 32 as a
        /// percentage, so charm 3 and field 25 give 0.3 + 0.25 = 0.55. Without a weapon, only the
        /// charm part counts; everyone else gets 0.
        /// </summary>
        internal float GetBlockStamina(Character character)
        {
            switch (mDef.type)
            {
                case 0:
                    {
                        if (character.playerIdx > -1)
                        {
                            Player p = character.GetPlayer();
                            float val = p.equipment.GetCharmVal(25) * 0.1f;
                            PlayerItem pItm = p.equipment.GetEquippedPlayerItem(p.equipment.GetWeaponSlotIdx());
                            if (pItm != null)
                            {
                                LootHero.loot.LootDef iLoot = LootHero.loot.LootCatalog.lootDef[pItm.lootIdx];
                                // Unlike GetBlockDamage, this checks that the loot entry has a
                                // field 32 before reading it.
                                if (iLoot != null && 32 < iLoot.lootField.Count)
                                {
                                    return val + iLoot.lootField[32].fData / 100;
                                }
                            }
                            return val;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                default:
                    return 0;
            }
        }
        internal void SetAnimRanged(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("bow");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetRanged(c);
                    }
                    else
                    {
                        c.anim.SetAnim("bow");
                    }
                    break;
            }
        }
        /// <summary>
        /// Players count when their equipment says so, but then fall back to the plain bow name
        /// rather than returning false, so a player in the generic bow animation also matches.
        /// </summary>
        internal bool IsAnimRanged(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    return c.anim.animName == "bow";
                default:
                    if (c.playerIdx > -1
                        && PlayerMgr.player[c.playerIdx].equipment.anim.IsRanged(c))
                    {
                        return true;
                    }
                    return c.anim.animName == "bow";
            }
        }
        internal void SetAnimRangedOut(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("bowout");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetRangedOut(c);
                    }
                    else
                    {
                        c.anim.SetAnim("bowout");
                    }
                    break;
            }
        }
        internal void SetAnimRangedAdv(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("bowadv");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetRangedAdv(c);
                    }
                    else
                    {
                        c.anim.SetAnim("bowadv");
                    }
                    break;
            }
        }
        internal void SetAnimRangedRet(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("bowret");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetRangedRet(c);
                    }
                    else
                    {
                        c.anim.SetAnim("bowret");
                    }
                    break;
            }
        }
        internal void SetAnimRangedAtk(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("bowatk");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        c.buffs.CharAttack(true);
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetRangedAtk(c);
                    }
                    else
                    {
                        c.anim.SetAnim("bowatk");
                    }
                    break;
            }
        }
        internal void SetAnimFRangedAtk(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("fbowatk");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        c.buffs.CharAttack(true);
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetFRangedAtk(c);
                    }
                    else
                    {
                        c.anim.SetAnim("fbowatk");
                    }
                    break;
            }
        }
        internal void SetAnimBlockOut(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("shieldout");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetBlockOut(c);
                    }
                    else
                    {
                        c.anim.SetAnim("shieldout");
                    }
                    break;
            }
        }
        /// <summary>
        /// The second SetAnim argument is passed as true for the absorb animation. Non-type-1
        /// characters also reset script.blockAbsFrame to 1, while type 1 leaves it alone.
        /// </summary>
        internal void SetAnimBlockAbs(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("shieldblock",true);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetBlockAbs(c);
                        c.script.blockAbsFrame = 1;
                    }
                    else
                    {
                        c.anim.SetAnim("shieldblock", true);
                        c.script.blockAbsFrame = 1;
                    }
                    break;
            }
        }
        /// <summary>
        /// Type 1 and non-players play parry; players let their equipment choose.
        /// </summary>
        internal void SetAnimBlockAtk(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("parry");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetBlockAtk(c);
                    }
                    else
                    {
                        c.anim.SetAnim("parry");
                    }
                    break;
            }
        }

        internal void SetAnimBlockAdv(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("shieldadv");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetBlockAdv(c);
                    }
                    else
                    {
                        c.anim.SetAnim("shieldadv");
                    }
                    break;
            }
        }
        internal void SetAnimBlockRet(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("shieldret");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetBlockRet(c);
                    }
                    else
                    {
                        c.anim.SetAnim("shieldret");
                    }
                    break;
            }
        }
        internal void SetAnimBlock(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim("shield");
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        PlayerMgr.player[c.playerIdx].equipment.anim.SetBlock(c);
                    }
                    else
                    {
                        c.anim.SetAnim("shield");
                    }
                    break;
            }
        }
        /// <summary>
        /// Unlike IsAnimRanged, a player is judged only by their equipment, with no fallback to the
        /// plain shield name.
        /// </summary>
        internal bool IsAnimBlock(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    return c.anim.animName == "shield";
                default:
                    if (c.playerIdx > -1)
                    {
                        return PlayerMgr.player[c.playerIdx].equipment.anim.IsBlock(c);
                    }
                    return c.anim.animName == "shield";
            }
        }
        internal bool IsAnimBlockAbs(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    return c.anim.animName == "shieldblock";
                default:
                    if (c.playerIdx > -1)
                    {
                        return PlayerMgr.player[c.playerIdx].equipment.anim.IsBlockAbs(c);
                    }
                    return c.anim.animName == "shieldblock";
            }
        }
        /// <summary>
        /// Returns a name only, without setting it: field 16 for type 1, and the generic special
        /// for every other type.
        /// </summary>
        internal string GetAnimSpecial()
        {
            switch (mDef.type)
            {
                case 1:
                    return mDef.monsterField[16].strData;
            }
            return "special";
        }
        /// <summary>
        /// Players use the equipment run start only from idle or when overburdened; otherwise, and
        /// for non-players, the generic runstart plays.
        /// </summary>
        internal void SetAnimRunStart(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[11].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        Player p = PlayerMgr.player[c.playerIdx];
                        if (p.equipment.anim.IsIdle(c) || p.equipment.GetOverburdened())
                        {
                            p.equipment.anim.SetRunStart(c);
                            return;
                        }
                    }
                    c.anim.SetAnim("runstart");
                    break;
            }
        }
        internal bool IsAnimRunStart(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    return c.anim.animName == mDef.monsterField[11].strData;
                default:
                    if (c.playerIdx > -1
                        && PlayerMgr.player[c.playerIdx].equipment.anim.IsRunStart(c))
                    {
                        return true;
                    }
                    if (c.anim.animName == "runstart")
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
        internal void SetAnimRunEnd(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[12].strData);
                    break;
                default:
                    // Horizontal speed is clamped to ±260 before stopping, so 400 becomes 260 and
                    // -300 becomes -260; type 1 keeps its speed.
                    if (c.traj.X < -260f)
                    {
                        c.traj.X = -260f;
                    }
                    if (c.traj.X > 260f)
                    {
                        c.traj.X = 260f;
                    }
                    if (c.playerIdx > -1)
                    {
                        Player p = PlayerMgr.player[c.playerIdx];
                        // A player gets the equipment run end only when already in an equipment
                        // run animation; any other state gets the generic runend.
                        if (p.equipment.anim.IsRunStartOrRunningOrEnd(c.anim.animName))
                        {
                            p.equipment.anim.SetRunEnd(c);
                        }
                        else
                        {
                            c.anim.SetAnim("runend");
                        }
                    }
                    else
                    {
                        c.anim.SetAnim("runend");
                    }
                    break;
            }
        }
        internal bool IsAnimRunEnd(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    return c.anim.animName == mDef.monsterField[12].strData;
                default:
                    if (c.playerIdx > -1
                        && PlayerMgr.player[c.playerIdx].equipment.anim.IsRunEnd(c))
                    {
                        return true;
                    }
                    if (c.anim.animName == "runend")
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Players move to the equipment run only from the equipment run start; everyone else plays
        /// the generic run.
        /// </summary>
        internal void SetAnimRun(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[13].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        Player p = PlayerMgr.player[c.playerIdx];
                        if (p.equipment.anim.IsRunStart(c))
                        {
                            p.equipment.anim.SetRun(c);
                        }
                        else
                        {
                            c.anim.SetAnim("run");
                        }
                    }
                    else
                    {
                        c.anim.SetAnim("run");
                    }
                    break;
            }
        }
        /// <summary>
        /// A player leaving an equipment run end goes to the equipment idle unless overburdened;
        /// every other path plays the generic idle.
        /// </summary>
        internal void SetAnimIdle(Character c)
        {
            switch (mDef.type)
            {
                case 1:
                    c.anim.SetAnim(mDef.monsterField[10].strData);
                    break;
                default:
                    if (c.playerIdx > -1)
                    {
                        Player p = PlayerMgr.player[c.playerIdx];
                        if (p.equipment.anim.IsRunEnd(c))
                        {
                            if (p.equipment.GetOverburdened())
                            {
                                c.anim.SetAnim("idle");
                            }
                            else
                            {
                                p.equipment.anim.SetIdle(c);
                            }
                        }
                        else
                        {
                            c.anim.SetAnim("idle");
                        }
                    }
                    else
                    {
                        c.anim.SetAnim("idle");
                    }
                    break;
            }
        }
        /// <summary>
        /// The range and cooldown getters follow one table. Type 0 gets fixed values (minimums 0,
        /// maximums and verticals 200, strong cooldown 3, other cooldowns 0). Type 1 reads fields
        /// 27 to 30 for attack, 31 to 34 for strong and 35 to 38 for special (min, max, vertical,
        /// cooldown). All other types get 0.
        /// </summary>
        internal float GetAttackRangeMin()
        {
            switch (mDef.type)
            {
                case 0:
                    return 0;
                case 1:
                    return mDef.monsterField[27].fData;
            }
            return 0;
        }
        internal float GetAttackRangeMax()
        {
            switch (mDef.type)
            {
                case 0:
                    return 200;
                case 1:
                    return mDef.monsterField[28].fData;
            }
            return 0;
        }
        /// <summary>
        /// Type 4 reads field 1, type 1 reads field 41, and every other type gets 1.
        /// </summary>
        internal float GetPoiseAttack()
        {
            switch (mDef.type)
            {
                default:
                    return 1;
                case 4:
                    return mDef.monsterField[1].fData;
                case 1:
                    return mDef.monsterField[41].fData;
            }
        }
        internal float GetAttackRangeVert()
        {
            switch (mDef.type)
            {
                case 0:
                    return 200;
                case 1:
                    return mDef.monsterField[29].fData;
            }
            return 0;
        }
        internal float GetAttackCooldown()
        {
            switch (mDef.type)
            {
                case 1:
                    return mDef.monsterField[30].fData;
            }
            return 0;
        }

        internal float GetStrongCooldown()
        {
            switch (mDef.type)
            {
                case 0:
                    return 3;
                case 1:
                    return mDef.monsterField[34].fData;
            }
            return 0;
        }
        internal float GetSpecialCooldown()
        {
            switch (mDef.type)
            {
                case 1:
                    return mDef.monsterField[38].fData;
            }
            return 0;
        }
        internal float GetStrongRangeMin()
        {
            switch (mDef.type)
            {
                case 0:
                    return 0;
                case 1:
                    return mDef.monsterField[31].fData;
            }
            return 0;
        }
        internal float GetStrongRangeMax()
        {
            switch (mDef.type)
            {
                case 0:
                    return 200;
                case 1:
                    return mDef.monsterField[32].fData;
            }
            return 0;
        }
        internal float GetStrongRangeVert()
        {
            switch (mDef.type)
            {
                case 0:
                    return 200;
                case 1:
                    return mDef.monsterField[33].fData;
            }
            return 0;
        }
        internal float GetSpecialRangeMin()
        {
            switch (mDef.type)
            {
                case 0:
                    return 0;
                case 1:
                    return mDef.monsterField[35].fData;
            }
            return 0;
        }
        /// <summary>
        /// Shield time and cooldown (fields 60 and 61) and dodge cooldown and window (fields 65 and
        /// 66) read iData and return it as a float; type 0 and all other types get 0.
        /// </summary>
        internal float GetShieldTime()
        {
            switch (mDef.type)
            {
                case 0:
                    return 0;
                case 1:
                    return mDef.monsterField[60].iData;
            }
            return 0;
        }
        internal float GetDodgeCooldown()
        {
            switch (mDef.type)
            {
                case 0:
                    return 0;
                case 1:
                    return mDef.monsterField[65].iData;
            }
            return 0;
        }
        internal float GetDodgeWindow()
        {
            switch (mDef.type)
            {
                case 0:
                    return 0;
                case 1:
                    return mDef.monsterField[66].iData;
            }
            return 0;
        }
        internal float GetShieldCooldown()
        {
            switch (mDef.type)
            {
                case 0:
                    return 0;
                case 1:
                    return mDef.monsterField[61].iData;
            }
            return 0;
        }
        internal float GetSpecialRangeMax()
        {
            switch (mDef.type)
            {
                case 0:
                    return 200;
                case 1:
                    return mDef.monsterField[36].fData;
            }
            return 0;
        }
        internal float GetSpecialRangeVert()
        {
            switch (mDef.type)
            {
                case 0:
                    return 200;
                case 1:
                    return mDef.monsterField[37].fData;
            }
            return 0;
        }
    }
}
