/*
 * Tests FacebookPhotoUpload and the console's sign-in against a folder tree under
 * TestEnvironment.Root\facebook. In that tree, users\<token>.txt lists the page ids a token
 * administers, pages\<id>\page.txt holds a page's details, and uploads land in
 * pages\<id>\albums\<folder>, each folder holding a name.txt and the photos. Each test builds its
 * own uploader and drives Initialize, UploadPhoto, RequestShutdown and Shutdown, then reads the
 * albums back through Albums. The class is in the "Booth" collection, so xUnit never runs it in
 * parallel with the kiosk tests that share the console and the pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Facebook;
using Xunit;

namespace valdedor.Tests
{
    [Collection("Booth")]
    public class FacebookTests
    {
        public FacebookTests()
        {
            // Fails early if the shared Booth console is missing, before any test uses it.
            Assert.NotNull(Booth.Main);
        }

        /// <summary>
        /// Lists a page's albums as "name: photo count", ordered by folder path with ordinal
        /// comparison rather than by album name. For example, a folder whose name.txt reads "A 1"
        /// and that holds 150 .jpg files gives "A 1: 150". Directory.GetDirectories throws if the
        /// page has no albums folder yet.
        /// </summary>
        static string[] Albums(string pageId)
        {
            string albums = Path.Combine(TestEnvironment.Root, "facebook", "pages", pageId, "albums");
            return Directory.GetDirectories(albums).OrderBy(a => a, StringComparer.Ordinal).Select(a => File.ReadAllText(Path.Combine(a, "name.txt")) + ": " + Directory.GetFiles(a, "*.jpg").Length).ToArray();
        }

        [Fact]
        public void OnlyAnAdministeredPageCanBeInitialised()
        {
            // The fourth argument prefixes the local photo files, as the "lote_*.jpg" count below
            // shows.
            FacebookPhotoUpload admin = new FacebookPhotoUpload(Booth.UserToken, "1001", "Album admin", "admin_");
            Assert.Equal(FacebookPhotoUpload.Result.Ok, admin.Initialize());
            admin.Shutdown();

            // The same user token gets NoFanPageAdmin for page 1003, while a token with no users
            // file makes Initialize throw FacebookOAuthException instead of returning a result.
            Assert.Equal(FacebookPhotoUpload.Result.NoFanPageAdmin, new FacebookPhotoUpload(Booth.UserToken, "1003", "Album", "x_").Initialize());
            Assert.Throws<FacebookOAuthException>(() => new FacebookPhotoUpload("token-desconocido", "1001", "Album", "x_").Initialize());
        }

        [Fact]
        public void ASignInThatDoesNotAdministerEveryPageEndsWithTheConsoleClosed()
        {
            // Token "solo-1001" administers page 1001 alone, so a sign-in with it does not cover
            // every page the console needs.
            File.WriteAllText(Path.Combine(TestEnvironment.Root, "facebook", "users", "solo-1001.txt"), "1001");
            List<PhotoType> types = PhotoType.Types;
            bool messageShown = false;
            Main console = null;
            try
            {
                // The handlers are registered before the console is shown, because the login form
                // and the error box appear while it opens.
                Ui.Run(() =>
                {
                    Ui.WhenShown<FacebookLoginForm>(login =>
                    {
                        Ui.Find<TextBox>(login, "tokenText").Text = "solo-1001";
                        Ui.Click(login, "okBtn");
                    });
                    Ui.WhenShown<Form>(box => { messageShown = true; box.Close(); }, "Error");
                    console = new Main();
                    console.Show();
                    // Pumps the UI until the console has disposed itself after the failed sign-in.
                    Ui.Pump(() => console.IsDisposed);
                });
                Assert.True(messageShown);
            }
            finally
            {
                // Puts Main.I and PhotoType.Types back, so later tests in the collection see the
                // shared console's values even if the new console replaced them.
                Main.I = Booth.Main;
                PhotoType.Types = types;
            }
        }

        [Fact]
        public void UploadsFillDatedAlbumsOf150AndClosingWaitsForTheQueue()
        {
            // All 151 photos are queued before Initialize, so none can be sent yet; all stay
            // queued and are saved as lote_ files in LocalApplicationData\valdedor\fotos.
            FacebookPhotoUpload upload = new FacebookPhotoUpload(Booth.UserToken, "1002", "Album lote", "lote_");
            using (Bitmap photo = new Bitmap(30, 20))
                for (int i = 0; i < 151; i++)
                    upload.UploadPhoto(photo);
            Assert.Equal(151, upload.ImagesToGo);
            Assert.False(upload.CanShutDown);
            string photos = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "valdedor\\fotos");
            Assert.Equal(151, Directory.GetFiles(photos, "lote_*.jpg").Length);

            Assert.Equal(FacebookPhotoUpload.Result.Ok, upload.Initialize());
            // The wait dialog stays open until it closes itself; the assertion after it requires
            // the queue to be empty by then.
            upload.RequestShutdown();
            Ui.Run(() => new FacebookUploadWait(new List<FacebookPhotoUpload> { upload }).ShowDialog());
            Assert.True(upload.CanShutDown);
            upload.Shutdown();

            // Albums are named "<base> <dd/MM/yyyy> <n>" and hold at most 150 photos, so 151
            // uploads give album 1 with 150 photos and album 2 with 1. The filter drops other
            // tests' albums on page 1002.
            string album = "Album lote " + DateTime.Now.ToString("dd/MM/yyyy");
            Assert.Equal(new[] { album + " 1: 150", album + " 2: 1" }, Albums("1002").Where(a => a.StartsWith("Album lote")).ToArray());
        }

        [Fact]
        public void APhotoThatCannotBeUploadedIsTriedAgain()
        {
            // Page 1004 is built from scratch: the second line of page.txt is its token, and
            // users\reintento.txt lets token "reintento" administer it.
            string facebook = Path.Combine(TestEnvironment.Root, "facebook");
            string page = Path.Combine(facebook, "pages", "1004", "page.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(page));
            File.WriteAllText(Path.Combine(facebook, "users", "reintento.txt"), "1004");
            File.WriteAllText(page, "Evento Reintento\ntoken-1004");
            FacebookPhotoUpload upload = new FacebookPhotoUpload("reintento", "1004", "Album reintento", "reintento_");
            Assert.Equal(FacebookPhotoUpload.Result.Ok, upload.Initialize());

            // The page's token changes, as when the connection drops: the upload fails and waits.
            File.WriteAllText(page, "Evento Reintento\ntoken-otro");
            using (Bitmap photo = new Bitmap(30, 20))
                upload.UploadPhoto(photo);
            // After 1.5 s the failed photo must still be queued rather than dropped.
            System.Threading.Thread.Sleep(1500);
            Assert.False(upload.CanShutDown);

            File.WriteAllText(page, "Evento Reintento\ntoken-1004");
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            // Polls for up to 10 s for the albums folder that the retried upload creates. Shutdown
            // follows either way, and the assertion catches an upload that never happened.
            while (!Directory.Exists(Path.GetDirectoryName(page) + "/albums") && watch.ElapsedMilliseconds < 10000)
                System.Threading.Thread.Sleep(100);
            upload.Shutdown();
            Assert.Equal(new[] { "Album reintento " + DateTime.Now.ToString("dd/MM/yyyy") + " 1: 1" }, Albums("1004"));
        }
    }
}
