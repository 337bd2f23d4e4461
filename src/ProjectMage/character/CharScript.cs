/*
 * Drives a character's animation scripting in two halves. DoScript runs the integer-coded commands
 * on an animation key frame, either inline or through grouped helpers for goto-setting,
 * conditional gotos, sound, interaction, grabs, face cues, leaps and warps, and aiming; any
 * unknown code is printed as a critical script error. Update runs each frame, turns held and
 * queued input into lastKey, and jumps the animation to the key a command has armed for that
 * input. The two halves share the gotos table, lastKey, mashThreshGoto and rollGotoFrame: commands
 * fill gotos, Update reads them, and ClearGotos empties them. Almost every effect lands on the
 * Character c given to the constructor, often through global managers such as CharMgr, PlayerMgr,
 * NetworkMgr and MonsterCatalog.
 */
namespace ProjectMage.character
{
    using Bestiary.monsters;
    using Chronicler.dialog;
    using Common;
    using LootHero.loot;
    using ProjectMage.character.script;
    using ProjectMage.director;
    using ProjectMage.gamestate;
    using ProjectMage.gamestate.mage;
    using ProjectMage.hit;
    using ProjectMage.Monsters;
    using ProjectMage.particles;
    using ProjectMage.particles.particles.magic;
    using ProjectMage.player;
    using ProjectMage.player.menu.levels;
    using ProjectMage.sfx;
    using Cyrira.character.def;
    using Cyrira.character.script;

    public class CharScript
    {
        /// <summary>
        /// Input chosen for the current frame, as a GOTOKEY_* index. Update does not reset it at
        /// the start of a frame, so a choice persists until a later input overwrites it, queued
        /// keys 100 to 103 or the item block clear it, or ClearGotos runs.
        /// </summary>
        public int lastKey;
        /// <summary>
        /// These constants index gotos. Each names an input that, once a script has armed it, makes
        /// Update jump the animation to the stored key. The GOTO check skips NONE, so gotos[0]
        /// never triggers a jump.
        /// </summary>
        public const int GOTOKEY_NONE = 0;
        public const int GOTOKEY_ATTACK = 1;
        public const int GOTOKEY_UPPER = 2;
        public const int GOTOKEY_LOWER = 3;
        public const int GOTOKEY_STRONG = 4;
        public const int GOTOKEY_STRONGUPPER = 5;
        public const int GOTOKEY_STRONGLOWER = 6;
        public const int GOTOKEY_ITEM = 7;
        public const int GOTOKEY_STRONGLIGHT = 8;
        public const int GOTOKEY_SECLOWER = 9;
        public const int GOTOKEY_GRAB = 10;
        public const int GOTOKEY_CHARGE = 11;
        public const int GOTOKEY_RELEASE = 12;
        public const int GOTOKEY_JUMP = 13;
        public const int GOTOKEY_OFF = 14;
        public const int GOTOKEY_HOLD_OFF = 15;
        public const int GOTOKEY_HOLD_X = 16;
        public const int GOTOKEY_ANY = 17;
        public const int GOTOKEY_AGGRO = 18;
        public const int GOTOKEY_NOTUP = 19;

        /// <summary>
        /// Must stay one more than the highest GOTOKEY value (19) so that every key indexes gotos
        /// within range.
        /// </summary>
        public const int TOTAL_GOTOS = 20;
        /// <summary>
        /// Target animation key for each GOTOKEY input, or -1 when that input is not armed. The
        /// goto-set commands fill it and ClearGotos resets it.
        /// </summary>
        public int[] gotos = new int[TOTAL_GOTOS];

        private Character c;
        /// <summary>
        /// Set by command 51 while the character is in state 0. While it is set, Update lets a jump
        /// press cancel to idle with pendingKey 2. ClearGotos does not reset it.
        /// </summary>
        public bool rollGotoFrame;
        /// <summary>
        /// Key index stored by command 71. ClearGotos returns it to -1 and zeroes mashCount at the
        /// same time.
        /// </summary>
        public int mashThreshGoto;
        public int mashCount;
        public int magicAutoCount;
        /// <summary>
        /// Used by command 97 to run a harvest against a grabbed local player, with the monster
        /// definition DoScript looked up.
        /// </summary>
        private CharHarvest harvest;

        //Charging
        public const int CHARGE_NONE = 0;
        public const int CHARGE_ATK = 1;
        public const int CHARGE_STRONG = 2;
        /// <summary>
        /// Command 55 sets it to CHARGE_ATK and command 56 to CHARGE_STRONG.
        /// </summary>
        public int chargeMode;

        public float chargeVal;
        /// <summary>
        /// Cooldown for command 153. That command sets it to 0.25 when its sound plays, and Update
        /// counts it down by realTime, so the sound plays at most once per 0.25 of real time.
        /// </summary>
        public float sfxFrame;
        /// <summary>
        /// Read by Update: a value above 0.5, while the character is not staggered, opens the roll
        /// and jump interrupt window.
        /// </summary>
        public float hitStunFrame;
        /// <summary>
        /// Read by Update: a value strictly between 0 and 0.8 also opens the roll and jump
        /// interrupt window.
        /// </summary>
        public float blockAbsFrame;
        public float juggleFrame;
        /// <summary>
        /// Element code set by command 86 from the command's string through
        /// Magic.GetElemFromString.
        /// </summary>
        public int scriptElem;

        /// <summary>
        /// Static, so every CharScript draws from one shared Rand for the random gotos and for the
        /// AI keyUp coin toss in command 18.
        /// </summary>
        private static Rand Rand = new Rand();

        public CharScript(Character c)
        {
            // Every goto starts disarmed. The -1 fill matters because the array's default of 0
            // would pass every > -1 test as an armed goto to key 0.
            for (int i = 0; i < gotos.Length; i++)
            {
                gotos[i] = -1;
            }

            // Uses the same -1 that ClearGotos writes, meaning no mash threshold key.
            mashThreshGoto = -1;

            this.c = c;
            // The harvest helper is built once for the same character and is not replaced
            // afterwards.
            harvest = new CharHarvest(c);
        }

