/*
 * Draws a scrolling list of the player's filtered local-only missions. Each visible row has a
 * title cell, a rune area with up to five rune icons, a highlight when this component is active
 * and the row equals level.selY, and a hover area. GetMissionTitle turns each row into a catalogue
 * mission: it picks the completed title when the mission is completed, and sets an availability
 * flag that controls the title colour. The scroll offset is read from level.componentScroll under
 * the data index, and the limit comes from GetMaxScroll. Rows outside the band of Rows lines fade
 * out, and a scrollbar is drawn at the right edge.
 */
namespace Seltenix.UIFormat.UIDefs
{
    using ProjectMage.player.menu;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Chronicler.missions;
    using ProjectMage.player.missions;
    using Common;

    public class UIDefMissions : UIDefBase
    {
        /// <summary>
        /// Field identifiers, matched one to one by the cases in GetFieldName.
        /// </summary>
        public const int FIELD_LOC_X = 0;

        public const int FIELD_LOC_Y = 1;

        public const int FIELD_WIDTH = 2;

        public const int FIELD_HEIGHT = 3;

        public const int FIELD_ROWS = 4;

        public const int FIELD_TEXT = 5;

        public const int FIELD_LINE = 6;

        public const int FIELD_BOX_TYPE = 7;

        public const int FIELD_CELL_BOX_TYPE = 8;

        public const int FIELD_RUNE_BOX_TYPE = 9;

        public const int FIELD_CELL_WIDTH = 10;

        public const int FIELD_BOX_ALPHA = 11;

        public const int FIELD_SEL_ALPHA = 12;

        public const int FIELD_SEL_BOX = 13;

        public const int FIELD_DATA_IDX = 14;

