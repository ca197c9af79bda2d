/*
 * Operator console of a photo booth, built as a Windows Forms window. On load it initializes
 * Settings and Config and makes sure a camera exists and is chosen. When Facebook is enabled it
 * logs in and builds one photo uploader per configured fan page. The operator can then test
 * capture, tune the chroma key filters and crop, pick printers and camera, and switch to a
 * user-mode form. Init stores the instance in the static I, and the public SendMail,
 * UploadPhotoTo, PrintImage and LogAdd hang off it. Closing stops capture and, with Facebook on,
 * waits in a modal dialog for pending uploads before shutting the uploaders down.
 */
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Mail;
using System.Net;
using System.IO;
using System;
using Facebook;


namespace valdedor
{
	public class Main : System.Windows.Forms.Form
	{

		protected Social social;
		/// <summary>
		/// One uploader per fan page, in Settings fan-page order; stays null until
		/// OnFacebookWaitShow runs, which is why UploadPhotoTo and OnClosing test it.
		/// </summary>
		protected FacebookPhotoUpload[] photoUpload;
		protected FacebookDataWait facebookWaitDlg;
		/// <summary>
		/// Login result whose access token every uploader receives.
		/// </summary>
		protected FacebookOAuthResult facebookResult;
		/// <summary>
		/// User-mode form while it is open, null otherwise; OnInitCaptureClick refuses to toggle
		/// capture while it is set.
		/// </summary>
		protected UserForm form;
		/// <summary>
		/// Config printer index read by PrintImage for both the printer lookup and PhotoPrinter.
		/// </summary>
		protected int nextPrinter;
		/// <summary>
		/// Lets EnsureCameraInit do the camera Init and filter binding only once; it becomes true
		/// even when capture could not be started.
		/// </summary>
		protected bool cameraInitialized = false;
		public static Main I;

		/// <summary>
		/// Set while the exit upload wait dialog is created; OnClosing cancels any close request
		/// that arrives while it is non-null.
		/// </summary>
		protected FacebookUploadWait exitWaitDlg = null;

		/// <summary>
		/// Created in Init and reused by every SendMail, then disposed through CleanUp.
		/// </summary>
		private SmtpClient smtpClient;
		private IContainer components;

		private SplitContainer mainSplit;
        private NumericUpDown PrintScale;
        private ChromaKeyNewControl chromaKeyCtrl;
        private Label labelPrintScale;
        private SplitContainer cameraLogSplit;
        private CameraControl cameraControl;
        private ListBox LogList;
        private Button SelectPrinter2;
        private Button takePhotoBtn;
        private Label labelConfig;
        private Button initCaptureBtn;
        private Label labelMode;
        private Button NextPhoto;
        private Label labelCameraTest;
        private Button SelectCamera;
        private Button SelectPrinter;
        private Button UserMode;
        private ChromaKeySpillSuppressionControl chromaKeySpillSupCtrl;
		private Button btnChromaConfigSave;
		private Button btnLoadChromaConfig;
		private Button btnConfigCamera;
		private Label labelRCrop;
		private NumericUpDown ChromaRCrop;
		private Label labelCrop;
		private NumericUpDown ChromaCrop;

		public Main()
		{
			InitializeComponent();
			// Collapsing the disabled Panel2 lets Panel1, which holds every control, fill the
			// form.
			mainSplit.Panel2Collapsed = true;
		}

		/// <summary>
		/// On the first call it initializes the camera and, if the camera can start and is idle,
		/// starts capture, binds both chroma panels to the camera's filters and loads Config into
		/// them. Later calls only restart capture.
		/// </summary>
		public void EnsureCameraInit()
		{
			if (!cameraInitialized)
			{
				cameraControl.Init();
				if (cameraControl.CanStartStop && !cameraControl.IsCapturing)
				{
					cameraControl.StartCapture();

					chromaKeyCtrl.SetFilter(cameraControl.m_chromaKeyFilter);
					chromaKeySpillSupCtrl.SetFilter(cameraControl.m_chromaSpillFilter);
					UpdateChromaControls();
				}

				cameraInitialized = true;
			}
			else
			{
				cameraControl.StartCapture();
			}
		}

		/// <summary>
		/// Builds one PhotoType for each index 0 to NumPhotos-1; the instances are not kept here,
		/// so any lasting effect comes from the PhotoType constructor.
		/// </summary>
		protected void InitPhotos()
		{
			for (int i = 0; i < Settings.I.NumPhotos; i++)
			{
				PhotoType type = new PhotoType(i);
			}
		}
		/// <summary>
		/// Called from Dispose; the null check covers a form closed before Init reached the SMTP
		/// client.
		/// </summary>
		public void CleanUp()
		{
			if (smtpClient != null)
			{
				smtpClient.Dispose();
			}
		}

