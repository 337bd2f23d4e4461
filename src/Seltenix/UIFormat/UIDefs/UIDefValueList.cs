/*
 * Describes an editor-configurable HUD component that draws a two-column list of labelled values
 * from the level's blockText and blockVals arrays at a chosen data index. The row count comes from
 * the length of blockText at that index divided by two, so GetBounds, GetRect and Draw agree on
 * height. SetRect stores only position and width. Each row shows a left label and a right value,
 * which is a second text, a fraction of value over base, or a plain score, coloured by an optional
 * condition block.
 */
using System.Collections.Generic;
using System.Text;
using Common;
using Seltenix.hud;
using ProjectMage.player.menu;

namespace Seltenix.UIFormat.UIDefs {
  public class UIDefValueList : UIDefBase {
    public UIDefValueList() {
      name = "Value List";
    }

    public override List<UIDefField> GetUIDefFields() {
      return new List<UIDefField>{
        new UIDefField(FIELD_TEXT, 2),
        new UIDefField(FIELD_DATA_IDX, 0),
        new UIDefField(FIELD_LOC_X, 1),
        new UIDefField(FIELD_LOC_Y, 1),
        new UIDefField(FIELD_WIDTH, 1),
        new UIDefField(FIELD_LINE, 1),
        new UIDefField(FIELD_LINE_COUNT, 0),
        new UIDefField(FIELD_FORCE_INT, 3),
      };
    }

