/*
 * Checks the program's config and settings rules through the shared Config.I and Settings.I
 * instances. It covers defaults when no file exists, taking over an old file, a full save and load
 * round trip, and what the settings report about pages and layout. Each config is built by Fresh,
 * so a test can work on its own file without disturbing the shared config.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace valdedor.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, and these tests need
    /// that because they share Config.I, Settings.I and files on disk.
    /// </summary>
    [Collection("Booth")]
    public class ProgramRulesTests
    {
        public ProgramRulesTests()
        {
            Assert.NotNull(Booth.Main);
        }

        static Config Fresh(string fileName)
        {
            // Config.I is put back after construction, so whatever the constructor does to the
            // shared instance is undone and the new config stands alone.
            Config current = Config.I;
            Config config = new Config();
            config.FileName = fileName;
            Config.I = current;
            return config;
        }

        [Fact]
        public void ConfigDefaultsStayWhenThereIsNoFileAndAnOldFileIsTakenOver()
        {
            Config config = Fresh("nuevo.cfg");
            config.Load();
            Assert.Null(config.Camera);
            Assert.Equal(new[] { 10, 100, 152, 0 }, new[] { config.PhotoTime, config.PrintScale, config.Printer2.PhotoWidth, config.Printer1.PhotoRotate });
            Assert.Equal(Color.FromArgb(255, 0, 255, 152), config.ChromaKeyConfig.KeyColor);
            Assert.Equal(0.188f, config.ChromaSpillConfig.EdgeFeather);

            // Saving a file named valdedor.cfg and then loading the new config again must carry
            // its camera over and remove the old file.
            Config old = Fresh("valdedor.cfg");
            old.Camera = "camara-b";
            old.Save();
            config.Load();
            Assert.Equal("camara-b", config.Camera);
            Assert.False(File.Exists(old.FilePath));
            // The file written by the test is removed, so the next run starts again with no
            // nuevo.cfg.
            File.Delete(config.FilePath);
        }

        [Fact]
        public void ConfigRoundTripsEveryField()
        {
            Config config = Fresh("vuelta.cfg");
            config.Camera = "camara-b";
            config.PhotoTime = 5;
            config.PrintScale = 75;
            config.Crop = 3;
            config.RCrop = 4;
            config.Printer1.Printer = "PDF";
            config.Printer2.PhotoY = 9;
            config.ChromaKeyConfig.Enabled = false;
            config.ChromaKeyConfig.KeyColor = Color.FromArgb(255, 10, 20, 30);
            config.ChromaKeyConfig.ValueFeather = 0.5f;
            config.ChromaSpillConfig.AlphaStrength = 0.25f;
            config.Save();

            Config loaded = Fresh("vuelta.cfg");
            loaded.Load();
            Assert.Equal("camara-b", loaded.Camera);
            Assert.Equal(new[] { 5, 75, 3, 4, 9 }, new[] { loaded.PhotoTime, loaded.PrintScale, loaded.Crop, loaded.RCrop, loaded.Printer2.PhotoY });
            Assert.Equal("PDF", loaded.Printer1.Printer);
            Assert.False(loaded.ChromaKeyConfig.Enabled);
            Assert.Equal(Color.FromArgb(255, 10, 20, 30), loaded.ChromaKeyConfig.KeyColor);
            Assert.Equal(0.5f, loaded.ChromaKeyConfig.ValueFeather);
            Assert.Equal(0.25f, loaded.ChromaSpillConfig.AlphaStrength);
            // Printer indexes other than 0 map to the second printer: both 1 and -1 give Printer2.
            Assert.Same(loaded.Printer2, loaded.GetConfigPrinter(1));
            Assert.Same(loaded.Printer2, loaded.GetConfigPrinter(-1));
        }

        [Fact]
        public void SettingsListThePagesWithTheirSplitAndTheLayout()
        {
            Settings settings = Settings.I;
            Assert.Equal(2, settings.FanPageCount);
            Assert.Equal(new[] { "1001", "1002" }, new[] { settings.GetFanPage(0), settings.GetFanPage(1) });
            Assert.Equal("Evento Derecha", settings.GetFanPageAlbumName(1));
            Assert.Equal(new[] { FanPage.SPLIT_LEFT, FanPage.SPLIT_RIGHT }, new[] { settings.GetFanPageSplit(0), settings.GetFanPageSplit(1) });
            Assert.True(settings.ScreenSplited);
            Assert.Equal("127.0.0.1", settings.SmtpHost);
            Assert.Equal(new Rectangle(1310, 740, 190, 66), settings.GetLayoutRect("ok"));
            Assert.Equal(12, settings.GetLayoutAttrInt("email", "fontSize", 0));
            Assert.Equal(0, settings.DifWidth);
        }
    }
}