        /// <summary>
        /// Picks lastKey from held and queued input in a fixed priority order, where later checks
        /// win. If the goto matching that key is armed, Update jumps the animation there and
        /// returns. Otherwise it runs the roll, block and jump interrupts. When any goto other than
        /// STRONGLIGHT is armed, it also runs the release logic or the blocking frame advance.
        /// frameTime feeds charge build-up and frame advance; realTime feeds only the sfx cooldown.
        /// </summary>
        public void Update(float frameTime, float realTime)
        {
            // Counts the command 153 cooldown down. It can drop below zero, which command 153
            // treats the same as zero.
            if (sfxFrame > 0)
                sfxFrame -= realTime;

            //Set last keys, later ones take precedence
            if (c.keys.keyAttack || c.keys.queuedKey == 4)
                lastKey = GOTOKEY_ATTACK;

            // An item press, or an item choice kept from an earlier frame, first clears lastKey,
            // including an ATTACK chosen just above. GOTOKEY_ITEM comes back only if the selected
            // item still passes every check below, so a kept item choice is checked again each
            // frame.
            if (c.keys.keyItem || lastKey == GOTOKEY_ITEM)
            {
                lastKey = GOTOKEY_NONE;
                
                // Characters without a player index (-1) never get the item key, because lastKey
                // was already cleared.
                if (c.playerIdx > -1)
                {
                    Player p = c.GetPlayer();
                    // The selected tool sits in equipment slot 9 + selTool. Its inventory index
                    // must be in range and must equal useItemIdx before the item is considered at
                    // all.
                    int itemIdx = p.equipment.equippedItem[9 + p.equipment.selTool];

                    if (itemIdx > -1 && itemIdx < p.equipment.invItem.Count && p.equipment.useItemIdx == itemIdx)
                    {
                        PlayerItem item = p.equipment.invItem[itemIdx];
                        LootDef def = LootCatalog.lootDef[item.lootIdx];
                        bool allowUse = true;

                        // Only loot of type 3 goes through these use restrictions. Any other type
                        // is rejected anyway by the type test in the final gate.
                        if (def.type == 3)
                        {
                            // Flag 87 forbids use outright and takes priority over the two
                            // branches below it.
                            if (def.flags.Contains(87))
                            {
                                allowUse = false;
                            }
                            else if (def.lootField[40].bData)
                            {
                                // This value is compared against the stack count of the item in
                                // equipment slot 21. For example, a value of 3 needs at least 3 in
                                // that stack.
                                int reqItemID = def.lootField[41].iData;

                                // Only the local player is held to this requirement. Remote
                                // players keep allowUse true, so their item choice is not vetoed
                                // here.
                                if (c.IsLocalPlayer())
                                {
                                    allowUse = false;

                                    // An empty slot 21 (-1) leaves use forbidden.
                                    if (p.equipment.equippedItem[21] > -1 && p.equipment.invItem[p.equipment.equippedItem[21]].count >= reqItemID)
                                    {
                                        allowUse = true;
                                    }
                                }
                            }
                            else if (def.flags.Contains(76))
                            {
                                // Flag 76 also forbids use, but it is reached only when neither
                                // flag 87 nor the field 40 branch matched.
                                allowUse = false;
                            }

                            // This check is independent of the branches above. For the local
                            // player, flag 78 forbids use when the slot 21 stack is already at its
                            // GetConsumableMax, for example count 5 against a max of 5.
                            if (c.IsLocalPlayer() && def.flags.Contains(78))
                            {
                                PlayerEquipment equip = p.equipment;

                                if (p.equipment.equippedItem[21] > -1)
                                {
                                    PlayerItem packL = equip.invItem[p.equipment.equippedItem[21]];
                                    int max = equip.GetConsumableMax(packL);

                                    if (packL.count >= max)
                                    {
                                        allowUse = false;
                                    }
                                }
                            }
                        }
                        
                        // Final gate: the item key needs a positive count, no veto, type 3 and no
                        // flag 24, all together.
                        if (item.count > 0 && allowUse && def.type == 3 && !def.flags.Contains(24))
                        {
                            lastKey = GOTOKEY_ITEM;
                        }
                    }
                }
            }

            // Attack with keyDown maps to GOTOKEY_UPPER and attack with keyUp to GOTOKEY_LOWER.
            // Because this comes after the item block, a directional attack overrides an item
            // choice made in the same frame.
            if (c.keys.keyAttack || c.keys.queuedKey == 4)
            {
                if (c.keys.keyDown)
                    lastKey = GOTOKEY_UPPER;
            }

            // If keyDown and keyUp are both held, LOWER wins because it is checked later.
            if (c.keys.keyAttack || c.keys.queuedKey == 4)
            {
                if (c.keys.keyUp)
                    lastKey = GOTOKEY_LOWER;
            }
            
            // Strong, or queuedKey 5, overrides every attack variant and the item choice above.
            if (c.keys.keyStrong || c.keys.queuedKey == 5)
                lastKey = GOTOKEY_STRONG;

            // Jump, or queuedKey 6, overrides strong.
            if (c.keys.keyJump || c.keys.queuedKey == 6)
                lastKey = GOTOKEY_JUMP;

            // The CHARGE and HOLD_X checks split on keyHoldX, so at most one of them applies in a
            // frame.
            if (gotos[GOTOKEY_CHARGE] > -1 && !c.keys.keyHoldX)
                lastKey = GOTOKEY_CHARGE;

            if (gotos[GOTOKEY_HOLD_X] > -1 && c.keys.keyHoldX)
                lastKey = GOTOKEY_HOLD_X;

            // RELEASE needs X, B and block all to be let go.
            if (gotos[GOTOKEY_RELEASE] > -1 && !c.keys.keyHoldX && !c.keys.keyHoldB && !c.keys.keyBlock)
                lastKey = GOTOKEY_RELEASE;

            // ANY is picked by any run, jump, attack or strong press. For an NPC it is also picked
            // when its dialog needs a shard use and no dialog is active.
            if (gotos[GOTOKEY_ANY] > -1)
            {
                if (c.keys.keyLeftRun || c.keys.keyRightRun || c.keys.keyJump || c.keys.keyAttack || c.keys.keyStrong)
                    lastKey = GOTOKEY_ANY;

                if (c.npcIdx > -1) {
                    if (DialogMgr.npcDialog[c.npcIdx].needsUseShard && !PlayerMgr.IsDialogActive())
                    {
                        lastKey = GOTOKEY_ANY;
                    }
                }
            }

            // NOTUP is picked in every frame where block is not held.
            if (gotos[GOTOKEY_NOTUP] > -1 && !c.keys.keyBlock)
                lastKey = GOTOKEY_NOTUP;

            // While the charge goto is armed, c.chargeVal grows by frameTime and is capped at 1.
            // For example, at 0.016 per frame the cap is reached after about 63 frames. Command 3
            // scales movement by this value.
            if (gotos[GOTOKEY_CHARGE] > -1)
            {
                c.chargeVal += frameTime;

                if (c.chargeVal > 1)
                    c.chargeVal = 1;
            }

            // AGGRO is checked last among the inputs, so it overrides everything when the AI is
            // active and alertState is above 0.
            if (gotos[GOTOKEY_AGGRO] > -1 && c.charAI.active && c.charAI.alertState > 0)
                lastKey = GOTOKEY_AGGRO;

            //Block check
            bool hasBlockGoto = false;
            // Any armed goto except STRONGLIGHT counts. The result decides whether the goto-window
            // roll, block and jump handling and the release and frame-advance logic run.
            for (int i = 0; i < gotos.Length; i++)
            {
                if (gotos[i] > -1 && i != GOTOKEY_STRONGLIGHT)
                    hasBlockGoto = true;
            }

            // Queued keys 100 to 103 cancel the input choice for this frame, so no goto jump
            // happens. The roll and block handling below still runs.
            if (c.keys.queuedKey == 102 || c.keys.queuedKey == 100 || c.keys.queuedKey == 101 || c.keys.queuedKey == 103)
            {
                lastKey = GOTOKEY_NONE;
            }
            
            //GOTO check
            if (lastKey != GOTOKEY_NONE)
            {
                // A STRONGLIGHT choice falls back to the STRONG goto when only STRONG is armed.
                if (lastKey == GOTOKEY_STRONGLIGHT && gotos[GOTOKEY_STRONG] != -1 && gotos[GOTOKEY_STRONGLIGHT] == -1)
                {
                    lastKey = GOTOKEY_STRONG;
                }
                
                // Once an armed goto matches, Update returns, even when the stamina rule blocks
                // the jump, and the roll and block handling is skipped for this frame. A blocked
                // choice leaves lastKey set, so the jump is tried again next frame unless new
                // input replaces it.
                if (gotos[lastKey] > -1)
                {
                    // Only the attack-type inputs are subject to the stamina rule. Jump, charge,
                    // item, hold, release, any, notup and aggro jumps go through at any stamina.
                    bool attackKey = lastKey == GOTOKEY_ATTACK || lastKey == GOTOKEY_UPPER || lastKey == GOTOKEY_LOWER || lastKey == GOTOKEY_OFF || lastKey == GOTOKEY_STRONG || lastKey == GOTOKEY_STRONGLIGHT;

                    //Prevent attacking with no stam
                    if (!attackKey || !(c.stamina < 0 && (c.playerIdx > -1 || c.update.staggerFrame > 0)))
                    {
                        //Flying monsters take off when aggroed
                        if (lastKey == GOTOKEY_AGGRO && MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.fliesAway)
                        {
                            // On an aggro jump, a monster whose definition has fliesAway switches
                            // to state 2 with zero hover velocity and its hover target at its
                            // current location.
                            c.state = 2;
                            c.hoverTraj = new Vector2();
                            c.hoverTarg = c.loc;
                        }

                        // When the current animation allows combo turning, held run direction sets
                        // facing before the jump: right gives 1, left gives 0, and left wins if
                        // both are held.
                        if (c.anim.canComboTurn)
                        {
                            if (c.keys.keyRightRun)
                                c.face = 1;
                            if (c.keys.keyLeftRun)
                                c.face = 0;
                        }

                        //Check for charge versions of certain attacks
                        if (lastKey == GOTOKEY_CHARGE)
                        {
                            // The charge goto ignores its stored key and steps to the key after
                            // the current one. Swipe count and stamina burn are reset as for an
                            // ordinary attack jump.
                            c.anim.Gotoframe(c.anim.key + 1);
                            c.update.hitSwipeCount = 0;
                            c.update.burnedStamina = false;
                        }
                        else if (lastKey == GOTOKEY_ITEM)
                        {
                            // An item jump uses the NoReset variant, then disarms every goto and
                            // clears lastKey through ClearGotos.
                            c.anim.GotoframeNoReset(gotos[lastKey]);
                            ClearGotos();
                        }
                        else
                        {
                            // Records 0 for the light attack family and 1 for the strong family.
                            // The other inputs leave lastAttackIdx as it was.
                            switch (lastKey)
                            {
                                case GOTOKEY_ATTACK:
                                case GOTOKEY_UPPER:
                                case GOTOKEY_LOWER:
                                    c.update.lastAttackIdx = 0;
                                    break;

                                case GOTOKEY_STRONG:
                                case GOTOKEY_STRONGUPPER:
                                case GOTOKEY_STRONGLOWER:
                                    c.update.lastAttackIdx = 1;
                                    break;
                            }

                            // Only this general path clears queuedKey and so consumes a buffered
                            // press. The charge and item paths leave it in place.
                            c.anim.Gotoframe(gotos[lastKey]);
                            c.update.hitSwipeCount = 0;
                            c.update.burnedStamina = false;
                            c.keys.queuedKey = -1;
                        }
                    }

                    return;
                }
            }

            //Rolls and blocks
            if (rollGotoFrame)
            {
                // After command 51 has armed a roll, a jump press in state 0 cancels to idle with
                // pendingKey 2, the same value the jump interrupts below use.
                if (c.keys.keyJump || c.keys.queuedKey == 6)
                {
                    if (c.state == 0)
                    {
                        c.anim.SetAnim("idle");
                        c.keys.pendingKey = 2;
                    }
                }
            }
            // The interrupt window opens when the animation allows rolling, when hit stun is above
            // 0.5 with no stagger, or when blockAbsFrame is strictly between 0 and 0.8. For
            // example, blockAbsFrame 0.5 qualifies, while 0 and 0.9 do not.
            if (c.anim.canRoll || (hitStunFrame > 0.5f && c.update.staggerFrame <= 0) || (blockAbsFrame < 0.8f && blockAbsFrame > 0))
            {
                if (c.keys.keyRoll || c.keys.queuedKey == 8)
                {
                    // A roll needs state 0 and positive stamina. The queued press is consumed,
                    // keyRoll is forced on, and the idle animation is set with pendingKey 1.
                    if (c.state == 0 && c.stamina > 0)
                    {
                        c.keys.queuedKey = -1;
                        c.keys.keyRoll = true;
                        c.anim.SetAnim("idle");
                        c.keys.pendingKey = 1;
                    }
                }
                
                // A jump in the same window needs only state 0. It consumes the queued press and
                // sets pendingKey 2.
                if (c.keys.keyJump || c.keys.queuedKey == 6)
                {
                    if (c.state == 0)
                    {
                        c.keys.queuedKey = -1;
                        c.keys.keyJump = true;
                        c.anim.SetAnim("idle");
                        c.keys.pendingKey = 2;
                    }
                }
            }

            // With any goto armed, roll, block and jump are allowed whether or not the window
            // above is open. Roll and block are skipped while the animation is already
            // shieldblock.
            if (hasBlockGoto)
            {
                if (c.keys.keyRoll || c.keys.queuedKey == 8)
                {
                    if (c.state == 0 && c.stamina > 0 && c.anim.animName != "shieldblock")
                    {
                        c.keys.queuedKey = -1;
                        c.keys.keyRoll = true;
                        c.anim.SetAnim("idle");
                        c.keys.pendingKey = 1;
                    }
                }
                
                // Block reads only the held keyBlock, with no queued form, and sets pendingKey 4.
                if (c.keys.keyBlock && c.state == 0 && c.stamina > 0 && c.anim.animName != "shieldblock")
                {
                    c.anim.SetAnim("idle");
                    c.keys.pendingKey = 4;
                }
                
                if (c.keys.keyJump || c.keys.queuedKey == 6)
                {
                    if (c.state == 0)
                    {
                        c.keys.queuedKey = -1;
                        c.keys.keyJump = true;
                        c.anim.SetAnim("idle");
                        c.keys.pendingKey = 2;
                    }
                }
            }

            // With no goto armed, the release and frame-advance logic below does not run.
            if (!hasBlockGoto)
                return;

            //Release gotos
            if (gotos[GOTOKEY_RELEASE] > -1)
            {
                // While a release goto is armed, the current move input is copied to recentKeyMove
                // every frame and frame advance is skipped.
                c.keys.recentKeyMove = c.keys.keyMove;
                return;
            }

            //Blocking frame advance
            if (c.keys.keyLeftRun || c.keys.keyRightRun || c.keys.keyBlock)
            {
                //Frame Advance
                if (c.state == 0 && c.playerIdx > -1)
                {
                    // A player in state 0 who holds a direction or block advances the frame by
                    // frameTime × 100. For example, 0.016 adds 1.6 frames.
                    c.anim.frame += frameTime * 100f;
                }
            }
        }

