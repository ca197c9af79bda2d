/*
 * Final screen that shows the captured photo on its background, with a single start-again hotspot.
 * A tap on that hotspot returns to the country screen for the next session. Images are cached in
 * static fields across instances.
 */
using System.Drawing;

using Touchless.Vision.Camera;
using Touchless.Vision.Contracts;

namespace valdedor
{
  public class ScreenDone : Screen
  {
    protected static Image Frame;
    protected static Image background;

    protected Rectangle PhotoCaptured;


    public ScreenDone(UserForm _form) : base(_form, Screen.Id.Done)
    {
      // Photo position and size come from the "photoCaptured" layout entry, with no offset.
      PhotoCaptured = GetLayRect("photoCaptured", new Point());

      if (Frame == null)
        Frame = Image.FromFile(Settings.I.DataDir + "/done/photo_frame.png");
      if (background == null)
        background = Image.FromFile(Settings.I.DataDir + "/done/done_0_bg.png");
      Fondo = background;
      Rects.Add(GetLayRect("startAgain", new Point()));
    }

    public override void Draw(Graphics _g)
    {
      base.Draw(_g);
      float scale = 1f;

      // Each dimension falls back on its own. With layout width 900 and height 0, the photo is
      // drawn at 900 by the camera photo height.
      int imWidth = (PhotoCaptured.Width != 0) ? PhotoCaptured.Width : (int)(scale * CameraControl.PHOTO_WIDTH);
      int imHeight = (PhotoCaptured.Height != 0) ? PhotoCaptured.Height : (int)(scale * CameraControl.PHOTO_HEIGHT);

      _g.DrawImage(this.Form.PhotoCaptured, this.PhotoCaptured.X, this.PhotoCaptured.Y , imWidth, imHeight);

    }

    protected override void OnRectMouseDown(Point _pos, int _rect)
    {
      // The only rectangle is start-again, so any hit restarts from country selection.
      SwitchTo = Screen.Id.Country;
    }
  }
}
