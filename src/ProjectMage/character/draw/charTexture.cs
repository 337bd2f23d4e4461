/*
 * Chooses the XTexture to draw for a character's body and for each equipment, hair or beard slot.
 * GetXTexture picks the body texture: a player's comes from their avatar and ancestry cosmetics,
 * read from their save under a lock when one is referenced, and a type-0 NPC's from monster fields
 * and its dialog entry. GetEquipmentXTexture first remaps some slot numbers. It then sends
 * save-backed players to GetPlayerSaveEquipmentXTexture and otherwise handles codes 103 and 105 as
 * hair and beard, or looks up the equipped loot's texture. Loot texture indices are resolved on
 * first use and cached on the loot defs, and a null result means no texture applies.
 */
#region

using System;
using Cartographer.TextureSheet;
using Common;

#endregion

namespace ProjectMage.character.draw
{
    #region

    #endregion

    /// <summary>
    /// The charDraw and character fields are set only in the constructor.
    /// </summary>
    public class CharTexture
    {
        #region Constructor

        /// <summary>
        /// Creates the CharTexture with the specified charDraw.
        /// </summary>
        /// <param name="charDraw">the charDraw this CharTexture is a part of.</param>
        public CharTexture(Cyrira.character.draw.CharDraw charDraw)
        {
            this.charDraw = charDraw;
            this.character = charDraw.character;
        }

        #endregion

        #region GetXTexture handling player and non-player produced xtextures

        /// <summary>
        /// Returns and sets the texture for this character.
        /// </summary>
        /// <returns></returns>
        public XTexture GetXTexture(Cyrira.character.def.CharDef cDef,
                                    ProjectMage.player.Player player,
                                    Bestiary.monsters.MonsterDef mDef)
        {
            // xt stays null on any branch that finds no texture, for example an NPC whose
            // mDef.type is neither 0 nor 6.
            XTexture xt = null;

            // texIdx of -1 marks an unresolved index, which is looked up by name and cached on the
            // def. The player branch and the type-0 NPC branch below then replace mDef.texIdx with
            // an ancestry-based index.
            if (mDef.texIdx == -1)
                mDef.texIdx = ProjectMage.texturesheet.Textures.GetTextureIdx(mDef.texture);

            if (player != null)
            {
                // These live-player cosmetic values are the defaults. They are used when there is
                // no save index or when the lock can't be taken in time.
                var avatar = player.cosmetic[0];
                var ancestry = player.cosmetic[1];

                // hazeburnt is passed to GetTexIdx as -1 when the save could not be read.
                // Otherwise it is 1 or 0, taken from the save's stats.
                var hazeburnt = -1;
                // The save index check comes first, so the lock is only tried when a save is
                // referenced. TryEnter waits up to 1000 ms, and on timeout the defaults are used
                // instead of blocking.
                if ((this.character.playerSaveIdx > -1) && System.Threading.Monitor.TryEnter(player.playerSaveList.playerSaveSemaphore, 1000))
                {
                    try
                    {
                        avatar =
                                player.playerSaveList.playerSave[this.character.playerSaveIdx].cosmetic
                                [0];
                        ancestry =
                                player.playerSaveList.playerSave[this.character.playerSaveIdx].cosmetic
                                [1];

                        if (player.playerSaveList.playerSave[this.character.playerSaveIdx].stats.
                                hazeburnt)
                            hazeburnt = 1;
                        else hazeburnt = 0;
                    }
                    finally
                    {
                        // The Monitor is released in finally because it was entered on this path.
                        // An exception while indexing playerSave would otherwise leave it held.
                        System.Threading.Monitor.Exit(player.playerSaveList.playerSaveSemaphore);
                    }
                }

                // The ancestry catalog maps avatar, ancestry and hazeburnt to a texture index.
                // That index is written into mDef.texIdx and then used to index Textures.tex.
                mDef.texIdx = Bestiary.cosmetics.AncestryCatalog.GetTexIdx(avatar,
                                                                           ancestry,
                                                                           player, hazeburnt);

                xt = ProjectMage.texturesheet.Textures.tex[mDef.texIdx];
            }
            else if (this.character.npcIdx > -1)
            {
                // Type 0 NPCs take their avatar and ancestry from monster fields 4 and 5. Type 6
                // uses the def's own texture, and any other type leaves xt null.
                if (mDef.type == 0)
                {
                    var avatar = mDef.monsterField[4].iData;
                    var ancestry = mDef.monsterField[5].iData;

                    var hazeburnt = -1;
                    // This branch can only set 1. A dialog entry whose hazeburnt is false leaves
                    // -1, never 0.
                    if (Chronicler.dialog.DialogMgr.npcDialog[this.character.npcIdx].hazeburnt)
                        hazeburnt = 1;

                    mDef.texIdx = Bestiary.cosmetics.AncestryCatalog.GetTexIdx(avatar,
                                                                               ancestry, null,
                                                                               hazeburnt);

                    // This is the only branch of GetXTexture that returns before the shared return
                    // at the end.
                    return ProjectMage.texturesheet.Textures.tex[mDef.texIdx];
                }

                if (mDef.type == 6)
                    xt = ProjectMage.texturesheet.Textures.tex[mDef.texIdx];
            }
            else
                xt = ProjectMage.texturesheet.Textures.tex[mDef.texIdx];

            return xt;
        }