        /// <summary>
        /// Disarms every goto and the mash threshold, zeroes mashCount and clears lastKey.
        /// rollGotoFrame, chargeMode and the charge value are left as they are.
        /// </summary>
        public void ClearGotos()
        {
            mashThreshGoto = -1;
            mashCount = 0;
            lastKey = GOTOKEY_NONE;

            for (int i = 0; i < gotos.Length; i++)
            {
                gotos[i] = -1;
            }
        }

        /// <summary>
        /// Runs the commands of key frame k in order and returns true when at least one non-null
        /// command was found. Conditional goto commands report through gotoParsed, and the loop
        /// stops after the first one that jumped.
        /// </summary>
        public bool DoScript(KeyFrame k)
        {
            bool gotoParsed = false;
            bool scriptParsed = false;

            // def is looked up once for the current monster. Command 147 refreshes it, but
            // commands 164, 165 and 170 change monsterIdx inside a helper without updating this
            // local, so later commands on the same key frame still see the previous def.
            MonsterDef def = MonsterCatalog.monsterDef[c.monsterIdx];
            GameMonster gameMonster = def.gameMonster;

            for (int o = 0; o < k.scriptCommand.Count; o++)
            {
                ScriptCommand s = k.GetScriptCommand(o);

                // Null commands are skipped and do not count toward the return value.
                if (s == null)
                    continue;

                scriptParsed = true;

                switch (s.command)
                {
                    // Commands that arm gotos, switch animations or write key indices directly.
                    // The helper returns nothing, so these never stop the loop.
                    case 0:
                    case 5:
                    case 6:
                    case 7:
                    case 13:
                    case 19:
                    case 43:
                    case 47:
                    case 49:
                    case 50:
                    case 51:
                    case 61:
                    case 67:
                    case 71:
                    case 74:
                    case 75:
                    case 94:
                    case 95:
                    case 103:
                    case 112:
                    case 120:
                    case 122:
                    case 137:
                    case 154:
                    case 167:
                    case 168:
                        CheckGotoSetScripts(s, gameMonster);
                        break;

                    // Conditional jumps. The || keeps gotoParsed true once it is set, and the loop
                    // then breaks after this command.
                    case 1:
                    case 16:
                    case 18:
                    case 48:
                    case 52:
                    case 53:
                    case 54:
                    case 59:
                    case 66:
                    case 68:
                    case 69:
                    case 85:
                    case 104:
                    case 127:
                    case 128:
                    case 129:
                    case 138:
                    case 139:
                    case 140:
                    case 145:
                    case 146:
                    case 155:
                    case 159:
                    case 162:
                        gotoParsed = gotoParsed || CheckGotoScripts(s, gameMonster);
                        break;

                    // Jump impulse of iParam, skipped when the character is falling too far.
                    case 2:
                        if (c.update.FallingTooFar()) break;
                        c.update.SetJump(s.iParam);
                        break;

                    // Forward motion: traj.X is +iParam when facing 1 and -iParam when facing 0,
                    // then scaled by 1 + 15 × chargeVal. For example, iParam 10 gives 85 at
                    // chargeVal 0.5 and 160 at the cap of 1.
                    case 3:
                        //Regular move speed with charging factored
                        if (c.face == 1)
                            c.traj.X = s.iParam;
                        else
                            c.traj.X = s.iParam * -1;

                        if (c.chargeVal > 0)
                        {
                            c.traj.X *= 1 + c.chargeVal * 15;
                        }

                        // In state 2 the motion is also added to hoverTraj, and it accumulates
                        // each time the command runs.
                        if (c.state == 2)
                            c.hoverTraj.X += c.traj.X;

                        // A player who is attacking has the slide scaled by the equipped weapon's
                        // slide adjustment.
                        if (c.playerIdx > -1)
                        {
                            Player p = c.GetPlayer();
                            if (p.equipment.anim.IsAttacking(c))
                                c.traj.X *= p.equipment.GetWeaponSlideAdjust();
                        }

                        // The character at index grabbingExe gets half of this final X motion
                        // added to its own trajectory.
                        if (c.grabbingExe > -1)
                            CharMgr.character[c.grabbingExe].traj.X += c.traj.X * .5f;
                        break;

                    // The sign is the mirror of command 3: facing 0 gives +iParam. Charge, hover,
                    // weapon and grab scaling are not applied.
                    case 4:
                        //Move speed without charge
                        if (c.face == 0)
                        {
                            c.traj.X = s.iParam;
                        }
                        else
                        {
                            c.traj.X = s.iParam * -1;
                        }
                        break;

                    case 8:
                        ClearGotos();
                        break;

                    case 9:
                        //Float
                        if (c.update.FallingTooFar()) break;
                        // Skipped when falling too far, as with command 2.
                        c.floating = true;
                        break;

                    case 10:
                        // Only the host starts dying, and only when dyingFrame is not already
                        // positive.
                        if (NetworkMgr.Instance.IsHost() && c.dyingFrame <= 0)
                            c.dyingFrame = 1;
                        break;

                    case 30:
                    case 123:
                    case 124:
                    case 153:
                        CheckSoundScripts(s, gameMonster);
                        break;

                    case 11:
                        // Ethereal on
                        c.ethereal = true;
                        break;

                    case 12:
                        // Ethereal off
                        c.ethereal = false;
                        break;

                    case 14:
                        // Remote players skip the quake. Magnitude is iParam / 10, for example 25
                        // gives 2.5, centred on the character.
                        if (c.playerIdx >= 0 && !PlayerMgr.player[c.playerIdx].isLocal)
                            break;
                        QuakeManager.SetQuake((float)s.iParam / 10, c.loc);
                        break;

                    case 15:
                    case 34:
                    case 97:
                    case 125:
                    case 126:
                    case 164:
                    case 165:
                    case 170:
                        CheckInteractScripts(s, gameMonster, def);
                        break;

                    case 17:
                        c.floating = false;
                        break;

                    case 20:
                        // iParam / 10, for example 5 gives 0.5.
                        c.update.slowTime = (float)s.iParam / 10;
                        break;

                    case 21:
                        c.draw.smoothLerp = true;
                        break;

                    case 22:
                        c.draw.smoothLerp = false;
                        break;

                    case 23:
                    case 60:
                    case 83:
                    case 132:
                    case 133:
                    case 151:
                    case 152:
                        CheckGrabScripts(s, gameMonster);
                        break;

                    case 24:
                        // consumableIdx is saved before SetAnim and restored after it, so the new
                        // animation does not change which consumable is drawn.
                        int selIdx = c.draw.consumableIdx;
                        c.anim.SetAnim(s.sParam);
                        c.anim.key = -1;

                        //Yikes!
                        c.draw.consumableIdx = selIdx;
                        break;

                    case 25:
                        c.ladder.LadderUp();
                        break;

                    case 26:
                        c.ladder.LadderDown();
                        break;

                    case 27:
                        c.ladder.LadderUpOff();
                        break;

                    case 28:
                        c.ladder.LadderDownOff();
                        break;

                    case 29:
                        c.ladder.LadderDownOn();
                        break;

                    // Accepted as no-ops so they do not fall through to the critical script error.
                    case 31:
                    case 58:
                        break;

                    case 32:
                        // Same call as command 2 but with the parameter negated. It also ends
                        // floating and zeroes airJuggleFrame, and it has no falling check.
                        c.update.SetJump(-s.iParam);
                        c.floating = false;
                        c.update.airJuggleFrame = 0;
                        break;

                    case 33:
                        //Only go through with results of key press if the character is the local player or is host controlled
                        if ((c.IsPlayer() && c.GetPlayer().isLocal) || (!c.IsPlayer() && NetworkMgr.Instance.IsHost()))
                            c.updateAnim.UseItem();
                        break;

                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 57:
                    case 78:
                    case 80:
                    case 102:
                    case 149:
                    case 150:
                    case 158:
                        CheckFaceScripts(s);
                        break;

                    case 42:
                        // Resets swipe count and stamina burn in the middle of an animation, as
                        // Update does on each goto jump.
                        c.update.hitSwipeCount = 0;
                        c.update.burnedStamina = false;
                        break;

                    case 44:
                    case 79:
                    case 87:
                    case 115:
                    case 134:
                    case 141:
                        CheckLeapWarpScripts(s, def);
                        break;

                    case 45:
                    case 46:
                    case 76:
                    case 156:
                    case 160:
                        CheckAimingScripts(s, gameMonster);
                        break;

                    case 55:
                        chargeMode = CHARGE_ATK;
                        break;

                    case 56:
                        chargeMode = CHARGE_STRONG;
                        break;

                    case 62:
                        c.anim.canComboTurn = false;
                        break;

                    case 63:
                        c.anim.canComboTurn = true;
                        break;

                    case 64:
                        //No friction
                        c.anim.friction = false;
                        break;

                    case 65:
                        c.anim.friction = true;
                        break;

                    case 70:
                        //Face the current target
                        if (c.charAI.targetIdx > -1)
                        {
                            // Faces the target by X position, with ties giving facing 0. Monsters
                            // with fliesAway then turn to the opposite side.
                            if (CharMgr.character[c.charAI.targetIdx].loc.X > c.loc.X)
                                c.face = 1;
                            else
                                c.face = 0;

                            if (def.gameMonster.fliesAway)
                                c.face = 1 - c.face;
                        }
                        break;

                    case 72:
                        // Only characters with a Player get the camera zoom bump.
                        Player zoomPlayer = c.GetPlayer();
                        if (zoomPlayer != null)
                            zoomPlayer.camMgr.ZoomBump(s.iParam);
                        break;

                    case 73:
                        // Arms HOLD_X directly here rather than through the goto-set helper.
                        gotos[GOTOKEY_HOLD_X] = s.iParam;
                        break;

                    case 77:
                        c.ladder.LadderUpOn();
                        break;

                    case 81:
                        c.canConsume = true;
                        break;

                    case 82:
                        // When holding a grabbed character, slowTime is reset to 1 before
                        // consuming is turned off.
                        if (c.grabSatellite > -1)
                            c.update.slowTime = 1;

                        c.canConsume = false;
                        break;

                    case 84:
                        c.draw.rangedDraw = true;
                        break;

                    case 86:
                        scriptElem = Magic.GetElemFromString(s.sParam);
                        break;

                    case 88:
                        c.ladder.LadderSlide();
                        break;

                    case 89:
                        // Only characters linked to a mage summon.
                        if (c.mageIdx > -1)
                            GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx].Summon();
                        break;

                    case 90:
                        c.update.airCombo = true;
                        break;

                    case 91:
                        // A character at zero or less HP that has not started dying is killed now,
                        // credited to lastHitBy when that is set. While dying, anim.key is moved
                        // back by one each time this command runs.
                        if (c.hp <= 0 && c.dyingFrame <= 0)
                        {
                            HitManager.DoDeath(c, c.lastHitBy > -1 ? CharMgr.character[c.lastHitBy] : null, true);
                        }
                        if (c.dyingFrame > 0)
                        {
                            c.anim.key -= 1;
                        }
                        break;

                    case 92:
                        if (c.grabSatellite > -1)
                        {
                            // Drives the grabbed satellite's animation. Command 93 does the same
                            // for the grab anchor.
                            CharMgr.character[c.grabSatellite].anim.SetAnim(s.sParam);
                        }
                        break;

                    case 93:
                        if (c.grabAnchor > -1)
                        {
                            CharMgr.character[c.grabAnchor].anim.SetAnim(s.sParam);
                        }
                        break;

                    case 96:
                        //Override proc fac
                        c.procFac = (float)s.iParam / 100;
                        break;

                    case 98:
                        // Lose consumable visuals
                        c.draw.consumableIdx = 1000;
                        break;

                    case 99:
                        c.dmgFac = (float)s.iParam / 100;
                        break;

                    case 100:
                        c.staminaFac = (float)s.iParam / 100;
                        break;

                    case 101:
                        //Souped up speed
                        c.canAccelerate = true;
                        break;

                    case 105:
                        c.anim.canInteract = true;
                        break;

                    case 106:
                        c.altProc = true;
                        break;

                    case 107:
                        c.draw.hideAttachedWeap = true;
                        break;

                    case 108:
                        c.anim.npcNoTurn = true;
                        break;

                    case 109:
                        c.update.bludgeon = 1;
                        break;

                    case 110:
                        c.update.bludgeon = 2;
                        break;

                    case 111:
                        c.update.bludgeon = 3;
                        break;

                    case 113:
                        //Dumbdown
                        c.charAI.distracted = true;
                        break;

                    case 114:
                        if (c.playerIdx > -1)
                        {
                            // When something is equipped in slot 6, that loot's altImg becomes the
                            // drawn consumable.
                            PlayerItem pi = c.GetPlayer().equipment.GetEquippedPlayerItem(6);
                            if (pi != null)
                            {
                                LootDef def2 = LootCatalog.lootDef[pi.lootIdx];
                                c.draw.consumableIdx = def2.altImg;
                            }
                        }
                        break;

                    case 116:
                        //Can trigger projectile parry
                        c.update.canParry = true;
                        break;

                    case 117:
                        //Parry no timing needed
                        c.update.easyParry = true;
                        break;

                    case 118:
                        //Buff
                        c.buffs.SetBuff(17, 1, 10);
                        break;

                    case 119:
                        if (c.playerIdx > -1)
                        {
                            c.GetPlayer().equipment.ReplenishConsumables(false);
                        }
                        break;

                    case 121:
                        if (c.playerIdx > -1)
                        {
                            c.GetPlayer().equipment.SetIntroLoadout();
                        }
                        break;

                    case 130:
                        c.update.hoverLock = true;
                        // Moves hoverTarg two thirds of the way toward the current location. For
                        // example, loc (0,0) with hoverTarg (300,0) gives (100,0).
                        c.hoverTarg = (c.loc + c.loc + c.hoverTarg) / 3;
                        break;

                    case 131:
                        c.update.hoverLock = false;
                        // Releasing the hover lock also cuts an active AI job's jobFrame to at
                        // most 0.1.
                        if (c.charAI.active && c.charAI.job.jobFrame > 0.1f)
                        {
                            c.charAI.job.jobFrame = 0.1f;
                        }
                        break;

                    case 135:
                        c.charAI.job.InitJob(7);
                        break;

                    case 136:
                        {
                            if (c.playerIdx > -1)
                            {
                                // The cast throws InvalidCastException if the screen returned is
                                // not a LevelChoice.
                                LevelChoice lc = (LevelChoice)c.GetPlayer().menu.GetLevelByScreen(GOTOKEY_CHARGE);

                                // Only a pending revive with consumable, choice and index all set
                                // takes effect. Choices 4, 5 and 8 play candle, 6 plays page, 7
                                // plays edible, and other values play nothing. In each case the
                                // consumable is drawn, then the choice and index are cleared so
                                // this runs once.
                                if (lc.consumableIdx > -1 && lc.reviveChoice > -1 && lc.reviveIdx > -1)
                                {
                                    switch (lc.reviveChoice)
                                    {
                                        case 4:
                                        case 5:
                                            c.anim.SetAnim("candle");
                                            break;

                                        case 6:
                                            c.anim.SetAnim("page");
                                            break;

                                        case 7:
                                            c.anim.SetAnim("edible");
                                            break;

                                        case 8:
                                            c.anim.SetAnim("candle");
                                            break;
                                    }
                                    c.draw.consumableIdx = lc.consumableIdx;
                                    lc.reviveChoice = -1;
                                    lc.reviveIdx = -1;
                                }
                            }
                        }
                        break;

                    case 142:
                        c.noFiendlyCol = true;
                        break;

                    case 143:
                        c.noFiendlyCol = false;
                        break;

                    case 144:
                        if (c.playerIdx > -1)
                        {
                            PlayerPrompts.SetDagger(c, c.GetPlayer());
                        }
                        break;

                    case 147:
                        if (c.playerIdx > -1)
                        {
                            // After materials and consumables are refilled, def is read again and
                            // HP, MP and stamina are set to the current monster's maxima.
                            c.GetPlayer().equipment.ReplenishMaterialsAndConsumables();

                            def = MonsterCatalog.monsterDef[c.monsterIdx];
                            c.hp = def.gameMonster.GetMaxHP(c);
                            c.mp = def.gameMonster.GetMaxMP(c);
                            c.stamina = def.gameMonster.GetMaxStamina(c);
                        }
                        break;

                    case 148:
                        // Tests the main player's equipment, not this character's.
                        // ignoreNetworkUpdatesUntilIdle is set either way.
                        if (PlayerMgr.GetMainPlayer().equipment.HasTrueDevour() == true)
                        {
                            c.anim.SetAnim("devour");
                            c.ethereal = true;
                            c.draw.consumableIdx = 1000;
                        }
                        c.ignoreNetworkUpdatesUntilIdle = true;
                        break;

                    case 157:
                        if (c.update.FallingTooFar()) break;

                        // In state 1, a traj.Y above iParam is replaced by -iParam. For example,
                        // iParam 300 turns 400 into -300 and leaves 200 alone. In any other state
                        // this is a normal SetJump.
                        if (c.state == 1)
                        {
                            if (c.traj.Y > s.iParam)
                                c.traj.Y = -s.iParam;
                        }
                        else
                        {
                            c.update.SetJump(s.iParam);
                        }
                        break;

                    case 161:
                        c.anim.ignoreAttackTimingAdjust = true;
                        break;

                    case 163:
                        c.poiseAtkFac = (float)s.iParam / 100;
                        break;

                    case 166:
                        //Turn towards a healpot
                        for (int i = 0; i < CharMgr.character.Length; i++)
                        {
                            // The first existing healpot in array order decides the facing, and
                            // the search stops there.
                            Character targ = CharMgr.character[i];

                            if (targ.exists && MonsterCatalog.monsterDef[targ.monsterIdx].name == "healpot")
                            {
                                if (targ.loc.X > c.loc.X)
                                    c.face = 1;
                                else
                                    c.face = 0;
                                break;
                            }
                        }
                        break;

                    case 169:
                        c.poise = def.gameMonster.GetMaxPoise(c);
                        break;

                    default:
                        // Unhandled codes are only printed, and processing continues with the next
                        // command.
                        System.Console.WriteLine("Critical script error: " + s.command);
                        break;
                }
                // A successful jump ends the loop, so commands after it on this key frame are not
                // run.
                if (gotoParsed)
                    break;
            }
            return scriptParsed;
        }

