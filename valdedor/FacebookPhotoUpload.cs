/*
 * Uploads photos to albums of a Facebook page on a background thread while the caller keeps taking
 * pictures. UploadPhoto saves each image as a JPEG in a local folder and queues its path. The
 * worker started by Initialize dequeues paths and picks the highest-numbered album for the day's
 * album name, creating one when none exists or the last one holds 150 photos. It then posts the
 * file with the page's own access token, and the queue is shared between threads under the sync
 * lock. Shutdown waits for the worker, which ends once shutdown is requested and an iteration
 * finds the queue empty.
 */
using System;
using System.IO;
using Facebook;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Threading;

namespace valdedor
{
    public class FacebookAlbum
    {
        public String Id;
        public int Count;
        public String Name;

        public FacebookAlbum(String _id,String _name)
        {
            Id = _id;
            Name = _name;
            Count = 0;
        }
        /// <summary>
        /// Builds an album from one entry of a Graph API album list; a count that is missing or not
        /// a 64-bit integer leaves Count at 0.
        /// </summary>
        public FacebookAlbum(IDictionary<string, object> _data)
        {
            Name = (String)_data["name"];
            Id = (String)_data["id"];
            try
            {
                Count = (int )(Int64 )_data["count"];
            }
            catch (Exception)
            {
                Count = 0;
            }
        }
    }

    public class FacebookPhotoUpload
    {
        public enum Result
        {
            Ok, NoFanPageAdmin, Error
        }

        protected String fanPageId;
        /// <summary>
        /// An album whose Count reaches this value is treated as full, and the next upload goes to
        /// a new album numbered one higher.
        /// </summary>
        protected const int albumMaxPhotos = 150;
        protected String photoBaseName;

        protected String albumBaseName = "Album Evento";
        /// <summary>
        /// Set by Initialize to albumBaseName plus the current date, so each day's photos go to a
        /// separate series of albums whose names end in " 1", " 2" and so on.
        /// </summary>
        protected String albumName;
        protected FacebookClient fb;
        protected string fanPageAccessToken;
        protected FacebookClient fbFanPage;
        /// <summary>
        /// Refetched from the page before every upload attempt and filtered to names containing
        /// albumName.
        /// </summary>
        protected List<FacebookAlbum> albums;
        protected FacebookAlbum currentAlbum;
        protected int currentAlbumNumber;
        protected int photoNumber;

        protected Object sync;

        protected String photoFolder;
        protected Queue<String> images;
        protected Thread uploadThread;
        protected bool mustShutDown;
        protected bool hasShutDown;

        /// <summary>
        /// A photo the worker has already dequeued and is still uploading is not counted, so 0 does
        /// not mean the last upload has finished.
        /// </summary>
        public int ImagesToGo
        {
            get
            {
                lock (sync)
                {
                    return images.Count; 
                }
            }
        }
        public FacebookPhotoUpload(String _accessToken, String _fanPageId, String _albumBaseName, String _photoBaseName)
        {
            uploadThread = null;
            photoBaseName = _photoBaseName;
            fanPageId = _fanPageId;
            mustShutDown = false;

            albumBaseName = _albumBaseName;
            fb = new FacebookClient(_accessToken);
            sync = new Object();
            images = new Queue<string>();
            uploadThread = null;
            currentAlbumNumber = 0;
            photoFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "valdedor\\fotos");
            hasShutDown = false;
            Directory.CreateDirectory(photoFolder);
        }
        /// <summary>
        /// Same count as ImagesToGo, read under the same lock.
        /// </summary>
        public bool CanShutDown
        {
            get
            {
                lock (sync)
                {
                    return images.Count == 0;
                }
            }
        }
        public Result Initialize()
        {
            
             // The page token comes from the user's /me/accounts list; if no account there has
             // this id, null is returned and no worker is started.
             fanPageAccessToken = GetObjectAccessTokenById(fanPageId);
             if (fanPageAccessToken == null)
                 return Result.NoFanPageAdmin;
             fbFanPage = new FacebookClient(fanPageAccessToken);
            albumName = albumBaseName + String.Format(" {0:dd/MM/yyyy}", DateTime.Now);
            int _result = 1;

            // Photos queued before this point wait in the queue; nothing uploads them until the
            // worker runs.
            uploadThread = new Thread(new ThreadStart(UploadWorker));
            uploadThread.Start();
            if (0 == _result)
                return Result.Error;
            else
                return Result.Ok;
        }
        public void Shutdown()
        {
            if (uploadThread != null)
            {
                // Setting the flag before Join is required, since the worker loop only ends once
                // it sees mustShutDown.
                mustShutDown = true;
                uploadThread.Join();
            }
        }
        public void RequestShutdown()
        {
            // Only sets the flag and does not wait; the worker keeps running until an iteration
            // finds the queue empty.
            mustShutDown = true;
        }

