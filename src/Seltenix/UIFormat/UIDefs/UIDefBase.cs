/*
 * Base for UI component definitions: every virtual member returns a neutral default, so a subclass
 * overrides only what it uses, and each per-component query takes the UIComponent being asked
 * about. By default a definition has no fields, draws nothing, and reports zero bounds, rect,
 * location and scroll. It also cannot be selected or resized, and offers a single 1 by 1 selection
 * cell.
 */
using System.Collections.Generic;

namespace Seltenix.UIFormat.UIDefs
{
	public class UIDefBase
	{
		public string name;
		virtual public List<UIDefField> GetUIDefFields() { return new List<UIDefField>(); }
		virtual public string GetFieldName(int field) { return ""; }
		virtual public void Draw(Common.Texture2D interfaceTex, Common.Vector2 loc, float scale, UIComponent uiComponent, float alpha) { }
		virtual public float GetMaxScroll(UIComponent uiComponent) { return 0.0f; }

		virtual public Common.Rectangle GetBounds(UIComponent uiComponent) { return new Common.Rectangle(0, 0, 0, 0); }

		virtual public Common.Rectangle GetRect(UIComponent uIComponent) { return new Common.Rectangle(0, 0, 0, 0); }
		virtual public void SetRect(UIComponent uIComponent, Common.Rectangle rect) { }
		virtual public int GetDataIdx(UIComponent uiComponent) { return 0; }
		/// <summary>
		/// The sizing index defaults to -1, while the data index above defaults to 0.
		/// </summary>
		virtual public int GetSizingIdx(UIComponent uiComponent) { return -1; }

		public virtual Common.Vector2 GetLoc(UIComponent uiComponent)
		{
			return new Common.Vector2(0, 0);
		}
		public virtual void SetLoc(UIComponent uiComponent, Common.Vector2 loc)
		{

		}

		public virtual bool GetCanSel(UIComponent uiComponent)
		{
			return false;
		}

		public virtual int GetSelXMax(UIComponent uiComponent)
		{
			return 1;
		}
		public virtual int GetSelYMax(UIComponent uiComponent)
		{
			return 1;
		}

		public virtual bool CanResize()
		{
			return false;
		}
	}
}