        /// <summary>
        /// Aiming flags. Commands 45 and 156 turn aiming on and clear the AI job's hasPAim, and 156
        /// also zeroes every aim rotation. Commands 76 and 160 set and clear aimLock, and 46
        /// disables aiming.
        /// </summary>
        void CheckAimingScripts(ScriptCommand s, GameMonster gameMonster)
        {
            switch (s.command)
            {
                case 45:
                    c.draw.aiming = true;
                    c.charAI.job.hasPAim = false;
                    break;

                case 156:
                    //Visual on
                    c.draw.aiming = true;
                    c.charAI.job.hasPAim = false;
                    c.draw.aimRot = 0;
                    c.update.aimRotation = 0;
                    c.update.goalAimRotation = 0;
                    break;

                case 76:
                    c.update.aimLock = true;
                    break;

                case 160:
                    c.update.aimLock = false;
                    break;

                case 46:
                    c.update.aimDisable = true;
                    break;

                default:
                    System.Console.WriteLine("Critical script error: " + s.command);
                    break;
            }
        }

        /// <summary>
        /// Commands that act on other characters or swap this character's monster definition. mDef
        /// is the definition DoScript looked up before its loop.
        /// </summary>
        void CheckInteractScripts(ScriptCommand s, GameMonster gameMonster, MonsterDef mDef)
        {
            switch (s.command)
            {
                case 170:
                    for (int i = 0; i < MonsterCatalog.monsterDef.Count; i++)
                    {
                        // Switches to the definition named "big" plus the current name, for
                        // example "rat" to "bigrat". HP and poise are refilled from the new
                        // definition and the hit rects are rebuilt. With no match, nothing
                        // changes.
                        if (MonsterCatalog.monsterDef[i].name == "big" + mDef.name)
                        {
                            c.monsterIdx = i;
                            c.anim.SetAnim("tierbigin", true);
                            MonsterDef def = MonsterCatalog.monsterDef[i];
                            c.hp = def.gameMonster.GetMaxHP(c);

                            c.rects.Init();
                            c.poise = def.gameMonster.GetMaxPoise(c);
                            break;
                        }
                    }
                    break;

                case 164:
                    //........ ugggh
                    for (int i = 0; i < MonsterCatalog.monsterDef.Count; i++)
                    {
                        // Switches monsterIdx to the first definition named healempty. Command 165
                        // does the same for healer.
                        if (MonsterCatalog.monsterDef[i].name == "healempty")
                        {
                            c.monsterIdx = i;
                            c.anim.SetAnim("idle", true);
                            break;
                        }
                    }
                    break;

                case 165:
                    //........ ugggh
                    for (int i = 0; i < MonsterCatalog.monsterDef.Count; i++)
                    {
                        if (MonsterCatalog.monsterDef[i].name == "healer")
                        {
                            c.monsterIdx = i;
                            c.anim.SetAnim("idle", true);
                            break;
                        }
                    }
                    break;

                case 125:
                    {
                        // Every active tree-heart character within a squared distance of 25000,
                        // about 158 units, plays activate and this character stops existing. The
                        // loop continues after a match.
                        for (int i = 0; i < CharMgr.activeChars.total; i++)
                        {
                            int idx = CharMgr.activeChars.list[i];
                            Character targ = CharMgr.character[idx];

                            if (MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster.treeHeart == true)
                            {
                                float treeDistance = (c.loc - targ.loc).LengthSquared();

                                if (treeDistance < 25000)
                                {
                                    c.exists = false;
                                    targ.anim.SetAnim("activate");
                                }
                            }
                        }
                    }
                    break;

                case 126:
                    if (NetworkMgr.Instance.IsHost())
                    {
                        // Only the host spawns the treeghost and broadcasts it.
                        int newChar = CharMgr.AddCharacter(c.loc, c.face, "treeghost");

                        if (newChar > -1)
                        {
                            // Hover offset is (0.5 − face) × 500 on X with −200 on Y, so facing 0
                            // gives (250, −200) and facing 1 gives (−250, −200).
                            CharMgr.character[newChar].hoverTraj = new Vector2((0.5f - c.face) * 500, -200);
                            CharMgr.character[newChar].hoverTarg = CharMgr.character[newChar].loc + CharMgr.character[newChar].hoverTraj;
                            CharMgr.character[newChar].anim.SetAnim("depossess");

                            NetworkEvents.OnCharacterAdd(CharMgr.character[newChar]);
                        }
                    }
                    // Runs on every machine, whether or not a ghost was spawned.
                    HitManager.MakeDeathBomb(c);
                    break;

                case 97:
                    if (c.grabSatellite > -1)
                    {
                        Character satellite = CharMgr.character[c.grabSatellite];

                        // The harvest runs only when the grabbed satellite is a local player.
                        if (satellite.playerIdx > -1 && PlayerMgr.player[satellite.playerIdx].isLocal)
                            harvest.DoHarvest(PlayerMgr.player[satellite.playerIdx], mDef);
                    }
                    break;

                case 15:
                    // Fire!
                    if (c.flag != null)
                    {
                        // Every other active character whose flag equals this one's plays fire.
                        // The character itself is skipped by ID.
                        for (int i = 0; i < CharMgr.activeChars.total; i++)
                        {
                            int otherID = CharMgr.activeChars.list[i];

                            if (otherID == c.ID)
                                continue;

                            Character otherChar = CharMgr.character[otherID];

                            if (otherChar.exists && otherChar.flag == c.flag)
                            {
                                otherChar.anim.SetAnim("fire");
                            }
                        }
                    }
                    break;

                case 34:
                    MonsterDef monDef = MonsterCatalog.monsterDef[c.monsterIdx];
                    if (monDef.type == 6)
                    {
                        // Type 6 definitions with flag 5 topple the first existing non-player
                        // character of type 1 with monsterElem 31. The break ends the search after
                        // that one.
                        if (monDef.flags.Contains(5))
                        {
                            for (int j = 0; j < CharMgr.character.Length; j++)
                            {
                                Character targ2 = CharMgr.character[j];

                                if (targ2.exists == true && targ2.playerIdx < 0)
                                {
                                    Character tree = targ2;
                                    MonsterDef def = MonsterCatalog.monsterDef[targ2.monsterIdx];
                                    if (def.type == 1 && def.gameMonster.monsterElem == 31)
                                    {
                                        // grabSatellite is cleared on the tree's side only.
                                        tree.grabSatellite = -1;
                                        tree.anim.SetAnim("treefall", true);
                                        int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.GetAddCharToArenaIdx(tree);
                                        // The tree becomes a boss only when an arena index comes
                                        // back; -1 leaves it as it is.
                                        if (arenaIdx > -1)
                                        {
                                            tree.boss = true;
                                            NetworkEvents.OnAddCharToArena(tree.ID, arenaIdx);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Mark the player flag
                        if (c.flag != null)
                        {
                            // Only the host marks the player flags.
                            if (NetworkMgr.Instance.IsHost())
                            {
                                PlayerMgr.SetPlayersFlags(c.flag, 0, false);
                            }
                        }

                        // For a definition with flag 1, each drop string becomes an item for the
                        // main player, and for the local co-op player, when they are on the
                        // current NG. Otherwise each string fires a sequence event on the current
                        // map.
                        bool foundBoss = monDef.flags.Contains(1);

                        if (c.drops != null)
                        {
                            foreach (string evt in c.drops)
                            {
                                if (foundBoss)
                                {
                                    if (PlayerMgr.GetMainPlayer().flags.IsCurrentNG())
                                        PlayerMgr.GetMainPlayer().AddItem(evt, 1, false);

                                    if (PlayerMgr.IsLocalCoopMode() && PlayerMgr.GetLocalCoopPlayer().flags.IsCurrentNG())
                                        PlayerMgr.GetLocalCoopPlayer().AddItem(evt, 1, false);
                                }
                                else
                                {
                                    GameSessionMgr.gameSession.mapMgr.map.sequenceMgr.Fire(evt);
                                }
                            }
                        }
                    }
                    break;

                default:
                    System.Console.WriteLine("Critical script error: " + s.command);
                    break;
            }
        }

        void CheckSoundScripts(ScriptCommand s, GameMonster gameMonster)
        {
            switch (s.command)
            {
                case 30:
                    // Bestiary characters make no sound.
                    if (c.bestiaryChar)
                        break;

                    // The sound position is raised by half the shadow height. Commands 123, 124
                    // and 153 use the same offset.
                    Vector2 shadowLoc = c.loc + new Vector2(0, -MonsterCatalog.monsterDef[c.monsterIdx].shadowHeight * 0.5f);

                    //Blocking enemy sounds
                    if (MonsterCatalog.monsterDef[c.monsterIdx].type == 7)
                    {
                        // Type 7 monsters are heard only on the main player's current camera
                        // layer.
                        if (CharCols.GetLayer(shadowLoc) != PlayerMgr.GetMainPlayer().camMgr.curLayer)
                            break;
                    }


                    //Set audio loc to the appropriate level if the character has just been warped
                    if (c.warp.active && c.warp.warpFrame > 0 && c.warp.warpFrame < c.warp.warpPoint * 1.5f)
                    {
                        // During the early warp window, 0 < warpFrame < 1.5 × warpPoint, the sound
                        // plays at the warp destination. For example, warpPoint 0.4 gives a window
                        // up to 0.6.
                        shadowLoc = c.warp.warpDest;
                    }

                    Sound.PlaySnd(Sound.sfxIdx, s.sParam, shadowLoc);
                    break;

                //Attack noises
                case 123:
                case 124:
                    // Only a player's equipped weapon decides these sounds. Non-players and empty
                    // weapon slots play nothing.
                    if (c.playerIdx < 0)
                        break;

                    Player p = c.GetPlayer();
                    PlayerItem pi = p.equipment.GetEquippedPlayerItem(p.equipment.GetWeaponSlotIdx());

                    if (pi == null)
                        break;

                    LootDef def = LootCatalog.lootDef[pi.lootIdx];
                    // 123 plays only with a weapon carrying flag 24 or 27, and 124 only without
                    // one, so a script holding both plays at most one.
                    bool allowed = def.flags.Contains(24) || def.flags.Contains(27);

                    if ((s.command == 124 && !allowed) || (s.command == 123 && allowed))
                    {
                        Vector2 shadowAtk = c.loc + new Vector2(0, -MonsterCatalog.monsterDef[c.monsterIdx].shadowHeight * 0.5f);
                        Sound.PlaySnd(Sound.sfxIdx, s.sParam, shadowAtk);
                    }
                    break;

                case 153:
                    if (sfxFrame <= 0)
                    {
                        Vector2 shadowStart = c.loc + new Vector2(0, -MonsterCatalog.monsterDef[c.monsterIdx].shadowHeight * 0.5f);
                        Sound.PlaySnd(Sound.sfxIdx, s.sParam, shadowStart);

                        sfxFrame = 0.25f;
                    }
                    break;

                default:
                    System.Console.WriteLine("Critical script error: " + s.command);
                    break;
            }
        }

        /// <summary>
        /// Grab state: flip and forward step for the held pose, grab distance, releasing either
        /// side of the link, a damage hit on the satellite, and the foreGrab toggle.
        /// </summary>
        void CheckGrabScripts(ScriptCommand s, GameMonster gameMonster)
        {
            switch (s.command)
            {
                case 152:
                    //Indicates a flipped held character
                    c.grabFlip = true;
                    break;

                case 151:
                    // Indicates a forward step
                    c.movement.Move(c.loc, new Vector2(s.iParam * ((c.face == 1) ? -1 : 1), 0));
                    break;

                case 83:
                    c.grabDist = s.iParam;
                    break;

                case 23:
                    // Breaks the grab link on both characters. The anchor link is checked first,
                    // so if both links exist only the anchor side is cleared.
                    if (c.grabAnchor > -1)
                    {
                        CharMgr.character[c.grabAnchor].grabSatellite = -1;
                        c.grabAnchor = -1;
                    }
                    else if (c.grabSatellite > -1)
                    {
                        CharMgr.character[c.grabSatellite].grabAnchor = -1;
                        c.grabSatellite = -1;
                    }
                    break;

                case 60:
                    if (c.grabSatellite > -1)
                    {
                        Character satellite = CharMgr.character[c.grabSatellite];

                        // A temporary additive particle at the satellite's draw centre carries the
                        // hit: damage is dealt with no block, then the particle is removed. The
                        // index is read back from particleList[5], so that must be the list
                        // AddAdditiveParticle fills.
                        int pIdx = ParticleManager.AddAdditiveParticle(2, satellite.draw.drawCenter, new Vector2(), 0, 0, 0, 0, c.ID);
                        if (pIdx > -1)
                        {
                            HitManager.CalculateAndDealDamage(ParticleManager.particleList[5].particle[pIdx], c, satellite, HitManager.BLOCK_NONE);
                            ParticleManager.particleList[5].particle[pIdx].exists = false;
                        }
                    }
                    break;

                case 132:
                    c.foreGrab = true;
                    break;

                case 133:
                    c.foreGrab = false;
                    break;

                default:
                    System.Console.WriteLine("Critical script error: " + s.command);
                    break;
            }
        }

        /// <summary>
        /// Conditional jumps to key iParam. Returns true when a jump happened, which tells DoScript
        /// to stop its loop. Pairs with the same test differ only in Gotoframe versus
        /// GotoframeNoReset: 1 and 104, 138 and 159, 52 and 127, 53 and 128, 54 and 129.
        /// </summary>
        bool CheckGotoScripts(ScriptCommand s, GameMonster gameMonster)
        {
            bool gotoParsed = false;

            switch (s.command)
            {
                case 162:
                    //Inivisible spawn-in
                    c.invispawnInFrame = 2f;
                    break;

                case 138:
                    // Jumps only when FindNearestTarg(true) finds someone. Command 139 below is
                    // its opposite.
                    if (c.charAI.FindNearestTarg(true) > -1)
                    {
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 159:
                    if (c.charAI.FindNearestTarg(true) > -1)
                    {
                        c.anim.GotoframeNoReset(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 155:
                    //Facing away from target
                    if (c.charAI.targetIdx > -1)
                    {
                        // Jumps when the target is behind the character, more than 1000 away on
                        // either axis, or on another collision layer. For example, a target 1200
                        // to the right of a character facing right still qualifies by distance.
                        Character targ = CharMgr.character[c.charAI.targetIdx];
                        int targLayer = ProjectMage.character.CharCols.GetLayer(targ.loc);
                        int charLayer = ProjectMage.character.CharCols.GetLayer(c.loc);

                        //      Not facing    Distance    Layer
                        if ((targ.loc.X > c.loc.X && c.face == 0) || (targ.loc.X < c.loc.X && c.face == 1) || (targ.loc.X > c.loc.X + 1000f || targ.loc.X < c.loc.X - 1000f || targ.loc.Y > c.loc.Y + 1000f || targ.loc.Y < c.loc.Y - 1000f || targLayer != charLayer))
                        {
                            c.anim.GotoframeNoReset(s.iParam);
                            gotoParsed = true;
                        }
                    }
                    else
                    {
                        // With no target, the jump is unconditional and uses the resetting
                        // Gotoframe.
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 140:
                    int targ2 = c.charAI.FindNearestTarg(true);
                    if (targ2 > -1)
                    {
                        // Jumps when the nearest target lies under 500 away on both axes. For
                        // example, (499, −200) qualifies and (500, 0) does not.
                        Vector2 distance = CharMgr.character[targ2].loc - c.loc;
                        if (distance.X > -500 && distance.X < 500 && distance.Y > -500 && distance.Y < 500)
                        {
                            c.anim.Gotoframe(s.iParam);
                            gotoParsed = true;
                        }
                    }
                    break;

                case 139:
                    if (c.charAI.FindNearestTarg(true) < 0)
                    {
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 145:
                    // Commands 145 and 146 split on whether invaders are present or this machine
                    // is one.
                    if (NetworkMgr.Instance.HasInvaders() || NetworkMgr.Instance.IsInvader())
                    {
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 146:
                    if (!NetworkMgr.Instance.HasInvaders() && !NetworkMgr.Instance.IsInvader())
                    {
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 18:
                    if (c.charAI.active)
                    {
                        // For AI characters, the host sets keyUp with CoinToss(0.5) and other
                        // machines clear it. keyUp then decides the jump, which is not reported,
                        // so the loop continues.
                        if (NetworkMgr.Instance.IsHost() && Rand.CoinToss(0.5f)) c.keys.keyUp = true;
                        else c.keys.keyUp = false;
                    }

                    if (c.keys.keyUp)
                        c.anim.Gotoframe(s.iParam);
                    break;

                case 48:
                    if (c.state == 1)
                    {
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 59:
                    if (c.hp > 0)
                    {
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 52:
                    //Random chance
                    if (Rand.CoinToss(0.25f))
                    {
                        // Commands 52, 53 and 54 pass 0.25, 0.5 and 0.75 to CoinToss. Commands
                        // 127, 128 and 129 are the same tests using GotoframeNoReset.
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 127:
                    //Random chance
                    if (Rand.CoinToss(0.25f))
                    {
                        c.anim.GotoframeNoReset(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 85:
                    bool allowRanged = true;
                    // Characters that are not the local player never take this exit. The local
                    // player stays only when ranged mode is 1 or the ranged key is held, slot 21
                    // holds a positive count, and stamina is positive. Otherwise it jumps with
                    // rangedDraw, aiming and aimDisable set.
                    if (c.IsLocalPlayer())
                    {
                        allowRanged = false;
                        Player p = PlayerMgr.player[c.playerIdx];

                        if (p.equipment.equippedItem[21] > -1 && p.equipment.invItem[p.equipment.equippedItem[21]].count > 0)
                        {
                            allowRanged = true;
                        }
                        
                        if ((p.inputProfile.rangedMode != 1 && !c.keys.keyRanged) || !allowRanged || c.stamina <= 0)
                        {
                            // A running ranged cooldown is flagged for use when leaving.
                            if (c.update.rangedCooldown > 0)
                            {
                                c.update.useRangedCooldown = true;
                            }

                            c.anim.Gotoframe(s.iParam);
                            c.draw.rangedDraw = true;
                            c.draw.aiming = true;
                            c.update.aimDisable = true;
                            gotoParsed = true;
                        }
                    }
                    break;

                case 66:
                    bool allowAim = true;
                    // Players need a positive count on the selected tool in slot 9 + selTool.
                    // Non-players are always allowed, so for them only keyHoldItem decides.
                    if (c.playerIdx > -1) {

                        allowAim = false;
                        Player p = PlayerMgr.player[c.playerIdx];
                        PlayerItem aimItem = p.equipment.GetEquippedPlayerItem(9 + p.equipment.selTool);

                        if (aimItem != null)
                        {
                            if (aimItem.count > 0)
                            {
                                allowAim = true;
                            }
                        }
                    }

                    if (!c.keys.keyHoldItem || !allowAim)
                    {
                        c.anim.Gotoframe(s.iParam);
                        c.draw.rangedDraw = true;
                        c.draw.aiming = true;
                        c.update.aimDisable = true;
                        gotoParsed = true;
                    }
                    break;

                case 68:
                    // A character linked to a mage jumps once its mage has finished its cycles.
                    // Others jump when HP drops below GetFieldFloat(25) percent of max HP; for
                    // example, 40 with a max of 500 means below 200. Command 69 uses field 26.
                    if (c.mageIdx > -1)
                    {
                        Mage m = GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx];
                        if (m.cycle >= m.totalCycles)
                        {
                            c.anim.Gotoframe(s.iParam);
                            gotoParsed = true;
                        }
                    }
                    else
                    {
                        if (c.hp < gameMonster.GetFieldFloat(25) / 100f * c.stats.GetMaxHP())
                        {
                            c.anim.Gotoframe(s.iParam);
                            gotoParsed = true;
                        }
                    }
                    break;

                case 69:
                    if (c.mageIdx > -1)
                    {
                        Mage m = GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx];
                        if (m.cycle >= m.totalCycles)
                        {
                            c.anim.Gotoframe(s.iParam);
                            gotoParsed = true;
                        }
                    }
                    else
                    {
                        if (c.hp < gameMonster.GetFieldFloat(26) / 100f * c.stats.GetMaxHP())
                        {
                            c.anim.Gotoframe(s.iParam);
                            gotoParsed = true;
                        }
                    }
                    break;

                case 53:
                    //Random chance
                    if (Rand.CoinToss(0.5f))
                    {
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 54:
                    //Random chance
                    if (Rand.CoinToss(0.75f))
                    {
                        c.anim.Gotoframe(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 128:
                    //Random chance
                    if (Rand.CoinToss(0.5f))
                    {
                        c.anim.GotoframeNoReset(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 129:
                    //Random chance
                    if (Rand.CoinToss(0.75f))
                    {
                        c.anim.GotoframeNoReset(s.iParam);
                        gotoParsed = true;
                    }
                    break;

                case 1:
                    c.anim.Gotoframe(s.iParam);
                    gotoParsed = true;
                    break;

                case 104:
                    c.anim.GotoframeNoReset(s.iParam);
                    gotoParsed = true;
                    break;

                case 16:
                    // Like command 1, but marks stamina as burned.
                    c.anim.Gotoframe(s.iParam);
                    c.update.burnedStamina = true;
                    gotoParsed = true;
                    break;

                default:
                    System.Console.WriteLine("Critical script error: " + s.command);
                    break;
            }

            return gotoParsed;
        }

        /// <summary>
        /// Voice and face cues: helm visibility, vox calls, eye clench, and mouth shapes passed
        /// straight to charDrawAttached.
        /// </summary>
        void CheckFaceScripts(ScriptCommand s)
        {
            switch (s.command)
            {
                case 150:
                    c.draw.hideHelm = false;
                    break;

                case 149:
                    c.draw.hideHelm = true;
                    break;

                case 35:
                    c.vox.Jab();
                    break;

                case 36:
                    c.vox.Fierce();
                    break;

                case 37:
                    c.vox.Hit();
                    break;

                case 38:
                    c.vox.Die();
                    break;

                case 41:
                    c.vox.Scream();
                    break;

                case 39:
                    c.vox.Laugh();
                    break;

                case 40:
                    c.vox.Growl();
                    break;

                case 102:
                    c.draw.charDrawAttached.EyeClench();
                    break;

                case 80:
                    c.draw.charDrawAttached.SetMouth(11);
                    break;

                case 158:
                    c.draw.charDrawAttached.SetMouth(2);
                    break;

                case 57:
                    c.draw.charDrawAttached.SetMouth(4);
                    break;

                case 78:
                    c.draw.charDrawAttached.SetMouth(10);
                    break;

                default:
                    System.Console.WriteLine("Critical script error: " + s.command);
                    break;
            }
        }

        void CheckLeapWarpScripts(ScriptCommand s, MonsterDef mDef)
        {
            switch (s.command)
            {
                case 79:
                    // Rolling is enabled only while HP is above zero.
                    if (c.hp > 0)
                    {
                        c.anim.canRoll = true;
                    }
                    break;

                case 87:
                    if (NetworkMgr.Instance.IsHost())
                    {
                        // Host only: the warp lasts twice the current animation's duration, for
                        // example 0.5 gives 1.0. It targets the AI target or the character's own
                        // spot, and is broadcast with the destination the warp component settled
                        // on.
                        float time = c.anim.GetAnimDuration() * 2.0f;
                        Vector2 dest = c.loc;

                        if (c.charAI.active && c.charAI.targetIdx > -1)
                        {
                            dest = CharMgr.character[c.charAI.targetIdx].loc;
                        }

                        c.warp.SetWarp(time, dest, 1);
                        if (c.mageIdx > -1)
                            GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx].Warp(c, mDef);

                        NetworkEvents.OnCharacterWarp(c.ID, time, c.warp.warpDest);
                    }
                    break;

                case 141:
                    c.charAI.leapWarp.ArenaLeap();
                    break;

                case 44:
                    // Needs a target index in range. The arc to the adjusted target point uses
                    // speed 800, and only the host starts and broadcasts the leap. Command 134 is
                    // identical except that it uses GetWarpVec mode 2.
                    if (c.charAI.targetIdx > -1 && c.charAI.targetIdx < CharMgr.character.Length)
                    {
                        Character targ = CharMgr.character[c.charAI.targetIdx];
                        Vector2 targCoords = c.warp.GetWarpVec(targ.loc, 1);

                        if (c.leap.CreateArc(c.loc, targCoords, 800f) && NetworkMgr.Instance.IsHost())
                        {
                            c.leap.StartLeap();
                            c.anim.key = -1;
                            NetworkEvents.OnCharacterLeap(c.ID, c.leap.leapOrig, c.leap.leapDest, c.leap.origSpeed);
                        }
                    }
                    break;

                case 134:
                    if (c.charAI.targetIdx > -1 && c.charAI.targetIdx < CharMgr.character.Length)
                    {
                        Character targ = CharMgr.character[c.charAI.targetIdx];
                        Vector2 targCoords = c.warp.GetWarpVec(targ.loc, 2);

                        if (c.leap.CreateArc(c.loc, targCoords, 800f) && NetworkMgr.Instance.IsHost())
                        {
                            c.leap.StartLeap();
                            c.anim.key = -1;
                            NetworkEvents.OnCharacterLeap(c.ID, c.leap.leapOrig, c.leap.leapDest, c.leap.origSpeed);
                        }
                    }
                    break;

                case 115:
                    if (c.charAI.targetIdx > -1 && c.charAI.targetIdx < CharMgr.character.Length)
                    {
                        Character targ = CharMgr.character[c.charAI.targetIdx];
                        Vector2 targCoords = c.warp.GetWarpVec(targ.loc, 1);

                        // Teleports only when GetWarpVec moved the point off the target's exact
                        // location, and only on the host, which also resets state to 0.
                        if (targCoords.X != targ.loc.X || targCoords.Y != targ.loc.Y)
                        {
                            if (NetworkMgr.Instance.IsHost())
                            {
                                c.loc = targCoords;
                                c.state = 0;
                            }
                        }
                    }
                    break;

                default:
                    System.Console.WriteLine("Critical script error: " + s.command);
                    break;
            }
        }

        /// <summary>
        /// Arms gotos, sets animations or writes anim.key directly. Nothing here reports a jump, so
        /// DoScript keeps running later commands. When two commands arm the same input, the later
        /// one overwrites the earlier entry.
        /// </summary>
        void CheckGotoSetScripts(ScriptCommand s, GameMonster gameMonster)
        {
            switch (s.command)
            {
                case 71:
                    mashThreshGoto = s.iParam;
                    break;

                case 51:
                    //Prepare to roll
                    if (c.state == 0)
                    {
                        // Only in state 0. Arms the roll handling in Update and, depending on the
                        // input already chosen, starts a roll attack facing the held run direction
                        // (right wins) or a jump into rollfly. Other inputs only arm the flag.
                        rollGotoFrame = true;
                        switch (lastKey)
                        {
                            case GOTOKEY_ATTACK:
                            case GOTOKEY_UPPER:
                            case GOTOKEY_LOWER:
                            case GOTOKEY_STRONG:
                            case GOTOKEY_STRONGUPPER:
                            case GOTOKEY_STRONGLOWER:
                                gameMonster.SetAnimRollAttack(c);
                                if (c.keys.keyLeftRun)
                                    c.face = 0;
                                if (c.keys.keyRightRun)
                                    c.face = 1;
                                break;
                            case GOTOKEY_JUMP:
                                c.update.Jump();
                                c.anim.SetAnim("rollfly", true);
                                break;
                        }
                    }
                    break;

                case 43:
                    if (c.playerIdx > -1)
                    {
                        Player p = c.GetPlayer();
                        // A slot 1 item with loot flag 5 switches to hidle. An empty or
                        // out-of-range slot does nothing.
                        if (p.equipment.equippedItem[1] > -1 && p.equipment.equippedItem[1] < p.equipment.invItem.Count)
                        {
                            PlayerItem item = p.equipment.invItem[p.equipment.equippedItem[1]];
                            if (LootCatalog.lootDef[item.lootIdx].flags.Contains(5))
                            {
                                c.anim.SetAnim("hidle");
                                c.anim.key = -1;
                            }
                        }
                    }
                    break;

                case 0:
                    // Plain animation switch. Command 154 passes false, false to SetAnim instead.
                    c.anim.SetAnim(s.sParam);
                    c.anim.key = -1;
                    break;

                case 154:
                    c.anim.SetAnim(s.sParam, false, false);
                    c.anim.key = -1;
                    break;

                case 5:
                case 13:
                    // Commands 5 and 13 arm every light and strong attack input with the same key.
                    // The cases below arm subsets of these.
                    gotos[GOTOKEY_ATTACK] = s.iParam;
                    gotos[GOTOKEY_UPPER] = s.iParam;
                    gotos[GOTOKEY_LOWER] = s.iParam;
                    gotos[GOTOKEY_STRONG] = s.iParam;
                    gotos[GOTOKEY_STRONGUPPER] = s.iParam;
                    gotos[GOTOKEY_STRONGLOWER] = s.iParam;
                    break;

                case 120:
                    // Release gotos
                    gotos[GOTOKEY_RELEASE] = s.iParam;
                    break;

                case 50:
                    gotos[GOTOKEY_UPPER] = s.iParam;
                    break;

                case 67:
                    gotos[GOTOKEY_LOWER] = s.iParam;
                    break;

                case 47:
                    gotos[GOTOKEY_STRONG] = s.iParam;
                    gotos[GOTOKEY_STRONGUPPER] = s.iParam;
                    gotos[GOTOKEY_STRONGLOWER] = s.iParam;
                    break;

                case 94:
                    // Arms all attack inputs only while HP is under GetFieldFloat(25) percent of
                    // max HP. Command 95 uses field 26.
                    if (c.hp < gameMonster.GetFieldFloat(25) / 100f * c.stats.GetMaxHP())
                    {
                        gotos[GOTOKEY_ATTACK] = s.iParam;
                        gotos[GOTOKEY_UPPER] = s.iParam;
                        gotos[GOTOKEY_LOWER] = s.iParam;
                        gotos[GOTOKEY_STRONG] = s.iParam;
                        gotos[GOTOKEY_STRONGUPPER] = s.iParam;
                        gotos[GOTOKEY_STRONGLOWER] = s.iParam;
                    }
                    break;

                case 95:
                    if (c.hp < gameMonster.GetFieldFloat(26) / 100f * c.stats.GetMaxHP())
                    {
                        gotos[GOTOKEY_ATTACK] = s.iParam;
                        gotos[GOTOKEY_UPPER] = s.iParam;
                        gotos[GOTOKEY_LOWER] = s.iParam;
                        gotos[GOTOKEY_STRONG] = s.iParam;
                        gotos[GOTOKEY_STRONGUPPER] = s.iParam;
                        gotos[GOTOKEY_STRONGLOWER] = s.iParam;
                    }
                    break;

                case 75:
                    gotos[GOTOKEY_STRONGLOWER] = s.iParam;
                    break;

                case 74:
                    gotos[GOTOKEY_STRONGUPPER] = s.iParam;
                    break;

                case 122:
                    gotos[GOTOKEY_ITEM] = s.iParam;
                    break;

                case 61:
                    gotos[GOTOKEY_STRONGLIGHT] = s.iParam;
                    break;

                // Command 49 arms only the light family.
                case 49:
                    gotos[GOTOKEY_LOWER] = s.iParam;
                    gotos[GOTOKEY_UPPER] = s.iParam;
                    gotos[GOTOKEY_ATTACK] = s.iParam;
                    break;

                case 6:
                    gotos[GOTOKEY_LOWER] = s.iParam;
                    break;

                case 7:
                    gotos[GOTOKEY_UPPER] = s.iParam;
                    break;

                case 103:
                    gotos[GOTOKEY_ANY] = s.iParam;
                    break;

                case 112:
                    gotos[GOTOKEY_AGGRO] = s.iParam;
                    break;

                case 137:
                    gotos[GOTOKEY_NOTUP] = s.iParam;
                    break;

                case 19:
                    // Writes the key index directly while keyDown is held.
                    if (c.keys.keyDown)
                    {
                        c.anim.key = s.iParam;
                    }
                    break;

                case 168:
                    // Every existing healempty gets SetBuff(0, 2% of its max HP, 1), for example
                    // 10 for a max of 500. The key changes if any of them is in recoup, or if none
                    // exists.
                    bool sentHealPot = false;
                    for (int i = 0; i < CharMgr.character.Length; i++)
                    {
                        Character targ = CharMgr.character[i];

                        if (targ.exists)
                        {
                            MonsterDef def = MonsterCatalog.monsterDef[targ.monsterIdx];

                            if (def.name == "healempty")
                            {
                                targ.buffs.SetBuff(0, def.gameMonster.GetMaxHP(targ) * 0.02f, 1);
                                sentHealPot = true;

                                if (targ.anim.animName == "recoup")
                                {
                                    c.anim.key = s.iParam;
                                }
                            }
                        }
                    }
                    if (sentHealPot == false)
                    {
                        c.anim.key = s.iParam;
                    }
                    break;

                case 167:
                    // The key changes when a live healpot within 200 on X is in its pot animation.
                    // With no live healpot at all, the character plays hit instead.
                    bool gotHealPot = false;
                    for (int i = 0; i < CharMgr.character.Length; i++)
                    {
                        Character targ = CharMgr.character[i];

                        if (targ.exists && targ.dyingFrame <= 0 && MonsterCatalog.monsterDef[targ.monsterIdx].name == "healpot")
                        {
                            gotHealPot = true;

                            if (targ.loc.X < c.loc.X + 200 && targ.loc.X > c.loc.X - 200 && targ.anim.animName == "pot")
                            {
                                c.anim.key = s.iParam;
                            }
                        }
                    }
                    if (gotHealPot == false)
                    {
                        c.anim.SetAnim("hit", false, false);
                        c.anim.key = -1;
                    }
                    break;

                default:
                    System.Console.WriteLine("Critical script error: " + s.command);
                    break;
            }
        }
    }
}