        public UIDefMissions()
        {
            this.name = "Missions";
        }

        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case 0:
                    return "Loc X";
                case 1:
                    return "Loc Y";
                case 2:
                    return "Width";
                case 3:
                    return "Height";
                case 4:
                    return "Rows";
                case 5:
                    return "Text";
                case 6:
                    return "Line";
                case 7:
                    return "Box Type";
                case 8:
                    return "Cell Box Type";
                case 9:
                    return "Rune Box Type";
                case 10:
                    return "Cell Width";
                case 11:
                    return "Box Alpha";
                case 12:
                    return "Sel Alpha";
                case 13:
                    return "Sel Box";
                case 14:
                    return "Data Idx";
                default:
                    return base.GetFieldName(field);
            }
        }

        /// <summary>
        /// Each entry pairs a field id with a second value passed to UIDefField, listed in an order
        /// that differs from the numeric order of the ids.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            List<UIDefField> uiDefFields = new List<UIDefField>();
            uiDefFields.Add(new UIDefField(FIELD_TEXT, 2));
            uiDefFields.Add(new UIDefField(FIELD_DATA_IDX, 0));
            uiDefFields.Add(new UIDefField(FIELD_ROWS, 0));
            uiDefFields.Add(new UIDefField(FIELD_BOX_TYPE, 4));
            uiDefFields.Add(new UIDefField(FIELD_SEL_BOX, 4));
            uiDefFields.Add(new UIDefField(FIELD_CELL_BOX_TYPE, 4));
            uiDefFields.Add(new UIDefField(FIELD_RUNE_BOX_TYPE, 4));
            uiDefFields.Add(new UIDefField(FIELD_LINE, 1));
            uiDefFields.Add(new UIDefField(FIELD_CELL_WIDTH, 1));
            uiDefFields.Add(new UIDefField(FIELD_LOC_X, 1));
            uiDefFields.Add(new UIDefField(FIELD_LOC_Y, 1));
            uiDefFields.Add(new UIDefField(FIELD_WIDTH, 1));
            uiDefFields.Add(new UIDefField(FIELD_HEIGHT, 1));
            uiDefFields.Add(new UIDefField(FIELD_BOX_ALPHA, 1));
            uiDefFields.Add(new UIDefField(FIELD_SEL_ALPHA, 1));
            return uiDefFields;
        }

        public override float GetMaxScroll(UIComponent uiComponent)
        {
            LevelBase level = uiComponent.screen.level;
            int num = GetMissionCount(uiComponent);
            int intData = uiComponent.GetIntData(FIELD_DATA_IDX);
            float floatData = uiComponent.GetFloatData(FIELD_HEIGHT);
            float floatData2 = uiComponent.GetFloatData(FIELD_LINE);
            if (level.blockText != null && level.blockText.Count > intData && level.blockText[intData] != null)
            {
                num = level.blockText[intData].Length;
            }
            num++;
            int num2 = (int)(floatData / floatData2);
            float result = 0f;
            // When all entries fit, there is no scrolling and the result stays 0.
            if (num > num2)
            {
                result = (float)(num - num2) * floatData2;
            }
            return result;
        }

        public override Common.Rectangle GetBounds(UIComponent uiComponent)
        {
            Common.Rectangle result = default(Common.Rectangle);
            int num = 8;
            result.X = (int)uiComponent.GetFloatData(FIELD_LOC_X) - num;
            result.Y = (int)uiComponent.GetFloatData(FIELD_LOC_Y) - num;
            result.Width = (int)uiComponent.GetFloatData(FIELD_WIDTH) + num * 2;
            result.Height = (int)uiComponent.GetFloatData(FIELD_HEIGHT) + num * 2;
            return result;
        }

        public override bool CanResize()
        {
            return false;
        }

        public override Common.Rectangle GetRect(UIComponent uiComponent)
        {
            Common.Rectangle result = default(Common.Rectangle);
            result.X = (int)uiComponent.GetFloatData(FIELD_LOC_X);
            result.Y = (int)uiComponent.GetFloatData(FIELD_LOC_Y);
            result.Width = (int)uiComponent.GetFloatData(FIELD_WIDTH);
            result.Height = (int)uiComponent.GetFloatData(FIELD_HEIGHT);
            return result;
        }

        /// <summary>
        /// Reads the float fields directly through GetFieldIdx; SetLoc writes the same two fields.
        /// </summary>
        public override Common.Vector2 GetLoc(UIComponent uiComponent)
        {
            return new Common.Vector2(uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData, uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData);
        }

        public override void SetLoc(UIComponent uiComponent, Common.Vector2 loc)
        {
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
            uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
        }

        public override bool GetCanSel(UIComponent uiComponent)
        {
            return true;
        }

        /// <summary>
        /// Without a missions object, the Rows field is the limit. Otherwise the limit is the
        /// filtered count, which may be 0, while GetMissionCount never goes below 1.
        /// </summary>
        public override int GetSelYMax(UIComponent uiComponent)
        {
            PlayerMissions missions = uiComponent.screen.level.player.missions;
            if (missions == null)
            {
                return uiComponent.GetIntData(FIELD_ROWS);
            }
            return missions.filteredLocalOnlyMissions.Count;
        }

        /// <summary>
        /// Returns at least 1, so an empty list still draws one titleless row.
        /// </summary>
        private int GetMissionCount(UIComponent uiComponent)
        {
            PlayerMissions missions = uiComponent.screen.level.player.missions;
            if (missions == null || missions.filteredLocalOnlyMissions.Count < 1)
            {
                return 1;
            }
            return missions.filteredLocalOnlyMissions.Count;
        }

        /// <summary>
        /// Maps a row through filteredLocalOnlyMissions to an index into
        /// localOnlyAvailableMissions, whose value is the catalogue mission id. Rows past the
        /// filtered list return null and leave available unchanged.
        /// </summary>
        private StringBuilder GetMissionTitle(int row, UIComponent uiComponent, ref bool available)
        {
            PlayerMissions missions = uiComponent.screen.level.player.missions;
            if (missions != null && row < missions.filteredLocalOnlyMissions.Count)
            {
                int idx = missions.filteredLocalOnlyMissions[row];
                available = false;
                // available ends true if that id equals availableMissions at any position listed
                // in filteredMissionList. The loop keeps scanning after a match.
                for (int i = 0; i < missions.filteredMissionList.Count; i++)
                {
                    if (missions.localOnlyAvailableMissions[idx] == missions.availableMissions[missions.filteredMissionList[i]])
                    {
                        available = true;
                    }
                }
                Mission mission = MissionCatalog.mission[missions.localOnlyAvailableMissions[idx]];
                if (missions.completedMissions.Contains(missions.localOnlyAvailableMissions[idx]))
                {
                    return mission.GetCompletedTitleStr();
                }
                return mission.GetTitleStr();
            }
            return null;
        }

        public override void Draw(Common.Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            float num = 0f;
            float num2 = 10f;
            int intData = uiComponent.GetIntData(FIELD_ROWS);
            float floatData = uiComponent.GetFloatData(FIELD_LINE);
            int num3 = intData;
            Common.Vector2 @new = new Common.Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
            Common.Vector2 new2 = new Common.Vector2(uiComponent.GetFloatData(FIELD_WIDTH), uiComponent.GetFloatData(FIELD_HEIGHT));
            UIRender.DrawRect(new Common.Rectangle((int)(loc.X + @new.X * scale), (int)(loc.Y + @new.Y * scale), (int)(new2.X * scale), (int)(new2.Y * scale)), alpha, uiComponent.GetIntData(FIELD_BOX_TYPE), 0.6f, scale, interfaceTex);
            float floatData2 = uiComponent.GetFloatData(FIELD_CELL_WIDTH);
            int num4 = 0;
            int num5 = intData;
            LevelBase level = uiComponent.screen.level;
            int intData2 = uiComponent.GetIntData(FIELD_DATA_IDX);
            // Scroll offsets are kept on the level per data index; with no entry, the offset stays
            // 0.
            if (level.componentScroll != null && level.componentScroll.ContainsKey(intData2))
            {
                num = level.componentScroll[intData2];
            }
            if (level.IsActiveComponent(uiComponent))
            {
                num4 = level.selY;
            }
            else
            {
                num4 = -1;
            }
            // Total entries for the scrollbar is the raw filtered count, which can be 0, while the
            // loop below draws GetMissionCount rows.
            num5 = level.player.missions != null ? level.player.missions.filteredLocalOnlyMissions.Count : 0;
            num2 = GetMaxScroll(uiComponent);
            num3 = GetMissionCount(uiComponent);
            for (int i = 0; i < num3; i++)
            {
                Common.Vector2 vector = loc + @new * scale + new Common.Vector2(0f, floatData * (float)i - num) * scale;
                float num6 = alpha;
                // A row more than 32 units above the top loses 0.1 alpha per unscaled unit beyond
                // that edge. Five units over leaves alpha minus 0.5.
                if (vector.Y < loc.Y + @new.Y * scale - 32f * scale)
                {
                    num6 -= (loc.Y + @new.Y * scale - 32f * scale - vector.Y) / scale * 0.1f;
                }
                // The lower edge is Rows times Line minus 32 units below the origin, with the same
                // 0.1-per-unit fade past it.
                if (vector.Y > loc.Y + @new.Y * scale + ((float)intData * floatData - 32f) * scale)
                {
                    num6 -= (vector.Y - (loc.Y + @new.Y * scale + ((float)intData * floatData - 32f) * scale)) / scale * 0.1f;
                }
                // Fully faded rows are skipped entirely, including hover registration.
                if (num6 > 0f)
                {
                    // The cell box spans the Cell Width title column. The rune box drawn after it
                    // fills the remaining component width.
                    UIRender.DrawRect(new Common.Rectangle((int)vector.X, (int)vector.Y, (int)(floatData2 * scale), (int)(floatData * scale)), num6 * uiComponent.GetFloatData(FIELD_BOX_ALPHA), uiComponent.GetIntData(FIELD_CELL_BOX_TYPE), 0.6f, scale, interfaceTex);
                    if (i == num4)
                    {
                        UIRender.DrawRect(new Common.Rectangle((int)vector.X, (int)vector.Y, (int)(floatData2 * scale), (int)(floatData * scale)), num6 * uiComponent.GetFloatData(FIELD_SEL_ALPHA), uiComponent.GetIntData(FIELD_SEL_BOX), 1f, scale, interfaceTex);
                    }
                    UIRender.DrawRect(new Common.Rectangle((int)(vector.X + floatData2 * scale), (int)vector.Y, (int)((new2.X - floatData2) * scale), (int)(floatData * scale)), num6, uiComponent.GetIntData(FIELD_RUNE_BOX_TYPE), 0.6f, scale, interfaceTex);
                    bool available = false;
                    StringBuilder missionTitle = GetMissionTitle(i, uiComponent, ref available);
                    if (missionTitle != null)
                    {
                        // Titles of unavailable missions are drawn with green and blue halved.
                        // Text is limited to 90 percent of the cell width.
                        Seltenix.hud.Text.DrawText(missionTitle, vector + new Common.Vector2(12f, floatData * 0.55f) * scale, new Common.Color(1f, (!available) ? 0.5f : 1f, (!available) ? 0.5f : 1f, num6), 0.6f * scale, 0, floatData2 * 0.9f * scale, false, false);
                    }
                    // There are five rune slots per row, and a rune id of -1 or below is skipped.
                    // Rune j is drawn 16 + 28*j units past the title column, and its source
                    // rectangle moves 128 units per rune id.
                    for (int j = 0; j < 5; j++)
                    {
                        int num7 = -1;
                        PlayerMissions missions = level.player.missions;
                        if (missions != null && i < missions.filteredLocalOnlyMissions.Count)
                        {
                            int idx = missions.filteredLocalOnlyMissions[i];
                            num7 = MissionCatalog.mission[missions.localOnlyAvailableMissions[idx]].runes[j];
                        }
                        if (num7 > -1)
                        {
                            SpriteTools.sprite.Draw(UIRender.itemsTex, vector + new Common.Vector2(floatData2 + 16f + (float)j * 28f, floatData * 0.5f) * scale, new Common.Rectangle?(new Common.Rectangle(1024 + num7 * 128, 0, 128, 128)), new Common.Color(1f, 1f, 1f, num6), 0f, new Common.Vector2(64f, 64f), scale * 0.3f, SpriteEffects.None, 1f);
                        }
                    }
                    // Hover is registered only for rows with a title, using the title cell as the
                    // hit area, the row as the Y index and -1 as X.
                    if (missionTitle != null)
                    {
                        uiComponent.screen.level.CheckMouseHover(uiComponent, vector, floatData2 * scale, floatData * scale, -1, i, -1);
                    }
                }
            }
            // The scrollbar sits 3 scaled units right of the component and receives the current
            // offset, the max scroll, the entry count and the Rows field.
            UIRender.DrawScrollBar(loc + @new * scale + new Common.Vector2(new2.X * scale + 3f * scale, (0f - 3f) * scale), new2.Y + 3f, scale, num, num2, num5, uiComponent.GetIntData(FIELD_ROWS), alpha, interfaceTex);
        }
    }
}
