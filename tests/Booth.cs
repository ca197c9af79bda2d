using System.IO;
using System.Windows.Forms;

namespace valdedor.Tests
{
    /// <summary>
    /// The program's console, started once for the test run on the test camera "camara-a" with
    /// Facebook off (the Facebook tests sign in by themselves).
    /// </summary>
    static class Booth
    {
        static Main s_main;

        public static Main Main
        {
            get
            {
                if (s_main == null)
                {
                    Ui.Run(() =>
                    {
                        Directory.CreateDirectory(TestEnvironment.Root);
                        Settings.Init();
                        Settings.I.UseFacebook = false;
                        Config.Init();
                        Config.I.Camera = "camara-a";
                        Config.I.Save();
                        s_main = new Main();
                        s_main.Show();
                        Ui.Pump(() => PhotoType.Types != null);
                    });
                }
                return s_main;
            }
        }

        public static CameraControl Camera { get { return Main.CamControl(); } }

        public static void StartCapture()
        {
            if (!Camera.IsCapturing)
                Ui.Click(Main, "initCaptureBtn");
            Ui.Pump(() => Camera.IsReady() && Ui.Find<PictureBox>(Camera, "frontBuffer").Image != null);
        }
    }
}
