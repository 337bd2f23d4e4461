using Common;

namespace Seltenix.hud
{
	/// <summary>
	/// Atlas cells of the characters from U+00A0 up that Text draws from its text texture. The
	/// letters and punctuation of the European and Cyrillic alphabets sit under the ASCII grid in
	/// 64-pixel cells, 16 to a row from y 1024, and are tinted like the text. The button and item
	/// icons take the 64-pixel cells at x 512 to 1023 above y 1024, 8 to a row, which Text draws in
	/// their own colours. Skill icons come from the interface sheet instead.
	/// </summary>
	public class TextSpecialChars
	{
		private const string LETTERS = "®™\u0301àáâãäąçćèéêëęìíîïłñńòóôõöśùúû" +
			"üýÿźż‘ÀÁÂÃÄĄÇĆÈÉÊËĘЁÌÍÎÏІЇŁÑŃÒÓÔ" +
			"ÕÖŚÙÚÛÜÝŸŹŻ’¡¿ÆŒæœ«»ß—ЃЄЅЂЈЉЊЋЌЍ" +
			"ЎЏАВБГЕДЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭ" +
			"ЮЯабвгдежзийклмнопрстуфхцчшщъыьэ" +
			"юяѐёђѓєѕіїјљњћќѝўџ„–";

		private const string ICONS = "ȶȷȸȹȺȻȼȽȾȿɀɁɂɃɄɅɆɇɈɉɊ˥˦˧˨₡ʮʯʰʱ˄˚˙˜˼˽˾₠₮₯";

		/// <summary>
		/// The blank cell of the space character. Markers that only switch colour or alignment,
		/// and anything not listed above, draw nothing with it.
		/// </summary>
		private static readonly Rectangle BLANK = new Rectangle(0, 0, 64, 64);

		/// <summary>
		/// The cell depends on the character alone: loc, size, color, scale and wordWrap are the
		/// caller's draw state and do not move it.
		/// </summary>
		public Rectangle GetSpecialRect(char c, Vector2 loc, float size, Color color, float scale = 1f, bool wordWrap = false)
		{
			int idx = LETTERS.IndexOf(c);
			if (idx > -1)
			{
				return new Rectangle((idx % 16) * 64, 1024 + (idx / 16) * 64, 64, 64);
			}
			idx = ICONS.IndexOf(c);
			if (idx > -1)
			{
				return new Rectangle(512 + (idx % 8) * 64, (idx / 8) * 64, 64, 64);
			}
			return BLANK;
		}

		/// <summary>
		/// The skill characters run from CHAR_SKILL_STRENGTH (U+0E01) to CHAR_SKILL_DARK_GLYPHS
		/// (U+0E20); each takes the interface-sheet cell its skill tree node type draws with
		/// (SkillNode.skillImg), so text and tree show the same icon.
		/// </summary>
		public Rectangle GetSkillRect(char c)
		{
			int index = Chronicler.skilltree.SkillNode.SKILL_IMG_START + (c - Text.CHAR_SKILL_STRENGTH);
			return new Rectangle(index / 16 * 128, index % 16 * 128, 128, 128);
		}
	}
}