        #endregion

        /// <summary>
        /// Returns an xTexture for a player with some number of equipment attached
        /// </summary>
        /// <param name="equipment">the index of the equipment.</param>
        /// <param name="player">the player who is either wearing said equipment or has ancestries that match it.</param>
        /// <returns>the xtexture for the player's thing they are wearing (or are).</returns>
        private XTexture GetPlayerSaveEquipmentXTexture(int equipment,
                                                        ProjectMage.player.Player player)
        {
            /**  Doggone hardcoding **/
            XTexture xt = null;

            // The whole lookup runs under the save list lock with a 1000 ms timeout. If the lock
            // isn't obtained, the method returns null without reading the save.
            if (System.Threading.Monitor.TryEnter(player.playerSaveList.playerSaveSemaphore, 1000))
            {
                try
                {
                    // Assumes playerSaveIdx is a valid index. The shown caller only arrives here
                    // when it is above -1.
                    var playerSave = player.playerSaveList.playerSave[this.character.playerSaveIdx];

                    // Numbers below 100 are equipment slots. 103 and 105 are read as hair and
                    // beard in the switch below, and any other number from 100 up returns null.
                    if (equipment < 100)
                    {
                        // equippedItem holds an inventory index, with -1 for an empty slot. An
                        // empty slot falls back to small clothes, and an index at or past
                        // invItem.Count returns null.
                        if (playerSave.equipment.equippedItem[equipment] > -1)
                        {
                            if (playerSave.equipment.equippedItem[equipment] <
                                playerSave.equipment.invItem.Count)
                            {
                                // Slot 0 gives null whenever ConfigMgr.hideHelm is set, so no helm
                                // texture is returned.
                                var playerItem =
                                    equipment == 0 && ProjectMage.config.ConfigMgr.hideHelm ?
                                    null : playerSave.equipment.invItem[playerSave.equipment.equippedItem[equipment]];

                                if (playerItem != null)
                                {
                                    var lootDef = LootHero.loot.LootCatalog.lootDef[playerItem.lootIdx];
                                    // The two indices are filled together, so texIdx == -1 means
                                    // neither has been looked up. tex2Idx is the same texture name
                                    // with "_f" appended and stays negative if no such texture
                                    // exists.
                                    if (lootDef.texIdx == -1)
                                    {
                                        lootDef.texIdx =
                                            ProjectMage.texturesheet.Textures.GetTextureIdx(
                                                                                            lootDef.
                                                                                                texture);
                                        lootDef.tex2Idx =
                                            ProjectMage.texturesheet.Textures.
                                                       GetTextureIdxOrNegative(
                                                                               lootDef.texture +
                                                                               "_f");
                                    }
                                    xt = ProjectMage.texturesheet.Textures.tex[lootDef.texIdx];
                                    // The "_f" texture replaces the base texture only when
                                    // cosmetic slot 0 equals 1 and the variant exists.
                                    if (playerSave.cosmetic[0] == 1 && lootDef.tex2Idx > -1)
                                        xt = ProjectMage.texturesheet.Textures.tex[lootDef.tex2Idx];
                                }
                            }
                        }
                        else
                            xt = GetSmallClothesTexture(equipment, playerSave.cosmetic[0] == 1);

                    }
                    else
                        switch (equipment)
                        {
                            case 103:
                                // hairType picks imgIdx 0, 1 or 2 of the hair entry. A visible
                                // helm with flag 0, 3 or 4 gives 1, and flag 1 alone gives 2.
                                var hairType = 0;
                                // The helm only counts when it is shown. A local player uses the
                                // config hideHelm and a remote one uses networkHideHelm.
                                var playerItem2 = (player.isLocal ? !ProjectMage.config.ConfigMgr.hideHelm : !player.networkHideHelm) ?
                                                playerSave.equipment.GetLoot(0) : null;
                                if (playerItem2 != null)
                                {
                                    if (playerItem2.HasFlag(0) || playerItem2.HasFlag(3) || playerItem2.HasFlag(4))
                                        hairType = 1;
                                    else if (playerItem2.HasFlag(1))
                                        hairType = 2;
                                }
                                // cosmetic[3] selects the hair entry. An imgIdx of -1 for the
                                // chosen type leaves xt null.
                                if (Bestiary.cosmetics.HairCatalog.hair[playerSave.cosmetic[3]].
                                    imgIdx[hairType] > -1)
                                    xt = ProjectMage.texturesheet.Textures.tex[
                                        Bestiary.cosmetics.HairCatalog.hair[playerSave.cosmetic[3]].
                                            imgIdx[hairType]];
                                break;
                            case 105:
                                var beardType = 0;
                                // Beard has only types 0 and 1. Flags 0 or 3 on a shown helm give
                                // 1, while flags 1 and 4, which change hair, leave the beard
                                // unchanged.
                                playerItem2 = (player.isLocal ? !ProjectMage.config.ConfigMgr.hideHelm : !player.networkHideHelm) ?
                                        playerSave.equipment.GetLoot(0) : null;
                                if (playerItem2 != null)
                                    if (playerItem2.HasFlag(0) || playerItem2.HasFlag(3))
                                        beardType = 1;
                                // cosmetic[5] selects the beard entry, and an imgIdx of -1 leaves
                                // xt null.
                                if (Bestiary.cosmetics.BeardCatalog.beard[playerSave.cosmetic[5]].
                                    imgIdx[beardType] > -1)
                                    xt = ProjectMage.texturesheet.Textures.tex[
                                        Bestiary.cosmetics.BeardCatalog.beard[playerSave.cosmetic[5]].
                                            imgIdx[beardType]];
                                break;
                        }
                }
                finally
                {
                    // Releasing in finally frees the save lock even if a catalog or inventory
                    // lookup throws.
                    System.Threading.Monitor.Exit(player.playerSaveList.playerSaveSemaphore);
                }
            }

            return xt;
        }

