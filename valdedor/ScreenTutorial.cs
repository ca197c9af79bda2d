/*
 * Instruction screen that moves to the capture screen after three seconds or on any tap, whichever
 * comes first.
 */
using System.Drawing;
namespace valdedor
{
	public class ScreenTutorial : Screen
	{
    static protected Image background;

    /// <summary>
    /// Seconds left before the automatic switch, reset to 3 on each Open.
    /// </summary>
    protected float TimeOut;

    public ScreenTutorial(UserForm _form) : base(_form, Screen.Id.Tutorial)
    {
      if (background == null)
        background = Image.FromFile(Settings.I.DataDir + "/tutorial/tutorial_bg.png");
      Fondo = background;
    }

    public override void Open()
    {
      base.Open();
      TimeOut = 3f;
    }

    public override void Close()
    {
      base.Close();
    }

    public override void Update(float _elapsed)
    {
      // With steps of 0.5, the value reaches exactly 0 after six updates, and the strict
      // comparison switches on the seventh.
      TimeOut -= _elapsed;
      if ( TimeOut < 0 )
        SwitchTo = Id.Capture;
    }

    public override void Draw(Graphics _g)
    {
      base.Draw(_g);
    }

    /// <summary>
    /// No rectangles are registered, so the generic mouse handler catches taps anywhere.
    /// </summary>
    public override void OnMouseDown(Point _pos)
    {
      SwitchTo = Id.Capture;
    }
	}
}
