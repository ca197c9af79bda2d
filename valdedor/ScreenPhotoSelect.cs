/*
 * Gallery screen for picking one of NumPhotos photo styles. Thumbnails are laid out three per row,
 * the selected one shown with its highlighted image, and a large preview of the matching
 * PhotoType's composed image sits beside them. Rects holds thumbnails at 0 to NumPhotos-1 and then
 * next and back, so the button indices are worked out at run time. Tapping a thumbnail records the
 * choice on the form; next leads to the tutorial and back to country selection.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace valdedor
{
  public class ScreenPhotoSelect : Screen
  {
    /// <summary>
    /// Number of columns in the thumbnail grid.
    /// </summary>
    protected const int PHOTO_ROW_COUNT = 3;
    /// <summary>
    /// Set to NumPhotos, and RECT_ATRAS to one more, to match the two rectangles added after the
    /// thumbnails.
    /// </summary>
    protected int RECT_SIGUIENTE;
    protected int RECT_ATRAS ;

    /// <summary>
    /// Static lists indexed by photo number, built from "i.png" for the highlighted image and
    /// "i_.png" for the plain one.
    /// </summary>
    protected static List<Image> PhotoOn;
    protected static List<Image> PhotoOff;
    protected static Image background;

    protected int PhotoSelected = 0;
    private Rectangle PhotoSel;
    private Rectangle PhotoSelect;
    public ScreenPhotoSelect(UserForm _form) : base(_form, Screen.Id.PhotoSelect)
    {
      // These are read from settings directly, not through GetLayRect, so DifWidth and DifHeight
      // are added by hand where they are used.
      PhotoSel = Settings.I.GetLayoutRect("photoSel");
      PhotoSelect = Settings.I.GetLayoutRect("photoSelected");

      if (background == null)
        background = Image.FromFile(Settings.I.DataDir + "/sel_photo/sel_photo_bg.png");
      Fondo = background;

      if (PhotoOn == null)
      {
        PhotoOn = new List<Image>();
        PhotoOff = new List<Image>();
        for (int i = 0; i < Settings.I.NumPhotos; i++)
        {
          PhotoOn.Add(Image.FromFile(string.Format(Settings.I.DataDir + "/sel_photo/{0}.png", i)));
          PhotoOff.Add(Image.FromFile(string.Format(Settings.I.DataDir + "/sel_photo/{0}_.png", i)));
        }
      }
      RECT_SIGUIENTE = Settings.I.NumPhotos;
      RECT_ATRAS = RECT_SIGUIENTE + 1;
      for (int i = 0; i < Settings.I.NumPhotos; i++)
      {
        // Column is i % 3 and row is i / 3. With the default photoSel (1100, 290, 128, 107) and no
        // offset, photo 4 sits at (1228, 397).
        Rects.Add(new Rectangle(i % PHOTO_ROW_COUNT * PhotoSel.Width + PhotoSel.X + Settings.I.DifWidth, i / PHOTO_ROW_COUNT * PhotoSel.Height + PhotoSel.Y + Settings.I.DifHeight, PhotoSel.Width, PhotoSel.Height));
      }
      Rects.Add(GetLayRect("next", new Point()));
      Rects.Add(GetLayRect("back", new Point()));

      // The first photo is highlighted on construction; the form's SelectedPhoto changes only when
      // a thumbnail is tapped.
      this.PhotoSelected = 0;

    }


    public override void Draw(Graphics _g)
    {
      base.Draw(_g);
      for (int i = 0; i < Settings.I.NumPhotos; i++)
      {
        Image im = (i == PhotoSelected) ? PhotoOn[i] : PhotoOff[i];
        // Uses the same grid formula as the hit rectangles, so what is drawn lines up with what is
        // clickable.
        _g.DrawImage(im, i % PHOTO_ROW_COUNT * PhotoSel.Width + PhotoSel.X + Settings.I.DifWidth, i / PHOTO_ROW_COUNT * PhotoSel.Height + PhotoSel.Y + Settings.I.DifHeight, PhotoSel.Width, PhotoSel.Height);
      }

      // PhotoSelected must be a valid index into PhotoType.Types.
      _g.DrawImage(PhotoType.Types[PhotoSelected].Composed, Settings.I.DifWidth + PhotoSelect.X, Settings.I.DifHeight + PhotoSelect.Y, PhotoSelect.Width, PhotoSelect.Height);

    }

    protected override void OnRectMouseDown(Point _pos, int _rect)
    {
      // Any index below NumPhotos is a thumbnail.
      if (_rect < Settings.I.NumPhotos)
      {
        this.PhotoSelected = _rect;
        this.Form.SelectedPhoto = PhotoSelected;
      }
      else if (RECT_SIGUIENTE == _rect)
      {
        this.SwitchTo = Screen.Id.Tutorial;
      }
      else if (RECT_ATRAS == _rect)
      {
        this.SwitchTo = Screen.Id.Country;
      }
    }
  }
}
