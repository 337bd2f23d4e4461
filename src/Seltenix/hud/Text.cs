/*
 * Draws game text, numbers and inline icons from sprite-sheet fonts, and keeps all of its font
 * state in static fields that Init must fill before any draw or measure call. Callers pass a
 * StringBuilder. The draw methods first rewrite bracket tags such as [a] or [G] into single marker
 * characters inside that same builder. They then walk it once, sending each character to the Latin
 * atlas, the language glyph atlas, the item or interface textures, or to a state change such as
 * colour, line break or shake. Width helpers run before drawing so that alignment and fitting can
 * be worked out. The number routines draw right to left by chaining DrawCharacter. Colour markup
 * can carry from one call into the next through lineColorSave, hasLineColor and lineColor, and
 * shakeText stays on between calls until a closing marker clears it.
 */
using System;
using System.Text;
using LootHero.loot;
using Common;
using Seltenix.UIFormat;
using ProjectMage.player;

namespace Seltenix.hud
{
	/// <summary>
	/// Every member is static, so all callers share one current atlas, one colour carry-over state
	/// and one shake flag.
	/// </summary>
	public class Text
	{
		// font faces
		public static SpriteFont arial;

		// the all-purpose texture!
		public static Texture2D texture;
		/// <summary>
		/// Both are loaded in Init. DrawBigText and the seven-argument DrawText copy one of them
		/// into texture on each call, based on the accessible-font setting. The other draw methods
		/// use whichever one was copied last.
		/// </summary>
		public static Texture2D textTex;
		public static Texture2D textAccessibleTex;

		// current UI language
		public static int language;

		// glyph font
		public static Texture2D glyphTexture;
		/// <summary>
		/// Cells per row in the glyph atlas. Init sets 64 for the two Chinese atlases and 32
		/// otherwise. Every glyph source rectangle is ID % glyphColumns by ID / glyphColumns in
		/// 64-pixel cells.
		/// </summary>
		private static int glyphColumns = 32;

		/// <summary>
		/// These are null until Init creates them, and the draw and measure methods use them
		/// directly, so Init has to run first.
		/// </summary>
		private static TextSpecialChars textSpecialChars;
		private static TextLength textLength;

		/// <summary>
		/// DrawScore compares align with the raw values 0 and 2, so these numbers must keep their
		/// values.
		/// </summary>
		public const int ALIGN_LEFT = 0;
		public const int ALIGN_CENTER = 1;
		public const int ALIGN_RIGHT = 2;

		/// <summary>
		/// Maps each loot marker slot, found through GetLootIdxFromChar, to an index into
		/// LootCatalog.lootDef. A negative entry makes the marker draw nothing and take no width.
		/// </summary>
		public static int[] lootDefIdx;
		/// <summary>
		/// Sets the length of lootDefIdx, and matches the twenty CHAR_LOOT markers and the 0 to 19
		/// range of GetLootCharFromInt.
		/// </summary>
		public const int TOTAL_LOOT_DEFS = 20;

		// semi-constants
		public const int CHAR_JPN = 12000;    // where glyph/extended characters start

		/// <summary>
		/// Used only as the origin when DrawBigText draws a glyph-atlas character; GetBigLength
		/// also returns JPN_ORIG_Y as the width of 't'.
		/// </summary>
		const float JPN_ORIG_Y = 14;
		const float JPN_ORIG_X = -4;

		/// <summary>
		/// Equals 0xa0, the value the draw methods test as a literal. Characters from there up to
		/// CHAR_JPN take their source rectangle from TextSpecialChars instead of the plain 8-column
		/// grid.
		/// </summary>
		private const char CHAR_FIRST_SPECIAL = '\u00a0';

		// cute characters
		public const char CHAR_DPAD_LEFT_RIGHT = 'ȶ';
		/// <summary>
		/// Each marker is an ordinary Unicode code point used as a one-character command. The draw
		/// methods match on these exact values and the bracket tags expand to them, so changing a
		/// value here changes which text triggers an icon, colour or layout action.
		/// </summary>
		public const char CHAR_DPAD_RIGHT = 'ȷ';
		public const char CHAR_DPAD_UP = 'ȸ';
		public const char CHAR_DPAD_DOWN = 'ȹ';
		public const char CHAR_LT = 'Ⱥ';
		public const char CHAR_RT = 'Ȼ';
		public const char CHAR_LB = 'ȼ';
		public const char CHAR_RB = 'Ƚ';
		public const char CHAR_X = 'Ⱦ';
		public const char CHAR_Y = 'ȿ';
		public const char CHAR_A = 'ɀ';
		public const char CHAR_B = 'Ɂ';
		public const char CHAR_BACK = 'ɂ';
		public const char CHAR_START = 'Ƀ';
		public const char CHAR_L3 = 'Ʉ';
		public const char CHAR_R3 = 'Ʌ';
		public const char CHAR_DPAD_LEFT = 'Ɇ';
		public const char CHAR_R_ANALOG_UP = 'ɇ';
		public const char CHAR_R_ANALOG_DOWN = 'Ɉ';
		public const char CHAR_R_ANALOG_LEFT = 'ɉ';
		public const char CHAR_R_ANALOG_RIGHT = 'Ɋ';
		/// <summary>
		/// Both arrows are below 0xa0, so they come from the plain grid. The seven-argument
		/// DrawText also lays a tinted highlight copy over them, driven by arrowHighlight.
		/// </summary>
		public const char CHAR_ARROW_RIGHT = '\u0085';
		public const char CHAR_ARROW_LEFT = '\u0086';
		/// <summary>
		/// Only the ten-argument DrawText treats this as a line break.
		/// </summary>
		public const char CHAR_NEWLINE = '\n';
		public const char CHAR_TRADEMARK_R = '®';
		public const char CHAR_TRADEMARK_TM = '™';
		public const char CHAR_L_ANALOG_UP = '˥';
		public const char CHAR_L_ANALOG_DOWN = '˦';
		public const char CHAR_L_ANALOG_LEFT = '˧';
		public const char CHAR_L_ANALOG_RIGHT = '˨';
		/// <summary>
		/// Each _ON marker tints the characters after it and is not drawn itself. All the _OFF
		/// markers behave the same way, restoring the caller's colour, so any _OFF ends any _ON.
		/// </summary>
		public const char CHAR_GREEN_ON = '˪';
		public const char CHAR_GREEN_OFF = '˫';
		public const char CHAR_RED_ON = 'ˬ';
		public const char CHAR_RED_OFF = '˭';
		public const char CHAR_YELLOW_ON = '˯';
		public const char CHAR_YELLOW_OFF = '˰';
		/// <summary>
		/// Drawn as a horizontal strip without advancing the pen. Only the ten-argument DrawText
		/// expands the [S] tag into it.
		/// </summary>
		public const char CHAR_SEPARATOR = '˱';
		public const char CHAR_BLUE_ON = '˲';
		public const char CHAR_BLUE_OFF = '˳';
		public const char CHAR_GRAY_ON = '˴';
		public const char CHAR_GRAY_OFF = '˵';
		public const char CHAR_EARTH_ON = '˶';
		public const char CHAR_EARTH_OFF = '˷';
		public const char CHAR_ORANGE_ON = '˸';
		public const char CHAR_ORANGE_OFF = '˹';
		public const char CHAR_PURPLE_ON = '˺';
		public const char CHAR_PURPLE_OFF = '˻';
		public const char CHAR_UPGRADE = '˼';
		public const char CHAR_ATTACK = '˽';
		public const char CHAR_DEFENSE = '˾';
		/// <summary>
		/// CHAR_NO_WRAP is skipped with no width in both DrawText bodies. The alignment markers and
		/// the two line markers act as layout commands only in the ten-argument DrawText.
		/// </summary>
		public const char CHAR_NO_WRAP = '˿';
		public const char CHAR_RIGHT_ALIGN = 'ʣ';
		public const char CHAR_NO_WRAP_LINE = 'ʤ';
		public const char CHAR_NO_WRAP_GRAY_LINE = 'ʫ';
		public const char CHAR_MID_LEFT_ALIGN = 'ʦ';
		public const char CHAR_MID_RIGHT_ALIGN = 'ʧ';
		/// <summary>
		/// The loot marker code points are not consecutive, so GetLootCharFromInt and
		/// GetLootIdxFromChar convert with explicit switches instead of arithmetic.
		/// </summary>
		public const char CHAR_LOOT_1 = 'ʨ';
		public const char CHAR_LOOT_2 = 'ʩ';
		public const char CHAR_LOOT_3 = 'ʪ';
		public const char CHAR_LOOT_4 = 'ʲ';
		public const char CHAR_LOOT_5 = 'ʳ';
		public const char CHAR_LOOT_6 = 'ʵ';
		public const char CHAR_LOOT_7 = 'ʶ';
		public const char CHAR_LOOT_8 = 'ʷ';
		public const char CHAR_LOOT_9 = 'ʸ';
		public const char CHAR_LOOT_10 = 'ʹ';
		public const char CHAR_LOOT_11 = 'ˀ';
		public const char CHAR_LOOT_12 = 'ʴ';
		public const char CHAR_LOOT_13 = 'ˁ';
		public const char CHAR_LOOT_14 = '˂';
		public const char CHAR_LOOT_15 = '˃';
		public const char CHAR_LOOT_16 = '˅';
		public const char CHAR_LOOT_17 = 'ˆ';
		public const char CHAR_LOOT_18 = 'ʺ';
		public const char CHAR_LOOT_19 = 'ʻ';
		public const char CHAR_LOOT_20 = 'ʼ';
		public const char CHAR_TEAL_ON = 'ʭ';
		public const char CHAR_TEAL_OFF = 'ʬ';
		public const char CHAR_CHECK_UNCHECKED = 'ʮ';
		public const char CHAR_CHECK_CHECKED = 'ʯ';
		public const char CHAR_SILVER = 'ʰ';
		public const char CHAR_XP = 'ʱ';
		public const char CHAR_BAG = '˄';
		public const char CHAR_KEY_OPEN = '˚';
		public const char CHAR_KEY_CLOSED = '˙';
		public const char CHAR_LOCK = '˜';
		/// <summary>
		/// Skill markers are drawn from UIRender.interfaceTex at the rectangle
		/// TextSpecialChars.GetSkillRect gives, not from the font atlas.
		/// </summary>
		public const char CHAR_SKILL_STRENGTH = 'ก';
		public const char CHAR_SKILL_DEXTERITY = 'ข';
		public const char CHAR_SKILL_ENDURANCE = 'ฃ';
		public const char CHAR_SKILL_VITALITY = 'ค';
		public const char CHAR_SKILL_WILL = 'ฅ';
		public const char CHAR_SKILL_ARCANA = 'ฆ';
		public const char CHAR_SKILL_CONVICTION = 'ง';
		public const char CHAR_SKILL_RESOLVE = 'จ';
		public const char CHAR_SKILL_LUCK = 'ฉ';
		public const char CHAR_SKILL_VANGUARD = 'ช';
		public const char CHAR_SKILL_TWIN_DAGGERS = 'ซ';
		public const char CHAR_SKILL_AXE = 'ฌ';
		public const char CHAR_SKILL_KATANA = 'ญ';
		public const char CHAR_SKILL_RAPIER = 'ฎ';
		public const char CHAR_SKILL_SCYTHE = 'ฏ';
		public const char CHAR_SKILL_HALFSPEAR = 'ฐ';
		public const char CHAR_SKILL_GREATBLADE = 'ฑ';
		public const char CHAR_SKILL_STAVE = 'ฒ';
		public const char CHAR_SKILL_GREATHAMMER = 'ณ';
		public const char CHAR_SKILL_GLAIVE = 'ด';
		public const char CHAR_SKILL_GREATSWORD = 'ต';
		public const char CHAR_SKILL_WHIP = 'ถ';
		public const char CHAR_SKILL_LONGBOW = 'ท';
		public const char CHAR_SKILL_THROWN = 'ธ';
		public const char CHAR_SKILL_CHANNELING_ROD = 'น';
		public const char CHAR_SKILL_THROWING_DAGGER = 'บ';
		public const char CHAR_SKILL_THROWING_AXE = 'ป';
		public const char CHAR_SKILL_CROSSBOW = 'ผ';
		public const char CHAR_SKILL_LIGHT_ARMOR = 'ฝ';
		public const char CHAR_SKILL_HEAVY_ARMOR = 'พ';
		public const char CHAR_SKILL_DIVINE_GLYPHS = 'ฟ';
		public const char CHAR_SKILL_DARK_GLYPHS = 'ภ';
		public const char CHAR_MAGIC_CIRCLE = '₠';
		public const char CHAR_R_ANALOG_UP_DOWN = '₡';
		/// <summary>
		/// The [C] and [c] tags produce these, and only the ten-argument DrawText acts on them, by
		/// switching shakeText on and off.
		/// </summary>
		public const char CHAR_CAPS_ON = '₮';
		public const char CHAR_CAPS_OFF = '₯';

