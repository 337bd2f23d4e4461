/*
 * Defines a resizable bestiary panel element from seven fields: box type, brightness, alpha,
 * position and size. Those fields supply the editor labels, the unpadded edit rectangle, the
 * padded selection bounds and a drawn frame. GetRect, GetBounds and Draw read position and size
 * through the component's float getters, and SetRect writes them back in place, so all four share
 * one unscaled coordinate convention. Drawing requires the component's screen level to be a
 * bestiary level. When that level has a current beast texture, the texture is stretched over the
 * frame after the frame and a faint glow are drawn.
 */
using System;
using System.Collections.Generic;

using Common;
using ConstVals = Seltenix.UIFormat.UIDefs.UIDefField;

using Seltenix;

namespace Seltenix.UIFormat.UIDefs
{
    // A bestiary render element
    public class UIDefMonster : UIDefBase
    {
        /// <summary>
        /// These are field ids, not array slots. The component's field array is indexed by slot, so
        /// SetRect translates each id through GetFieldIdx.
        /// </summary>
        public const int FIELD_LOC_X = 0, FIELD_LOC_Y = 1, FIELD_WIDTH = 2, FIELD_HEIGHT = 3, FIELD_TYPE = 4, FIELD_BRITE = 5, FIELD_ALPHA = 6;

        public UIDefMonster()
        {
            this.name = "Monster";
        }

        /// <summary>
        /// Each entry pairs a field id with its value type. The list order differs from the id
        /// order, so code must not assume that field[id] holds the field with that id.
        /// </summary>
        public override List<UIDefField> GetUIDefFields()
        {
            return new List<UIDefField>
            {
                new UIDefField(UIDefMonster.FIELD_TYPE, ConstVals.TYPE_BOX_TYPE),
                new UIDefField(UIDefMonster.FIELD_BRITE, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefMonster.FIELD_ALPHA, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefMonster.FIELD_LOC_X, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefMonster.FIELD_LOC_Y, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefMonster.FIELD_WIDTH, ConstVals.TYPE_FLOAT),
                new UIDefField(UIDefMonster.FIELD_HEIGHT, ConstVals.TYPE_FLOAT),
            };
        }

        /// <summary>
        /// Ids not handled here fall through to the base class label.
        /// </summary>
        public override string GetFieldName(int field)
        {
            switch (field)
            {
                case FIELD_ALPHA:
                    {
                        return "Alpha";
                    }
                case FIELD_BRITE:
                    {
                        return "Brite";
                    }
                case FIELD_TYPE:
                    {
                        return "Box Type";
                    }
                case FIELD_LOC_X:
                    {
                        return "Loc X";
                    }
                case FIELD_LOC_Y:
                    {
                        return "Loc Y";
                    }
                case FIELD_WIDTH:
                    {
                        return "Width";
                    }
                case FIELD_HEIGHT:
                    {
                        return "Height";
                    }
            }
            return base.GetFieldName(field);
        }

        /// <summary>
        /// Grows the stored rectangle by 8 on every side, so width and height gain 16. For example,
        /// x 100, y 50 and 64 by 64 gives (92, 42, 80, 80).
        /// </summary>
        public override Rectangle GetBounds(UIComponent uiComponent)
        {
            int pad = 8;
            float h = uiComponent.GetFloatData(UIDefMonster.FIELD_HEIGHT);
            return new Rectangle((int)uiComponent.GetFloatData(UIDefMonster.FIELD_LOC_X) - pad, (int)uiComponent.GetFloatData(UIDefMonster.FIELD_LOC_Y) - pad, (int)uiComponent.GetFloatData(UIDefMonster.FIELD_WIDTH) + (pad << 1), (int)h + (pad << 1));
        }

        public override bool CanResize()
        {
            return true;
        }

        public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha)
        {
            // Stored offsets and sizes are multiplied by scale and added to loc, so loc is the
            // screen origin of the whole layout.
            float y = loc.Y + uiComponent.GetFloatData(UIDefMonster.FIELD_LOC_Y) * scale;
            float x = loc.X + uiComponent.GetFloatData(UIDefMonster.FIELD_LOC_X) * scale;
            float h = uiComponent.GetFloatData(UIDefMonster.FIELD_HEIGHT) * scale;
            float w = uiComponent.GetFloatData(UIDefMonster.FIELD_WIDTH) * scale;
            // The frame's alpha is the element's own Alpha times the caller's fade. Box Type and
            // Brite pass straight to DrawRect.
            UIRender.DrawRect(new Rectangle((int)x, (int)y, (int)w, (int)h), uiComponent.GetFloatData(FIELD_ALPHA) * alpha, uiComponent.GetIntData(FIELD_TYPE), uiComponent.GetFloatData(FIELD_BRITE), scale, interfaceTex);
            // Overlays a faint tinted 128 by 128 region of the interface texture, centred on the
            // frame (origin 64,64 is the region's centre). It is sized from the shorter side: a
            // 200 by 100 frame gives scale 0.7, about 90 pixels across.
            SpriteTools.sprite.Draw(interfaceTex, new Vector2(x + w * 0.5f, y + h * 0.5f), new Rectangle(640, 704, 128, 128), new Color(1f, 1f, 0.75f, 0.15f * alpha), 0f, new Vector2(64f, 64f), (w > h ? h : w) * 0.007f, SpriteEffects.None, 0f);
            // This is a hard cast: if the element is placed on a screen whose level is not a
            // bestiary level, this line throws InvalidCastException.
            ProjectMage.player.menu.levels.LevelBestiary levelBestiary = (ProjectMage.player.menu.levels.LevelBestiary)uiComponent.screen.level;
            // With no beast texture, only the frame and glow appear. Otherwise the texture is
            // stretched to the frame rectangle regardless of its own aspect ratio.
            if (levelBestiary.beastTarg != null)
            {
                SpriteTools.sprite.Draw((Texture2D)levelBestiary.beastTarg, new Rectangle((int)x, (int)y, (int)w, (int)h), new Color(1f, 1f, 1f, alpha));
            }
        }

        public override Rectangle GetRect(UIComponent uiComponent)
        {
            return new Rectangle((int)uiComponent.GetFloatData(UIDefMonster.FIELD_LOC_X), (int)uiComponent.GetFloatData(UIDefMonster.FIELD_LOC_Y), (int)uiComponent.GetFloatData(UIDefMonster.FIELD_WIDTH), (int)uiComponent.GetFloatData(UIDefMonster.FIELD_HEIGHT));
        }

        /// <summary>
        /// Values are stored unscaled, as floats, in the slots found by GetFieldIdx.
        /// </summary>
        public override void SetRect(UIComponent uIComponent, Rectangle rect)
        {
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = (float)rect.X;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = (float)rect.Y;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = (float)rect.Width;
            uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = (float)rect.Height;
        }
    }
}
