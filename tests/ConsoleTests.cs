using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Touchless.Vision.Camera;
using Xunit;

namespace valdedor.Tests
{
    /// <summary>The operator console's jobs, through its buttons and dialogs.</summary>
    [Collection("Booth")]
    public class ConsoleTests
    {
        /// <summary>The config as saved in its file; Config's constructor publishes itself, so I is put back.</summary>
        static Config SavedConfig()
        {
            Config current = Config.I;
            Config saved = new Config();
            saved.Load();
            Config.I = current;
            return saved;
        }

        static Color Pixel(Bitmap image, int x, int y)
        {
            return Color.FromArgb(image.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void StartLoadsSettingsConfigCamerasAndFramesAndShowsTheConsole()
        {
            Main main = Booth.Main;
            Ui.Run(() =>
            {
                Assert.Same(main, Main.I);
                Assert.True(main.Visible);
                Assert.Equal(4, PhotoType.Types.Count);
                Assert.Equal(new[] { "camara-a", "camara-b" }, CameraManager.I.Cameras.Select(c => c.Name));
                Assert.StartsWith(Config.I.Folder, Log.LogFile);
                Assert.Equal(Config.I.PrintScale, (int)Ui.Find<NumericUpDown>(main, "PrintScale").Value);
            });
        }

        [Fact]
        public void WithNoCameraTheStartEndsAfterItsOneMessage()
        {
            string cameras = Path.Combine(TestEnvironment.Root, "sin-camaras");
            Directory.CreateDirectory(cameras);
            Environment.SetEnvironmentVariable("VALDEDOR_CAMERAS", cameras);
            int errors = 0;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.Modal && (f.Text.StartsWith("Error") || f is FacebookLoginForm)).ToArray())
                {
                    errors++;
                    box.Close();
                }
            };
            try
            {
                Ui.Run(() =>
                {
                    closer.Start();
                    Main console = new Main();
                    console.Show();
                    Ui.Pump(() => console.IsDisposed);
                    Ui.Pump(300);
                });
                Assert.Equal(1, errors);
            }
            finally
            {
                Ui.Run(() => closer.Dispose());
                Environment.SetEnvironmentVariable("VALDEDOR_CAMERAS", Path.Combine(TestEnvironment.Root, "cameras"));
                new CameraManager();
                Main.I = Booth.Main;
            }
        }