        /// <summary>
        /// Returns the xtexture for any sort of equipment, including clothes, gauntlets and diguised items.
        /// </summary>
        /// <param name="equipment">the index of the equipment to fetch.</param>
        /// <param name="mDef">the monster def for this player or character.</param>
        /// <returns>the xTexture for the piece of equipment</returns>
        public XTexture GetEquipmentXTexture(int equipment,
                                             ProjectMage.player.Player player, Bestiary.monsters.MonsterDef mDef)
        {
            /**  Doggone hardcoding **/
            XTexture xt = null;

            // Players are handled first. A non-player is handled only when mDef.type is 0; any
            // other type returns null.
            if (player != null)
            {
                /** from say we are drawing an object covered up by a chest piece **/
                if (equipment == 31)
                {
                    // Slot 31 becomes 6 when charDraw.rangedDraw is set and 32 otherwise, and 32
                    // is remapped again just below. Example: 31 with rangedDraw false becomes 32
                    // and then GetWeaponSlotIdx().
                    if (this.charDraw.rangedDraw)
                        equipment = 6;
                    else
                        equipment = 32;
                }
                /** from say we are drawing a mage gem in the hand stone slot 31 **/
                if (equipment == 4 || equipment == 32)
                    equipment = player.equipment.GetWeaponSlotIdx();

                // A character tied to a player save reads cosmetics and equipment from that save
                // instead of the live player, using the slot number already remapped above.
                if (this.character.playerSaveIdx > -1)
                    return GetPlayerSaveEquipmentXTexture(equipment, player);

                if (equipment >= 100)
                {
                    #region Hair and Beard stuffz

                    // hairType is declared before the switch but only case 103 reads it.
                    var hairType = 0;
                    switch (equipment)
                    {
                        case 103:

                            // Uses the same shown-helm rule as the save path, applied to the live
                            // player's equipment.
                            var playerItem = (player.isLocal ? !ProjectMage.config.ConfigMgr.hideHelm : !player.networkHideHelm) ? player.equipment.GetLoot(0) : null;
                            if (playerItem != null)
                            {
                                if (playerItem.HasFlag(0) || playerItem.HasFlag(3) || playerItem.HasFlag(4))
                                    hairType = 1;
                                else if (playerItem.HasFlag(1))
                                    hairType = 2;
                            }
                            // player.cosmetic[3] indexes HairCatalog, and an imgIdx of -1 leaves
                            // xt null.
                            if (Bestiary.cosmetics.HairCatalog.hair[player.cosmetic[3]].imgIdx[
                                             hairType] > -1)
                                xt = ProjectMage.texturesheet.Textures.tex[
                                    Bestiary.cosmetics.HairCatalog.hair[player.cosmetic[3]].
                                        imgIdx[hairType]];
                            break;
                        case 105:
                            var beardType = 0;
                            // Only flags 0 and 3 on the shown helm raise beardType to 1.
                            playerItem = (player.isLocal ? !ProjectMage.config.ConfigMgr.hideHelm : !player.networkHideHelm) ? player.equipment.GetLoot(0) : null;
                            if (playerItem != null)
                                if (playerItem.HasFlag(0) || playerItem.HasFlag(3))
                                    beardType = 1;
                            if (Bestiary.cosmetics.BeardCatalog.beard[player.cosmetic[5]].imgIdx[
                                             beardType] > -1)
                                xt = ProjectMage.texturesheet.Textures.tex[
                                    Bestiary.cosmetics.BeardCatalog.beard[player.cosmetic[5]].
                                        imgIdx[beardType]];
                            break;
                    }
                    #endregion
                }
                else if (player.equipment.equippedItem[equipment] > -1 &&
                         player.equipment.equippedItem[equipment] < player.equipment.invItem.Count)
                {
                    // Slot 0 is nulled when this character's draw.hideHelm is set, or when the
                    // config hideHelm (local player) or networkHideHelm (remote player) is set.
                    // Example: a remote player with networkHideHelm false and draw.hideHelm false
                    // shows the helm.
                    var playerItem = equipment == 0 && (this.character.draw.hideHelm || (player.isLocal ? ProjectMage.config.ConfigMgr.hideHelm : player.networkHideHelm)) ? null : player.equipment.invItem[player.equipment.equippedItem[equipment]];

                    if (playerItem != null)
                    {
                        var lootDef =
                            LootHero.loot.LootCatalog.lootDef[playerItem.lootIdx];
                        // Loot of type 1 and subtype 12 returns null before any texture index is
                        // resolved for it.
                        if (lootDef.type == 1 && lootDef.subType == 12)
                            return null; //for now until we get hats
                        // Both indices are resolved once and cached on the shared loot def, so
                        // every character using this loot reuses them.
                        if (lootDef.texIdx == -1)
                        {
                            lootDef.texIdx =
                                ProjectMage.texturesheet.Textures.GetTextureIdx(
                                                                                lootDef.
                                                                                    texture);
                            lootDef.tex2Idx =
                                ProjectMage.texturesheet.Textures.
                                           GetTextureIdxOrNegative(
                                                                   lootDef.texture +
                                                                   "_f");
                        }
                        xt = ProjectMage.texturesheet.Textures.tex[lootDef.texIdx];
                        // Uses the same "_f" swap as the save path, keyed on the live player's
                        // cosmetic[0].
                        if (player.cosmetic[0] == 1 && lootDef.tex2Idx > -1)
                            xt = ProjectMage.texturesheet.Textures.tex[lootDef.tex2Idx];
                    }
                }
                else if (equipment == 1 || equipment == 2)
                    xt = GetSmallClothesTexture(equipment, player.cosmetic[0] == 1);
            }
            else if (mDef.type == 0)
            {
                // Non-player type 0 characters take cosmetics and equipment from mDef.gameMonster
                // instead of a player.
                if (equipment >= 100)
                {
                    #region Hair and beard

                    var hairType = 0;
                    switch (equipment)
                    {
                        case 103:

                            // Equipment slot 0 gives the loot def used for the hair test. This
                            // path has no hide-helm check and ignores flag 4.
                            var lootDef = mDef.gameMonster.equipment[0];
                            if (lootDef != null)
                            {
                                if (lootDef.HasFlag(0) || lootDef.HasFlag(3))
                                    hairType = 1;
                                else if (lootDef.HasFlag(1))
                                    hairType = 2;
                            }
                            // gameMonster.cosmetic[3] indexes HairCatalog, and an imgIdx of -1
                            // leaves xt null.
                            if (Bestiary.cosmetics.HairCatalog.hair[mDef.gameMonster.cosmetic[3]].
                                    imgIdx[
                                        hairType] > -1)
                                xt = ProjectMage.texturesheet.Textures.tex[
                                    Bestiary.cosmetics.HairCatalog.hair[
                                        mDef.gameMonster.cosmetic[3]].imgIdx[hairType]];
                            break;
                        case 105:
                            var beardType = 0;
                            // The beard follows the same rule as the player paths: flags 0 or 3 on
                            // slot 0's loot give type 1.
                            lootDef = mDef.gameMonster.equipment[0];
                            if (lootDef != null)
                                if (lootDef.HasFlag(0) || lootDef.HasFlag(3))
                                    beardType = 1;
                            if (Bestiary.cosmetics.BeardCatalog.beard[mDef.gameMonster.cosmetic[5]]
                                    .imgIdx[
                                        beardType] > -1)
                                xt = ProjectMage.texturesheet.Textures.tex[
                                    Bestiary.cosmetics.BeardCatalog.beard[
                                        mDef.gameMonster.cosmetic[5]].imgIdx[beardType]];
                            break;
                    }
                    #endregion
                }
                else if (equipment < mDef.gameMonster.equipment.Length)
                {
                    // Slot numbers at or past the equipment array length return null instead of
                    // throwing, and empty entries are null too.
                    var lootDef = mDef.gameMonster.equipment[equipment];
                    if (lootDef != null)
                    {
                        if (lootDef.texIdx == -1)
                        {
                            lootDef.texIdx =
                                    ProjectMage.texturesheet.Textures.GetTextureIdx(lootDef.texture);
                            lootDef.tex2Idx =
                                    ProjectMage.texturesheet.Textures.
                                                GetTextureIdxOrNegative(lootDef.texture + "_f");
                        }
                        xt = ProjectMage.texturesheet.Textures.tex[lootDef.texIdx];
                        // The "_f" swap is keyed on monster field 4, the same field GetXTexture
                        // reads as the avatar.
                        if (mDef.monsterField[4].iData == 1 && lootDef.tex2Idx > -1)
                            xt = ProjectMage.texturesheet.Textures.tex[lootDef.tex2Idx];
                    }
                }
            }

            return xt;
        }

