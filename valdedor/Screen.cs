using System;
using System.Collections.Generic;
using System.Drawing;

namespace valdedor
{
	/// <summary>
	/// One kiosk screen driven by UserForm: it draws its background, reports a touch inside one of
	/// its Rects to OnRectMouseDown, and asks for the next screen by setting SwitchTo.
	/// </summary>
	public class Screen : IDisposable
	{
		public enum Id
		{
			None,
			Country,
			PhotoSelect,
			Tutorial,
			Capture,
			Choice,
			Done
		}

		protected UserForm Form;
		protected Image Fondo;
		protected List<Rectangle> Rects = new List<Rectangle>();

		public Id ScreenId;
		public Id SwitchTo;

		public Screen(UserForm _form, Id _id)
		{
			Form = _form;
			ScreenId = _id;
			SwitchTo = Id.None;
		}

		public virtual void Open()
		{
			SwitchTo = Id.None;
		}

		public virtual void Close()
		{
		}

		public virtual void Update(float _elapsed)
		{
		}

		/// <summary>
		/// The background is drawn at its own size, moved by the layout's centring offsets.
		/// </summary>
		public virtual void Draw(Graphics _g)
		{
			if (Fondo != null)
			{
				_g.DrawImage(Fondo, Settings.I.DifWidth, Settings.I.DifHeight, Fondo.Width, Fondo.Height);
			}
		}

		/// <summary>
		/// The first rectangle that holds the point gets the touch.
		/// </summary>
		public virtual void OnMouseDown(Point _pos)
		{
			for (int i = 0; i < Rects.Count; i++)
			{
				if (Rects[i].Contains(_pos))
				{
					OnRectMouseDown(_pos, i);
					return;
				}
			}
		}

		public virtual void OnMouseUp(Point _pos)
		{
		}

		protected virtual void OnRectMouseDown(Point _pos, int _rect)
		{
		}

		public virtual void CleanUp()
		{
		}

		public void Dispose()
		{
			CleanUp();
		}

		/// <summary>
		/// The layout rectangle of that name, moved by the centring offsets and by _offset.
		/// </summary>
		protected Rectangle GetLayRect(string _name, Point _offset)
		{
			Rectangle r = Settings.I.GetLayoutRect(_name);
			r.Offset(Settings.I.DifWidth + _offset.X, Settings.I.DifHeight + _offset.Y);
			return r;
		}

		protected Point GetLayElemPos(string _name, Point _offset)
		{
			return GetLayRect(_name, _offset).Location;
		}

		protected int GetLayInt(string _name, string _attr, int _default)
		{
			return Settings.I.GetLayoutAttrInt(_name, _attr, _default);
		}
	}
}
