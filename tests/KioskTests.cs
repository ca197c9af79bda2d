/*
 * Drives the kiosk's UserForm as a visitor would. It invokes the protected OnMouseDown at screen
 * coordinates and reads the private currentScreen field through reflection to follow the screens.
 * Submitting is checked through its effects: a JPEG in a fresh save folder, pages in a new PDF
 * under Documents\PDF, a photo in the page's dated albums, a message in the maildir named by
 * TEST_MAILDIR, and the counts in MetricsCollector. The tests change the shared Config.I,
 * Settings.I and MetricsCollector.I.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace valdedor.Tests
{
    /// <summary>The kiosk's jobs, touched through its screens, with the real printer and mail server.</summary>
    [Collection("Booth")]
    public class KioskTests
    {
        public KioskTests()
        {
            // The shared console must exist, because every kiosk form is built on it.
            Assert.NotNull(Booth.Main);
            // As the console does when it opens the kiosk, its test capture is stopped first.
            Ui.Run(() => { if (Booth.Camera.IsCapturing) Ui.Click(Booth.Main, "initCaptureBtn"); });
        }

        static Screen.Id Current(UserForm form)
        {
            // Relies on the private field name currentScreen; renaming that field breaks every
            // test that waits for a screen.
            return ((Screen)typeof(UserForm).GetField("currentScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).ScreenId;
        }

        static void Touch(UserForm form, int x, int y)
        {
            // Calls Control.OnMouseDown directly, as one left click at client coordinates, without
            // going through Windows input.
            MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            onMouseDown.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        static void WaitFor(UserForm form, Screen.Id screen, int milliseconds = 5000)
        {
            // Pumps the UI until the form shows the screen or the time runs out, 5 s by default.
            Ui.Pump(() => Current(form) == screen, milliseconds);
        }

        static string SaveFolder()
        {
            // Each call makes a new folder, named with an "N" GUID (no hyphens), so the single
            // saved JPEG can be picked with Single.
            string folder = Path.Combine(TestEnvironment.Root, "guardadas-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Settings.I.SaveTo = folder;
            return folder;
        }

        static UserForm FormWithPhoto()
        {
            UserForm form = new UserForm(Booth.Main);
            // Supplies a 900×600 preview and a solid-colour 1800×1200 full photo. The saved and
            // mailed images are later checked at 1800×1200.
            form.PhotoCaptured = new Bitmap(900, 600);
            form.PhotoCapturedFull = new Bitmap(1800, 1200);
            using (Graphics g = Graphics.FromImage(form.PhotoCapturedFull))
                g.Clear(Color.FromArgb(255, 10, 120, 200));
            return form;
        }

        static int PhotosIn(string pageId, string albumBase)
        {
            string albums = Path.Combine(TestEnvironment.Root, "facebook", "pages", pageId, "albums");
            string dated = albumBase + " " + DateTime.Now.ToString("dd/MM/yyyy");
            // Counts JPEGs across every album whose name starts with the base and today's date, so
            // numbered albums all add up. The count is 0 if the page has no albums folder yet.
            return !Directory.Exists(albums) ? 0 : Directory.GetDirectories(albums)
                .Where(a => File.ReadAllText(Path.Combine(a, "name.txt")).StartsWith(dated))
                .Sum(a => Directory.GetFiles(a, "*.jpg").Length);
        }

        static void Eventually(Func<bool> condition, int milliseconds = 30000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(100);
            // Checks the condition once more after the loop, so it still passes if it became true
            // during the last sleep; otherwise it fails with "timed out".
            Assert.True(condition(), "timed out");
        }

        [Fact]
        public void EachTouchMovesTheVisitThroughTheScreens()
        {
            Ui.Run(() =>
            {
                Config.I.PhotoTime = 1;
                SaveFolder();
                UserForm form = new UserForm(Booth.Main);
                form.Show();
                try
                {
                    Assert.Equal(Screen.Id.Country, Current(form));
                    // A touch on the right of the Country screen selects SPLIT_RIGHT. Touching
                    // 1366,300 then picks photo 2, and 1152,632 goes back to Country.
                    Touch(form, 1200, 400);
                    WaitFor(form, Screen.Id.PhotoSelect);
                    Assert.Equal(FanPage.SPLIT_RIGHT, form.SelectedPage);
                    Touch(form, 1366, 300);
                    Assert.Equal(2, form.SelectedPhoto);
                    Touch(form, 1152, 632);
                    WaitFor(form, Screen.Id.Country);
                    // The left side selects SPLIT_LEFT, and 1338,632 moves on through Tutorial and
                    // Capture to Choice; the capture may take up to 15 s.
                    Touch(form, 100, 400);
                    WaitFor(form, Screen.Id.PhotoSelect);
                    Assert.Equal(FanPage.SPLIT_LEFT, form.SelectedPage);
                    Touch(form, 1338, 632);
                    WaitFor(form, Screen.Id.Tutorial);
                    WaitFor(form, Screen.Id.Capture);
                    WaitFor(form, Screen.Id.Choice, 15000);
                    Assert.Equal(new Size(900, 600), form.PhotoCaptured.Size);
                    Assert.Equal(new Size(1800, 1200), form.PhotoCapturedFull.Size);
                    // Pixel (100, 900) of the full photo must match TestEnvironment.Left.
                    Assert.Equal(TestEnvironment.Left.ToArgb(), form.PhotoCapturedFull.GetPixel(100, 900).ToArgb());

                    Assert.True(form.UploadToFacebook);
                    // Touching 1125,589 turns the Facebook upload off. Touching 1348,815 and then
                    // 1120,750 leads back to Capture for another shot.
                    Touch(form, 1125, 589);
                    Assert.False(form.UploadToFacebook);
                    Touch(form, 1348, 815);
                    Touch(form, 1120, 750);
                    WaitFor(form, Screen.Id.Capture);
                    WaitFor(form, Screen.Id.Choice, 15000);
                    // From Choice, 1125,815 returns to PhotoSelect. This time Tutorial and Capture
                    // are advanced by touching 800,450 instead of waiting.
                    Touch(form, 1125, 815);
                    WaitFor(form, Screen.Id.PhotoSelect);
                    Touch(form, 1338, 632);
                    WaitFor(form, Screen.Id.Tutorial);
                    Touch(form, 800, 450);
                    WaitFor(form, Screen.Id.Capture);
                    Touch(form, 800, 450);
                    WaitFor(form, Screen.Id.Choice, 15000);

                    Touch(form, 1125, 589);
                    Assert.False(form.UploadToFacebook);
                    Touch(form, 1171, 693);
                    // The handler is set before the touch at 1320,750, because the box it answers
                    // with No opens during that touch and blocks until it is answered.
                    Ui.WhenShown<Form>(box => box.DialogResult = DialogResult.No);
                    Touch(form, 1320, 750);
                    WaitFor(form, Screen.Id.Done);
                    // From Done, 1120,754 starts a new visit at Country.
                    Touch(form, 1120, 754);
                    WaitFor(form, Screen.Id.Country);
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void ASecondCaptureBeforeTheFrameComposesThePhotoOnce()
        {
            Ui.Run(() =>
            {
                UserForm form = new UserForm(Booth.Main);
                form.AddCameraControl();
                // NewComposedImage is an event, so reflection reads its private backing delegate
                // to count its handlers.
                FieldInfo handlers = typeof(CameraControl).GetField("NewComposedImage", BindingFlags.NonPublic | BindingFlags.Instance);
                try
                {
                    form.CapturePhoto();
                    // Two captures before any composed frame arrives must attach only one handler,
                    // so the photo is composed once; the test then pumps until the photo is set.
                    form.CapturePhoto();
                    Assert.Single(((Delegate)handlers.GetValue(form.CameraCtrl)).GetInvocationList());
                    Ui.Pump(() => form.PhotoCaptured != null);
                }
                finally
                {
                    // Clears the handlers before the control is removed, so none stays attached to
                    // the disposed form.
                    handlers.SetValue(form.CameraCtrl, null);
                    form.RemoveCameraControl();
                    form.Dispose();
                }
            });
        }

        [Fact]
        public void SubmitSavesPrintsTheCopiesAndUploadsToTheChosenHalfsPage()
        {
            string pdfs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");
            // Lists the PDFs already present, so the one printed here can be found with Except.
            string[] pdfsBefore = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs, "*.pdf") : new string[0];
            // Takes the album counts before submitting, to compare with them after the upload
            // completes.
            int left = PhotosIn("1001", "Evento Izquierda"), right = PhotosIn("1002", "Evento Derecha");
            string saved = null;
            Ui.Run(() =>
            {
                saved = SaveFolder();
                // Printer1 is set to the printer named "PDF", whose output is looked for in
                // Documents\PDF.
                Config.I.Printer1.Printer = "PDF";
                // Makes sure today's metrics entry exists before its PrintsDone is read.
                MetricsCollector.I.EnsureMetricsDayExists();
                int prints = MetricsCollector.I.Metrics[MetricsCollector.I.Today].PrintsDone;
                UserForm form = FormWithPhoto();
                form.SelectedPage = FanPage.SPLIT_RIGHT;
                form.UploadToFacebook = true;
                Ui.WhenShown<Form>(box => box.DialogResult = DialogResult.Yes);
                // PhotoSubmit(2), after the box is answered Yes, yields a two-page PDF yet raises
                // PrintsDone by only 1.
                form.PhotoSubmit(2);
                form.Dispose();
                Assert.Equal(prints + 1, MetricsCollector.I.Metrics[MetricsCollector.I.Today].PrintsDone);
            });

            using (Image jpeg = Image.FromFile(Directory.GetFiles(saved, "*.jpg").Single()))
            {
                Assert.Equal(new Size(1800, 1200), jpeg.Size);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, jpeg.RawFormat.Guid);
            }
            // Waits up to 30 s for a new, non-empty PDF, then 500 ms more, because the file can
            // still be growing when it first has content.
            Eventually(() => Directory.Exists(pdfs) && Directory.GetFiles(pdfs, "*.pdf").Except(pdfsBefore).Any(f => new FileInfo(f).Length > 0));
            Thread.Sleep(500);
            string pdf = File.ReadAllText(Directory.GetFiles(pdfs, "*.pdf").Except(pdfsBefore).Single());
            // Counts page objects, "/Type /Page" not followed by "s", so the /Pages tree node is
            // left out.
            Assert.Equal(2, Regex.Matches(pdf, @"/Type\s*/Page(?!s)").Count);
            // The upload completes later, so the test polls; only page 1002, for the chosen right
            // half, gains a photo.
            Eventually(() => PhotosIn("1002", "Evento Derecha") == right + 1);
            Assert.Equal(left, PhotosIn("1001", "Evento Izquierda"));
        }

        [Fact]
        public void MailIsSentWithThePhotoAndAnInvalidAddressIsRefused()
        {
            Ui.Run(() =>
            {
                SaveFolder();
                UserForm form = FormWithPhoto();
                ScreenChoice choice = new ScreenChoice(form);
                choice.Open();
                form.UploadToFacebook = false;
                TextBox email = form.Controls.OfType<TextBox>().Single();

                // With an invalid address, the error box is closed, the choice stays put (None)
                // and the text turns DarkRed.
                email.Text = "esto no es un mail";
                Ui.WhenShown<Form>(box => box.Close());
                choice.OnMouseDown(new Point(1320, 750));
                Assert.Equal(Screen.Id.None, choice.SwitchTo);
                Assert.Equal(Color.DarkRed, email.ForeColor);

                // With a valid address and the box answered No, the choice switches to Done and
                // the address is recorded in Mails.
                email.Text = "visita@ejemplo.com";
                Ui.WhenShown<Form>(box => box.DialogResult = DialogResult.No);
                choice.OnMouseDown(new Point(1320, 750));
                Assert.Equal(Screen.Id.Done, choice.SwitchTo);
                Assert.Contains("visita@ejemplo.com", MetricsCollector.I.Mails);
                choice.Close();
                form.Dispose();
            });

            string[] message = null;
            Eventually(() =>
            {
                // Reads every message in the maildir's "new" folder and keeps the first whose To:
                // header names the visitor.
                message = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("TEST_MAILDIR"), "new"))
                    .Select(File.ReadAllLines).FirstOrDefault(m => m.Any(l => l.StartsWith("To:") && l.Contains("visita@ejemplo.com")));
                return message != null;
            });
            // The attachment starts at the line naming foto.jpg in its part header. Its body
            // begins after the next blank line and runs in base64 until a blank line or a MIME
            // boundary starting with "--".
            int header = Array.FindIndex(message, l => l.Contains("foto.jpg"));
            int start = Array.FindIndex(message, header, l => l.Length == 0) + 1;
            string base64 = string.Concat(message.Skip(start).TakeWhile(l => l.Length > 0 && !l.StartsWith("--")));
            using (Image photo = Image.FromStream(new MemoryStream(Convert.FromBase64String(base64))))
                Assert.Equal(new Size(1800, 1200), photo.Size);
        }

        [Fact]
        public void MetricsCountPerDayAndKeepAddressesAcrossAReload()
        {
            MetricsCollector metrics = MetricsCollector.I;
            // The metrics folder is made beside the program, whatever the working folder.
            string workingFolder = Environment.CurrentDirectory;
            // Deletes the metrics folder, so the Add calls below must recreate it.
            Directory.Delete(Path.GetDirectoryName(metrics.MetricsLocation), true);
            Environment.CurrentDirectory = TestEnvironment.Root;
            try
            {
                metrics.AddPhotoTaken();
                metrics.AddPrintsDone();
                metrics.AddMail("otra@ejemplo.com");
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
            }
            // Today's totals include counts added by earlier tests in the same process.
            MetricsCollector.MetricsDay today = metrics.Metrics[metrics.Today];

            // A new instance loads the same file. MetricsCollector.I is then set back to the
            // shared instance, so later tests use that one.
            MetricsCollector reloaded = new MetricsCollector();
            reloaded.Load();
            MetricsCollector.I = metrics;

            Assert.Equal(today.PhotosTaken, reloaded.Metrics[metrics.Today].PhotosTaken);
            Assert.Equal(today.PrintsDone, reloaded.Metrics[metrics.Today].PrintsDone);
            Assert.Contains("otra@ejemplo.com", reloaded.Mails);
            // The file holds one line per day with the date, photos taken and prints done, each
            // quoted and separated by semicolons.
            Assert.Contains("\"" + metrics.Today + "\";\"" + today.PhotosTaken + "\";\"" + today.PrintsDone + "\"", File.ReadAllLines(metrics.MetricsLocation));
        }
    }
}