    public override Rectangle GetBounds(UIComponent uiComponent) {
      int pad = 8;
      int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
      LevelBase screen = uiComponent.screen.level;
      int lines = screen.blockText != null && screen.blockText.Count > dataIdx && screen.blockText[dataIdx] != null ? screen.blockText[dataIdx].Length / 2 : 1;
      return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X) - pad, (int)uiComponent.GetFloatData(FIELD_LOC_Y) - pad, (int)uiComponent.GetFloatData(FIELD_WIDTH) + pad * 2, (int)(lines * uiComponent.GetFloatData(FIELD_LINE)) + pad * 2);
    }
    public override bool CanResize() {
      return true;
    }
    public override Rectangle GetRect(UIComponent uiComponent) {
      int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
      LevelBase screen = uiComponent.screen.level;
      int lines = screen.blockText != null && screen.blockText.Count > dataIdx && screen.blockText[dataIdx] != null ? screen.blockText[dataIdx].Length / 2 : 1;
      return new Rectangle((int)uiComponent.GetFloatData(FIELD_LOC_X), (int)uiComponent.GetFloatData(FIELD_LOC_Y), (int)uiComponent.GetFloatData(FIELD_WIDTH), (int)(lines * uiComponent.GetFloatData(FIELD_LINE)));
    }

    public override int GetDataIdx(UIComponent uiComponent) {
      return uiComponent.GetIntData(FIELD_DATA_IDX);
    }

    /// <summary>
    /// Height is not stored because GetRect derives it from the row count times the Line spacing,
    /// so a resize only changes position and width.
    /// </summary>
    public override void SetRect(UIComponent uIComponent, Rectangle rect) {
      uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
      uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
      uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
    }

    public const int FIELD_LOC_X = 0, FIELD_LOC_Y = 1, FIELD_WIDTH = 2, FIELD_LINE = 3, FIELD_TEXT = 4, FIELD_LINE_COUNT = 5, FIELD_DATA_IDX = 6, FIELD_FORCE_INT = 7;
    public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha) {
      float width = uiComponent.GetFloatData(FIELD_WIDTH);
      float lineWidth = uiComponent.GetFloatData(FIELD_LINE);
      Vector2 locShift = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
      float scaledWidth = width * scale;
      float off = 0;
      float indent = 8;
      int lines = uiComponent.GetIntData(FIELD_LINE_COUNT);
      int dataIdx = uiComponent.GetIntData(FIELD_DATA_IDX);
      lines = 0;
      LevelBase screen = uiComponent.screen.level;
      // blockVals uses the same per-row layout in quarters: values first, then bases, then
      // condition codes, then original condition codes.
      if (screen.blockText != null && screen.blockText.Count > dataIdx && screen.blockText[dataIdx] != null) {
        lines = screen.blockText[dataIdx].Length / 2;
      }
      for (int i = 0; i < lines; i++) {
        float leftWidth = 0;
        for (int j = 0; j < 2; j++) {
          // Column 0 is the label and column 1 the value, placed a full Width to the right; rows
          // start 32 units down and step by Line.
          Vector2 loc1 = locShift + new Vector2(off * scaledWidth, 0) + new Vector2(indent, 32 + lineWidth * i) * scale;
          if (j == 1) {
            loc1.X += width * scale;
          }
          StringBuilder txt = screen.blockText[dataIdx][i];
          float val = 0;
          float @base = 0;
          if (j == 1) {
            txt = null;
            if (screen.blockVals[dataIdx].Length > i) {
              val = screen.blockVals[dataIdx][i];
            }
            if (screen.blockVals[dataIdx].Length >= lines * 2) {
              @base = screen.blockVals[dataIdx][i + lines];
            }
            if (screen.blockText[dataIdx].Length >= lines * 2 && screen.blockText[dataIdx][i + lines] != null) {
              txt = screen.blockText[dataIdx][i + lines];
            }
          }
          float r = 1;
          float g = 1;
          float b = 1;
          if (j == 1) {
            b = 0.75f;
          }
          // Colouring needs all four quarters of blockVals. When a base is set, a zero condition
          // falls back to the original one and any other is negated, so base 5, condition 0,
          // original 3 gives 3 (green), while condition 2 gives -2 (red); zero keeps the pale
          // yellow value colour.
          if (j == 1 && screen.blockVals[dataIdx].Length >= lines * 4) {
            float cond = screen.blockVals[dataIdx][i + lines * 2];
            if (@base > 0 && screen.blockVals[dataIdx].Length > i + lines * 2 + lines) {
              float ogcond = screen.blockVals[dataIdx][i + lines * 2 + lines];
              if (cond == 0 && ogcond != 0) {
                cond = ogcond;
              } else {
                cond = -cond;
              }
            }
            if (cond > 0) {
              r = 0.5f;
              g = 1;
              b = 0.5f;
            } else if (cond < 0) {
              r = 1;
              g = 0.5f;
              b = 0.5f;
            }
          }
          if (txt != null) {
            // A label that is a single '-' draws a divider across the middle of the row instead of
            // text.
            if (j == 0 && txt.Length == 1 && txt[0] == '-') {
              UIRender.DrawDivider(loc1 + new Vector2(width * scale * 0.5f, scale * -6), scale * 0.7f, 1, 1, 0.75f, alpha * 0.5f, 1, UIRender.interfaceTex);
            } else {
              float space = 0;
              if (j == 0) {
                leftWidth = Text.GetStringSpace(txt, 0.6f * scale, screen.player, 0);
                // Room for the value is taken from the label's width: 50 for a positive value and
                // 60 more for a positive base, so a fraction row leaves 110 times scale.
                if (screen.blockVals[dataIdx].Length > i) {
                  if (screen.blockVals[dataIdx][i] > 0) {
                    space = 50 * scale;
                  }
                  if (screen.blockVals[dataIdx].Length >= lines * 2 && screen.blockVals[dataIdx][i + lines] > 0) {
                    space += 60 * scale;
                  }
                }
              }
              if (j == 0 && space > 0) {
                Text.DrawText(txt, loc1 + new Vector2(-4, -8) * scale, new Color(r, g, b, alpha), 0.6f * scale, j == 0 ? 0 : 2, width * scale - space, false);
              } else if (j == 1 && leftWidth > 0) {
                Text.DrawText(txt, loc1 + new Vector2(-4, -8) * scale, new Color(r, g, b, alpha), 0.6f * scale, j == 0 ? 0 : 2, width * scale - leftWidth, false);
              } else {
                Text.DrawText(txt, loc1, new Color(r, g, b, alpha), 0.6f * scale, j == 0 ? 0 : 2);
              }
            }
          } else if (@base > 0) {
            // Force Int truncates both numbers before drawing the fraction.
            if (uiComponent.GetBooleanData(FIELD_FORCE_INT)) {
              Text.DrawFraction((int)val, (int)@base, loc1, new Color(r, g, b, alpha), 0.6f * scale);
            } else {
              Text.DrawFraction(val, @base, loc1, new Color(r, g, b, alpha), 0.6f * scale);
            }
          } else if (@base <= -10) { //Since 0 so often equals an unset value and away from 0 often means a set value negative support should exist
            Text.DrawScore((int)val, loc1, new Color(r, g, b, alpha), 0.6f * scale, j == 0 ? 0 : 2);
          } else if (val >= 0) {
            Text.DrawScore(val, loc1, new Color(r, g, b, alpha), 0.6f * scale, j == 0 ? 0 : 2);
          }
        }
      }
    }
    public override string GetFieldName(int field) {
      switch (field) {
        case FIELD_FORCE_INT: return "Force Int";
        case FIELD_TEXT: return "Text";
        case FIELD_LOC_X: return "Loc X";
        case FIELD_LOC_Y: return "Loc Y";
        case FIELD_WIDTH: return "Width";
        case FIELD_LINE: return "Line";
        case FIELD_LINE_COUNT: return "Line Count";
        case FIELD_DATA_IDX: return "Data Idx";
        default: return base.GetFieldName(field);
      }
    }
  }
}