		//PlayerInputProfile options.
		public const int REPLACE_ICONS_NONE = 0;
		/// <summary>
		/// Any mode above REPLACE_ICONS_NONE turns controller markers into the player's key names,
		/// so modes 6 to 8 enable that too. The three MENU modes select the menu table in
		/// GetInputIdxFromChar. The NOSHOW modes and INLINE_CONFIRM hide names longer than two
		/// characters. NO_JP_CIRCLEDOTS keeps ASCII punctuation in Japanese. The two shake modes
		/// jitter runs of capitals, and SPOOKY also waves characters up and down.
		/// </summary>
		public const int REPLACE_ICONS_MENU = 1;
		public const int REPLACE_ICONS_GAME = 2;
		public const int REPLACE_ICONS_GAME_NOSHOW = 3;
		public const int REPLACE_ICONS_MENU_NOSHOW = 4;
		public const int REPLACE_ICONS_MENU_INLINE_CONFIRM = 5;
		public const int REPLACE_ICONS_NO_JP_CIRCLEDOTS = 6;
		public const int REPLACE_ICONS_ALLOW_SHAKE = 7;
		public const int REPLACE_ICONS_SPOOKY_ALLOW_SHAKE = 8;

		/// <summary>
		/// Loaded in Init from the file for the current language. It supplies glyph cell IDs and
		/// the glyph widths that GetStringSpace and GetBigLength use for characters at or above
		/// CHAR_JPN.
		/// </summary>
		public static GlyphData glyphData;

		/// <summary>
		/// A negative value overlays CHAR_ARROW_LEFT and a positive value overlays
		/// CHAR_ARROW_RIGHT. The overlay's red and blue are 1 minus the magnitude, so -0.25 tints
		/// (0.75, 1, 0.75). Zero draws no overlay.
		/// </summary>
		public static float arrowHighlight;

		/// <summary>
		/// Set only at the very end of Init.
		/// </summary>
		public static bool loaded;

		/// <summary>
		/// Because this is static, a CHAR_CAPS_ON left open keeps jittering glyph-atlas characters
		/// in later calls until a CHAR_CAPS_OFF is processed.
		/// </summary>
		public static bool shakeText;

		/// <summary>
		/// A caller sets lineColorSave before a DrawText call so that the call continues the colour
		/// left open by the previous one. Both DrawText bodies clear it on return, so it has to be
		/// set again for each call. hasLineColor stays true while an _ON marker is unclosed, and
		/// lineColor holds that tint.
		/// </summary>
		public static bool lineColorSave;
		private static bool hasLineColor;
		private static Color lineColor;

	    /// <summary>
	    /// Converts a zero-based slot from 0 to 19 into its loot marker, so 4 gives CHAR_LOOT_5.
	    /// Any other value yields '?', which no draw method treats as a loot marker.
	    /// </summary>
	    public static char GetLootCharFromInt(int i) {
			switch (i) {
				case 0: return CHAR_LOOT_1;
				case 1: return CHAR_LOOT_2;
				case 2: return CHAR_LOOT_3;
				case 3: return CHAR_LOOT_4;
				case 4: return CHAR_LOOT_5;
				case 5: return CHAR_LOOT_6;
				case 6: return CHAR_LOOT_7;
				case 7: return CHAR_LOOT_8;
				case 8: return CHAR_LOOT_9;
				case 9: return CHAR_LOOT_10;
				case 10: return CHAR_LOOT_11;
				case 11: return CHAR_LOOT_12;
				case 12: return CHAR_LOOT_13;
				case 13: return CHAR_LOOT_14;
				case 14: return CHAR_LOOT_15;
				case 15: return CHAR_LOOT_16;
				case 16: return CHAR_LOOT_17;
				case 17: return CHAR_LOOT_18;
				case 18: return CHAR_LOOT_19;
				case 19: return CHAR_LOOT_20;
			}
			return '?';
		}

		public static int LANGUAGE_EURO = 0;
		public static int LANGUAGE_JAPAN = 1;

		/// <summary>
		/// Each space counts one unit. Within each word, letters 0, 2, 4 and 6 each count one unit,
		/// so a word counts at most four. The total is multiplied by 56 and size. Example: "hello
		/// world" gives 3 + 1 + 3 = 7 units, which is 392 × size. Punctuation counts as a letter
		/// here.
		/// </summary>
		public static float GetRuneSpaceWithSpaces(StringBuilder s, float size) {
			int n = 0;
			int tot = 0;
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == ' ') {
					n = 0;
					tot++;
				} else {
					if (n %2 == 0 && n < 8) {
                        tot++;
					}
					n++;
				}
			}

