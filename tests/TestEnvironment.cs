/*
 * Builds a temporary folder once per test run, holding two camera images and a copy of the build's
 * facebook folder. It then points environment variables at them so the program finds them there.
 * Root is the only entry point: the first read does all the work and later reads return the same
 * path.
 */
using System;
using System.Drawing;
using System.IO;

namespace valdedor.Tests
{
    /// <summary>
    /// One folder for the whole test run, with two cameras for the camera stand-in; set before the
    /// capture classes list their devices.
    /// </summary>
    static class TestEnvironment
    {
        static readonly object s_lock = new object();
        static string s_root;

        public static readonly Color Left = Color.FromArgb(255, 200, 30, 60);
        public static readonly Color Right = Color.FromArgb(255, 20, 180, 90);

        public static string Root
        {
            get
            {
                // The lock stops two tests that read Root at the same time from building two
                // folders.
                lock (s_lock)
                {
                    if (s_root == null)
                    {
                        s_root = Path.Combine(Path.GetTempPath(), "valdedor-tests-" + Guid.NewGuid().ToString("N"));
                        string cameras = Path.Combine(s_root, "cameras");
                        Directory.CreateDirectory(cameras);
                        SaveCamera(Path.Combine(cameras, "camara-a.png"), 320, 180);
                        SaveCamera(Path.Combine(cameras, "camara-b.png"), 200, 150);
                        Environment.SetEnvironmentVariable("VALDEDOR_CAMERAS", cameras);
                        // XDG_DATA_HOME sends per-user data written during the run into the
                        // temporary folder, away from the real user's files.
                        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(s_root, "appdata"));
                        CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "facebook"), Path.Combine(s_root, "facebook"));
                        Environment.SetEnvironmentVariable("VALDEDOR_FACEBOOK", Path.Combine(s_root, "facebook"));
                    }
                    return s_root;
                }
            }
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        static void SaveCamera(string path, int width, int height)
        {
            using (Bitmap image = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Left);
                using (Brush brush = new SolidBrush(Right))
                    g.FillRectangle(brush, width / 2, 0, width - width / 2, height);
                image.Save(path);
            }
        }
    }
}