		public void Init()
		{
			I = this;
			form = null;
			exitWaitDlg = null;
			Settings.Init();
			Config.Init();
			// The manager is constructed before CheckCameraAvailable reads CameraManager.I.
			CameraManager manager = new CameraManager();

            if (!CheckCameraAvailable())
            {
                // The form has already been asked to close, so the log file, SMTP client and print
                // scale are left unset.
                return;
            }

			InitPhotos();

			// The ddMMyyHHmmss pattern yields twelve digits, so each launch in a different second
			// writes its own log file.
			Log.LogFile = Path.Combine(Config.I.Folder, string.Format("log_{0:ddMMyyHHmmss}.txt", DateTime.Now));

			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			smtpClient = new SmtpClient();
			// Assigning Value fires OnPrintScaleChange, which writes the same value back and saves
			// Config; a value outside 1..200 makes NumericUpDown throw.
			PrintScale.Value = Config.I.PrintScale;
		}

		public ChromaKeyNewControl ChromaKeyCtrl()
		{
			return chromaKeyCtrl;
		}

		/// <summary>
		/// Uses string.CompareTo, a culture-sensitive and case-sensitive comparison, against every
		/// installed printer name.
		/// </summary>
		protected bool IsPrinterInstalled( string _printerName )
		{
			foreach (string printer in PrinterSettings.InstalledPrinters)
			{
				if (printer.CompareTo(_printerName) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false after requesting a close when no camera exists or the operator cancels the
		/// selection. A missing or unknown configured camera opens the selection dialog, and the
		/// choice is saved to Config.
		/// </summary>
		protected bool CheckCameraAvailable()
		{
			bool selectCam = false;

			if (CameraManager.I.Cameras.Count == 0)
			{
				MessageBox.Show("No hay camaras instaladas", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Close();
				return false;
			}

			if (Config.I.Camera == null)
			{
				selectCam = true;
			}
			else
			{
				if (CameraManager.I.GetByName(Config.I.Camera) == null)
				{
					selectCam = true;
				}
			}

			if (selectCam)
			{
				CameraSelectDlg dlg = new CameraSelectDlg();
				dlg.ShowDialog();
				if (dlg.SelectedCamera == null)
				{
					MessageBox.Show("Debe seleccionar una camara para usar el progama", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					Close();
					return false;
				}
				else
				{
					Config.I.Camera = dlg.SelectedCamera;
					Config.I.Save();
				}
			}
			return true;
		}

		private void OnLoad(object sender, EventArgs e)
		{
			Show();
			Init();
			// Init closes the console when there is no camera or none is chosen; the start ends
			// there.
			if (IsDisposed)
			{
				return;
			}

			// This can also close the form, yet the PhotoType check below still runs.
			ConnectToFacebook();


            // A null type list means resources failed to load; only a message is shown and the
            // form stays open.
            if (PhotoType.Types == null)
            {
                MessageBox.Show("Ha habido un problema cargando los recursos.\nVerifique que la carpeta de datos esté presente y bien configurada, por defecto se utiliza la carpeta \"data\".\nPuede cambiarla cambiando el atributo \"dataDir\" en el archivo de configuración ( settings.xml ).", "Error Crítico", MessageBoxButtons.OK);
                return;
            }
		}

		/// <summary>
		/// Does nothing unless UseFacebook is set. After a successful login the wait dialog's Shown
		/// handler builds the uploaders, and ShowDialog blocks until that handler closes it.
		/// </summary>
		public void ConnectToFacebook()
		{
			if (Settings.I.UseFacebook)
			{
				FacebookLoginForm formFace = new FacebookLoginForm();
				if (formFace.ShowDialog() == DialogResult.OK)
				{
					facebookResult = formFace.result;
					facebookWaitDlg = new FacebookDataWait();
					facebookWaitDlg.Shown += new EventHandler(OnFacebookWaitShow);
					facebookWaitDlg.ShowDialog();
				}
				else
				{
					MessageBox.Show("Debe conectase a facebook para usar la aplicacion", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					Close();
				}
			}
		}

		/// <summary>
		/// Mono ignores Close on a form that a modal dialog keeps disabled, so the close is posted
		/// to run once the wait dialog is gone.
		/// </summary>
		private void CloseMe()
		{
			BeginInvoke(new MethodInvoker(Close));
		}

		/// <summary>
		/// Runs on the UI thread once the wait dialog is visible, so every Initialize call blocks
		/// with the dialog on screen. A failing page requests a close but the loop still
		/// initializes the remaining pages. Closing the dialog at the end lets ConnectToFacebook
		/// return.
		/// </summary>
		private void OnFacebookWaitShow(object sender, EventArgs e)
		{
			photoUpload = new FacebookPhotoUpload[Settings.I.FanPageCount];
			for (int i = 0; i < Settings.I.FanPageCount; ++i)
			{
				photoUpload[i] = new FacebookPhotoUpload(facebookResult.AccessToken, Settings.I.GetFanPage(i), Settings.I.GetFanPageAlbumName(i), "page_" + i + "_");
				FacebookPhotoUpload.Result initResult = photoUpload[i].Initialize();

				if (initResult == FacebookPhotoUpload.Result.NoFanPageAdmin)
				{
					MessageBox.Show("Error el usuario no es administrador de la fanpage " + Settings.I.GetFanPage(i), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					CloseMe();
				}
				else if (initResult == FacebookPhotoUpload.Result.Error)
				{
					MessageBox.Show("Error inicializando el sistema de upload a facebook", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					CloseMe();
				}
			}
			facebookWaitDlg.Close();
		}

		public CameraControl CamControl()
		{
			return cameraControl;
		}

		private void OnInitCaptureClick(object sender, EventArgs e)
		{
			if (form != null)
			{
				MessageBox.Show("Salga del modo usuario para iniciar la captura", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Cameras that cannot start and stop ignore the button; its text always names the next
			// action.
			if (cameraControl.CanStartStop)
			{
				if (cameraControl.IsCapturing)
				{
					cameraControl.StopCapture();
					initCaptureBtn.Text = "Iniciar Captura";
				}
				else
				{
					EnsureCameraInit();

					initCaptureBtn.Text = "Detener Captura";
				}
			}
		}

		private void OnTakePhotoClick(object sender, EventArgs e)
		{
			// A click made before the next frame leaves one handler, not one per click.
			cameraControl.NewComposedImage -= new Action<System.Drawing.Image>(OnTakePhoto);
			cameraControl.NewComposedImage += new Action<System.Drawing.Image>(OnTakePhoto);
		}

		/// <summary>
		/// The frame argument is not used; a fresh PHOTO_WIDTH by PHOTO_HEIGHT composition is saved
		/// to 1.png in the working directory, replacing the previous file.
		/// </summary>
		private void OnTakePhoto(System.Drawing.Image _image)
		{
			using (Bitmap composed = cameraControl.createScreenComposed (CameraControl.PHOTO_WIDTH, CameraControl.PHOTO_HEIGHT))
				composed.Save ("./1.png");
		}

		public void SendMail(Bitmap _image, string _to)
		{
			// The shared client is reconfigured from Settings on every call, so edited SMTP
			// settings apply to the next mail.
			smtpClient.Host = Settings.I.SmtpHost;
			smtpClient.Port = Settings.I.SmtpPort;
			smtpClient.EnableSsl = Settings.I.SmtpSSL;
			smtpClient.Credentials = new NetworkCredential(Settings.I.SmtpUser, Settings.I.SmtpPassword);

			MailMessage mail = new MailMessage();
			// A malformed address makes MailAddress throw here, before anything is sent.
			mail.To.Add(new MailAddress(_to));
			mail.From = new MailAddress(Settings.I.SmtpFrom);
			mail.Subject = Settings.I.SmtpSubject;
			mail.Body = Settings.I.SmtpBody;

			if (Settings.I.AttachPhoto)
			{
				System.Drawing.Imaging.Encoder qualityEncoder = System.Drawing.Imaging.Encoder.Quality;
				System.Drawing.Imaging.EncoderParameter qualityEncoderParameter = new System.Drawing.Imaging.EncoderParameter(qualityEncoder, 90L);

				System.Drawing.Imaging.EncoderParameters encoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
				encoderParameters.Param[0] = qualityEncoderParameter;

				System.Drawing.Imaging.ImageCodecInfo jpgEncoder = GetEncoder(System.Drawing.Imaging.ImageFormat.Jpeg);

				MemoryStream stream = new MemoryStream();
				_image.Save(stream, jpgEncoder, encoderParameters);

				// Rewinding is required because Save leaves the stream at its end, and the
				// attachment would otherwise read nothing.
				stream.Position = 0;

				Attachment attach = new Attachment(stream, "foto.jpg");
				mail.Attachments.Add(attach);
			}



			// Send is synchronous; if it throws, AddMail is skipped, so only mails the server
			// accepted are counted.
			smtpClient.Send(mail);
			// Disposing the message also disposes its attachment and the attachment's stream.
			mail.Dispose();
			MetricsCollector.I.AddMail(_to);
		}

		/// <summary>
		/// Matches each codec's FormatID with the format's Guid and returns null when none matches.
		/// </summary>
		protected System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
		{
			System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
			foreach (System.Drawing.Imaging.ImageCodecInfo codec in codecs)
			{
				if (codec.FormatID == format.Guid)
				{
					return codec;
				}
			}
			return null;
		}

		/// <summary>
		/// With a split screen only fan pages whose split index equals _page receive the photo;
		/// otherwise every page does. With splits 0, 1, 0 and _page 0, uploaders 0 and 2 get it.
		/// Each gets its own clone, so the caller keeps _image.
		/// </summary>
		public void UploadPhotoTo(int _page, Bitmap _image)
		{
			if (photoUpload == null)
			{
				return;
			}

			for (int i = 0; i < Settings.I.FanPageCount; ++i)
			{
				if ((Settings.I.ScreenSplited && _page == Settings.I.GetFanPageSplit(i)) || !Settings.I.ScreenSplited)
				{
					Log.Print("enviando foto al uploader. página id " + Settings.I.GetFanPage(i) + " de nombre " + Settings.I.GetFanPageAlbumName(i) );
					photoUpload[i].UploadPhoto((Bitmap)_image.Clone());
				}
			}
		}

		/// <summary>
		/// An empty configured printer falls back to the first installed one and saves it; with no
		/// printers installed, nothing is printed and no error is shown.
		/// </summary>
		public void PrintImage(Bitmap _image, int _copyCount)
		{
			ConfigPrinter cp = Config.I.GetConfigPrinter(nextPrinter);
			if (cp.Printer == null || cp.Printer.Length == 0)
			{
				if (PrinterSettings.InstalledPrinters != null && PrinterSettings.InstalledPrinters.Count > 0)
				{
					cp.Printer = PrinterSettings.InstalledPrinters[0];
					Config.I.Save();
				}
			}

			if (cp.Printer != null && cp.Printer.Length > 0)
			{
				PrinterSettings pSettings = new PrinterSettings();
				pSettings.PrinterName = cp.Printer;

				PhotoPrinter printer = new PhotoPrinter(pSettings, _image, nextPrinter, _copyCount);
				printer.Print();
			}
		}

		/// <summary>
		/// Stops capture first. When any uploader still has work, every uploader is asked to shut
		/// down and a modal dialog lists the unfinished ones. After that the form is disabled and
		/// each uploader is shut down.
		/// </summary>
		private void OnClosing(object sender, FormClosingEventArgs e)
		{
			if (cameraControl.IsCapturing)
			{
				cameraControl.StopCapture();
			}

			if( exitWaitDlg != null ){
				e.Cancel = true;
			}

			if (photoUpload != null){

				if (Settings.I.UseFacebook)
				{

					bool needUploadComplete = false;
					for (int i = 0; i < Settings.I.FanPageCount; ++i)
					{
						if (!photoUpload[i].CanShutDown)
						{
							needUploadComplete = true;
						}
					}

					if (needUploadComplete)
					{
						List<FacebookPhotoUpload> upList = new List<FacebookPhotoUpload>();
						for (int i = 0; i < Settings.I.FanPageCount; ++i)
						{
							if (!photoUpload[i].CanShutDown)
							{
								upList.Add(photoUpload[i]);
							}
							photoUpload[i].RequestShutdown();
						}

						if (upList.Count > 0)
						{
							exitWaitDlg = new FacebookUploadWait(upList);
							exitWaitDlg.ShowDialog();
						}
					}


					//Envia señal de terminar el uploader
					Enabled = false;

					if (Settings.I.FanPageCount > 0)
					{
						for (int i = 0; i < Settings.I.FanPageCount; ++i)
						{
							photoUpload[i].Shutdown();
						}
					}
				}
			}
		}

		private void OnCalibrated(object obj)
		{

		}

		private void NextPhoto_Click(object sender, EventArgs e)
		{
			// Cycles through the type list and wraps: with three types, index 2 gives (2+1)%3 = 0.
			// A type absent from the list yields IndexOf -1, so the first type is chosen.
			cameraControl.PhotoType = PhotoType.Types[(PhotoType.Types.IndexOf(cameraControl.PhotoType) + 1) % PhotoType.Types.Count];
		}

		/// <summary>
		/// Blocked while capturing; the new camera is saved to Config but not applied to the
		/// running control here.
		/// </summary>
		private void SelectCamera_Click(object sender, EventArgs e)
		{
			if( cameraControl.IsCapturing ){
				MessageBox.Show("Detenga la captura primero", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			CameraSelectDlg dlg = new CameraSelectDlg();
			dlg.ShowDialog();

			if (dlg.SelectedCamera != null)
			{
				Config.I.Camera = dlg.SelectedCamera;
				Config.I.Save();
			}
		}

		/// <summary>
		/// Stops capture before the user form appears; OnUserFormClosed clears form and shows this
		/// console again.
		/// </summary>
		private void ShowUserMode()
		{

			if (cameraControl.IsCapturing)
			{
				cameraControl.StopCapture();
				initCaptureBtn.Text = "Iniciar Captura";
			}

			form = new UserForm(this);
			form.StartPosition = FormStartPosition.CenterScreen;
			form.FormClosed += new FormClosedEventHandler(OnUserFormClosed);
			form.Show();
			Hide();
		}

		private void UserMode_Click(object sender, EventArgs e)
		{
			ShowUserMode();
		}

		private void OnUserFormClosed(object sender, FormClosedEventArgs e)
		{
			form = null;
			Show();
		}

		private void SelectPrinter_Click(object sender, EventArgs e)
		{
			PrinterSelectDlg dlg = new PrinterSelectDlg(0);
			dlg.ShowDialog();
		}

        private void SelectPrinter2_Click(object sender, EventArgs e)
        {
			PrinterSelectDlg dlg = new PrinterSelectDlg(1);
		   dlg.ShowDialog();
        }

        public void LogAdd(string _str)
        {
            // Calls from other threads are posted to the UI thread, and the list is updated there.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(LogAdd), _str);
                return;
            }

            LogList.Items.Add(_str);
            // Auto-scroll follows only when the view was at the bottom. With a 166-pixel client
            // and 13-pixel items, 12 are visible; with 20 items after the add, TopIndex 7 moves to
            // 9.
            int visibleItems = LogList.ClientSize.Height / LogList.ItemHeight;
            if (LogList.TopIndex == LogList.Items.Count - visibleItems - 1)
            {
                LogList.TopIndex = LogList.Items.Count - visibleItems + 1;
            }
        }

        private void OnPrintScaleChange(object sender, EventArgs e)
        {
            // Every change is saved to disk at once.
            Config.I.PrintScale = (int)PrintScale.Value;
            Config.I.Save();
        }

        private void cameraControl_Load(object sender, EventArgs e)
        {

        }

		private void btnChromaConfigSave_Click(object sender, EventArgs e)
		{
			SaveConfigDlg dlg = new SaveConfigDlg();
			dlg.StartPosition = FormStartPosition.CenterParent;
			dlg.ShowDialog();
		}

		/// <summary>
		/// Pushes Config into the camera filters, refreshes both filter panels and sets the crop
		/// boxes. Those assignments fire the crop ValueChanged handlers, and values above 50 throw.
		/// </summary>
		void UpdateChromaControls()
		{
			cameraControl.ConfigFilters(ref Config.I);
			chromaKeyCtrl.UpdateControls();
			chromaKeySpillSupCtrl.UpdateControls();
			ChromaCrop.Value = Config.I.Crop;
			ChromaRCrop.Value = Config.I.RCrop;
		}

		private void btnLoadChromaConfig_Click(object sender, EventArgs e)
		{
			LoadConfigDlg load = new LoadConfigDlg();
			load.StartPosition = FormStartPosition.CenterParent;
			// The controls are refreshed only when loading returns OK.
			if (DialogResult.OK == load.ShowDialog())
			{
				UpdateChromaControls();
			}
		}

		private void btnConfigCamera_Click(object sender, EventArgs e)
		{
			cameraControl.ShowConfig();
		}

		private void ChromaCrop_ValueChanged(object sender, EventArgs e)
		{
			// Updates the camera and Config in memory; unlike OnPrintScaleChange, nothing is saved
			// here.
			Config.I.Crop = cameraControl.Crop = (int)ChromaCrop.Value;
		}

		private void ChromaRCrop_ValueChanged(object sender, EventArgs e)
		{
			Config.I.RCrop = cameraControl.RCrop = (int)ChromaRCrop.Value;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose ();
			}
			CleanUp ();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout: the camera preview sits above the log list on the left, operator
		/// controls occupy the right column, and the crop boxes are limited to 0..50 and print
		/// scale to 1..200.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainSplit = new System.Windows.Forms.SplitContainer();
			this.labelRCrop = new System.Windows.Forms.Label();
			this.ChromaRCrop = new System.Windows.Forms.NumericUpDown();
			this.labelCrop = new System.Windows.Forms.Label();
			this.ChromaCrop = new System.Windows.Forms.NumericUpDown();
			this.btnConfigCamera = new System.Windows.Forms.Button();
			this.btnLoadChromaConfig = new System.Windows.Forms.Button();
			this.chromaKeyCtrl = new valdedor.ChromaKeyNewControl();
			this.btnChromaConfigSave = new System.Windows.Forms.Button();
			this.chromaKeySpillSupCtrl = new valdedor.ChromaKeySpillSuppressionControl();
			this.PrintScale = new System.Windows.Forms.NumericUpDown();
			this.labelPrintScale = new System.Windows.Forms.Label();
			this.cameraLogSplit = new System.Windows.Forms.SplitContainer();
			this.cameraControl = new valdedor.CameraControl();
			this.LogList = new System.Windows.Forms.ListBox();
			this.SelectPrinter2 = new System.Windows.Forms.Button();
			this.takePhotoBtn = new System.Windows.Forms.Button();
			this.labelConfig = new System.Windows.Forms.Label();
			this.initCaptureBtn = new System.Windows.Forms.Button();
			this.labelMode = new System.Windows.Forms.Label();
			this.NextPhoto = new System.Windows.Forms.Button();
			this.labelCameraTest = new System.Windows.Forms.Label();
			this.SelectCamera = new System.Windows.Forms.Button();
			this.SelectPrinter = new System.Windows.Forms.Button();
			this.UserMode = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mainSplit)).BeginInit();
			this.mainSplit.Panel1.SuspendLayout();
			this.mainSplit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ChromaRCrop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ChromaCrop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PrintScale)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cameraLogSplit)).BeginInit();
			this.cameraLogSplit.Panel1.SuspendLayout();
			this.cameraLogSplit.Panel2.SuspendLayout();
			this.cameraLogSplit.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainSplit
			// 
			this.mainSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.mainSplit.IsSplitterFixed = true;
			this.mainSplit.Location = new System.Drawing.Point(0, 0);
			this.mainSplit.Name = "mainSplit";
			this.mainSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// mainSplit.Panel1
			// 
			this.mainSplit.Panel1.Controls.Add(this.labelRCrop);
			this.mainSplit.Panel1.Controls.Add(this.ChromaRCrop);
			this.mainSplit.Panel1.Controls.Add(this.labelCrop);
			this.mainSplit.Panel1.Controls.Add(this.ChromaCrop);
			this.mainSplit.Panel1.Controls.Add(this.btnConfigCamera);
			this.mainSplit.Panel1.Controls.Add(this.btnLoadChromaConfig);
			this.mainSplit.Panel1.Controls.Add(this.chromaKeyCtrl);
			this.mainSplit.Panel1.Controls.Add(this.btnChromaConfigSave);
			this.mainSplit.Panel1.Controls.Add(this.chromaKeySpillSupCtrl);
			this.mainSplit.Panel1.Controls.Add(this.PrintScale);
			this.mainSplit.Panel1.Controls.Add(this.labelPrintScale);
			this.mainSplit.Panel1.Controls.Add(this.cameraLogSplit);
			this.mainSplit.Panel1.Controls.Add(this.SelectPrinter2);
			this.mainSplit.Panel1.Controls.Add(this.takePhotoBtn);
			this.mainSplit.Panel1.Controls.Add(this.labelConfig);
			this.mainSplit.Panel1.Controls.Add(this.initCaptureBtn);
			this.mainSplit.Panel1.Controls.Add(this.labelMode);
			this.mainSplit.Panel1.Controls.Add(this.NextPhoto);
			this.mainSplit.Panel1.Controls.Add(this.labelCameraTest);
			this.mainSplit.Panel1.Controls.Add(this.SelectCamera);
			this.mainSplit.Panel1.Controls.Add(this.SelectPrinter);
			this.mainSplit.Panel1.Controls.Add(this.UserMode);
			// 
			// mainSplit.Panel2
			// 
			this.mainSplit.Panel2.Enabled = false;
			this.mainSplit.Size = new System.Drawing.Size(1082, 796);
			this.mainSplit.SplitterDistance = 770;
			this.mainSplit.SplitterWidth = 1;
			this.mainSplit.TabIndex = 0;
			// 
			// labelRCrop
			// 
			this.labelRCrop.AutoSize = true;
			this.labelRCrop.Location = new System.Drawing.Point(937, 183);
			this.labelRCrop.Name = "labelRCrop";
			this.labelRCrop.Size = new System.Drawing.Size(40, 13);
			this.labelRCrop.TabIndex = 21;
			this.labelRCrop.Text = "RCrop:";
			// 
			// ChromaRCrop
			// 
			this.ChromaRCrop.Location = new System.Drawing.Point(998, 183);
			this.ChromaRCrop.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.ChromaRCrop.Name = "ChromaRCrop";
			this.ChromaRCrop.Size = new System.Drawing.Size(54, 20);
			this.ChromaRCrop.TabIndex = 20;
			this.ChromaRCrop.ValueChanged += new System.EventHandler(this.ChromaRCrop_ValueChanged);
			// 
			// labelCrop
			// 
			this.labelCrop.AutoSize = true;
			this.labelCrop.Location = new System.Drawing.Point(937, 159);
			this.labelCrop.Name = "labelCrop";
			this.labelCrop.Size = new System.Drawing.Size(32, 13);
			this.labelCrop.TabIndex = 19;
			this.labelCrop.Text = "Crop:";
			// 
			// ChromaCrop
			// 
			this.ChromaCrop.Location = new System.Drawing.Point(998, 159);
			this.ChromaCrop.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.ChromaCrop.Name = "ChromaCrop";
			this.ChromaCrop.Size = new System.Drawing.Size(54, 20);
			this.ChromaCrop.TabIndex = 18;
			this.ChromaCrop.ValueChanged += new System.EventHandler(this.ChromaCrop_ValueChanged);
			// 
			// btnConfigCamera
			// 
			this.btnConfigCamera.Location = new System.Drawing.Point(1004, 94);
			this.btnConfigCamera.Name = "btnConfigCamera";
			this.btnConfigCamera.Size = new System.Drawing.Size(75, 35);
			this.btnConfigCamera.TabIndex = 17;
			this.btnConfigCamera.Text = "Configurar Cámara";
			this.btnConfigCamera.UseVisualStyleBackColor = true;
			this.btnConfigCamera.Click += new System.EventHandler(this.btnConfigCamera_Click);
			// 
			// btnLoadChromaConfig
			// 
			this.btnLoadChromaConfig.Location = new System.Drawing.Point(931, 295);
			this.btnLoadChromaConfig.Name = "btnLoadChromaConfig";
			this.btnLoadChromaConfig.Size = new System.Drawing.Size(147, 23);
			this.btnLoadChromaConfig.TabIndex = 16;
			this.btnLoadChromaConfig.Text = "Cargar Chroma Config";
			this.btnLoadChromaConfig.UseVisualStyleBackColor = true;
			this.btnLoadChromaConfig.Click += new System.EventHandler(this.btnLoadChromaConfig_Click);
			// 
			// chromaKeyCtrl
			// 
			this.chromaKeyCtrl.Active = false;
			this.chromaKeyCtrl.AutoSize = true;
			this.chromaKeyCtrl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.chromaKeyCtrl.Location = new System.Drawing.Point(908, 339);
			this.chromaKeyCtrl.Name = "chromaKeyCtrl";
			this.chromaKeyCtrl.Size = new System.Drawing.Size(174, 57);
			this.chromaKeyCtrl.TabIndex = 13;
			// 
			// btnChromaConfigSave
			// 
			this.btnChromaConfigSave.Location = new System.Drawing.Point(931, 275);
			this.btnChromaConfigSave.Name = "btnChromaConfigSave";
			this.btnChromaConfigSave.Size = new System.Drawing.Size(147, 20);
			this.btnChromaConfigSave.TabIndex = 15;
			this.btnChromaConfigSave.Text = "Guardar Chroma Config";
			this.btnChromaConfigSave.UseVisualStyleBackColor = true;
			this.btnChromaConfigSave.Click += new System.EventHandler(this.btnChromaConfigSave_Click);
			// 
			// chromaKeySpillSupCtrl
			// 
			this.chromaKeySpillSupCtrl.Active = false;
			this.chromaKeySpillSupCtrl.AutoSize = true;
			this.chromaKeySpillSupCtrl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.chromaKeySpillSupCtrl.Location = new System.Drawing.Point(910, 392);
			this.chromaKeySpillSupCtrl.Name = "chromaKeySpillSupCtrl";
			this.chromaKeySpillSupCtrl.Size = new System.Drawing.Size(171, 57);
			this.chromaKeySpillSupCtrl.TabIndex = 14;
			// 
			// PrintScale
			// 
			this.PrintScale.Location = new System.Drawing.Point(998, 135);
			this.PrintScale.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
			this.PrintScale.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.PrintScale.Name = "PrintScale";
			this.PrintScale.Size = new System.Drawing.Size(54, 20);
			this.PrintScale.TabIndex = 12;
			this.PrintScale.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.PrintScale.ValueChanged += new System.EventHandler(this.OnPrintScaleChange);
			// 
			// labelPrintScale
			// 
			this.labelPrintScale.AutoSize = true;
			this.labelPrintScale.Location = new System.Drawing.Point(937, 137);
			this.labelPrintScale.Name = "labelPrintScale";
			this.labelPrintScale.Size = new System.Drawing.Size(61, 13);
			this.labelPrintScale.TabIndex = 11;
			this.labelPrintScale.Text = "Print Scale:";
			// 
			// cameraLogSplit
			// 
			this.cameraLogSplit.Dock = System.Windows.Forms.DockStyle.Left;
			this.cameraLogSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.cameraLogSplit.IsSplitterFixed = true;
			this.cameraLogSplit.Location = new System.Drawing.Point(0, 0);
			this.cameraLogSplit.Margin = new System.Windows.Forms.Padding(0);
			this.cameraLogSplit.Name = "cameraLogSplit";
			this.cameraLogSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// cameraLogSplit.Panel1
			// 
			this.cameraLogSplit.Panel1.Controls.Add(this.cameraControl);
			// 
			// cameraLogSplit.Panel2
			// 
			this.cameraLogSplit.Panel2.Controls.Add(this.LogList);
			this.cameraLogSplit.Size = new System.Drawing.Size(900, 770);
			this.cameraLogSplit.SplitterDistance = 600;
			this.cameraLogSplit.TabIndex = 1;
			// 
			// cameraControl
			// 
			this.cameraControl.BackColor = System.Drawing.Color.Transparent;
			this.cameraControl.Location = new System.Drawing.Point(0, 0);
			this.cameraControl.Margin = new System.Windows.Forms.Padding(0);
			this.cameraControl.Name = "cameraControl";
			this.cameraControl.PhotoType = null;
			this.cameraControl.Size = new System.Drawing.Size(900, 600);
			this.cameraControl.TabIndex = 0;
			this.cameraControl.Calibrated += new System.Action<object>(this.OnCalibrated);
			this.cameraControl.Load += new System.EventHandler(this.cameraControl_Load);
			// 
			// LogList
			// 
			this.LogList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LogList.FormattingEnabled = true;
			this.LogList.Location = new System.Drawing.Point(0, 0);
			this.LogList.Name = "LogList";
			this.LogList.ScrollAlwaysVisible = true;
			this.LogList.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.LogList.Size = new System.Drawing.Size(900, 166);
			this.LogList.TabIndex = 0;
			// 
			// SelectPrinter2
			// 
			this.SelectPrinter2.Location = new System.Drawing.Point(1004, 55);
			this.SelectPrinter2.Name = "SelectPrinter2";
			this.SelectPrinter2.Size = new System.Drawing.Size(74, 37);
			this.SelectPrinter2.TabIndex = 10;
			this.SelectPrinter2.Text = "Configurar Impresora 2";
			this.SelectPrinter2.UseVisualStyleBackColor = true;
			this.SelectPrinter2.Click += new System.EventHandler(this.SelectPrinter2_Click);
			// 
			// takePhotoBtn
			// 
			this.takePhotoBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.takePhotoBtn.Location = new System.Drawing.Point(931, 250);
			this.takePhotoBtn.Name = "takePhotoBtn";
			this.takePhotoBtn.Size = new System.Drawing.Size(73, 24);
			this.takePhotoBtn.TabIndex = 1;
			this.takePhotoBtn.Text = "Tomar foto";
			this.takePhotoBtn.UseVisualStyleBackColor = true;
			this.takePhotoBtn.Click += new System.EventHandler(this.OnTakePhotoClick);
			// 
			// labelConfig
			// 
			this.labelConfig.AutoSize = true;
			this.labelConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelConfig.Location = new System.Drawing.Point(966, 39);
			this.labelConfig.Name = "labelConfig";
			this.labelConfig.Size = new System.Drawing.Size(85, 13);
			this.labelConfig.TabIndex = 9;
			this.labelConfig.Text = "Configuracion";
			// 
			// initCaptureBtn
			// 
			this.initCaptureBtn.Location = new System.Drawing.Point(931, 225);
			this.initCaptureBtn.Name = "initCaptureBtn";
			this.initCaptureBtn.Size = new System.Drawing.Size(148, 23);
			this.initCaptureBtn.TabIndex = 0;
			this.initCaptureBtn.Text = "Iniciar Captura";
			this.initCaptureBtn.UseVisualStyleBackColor = true;
			this.initCaptureBtn.Click += new System.EventHandler(this.OnInitCaptureClick);
			// 
			// labelMode
			// 
			this.labelMode.AutoSize = true;
			this.labelMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelMode.Location = new System.Drawing.Point(986, 0);
			this.labelMode.Name = "labelMode";
			this.labelMode.Size = new System.Drawing.Size(38, 13);
			this.labelMode.TabIndex = 8;
			this.labelMode.Text = "Modo";
			// 
			// NextPhoto
			// 
			this.NextPhoto.Location = new System.Drawing.Point(1005, 250);
			this.NextPhoto.Name = "NextPhoto";
			this.NextPhoto.Size = new System.Drawing.Size(74, 24);
			this.NextPhoto.TabIndex = 3;
			this.NextPhoto.Text = "Sig Foto";
			this.NextPhoto.UseVisualStyleBackColor = true;
			this.NextPhoto.Click += new System.EventHandler(this.NextPhoto_Click);
			// 
			// labelCameraTest
			// 
			this.labelCameraTest.AutoSize = true;
			this.labelCameraTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelCameraTest.Location = new System.Drawing.Point(959, 209);
			this.labelCameraTest.Name = "labelCameraTest";
			this.labelCameraTest.Size = new System.Drawing.Size(93, 13);
			this.labelCameraTest.TabIndex = 7;
			this.labelCameraTest.Text = "Prueba Camara";
			// 
			// SelectCamera
			// 
			this.SelectCamera.Location = new System.Drawing.Point(931, 94);
			this.SelectCamera.Name = "SelectCamera";
			this.SelectCamera.Size = new System.Drawing.Size(73, 35);
			this.SelectCamera.TabIndex = 4;
			this.SelectCamera.Text = "Seleccionar Camara";
			this.SelectCamera.UseVisualStyleBackColor = true;
			this.SelectCamera.Click += new System.EventHandler(this.SelectCamera_Click);
			// 
			// SelectPrinter
			// 
			this.SelectPrinter.Location = new System.Drawing.Point(930, 55);
			this.SelectPrinter.Name = "SelectPrinter";
			this.SelectPrinter.Size = new System.Drawing.Size(74, 37);
			this.SelectPrinter.TabIndex = 6;
			this.SelectPrinter.Text = "Configurar Impresora";
			this.SelectPrinter.UseVisualStyleBackColor = true;
			this.SelectPrinter.Click += new System.EventHandler(this.SelectPrinter_Click);
			// 
			// UserMode
			// 
			this.UserMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.UserMode.Location = new System.Drawing.Point(930, 16);
			this.UserMode.Name = "UserMode";
			this.UserMode.Size = new System.Drawing.Size(148, 20);
			this.UserMode.TabIndex = 5;
			this.UserMode.Text = "Modo Usuario";
			this.UserMode.UseVisualStyleBackColor = true;
			this.UserMode.Click += new System.EventHandler(this.UserMode_Click);
			// 
			// Main
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1082, 796);
			this.Controls.Add(this.mainSplit);
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "Main";
			this.Text = "Photo Booth";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
			this.Load += new System.EventHandler(this.OnLoad);
			this.mainSplit.Panel1.ResumeLayout(false);
			this.mainSplit.Panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mainSplit)).EndInit();
			this.mainSplit.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ChromaRCrop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ChromaCrop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PrintScale)).EndInit();
			this.cameraLogSplit.Panel1.ResumeLayout(false);
			this.cameraLogSplit.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.cameraLogSplit)).EndInit();
			this.cameraLogSplit.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