        /// <summary>
        /// returns a small clothes textrue depending on if we are male or female.
        /// </summary>
        /// <param name="equipment">the type of clothes to return.</param>
        /// <param name="female">if we are female or not.</param>
        /// <returns>the xTexture for the small clothes.</returns>
        private XTexture GetSmallClothesTexture(int equipment, bool female)
        {
            // Starting at -1 means any slot or catalog value that matches nothing falls through to
            // return null.
            var smallClothesIdx = -1;
            // Slot 1 gives the armor small clothes only when female is true. Slot 2 gives the
            // boots small clothes whatever female is, and any other slot gives null.
            if (equipment == 1)
            {
                if (female)
                {
                    // A catalog index of -1 means the catalog has no such item, so nothing is
                    // returned.
                    if (LootHero.loot.LootCatalog.smallClothesArmorIdx > -1)
                        smallClothesIdx = LootHero.loot.LootCatalog.smallClothesArmorIdx;
                }
            }
            else if (equipment == 2)
            {
                if (LootHero.loot.LootCatalog.smallClothesBootsIdx > -1)
                    smallClothesIdx = LootHero.loot.LootCatalog.smallClothesBootsIdx;
            }

            if (smallClothesIdx > -1)
            {
                var lootDef = LootHero.loot.LootCatalog.lootDef[smallClothesIdx];
                if (lootDef != null)
                {
                    // Only texIdx is resolved here and tex2Idx is never read, so no "_f" texture
                    // is used for small clothes.
                    if (lootDef.texIdx == -1)
                        lootDef.texIdx = ProjectMage.texturesheet.Textures.GetTextureIdx(lootDef.texture);
                    return ProjectMage.texturesheet.Textures.tex[lootDef.texIdx];
                }
            }

            return null;
        }

        #region Private Fields

        /// <summary>
        /// the charDraw this CharTexture is a part of
        /// </summary>
        private Cyrira.character.draw.CharDraw charDraw;

        /// <summary>
        /// the character containing this.charDraw
        /// </summary>
        private Character character;

        #endregion
    }
}