        protected FacebookAlbum GetOrCreateLastAlbum()
        {
            try
            {
                // The album list, including each album's photo count, is read again from the
                // server on every call.
                albums = FacebookUtil.GetAlbums(fbFanPage, fanPageId, albumName);
            }
            catch (Exception _e)
            {
                Log.Print("ERROR: leyendo albums " + _e.Message);
                return null;
            }
            FacebookAlbum _album = GetLastAlbum();
            if (_album == null)
                _album = CreateAlbum(1);
            else if (_album.Count >= albumMaxPhotos)
                _album = CreateAlbum(GetAlbumNumber(_album) + 1);
            return _album;
        }
        
        public void UploadPhoto(System.Drawing.Image _image)
        {
            // The file name has one-second resolution; the photo's number keeps two photos taken
            // within the same second apart.
            String _photoPath = Path.Combine(photoFolder, String.Format("{1}{0:ddMMyyHHmmss}_{2}.jpg", DateTime.Now, photoBaseName, ++photoNumber));
            _image.Save(_photoPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            lock (sync)
            {
                images.Enqueue(_photoPath);
            }
        }
        protected void UploadWorker()
        {
            // Records whether this iteration dequeued a photo; together with mustShutDown it
            // decides whether the loop continues.
            bool _keepTrying = false;
            
            
            // After shutdown is requested, the loop continues while iterations still dequeue
            // photos. Each remaining photo gets one more try, a failed one is not requeued, and
            // the loop ends at the first empty check.
            do
            {
                String _photo = null;
                lock(sync)
                {
                    if (images.Count > 0)
                    {
                        _photo = images.Dequeue();
                        Log.Print(String.Format("incio subida de {0}", _photo));
                        _keepTrying = true;
                    }
                    else
                        _keepTrying = false; // por defecto, nada que subir => no insistir
                }
                if (_photo != null)
                {
                    FacebookAlbum _album = GetOrCreateLastAlbum();
                    bool _uploaded = false;
                    if (_album != null)
                    {
                        Log.Print(String.Format("subiendo de {0}", _photo));
                        _uploaded = Upload(fbFanPage, _album.Id, _photo);
                        if (_uploaded)
                        {
                            _album.Count++;
                            Log.Print(String.Format("hay {0} fotos en el album {1}", _album.Count, _album.Name));
                        }
                    }
                    else
                        Log.Print("ERROR: no se puede subir la foto a facebook, no hay album disponible, verifique la conexion a internet");
                    // Until shutdown is asked for, a photo that could not be uploaded goes back in
                    // the queue and is tried again a second later.
                    if (!_uploaded && !mustShutDown)
                    {
                        lock (sync) images.Enqueue(_photo);
                        Thread.Sleep(1000);
                    }
                }
                else
                {
                    Thread.Sleep(1000);
                }
            } while (!mustShutDown || _keepTrying); //seguir hasta que nos apaguen y hasta que no quede trabajo por hacer
            hasShutDown = true;
        }

        private FacebookAlbum CreateAlbum(int _number)
        {
            try
            {
                // Album names are albumName, a space and the number, which is the form
                // GetAlbumNumber parses back.
                String _name = String.Format("{0} {1}", albumName, _number);
                Log.Print(String.Format("creando album {0}", _name));
                String _albumId = FacebookUtil.CreateAlbum(fbFanPage, fanPageId, _name);
                if (_albumId != null)
                {
                    Log.Print(String.Format("album {0} creado id {1}", _name, _albumId));
                    FacebookAlbum _album = new FacebookAlbum(_albumId, _name);                                    
                    // Added to the cached list so GetLastAlbum can see it, although
                    // GetOrCreateLastAlbum replaces the list on its next call.
                    albums.Add(_album);
                    return _album;
                }
                else
                {
                    Log.Print("ERROR: creando album " + _name);
                    return null;
                }
            }
            catch (Exception _e)
            {
                Log.Print(String.Format("ERROR: creando album {0}", _e.Message));
                return null;
            }
        }

        private int GetAlbumNumber(FacebookAlbum _album)
        {
            int _val;
            
            // Parses whatever follows albumName: for albumName plus " 3" the remainder is " 3",
            // which Int32.TryParse accepts with its leading space, giving 3. A suffix with
            // letters, or an album named exactly albumName, gives -1.
            if (Int32.TryParse(_album.Name.Substring(albumName.Length), out _val))
                return _val;
            else
                return -1;
        }
        private FacebookAlbum GetLastAlbum()
        {
            // Keeps the album with the highest parsed number and ignores names that give -1. On a
            // tie the first one listed wins, and an empty or all-unnumbered list gives null.
            FacebookAlbum _last = null;
            foreach (FacebookAlbum _album in albums)
            {
                int _n = GetAlbumNumber(_album);
                if (-1 != _n)
                {
                    if (_last == null)
                        _last = _album;
                    else
                    {
                        if (_n > GetAlbumNumber(_last))
                            _last = _album;
                    }
                }
            }
            return _last;
        }
        private String GetObjectAccessTokenByName(String _name)
        {
            // Same lookup as GetObjectAccessTokenById, but matching the account's name field
            // instead of its id.
            var result = (IDictionary<string, object>)fb.Get("/me/accounts");
            var data = (IList<object>)result["data"];

            
            foreach (IDictionary<string,object> _acc in data)
            {
                if (_name.CompareTo((String)_acc["name"]) == 0)
                    return (String)_acc["access_token"];
            }
            return null;
        }

        public bool VerifyAccess()
        {
            // Makes a live request to /me/accounts on each call; exceptions from that request are
            // not caught here.
            return GetObjectAccessTokenById(fanPageId) != null;
        }

        private String GetObjectAccessTokenById(String _id)
        {
            var result = (IDictionary<string, object>)fb.Get("/me/accounts");
            var data = (IList<object>)result["data"];


            foreach (IDictionary<string, object> _acc in data)
            {
                // The token returned is the page's own, which Initialize uses for all album reads
                // and posts.
                if (_id.CompareTo((String)_acc["id"]) == 0)
                    return (String)_acc["access_token"];
            }
            return null;
        }
        private bool Upload(FacebookClient _fbc, String _albumId, String _fileName)
        {
            Log.Print(String.Format("subiendo foto {0}", _fileName));
            bool _ok = true; // todo OK por defecto
            // The whole file is read into memory and sent as a JPEG attachment under the "source"
            // field.
            var mediaObject = new FacebookMediaObject
            {
                ContentType = "image/jpeg",
                FileName = Path.GetFileName(_fileName)
            }.SetValue(File.ReadAllBytes(_fileName));
            var args = new Dictionary<string, object>();
            args["source"] = mediaObject;

            try
            {
                // Any exception from the post counts as a failure, and the worker then requeues
                // the photo unless shutdown has been requested.
                _fbc.Post("/" + _albumId + "/photos", args);
                Log.Print(String.Format("subida ok {0}", _fileName));
            }
            catch (Exception _e)
            {
                Log.Print( String.Format( "{0} error al subir {1}", _fileName, _e.Message));
                _ok = false;
            }
            
            return _ok;
        }

        private void fb_PostCompleted(object sender, FacebookApiEventArgs e)
        {
            if (e.Cancelled)
                return;
            if (e.Error != null)
                return;
        }
    }
}