			return tot * 56 * size;
		}

		/// <summary>
		/// Turns text into pseudo-words. Each pair of characters picks one of sixteen syllables,
		/// and a lone final character picks one from its own code. Example "abc": 'a' + 'b' = 195,
		/// and 195 % 16 = 3 gives "ha", capitalised to "Ha". 'c' = 99 also gives 3, so the string
		/// becomes "Haha". The final trim then returns "Hah".
		/// </summary>
		public static string GetRunes(StringBuilder s) {
			string str = "";

			int tot = 0;
			for (int i = 0; i < s.Length; i += 2) {
				tot++;
			}

			// maxes out at 4 characters.
			if (tot > 4) tot = 4;

			string lastStr = "";
			int realN = 0;

			for (int i = 0; i < s.Length; i += 2) {
				// Adds the codes of the pair, e.g. 'h' + 'i' = 209, and 209 % 16 = 1 selects "ti".
				// At the last index of an odd-length string, only that one code is used.
				int n = s[i];
				if (i < s.Length - 1) {
					n += s[i + 1];
				}
				n %= 16;

				string p = "";

				// Let's just send these straight to the string!
				if (s[i] == '!' || s[i] == '.' || s[i] == ',' || s[i] == ':' || s[i] == '?') {
					// Only the first character of the pair is tested. When it is punctuation it is
					// copied as-is, and the character after it is skipped by the i += 2 step
					// without producing a syllable.
					str += s[i];
					continue;
				}  

				switch (n) {
					case 0:
						p += "ne";
						break;
					case 1:
						p += "ti";
						break;
					case 2:
						p += "phi";
						break;
					case 3:
						p += "ha";
						break;
					case 4:
						p += "sho";
						break;
					case 5:
						p += "the";
						break;
					case 6:
						p += "a";
						break;
					case 7:
						p += "sti";
						break;
					case 8:
						p += "mo";
						break;
					case 9:
						p += "je";
						break;
					case 10:
						p += "mne";
						break;
					case 11:
						p += "xa";
						break;
					case 12:
						p += "be";
						break;
					case 13:
						p += "he";
						break;
					case 14:
						p += "zo";
						break;
					case 15:
						p += "tso";
						break;

				}

				// lastStr keeps the syllable before capitalisation. realN counts syllables only;
				// copied punctuation is not counted.
				lastStr = p;
				realN++;

				// CAPITALIZE first letter
				if (i == 0) {
					// Only the syllable at index 0 is capitalised. It is uppercased, then
					// everything after its first letter is lowered again, so "sho" becomes "Sho".
					// A string that starts with punctuation gets no capital.
					p = p.ToUpper();
					if (p.Length > 1) {
						p = p.Substring(0, 1) + p.Substring(1, p.Length - 1).ToLower();
					}
				}
				
				str += p;
			}

			// remove the last letter if there's more than one rune
			if (lastStr.Length > 1 && realN > 1) {
				// Drops the last character of the whole string. That is the final syllable's last
				// letter unless punctuation came after it. A one-letter last syllable ("a") or a
				// one-syllable result is left whole.
				str = str.Substring(0, str.Length - 1);
			}

			return str;
		}

		/// <summary>
		/// Menu-size text. Latin characters come from 128-pixel cells in the right half of the
		/// atlas, glyph characters are drawn at twice size, and every advance is GetBigLength ×
		/// size × 2, applied after size is scaled by 0.8. The tag replacement changes the builder
		/// that was passed in.
		/// </summary>
		public static void DrawBigText(StringBuilder s, Vector2 loc, Color color, float size, int align) {
			size *= 0.8f;
			texture = (ProjectMage.config.ConfigMgr.accessiblefont) ? textAccessibleTex : textTex;

			switch (align) {
				case ALIGN_CENTER:
					// GetBigStringSpace returns half the drawn width, because each character
					// advances by twice its length. So centring subtracts the full measured value
					// and right alignment subtracts twice it. Example: measured 100 means drawn
					// 200 wide; centring moves 100 left and right alignment moves 200 left.
					loc.X -= GetBigStringSpace(s, size) * 0.5f * 2;
					break;
				case ALIGN_RIGHT:
					loc.X -= GetBigStringSpace(s, size) * 2;
					break;
			}

			// The scan stops at the first '[' among all but the last two characters.
			// StringBuilder.Replace then rewrites every occurrence of each listed tag across the
			// whole builder, in place, so the caller's builder keeps the marker characters
			// afterwards. Strings shorter than three characters are never scanned, and unlisted
			// tags stay as literal text.
			for (int i = 0; i < s.Length - 2; i++) {
				if (s[i] == '[') {
					s.Replace("[a]", "ɀ");
					s.Replace("[b]", "Ɂ");
					s.Replace("[x]", "Ⱦ");
					s.Replace("[y]", "ȿ");
					s.Replace("[lt]", "Ⱥ");
					s.Replace("[rt]", "Ȼ");
					s.Replace("[lb]", "ȼ");
					s.Replace("[rb]", "Ƚ");
					s.Replace("[ld]", "˦");
					s.Replace("[lu]", "˥");
					s.Replace("[dl]", "ȶ");
					s.Replace("[dr]", "ȷ");
					s.Replace("[du]", "ȸ");
					s.Replace("[dd]", "ȹ");
					s.Replace("[k]", "ɂ");
					s.Replace("[s]", "Ƀ");
					break;
				}
			}

			for (int i = 0; i < s.Length; i++) {
				// A character with no glyph entry is skipped and takes no width. The draw position
				// is truncated to whole pixels.
				if (s[i] >= Text.CHAR_JPN) {
					// GLYPH CHARACTERS
					Glyph glyph = Text.glyphData.GetGlyph(s[i]);
					if (glyph == null)
						continue;

					// Example: ID 70 with 32 columns gives x = 6 × 64 = 384 and y = 2 × 64 = 128.
					Rectangle source = new Rectangle(glyph.ID % glyphColumns * 64, glyph.ID / glyphColumns * 64, 64, 64);
					SpriteTools.sprite.Draw(Text.glyphTexture, new Vector2((int)loc.X, (int)loc.Y), source, color, 0, new Vector2(JPN_ORIG_X, JPN_ORIG_Y), size * 2, SpriteEffects.None, 1);
					loc.X += Text.GetBigLength(s[i]) * size * 2;
				} else {
					// Cells are 128 pixels, 8 per row, starting at x 1024 with code 32. For 'A'
					// (65): 33 % 8 = 1 gives x 1152, and 33 / 8 = 4 gives y 512. Characters at
					// 0xa0 or above replace this with the rectangle from TextSpecialChars.
					Rectangle source = new Rectangle(1024 + ((s[i]-32) % 8) * 128, ((s[i]-32) / 8) * 128, 128, 128);
					if (s[i] >= 0xa0) {
						source = textSpecialChars.GetSpecialRect(s[i], loc, size, color);
					}

					SpriteTools.sprite.Draw(texture, new Vector2((int)loc.X, (int)loc.Y), source, color, 0, new Vector2(28, 64), size, SpriteEffects.None, 1);
					
					loc.X += Text.GetBigLength(s[i]) * size * 2;
				}
			}

		}

		/// <summary>
		/// Passes no player and mode 0, so controller markers are drawn through the ordinary
		/// special-character path instead of as key names.
		/// </summary>
		public static void DrawText(StringBuilder s, Vector2 loc, Color color, float size, int align) {
			DrawText(s, loc, color, size, align, null, 0);
		}
		/// <summary>
		/// Centred on loc, as the big game messages are drawn.
		/// </summary>
		public static void DrawText(StringBuilder s, Vector2 loc, Color color, float size) {
			DrawText(s, loc, color, size, ALIGN_CENTER);
		}
		/// <summary>
		/// Single-line text in 64-pixel atlas cells. When given a player and a REPLACE_ICONS mode,
		/// it shows that player's key names in place of controller markers. Unlike the ten-argument
		/// overload it has no width limit, wrapping or layout markers.
		/// </summary>
		public static void DrawText(StringBuilder s, Vector2 loc, Color color, float size, int align, Player p, int replaceIcons) {
			texture = (ProjectMage.config.ConfigMgr.accessiblefont) ? textAccessibleTex : textTex;
			size *= 0.8f;

			// Covers the controller tags plus the colour tags, [ll], [lr], [C] and [c]. [S] is not
			// in this set.
			for (int i = 0; i < s.Length - 2; i++) {
				if (s[i] == '[') {
					s.Replace("[a]", "ɀ");
					s.Replace("[b]", "Ɂ");
					s.Replace("[x]", "Ⱦ");
					s.Replace("[y]", "ȿ");
					s.Replace("[lt]", "Ⱥ");
					s.Replace("[rt]", "Ȼ");
					s.Replace("[lb]", "ȼ");
					s.Replace("[rb]", "Ƚ");
					s.Replace("[ld]", "˦");
					s.Replace("[lu]", "˥");
					s.Replace("[ll]", "˧");
					s.Replace("[lr]", "˨");
					s.Replace("[dl]", "ȶ");
					s.Replace("[dr]", "ȷ");
					s.Replace("[du]", "ȸ");
					s.Replace("[dd]", "ȹ");
					s.Replace("[k]", "ɂ");
					s.Replace("[s]", "Ƀ");
					s.Replace("[G]", "˪");
					s.Replace("[g]", "˫"); 
					s.Replace("[T]", "ʭ"); 
					s.Replace("[t]", "ʬ"); 
					s.Replace("[R]", "ˬ"); 
					s.Replace("[r]", "˭"); 
					s.Replace("[W]", "˴"); 
					s.Replace("[w]", "˵"); 
					s.Replace("[L]", "˲"); 
					s.Replace("[l]", "˳");

					s.Replace("[E]", "˶");
					s.Replace("[e]", "˷");
					s.Replace("[P]", "˺");
					s.Replace("[p]", "˻");
					s.Replace("[O]", "˸");
					s.Replace("[o]", "˹");
					s.Replace("[I]", "˯");
					s.Replace("[i]", "˰");

					s.Replace("[C]", "₮");
					s.Replace("[c]", "₯");
					break;
				}
			}

			// The width is measured after tag expansion, with the same player and mode, so it
			// includes any key names that replace icons.
			switch (align) {
				case ALIGN_CENTER:
					loc.X -= GetStringSpace(s, size,p,replaceIcons) * 0.5f;
					break;
				case ALIGN_RIGHT:
					loc.X -= GetStringSpace(s, size,p,replaceIcons);
					break;
			}

			// Continues the tint left open by the previous call only when the caller asked for it.
			// Otherwise it records the caller's colour as the line colour.
			Color newColor = color;
			if (lineColorSave && hasLineColor) {
				newColor = lineColor;
			} else {
				lineColor = newColor;
			}

			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				// '。' and '、' are above CHAR_JPN, so after this swap the two marks are drawn from
				// the glyph atlas.
				if (ProjectMage.Game1.language == (int)ProjectMage.Language.Japanese && replaceIcons != REPLACE_ICONS_NO_JP_CIRCLEDOTS) {
					if (c == '.') c = '。';
					if (c == ',') c = '、';
				}

				// Curly double quotes and the ellipsis (0x201C, 0x201D, 0x2026) are also drawn
				// from the glyph atlas, along with everything at CHAR_JPN and above.
				if (c >= Text.CHAR_JPN || c == 0x201c || c == 0x201d || c == 0x2026) {
					// GLYPH CHARACTERS
					Glyph glyph = Text.glyphData.GetGlyph(c);
					if (glyph == null) 
						continue;

					Rectangle source = new Rectangle(glyph.ID % glyphColumns * 64, glyph.ID / glyphColumns * 64, 64, 64);

					float offset = 0;
					// Glyph advances are widened by 15%, or by 20% with an 8-pixel origin shift
					// for the Chinese and Korean atlases. GetStringSpace uses the same factors for
					// characters at CHAR_JPN and above.
					float correction = 1.15f;

					switch (ProjectMage.Game1.language) {
						case (int)ProjectMage.Language.ChineseSimplified:
						case (int)ProjectMage.Language.ChineseTraditional:
						case (int)ProjectMage.Language.Korean:
							correction = 1.2f;
							offset = -8;
							break;
						default: break;
					}


					SpriteTools.sprite.Draw(Text.glyphTexture, loc, source, newColor, 0, new Vector2(offset, 54), size * 1, SpriteEffects.None, 1);
					loc.X += textLength.GetLength(c) * size * correction;

				} else {
					// A zero-width space is neither drawn nor advanced.
					if (s[i] == 0x200B)
						continue;

					if (replaceIcons > REPLACE_ICONS_NONE) {
						if (	s[i] == CHAR_B ||
								s[i] == CHAR_A ||
								s[i] == CHAR_X || 
								s[i] == CHAR_Y || 
								s[i] == CHAR_START ||
								s[i] == CHAR_LT || 
								s[i] == CHAR_RT || 
								s[i] == CHAR_LB || 
								s[i] == CHAR_RB || 
								s[i] == CHAR_L3 || 
								s[i] == CHAR_DPAD_LEFT || 
								s[i] == CHAR_DPAD_RIGHT || 
								s[i] == CHAR_DPAD_UP || 
								s[i] == CHAR_DPAD_DOWN || 
								s[i] == CHAR_DPAD_LEFT_RIGHT || 
								s[i] == CHAR_L_ANALOG_UP || 
								s[i] == CHAR_L_ANALOG_DOWN || 
								s[i] == CHAR_L_ANALOG_LEFT || 
								s[i] == CHAR_L_ANALOG_RIGHT || 
								s[i] == CHAR_R_ANALOG_UP || 
								s[i] == CHAR_R_ANALOG_DOWN || 
								s[i] == CHAR_R_ANALOG_LEFT || 
								s[i] == CHAR_R_ANALOG_RIGHT || 
								s[i] == CHAR_R_ANALOG_UP_DOWN) {
							// An index of -1 (the marker is not in this mode's table) or a missing
							// player drops the marker entirely: nothing is drawn and the pen does
							// not move. GetStringSpace adds no width in the same cases.
							int index = GetInputIdxFromChar(s[i],replaceIcons);
							if (index <= -1 || p == null) {
								continue;
							}
							StringBuilder str = p.inputProfile.GetKeyName(index);
							
							// In the NOSHOW and INLINE_CONFIRM modes, names longer than two
							// characters are not written. INLINE_CONFIRM instead draws one fixed,
							// rotated atlas sprite 24 × size to the right.
							if (str.Length > 2) {
								if (replaceIcons == REPLACE_ICONS_GAME_NOSHOW || replaceIcons == REPLACE_ICONS_MENU_NOSHOW || replaceIcons == REPLACE_ICONS_MENU_INLINE_CONFIRM) {
									if (replaceIcons == REPLACE_ICONS_MENU_INLINE_CONFIRM) {
										SpriteTools.sprite.Draw(texture, loc + new Vector2(size * 24, 0), new Rectangle(1984, 1664, 64, 64), new Color(255, 255, 255, color.A), 3.926991f, new Vector2(32, 32), size * 0.8f, SpriteEffects.None, 1);
									}
									continue;
								}
							}

							// The caller's colour with blue cut to 60%, so opaque white (255, 255,
							// 255) becomes (255, 255, 153).
							Color textColor = new Color(color.R / 255.0f * 1.0f, color.G / 255.0f * 1.0f, color.B / 255.0f * 0.6f, color.A / 255.0f);
							

							if (str.Length > 2) {
								// total length
								float tot = 0;
								for (int j = 0; j < str.Length; j++) {
									tot += textLength.GetLength(str[j]) * size;
								}
								// A name longer than two characters gets a dark backing bar made
								// from the 1×1 nullTex. The bar is stretched to the name's width
								// minus 10 × size and to 50 × size tall, with alpha color.A / 500
								// (about 0.51 for opaque text).
								SpriteTools.sprite.Draw(ProjectMage.Game1.nullTex, loc + new Vector2(7, 0) * size, new Rectangle(0, 0, 1, 1), new Color(0f, 0f, 0f, color.A / 500.0f), 0, new Vector2(0, 0.85f), new Vector2(tot - size * 10, size * 50), SpriteEffects.None, 1);		
							}

							for (int j = 0; j < str.Length; j++) {
								// Key-name characters use the plain 64-pixel grid. Those at 0xa0
								// and above take the TextSpecialChars rectangle.
								// CHAR_L_ANALOG_LEFT is drawn 12 × size further right and the pen
								// is moved back afterwards, so its advance is unchanged.
								// CHAR_DPAD_LEFT is mirrored.
								Rectangle source = new Rectangle((str[j]-32) % 8 * 64, ((str[j]-32) / 8) * 64, 64, 64);

								bool hflip = false;
								
								if (str[j] >= 0xa0) {
									if (str[j] == CHAR_L_ANALOG_LEFT) {
										loc.X += 12 * size;
									}
									source = textSpecialChars.GetSpecialRect(str[j], loc, size, color, 1);
									if (str[j] == CHAR_DPAD_LEFT) {
										hflip = true;
									}
								}

								// Sources in two atlas regions (x ≥ 512 with y < 1024, or x ≥ 1024
								// with y ≥ 1664) get a white tint, so their own pixel colours show
								// unchanged. Everything else takes textColor.
								SpriteTools.sprite.Draw(texture, loc, source, (source.X >= 512 && source.Y < 1024) || (source.X >= 1024 && source.Y >= 1664) ? new Color(255, 255, 255, (int)color.A) : textColor, 0, new Vector2(8, 48), size, hflip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
								if (str[j] == CHAR_L_ANALOG_LEFT) {
									loc.X -= 12 * size;
								}
								
								loc.X += textLength.GetLength(str[j]) * size;
							}

							continue;
						}
					}

					if (s[i] == CHAR_LOOT_1 || s[i] == CHAR_LOOT_2 || s[i] == CHAR_LOOT_3 || s[i] == CHAR_LOOT_4 ||
						s[i] == CHAR_LOOT_5 || s[i] == CHAR_LOOT_6 || s[i] == CHAR_LOOT_7 || s[i] == CHAR_LOOT_8 ||
						s[i] == CHAR_LOOT_9 || s[i] == CHAR_LOOT_10 || s[i] == CHAR_LOOT_11 || s[i] == CHAR_LOOT_12 ||
						s[i] == CHAR_LOOT_13 || s[i] == CHAR_LOOT_14 || s[i] == CHAR_LOOT_15 || s[i] == CHAR_LOOT_16 ||
						s[i] == CHAR_LOOT_17 || s[i] == CHAR_LOOT_18 || s[i] == CHAR_LOOT_19 || s[i] == CHAR_LOOT_20) {

						// okay, point is, look in loot defs to see if the indexed item has been spotted before!
						int idx = GetLootIdxFromChar(s[i]);
						// A slot below zero draws nothing and does not advance. Item cells are 128
						// pixels, 32 per row: img 40 gives x = 8 × 128 = 1024 and y = 128.
						if (lootDefIdx[idx] > -1) {
							LootDef lootDef = LootCatalog.lootDef[lootDefIdx[idx]];
							SpriteTools.sprite.Draw(UIRender.itemsTex, loc, new Rectangle((lootDef.img%32)*128,(lootDef.img/32)*128, 128, 128), color, 0.0f, new Vector2(24, 96), new Vector2(size, size) * 0.6f, SpriteEffects.None, 1);
							loc.X += textLength.GetLength(s[i]) * size;
						}
						continue;
					} else if (s[i] == Text.CHAR_SEPARATOR) {
						// Drawn at the pen without advancing, so the next character starts at the
						// same x.
						Rectangle a = new Rectangle(192, 832, 192, 64);
						SpriteTools.sprite.Draw(texture, loc, a, new Color(1,1,.75f,color.A / 512f), 0.0f, new Vector2(64, 48), new Vector2(size, size) * 1.25f, SpriteEffects.None, 1);
						continue;
					} else if (s[i] == Text.CHAR_NO_WRAP) {
						continue;
					} else if (s[i] == Text.CHAR_SKILL_STRENGTH || s[i] == Text.CHAR_SKILL_DEXTERITY || s[i] == Text.CHAR_SKILL_ENDURANCE || 
						s[i] == Text.CHAR_SKILL_VITALITY || s[i] == Text.CHAR_SKILL_WILL || s[i] == Text.CHAR_SKILL_ARCANA || 
						s[i] == Text.CHAR_SKILL_CONVICTION || s[i] == Text.CHAR_SKILL_RESOLVE || s[i] == Text.CHAR_SKILL_LUCK || 
						s[i] == Text.CHAR_SKILL_VANGUARD || s[i] == Text.CHAR_SKILL_TWIN_DAGGERS || s[i] == Text.CHAR_SKILL_AXE || 
						s[i] == Text.CHAR_SKILL_KATANA || s[i] == Text.CHAR_SKILL_RAPIER || s[i] == Text.CHAR_SKILL_SCYTHE || 
						s[i] == Text.CHAR_SKILL_HALFSPEAR || s[i] == Text.CHAR_SKILL_GREATBLADE || s[i] == Text.CHAR_SKILL_STAVE || 
						s[i] == Text.CHAR_SKILL_GREATHAMMER || s[i] == Text.CHAR_SKILL_GLAIVE || s[i] == Text.CHAR_SKILL_GREATSWORD || 
						s[i] == Text.CHAR_SKILL_WHIP || s[i] == Text.CHAR_SKILL_LONGBOW || s[i] == Text.CHAR_SKILL_THROWN ||
						s[i] == Text.CHAR_SKILL_CHANNELING_ROD || s[i] == Text.CHAR_SKILL_CROSSBOW || s[i] == Text.CHAR_SKILL_THROWING_DAGGER ||
						s[i] == Text.CHAR_SKILL_THROWING_AXE || s[i] == Text.CHAR_SKILL_LIGHT_ARMOR || s[i] == Text.CHAR_SKILL_HEAVY_ARMOR || 
						s[i] == Text.CHAR_SKILL_DIVINE_GLYPHS || s[i] == Text.CHAR_SKILL_DARK_GLYPHS) {
						
						// The rectangle comes from the interface texture, not the font atlas, and
						// is drawn at 0.6 scale with the origin at y 96.
						Rectangle source = textSpecialChars.GetSkillRect(s[i]);
						
						SpriteTools.sprite.Draw(UIRender.interfaceTex, loc, source, color, 0.0f, new Vector2(0, 96), new Vector2(1 * size, size) * 0.6f, SpriteEffects.None, 1);
						
						loc.X += textLength.GetLength(s[i]) * size * 1;
					} else {
						// Cells are 64 pixels, 8 per row, starting at code 32. 'A' (65) gives 33,
						// so x 64 and y 256. Codes 160 (0xa0) and up use TextSpecialChars instead,
						// and CHAR_DPAD_LEFT is drawn mirrored.
						Rectangle source = new Rectangle((s[i]-32) % 8 * 64, ((s[i]-32) / 8) * 64, 64, 64);

						bool hflip = false;
						
						if (s[i]-32 >= 128) {
							source = textSpecialChars.GetSpecialRect(s[i], loc, size, color);
							if (s[i] == Text.CHAR_DPAD_LEFT) {
								hflip = true;
							}
						}

						bool write = true;

						// Colour markers set newColor and lineColor and are not drawn. Each tint
						// keeps the caller's alpha.
						switch (s[i]) {
							case CHAR_GREEN_ON:
								newColor = new Color(0.5f,1f,0.5f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_RED_ON:
								newColor = new Color(1f,0.5f,0.5f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_YELLOW_ON:
								newColor = new Color(1f,1f,0.5f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_GRAY_ON:
								newColor = new Color(0.75f,0.75f,0.75f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_BLUE_ON:
								newColor = new Color(0.5f,0.9f,1f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_TEAL_ON:
								newColor = new Color(0.1f,0.75f,1f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_EARTH_ON:
								newColor = new Color(0.8f,1f,0.6f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_ORANGE_ON:
								newColor = new Color(1f,0.8f,0.6f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_PURPLE_ON:
								newColor = new Color(1f,0.6f,0.9f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_TEAL_OFF:
							case CHAR_GREEN_OFF:
							case CHAR_RED_OFF:
							case CHAR_YELLOW_OFF:
							case CHAR_BLUE_OFF:
							case CHAR_GRAY_OFF:
							case CHAR_EARTH_OFF:
							case CHAR_ORANGE_OFF:
							case CHAR_PURPLE_OFF:
								newColor = color;
								lineColor = newColor;
								write = false;
								hasLineColor = false;
								break;
						}


						if (write) {
							SpriteTools.sprite.Draw(texture, loc, source, source.X >= 512 && source.Y < 1024 ? new Color(255, 255, 255, (int)color.A) : newColor, 0, new Vector2(8, 48), size, hflip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
						}
						// The highlight copy is drawn over the arrow with origin (0, 32), not the
						// (8, 48) used for ordinary characters.
						if (s[i] == Text.CHAR_ARROW_LEFT && arrowHighlight < 0) {
							float highlight = arrowHighlight + 1;
							SpriteTools.sprite.Draw(texture, loc, source, new Color(highlight, 1, highlight, color.A / 255f), 0, new Vector2(0, 32), size, hflip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
						}
						if (s[i] == Text.CHAR_ARROW_RIGHT && arrowHighlight > 0) {
							float highlight = 1-arrowHighlight;
							SpriteTools.sprite.Draw(texture, loc, source, new Color(highlight, 1, highlight, color.A / 255f), 0, new Vector2(0, 32), size, hflip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
						}

						// The pen advances even when write is false, so colour markers take
						// whatever width TextLength gives them in this overload.
						loc.X += textLength.GetLength(s[i]) * size;
					}
				}

			}
			// Cleared so that carry-over applies to one call only. hasLineColor and lineColor are
			// left as the string ended.
			lineColorSave = false;

		}

		/// <summary>
		/// The inverse of GetLootCharFromInt. Any non-loot character returns -1. Both DrawText
		/// bodies call it only after matching a loot marker.
		/// </summary>
		private static int GetLootIdxFromChar(char c) {
			int n = -1;
			switch (c) {
				case CHAR_LOOT_1: return 0;
				case CHAR_LOOT_2: return 1;
				case CHAR_LOOT_3: return 2;
				case CHAR_LOOT_4: return 3;
				case CHAR_LOOT_5: return 4;
				case CHAR_LOOT_6: return 5;
				case CHAR_LOOT_7: return 6;
				case CHAR_LOOT_8: return 7;
				case CHAR_LOOT_9: return 8;
				case CHAR_LOOT_10: return 9;
				case CHAR_LOOT_11: return 10;
				case CHAR_LOOT_12: return 11;
				case CHAR_LOOT_13: return 12;
				case CHAR_LOOT_14: return 13;
				case CHAR_LOOT_15: return 14;
				case CHAR_LOOT_16: return 15;
				case CHAR_LOOT_17: return 16;
				case CHAR_LOOT_18: return 17;
				case CHAR_LOOT_19: return 18;
				case CHAR_LOOT_20: return 19;
			}
			return n;
		}

		/// <summary>
		/// Shared by EuroTestify and the shake jitter, so both draw from one sequence.
		/// </summary>
		private static Rand Rand = new Rand();
		/// <summary>
		/// For each lowercase vowel a, e, i, o and u, one random draw picks an accented form, and
		/// StringBuilder.Replace swaps every occurrence in place. The same builder is returned. A
		/// draw with no matching case leaves that vowel as it is, and uppercase vowels never
		/// change. Example: if the first draw is 1, "banana" becomes "bánáná".
		/// </summary>
		public static StringBuilder EuroTestify(StringBuilder s) {
			switch (Rand.GetRandomInt(0, 5)) {
			case 0:
				s.Replace('a', 'à');
				break;
			case 1:
				s.Replace('a', 'á');
				break;
			case 2:
				s.Replace('a', 'â');
				break;
			case 3:
				s.Replace('a', 'ã');
				break;
			case 4:
				s.Replace('a', 'ä');
				break;
			}
			switch (Rand.GetRandomInt(0, 4)) {
			case 0:
				s.Replace('e', 'è');
				break;
			case 1:
				s.Replace('e', 'é');
				break;
			case 2:
				s.Replace('e', 'ê');
				break;
			case 3:
				s.Replace('e', 'ë');
				break;
			}
			switch (Rand.GetRandomInt(0, 4)) {
			case 0:
				s.Replace('i', 'ì');
				break;
			case 1:
				s.Replace('i', 'í');
				break;
			case 2:
				s.Replace('i', 'î');
				break;
			case 3:
				s.Replace('i', 'ï');
				break;
			}
			switch (Rand.GetRandomInt(0, 5)) {
			case 0:
				s.Replace('o', 'ò');
				break;
			case 1:
				s.Replace('o', 'ó');
				break;
			case 2:
				s.Replace('o', 'ô');
				break;
			case 3:
				s.Replace('o', 'õ');
				break;
			case 4:
				s.Replace('o', 'ö');
				break;
			}
			switch (Rand.GetRandomInt(0, 4)) {
			case 0:
				s.Replace('u', 'ù');
				break;
			case 1:
				s.Replace('u', 'ú');
				break;
			case 2:
				s.Replace('u', 'û');
				break;
			case 3:
				s.Replace('u', 'ü');
				break;
			}
			return s;
		}

		/// <summary>
		/// Passes no player and mode 0, so controller markers are drawn as ordinary special
		/// characters.
		/// </summary>
		public static void DrawText(StringBuilder s, Vector2 loc, Color color, float size, int align, float maxLen, bool wordWrap = false, bool ignoreColorMarkup = false) {
			DrawText(s, loc, color, size, align, maxLen, null, 0, wordWrap,ignoreColorMarkup);

		}

		/// <summary>
		/// The full layout version. It fits text within maxLen by squeezing horizontally or by word
		/// wrapping, and handles line breaks, layout markers, and the shake and wave effects. When
		/// color.A is 0 it skips every sprite draw but still moves the pen. It never selects
		/// texture itself.
		/// </summary>
		public static void DrawText(StringBuilder s, Vector2 loc, Color color, float size, int align, float maxLen, Player p, int replaceIcons, bool wordWrap, bool ignoreColorMarkup) {
			// originLoc is the fixed start that the layout markers measure from. originX is where
			// a new line returns to, and the alignment markers move it. widthFromWordWrap is the
			// width written so far on the current line.
			Vector2 originLoc = loc;
			float originX = loc.X;
			float widthFromWordWrap = 0;

			size *= 0.8f;

			// Same tag set as the seven-argument overload, plus [S] for the separator.
			for (int i = 0; i < s.Length - 2; i++) {
				if (s[i] == '[') {
					s.Replace("[a]", "ɀ");
					s.Replace("[b]", "Ɂ");
					s.Replace("[x]", "Ⱦ");
					s.Replace("[y]", "ȿ");
					s.Replace("[lt]", "Ⱥ");
					s.Replace("[rt]", "Ȼ");
					s.Replace("[lb]", "ȼ");
					s.Replace("[rb]", "Ƚ");
					s.Replace("[ld]", "˦");
					s.Replace("[lu]", "˥");
					s.Replace("[ll]", "˧");
					s.Replace("[lr]", "˨");
					s.Replace("[dl]", "ȶ");
					s.Replace("[dr]", "ȷ");
					s.Replace("[du]", "ȸ");
					s.Replace("[dd]", "ȹ");
					s.Replace("[k]", "ɂ");
					s.Replace("[s]", "Ƀ");
					s.Replace("[G]", "˪");
					s.Replace("[g]", "˫");
					
					s.Replace("[R]", "ˬ");
					s.Replace("[r]", "˭");
					s.Replace("[T]", "ʭ");
					s.Replace("[t]", "ʬ");
					s.Replace("[S]", "˱");
					s.Replace("[W]", "˴");
					s.Replace("[w]", "˵");
					s.Replace("[L]", "˲");
					s.Replace("[l]", "˳");

					s.Replace("[E]", "˶");
					s.Replace("[e]", "˷");
					s.Replace("[P]", "˺");
					s.Replace("[p]", "˻");
					s.Replace("[O]", "˸");
					s.Replace("[o]", "˹");
					s.Replace("[I]", "˯");
					s.Replace("[i]", "˰");

					s.Replace("[C]", "₮");
					s.Replace("[c]", "₯");
					break;
				}
			}

			// Measured after tag expansion. Empty or zero-width text returns without drawing
			// anything.
			float origStringWidth = GetStringSpace(s, size,p,replaceIcons);
			if (origStringWidth <= 0) return;

			float wordWrapScale;

			// Without wrapping, wide text is squeezed: width 300 with maxLen 240 gives scale 0.8,
			// while width 200 stays at 1 and is never stretched. With wrapping, the measured width
			// is clamped to maxLen and becomes the line limit.
			if (wordWrap) {
				wordWrapScale = 1;
				if (origStringWidth > maxLen) {
					origStringWidth = maxLen;
				}
			} else {
				wordWrapScale = maxLen / origStringWidth;
				if (wordWrapScale > 1) {
					wordWrapScale = 1;
				}
			}

			// A CHAR_MID_LEFT_ALIGN overrides the scale in both modes, so the text before it (plus
			// 12 × size) fits half of maxLen. Example: maxLen 400 and 250 before the marker gives
			// 200 / 250 = 0.8.
			for (int i =0; i < s.Length;i++) {
				if (s[i] == CHAR_MID_LEFT_ALIGN) {
					float lenBefore = 0;
					for (int j= 0; j < i; j++) {
						lenBefore += textLength.GetLength(s[j]) * size;
					}
					lenBefore += 12*size;
					wordWrapScale = maxLen * 0.5f / lenBefore;
					if (wordWrapScale > 1) {
						wordWrapScale = 1;
					}
					break;
				}
			}

			// Alignment uses the scaled width. With wrapping, that width is the clamped limit, so
			// the block is aligned as a whole rather than line by line.
			switch (align) {
				case ALIGN_CENTER:
					loc.X -= origStringWidth * 0.5f * wordWrapScale;
					break;
				case ALIGN_RIGHT:
					loc.X -= origStringWidth * wordWrapScale;
					break;
			}

			// The carried colour's alpha is raised to at least the caller's, so a faded earlier
			// line does not dim this one.
			Color newColor = color;
			if (lineColorSave && hasLineColor) {
				if (lineColor.A < color.A) {
					lineColor.A = color.A;
				}
				newColor = lineColor;
			} else {
				lineColor = newColor;
			}

			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c >= Text.CHAR_JPN || c == 0x201c || c == 0x201d || c == 0x2026) {
					Glyph glyph = Text.glyphData.GetGlyph(c);
					if (glyph == null)
						continue;

					Rectangle source = new Rectangle(glyph.ID % glyphColumns * 64, glyph.ID / glyphColumns * 64, 64, 64);

					float offset = 0;
					float correction = 1.15f;

					switch (ProjectMage.Game1.language) {
					case (int)ProjectMage.Language.ChineseSimplified:
					case (int)ProjectMage.Language.ChineseTraditional:
					case (int)ProjectMage.Language.Korean:
						correction = 1.2f;
						offset= -8;
						break;
						default: break;
					}

					// A fully transparent call still walks the string so that pen position and
					// line breaks stay the same, but it draws nothing.
					if (color.A > 0) {
						Vector2 drawLoc = loc;
						// The jitter reaches up to 3 × size on each axis and is drawn fresh on
						// every call.
						if (shakeText) {
							drawLoc += Rand.GetRandomVec2(-1, 1, -1,1) * size * 3;
						}
						// The vertical wave is cos(i × 0.1 + length + map.delta) × 5 × size, read
						// from GameSessionMgr.gameSession.mapMgr.map for each character. The alpha
						// cap of 200 stays on newColor for the rest of the call.
						if (replaceIcons == REPLACE_ICONS_SPOOKY_ALLOW_SHAKE) {
							drawLoc.Y += (float)Math.Cos(i * 0.1f + (s.Length) + ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.delta) * size * 5;

							if (newColor.A > 200) {
								newColor.A = 200;
							}
						}
						// Glyphs are squeezed only horizontally, by wordWrapScale, with the origin
						// at y 36.
						SpriteTools.sprite.Draw(glyphTexture, drawLoc, source, newColor, 0, new Vector2(offset, 36), size * new Vector2(wordWrapScale, 1) * 1, SpriteEffects.None, 1);
					}
					loc.X += textLength.GetLength(c) * size * wordWrapScale * correction;

				} else {
					if (s[i] == 0x200B)
						continue;

					if (replaceIcons > REPLACE_ICONS_NONE) {
						if (	s[i] == CHAR_B ||
								s[i] == CHAR_A ||
								s[i] == CHAR_X || 
								s[i] == CHAR_Y || 
								s[i] == CHAR_START ||
								s[i] == CHAR_RT || 
								s[i] == CHAR_LT || 
								s[i] == CHAR_LB || 
								s[i] == CHAR_RB || 
								s[i] == CHAR_L3 || 
								s[i] == CHAR_DPAD_LEFT || 
								s[i] == CHAR_DPAD_RIGHT || 
								s[i] == CHAR_DPAD_DOWN || 
								s[i] == CHAR_DPAD_LEFT_RIGHT || 
								s[i] == CHAR_L_ANALOG_UP || 
								s[i] == CHAR_L_ANALOG_DOWN || 
								s[i] == CHAR_L_ANALOG_LEFT || 
								s[i] == CHAR_L_ANALOG_RIGHT || 
								s[i] == CHAR_R_ANALOG_UP || 
								s[i] == CHAR_R_ANALOG_DOWN || 
								s[i] == CHAR_R_ANALOG_LEFT || 
								s[i] == CHAR_R_ANALOG_RIGHT || 
								s[i] == CHAR_R_ANALOG_UP_DOWN) {
							
							// Resolved the same way as in the seven-argument overload. Here the
							// L-analog-left shift is 16 × size × scale, and the backing bar spans
							// the full name width times the scale.
							int index = GetInputIdxFromChar(s[i],replaceIcons);
							if (index <= -1 || p == null) {
								continue;
							}
							StringBuilder str = p.inputProfile.GetKeyName(index);
							
							if (str.Length > 2) {
								if (replaceIcons == REPLACE_ICONS_GAME_NOSHOW || replaceIcons == REPLACE_ICONS_MENU_NOSHOW || replaceIcons == REPLACE_ICONS_MENU_INLINE_CONFIRM) {
									if (replaceIcons == REPLACE_ICONS_MENU_INLINE_CONFIRM && color.A > 0) {
										
										SpriteTools.sprite.Draw(texture, loc + new Vector2(size * 24, 0), new Rectangle(1984, 1664, 64, 64), new Color(255, 255, 255, color.A), 3.926991f, new Vector2(32, 32), size * 0.8f, SpriteEffects.None, 1);
									}
									continue;
								}
							}
							
							Color textColor = new Color(color.R / 255.0f * 1.0f, color.G / 255.0f * 1.0f, color.B / 255.0f * 0.6f, color.A / 255.0f);
							
							
							if (str.Length > 2) {
								// total length
								float tot = 0;
								for (int j = 0; j < str.Length; j++) {
									tot += textLength.GetLength(str[j]) * size;
								}
								if (color.A > 0) {
									SpriteTools.sprite.Draw(ProjectMage.Game1.nullTex, loc + new Vector2(7, 0) * size, new Rectangle(0, 0, 1, 1), new Color(0f, 0f, 0f, color.A / 500.0f), 0, new Vector2(0, 0.52f), new Vector2(tot * wordWrapScale, size * 50), SpriteEffects.None, 1);		
								}
							}
							
							for (int j = 0; j < str.Length; j++) {
								
								Rectangle source = new Rectangle((str[j]-32) % 8 * 64, ((str[j]-32) / 8) * 64, 64, 64);
								
								bool hflip = false;
								
								if (str[j] >= 0xa0) {
									if (str[j] == CHAR_L_ANALOG_LEFT) {
										loc.X += 16 * size * wordWrapScale;
									}
									source = textSpecialChars.GetSpecialRect(str[j], loc, size, color,1, true);
									if (str[j] == CHAR_DPAD_LEFT) {
										hflip = true;
									}
								}
								
								if (color.A > 0) {
									SpriteTools.sprite.Draw(texture, loc, source, source.X >= 512 && source.Y < 1024 ? new Color(255, 255, 255, (int)color.A) : textColor, 0, new Vector2(0, 32), size * new Vector2(wordWrapScale, 1), hflip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
								}
								
								if (str[j] == CHAR_L_ANALOG_LEFT) {
									loc.X -= 16 * size * wordWrapScale;
								}
								
								loc.X += textLength.GetLength(str[j]) * size * wordWrapScale;
							}
							
							continue;
						}
					}
					
					// A 384-wide strip is centred at maxLen / 2 and scaled to exactly maxLen
					// (maxLen 768 gives scale 2). The pen does not move.
					if (s[i] == Text.CHAR_SEPARATOR) {
						Rectangle a = new Rectangle(0, 896, 384, 64);
						if (color.A > 0) {
							SpriteTools.sprite.Draw(texture, loc + new Vector2(maxLen / 2, 0), a, new Color(1,1,.75f,color.A / 512f), 0.0f, new Vector2(192, 32), new Vector2(maxLen / 384, size * 1.25f), SpriteEffects.None, 1);
						}
						continue;
					} else if (s[i] == Text.CHAR_NO_WRAP) {
						continue;
					} else if (s[i] == Text.CHAR_NO_WRAP_LINE || s[i] == Text.CHAR_NO_WRAP_GRAY_LINE) {
						// A 512-wide strip is scaled to maxLen, with alpha color.A / 800 for the
						// plain line or / 1400 for the gray one (about 0.32 or 0.18 when opaque).
						// The branch ends without advancing.
						if (color.A > 0) {
							SpriteTools.sprite.Draw(texture, loc, new Rectangle(0, 960, 512, 64), new Color(1f, 1f, 1f, color.A / (s[i] == Text.CHAR_NO_WRAP_LINE ? 800f : 1400f)), 0.0f, new Vector2(0, 32), new Vector2(maxLen / 512, size * 1.05f), SpriteEffects.None, 1);
						}
					} else if (s[i] == Text.CHAR_RIGHT_ALIGN) {
						// Jumps to originLoc plus maxLen, minus a margin of 14 × size × scale,
						// then steps back by the width of every later character so the rest of the
						// string ends at that margin. originX moves there too, so a later newline
						// returns to this column.
						loc.X = originLoc.X + maxLen - size * wordWrapScale * 14;
						originX = loc.X;
						for (int j = i + 1; j < s.Length; j++) {
							loc.X -= textLength.GetLength(s[j]) * size * wordWrapScale;
						}
					} else if (s[i] == Text.CHAR_MID_RIGHT_ALIGN) {
						// Right-aligns the following text against the midpoint minus 24 × size,
						// counting widths only up to the next CHAR_MID_LEFT_ALIGN.
						loc.X = originLoc.X + maxLen * 0.5f - size * 24;
						originX = loc.X;
						for (int j = i + 1; j < s.Length; j++) {
							if (s[j] == CHAR_MID_LEFT_ALIGN)
								break;
							loc.X -= textLength.GetLength(s[j]) * size * wordWrapScale;
						}
					} else if (s[i] == Text.CHAR_MID_LEFT_ALIGN) {
						// Starts at the midpoint minus 4 × size. It recomputes the scale so that
						// the text from this marker onward, plus 12 × size, fits half of maxLen,
						// and that scale applies to everything drawn after it.
						loc.X = originLoc.X + maxLen * 0.5f - size * 4;
						originX = loc.X;
						float lenAfter = 0;
						for (int j = i; j < s.Length; j++) {
							lenAfter += textLength.GetLength(s[j]) * size;
						}
						lenAfter += 12 * size;
						wordWrapScale = maxLen * 0.5f / lenAfter;
						if (wordWrapScale > 1) {
							wordWrapScale = 1;
						}
					} else if (s[i] == CHAR_LOOT_7 || s[i] == CHAR_LOOT_8 || s[i] == CHAR_LOOT_9 ||
					                 s[i] == CHAR_LOOT_10 || s[i] == CHAR_LOOT_11 || s[i] == CHAR_LOOT_1 || 
					                 s[i] == CHAR_LOOT_2 || s[i] == CHAR_LOOT_3 || s[i] == CHAR_LOOT_4 ||
					                 s[i] == CHAR_LOOT_5 || s[i] == CHAR_LOOT_6 || s[i] == CHAR_LOOT_12 || 
					                 s[i] == CHAR_LOOT_13 || s[i] == CHAR_LOOT_14 || s[i] == CHAR_LOOT_15 ||
					                 s[i] == CHAR_LOOT_16 || s[i] == CHAR_LOOT_17 || s[i] == CHAR_LOOT_18 || 
									 s[i] == CHAR_LOOT_19 || s[i] == CHAR_LOOT_20) {

						// okay, point is, look in loot defs to see if the indexed item has been spotted before!
						int idx = GetLootIdxFromChar(s[i]);
						// Same rule as the seven-argument overload: slots below zero draw nothing
						// and do not advance. Here the icon is squeezed by the current scale.
						if (lootDefIdx[idx] > -1) {
							LootDef lootDef = LootCatalog.lootDef[lootDefIdx[idx]];
							if (color.A > 0) {
								SpriteTools.sprite.Draw(UIRender.itemsTex, loc, new Rectangle((lootDef.img%32)*128,(lootDef.img/32)*128, 128, 128), color, 0.0f, new Vector2(24, 64), new Vector2(wordWrapScale, 1) * size * 0.6f, SpriteEffects.None, 1);
							}
							loc.X += textLength.GetLength(s[i]) * size * wordWrapScale;
						}
						continue;
					} else if (s[i] == Text.CHAR_SKILL_STRENGTH || s[i] == Text.CHAR_SKILL_DEXTERITY || s[i] == Text.CHAR_SKILL_ENDURANCE || 
						s[i] == Text.CHAR_SKILL_VITALITY || s[i] == Text.CHAR_SKILL_WILL || s[i] == Text.CHAR_SKILL_ARCANA || 
						s[i] == Text.CHAR_SKILL_CONVICTION || s[i] == Text.CHAR_SKILL_RESOLVE || s[i] == Text.CHAR_SKILL_LUCK || 
						s[i] == Text.CHAR_SKILL_VANGUARD || s[i] == Text.CHAR_SKILL_TWIN_DAGGERS || s[i] == Text.CHAR_SKILL_CHANNELING_ROD || 
						s[i] == Text.CHAR_SKILL_KATANA || s[i] == Text.CHAR_SKILL_RAPIER || s[i] == Text.CHAR_SKILL_SCYTHE || 
						s[i] == Text.CHAR_SKILL_HALFSPEAR || s[i] == Text.CHAR_SKILL_GREATBLADE || s[i] == Text.CHAR_SKILL_STAVE || 
						s[i] == Text.CHAR_SKILL_GREATHAMMER || s[i] == Text.CHAR_SKILL_GLAIVE || s[i] == Text.CHAR_SKILL_GREATSWORD || s[i] == Text.CHAR_SKILL_CROSSBOW || s[i] == Text.CHAR_SKILL_THROWING_DAGGER || 
						s[i] == Text.CHAR_SKILL_WHIP || s[i] == Text.CHAR_SKILL_LONGBOW || s[i] == Text.CHAR_SKILL_THROWN || 
						s[i] == Text.CHAR_SKILL_THROWING_AXE || s[i] == Text.CHAR_SKILL_LIGHT_ARMOR || s[i] == Text.CHAR_SKILL_HEAVY_ARMOR || 
						s[i] == Text.CHAR_SKILL_DIVINE_GLYPHS || s[i] == Text.CHAR_SKILL_DARK_GLYPHS || s[i] == Text.CHAR_SKILL_AXE) {
						Rectangle source = textSpecialChars.GetSkillRect(s[i]);
						
						if (color.A > 0) {
							SpriteTools.sprite.Draw(UIRender.interfaceTex, loc, source, color, 0.0f, new Vector2(0, 64), new Vector2(wordWrapScale, 1) * size * 0.6f, SpriteEffects.None, 1);
						}
						
						loc.X += textLength.GetLength(s[i]) * size * wordWrapScale;
					} else {
						// Same grid as the seven-argument overload. Special rectangles here are
						// requested with the current scale.
						Rectangle source = new Rectangle((s[i]-32) % 8 * 64, ((s[i]-32) / 8) * 64, 64, 64);
						
						bool hflip = false;
						
						if (s[i] >= 0xa0) {
							source = textSpecialChars.GetSpecialRect(s[i], loc, size, color, wordWrapScale, true);
							if (s[i] == Text.CHAR_DPAD_LEFT) {
								hflip = true;
							}
						}

						bool write = true;
						switch (s[i]) {
							// Switches shakeText for the glyph-atlas characters that follow, and
							// the setting outlives this call.
							case CHAR_CAPS_ON:
								shakeText = true;
								write = false;
								break;
							case CHAR_CAPS_OFF:
								shakeText = false;
								write = false;
								break;
							// A line is 60 × size × scale tall. The pen returns to originX, which
							// a layout marker may have moved, and the line width count restarts.
							case CHAR_NEWLINE:
								write = false;
								loc.Y += 60 * size * wordWrapScale;
								loc.X = originX;
								widthFromWordWrap = 0;
								break;
							case CHAR_GREEN_ON:
								newColor = new Color(0.5f,1f,0.5f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
							break;
							case CHAR_RED_ON:
								newColor = new Color(1f,0.5f,0.5f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_YELLOW_ON:
								newColor = new Color(1f,1f,0.5f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_GRAY_ON:
								newColor = new Color(0.75f,0.75f,0.75f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_BLUE_ON:
								newColor = new Color(0.5f,0.9f,1f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_TEAL_ON:
								newColor = new Color(0.1f,0.75f,1f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_EARTH_ON:
								newColor = new Color(0.8f,1f,0.6f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_ORANGE_ON:
								newColor = new Color(1f,0.8f,0.6f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_PURPLE_ON:
								newColor = new Color(1f,0.6f,0.9f, color.A / 255f);
								lineColor = newColor;
								write = false;
								hasLineColor = true;
								break;
							case CHAR_TEAL_OFF:
							case CHAR_GREEN_OFF:
							case CHAR_RED_OFF:
							case CHAR_YELLOW_OFF:
							case CHAR_BLUE_OFF:
							case CHAR_GRAY_OFF:
							case CHAR_EARTH_OFF:
							case CHAR_ORANGE_OFF:
							case CHAR_PURPLE_OFF:
								newColor = color;
								lineColor = newColor;
								write = false;
								hasLineColor = false;
								break;
						}
						// Applied after every character, so colour markers are still used up
						// invisibly but have no effect. A colour carried in through lineColorSave
						// is dropped from the first ordinary character onward.
						if (ignoreColorMarkup) {
							newColor = color;
							lineColor = color;
							hasLineColor = false;
						}
						if (write) {
							if (color.A > 0) {
								Vector2 drawLoc = loc;
								if (replaceIcons == REPLACE_ICONS_ALLOW_SHAKE || replaceIcons == REPLACE_ICONS_SPOOKY_ALLOW_SHAKE) {
									bool nabIt = false;

									// Only capitals next to another capital jitter. In "OK" both
									// letters jitter, while in "Ok" and "a B c" none do.
									if (char.IsUpper(s[i])) {
										if ((i > 0 && char.IsUpper(s[i-1])) || (i < s.Length -1 && char.IsUpper(s[i+1]))) {
											nabIt = true;
										}
									}

									if (nabIt) {
										drawLoc += Rand.GetRandomVec2(-1, 1, -1, 1) * size * 3;
									}
								}
								if (replaceIcons == REPLACE_ICONS_SPOOKY_ALLOW_SHAKE) {
									drawLoc.Y += (float)Math.Cos(i * 0.1f + (s.Length) + ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.delta) * size * 5;

									if (newColor.A > 200) {
										newColor.A = 200;
									}
								}
								SpriteTools.sprite.Draw(texture, drawLoc, source, source.X >= 512 && source.Y < 1024 ? new Color(255, 255, 255, (int)color.A) : newColor, 0, new Vector2(0, 32), size * new Vector2(wordWrapScale, 1), hflip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
							}
							// Only characters that are written advance here, so markers take no
							// width in this overload.
							float len = textLength.GetLength(s[i]) * size * wordWrapScale;
							loc.X += len;
							widthFromWordWrap += len;
							
							// After each space except the last character, the following word is
							// measured from the current line width. Example: limit 200, 150 used
							// after the space, next word 60, total 210, so the line breaks before
							// that word. Words are never split.
							if (wordWrap && s[i] == ' ' && i < s.Length - 1) {
								float nextWordLength = widthFromWordWrap;

								for (int j = i+1; j < s.Length; j++) {
									if (s[j] == ' ' || s[j] == CHAR_NEWLINE) 
										break;// we'll do this next go!

									nextWordLength += textLength.GetLength(s[j]) * size * wordWrapScale;

									if (nextWordLength > origStringWidth) {
										loc.Y += 60 * size * wordWrapScale;
										loc.X = originX;
										widthFromWordWrap = 0;
										break;
									}
								}
							}

						}
					}
				}
			}
			// Cleared so that carry-over applies to one call only.
			lineColorSave = false;
		}
		
		/// <summary>
		/// Draws digits right to left. For align 0 the pen first moves right by the full digit
		/// width, and for 1 by half of it, so loc is the left edge or the centre; align 2 treats
		/// loc as the right edge. Example: 305 with align 0 moves right by the widths of 5, 0 and
		/// 3, then draws 5, 0, 3, stepping left before each. Negative values draw nothing.
		/// </summary>
		public static void DrawScore(int s, Vector2 loc, Color color, float size, int align) {
			size *= 0.8f;
			
			if (align != 2) {
				for (int n = s; n > 0; n /= 10) {
					char c = (char)((n % 10) + 48);
					loc.X += textLength.GetLength(c) * size * (align == 0 ? 1 : 0.5f);
				}
			}
			
			if (s == 0) {
				char c = (char)((s % 10) + 48);
				// Digit cells are 64-pixel grid cells cut to 60 wide. '0' (48) gives 16, so x 0
				// and y 128.
				Rectangle source = new Rectangle(((c-32) % 8) * 64, ((c-32) / 8) * 64, 60, 64);

				// For 0 the pre-shift loop does not run, so with align 0 or 1 the '0' starts at
				// loc. Align 2 steps left by its width first.
				if (align == 2) {
					loc.X -= textLength.GetLength(c) * size;
				}
				
				SpriteTools.sprite.Draw(texture, loc, source, color, 0.0f, new Vector2(0, 48), size, SpriteEffects.None, 1);
				return;
			}
			
			while (s > 0) {
				char c = (char)((s % 10) + 48);
				Rectangle source = new Rectangle(((c-32) % 8) * 64, ((c-32) / 8) * 64, 60, 64);
				
				loc.X -= textLength.GetLength(c) * size;
				
				SpriteTools.sprite.Draw(texture, loc, source, color, 0.0f, new Vector2(0, 48), size, SpriteEffects.None, 1);
				s /= 10;
			}
		}
		
		
		/// <summary>
		/// Draws right-aligned, ending at loc, with one truncated decimal. 0.1234 becomes 12.34, so
		/// i 12 and j 123 % 10 = 3, giving "12.3%". A value below 1% shows a leading "0".
		/// </summary>
		public static void DrawPercentage(float f, Vector2 loc, Color color, float size, int align) {
			f *= 100;
			size *= 0.8f;
			
			int i = (int)f;
			int j = (int)(f*10) % 10;
			
			loc = DrawCharacter('%', loc, color, size, ALIGN_RIGHT);
			loc = DrawCharacter(j, loc, color, size, ALIGN_RIGHT);
			loc = DrawCharacter('.', loc, color, size, ALIGN_RIGHT);
			
			if (i == 0) {
				loc = DrawCharacter(0, loc, color, size, ALIGN_RIGHT);
				return;
			}
			
			while (i > 0) {
				loc = DrawCharacter(i % 10, loc, color, size, ALIGN_RIGHT);
				i /= 10;
			}
		}
		
		/// <summary>
		/// Right-aligned at loc with one truncated decimal, and the minus sign drawn last at the
		/// far left. Example: -3.57 gives i 3 and j 35 % 10 = 5, so "-3.5".
		/// </summary>
		public static void DrawScore(float f, Vector2 loc, Color color, float size, int align) {
			size *= 0.8f;
			
			bool isNeg = (f < 0);
			if (isNeg) f = -f;

			int i = (int)f;
			int j = (int)(f*10) % 10;
			
			loc = DrawCharacter(j, loc, color, size, ALIGN_RIGHT);
			loc = DrawCharacter('.', loc, color, size, ALIGN_RIGHT);

			if (i == 0) {
				loc = DrawCharacter(0, loc, color, size, ALIGN_RIGHT);
			} else {
				while (i > 0) {
					loc = DrawCharacter(i % 10, loc, color, size, ALIGN_RIGHT);
					i /= 10;
				}
			}

			if (isNeg) {
				loc = DrawCharacter('-', loc, color, size, ALIGN_RIGHT);
			}
		}
		
		
		/// <summary>
		/// The pen first moves right by the width of total's last digit, so that digit starts at
		/// loc and the rest is chained leftward. Example: 3 and 12 draw '2' at loc, then '1', '/',
		/// '3', which reads "3/12".
		/// </summary>
		public static void DrawFraction(int s, int total, Vector2 loc, Color color, float size) {
			size *= 0.8f;
			
			if (total == 0) {
				loc.X += textLength.GetLength((char)((total % 10) + 48)) * size;
				loc = DrawCharacter(0, loc, color, size, ALIGN_RIGHT);
			} else {
				loc.X += textLength.GetLength((char)((total % 10) + 48)) * size;
				while (total > 0) {
					loc = DrawCharacter(total % 10, loc, color, size, ALIGN_RIGHT);
					total /= 10;
				}
			}

			loc = DrawCharacter('/', loc, color, size, ALIGN_RIGHT);
			
			if (s == 0) {
				loc = DrawCharacter(0, loc, color, size, ALIGN_RIGHT);
				return;
			}
			
			while (s > 0) {
				loc = DrawCharacter(s % 10, loc, color, size, ALIGN_RIGHT);
				s /= 10;
			}

		}
		
		/// <summary>
		/// Draws "s/total", both with one truncated decimal, ending at loc. For a negative s with
		/// magnitude of at least 0.1, the s part turns opaque red and gets a minus sign, but only
		/// when its integer part is not 0. Example: -2.5 over 10 draws red "-2.5" then "/10.0".
		/// -0.5 returns after its '0' with no sign and no tint.
		/// </summary>
		public static void DrawFraction(float s, float total, Vector2 loc, Color color, float size) {
			size *= 0.8f;

			bool negNoZero = false;
			if (s < 0) {
				s = Math.Abs(s);
				if (((int)(s*10)) != 0) negNoZero = true;
			}
			int i = (int)total;
			int j = (int)(total*10) % 10;
			int k = (int)s;
			int kj = (int)(s * 10) % 10;
			
			loc = DrawCharacter(j, loc, color, size, ALIGN_RIGHT);
			loc = DrawCharacter('.', loc, color, size, ALIGN_RIGHT);
			
			if (i == 0) {
				loc = DrawCharacter(0, loc, color, size, ALIGN_RIGHT);
			} else {
				while (i > 0) {
					loc = DrawCharacter(i % 10, loc, color, size, ALIGN_RIGHT);
					i /= 10;
				}
			}
			
			loc = DrawCharacter('/', loc, color, size, ALIGN_RIGHT);

			if (negNoZero && k != 0) {
				color = new Color(1, 0.5f,0.5f);
			}

			loc = DrawCharacter(kj, loc, color, size, ALIGN_RIGHT);
			loc = DrawCharacter('.', loc, color, size, ALIGN_RIGHT);

			
			if (k == 0) {
				loc = DrawCharacter(0, loc, color, size, ALIGN_RIGHT);
				return;
			}

			while (k > 0) {
				loc = DrawCharacter(k % 10, loc, color, size, ALIGN_RIGHT);
				k /= 10;
			}
			
			if (negNoZero) {
				DrawCharacter('-', loc, color, size, ALIGN_RIGHT);
			}
		}

		/// <summary>
		/// Turns a digit 0 to 9 into '0' to '9' by adding 48.
		/// </summary>
		public static Vector2 DrawCharacter(int c, Vector2 loc, Color color, float size, int align) {
			return Text.DrawCharacter((char)(c + 48), loc, color, size, align);
		}

		/// <summary>
		/// Right and centre alignment move the pen left before drawing, and the drawn position is
		/// returned, so chained right-aligned calls build a string leftward from loc. Left
		/// alignment returns loc unchanged. The column c % 8 equals (c - 32) % 8 for c ≥ 32,
		/// because 32 is a multiple of 8.
		/// </summary>
		public static Vector2 DrawCharacter(char c, Vector2 loc, Color color, float size, int align) {
			// returns the location to draw the next character at
			Vector2 newLoc = loc;
			
			if (align == ALIGN_RIGHT) {
				newLoc.X -= textLength.GetLength(c) * size;
			} if (align == ALIGN_CENTER) {
				newLoc.X -= textLength.GetLength(c) * size * 0.5f;
			}
			
			Rectangle source = new Rectangle((c % 8) * 64, ((c-32) / 8) * 64, 64, 64);
			
			SpriteTools.sprite.Draw(texture, newLoc, source, color, 0.0f, new Vector2(0, 48), size, SpriteEffects.None, 1);
			return newLoc;
		}
		
		// with max len!
		
		public static void DrawScore(int s, Vector2 loc, Color color, float size, int align, float maxLen) {
			// Works like the other integer DrawScore, but squeezed to fit maxLen: a width of 120
			// with maxLen 90 gives scale 0.75. Here the pre-shift also covers 0, so with align 0
			// the digits start at loc. A negative value measures 0 and returns at once.
			size *= 0.8f;

			float origStringWidth = GetStringSpace(s, size);
			if (origStringWidth <= 0) return;

			float wordWrapScale = maxLen / origStringWidth;

			if (wordWrapScale > 1) {
				wordWrapScale = 1;
			}
			
			if (align != 2) {
				loc.X += origStringWidth * ((align == 0 ? 1 : 0.5f)) * wordWrapScale;
			}
			
			if (s == 0) {
				char c = (char)((s % 10) + 48);
				Rectangle source = new Rectangle(((c-32) % 8) * 64, ((c-32) / 8) * 64, 60, 64);
				
				loc.X -= textLength.GetLength(c) * size * wordWrapScale;
				
				SpriteTools.sprite.Draw(texture, loc, source, color, 0.0f, new Vector2(0, 32), new Vector2(size * wordWrapScale, size), SpriteEffects.None, 1);
				return;
			}
			
			while (s > 0) {
				char c = (char)((s % 10) + 48);
				Rectangle source = new Rectangle(((c-32) % 8) * 64, ((c-32) / 8) * 64, 60, 64);
				
				loc.X -= textLength.GetLength(c) * size * wordWrapScale;
				
				SpriteTools.sprite.Draw(texture, loc, source, color, 0.0f, new Vector2(0, 32), new Vector2(size * wordWrapScale, size), SpriteEffects.None, 1);
				s /= 10;
			}
		}
		
		/// <summary>
		/// Sums the digit widths, counting '0' for zero. A negative value gives 0.
		/// </summary>
		private static float GetStringSpace(int s, float size) {
			float result = 0;
			for (int n = s; n > 0; n /= 10) {
				char c = (char)((n % 10) + 48);
				
				result += textLength.GetLength(c) * size;
			}
			if (s == 0) {
				char c = (char)((s % 10) + 48);
				result += textLength.GetLength(c) * size;
			}
			return result;
		}
		
		/// <summary>
		/// Returns the unscaled width in the same units as the DrawText advances. Glyph characters
		/// use glyphData.GetGlyphLength with the same language correction DrawText applies.
		/// Controller markers that resolve count the width of the player's key name, and those that
		/// do not resolve count nothing.
		/// </summary>
		public static float GetStringSpace(StringBuilder s, float size,Player p, int replaceIcons) {			
			float result = 0;
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '[') {
					// shortcut everything until after [] and exit
					result += 32;
					// Adds a flat 32, not scaled by size, and skips the two characters after '['.
					// A four-character tag such as [lt] leaves its ']' to be measured as an
					// ordinary character. DrawText measures after expanding tags, so this only
					// reaches tags left in the text.
					i += 2;
				} else	if (s[i] >= Text.CHAR_JPN) {
					// GLYPH TEXT
					// correction is necessary for some fonts because of their distintive spacing
					float correction = 1.15f;
					switch (ProjectMage.Game1.language) {
					case (int)ProjectMage.Language.ChineseSimplified:
					case (int)ProjectMage.Language.ChineseTraditional:
					case (int)ProjectMage.Language.Korean:
						correction = 1.2f;
						break;
					default: break;
					}
					result += glyphData.GetGlyphLength(s[i]) * size * correction;
				} else {
					if (replaceIcons > REPLACE_ICONS_NONE) {
						if (	s[i] == CHAR_B ||
								s[i] == CHAR_A ||
								s[i] == CHAR_X || 
								s[i] == CHAR_Y || 
								s[i] == CHAR_START ||
								s[i] == CHAR_RT || 
								s[i] == CHAR_LT || 
								s[i] == CHAR_LB || 
								s[i] == CHAR_RB || 
								s[i] == CHAR_DPAD_LEFT || 
								s[i] == CHAR_DPAD_RIGHT || 
								s[i] == CHAR_DPAD_DOWN || 
								s[i] == CHAR_DPAD_LEFT_RIGHT || 
								s[i] == CHAR_L_ANALOG_UP || 
								s[i] == CHAR_L_ANALOG_DOWN || 
								s[i] == CHAR_L_ANALOG_LEFT || 
								s[i] == CHAR_L_ANALOG_RIGHT || 
								s[i] == CHAR_R_ANALOG_UP || 
								s[i] == CHAR_R_ANALOG_DOWN || 
								s[i] == CHAR_R_ANALOG_LEFT || 
								s[i] == CHAR_R_ANALOG_RIGHT || 
								s[i] == CHAR_R_ANALOG_UP_DOWN) {
							
							// Matches the DrawText rule: an index of -1 or no player adds no
							// width.
							int index = GetInputIdxFromChar(s[i],replaceIcons);
							if (index <= -1 || p == null) {
								continue;
							}
							StringBuilder str = p.inputProfile.GetKeyName(index);
							
							for (int j = 0; j < str.Length; j++) {
								result += textLength.GetLength(str[j]) * size;
							}

							continue;
						}
					}

					result += textLength.GetLength(s[i]) * size;
				}
			}	
			return result;
		}

		

		/// <summary>
		/// Maps a controller marker to the index passed to Player.inputProfile.GetKeyName. The
		/// three MENU modes use one table and every other mode uses the other. In the menu table,
		/// ConfigMgr.buttonConfig == 1 swaps the indices for A and B. A marker missing from the
		/// chosen table returns -1, which callers treat as "draw nothing".
		/// </summary>
		private static int GetInputIdxFromChar(char c, int replaceIcons) {
			if (replaceIcons == REPLACE_ICONS_MENU || replaceIcons == REPLACE_ICONS_MENU_NOSHOW || replaceIcons == REPLACE_ICONS_MENU_INLINE_CONFIRM) {
				switch (c) {
					case CHAR_A: return ProjectMage.config.ConfigMgr.buttonConfig == 1 ? 21 : 20;
					case CHAR_B: return ProjectMage.config.ConfigMgr.buttonConfig == 1 ? 20 : 21;
					case CHAR_X: return 23;
					case CHAR_Y: return 22;
					case CHAR_L_ANALOG_LEFT: return 30;
					case CHAR_L_ANALOG_RIGHT: return 31;
					case CHAR_L_ANALOG_UP: return 32;
					case CHAR_L_ANALOG_DOWN: return 33;
					case CHAR_RB: return 29;
					case CHAR_LB: return 28;
					case CHAR_RT: return 36;
					case CHAR_LT: return 35;
					case CHAR_R_ANALOG_UP_DOWN: return 104;
					default: return -1;
				}
			} else {
				switch (c) {
					case Text.CHAR_A: return 6;
					case Text.CHAR_B: return 7;
					case Text.CHAR_X: return 4;
					case Text.CHAR_Y: return 5;
					case Text.CHAR_RT: return 8;
					case Text.CHAR_LT: return 9;
					case Text.CHAR_START: return 11;
					case Text.CHAR_RB: return 12;
					case Text.CHAR_LB: return 10;
					case Text.CHAR_DPAD_LEFT: return 13;
					case Text.CHAR_DPAD_RIGHT: return 14;
					case Text.CHAR_DPAD_LEFT_RIGHT: return 14;
					case Text.CHAR_DPAD_UP: return 34;
					case Text.CHAR_DPAD_DOWN: return 26;
					case Text.CHAR_R3: return 27;
					case Text.CHAR_L_ANALOG_LEFT: return 0;
					case Text.CHAR_L_ANALOG_RIGHT: return 1;
					case Text.CHAR_L_ANALOG_UP: return 2;
					case Text.CHAR_L_ANALOG_DOWN: return 3;
					case Text.CHAR_R_ANALOG_LEFT: return 16;
					case Text.CHAR_R_ANALOG_RIGHT: return 17;
					case Text.CHAR_R_ANALOG_UP: return 18;
					case Text.CHAR_R_ANALOG_DOWN: return 19;
					default: return -1;
				}
			}
		}

		// bigger versions, for menus!

		private static float GetBigStringSpace(StringBuilder s, float size) {
			// This sum is half the width DrawBigText draws, because it advances by twice each
			// length.
			float result = 0;
			for (int i = 0; i < s.Length; i++) {
				result += GetBigLength(s[i]) * size;
			}	
			return result;
		}


		/// <summary>
		/// Characters at CHAR_JPN and above use the glyph data length. Other characters use this
		/// table, which gives any unlisted character, including the space, 17; 't' reuses
		/// JPN_ORIG_Y, giving 14.
		/// </summary>
		private static float GetBigLength(char c) {
			if (c >= CHAR_JPN) {
				return glyphData.GetGlyphLength(c);
			}
			switch (c) {
			case CHAR_TRADEMARK_R:
				return 26;
			case CHAR_TRADEMARK_TM:
				return 43;
			case CHAR_UPGRADE:
				return 50;
			case '…':
				return 40;
			case 'a':
				return 22;
			case 'A':
				return 34;
			case 'b':
				return 28;
			case 'B':
				return 25;
			case 'c':
				return 24;
			case 'C':
				return 32;
			case 'd':
				return 21;
			case 'D':
				return 33;
			case 'e':
				return 22;
			case 'E':
				return 32;
			case 'f':
				return 16;
			case 'F':
				return 32;
			case 'g':
				return 24;
			case 'G':
				return 32;
			case 'h':
				return 21;
			case 'H':
				return 32;
			case 'i':
				return 9;
			case 'I':
				return 10;
			case 'j':
				return 13;
			case 'J':
				return 16;
			case 'k':
				return 27;
			case 'K':
				return 32;
			case 'l':
				return 9;
			case 'L':
				return 27;
			case 'm':
				return 37;
			case 'M':
				return 39;
			case 'n':
				return 27;
			case 'N':
				return 35;
			case 'o':
				return 23;
			case 'O':
				return 34;
			case 'p':
				return 25;
			case 'P':
				return 28;
			case 'q':
				return 25;
			case 'Q':
				return 34;
			case 'r':
				return 18;
			case 'R':
				return 33;
			case 's':
				return 24;
			case 'S':
				return 32;
			case 't':
				return JPN_ORIG_Y;
			case 'T':
				return 28;
			case 'u':
				return 25;
			case 'U':
				return 32;
			case 'v':
				return 22;
			case 'V':
				return 34;
			case 'w':
				return 32;
			case 'W':
				return 32;
			case 'x':
				return 25;
			case 'X':
				return 42;
			case 'y':
				return 21;
			case 'Y':
				return 32;
			case 'z':
				return 25;
			case 'Z':
				return 32;
			case '0':
				return 28;
			case '1':
				return 13;
			case '2':
				return 24;
			case '3':
				return 26;
			case '4':
				return 26;
			case '5':
				return 28;
			case '6':
				return 26;
			case '7':
				return 22;
			case '8':
				return 28;
			case '9':
				return 24;
			case '\\':
				return 20;
			case '/':
				return 20;
			case ':':
				return 12;
			case '-':
				return 21;
			case ' ':
				return 17;
			default:
				return 17;
			}
		}

		/// <summary>
		/// Must run before any draw or measure call. It loads both Latin atlases and makes the
		/// standard one current. It picks the glyph atlas, column count and glyph data from
		/// Game1.language at this moment: 64 columns for the Chinese atlases, 32 for Korean and for
		/// every other language, which falls back to the Japanese atlas.
		/// </summary>
		internal static void Init(ContentManager Content) {
			textSpecialChars = new TextSpecialChars();
			textLength = new TextLength();

			// A new int array holds zeros, so every loot slot points to catalog entry 0 until
			// something stores another index or a negative value.
			lootDefIdx = new int[TOTAL_LOOT_DEFS];

			textTex = Content.Load<Texture2D>("gfx/text");
			textAccessibleTex = Content.Load<Texture2D>("gfx/textaccessible");
			texture = textTex;

			// The default base name, replaced in every branch below, is combined into a path such
			// as "hud/data/glyph_ko.zgx" for Korean.
			string glyphPath = "glyph";
			glyphColumns = 32;
			switch (ProjectMage.Game1.language) {
			case (int)ProjectMage.Language.ChineseSimplified:
				glyphTexture = Content.Load<Texture2D>("gfx/zhtext");
				glyphColumns = 64;
				glyphPath = "glyph_zh";
				break;
			case (int)ProjectMage.Language.ChineseTraditional:
				glyphTexture = Content.Load<Texture2D>("gfx/twtext");
				glyphColumns = 64;
				glyphPath = "glyph_tw";
				break;
			case (int)ProjectMage.Language.Korean:
				glyphTexture = Content.Load<Texture2D>("gfx/kotext");
				glyphPath = "glyph_ko";
				break;
			default:
				glyphTexture = Content.Load<Texture2D>("gfx/jptext");
				glyphPath = "glyph_jp";
				break;
			}

			glyphData = new GlyphData("hud/data/"+glyphPath+".zgx");

			loaded = true;
		}
	}

}
