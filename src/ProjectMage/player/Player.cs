/*
 * Holds one player's state, made of a set of per-player subsystem objects that the constructor
 * creates and hands a back-reference to this player, along with the item-granting, per-frame
 * update and nameplate drawing logic built on them. Loot enters through the AddItem overloads,
 * which all end in the four-argument version. That version decides whether to merge the loot into
 * an existing stack, overflow it into a stockpiled entry, reuse an empty slot or append a new
 * inventory entry. Update runs each frame before the Draw, DrawMarkers and DrawNameplate calls. It
 * also feeds the smoothed nameplate position and HP bar fade that DrawNameplate reads.
 */
using System;
using System.Linq;
using System.Text;

using Common;
using LootHero.loot;
using Bestiary.monsters;
using ProjectMage.config;
using ProjectMage.character;
using ProjectMage.sfx;
using ProjectMage.gamestate;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage.player.save;
using ProjectMage.player.menu;
using ProjectMage.player.missions;

namespace ProjectMage.player
{
    public class Player
    {
        public int ID;
        public InputProfile inputProfile;
        public PlayerSaveList playerSaveList;
        public PlayerEquipment equipment;
        public PlayerMenu menu;
        public PlayerPrompts prompts;
        public PlayerDialog dialog;
        public PlayerFlags flags;
        public PlayerKeys keys;
        public PlayerMissions missions;
        public PlayerPickups pickups;
        public PlayerStats stats;
        public PlayerUpgrades upgrades;
        public PlayerFaction faction;
        public PlayerRunes runes;
        public PlayerBestiary bestiary;
        public PlayerVibration vibration;

        public CamMgr camMgr;

        public bool active;


