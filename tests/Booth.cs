using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace valdedor.Tests
{
    /// <summary>
    /// The program's console, started once for the test run as a new user starts it: with the test
    /// camera "camara-a" in its config, signing in to Facebook with the sample token.
    /// </summary>
    static class Booth
    {
        public const string UserToken = "muestra-token-operador";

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
                        Config.Init();
                        Config.I.Camera = "camara-a";
                        Config.I.Save();
                        Ui.WhenShown<FacebookLoginForm>(login =>
                        {
                            Ui.Find<TextBox>(login, "tokenText").Text = UserToken;
                            Ui.Click(login, "okBtn");
                        });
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

        /// <summary>Closes the console at the end of the run, which waits for the uploads.</summary>
        public class Closing : IDisposable
        {
            public void Dispose()
            {
                if (s_main != null)
                    Ui.Run(() => s_main.Close());
            }
        }
    }

    [CollectionDefinition("Booth")]
    public class BoothCollection : ICollectionFixture<Booth.Closing>
    {
    }
}
