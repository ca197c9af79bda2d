/*
 * Runs a borderless full-screen form that walks the user through a series of screens and turns a
 * camera frame into a finished photo. A 33 ms timer passes the elapsed seconds to the current
 * screen's Update, swaps to the screen named in its SwitchTo, and then repaints. Painting and
 * left-button mouse events go straight to that screen. A capture request hooks the camera's
 * NewComposedImage event, whose handler layers back image, camera frame and front image into a
 * preview bitmap and a full-size bitmap. PhotoSubmit and SendEmail then hand those bitmaps to
 * Main.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace valdedor {
	public class UserForm : Form {

		public UserForm(Main _main)	{
			main = _main;
			// Uploading is on by default; PhotoSubmit reads this flag.
			UploadToFacebook = true;
            shutterPlayer = new System.Media.SoundPlayer(Properties.Resources.camera);
			
			InitializeComponent();
			
			// This has to come after InitializeComponent, because the designer code sets a fixed
			// 1600x900 client size that this line replaces.
			ClientSize = new System.Drawing.Size(Settings.I.ResWidth, Settings.I.ResHeight);

			// Double buffering stops flicker, since the timer repaints the whole form about 30
			// times a second.
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);

			cameraControl = null;

			SelectedPage = 0;
			SelectedPhoto = 0;
			PhotoCaptured = null;
			PhotoCapturedFull = null;

			sync = new object();

            Location = new Point(0, 0);

			// A screen must exist before the timer starts, so the first tick has something to
			// update.
			SetMode(Screen.Id.Country);

			CreateTimer();
		}

		/// <summary>
		/// Releases the bitmaps and the current screen owned by this form. It is called from
		/// Dispose.
		/// </summary>
		public void CleanUp() {
			if (PhotoCapturedFull != null) {
				PhotoCapturedFull.Dispose();
			}

			if (PhotoCaptured != null) {
				PhotoCaptured.Dispose();
			}

			if (currentScreen != null) {
				currentScreen.Dispose();
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
			// The timer stops first, so no tick can update or switch screens while the camera is
			// being torn down.
			SafeRemoveTimer();
			RemoveCameraControl();
			base.OnClosing(e);
		}

		private void SetMode(Screen.Id _screenId) {
			// The outgoing screen is closed before its replacement is built and opened.
			if (currentScreen != null) {
				currentScreen.Close();
				currentScreen = null;
			}

			switch(_screenId) {
				case Screen.Id.Country: {
					currentScreen = new ScreenCountry(this);
					break;
				}
				case Screen.Id.PhotoSelect: {
					currentScreen = new ScreenPhotoSelect(this);
					break;
				}
				case Screen.Id.Tutorial: {
					currentScreen = new ScreenTutorial(this);
					break;
				}
				case Screen.Id.Capture: {
					currentScreen = new ScreenCapture(this);
					break;
				}
				case Screen.Id.Choice: {
					currentScreen = new ScreenChoice(this);
					break;
				}
				case Screen.Id.Done: {
					currentScreen = new ScreenDone(this);
					break;
				}
			}

			currentScreen.Open();

			// Refresh paints the new screen at once, and Invalidate queues one more paint.
			Refresh();
			Invalidate();
		}

		private void CreateTimer() {
			lastTick = Environment.TickCount;

			timer = new Timer();	
			// A 33 ms interval gives roughly 30 updates per second.
			timer.Interval = 33;
			timer.Tick += OnTimerTick;
			timer.Enabled = true;
			timer.Start();
		}

		private void SafeRemoveTimer() {
			if (timer != null) {
				timer.Enabled = false;
				timer.Stop();
				timer = null;
			}
		}

		/// <summary>
		/// Returns the seconds since the previous call and resets the reference point. For example,
		/// TickCount 10050 after 10017 gives 33 ms, which returns 0.033f. In the default unchecked
		/// context, subtracting across TickCount wraparound still yields the small positive
		/// difference.
		/// </summary>
		private float GetElapsed() {
			int curTick = Environment.TickCount;
			int dif = curTick - lastTick;
			lastTick = curTick;

			return dif * 0.001f; // In seconds
		}

		private void OnTimerTick(object sender, EventArgs e) {
			if(currentScreen != null) {
				currentScreen.Update(GetElapsed());

				// The screen requests a change by setting SwitchTo. SetMode then replaces it
				// before this tick's Refresh.
				if(currentScreen.SwitchTo != Screen.Id.None) {
					SetMode(currentScreen.SwitchTo);
				}
			}
			Refresh();
		}

		protected override void OnPaint(PaintEventArgs e) {
			if(currentScreen != null) {
				currentScreen.Draw(e.Graphics);
			}
		}

		private void OnMouseMove(object sender, MouseEventArgs e) {
		}

		private void OnMouseDown(object sender, MouseEventArgs e) {
			if (e.Button == System.Windows.Forms.MouseButtons.Left && currentScreen != null) {
				currentScreen.OnMouseDown(e.Location);
			}
		}

		private void OnMouseUp(object sender, MouseEventArgs e) {
			if (e.Button == System.Windows.Forms.MouseButtons.Left && currentScreen != null) {
				currentScreen.OnMouseUp(e.Location);
			}
		}

		private void OnMouseLeave(object sender, EventArgs e) {
		}

		protected override void WndProc(ref Message m) {
			// A message with id 20 is rewritten to id 0, so base.WndProc never handles id 20
			// itself.
			if (20 == m.Msg) {
				m.Msg = 0;
			}
			base.WndProc(ref m);
		}

		private void OnKeyDown(object sender, KeyEventArgs e) {
			switch (e.KeyCode) {
				case Keys.Escape: {
					Close();
					break;
				}
			}
		}

		/// <summary>
		/// The control is only stopped and detached, never discarded. AddCameraControl can reattach
		/// the same instance.
		/// </summary>
		public void RemoveCameraControl() {
			if (cameraControl != null) {
				cameraControl.StopCapture();
				Controls.Remove(cameraControl);
			}
		}

		public void AddCameraControl() {
			// These four overlays come from the selected photo type. OnNewComposedImage reads
			// them, so this must run before a capture.
			Back = PhotoType.Types[SelectedPhoto].Back;
			Front = PhotoType.Types[SelectedPhoto].Front;
			BackFull = PhotoType.Types[SelectedPhoto].BackFull;
			FrontFull = PhotoType.Types[SelectedPhoto].FrontFull;

			float scale = 1.0f;
			// The camera is created, initialised and configured only once. Because the field is
			// static, later calls, even from another UserForm, reuse it and only update PhotoType.
			if(cameraControl == null) {
				cameraControl = new CameraControl();
				cameraControl.Init();
				cameraControl.ConfigFilters(ref Config.I);
				cameraControl.Location = new Point(290, 210);
				// With scale 1 the control matches the preview photo size exactly.
				cameraControl.Size = new Size((int)(CameraControl.PHOTO_WIDTH * scale), (int)(CameraControl.PHOTO_HEIGHT * scale));
				cameraControl.BorderStyle = BorderStyle.None;
				cameraControl.Margin = Padding.Empty;
			}
			cameraControl.PhotoType = PhotoType.Types[SelectedPhoto];
			Controls.Add(cameraControl);
			cameraControl.StartCapture();
		}

		public CameraControl CameraCtrl {
			get {
				return cameraControl;
			}
		}

        public void SendEmail(string _to) {
            // Email always carries the full-size composition.
            main.SendMail(PhotoCapturedFull, _to);
        }

		public void PhotoSubmit(int _copyCount) {
			// Any exception ends the whole sequence with a message box. If the upload throws, for
			// example, printing and saving are skipped.
			try {
				if (UploadToFacebook == true) {
					// The upload uses the preview-size bitmap and the selected page index.
					main.UploadPhotoTo(SelectedPage, PhotoCaptured);
				}
			
				// Printing needs both the Print setting and a Yes answer to the confirmation
				// prompt.
				if (Settings.I.Print == true && MessageBox.Show("¿Está seguro que desea imprimir?", "Confirmación", MessageBoxButtons.YesNo) == DialogResult.Yes) {
					main.PrintImage(PhotoCapturedFull, _copyCount);
				}

				// The file is named after the current DateTime tick count.
				string saveFile = Path.Combine(Settings.I.SaveTo, DateTime.Now.Ticks.ToString() + ".jpg");
				PhotoCapturedFull.Save(saveFile, ImageFormat.Jpeg);
			}
			catch (Exception e) {
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK);
			}
		}

		public void CapturePhoto() {
            // SoundPlayer.Play returns at once and plays the sound in the background.
            shutterPlayer.Play();

			// Composition happens in OnNewComposedImage once the camera raises this event. A
			// handler still waiting from an earlier capture is taken off first, so it runs once.
			cameraControl.NewComposedImage -= OnNewComposedImage;
			cameraControl.NewComposedImage += OnNewComposedImage;
		
			// The count goes up when the capture is requested, not when the frame arrives.
			MetricsCollector.I.AddPhotoTaken();
		}

		/// <summary>
		/// Builds both output photos from one camera frame, then disposes that frame. Each pass
		/// draws the back image, then the frame scaled to the photo width with its aspect kept and
		/// aligned to the bottom, then the front image on top.
		/// </summary>
		protected void OnNewComposedImage(Image _image) {
            if (PhotoCaptured != null) {
                PhotoCaptured.Dispose();
                PhotoCaptured = null;
            }

            PhotoCaptured = new Bitmap(CameraControl.PHOTO_WIDTH, CameraControl.PHOTO_HEIGHT, PixelFormat.Format32bppArgb);
            using (Graphics gfx = Graphics.FromImage(PhotoCaptured)) {
                gfx.DrawImage(Back, 0, 0, CameraControl.PHOTO_WIDTH, CameraControl.PHOTO_HEIGHT);

                // For example, a 640x480 frame on an 800-wide photo gives a height of 480*800/640
                // = 600. On a 700-high photo, yPos is then 100.
                int imageHeight = (int)(CameraControl.CAPTURE_HEIGHT * ((float)CameraControl.PHOTO_WIDTH / CameraControl.CAPTURE_WIDTH));
                int yPos = CameraControl.PHOTO_HEIGHT - imageHeight;

                // Crop and RCrop are percentages of the width hidden on the left and right. With
                // 10 and 5 on 800 pixels, the clip spans x 80 to 720, and the back image shows in
                // the strips. The frame is clipped, not squeezed.
                if(Config.I.Crop != 0 || Config.I.RCrop != 0) {
                    int leftOffset = (int)(Config.I.Crop / 100.0f * CameraControl.PHOTO_WIDTH);
                    int rightOffset = (int)(Config.I.RCrop / 100.0f * CameraControl.PHOTO_WIDTH);
                    int widthCropped = CameraControl.PHOTO_WIDTH - leftOffset - rightOffset;
                    // If the two percentages add up to more than 100, the width goes negative.
                    // Clamping it to 0 means no part of the frame is drawn.
                    if (widthCropped < 0) {
                        widthCropped = 0;
                    }

                    Rectangle clipRect = new Rectangle(leftOffset, 0, widthCropped, CameraControl.PHOTO_HEIGHT);
                    gfx.SetClip(clipRect);
                    gfx.DrawImage(_image, 0, yPos, CameraControl.PHOTO_WIDTH, imageHeight);
                    gfx.ResetClip();
                }
                else {
                    gfx.DrawImage(_image, 0, yPos, CameraControl.PHOTO_WIDTH, imageHeight);
                }
                gfx.DrawImage(Front, 0, 0, CameraControl.PHOTO_WIDTH, CameraControl.PHOTO_HEIGHT);
                gfx.Flush();
            }

            // The previous full-size bitmap is released before it is replaced, so repeat captures
            // do not hold onto old images.
            if (PhotoCapturedFull != null) {
                PhotoCapturedFull.Dispose();
                PhotoCapturedFull = null;
            }

            PhotoCapturedFull = new Bitmap(CameraControl.PHOTO_WIDTH_FULL, CameraControl.PHOTO_HEIGHT_FULL, PixelFormat.Format32bppArgb);
            using (Graphics gfx = Graphics.FromImage(PhotoCapturedFull)) {
                gfx.DrawImage(BackFull, 0, 0, CameraControl.PHOTO_WIDTH_FULL, CameraControl.PHOTO_HEIGHT_FULL);

                int imageHeight = (int)(CameraControl.CAPTURE_HEIGHT * ((float)CameraControl.PHOTO_WIDTH_FULL / CameraControl.CAPTURE_WIDTH));
                int yPos = CameraControl.PHOTO_HEIGHT_FULL - imageHeight;

                if (Config.I.Crop != 0 || Config.I.RCrop != 0) {
                    int leftOffset = (int)(Config.I.Crop / 100.0f * CameraControl.PHOTO_WIDTH_FULL);
                    int rightOffset = (int)(Config.I.RCrop / 100.0f * CameraControl.PHOTO_WIDTH_FULL);
                    int widthCropped = CameraControl.PHOTO_WIDTH_FULL - leftOffset - rightOffset;
                    if (widthCropped < 0) {
                        widthCropped = 0;
                    }

                    Rectangle clipRect = new Rectangle(leftOffset, 0, widthCropped, CameraControl.PHOTO_HEIGHT_FULL);
                    gfx.SetClip(clipRect);
                    gfx.DrawImage(_image, 0, yPos, CameraControl.PHOTO_WIDTH_FULL, imageHeight);
                    gfx.ResetClip();
                }
                else {
                    gfx.DrawImage(_image, 0, yPos, CameraControl.PHOTO_WIDTH_FULL, imageHeight);
                }

                gfx.DrawImage(FrontFull, 0, 0, CameraControl.PHOTO_WIDTH_FULL, CameraControl.PHOTO_HEIGHT_FULL);
                gfx.Flush();
            }

            // The handler takes ownership of the frame. Disposal must stay last, because both
            // passes draw from it.
            _image.Dispose();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			// CleanUp runs whether disposing is true or false.
			CleanUp();
			base.Dispose(disposing);
		}

#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// UserForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1600, 900);
			this.ControlBox = false;
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserForm";
			this.Text = "UserForm";
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			this.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
			this.ResumeLayout(false);

		}
#endregion

		
		private int lastTick;
		/// <summary>
		/// Static, so one camera control is shared by every UserForm in the process.
		/// </summary>
		private static CameraControl cameraControl;
		private object sync;
		private Screen currentScreen;
		
		public int SelectedPage;
		/// <summary>
		/// An index into PhotoType.Types that picks the overlays and camera PhotoType.
		/// </summary>
		public int SelectedPhoto;

		/// <summary>
		/// Both bitmaps are owned by this form. They are disposed when replaced and in CleanUp.
		/// </summary>
		public Bitmap PhotoCaptured;
		public Bitmap PhotoCapturedFull;
		public Image Back;
		public Image Front;
		public Image BackFull;
		public Image FrontFull;

		public bool UploadToFacebook;

		private System.Windows.Forms.Timer timer;
		private Main main;
        private System.Media.SoundPlayer shutterPlayer;
        private System.ComponentModel.IContainer components;
    }
}