        public const int MAX_NAME_LENGTH = 16;
        private string _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                nameStr = new System.Text.StringBuilder(_name);
                // Both name builders are rebuilt on every assignment, so the nameplate text stays
                // current. The kills variant uses the kill count cached at this moment, and
                // DrawNameplate refreshes it when the colosseum count changes.
                nameStrWithColosseumKills = new System.Text.StringBuilder(_name + " [W](" + pColosseumKills + ")[w]");
            }
        }
        public System.Text.StringBuilder nameStr;
        /// <summary>
        /// Last colosseum kill count baked into nameStrWithColosseumKills. It is compared against
        /// ColosseumMgr.PlayerKills each draw, so the string is only rebuilt when the count
        /// changes.
        /// </summary>
        private int pColosseumKills;
        private System.Text.StringBuilder nameStrWithColosseumKills;

        public bool isLocal;
        public int currentArea;

        /// <summary>
        /// Sized to TOTAL_COSMETICS in the constructor and indexed by the Cosmetic enum values
        /// below.
        /// </summary>
        public int[] cosmetic;

        /// <summary>
        /// Slots of cosmetic, the Bestiary.cosmetics.Cosmetics ids.
        /// </summary>
        public enum Cosmetic
        {
            SexIdx = Bestiary.cosmetics.Cosmetics.COSMETIC_SEX,
            AncestryIdx = Bestiary.cosmetics.Cosmetics.COSMETIC_ANCESTRY,
            EyeColor = Bestiary.cosmetics.Cosmetics.COSMETIC_EYE_COLOR,
            HairIdx = Bestiary.cosmetics.Cosmetics.COSMETIC_HAIR,
            HairColorIdx = Bestiary.cosmetics.Cosmetics.COSMETIC_HAIR_COLOR,
            FacialHairIdx = Bestiary.cosmetics.Cosmetics.COSMETIC_BEARD,
            FacialHairColor = Bestiary.cosmetics.Cosmetics.COSMETIC_BEARD_COLOR,
            EyebrowColor = Bestiary.cosmetics.Cosmetics.COSMETIC_EYEBROW_COLOR,
            HeroClass = Bestiary.cosmetics.Cosmetics.COSMETIC_CLASS,
            CrimeIdx = Bestiary.cosmetics.Cosmetics.COSMETIC_CRIME,
        }
        public static class cosIndex
        {
            public const int crime = Bestiary.cosmetics.Cosmetics.COSMETIC_CRIME;
        }

        /// <summary>
        /// Slots of stats.classUnlocks, the class's three unlocks.
        /// </summary>
        public enum Stat
        {
            STR = 0,
            DEX = 1,
            MAG = 2,
        }

        /// <summary>
        /// Holds the character's aiming state from the previous DrawAiming call.
        /// </summary>
        public bool drawAiming;

        public int pickupMessageIdx;
        public int pickupChaosGifxIdx;
        public Vector2 markerDrawLoc;
        public Vector2 namePlateDrawLoc;

        /// <summary>
        /// Health received as a fraction of 65535. Values of 65534 and above make UpdateNameplate
        /// fade the HP bar out rather than in.
        /// </summary>
        public ushort networkHp;
        /// <summary>
        /// Fade position of the HP bar, kept between 0 and hpBarFadeTime. Divided by hpBarFadeTime,
        /// it gives the bar's alpha.
        /// </summary>
        float hpBarFrame;
        const float hpBarFadeTime = 2f;

        public bool networkHideHelm;
        public int charIdx;

        /// <summary>
        /// One generator shared by all players, used for silver rolls and bonus-item chances.
        /// </summary>
        static Rand Rand = new Rand();

        /// <summary>
        /// Maps "gear_upN" names to "gear_physN" before the lookup, then adds the item with the
        /// catalog's base upgrade. The index-based overload repeats the same gear_up mapping by
        /// name suffix.
        /// </summary>
        internal int AddItem(string loot, int count, bool dontList = false)
        {
            // special case for up equipment - adds phys equipment by default
            switch (loot)
            {
                case "gear_up1":
                    loot = "gear_phys1";
                    break;
                case "gear_up2":
                    loot = "gear_phys2";
                    break;
                case "gear_up3":
                    loot = "gear_phys3";
                    break;
                case "gear_up4":
                    loot = "gear_phys4";
                    break;
                case "gear_up5":
                    loot = "gear_phys5";
                    break;
            }

            int lootIdx = LootHero.loot.LootCatalog.GetLootIdx(loot);
            int upgrade = LootHero.loot.LootCatalog.GetBaseUpgrade(lootIdx);
            return AddItem(lootIdx, count, upgrade, dontList);
        }
        internal int AddItem(int lootIdx, int count)
        {
            int upgrade = LootHero.loot.LootCatalog.GetBaseUpgrade(lootIdx);
            return AddItem(lootIdx, count, upgrade, false);
        }
        /// <summary>
        /// Only lists the pickup for display and leaves the inventory untouched.
        /// </summary>
        internal void VisualAddItem(int lootIdx, int count)
        {
            // used in networked Coop to convey pickups
            pickups.AddItem(lootIdx, count);
        }

        internal int AddItem(int lootIdx, int count, int upgrade)
        {
            return AddItem(lootIdx, count, upgrade, false);
        }
        /// <summary>
        /// Return values are as follows: the inventory index of a newly added or reused entry, or
        /// -1 when the loot merged into an existing stack, was a duplicate type 8 item, was rolled
        /// into silver, or had no room left.
        /// </summary>
        internal int AddItem(int lootIdx, int count, int upgrade, bool dontList)
        {
            LootDef lootDef = LootCatalog.lootDef[lootIdx];
            if (lootDef.name.StartsWith("gear_up"))
            {
                // auto-grant phys equivalent for now
                lootIdx = LootCatalog.GetLootIdxOrNegative("gear_phys" + lootDef.name.Substring("gear_up".Length));
                // Returns the last inventory index when no phys counterpart exists, without adding
                // anything.
                if (lootIdx < 0)
                {
                    // no valid upgrade item, just return
                    return equipment.invItem.Count - 1;
                }
                lootDef = LootCatalog.lootDef[lootIdx];
            }

            // cancel if this item already exists and is unique
            if (lootDef.type == 8 && equipment.GetItemIdx(lootIdx, false) > -1)
            {
                return -1;
            }

            // handling consumables at the max, add max count and stockpile rest (stockpile part covered in another if)

            if (lootDef.type == 3 && lootDef.lootField[0].bData)
            {
                // for consumables, add count up to prev existing till max
                for (int i = 0; i < equipment.invItem.Count; i++)
                {
                    PlayerItem checkPlayerItem = equipment.invItem[i];

                    if (checkPlayerItem.lootIdx == lootIdx && !checkPlayerItem.stockPiled)
                    {
                        int maxCount = equipment.GetConsumableMax(checkPlayerItem);
                        int maxDif = (maxCount - checkPlayerItem.count);

                        if (maxDif < count)
                        {
                            count = maxDif;
                        }

                        // if cannot add at all, end
                        if (count <= 0)
                        {
                            return -1;
                        }
                    }
                }
            }

            ProjectMage.hud.GameConsole.WriteLine("AddItem " + lootIdx + " " + count + " " + upgrade, true);

            // give random silver money
            if ((LootCatalog.lootDef[lootIdx].type == 4))
            {
                LootDef lt = LootCatalog.lootDef[lootIdx];
                if (lt.lootField[0].iData > 0 &&
                    lt.lootField[1].iData > 0)
                {
                    // Field 1 plus one is passed as the upper argument. For example, fields 5 and
                    // 10 call GetRandomInt(5, 11).
                    int silver = Rand.GetRandomInt(lt.lootField[0].iData, lt.lootField[1].iData + 1);
                    pickups.AddItem(lootIdx, silver);
                    stats.silver += silver;
                    Telemetry.Instance.OnSilverGain(this, silver);

                    // Each silver gain also rolls a chance to add one of each of these four items,
                    // weighted by how little of each is held.
                    TryBonusAdd("arrowhead");
                    TryBonusAdd("valley_herb");
                    TryBonusAdd("haze_spiral");
                    TryBonusAdd("green_herb");
                    return -1;
                }
            }
            else if (LootCatalog.lootDef[lootIdx].type == 5 &&
                isLocal && NetworkMgr.Instance.IsRemoteCoopMode())
            {
                NetworkEvents.OnAddPlayerKey(lootIdx);
            }

            // Listing happens after the consumable clamp, so the pickup shows the clamped count.
            if (!dontList)
            {
                pickups.AddItem(lootIdx, count);
            }

            int itemTypeForAdd = lootDef.type;

            // item may already exist as a stackable
            if (itemTypeForAdd == 3 || itemTypeForAdd == 4)
            {
                if (lootDef.flags.Contains(25) && !lootDef.flags.Contains(61))
                {
                    gamestate.GameSessionMgr.gameSession.bigGameMessage.AddAbilityItem(lootIdx);
                }

                for (int i = 0; i < equipment.invItem.Count; i++)
                {
                    PlayerItem checkPlayerItem = equipment.invItem[i];

                    if (checkPlayerItem.lootIdx == lootIdx && !checkPlayerItem.stockPiled)
                    {
                        checkPlayerItem.count += count;

                        // handling consumable max by swapping out the overflows
                        if (lootDef.type == 3)
                        {
                            int consumableMax = equipment.GetConsumableMax(checkPlayerItem);
                            if ((checkPlayerItem.count > consumableMax) && (consumableMax > 0))
                            {
                                // The overflow goes to a separate stockpiled entry and the live
                                // stack is capped. Example: stack max 20, held 18, adding 5 gives
                                // 23, so 3 are stockpiled and 20 remain.
                                pickups.StockpileLatest(checkPlayerItem.count - consumableMax);
                                AddToStockpile(lootIdx, checkPlayerItem.count - consumableMax);
                                checkPlayerItem.count = consumableMax;
                            }
                        }
                        // handling the stack max, dumping the rest into the stockpile
                        else if (lootDef.type == 4)
                        {
                            int max = lootDef.lootField[2].iData;

                            if (checkPlayerItem.count > max && max > 0)
                            {
                                pickups.StockpileLatest(checkPlayerItem.count - max);
                                AddToStockpile(lootIdx, checkPlayerItem.count - max);
                                checkPlayerItem.count = max;
                            }
                        }

                        equipment.UpdateAbilityItems(true);

                        // already exists, cancel out of the function
                        return -1;
                    }
                }
            }
            // item doesn't exist, so create it
            else
            {
                // search for an open empty inventory slot, because of how add works empty slots only occur if it was once a gear which was used up
                for (int i = 0; i < equipment.invItem.Count; i++)
                {
                    if (equipment.invItem[i].count == 0)
                    {
                        itemTypeForAdd = LootCatalog.lootDef[equipment.invItem[i].lootIdx].type;
                        if (itemTypeForAdd != 3 && itemTypeForAdd != 4)
                        {
                            equipment.invItem[i] = new PlayerItem(lootIdx, count, upgrade);
                            equipment.UpdateAbilityItems(true);
                            return i;
                        }
                    }
                }
            }

            // handling consumable max by swapping out the overflows
            if (lootDef.type == 3)
            {
                int consumableMax = lootDef.lootField[38].iData;

                if (count > consumableMax && consumableMax > 0)
                {
                    pickups.StockpileLatest(count - consumableMax);
                    AddToStockpile(lootIdx, count - consumableMax);
                    count = consumableMax;
                }
            }

            // Any stockpiled overflow from above has already been appended, so Count - 1 after
            // this Add points at the live entry. The auto-equip below relies on that index.
            equipment.invItem.Add(new PlayerItem(lootIdx, count, upgrade));

            // auto-equip if there is still an empty slot among slots 10 to 19
            if (LootCatalog.lootDef[lootIdx].type == 3 &&
                (LootCatalog.lootDef[lootIdx].subType == 0))
            {
                // Only the first free slot in 10 through 19, marked by a negative value, receives
                // the new item. When all ten are filled, the item stays unequipped.
                for (int i = 10; i <= 19; i++)
                {
                    if (equipment.equippedItem[i] < 0)
                    {
                        equipment.equippedItem[i] = (equipment.invItem.Count - 1);
                        break;
                    }
                }
            }

            equipment.UpdateAbilityItems(true);

            return (equipment.invItem.Count - 1);
        }
        /// <summary>
        /// Only acts on type 4 items. The chance steps down from 1 as the held count rises through
        /// tenths of the stack max. Example: max 20, held 3 fails the check against 2, passes the
        /// check against 4, and gets chance 0.8. A max of 0 fails every check and falls to 0.01.
        /// </summary>
        void TryBonusAdd(string strItem)
        {
            int lootIdx = LootCatalog.GetLootIdx(strItem);
            LootDef ltForBonus = LootCatalog.lootDef[lootIdx];
            float bonusChance = 0;
            if (ltForBonus.type == 4)
            {
                int maxQuant = ltForBonus.lootField[2].iData;
                int curQuant = equipment.GetItemCount(lootIdx);
                if (curQuant < maxQuant * 0.1f)
                {
                    bonusChance = 1;
                }
                else if (curQuant < maxQuant * 0.2f)
                {
                    bonusChance = 0.8f;
                }
                else if (curQuant < maxQuant * 0.3f)
                {
                    bonusChance = 0.6f;
                }
                else if (curQuant < maxQuant * 0.4)
                {
                    bonusChance = 0.5f;
                }
                else if (curQuant < maxQuant * 0.5)
                {
                    bonusChance = 0.4f;
                }
                else if (curQuant < maxQuant * 0.6)
                {
                    bonusChance = 0.3f;
                }
                else if (curQuant < maxQuant * 0.7)
                {
                    bonusChance = 0.2f;
                }
                else if (curQuant < maxQuant * 0.8)
                {
                    bonusChance = 0.1f;
                }
                else if (curQuant < maxQuant * 0.9)
                {
                    bonusChance = 0.05f;
                }
                else if (curQuant < maxQuant * 1.0)
                {
                    bonusChance = 0.025f;
                }
                else
                {
                    bonusChance = 0.01f;
                }

                if (Rand.CoinToss(bonusChance))
                    AddItem(lootIdx, 1);
            }
        }
        /// <summary>
        /// Merges into the first existing stockpiled entry for this loot index. When none exists,
        /// it appends a new entry flagged as stockpiled.
        /// </summary>
        void AddToStockpile(int lootIdx, int count)
        {
            for (int i = 0; i < equipment.invItem.Count; i++)
            {
                if (equipment.invItem[i].lootIdx == lootIdx && equipment.invItem[i].stockPiled)
                {
                    equipment.invItem[i].count += count;
                    return;
                }
            }
            int index = equipment.invItem.Count;
            equipment.invItem.Add(new PlayerItem(lootIdx));
            equipment.invItem[index].count = count;
            equipment.invItem[index].stockPiled = true;
        }

        /// <summary>
        /// True only for a local player whose ID is the other of the two indices 0 and 1. For
        /// example, with mainPlayerIdx 0 only ID 1 qualifies, and with mainPlayerIdx 1 only ID 0
        /// does.
        /// </summary>
        internal bool IsLocalCoopPlayer()
        {
            return (isLocal && ID == 1 - GameSessionMgr.gameSession.mainPlayerIdx);
        }

        internal void AddAndEquip(int equipSlot, string loot)
        {
            AddAndEquip(equipSlot, loot, 1);
        }
        /// <summary>
        /// These overloads always append a new entry without stacking or uniqueness checks and
        /// point the slot at it. An item that was previously equipped in that slot stays in the
        /// inventory.
        /// </summary>
        internal void AddAndEquip(int equipSlot, string loot, int count)
        {
            equipment.invItem.Add(new PlayerItem(loot, count));
            equipment.equippedItem[equipSlot] = equipment.invItem.Count - 1;
        }
        internal void AddAndEquip(int equipSlot, int lootIdx)
        {
            equipment.invItem.Add(new PlayerItem(lootIdx));
            equipment.equippedItem[equipSlot] = equipment.invItem.Count - 1;
        }
        internal void AddAndEquip(int equipSlot, int loot, int count, int upgrade)
        {
            equipment.invItem.Add(new PlayerItem(loot, count, upgrade));
            equipment.equippedItem[equipSlot] = equipment.invItem.Count - 1;
        }
        public PlayerItem GetPlayerItem(int equipSlot)
        {
            // A negative slot value means nothing is equipped, so null is returned.
            if (equipment.equippedItem[equipSlot] > -1)
            {
                return equipment.invItem[equipment.equippedItem[equipSlot]];
            }
            return null;
        }

        internal Character GetCharacter()
        {
            // Indices outside 0 to 319 give null rather than indexing CharMgr.character.
            if (charIdx > -1 && charIdx < 320)
            {
                return CharMgr.character[charIdx];
            }
            return null;
        }

        internal void Update(float frameTime, float realTime)
        {
            // Only player 0 drives the camera manager.
            if (ID == 0)
            {
                camMgr.Update(frameTime, realTime);
            }

            vibration.Update(frameTime);

            if (charIdx > -1 && active)
            {
                Character character = CharMgr.character[charIdx];

                // Input, prompts, dialog, equipment and stats are updated only for local players.
                // character.keys is updated before keys, because keys reads it in the same frame.
                if (isLocal)
                {
                    stats.UpdateXPPile(frameTime);
                    faction.Update(frameTime);
                    prompts.Update(character);
                    pickups.Update(frameTime);
                    character.keys.Update(this, frameTime, realTime);
                    keys.Update(character.keys, realTime);
                    dialog.Update(frameTime, realTime);
                    equipment.Update(frameTime, character);
                    stats.Update(frameTime);
                }
                menu.Update(frameTime, character);
                menu.UpdateCoopMarker(frameTime, character);

                UpdateNameplate(frameTime, character);

                // haze buff infinite duration
                if (stats.hazeburnt)
                {
                    if (character.buffs.buff[ProjectMage.character.buffs.CharBuffs.BUFF_HAZEBURNT].duration <= 0)
                    {
                        character.buffs.SetBuff(ProjectMage.character.buffs.CharBuffs.BUFF_HAZEBURNT, 1f, 1f, 0f);
                    }
                }

                // poll monster stat caps
                if (!menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_GAME_MENU).IsActive() && character.monsterIdx > -1)
                {
                    Bestiary.monsters.MonsterDef mosDef = Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];
                    float maxHP = mosDef.gameMonster.GetMaxHP(character);
                    if (character.hp > maxHP) character.hp = maxHP;

                    float maxStamina = mosDef.gameMonster.GetMaxStamina(character);
                    if (character.stamina > maxStamina) character.stamina = maxStamina;

                    float maxMP = mosDef.gameMonster.GetMaxMP(character);
                    if (character.mp > maxMP) character.mp = maxMP;
                }
            }
        }
        internal void DrawMarkers()
        {
            if (PlayerMgr.IsLocalOrRemoteCoopMode())
            {
                // In coop, markers are shown for local players or players with no faction. Setting
                // 3 shows them always, setting 1 only in local coop, and setting 2 in any coop.
                // The marker scale is the viewport width over 1080.
                if ((isLocal || faction.GetFaction() == PlayerFactions.None) &&
                    (ConfigMgr.playerMarkers == 3 ||
                    (ConfigMgr.playerMarkers == 1 && PlayerMgr.IsLocalCoopMode()) ||
                    (ConfigMgr.playerMarkers == 2 && PlayerMgr.IsLocalOrRemoteCoopMode())))
                {
                    menu.DrawCoopMarker(Game1.Instance.GraphicsDevice.Viewport.Width / 1080f);
                }
            }
            else
            {
                // Outside coop, only setting 3 shows markers, and only for local players.
                if (ConfigMgr.playerMarkers == 3 && isLocal)
                {
                    menu.DrawCoopMarker(Game1.Instance.GraphicsDevice.Viewport.Width / 1080f);
                }
            }
        }

        internal void Draw()
        {
            // draw icons if local or if faction icon, no modal game menus up and the character is visible
            if (isLocal || (PlayerMgr.IsLocalOrRemoteCoopMode() && faction.GetFaction() == PlayerFactions.None &&
                !PlayerMgr.GetMainPlayer().menu.IsModalNonGesturesActive() && CharMgr.GetVis(GetCharacter(), false)
                ))
            {
                menu.Draw();
            }

            if (isLocal)
            {
                DrawAiming();
            }
        }
        private void DrawAiming()
        {
            Character chr = GetCharacter();

            if (chr != null)
            {
                // drawAiming still holds the previous call's aiming state. Arrows are therefore
                // drawn only when the character was aiming in the last call as well as this one,
                // and aiming is not disabled.
                if (drawAiming && chr.draw.aiming && !chr.update.aimDisable)
                {
                    MonsterDef mosDef = MonsterCatalog.monsterDef[chr.monsterIdx];
                    float screenHeight = Game1.Instance.GraphicsDevice.Viewport.Height;
                    // The arrows are anchored 0.6 box heights above the character's location and
                    // scaled from world screen space to the viewport height.
                    Vector2 dropLoc = (screenHeight / ScrollManager.screenSize.Y) *
                        ScrollManager.GetScreenLoc(chr.loc + new Vector2(0, mosDef.boxHeight * -0.6f), 0);



                    float uiScale = screenHeight / 1080f;

                    float aimingDir = chr.update.goalAimRotation;
                    // Facing 0 flips the aim angle by pi, so the arrows point in the direction the
                    // character faces.
                    if (chr.face == 0) aimingDir += (float)Math.PI;
                    Vector2 dirVector = new Vector2((float)Math.Cos(aimingDir), (float)Math.Sin(aimingDir));

                    for (int i = 0; i < 3; i++)
                    {
                        Rectangle arrowrect = new Rectangle(128, 512, 64, 64);
                        if (i == 0)
                        {
                            arrowrect = new Rectangle(128, 640, 128, 128);
                        }
                        else if (i == 1)
                        {
                            arrowrect = new Rectangle(128, 480, 128, 32);
                        }
                        // The three arrows sit at (i + 1.85) × 80 × uiScale along the aim, which
                        // is 148, 228 and 308 at a scale of 1. Each uses a different source
                        // rectangle, and their alpha rises from 0.1 to 0.3.
                        SpriteTools.sprite.Draw(UIRender.interfaceTex, dropLoc + dirVector * (i + 1.85f)
                            * 80f * uiScale, arrowrect, new Color(1f, 1f, 1f, ((float)(i + 1)) * 0.1f),
                            aimingDir, new Vector2(arrowrect.Width / 2f, arrowrect.Height / 2f),
                            uiScale * 0.5f, 0, 0f);
                    }
                }
                drawAiming = chr.draw.aiming;
            }
        }

        public void UpdateNameplate(float frameTime, Character character)
        {
            // update hitpoint bar
            if (networkHp < 65534)
            {
                if (hpBarFrame < hpBarFadeTime)
                {
                    hpBarFrame += frameTime * 10f;
                }
                if (hpBarFrame > hpBarFadeTime)
                {
                    hpBarFrame = hpBarFadeTime;
                }
            }
            else
            {
                if (hpBarFrame > 0f)
                {
                    hpBarFrame -= frameTime;
                }
                if (hpBarFrame < 0f)
                {
                    hpBarFrame = 0f;
                }
            }

            // update nameplate location
            if ((character.draw.drawCenter - namePlateDrawLoc).Length() > 300f)
            {
                namePlateDrawLoc = character.draw.drawCenter;
            }
            else
            {
                namePlateDrawLoc += ((character.draw.drawCenter - namePlateDrawLoc) * frameTime * 20f);
            }
        }
        public void DrawNameplate()
        {
            // Nameplates are drawn only for active remote players and never during the outro.
            if (!isLocal && active && !gamestate.outro.OutroManager.active)
            {
                Character chr = GetCharacter();

                if (chr != null && chr.monsterIdx >= 0)
                {
                    float screenHeight = Game1.Instance.GraphicsDevice.Viewport.Height;
                    float uiScale = screenHeight / 1080f;

                    float hpBarAlpha = 1f;
                    int textAlign;
                    Vector2 textLoc = new Vector2();

                    // char over-coat
                    bool drawCharOverCoat = CharMgr.GetVis(chr, false) && (chr.buffs.buff[ProjectMage.character.buffs.CharBuffs.BUFF_INVISIBLE].duration <= 1f || chr.buffs.buff[ProjectMage.character.buffs.CharBuffs.BUFF_INVISIBLE].duration > chr.buffs.buff[ProjectMage.character.buffs.CharBuffs.BUFF_INVISIBLE].maxDuration - 1f);
                    if (drawCharOverCoat)
                    {
                        float uiScreenScale = screenHeight / ScrollManager.screenSize.Y;
                        textAlign = 1;
                        // The text sits 170 units above the smoothed location and the bar 140
                        // above it. The bar is 128 wide and 8 tall, and its fill is 128 ×
                        // networkHp / 65535, so 32768 gives about 64.
                        textLoc = uiScreenScale * ScrollManager.GetScreenLoc(namePlateDrawLoc + new Vector2(0, -170), 0);
                        hpBarAlpha = hpBarFrame / hpBarFadeTime;

                        Vector2 hpBarGuidePoint = namePlateDrawLoc + new Vector2(0, -140);
                        Vector2 hpBarTL = uiScreenScale * ScrollManager.GetScreenLoc(hpBarGuidePoint + new Vector2(-64, -4), 0);
                        Vector2 hpBarBR = uiScreenScale * ScrollManager.GetScreenLoc(hpBarGuidePoint + new Vector2(64, 4), 0);
                        Vector2 hpBarBRHP = uiScreenScale * ScrollManager.GetScreenLoc(hpBarGuidePoint + new Vector2(-64 + (128 * (networkHp / 65535f)), 4), 0);
                        DrawNameplate(nameStr, uiScale, hpBarAlpha, textAlign, textLoc, hpBarTL, hpBarBR, hpBarBRHP);
                    }

                    // pvp/nameplate
                    if (!drawCharOverCoat || ColosseumMgr.IsActive)
                    {
                        namePlateDrawLoc = chr.draw.drawCenter;

                        textAlign = 0;
                        textLoc = new Vector2(100, 300 + 60 * ID) * uiScale;
                        Vector2 hpBarGuidePoint = textLoc + new Vector2(0, 16) * uiScale;
                        Vector2 hpBarTL = hpBarGuidePoint + new Vector2(0, -4) * uiScale;
                        Vector2 hpBarBR = hpBarGuidePoint + new Vector2(128, 4) * uiScale;
                        Vector2 hpBarBRHP = hpBarGuidePoint + new Vector2(128 * (networkHp / 65535f), 4) * uiScale;

                        if (ColosseumMgr.PlayerKills[ID] != pColosseumKills) // kills changed since the name string was built
                        {
                            pColosseumKills = ColosseumMgr.PlayerKills[ID];
                            nameStrWithColosseumKills = new System.Text.StringBuilder(_name + " [W](" + pColosseumKills + ")[w]");
                        }

                        // The kills suffix is shown only in an active colosseum with at least one
                        // kill.
                        DrawNameplate(ColosseumMgr.IsActive && pColosseumKills > 0 ? nameStrWithColosseumKills : nameStr, uiScale, 1f, textAlign, textLoc, hpBarTL, hpBarBR, hpBarBRHP);
                    }
                }
            }
        }
        void DrawNameplate(System.Text.StringBuilder sb, float scale, float hpBarAlpha, int textAlign, Vector2 tLoc, Vector2 tL, Vector2 bR, Vector2 bRHP)
        {
            // color is based on faction
            Vector3 color1 = PlayerFaction.GetFactionColor(faction.GetFaction()) / 4 + new Vector3(0.75f, 0.75f, 0.75f);
            
            // A half-transparent black copy offset by (-2, 2) gives the text a drop shadow.
            Seltenix.hud.Text.DrawText(sb,
                tLoc + new Vector2(-2, 2),
                new Color(0f, 0f, 0f, 0.5f), 0.6f * scale, textAlign);
            Seltenix.hud.Text.DrawText(sb,
                tLoc,
                new Color(color1.X, color1.Y, color1.Z, 1f), 0.6f * scale, textAlign);

            if (hpBarAlpha > 0f)
            {
                // A dark background spans the full bar, and the red fill stops at the HP edge,
                // both scaled by the fade alpha.
                SpriteTools.sprite.Draw(UIRender.interfaceTex, new Rectangle((int)tL.X, (int)tL.Y, (int)(bR.X - tL.X), (int)(bR.Y - tL.Y)), new Rectangle(130, 2, 28, 28),
                    new Color(0f, 0f, 0f, 0.5f * hpBarAlpha));
                SpriteTools.sprite.Draw(UIRender.interfaceTex, new Rectangle((int)tL.X, (int)tL.Y, (int)(bRHP.X - tL.X), (int)(bRHP.Y - tL.Y)), new Rectangle(130, 2, 28, 28),
                    new Color(1f, 0f, 0f, 1f * hpBarAlpha));
            }
        }

        public Player(int ID)
        {
            this.ID = ID;
            name = "New Player";
            inputProfile = new InputProfile(this, ID);
            playerSaveList = new PlayerSaveList(this);

            equipment = new PlayerEquipment(this);

            camMgr = new CamMgr(this);
            runes = new PlayerRunes(this);
            menu = new PlayerMenu(this);
            prompts = new PlayerPrompts(this);
            dialog = new PlayerDialog(this);
            flags = new PlayerFlags(this);
            keys = new PlayerKeys(this);
            missions = new PlayerMissions(this);
            pickups = new PlayerPickups(this);
            stats = new PlayerStats(this);
            upgrades = new PlayerUpgrades(this);
            faction = new PlayerFaction(this);
            bestiary = new PlayerBestiary(this);
            vibration = new PlayerVibration(this);

            // Sized by the cosmetics catalog and indexed by the Cosmetic enum values.
            cosmetic = new int[Bestiary.cosmetics.Cosmetics.TOTAL_COSMETICS];

            isLocal = true;

            // charIdx still has its default of 0 at this point, so this sets the location of
            // character slot 0.
            CharMgr.character[charIdx].loc = new Vector2(10860, 16520);
        }

        /// <summary>
        /// Resets only the name, these six subsystems and isLocal. Other subsystems, such as
        /// missions, runes and upgrades, keep their state.
        /// </summary>
        public void Reset()
        {
            name = "New Player";

            faction.Reset();
            equipment.Reset();
            stats.Reset();
            flags.Reset();
            pickups.Reset();
            bestiary.Reset();

            isLocal = true;
        }

        internal void LoadFromSaveList(int saveIdx)
        {
            // Does nothing when the chosen save slot holds no save.
            if (playerSaveList.playerSave[saveIdx].exists)
            {
                playerSaveList.playerSave[saveIdx].CopyToPlayer(this, false);
            }
        }

        /// <summary>
        /// Copies the name and five subsystems. The ID is copied only when copyID is set, so a copy
        /// can keep its own slot.
        /// </summary>
        internal void CopyFrom(Player otherPlayer, bool copyID)
        {
            if (copyID)
            {
                ID = otherPlayer.ID;
            }
            name = otherPlayer.name;
            equipment.CopyFrom(otherPlayer.equipment);
            flags.CopyFrom(otherPlayer.flags);
            stats.CopyFrom(otherPlayer.stats);
            faction.CopyFrom(otherPlayer.faction);
            bestiary.CopyFrom(otherPlayer.bestiary);
        }

        internal void SetWarpIn()
        {
            // Plays the warp-in sound and animation at the character's current location. The
            // destination is set after SetWarpIn, using the location captured before the calls.
            Character chr = GetCharacter();
            if (chr != null)
            {
                Sound.PlaySnd(Sound.sfxIdx, "pwarpin", chr.loc, false, -1);
                Vector2 warpDest = chr.loc;
                chr.anim.SetAnim("warpin", false, true);
                chr.warp.SetWarpIn(3f, chr.loc, 0f, 0, true);
                chr.warp.warpDest = warpDest;
            }
        }

        /// <summary>
        /// Returns whether this player can play online.
        /// </summary>
        internal bool CanPlayerOnline
        {
            // Always returns true.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns whether this player can play online without being restricted.
        /// </summary>
        internal bool OnlineUnestricted
        {
            // Always returns true.
            get
            {
                return true;
            }
        }
    }
}