        [Fact]
        public void CameraDialogAppearsWhenTheSavedCameraIsGoneAndSavesTheChoice()
        {
            Main main = Booth.Main;
            Ui.Run(() =>
            {
                Config.I.Camera = "camara-vieja";
                Ui.WhenShown<CameraSelectDlg>(dlg =>
                {
                    Ui.Find<ComboBox>(dlg, "camaraCombo").SelectedIndex = 1;
                    Ui.Find<NumericUpDown>(dlg, "PhotoTime").Value = 7;
                    Ui.Click(dlg, "okBtn");
                });
                Assert.True((bool)typeof(Main).GetMethod("CheckCameraAvailable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(main, null));

                Config saved = SavedConfig();
                Assert.Equal("camara-b", saved.Camera);
                Assert.Equal(7, saved.PhotoTime);
                Config.I.Camera = "camara-a";
                Config.I.Save();

                // With no camera left the dialog still opens, and OK chooses none.
                var cameras = CameraManager.I.Cameras;
                CameraManager.I.Cameras = new System.Collections.Generic.List<Camera>();
                try
                {
                    CameraSelectDlg empty = new CameraSelectDlg();
                    Ui.Click(empty, "okBtn");
                    Assert.Null(empty.SelectedCamera);
                }
                finally
                {
                    CameraManager.I.Cameras = cameras;
                }
            });
        }

        [Fact]
        public void ACameraWithOnly4By3FormatsIsDrawnAtItsLastFormatsSize()
        {
            Assert.NotNull(Booth.Main);
            Ui.Run(() =>
            {
                Config.I.Camera = "camara-b";
                CameraControl control = new CameraControl();
                try
                {
                    control.Init();
                    Assert.Equal(new[] { 640, 480 }, new[] { CameraControl.CAPTURE_WIDTH, CameraControl.CAPTURE_HEIGHT });
                }
                finally
                {
                    Config.I.Camera = "camara-a";
                    CameraControl.CAPTURE_WIDTH = 320;
                    CameraControl.CAPTURE_HEIGHT = 180;
                    control.Dispose();
                }
            });
        }

        [Fact]
        public void TestCaptureDrawsTheCameraBetweenTheFramesImages()
        {
            Ui.Run(() =>
            {
                Booth.StartCapture();
                Assert.Equal(320, CameraControl.CAPTURE_WIDTH);
                Assert.Equal(180, CameraControl.CAPTURE_HEIGHT);

                Bitmap composed = Booth.Camera.createScreenComposed(900, 600);
                // 320x180 at 900 wide is 506 high, drawn at the bottom from y 94.
                Assert.Equal(Color.White.ToArgb(), composed.GetPixel(450, 50).ToArgb());
                Assert.Equal(TestEnvironment.Left, Pixel(composed, 100, 300));
                Assert.Equal(TestEnvironment.Right, Pixel(composed, 800, 590));

                // A smaller size is the caller's own bitmap: the live view keeps its own, and the
                // next frames leave the caller's alone.
                Bitmap small = Booth.Camera.createScreenComposed(450, 300);
                Ui.Pump(200);
                Assert.Equal(TestEnvironment.Left, Pixel(small, 50, 250));
                Assert.Equal(900, Ui.Find<PictureBox>(Booth.Camera, "frontBuffer").Image.Width);

                Ui.Click(Booth.Main, "initCaptureBtn");
                Assert.False(Booth.Camera.IsCapturing);
                Assert.Equal("Iniciar Captura", Ui.Find<Button>(Booth.Main, "initCaptureBtn").Text);
            });
        }

        [Fact]
        public void CropsHideTheCameraAtBothSides()
        {
            Ui.Run(() =>
            {
                Booth.StartCapture();
                Booth.Camera.Crop = 10;
                Booth.Camera.RCrop = 20;
                Bitmap composed = Booth.Camera.createScreenComposed(900, 600);
                Booth.Camera.Crop = Booth.Camera.RCrop = 0;

                Assert.Equal(Color.White.ToArgb(), composed.GetPixel(89, 300).ToArgb());
                Assert.Equal(TestEnvironment.Left, Pixel(composed, 90, 300));
                Assert.Equal(TestEnvironment.Right, Pixel(composed, 719, 300));
                Assert.Equal(Color.White.ToArgb(), composed.GetPixel(720, 300).ToArgb());
            });
        }

        [Fact]
        public void TakePhotoWritesTheComposedImage()
        {
            Ui.Run(() =>
            {
                Booth.StartCapture();
                File.Delete("1.png");
                Ui.Click(Booth.Main, "takePhotoBtn");
                Ui.Pump(() => File.Exists("1.png"));
                using (Image photo = Image.FromFile("1.png"))
                    Assert.Equal(new Size(900, 600), photo.Size);
            });
        }

        [Fact]
        public void NextPhotoCyclesTheFrames()
        {
            Ui.Run(() =>
            {
                Booth.StartCapture();
                Booth.Camera.PhotoType = PhotoType.Types[2];
                Ui.Click(Booth.Main, "NextPhoto");
                Assert.Same(PhotoType.Types[3], Booth.Camera.PhotoType);
                Ui.Click(Booth.Main, "NextPhoto");
                Assert.Same(PhotoType.Types[0], Booth.Camera.PhotoType);
            });
        }

        [Fact]
        public void ChromaControlsTuneTheLiveFilters()
        {
            Ui.Run(() =>
            {
                Booth.StartCapture();
                Main main = Booth.Main;
                main.ChromaKeyCtrl().SetPickedColour(Color.Blue);
                Assert.Equal(Color.Blue, Booth.Camera.KeyFilter.KeyColour);

                CheckBox[] actives = main.Controls.Find("checkActive", true).Cast<CheckBox>().ToArray();
                Assert.Equal(2, actives.Length);
                foreach (CheckBox active in actives)
                    active.Checked = false;
                Assert.False(Booth.Camera.KeyFilter.Enabled);
                Assert.False(Booth.Camera.SpillFilter.Enabled);
                foreach (CheckBox active in actives)
                    active.Checked = true;
                Assert.True(Booth.Camera.SpillFilter.Enabled);

                Booth.Camera.SpillFilter.HueShift = 0.25f;
                Ui.Find<ChromaKeySpillSuppressionControl>(main, "chromaKeySpillSupCtrl").UpdateControls();
                Assert.Equal(500, Ui.Find<TrackBar>(main, "trackBarHueShift").Value);
                Booth.Camera.SpillFilter.HueShift = 0;

                // Controls made without a filter are whole and do nothing.
                new ChromaKeyNewControl(null, "clave").Active = true;
                new ChromaKeySpillSuppressionControl(null, "derrame").Active = true;
            });
        }

        [Fact]
        public void NamedChromaConfigIsSavedAndLoadedBack()
        {
            Ui.Run(() =>
            {
                Booth.StartCapture();
                Booth.Camera.KeyFilter.HueDistance = 0.3f;
                Ui.WhenShown<SaveConfigDlg>(dlg =>
                {
                    Ui.Find<TextBox>(dlg, "nameText").Text = "fiesta";
                    Ui.Click(dlg, "okBtn");
                });
                Ui.Click(Booth.Main, "btnChromaConfigSave");
                Assert.Contains("fiesta", Config.I.GetConfigFilesNames());

                Booth.Camera.KeyFilter.HueDistance = 0.9f;
                Ui.WhenShown<LoadConfigDlg>(dlg =>
                {
                    Ui.Find<ListBox>(dlg, "configList").SelectedItem = "fiesta";
                    Ui.Click(dlg, "okBtn");
                });
                Ui.Click(Booth.Main, "btnLoadChromaConfig");
                Assert.Equal(0.3f, Booth.Camera.KeyFilter.HueDistance);
                Assert.Equal("default.cfg", Config.I.FileName);
            });
        }

        [Fact]
        public void CropAndPrintScaleSpinnersPersist()
        {
            Ui.Run(() =>
            {
                Main main = Booth.Main;
                Ui.Find<NumericUpDown>(main, "ChromaCrop").Value = 12;
                Ui.Find<NumericUpDown>(main, "ChromaRCrop").Value = 8;
                Ui.Find<NumericUpDown>(main, "PrintScale").Value = 90;
                Assert.Equal(12, Booth.Camera.Crop);

                Config saved = SavedConfig();
                Assert.Equal(new[] { 12, 8, 90 }, new[] { saved.Crop, saved.RCrop, saved.PrintScale });
                Ui.Find<NumericUpDown>(main, "ChromaCrop").Value = 0;
                Ui.Find<NumericUpDown>(main, "ChromaRCrop").Value = 0;
            });
        }

        [Fact]
        public void PrinterDialogsSaveEachPrintersSettings()
        {
            Ui.Run(() =>
            {
                Ui.WhenShown<PrinterSelectDlg>(dlg =>
                {
                    Ui.Find<NumericUpDown>(dlg, "photoWidth").Value = 140;
                    Ui.Find<NumericUpDown>(dlg, "photoX").Value = 5;
                    Ui.Find<CheckBox>(dlg, "photoRotate").Checked = true;
                    Ui.Click(dlg, "okBtn");
                });
                Ui.Click(Booth.Main, "SelectPrinter2");

                Config saved = SavedConfig();
                Assert.Equal(new[] { 140, 5, 1 }, new[] { saved.Printer2.PhotoWidth, saved.Printer2.PhotoX, saved.Printer2.PhotoRotate });
                Assert.Equal(152, saved.Printer1.PhotoWidth);
            });
        }

        [Fact]
        public void CameraPropertiesShowTheConfiguredCamera()
        {
            Ui.Run(() =>
            {
                Booth.StartCapture();
                string shown = null;
                Ui.WhenShown<Form>(dlg =>
                {
                    shown = string.Join(" ", dlg.Controls.OfType<Label>().Select(l => l.Text));
                    dlg.Close();
                });
                Ui.Click(Booth.Main, "btnConfigCamera");
                Assert.Equal("camara-a", shown);
            });
        }

        [Fact]
        public void LogGoesToTheListAndTheFile()
        {
            Ui.Run(() =>
            {
                Main main = Booth.Main;
                Log.Print("prueba de log");
                Assert.Contains("prueba de log", Ui.Find<ListBox>(main, "LogList").Items.Cast<string>());
                Assert.Contains("prueba de log", File.ReadAllLines(Log.LogFile));
            });
        }
    }
}
