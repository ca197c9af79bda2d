/*
 * Opening screen that chooses a fan-page side. In split mode the window becomes two halves, left
 * for SPLIT_LEFT and right for SPLIT_RIGHT; otherwise it is one full-screen rectangle. Every tap
 * then moves on to photo selection.
 */
using System.Drawing;

namespace valdedor
{
	public class ScreenCountry : Screen
	{
    protected const int RECT_PAGE_0 = 0,
                        RECT_PAGE_1 = 1;

    public ScreenCountry(UserForm _form) : base(_form, Screen.Id.Country)
		{
      // This background is read from disk on each construction rather than cached.
      Fondo = Image.FromFile(Settings.I.DataDir + "/sel_country/sel_country_bg.png");

      // ScreenSplited is true only with at least two fan pages. At 1600 width the halves are 0–800
      // and 800–1600.
      if (Settings.I.ScreenSplited)
      {
        Rects.Add(new Rectangle(0, 0, Settings.I.ResWidth / 2, Settings.I.ResHeight));
        Rects.Add(new Rectangle(Settings.I.ResWidth / 2, 0, Settings.I.ResWidth / 2, Settings.I.ResHeight));
      }
      else
      {
        // The single rectangle is index 0, so a tap anywhere selects SPLIT_LEFT.
        Rects.Add(new Rectangle(0, 0, Settings.I.ResWidth, Settings.I.ResHeight));
      }
    }

		protected override void OnRectMouseDown(Point _pos, int _rect)
		{
      if ( _rect == RECT_PAGE_0 )
      {
        Form.SelectedPage = FanPage.SPLIT_LEFT;
      }
      else if ( RECT_PAGE_1 == _rect )
      {
        Form.SelectedPage = FanPage.SPLIT_RIGHT;
      }
      // The switch happens whichever rectangle was hit.
      SwitchTo = Id.PhotoSelect;
    }
	}
}
