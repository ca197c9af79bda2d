// Stand-in for the cameras themselves: each image file in one folder is a camera, named after the
// file. The folder is the one that VALDEDOR_CAMERAS names, by default "cameras" beside the program.
using System;
using System.IO;
using System.Linq;

namespace Devices
{
    public static class CameraFolder
    {
        public const string Variable = "VALDEDOR_CAMERAS";

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(Variable);
                return string.IsNullOrEmpty(folder) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cameras") : folder;
            }
        }

        public static string[] Images()
        {
            if (!Directory.Exists(Folder))
                return new string[0];
            string[] extensions = { ".png", ".jpg", ".jpeg", ".bmp" };
            return Directory.GetFiles(Folder).Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        public static string Name(string image)
        {
            return Path.GetFileNameWithoutExtension(image);
        }
    }
}
