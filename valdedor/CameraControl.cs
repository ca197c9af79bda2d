/*
 * Captures camera frames, keys out a colour through a blur, key and spill-suppression filter
 * chain, and draws the keyed image between a PhotoType's background and foreground images for live
 * preview and snapshots. Init must run first: it starts the processor on the hidden backBuffer,
 * chooses the camera name and MJPG mode, and builds the filters on the processor's renderer.
 * StartCapture opens the camera through SelectCamera, and a 16 ms timer pushes each new frame into
 * the processor, redraws frontBuffer through createScreenComposed and fires pending events.
 * CloseCamera tears down capture and the composed bitmap, while Dispose also releases the filters
 * and the processor.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Imaging;

using RenderHeads.Video.Capture;
using RenderHeads.GPUImage;

using Touchless.Vision.Camera;
using System.Media;

namespace valdedor
{
    /// <summary>
    /// Shows the live keyed camera image between the background and foreground of the selected
    /// PhotoType, and fires one-shot events for new frames and calibration.
    /// </summary>
    public class CameraControl : UserControl
    {
        /// <summary>
        /// Owns the filter chain and renders into backBuffer; created in InitImageProcessor and set
        /// to null by DeinitImageProcessor.
        /// </summary>
        public ImageProcessor m_processor;
        public FilterChromaBlur m_blur;
        public FilterChromaKeyNew m_chromaKeyFilter;
        public FilterChromaKeySpillSuppression m_chromaSpillFilter;
        
        /// <summary>
        /// In this class only the full sizes are read, and only as the 1800 / 1200 = 1.5 ratio that
        /// GetCameraMode compares camera formats against.
        /// </summary>
        public static int PHOTO_WIDTH = 900;
        public static int PHOTO_HEIGHT = 600;
        public static int PHOTO_WIDTH_FULL = 1800;
        public static int PHOTO_HEIGHT_FULL = 1200;

        /// <summary>
        /// Static, so every instance shares them; GetCameraMode overwrites the 1280x720 defaults,
        /// and createScreenComposed uses them to size the camera strip, so they should match the
        /// mode that is loaded.
        /// </summary>
        public static int CAPTURE_WIDTH = 1280;
        public static int CAPTURE_HEIGHT = 720;

        /// <summary>
        /// Read and written by ConfigFilters and UpdateConfig; createScreenComposed turns them into
        /// a clip region.
        /// </summary>
        public int Crop = 0;
        public int RCrop = 0;

        /// <summary>
        /// Created in InitCameraManager to probe formats, possibly disposed and nulled in
        /// BuildCameraMenu, then recreated by each SelectCamera and disposed by CloseCamera.
        /// </summary>
        VideoCaptureManager m_cameraManager;
        /// <summary>
        /// Non-null from SelectCamera until CloseCamera; IsCapturing and the timer tick both test
        /// it.
        /// </summary>
        CameraPlayer m_cameraPlayer;

        /// <summary>
        /// Reused at the control's size and also shown by frontBuffer, so disposing it must clear
        /// the picture box too.
        /// </summary>
        Bitmap m_composedBitmap;
        /// <summary>
        /// Written by the worker thread that StartCapture starts, cleared by CloseCamera and read
        /// through IsReady.
        /// </summary>
        bool m_isReady = false;

        /// <summary>
        /// Format index handed to CameraPlayer.Load; set by GetCameraMode.
        /// </summary>
        private int m_CameraMode;
        private string m_CameraName = "";

        /// <summary>
        /// Set by Calibrate and cleared by the timer tick on the next new frame.
        /// </summary>
        protected bool calibrating = false;

        protected PhotoType photoType = null;
        protected Bitmap m_Image = null;
        /// <summary>
        /// Fully transparent until InitCameraManager reads the configured key colour, which must
        /// happen before the filters are built.
        /// </summary>
        protected Color colorKey = Color.FromArgb(0, 0, 0, 0);
        protected object photoTypeLock = new object();

        #region Windows Building Code
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Timer updateTimer;
        private PictureBox backBuffer;
        private PictureBox frontBuffer;

        /// <summary>
        /// CleanUp runs whatever the disposing flag is, after the designer container has been
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            CleanUp();
            base.Dispose(disposing);
        }

        /// <summary>
        /// frontBuffer is added to Controls before backBuffer, which puts it on top in z-order;
        /// backBuffer becomes the hidden render target of the processor. The 16 ms timer interval
        /// gives roughly 60 ticks per second.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.backBuffer = new System.Windows.Forms.PictureBox();
            this.frontBuffer = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.backBuffer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.frontBuffer)).BeginInit();
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            this.updateTimer.Interval = 16;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // backBuffer
            // 
            this.backBuffer.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.backBuffer.Location = new System.Drawing.Point(0, 0);
            this.backBuffer.Name = "backBuffer";
            this.backBuffer.Size = new System.Drawing.Size(900, 600);
            this.backBuffer.TabIndex = 0;
            this.backBuffer.TabStop = false;
            // 
            // frontBuffer
            // 
            this.frontBuffer.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.frontBuffer.Location = new System.Drawing.Point(0, 0);
            this.frontBuffer.Name = "frontBuffer";
            this.frontBuffer.Size = new System.Drawing.Size(900, 600);
            this.frontBuffer.TabIndex = 1;
            this.frontBuffer.TabStop = false;
            // 
            // CameraControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.frontBuffer);
            this.Controls.Add(this.backBuffer);
            this.DoubleBuffered = true;
            this.Name = "CameraControl";
            this.Size = new System.Drawing.Size(900, 600);
            ((System.ComponentModel.ISupportInitialize)(this.backBuffer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.frontBuffer)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Releases filters, capture objects and the composed bitmap, then deinitialises the
        /// processor; unlike CloseCamera and DeinitImageProcessor, it leaves the fields set.
        /// </summary>
        protected void CleanUp()
        {
            if (m_blur != null)
            {
                m_blur.Dispose();
            }

            if (m_chromaKeyFilter != null)
            {
                m_chromaKeyFilter.Dispose();
            }

            if (m_chromaSpillFilter != null)
            {
                m_chromaSpillFilter.Dispose();
            }

            if (m_cameraManager != null)
            {
                m_cameraManager.Dispose();
            }

            if (m_cameraPlayer != null)
            {
                m_cameraPlayer.Dispose();
            }

            if (m_composedBitmap != null)
            {
                m_composedBitmap.Dispose();
            }

            if (m_processor != null)
            {
                m_processor.Deinitialise();
            }
        }

        /// <summary>
        /// Both return null until InitCameraManager has built the filters.
        /// </summary>
        public FilterChromaKeyNew KeyFilter { get { return m_chromaKeyFilter; } }
        public FilterChromaKeySpillSuppression SpillFilter { get { return m_chromaSpillFilter; } }

        /// <summary>
        /// Init resets all three to null; the timer tick clears NewComposedImage and Calibrated
        /// after one call each, so a caller subscribes again for every image, while NewRawImage
        /// stays attached.
        /// </summary>
        public event Action<Image> NewRawImage = null;
        public event Action<Image> NewComposedImage = null;
        public event Action<object> Calibrated = null;

        public PhotoType PhotoType
        {
            set
            {
                // The lock only guards the write; the getter and the timer read photoType without
                // it.
                lock (photoTypeLock) { photoType = value; }
            }

            get
            {
                return photoType;
            }
        }

        /// <summary>
        /// True while a CameraPlayer object exists, not only while frames arrive.
        /// </summary>
        public bool IsCapturing
        {
            get { return m_cameraPlayer != null; }
        }

        public bool CanStartStop
        {
            get { return true; }
        }

        /// <summary>
        /// Looks the camera up by the stored name through the Touchless camera manager and does
        /// nothing when no camera matches.
        /// </summary>
        public void ShowConfig()
        {
            Touchless.Vision.Camera.Camera camera = CameraManager.I.GetByName(m_CameraName);
            if (camera != null)
            {
                camera.ShowPropertiesDialog();
            }
        }

        /// <summary>
        /// backBuffer is hidden because the processor only uses it as its render target; any
        /// initialisation warnings are joined one per line into a single message box.
        /// </summary>
        private void InitImageProcessor()
        {
            backBuffer.Visible = false;
            backBuffer.BackColor = Color.Transparent;
            frontBuffer.BackColor = Color.Transparent;
            
            m_processor = new ImageProcessor();
            
            // The processor is set up with a fixed 2048 by 2048 working size, independent of the
            // camera resolution.
            int width = 2048;
            int height = 2048;

            List<string> outWarnings = new List<string>();

            m_processor.Initialise(false, width, height, backBuffer, ref outWarnings);
            if (outWarnings.Count > 0)
            {
                string message = string.Empty;
                foreach (string warning in outWarnings)
                {
                    message += warning + "\r\n";
                }

                MessageBox.Show(message, "Warnings");
            }

            m_processor.PreviewBackground = ImageProcessor.PreviewBackgroundType.Transparent;
            
        }

        /// <summary>
        /// Chooses the MJPG format whose aspect ratio is closest above the 3:2 photo ratio and
        /// stores its size in CAPTURE_WIDTH and CAPTURE_HEIGHT.
        /// </summary>
        private void GetCameraMode(string name)
        {
            // For the full sizes this is 1800 / 1200 = 1.5; maximo starts huge so that the first
            // format wider than 1.5 is always accepted.
            float ratio = (float)PHOTO_WIDTH_FULL / PHOTO_HEIGHT_FULL;
            float maximo = 10000000000f;

            int best = -1;

            // A renderer is opened only to list its formats and is disposed once the search ends.
            CameraRenderer cam = m_cameraManager.CreateVideoCapture(name, true, -1);
            if (cam != null)
            {
                foreach (CameraFormat cf in cam.GetAvailableFormats())
                {
                    if (cf.Format4CC == "MJPG")
                    {
                        // When no format is wider than 3:2, the last MJPG format in the list is
                        // used, with its size.
                        m_CameraMode = (int)cf.FormatIndex;

                        int ww = Convert.ToInt32(cf.Width);
                        int hh = Convert.ToInt32(cf.Height);
                        if (-1 == best)
                        {
                            CAPTURE_WIDTH = ww;
                            CAPTURE_HEIGHT = hh;
                        }

                        // The test uses <=, so a later format with the same ratio replaces an
                        // earlier one: with 1280x720 then 1920x1080, both give 0.278 and 1920x1080
                        // is kept. A 4:3 format gives 1.333 - 1.5, which is negative and rejected.
                        float delta = ((float)ww / hh) - ratio;
                        // Only formats wider than 3:2 are accepted; for example 16:9 gives 1.778 -
                        // 1.5 = 0.278.
                        if ((delta > 0) && (delta <= maximo))
                        {
                            best = (int)cf.FormatIndex;
                            maximo = delta;

                            CAPTURE_WIDTH = ww;
                            CAPTURE_HEIGHT = hh;
                        }
                    }
                }

                if (-1 != best)
                {
                    m_CameraMode = best;
                }

                cam.Dispose();
            }
            else
            {
                MessageBox.Show("Verifique que su cámara esté conectada", "Cámara no encontrada");
            }
        }

        private void BuildCameraMenu()
        {
            // A configured camera name is probed directly; otherwise each source is probed in
            // turn.
            Config.Init();

            if ((Config.I != null) && (Config.I.Camera != null))
            {
                m_CameraName = Config.I.Camera;
                GetCameraMode(m_CameraName);
            }
            else
            {
                string[] videoSources = VideoCaptureManager.GetVideoCaptureSources();

                if (videoSources != null)
                {
                    // With no configured camera, the last device in the list is the one that stays
                    // selected.
                    foreach (string source in videoSources)
                    {
                        m_CameraName = source;
                        GetCameraMode(source);
                    }

                    // Only on this path is the probing manager stopped and released; on the
                    // configured path it stays until CloseCamera inside SelectCamera disposes it.
                    m_cameraManager.StopCapturing();
                    m_cameraManager.Dispose();

                    m_cameraManager = null;
                }
            }
        }

        /// <summary>
        /// Reopens the current camera with the stored name and mode.
        /// </summary>
        private void format_Click(object sender, EventArgs e)
        {
            SelectCamera(m_CameraName, m_CameraMode);
        }

        /// <summary>
        /// Closes the camera first so no timer tick can reach the processor while it is torn down;
        /// the filters are disposed without null checks, so InitCameraManager must have run.
        /// </summary>
        private void DeinitImageProcessor()
        {
            CloseCamera();

            m_blur.Dispose();

            m_chromaKeyFilter.Dispose();

            m_chromaSpillFilter.Dispose();

            if (m_processor != null)
            {
                m_processor.Deinitialise();
                m_processor = null;
            }
        }

        /// <summary>
        /// Needs InitImageProcessor to have run first, because the filters are built on
        /// m_processor.Renderer.
        /// </summary>
        public void InitCameraManager()
        {
            Config.Init();
            // One key colour feeds both the key filter and the spill filter.
            colorKey = Config.I.ChromaKeyConfig.KeyColor;
            
            m_cameraManager = new VideoCaptureManager();
            BuildCameraMenu();

            m_blur = new FilterChromaBlur(m_processor.Renderer);
            m_blur.RadiusH = 3;
            m_blur.RadiusV = 3;

            // Filters run in the order they are added: blur, then key, then spill suppression.
            m_processor.Filters.Add(m_blur);

            m_chromaKeyFilter = new FilterChromaKeyNew(m_processor.Renderer);

            m_chromaKeyFilter.KeyColour = colorKey;
            // These defaults last until ConfigFilters copies stored values over them.
            m_chromaKeyFilter.HueDistance = 0.065f;
            m_chromaKeyFilter.HueFeather = 0.094f;
            m_chromaKeyFilter.SaturationDistance = 0.346f;
            m_chromaKeyFilter.SaturationFeather = 0.173f;
            m_chromaKeyFilter.ValueDistance = 0.296f;
            m_chromaKeyFilter.ValueFeather = 0.148f;
            m_chromaKeyFilter.Enabled = true;
            m_processor.Filters.Add(m_chromaKeyFilter);

            m_chromaSpillFilter = new FilterChromaKeySpillSuppression(m_processor.Renderer);
            m_chromaSpillFilter.KeyColour = colorKey;
            m_chromaSpillFilter.EdgeDistance = 0.105f;
            m_chromaSpillFilter.EdgeFeather = 0.188f;
            m_chromaSpillFilter.MinSaturation = 0.194f;
            m_chromaSpillFilter.AlphaStrength = 0.1f;
            m_chromaSpillFilter.Enabled = true;
            m_processor.Filters.Add(m_chromaSpillFilter);
            
            // Until StartCapture opens a camera, m_cameraPlayer is null, so ticks do nothing
            // except call NewRawImage.
            updateTimer.Enabled = true;
        }

        /// <summary>
        /// Inverse of ConfigFilters: copies the live filter values into the caller's config object.
        /// </summary>
        public void UpdateConfig(ref Config config)
        {
            // Only chroma settings that have been created are saved; the crop values are written
            // in every case.
            if ((m_chromaKeyFilter != null) && (m_chromaSpillFilter != null))
            {
                config.ChromaKeyConfig.Enabled = m_chromaKeyFilter.Enabled;
                config.ChromaKeyConfig.HueDistance = m_chromaKeyFilter.HueDistance;
                config.ChromaKeyConfig.HueFeather = m_chromaKeyFilter.HueFeather;
                config.ChromaKeyConfig.KeyColor = m_chromaKeyFilter.KeyColour;
                config.ChromaKeyConfig.SaturationDistance = m_chromaKeyFilter.SaturationDistance;
                config.ChromaKeyConfig.SaturationFeather = m_chromaKeyFilter.SaturationFeather;
                config.ChromaKeyConfig.ValueDistance = m_chromaKeyFilter.ValueDistance;
                config.ChromaKeyConfig.ValueFeather = m_chromaKeyFilter.ValueFeather;

                config.ChromaSpillConfig.Enabled = m_chromaSpillFilter.Enabled;
                config.ChromaSpillConfig.EdgeDistance = m_chromaSpillFilter.EdgeDistance;
                config.ChromaSpillConfig.EdgeFeather = m_chromaSpillFilter.EdgeFeather;
                config.ChromaSpillConfig.KeyColor = m_chromaSpillFilter.KeyColour;
                config.ChromaSpillConfig.AlphaStrength = m_chromaSpillFilter.AlphaStrength;
                config.ChromaSpillConfig.MinSaturation = m_chromaSpillFilter.MinSaturation;
            }

            config.Crop = this.Crop;
            config.RCrop = this.RCrop;
        }

        /// <summary>
        /// When the filters don't exist yet, only Crop and RCrop are applied, so the stored chroma
        /// settings are lost if this runs before InitCameraManager.
        /// </summary>
        public void ConfigFilters(ref Config config)
        {
            if ((m_chromaKeyFilter != null) && (m_chromaSpillFilter != null))
            {
                m_chromaKeyFilter.Enabled = config.ChromaKeyConfig.Enabled;
                m_chromaKeyFilter.HueDistance = config.ChromaKeyConfig.HueDistance;
                m_chromaKeyFilter.HueFeather = config.ChromaKeyConfig.HueFeather;
                m_chromaKeyFilter.KeyColour = config.ChromaKeyConfig.KeyColor;
                m_chromaKeyFilter.SaturationDistance = config.ChromaKeyConfig.SaturationDistance;
                m_chromaKeyFilter.SaturationFeather = config.ChromaKeyConfig.SaturationFeather;
                m_chromaKeyFilter.ValueDistance = config.ChromaKeyConfig.ValueDistance;
                m_chromaKeyFilter.ValueFeather = config.ChromaKeyConfig.ValueFeather;

                m_chromaSpillFilter.Enabled = config.ChromaSpillConfig.Enabled;
                m_chromaSpillFilter.EdgeDistance = config.ChromaSpillConfig.EdgeDistance;
                m_chromaSpillFilter.EdgeFeather = config.ChromaSpillConfig.EdgeFeather;
                m_chromaSpillFilter.KeyColour = config.ChromaSpillConfig.KeyColor;
                m_chromaSpillFilter.AlphaStrength = config.ChromaSpillConfig.AlphaStrength;
                m_chromaSpillFilter.MinSaturation = config.ChromaSpillConfig.MinSaturation;
            }

            Crop = config.Crop;
            RCrop = config.RCrop;
        }

        /// <summary>
        /// Any open camera is closed first; on failure a message is shown and the main window is
        /// closed.
        /// </summary>
        private void SelectCamera(string name, int format)
        {
            CloseCamera();

            try
            {
                // A fresh manager and player are built each time because CloseCamera disposed the
                // previous ones.
                m_cameraManager = new VideoCaptureManager();
                m_cameraPlayer = new CameraPlayer(m_cameraManager);
                m_cameraPlayer.Load(name, format, true);

                // Capture is started before the processor is restarted, and the player's width,
                // height and frame format are then used to start it.
                m_cameraManager.StartCapturing();
                // The timer is paused so no tick runs while the processor is being restarted.
                updateTimer.Enabled = false;

                if (m_Image != null)
                {
                    // A still image loaded in m_Image replaces the camera as the BGRA32 source.
                    m_processor.Start(m_Image.Width, m_Image.Height, ImageProcessor.SourceFormat.RGBA32, true);
                }
                else
                {
                    // Each supported frame format maps to the matching processor source format; a
                    // format other than these three leaves the processor not restarted by this
                    // call.
                    if (m_cameraPlayer.GetFrameFormat() == CameraRenderer.VideoFormat.Format_YCbCr_YUV2_422)
                    {
                        m_processor.Start(m_cameraPlayer.Width, m_cameraPlayer.Height, ImageProcessor.SourceFormat.YCbCr_YUV2_422, m_cameraPlayer.IsTopDown);
                    }
                    if (m_cameraPlayer.GetFrameFormat() == CameraRenderer.VideoFormat.Format_YCbCr_UYVY_422)
                    {
                        m_processor.Start(m_cameraPlayer.Width, m_cameraPlayer.Height, ImageProcessor.SourceFormat.YCbCr_UYVY_422, m_cameraPlayer.IsTopDown);
                    }
                    if (m_cameraPlayer.GetFrameFormat() == CameraRenderer.VideoFormat.Format_RGBA32)
                    {
                        m_processor.Start(m_cameraPlayer.Width, m_cameraPlayer.Height, ImageProcessor.SourceFormat.RGBA32, m_cameraPlayer.IsTopDown);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Error al inicializar la cámara.\nVerifique que esté bien conectada y vuelva a abrir el programa.", "Error falta: programa en proceso de cierre.", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                // The timer is still re-enabled below after the main window is asked to close.
                Main.I.Close();
            }
            
            updateTimer.Enabled = true;
        }

        /// <summary>
        /// Builds only the controls; Init must follow before any capture.
        /// </summary>
        public CameraControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribers are cleared, so handlers attached before Init are lost.
        /// </summary>
        public void Init()
        {
            InitImageProcessor();
            InitCameraManager();

            NewRawImage = null;
            NewComposedImage = null;
            Calibrated = null;
            // With photoType cleared, StartCapture falls back to the first PhotoType.
            photoType = null;

            this.BackColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// IsReady turns true two seconds after capture starts, which gives the camera time to
        /// settle.
        /// </summary>
        private void Work()
        {
            // The flag is read after the wait, so a StopCapture during those two seconds leaves
            // IsReady false.
            Thread.Sleep(2000);

            m_isReady = IsCapturing;
        }

        public void StartCapture()
        {
            if (m_cameraPlayer == null)
            {
                // Uses the first PhotoType when none has been chosen, so compositing can start.
                if (photoType == null && PhotoType.Types.Count > 0)
                {
                    photoType = PhotoType.Types[0];
                }

                SelectCamera(m_CameraName, m_CameraMode);

                // This is a foreground thread by default, so it can keep the process alive for up
                // to two seconds after the window closes.
                Thread thread = new Thread(Work);
                thread.Start();
            }
        }

        public void StopCapture()
        {
            CloseCamera();
        }

        public void Calibrate()
        {
            // Several calls before the next frame collapse into a single calibration.
            if (calibrating == false)
            {
                calibrating = true;
            }
        }

        private void CloseCamera()
        {
            // The timer stops first so no tick touches the player while it is disposed; it stays
            // off until SelectCamera turns it back on, which also stops NewRawImage calls.
            updateTimer.Enabled = false;

            if (m_cameraManager != null)
            {
                m_cameraManager.StopCapturing();
                m_cameraManager.Dispose();

                m_cameraManager = null;
            }

            if (m_cameraPlayer != null)
            {
                m_cameraPlayer.Dispose();
                m_cameraPlayer = null;
            }

            if (m_composedBitmap != null)
            {
                m_composedBitmap.Dispose();
                m_composedBitmap = null;
            }

            // frontBuffer normally shows m_composedBitmap, so its reference is cleared along with
            // the bitmap.
            if (frontBuffer.Image != null)
            {
                frontBuffer.Image.Dispose();
                frontBuffer.Image = null;
            }

            // A forced collection frees bitmap and capture memory before another camera is opened.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            m_isReady = false;
        }

        public bool IsReady() { return m_isReady; }

        /// <summary>
        /// At the control's size it reuses a single bitmap, the one the picture box shows, so each
        /// such call overwrites the one returned before; it is recreated only when the size
        /// changes. A size given by the caller gets a new bitmap of its own.
        /// </summary>
        public Bitmap createScreenComposed(int width = 0, int height = 0)
        {
            // A zero argument means the control's size for that dimension.
            int w = width == 0 ? frontBuffer.Width : width;
            int h = height == 0 ? frontBuffer.Height : height;

            Bitmap composed = m_composedBitmap;
            // A single non-zero argument is enough to get a private bitmap: width 1800 with height
            // 0 makes a new 1800 by frontBuffer.Height bitmap that the caller owns.
            if (width != 0 || height != 0)
            {
                composed = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            }
            else if (m_composedBitmap == null || m_composedBitmap.Width != w || m_composedBitmap.Height != h)
            {
                if (m_composedBitmap != null)
            {
                m_composedBitmap.Dispose();
                m_composedBitmap = null;
            }
                composed = m_composedBitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            }

            using (Graphics graphics = Graphics.FromImage(composed))
            {
                graphics.Clear(Color.Transparent);

                // photoType must be set; the timer tick checks it, but direct callers must make
                // sure of it themselves.
                graphics.DrawImage(this.photoType.Back, 0, 0, w, h);

                // The camera image is scaled to the full width and kept in its aspect; for example
                // a width of 900 at 1280x720 gives a height of 506, drawn at the bottom starting
                // at y 94.
                int hh = (int)(CameraControl.CAPTURE_HEIGHT * ((float)w / CameraControl.CAPTURE_WIDTH));
            
                int top = h - hh;

                if ((Crop != 0) || (RCrop != 0))
                {
                    // Crop and RCrop are percentages of the width cut from the left and right
                    // sides; for example 10 on 900 trims 90 pixels.
                    int cc = (int)((Crop / 100f) * w);
                    int rc = (int)((RCrop / 100f) * w);

                    // For example, Crop 10 and RCrop 20 on a width of 900 give cc 90 and rc 180,
                    // so the camera shows only between x 90 and x 720.
                    int cw = w - cc - rc;

                    // Crops that add up to more than 100 percent hide the camera image completely.
                    if (cw < 0)
                    {
                        cw = 0;
                    }

                    Rectangle croppingRectangle = new Rectangle(cc, 0, cw, h);

                    // The clip affects only the camera draw; background and foreground are drawn
                    // unclipped at full size.
                    graphics.SetClip(croppingRectangle);

                    graphics.DrawImage(m_processor.GetFinalImage(), 0, top, w, hh);

                    graphics.ResetClip();
                }
                else
                {
                    graphics.DrawImage(m_processor.GetFinalImage(), 0, top, w, hh);
                }

                // The foreground is drawn last, so only its transparent areas let the camera and
                // background show through.
                graphics.DrawImage(this.photoType.Front, 0, 0, w, h);
                graphics.Flush();
            }

            return composed;
        }

        private void updateTimer_Tick(object sender, EventArgs e)
        {
            bool newFrameData = false;

            if (m_cameraPlayer != null)
            {
                // Only when Update reports a new frame are calibration, processing and composition
                // done.
                if (m_cameraPlayer.Update())
                {
                    // Calibrated fires once on the first new frame after Calibrate and is then
                    // removed.
                    if (calibrating == true)
                    {
                        calibrating = false;

                        if (Calibrated != null)
                        {
                            Calibrated(null);
                            Calibrated = null;
                        }
                    }
    
                    if (m_Image != null)
                    {
                        // While m_Image is set, the still image is fed to the processor on every
                        // new camera frame in place of that frame.
                        m_processor.UpdateImageData(m_Image);
                    }
                    else
                    {
                        m_processor.UpdateImageData(m_cameraPlayer.GetFrameRGBA32());
                    }
                    newFrameData = true;
                }
            }
            
            if (newFrameData == true && this.photoType != null)
            {
                // frontBuffer gets the shared m_composedBitmap, which the next tick draws over in
                // place.
                this.frontBuffer.Image = this.createScreenComposed();

                if (this.NewComposedImage != null)
                {
                    // The composed-image subscriber gets a clone of the processor image, because
                    // the processor reuses its own buffer, and it is called only once.
                    this.NewComposedImage(m_processor.GetFinalImage().Clone() as Bitmap);
                    this.NewComposedImage = null;
                }
            }

            if (this.NewRawImage != null)
            {
                // The raw-image handler fires on every tick, even with no new frame, and gets the
                // shared processor bitmap rather than a copy.
                this.NewRawImage(m_processor.GetFinalImage());
            }
        }
    }
}
