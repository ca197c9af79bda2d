// Stand-in for the Facebook C# SDK and Facebook's Graph service, which no registry serves and this
// machine can't reach. The service's work is done on a local folder, the one VALDEDOR_FACEBOOK
// names (by default "facebook" beside the program):
//   users/<user token>.txt            ids of the pages that the token's user administers, one a line
//   pages/<page id>/page.txt          the page's name, then its page token
//   pages/<page id>/albums/<album id>/name.txt and the album's photos
// Answers are IDictionary<string, object>, lists IList<object> and numbers long, as the SDK gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Facebook
{
    public class FacebookApiException : Exception
    {
        public FacebookApiException(string message) : base(message) { }
    }

    public class FacebookOAuthException : FacebookApiException
    {
        public FacebookOAuthException(string message) : base(message) { }
    }

    public class FacebookClient
    {
        static readonly object s_sync = new object();
        readonly string m_accessToken;

        public FacebookClient(string accessToken)
        {
            m_accessToken = accessToken;
        }

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("VALDEDOR_FACEBOOK");
                return string.IsNullOrEmpty(folder) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "facebook") : folder;
            }
        }

        static string PageFolder(string pageId)
        {
            return Path.Combine(Folder, "pages", pageId);
        }

        static string[] PageFile(string pageId)
        {
            string file = Path.Combine(PageFolder(pageId), "page.txt");
            if (pageId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(file))
                throw new FacebookApiException("(#803) Some of the aliases you requested do not exist: " + pageId);
            return File.ReadAllLines(file);
        }

        string[] AdministeredPages()
        {
            string file = Path.Combine(Folder, "users", m_accessToken + ".txt");
            if (string.IsNullOrEmpty(m_accessToken) || m_accessToken.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(file))
                return null;
            return File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => l.Trim()).ToArray();
        }

        /// <summary>The page's own token, or a user token of one of its administrators, may act for it.</summary>
        void CheckMayActFor(string pageId)
        {
            string[] page = PageFile(pageId);
            string[] administered = AdministeredPages();
            if (page[1] != m_accessToken && (administered == null || !administered.Contains(pageId)))
                throw new FacebookOAuthException("(#200) The user hasn't authorized the application to perform this action");
        }

        static string AlbumFolder(string albumId)
        {
            string pages = Path.Combine(Folder, "pages");
            if (Directory.Exists(pages) && albumId.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
                foreach (string page in Directory.GetDirectories(pages))
                {
                    string album = Path.Combine(page, "albums", albumId);
                    if (Directory.Exists(album))
                        return album;
                }
            throw new FacebookApiException("(#100) Unknown album: " + albumId);
        }

        static string[] Parts(string path)
        {
            return path.Trim('/').Split('/');
        }

        public object Get(string path)
        {
            lock (s_sync)
            {
                string[] parts = Parts(path);
                if (parts.Length == 2 && parts[0] == "me" && parts[1] == "accounts")
                {
                    string[] administered = AdministeredPages();
                    if (administered == null)
                        throw new FacebookOAuthException("Invalid OAuth access token.");
                    List<object> data = new List<object>();
                    foreach (string pageId in administered)
                    {
                        string[] page = PageFile(pageId);
                        data.Add(new Dictionary<string, object> { { "id", pageId }, { "name", page[0] }, { "access_token", page[1] } });
                    }
                    return new Dictionary<string, object> { { "data", data } };
                }
                if (parts.Length == 2 && parts[1] == "albums")
                {
                    CheckMayActFor(parts[0]);
                    List<object> data = new List<object>();
                    string albums = Path.Combine(PageFolder(parts[0]), "albums");
                    if (Directory.Exists(albums))
                        foreach (string album in Directory.GetDirectories(albums).OrderBy(a => a, StringComparer.Ordinal))
                            data.Add(new Dictionary<string, object>
                            {
                                { "id", Path.GetFileName(album) },
                                { "name", File.ReadAllText(Path.Combine(album, "name.txt")) },
                                { "count", (long)Directory.GetFiles(album, "*.jpg").Length }
                            });
                    return new Dictionary<string, object> { { "data", data } };
                }
                throw new FacebookApiException("Unknown path: " + path);
            }
        }

        public object Post(string path, object parameters)
        {
            lock (s_sync)
            {
                IDictionary<string, object> args = (IDictionary<string, object>)parameters;
                string[] parts = Parts(path);
                if (parts.Length == 2 && parts[1] == "albums")
                {
                    CheckMayActFor(parts[0]);
                    string albums = Path.Combine(PageFolder(parts[0]), "albums");
                    Directory.CreateDirectory(albums);
                    string id = parts[0] + "_" + (Directory.GetDirectories(albums).Length + 1);
                    Directory.CreateDirectory(Path.Combine(albums, id));
                    File.WriteAllText(Path.Combine(albums, id, "name.txt"), (string)args["name"]);
                    return new Dictionary<string, object> { { "id", id } };
                }
                if (parts.Length == 2 && parts[1] == "photos")
                {
                    string album = AlbumFolder(parts[0]);
                    CheckMayActFor(Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(album))));
                    FacebookMediaObject source = args["source"] as FacebookMediaObject;
                    if (source == null || source.Value == null)
                        throw new FacebookApiException("(#324) Requires upload file");
                    string id = parts[0] + "_" + (Directory.GetFiles(album, "*.jpg").Length + 1);
                    File.WriteAllBytes(Path.Combine(album, id + ".jpg"), source.Value);
                    return new Dictionary<string, object> { { "id", id } };
                }
                throw new FacebookApiException("Unknown path: " + path);
            }
        }
    }

    public class FacebookMediaObject
    {
        public string ContentType { get; set; }
        public string FileName { get; set; }

        internal byte[] Value { get; private set; }

        public FacebookMediaObject SetValue(byte[] value)
        {
            Value = value;
            return this;
        }
    }

    public class FacebookOAuthClient
    {
        public string AppId { get; set; }
        public string AppSecret { get; set; }

        public Uri GetLoginUrl(IDictionary<string, object> parameters)
        {
            string query = "client_id=" + Uri.EscapeDataString(AppId ?? "");
            foreach (KeyValuePair<string, object> p in parameters)
                query += "&" + Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value));
            return new Uri("https://www.facebook.com/dialog/oauth?" + query);
        }
    }

    public class FacebookOAuthResult
    {
        public FacebookOAuthResult(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; private set; }
    }

    public class FacebookApiEventArgs : EventArgs
    {
        public bool Cancelled { get; set; }
        public Exception Error { get; set; }
    }
}
