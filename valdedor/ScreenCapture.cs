/*
 * Runs the photo countdown screen. Open resets the timer and places the form's camera control from
 * the layout, and Close removes it. Update counts down only while the camera reports ready, asks
 * the form for one capture when the time runs out, then waits for the form's PhotoCaptured before
 * switching to the Choice screen. Draw shows the remaining time as a shrinking gradient bar, and a
 * mouse press ends the countdown at once.
 */
using System;
using System.IO;
using System.Drawing;

namespace valdedor
{
    public class ScreenCapture : Screen
    {
        protected float TimeOut;
        protected Image Gradient;
        protected float TimeToShoot;
        protected bool AlreadyTimedOut;
        protected CameraControl CameraCtrl;
        protected Rectangle GradientR;

        /// <summary>
        /// Static, so it is loaded from disk once and shared by every capture screen.
        /// </summary>
        static protected Image background = null;

        public ScreenCapture(UserForm _form)
            : base(_form, Screen.Id.Capture)
        {

            if (background == null)
            {
                background = Image.FromFile(Settings.I.DataDir + "/photo_preview" + Path.DirectorySeparatorChar + "photo_preview_bg.png");
            }

            Fondo = background;

            // Gradient is an instance field, so this check is always true here and each screen
            // loads its own copy.
            if (Gradient == null)
            {
                Gradient = Image.FromFile(Settings.I.DataDir + "/photo_preview" + Path.DirectorySeparatorChar + "timer_gradient.png");
            }

            TimeToShoot = Config.I.PhotoTime;
            AlreadyTimedOut = false;
            GradientR = GetLayRect("countdown", new Point(0, 0));
        }

        public override void Open()
        {
            base.Open();

            TimeOut = TimeToShoot;
            AlreadyTimedOut = false;
            // Clearing it lets Update tell a photo from this visit apart from one left by an
            // earlier visit.
            Form.PhotoCaptured = null;

            Form.AddCameraControl();
            CameraCtrl = Form.CameraCtrl;

            Rectangle camR = GetLayRect("cameraCtrl", new Point(0, 0));
            CameraCtrl.Location = GetLayElemPos("cameraCtrl", new Point(0, 0));
            CameraCtrl.Width = camR.Width;
            CameraCtrl.Height = camR.Height;
        }

        public override void Close()
        {
            base.Close();

            Form.RemoveCameraControl();
        }

        public override void Update(float _elapsed)
        {
            if (!AlreadyTimedOut)
            {
                if (CameraCtrl != null && CameraCtrl.IsReady())
                {
                    TimeOut = Math.Max(0, TimeOut - _elapsed);
                    if (TimeOut == 0)
                    {
                        // Set before the capture call so that the form is asked only once; from
                        // then on, Update only polls PhotoCaptured.
                        AlreadyTimedOut = true;
                        Form.CapturePhoto();
                    }
                }
            }
            else if (Form.PhotoCaptured != null)
            {
                SwitchTo = Screen.Id.Choice;
            }
        }

        public override void OnMouseDown(Point _pos)
        {
            // The capture still waits for the next Update in which the camera is ready.
            TimeOut = 0;
        }

        public override void Draw(Graphics _g)
        {
            base.Draw(_g);


            // The bar keeps its bottom part; for example, with a 200-pixel gradient, a TimeToShoot
            // of 5 and a TimeOut of 2, it draws source rows 120 to 200 at GradientR.Y + 120.
            int GradientHeight = (int)((TimeOut / TimeToShoot) * (float)Gradient.Height);

            _g.DrawImage(
                Gradient,
                new Rectangle(GradientR.X, GradientR.Y + (Gradient.Height - GradientHeight), Gradient.Width, GradientHeight),
                new Rectangle(0, Gradient.Height - GradientHeight, Gradient.Width, GradientHeight),
                GraphicsUnit.Pixel);

        }

        override protected void OnRectMouseDown(Point _pos, int _rect)
        {
            // Nothing
        }
    }
}
