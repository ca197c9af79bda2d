/*
 * Review screen shown after a photo is taken. It draws the captured photo, plus check marks for
 * the social-post toggle, the optional mail toggle and the chosen copy count, and turns taps on
 * its hotspot rectangles into actions. The constructor adds rectangles to Rects in a fixed order,
 * and OnRectMouseDown receives that position, so the order must match the RECT_ constants. In mail
 * mode it puts a TextBox on the owning form; Close removes it and CleanUp disposes it. Pressing OK
 * validates and sends the email first, and only when that succeeds does it submit the photo and
 * switch to the Done screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Mail;
using System.Drawing.Drawing2D;

using Touchless.Vision.Camera;
using Touchless.Vision.Contracts;



namespace valdedor
{
  public class ScreenChoice : Screen
  {
    /// <summary>
    /// Positions in Rects, in the order the constructor adds them. EMAIL (8) is the mail checkbox
    /// rectangle, which is added last and only in mail mode.
    /// </summary>
    protected const int RECT_OK = 0,
                        RECT_AGAIN = 1,
                        RECT_CHECK_BOX = 2,
                        COPY_1 = 3,
                        COPY_2 = 4,
                        COPY_3 = 5,
                        BACK_TO_GALLERY = 6,
                        TOS_BUT = 7,
                        EMAIL = 8;

    /// <summary>
    /// Static images are loaded from disk by the first instance built and shared by later ones.
    /// </summary>
    protected static Image CheckBox;
    protected static Image background;
    /// <summary>
    /// Number of prints requested, from 1 to 3. It is reset to 1 on every Open and shown as a check
    /// on the matching copy rectangle.
    /// </summary>
    protected int CopyCount;
    /// <summary>
    /// Per-instance toggle for sending email on OK; it only has an effect when mail mode is on.
    /// </summary>
    protected bool SendEmail;
    protected TextBox EmailTextBox;
    protected UserForm UForm;

    /// <summary>
    /// Disposes the text box's font before the box, then lets the base class release its own
    /// resources.
    /// </summary>
    public override void CleanUp()
    {
      if (EmailTextBox != null)
      {
        if (EmailTextBox.Font != null)
        {
          EmailTextBox.Font.Dispose();
        }

        EmailTextBox.Dispose();
      }
      base.CleanUp();
    }

    #region VENTANA MODO MAIL
    System.Drawing.Color oriColor;
    /// <summary>
    /// In mail mode the social checkbox moves up 87, the copy row up 68 and both left 8, which
    /// makes room for the email field; otherwise all three are zero.
    /// </summary>
    int diffYCB, diffYCO, diffX;
    protected Rectangle PhotoCapturing;
    /// <summary>
    /// Offsets added to layout rectangles. They are empty unless both mail mode and its auto-adjust
    /// flag are on; with both on, the social checkbox offset is (-8, -87).
    /// </summary>
    protected Point AutoAdjustMail;
    protected Point AutoAdjustFacebook;
    protected Point AutoAdjustCopy;

    protected Rectangle MailCheckboxPos;
    protected Rectangle MailPos;
    protected Rectangle FBPos;
    protected Rectangle Copy1R, Copy2R, Copy3R;

    #endregion
    public ScreenChoice(UserForm _form) : base(_form, Screen.Id.Choice)
    {
      diffYCB = Settings.I.MailVersion ? -87 : 0;
      diffYCO = Settings.I.MailVersion ? -68 : 0;
      diffX = Settings.I.MailVersion ? -8 : 0;
      AutoAdjustMail = Settings.I.MailVersionAutoAdj && Settings.I.MailVersion ? new Point(diffX, 0) : new Point();
      AutoAdjustFacebook = Settings.I.MailVersionAutoAdj && Settings.I.MailVersion ? new Point(diffX, diffYCB) : new Point();
      AutoAdjustCopy = Settings.I.MailVersionAutoAdj && Settings.I.MailVersion ? new Point(diffX, diffYCO) : new Point();

      // An empty offset point means the rectangle is used exactly as configured.
      this.PhotoCapturing = GetLayRect("photoCapturing", new Point());


      FBPos = GetLayRect("facebook", AutoAdjustFacebook);
      Copy1R = GetLayRect("copyCount1", AutoAdjustCopy);
      Copy2R = GetLayRect("copyCount2", AutoAdjustCopy);
      Copy3R = GetLayRect("copyCount3", AutoAdjustCopy);

      // The background is loaded only when no earlier instance has cached it.
      if (background == null)
        background = Image.FromFile(Settings.I.DataDir + "/photo_taken/photo_taken_bg.png");
      Fondo = background;

      if (CheckBox == null)
        CheckBox = Image.FromFile(Settings.I.DataDir + "/photo_taken/check_box.png");

      // Email sending starts on or off according to settings, each time the screen is constructed.
      SendEmail = Settings.I.MailButtonEnabled;

      this.UForm = _form;
      // This order fixes the indices: ok 0, tryAgain 1, facebook 2, copies 3 to 5, backToGallery
      // 6, termsOfService 7.
      this.Rects.Add(GetLayRect("ok", new Point()));
      this.Rects.Add(GetLayRect("tryAgain", new Point()));
      this.Rects.Add(FBPos);
      this.Rects.Add(Copy1R);
      this.Rects.Add(Copy2R);
      this.Rects.Add(Copy3R);
      this.Rects.Add(GetLayRect("backToGallery", new Point()));
      this.Rects.Add(GetLayRect("termsOfService", new Point()));

      if (Settings.I.MailVersion)
      {
        MailPos = GetLayRect("email", this.AutoAdjustMail);
        MailCheckboxPos = GetLayRect("emailCheckbox", this.AutoAdjustMail);
        this.EmailTextBox = new System.Windows.Forms.TextBox();
        // AutoSize is turned off so the box can take the full height of the "email" layout
        // rectangle it is placed over.
        this.EmailTextBox.AutoSize = false;
        this.EmailTextBox.Width = MailPos.Width;
        this.EmailTextBox.Height = MailPos.Height;
        this.EmailTextBox.Location = MailPos.Location;
        // The font keeps the box's default family, with the size taken from the email entry's
        // fontSize and 12 passed as the fallback.
        this.EmailTextBox.Font = new System.Drawing.Font(this.EmailTextBox.Font.FontFamily, GetLayInt("email", "fontSize", 12));
        // The starting text colour is kept so a later valid address can clear the red error
        // colour.
        this.oriColor = this.EmailTextBox.ForeColor;
        _form.Controls.Add(this.EmailTextBox);
        // Added last, so it gets index 8, which is EMAIL.
        this.Rects.Add(MailCheckboxPos);
      }
      // The posting toggle lives on the shared form and is reset from settings whenever this
      // screen is constructed.
      _form.UploadToFacebook = Settings.I.PostToFacebook;
    }


    public override void Open()
    {
      base.Open();
      CopyCount = 1;
    }

    public override void Close()
    {
      // The box is taken off the form before CleanUp disposes it.
      if (Settings.I.MailVersion)
      {
        this.UForm.Controls.Remove(EmailTextBox);
      }
      CleanUp();
      base.Close();
    }

    public override void Draw(Graphics _g)
    {
      base.Draw(_g);
      float scale = 1f;
      int imWidth = (int)(scale * CameraControl.PHOTO_WIDTH);
      int imHeight = (int)(scale * CameraControl.PHOTO_HEIGHT);

      // A zero width or height in the layout means the photo is drawn at native camera size, not
      // stretched.
      if (this.PhotoCapturing.Width != 0 && this.PhotoCapturing.Height != 0)
      {
        _g.DrawImage(UForm.PhotoCaptured, this.PhotoCapturing.X, this.PhotoCapturing.Y, this.PhotoCapturing.Width, this.PhotoCapturing.Height);
      }
      else
      {
        _g.DrawImage(UForm.PhotoCaptured, this.PhotoCapturing.X, this.PhotoCapturing.Y, imWidth, imHeight);
      }


      if (UForm.UploadToFacebook)
      {
        _g.DrawImage(CheckBox, FBPos.X, FBPos.Y, CheckBox.Width, CheckBox.Height);
      }

      if (Settings.I.MailVersion && SendEmail)
      {

        _g.DrawImage(CheckBox, MailCheckboxPos.X, MailCheckboxPos.Y, CheckBox.Width, CheckBox.Height);
      }
      // Only one copy mark is drawn; a count outside 1 to 3 draws none.
      if (CopyCount == 1)
      {
        _g.DrawImage(CheckBox, Copy1R.X, Copy1R.Y, CheckBox.Width, CheckBox.Height);
      }
      else if (CopyCount == 2)
      {
        _g.DrawImage(CheckBox, Copy2R.X, Copy2R.Y, CheckBox.Width, CheckBox.Height);
      }
      else if (CopyCount == 3)
      {
        _g.DrawImage(CheckBox, Copy3R.X, Copy3R.Y, CheckBox.Width, CheckBox.Height);
      }
    }

    /// <summary>
    /// Depends on the MailAddress constructor throwing for null, empty or malformed input; any
    /// exception counts as invalid.
    /// </summary>
    private bool IsValidEmail(string email)
    {
      try
      {
        var addr = new System.Net.Mail.MailAddress(email);
        return true;
      }
      catch
      {
        return false;
      }
    }
    protected override void OnRectMouseDown(Point _pos, int _rect)
    {
      // Set when validation or sending fails, so the screen stays open and the user can correct
      // the address.
      bool ErrorOnAttemptOfSending = false;
      if (_rect == ScreenChoice.RECT_OK)
      {
        if (Settings.I.MailVersion && SendEmail)
        {
          try
          {
            if (IsValidEmail(this.EmailTextBox.Text))
            {
              this.EmailTextBox.ForeColor = oriColor;
              // Sending happens before PhotoSubmit. If it throws, the catch below sets the flag
              // and blocks submission.
              this.UForm.SendEmail(this.EmailTextBox.Text);
            }
            else
            {
              // Dark red text marks the rejected entry until a valid address brings back the
              // original colour.
              this.EmailTextBox.ForeColor = System.Drawing.Color.DarkRed;
              ErrorOnAttemptOfSending = true;

              MessageBox.Show("Ingrese un email válido.", "Mail inválido", MessageBoxButtons.OK);
            }
          }
          catch (Exception ex)
          {
            ErrorOnAttemptOfSending = true;
            MessageBox.Show("Hubo un problema al intentar enviar el email.\n" + ex.Message, "Error", MessageBoxButtons.OK);
          }
        }
        if (!ErrorOnAttemptOfSending)
        {
          this.UForm.PhotoSubmit(this.CopyCount);
          this.SwitchTo = Screen.Id.Done;
        }
      }
      else if (ScreenChoice.RECT_AGAIN == _rect)
      {
        this.SwitchTo = Screen.Id.Capture;
      }
      else if (ScreenChoice.RECT_CHECK_BOX == _rect)
      {
        // The toggle is stored on the form, so the value is shared beyond this screen.
        this.UForm.UploadToFacebook = !UForm.UploadToFacebook;
      }
      else if (ScreenChoice.COPY_1 == _rect)
      {
        this.CopyCount = 1;
      }
      else if (ScreenChoice.COPY_2 == _rect)
      {
        this.CopyCount = 2;
      }
      else if (ScreenChoice.COPY_3 == _rect)
      {
        this.CopyCount = 3;
      }
      else if (ScreenChoice.BACK_TO_GALLERY == _rect)
      {
        this.SwitchTo = Screen.Id.PhotoSelect;
      }
      else if (ScreenChoice.TOS_BUT == _rect)
      {
        // goToSite does nothing for an empty URL and ignores launch errors.
        Settings.I.goToSite(Settings.I.TOSUrl);
      }
      else if (ScreenChoice.EMAIL == _rect)
      {
        this.SendEmail = !SendEmail;
      }
    }
  }
}
