/*
 * Thin wrappers over Graph API calls for a page's albums: listing them, optionally keeping only
 * those whose names contain a filter, and creating a named album. FacebookPhotoUpload calls them
 * with the page's own client to find or add the day's album.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Facebook;

namespace valdedor
{
    public class FacebookUtil
    {
        public static List<FacebookAlbum> GetAlbums(FacebookClient _fbc, String _id, String _nameFilter)
        {
            List<FacebookAlbum> _all = GetAlbums(_fbc, _id);
            List<FacebookAlbum> _matching = new List<FacebookAlbum>();
            foreach (FacebookAlbum _a in _all)
                if (_a.Name.Contains(_nameFilter))
                    _matching.Add(_a);
            return _matching;
        }

        public static List<FacebookAlbum> GetAlbums(FacebookClient _fbc, String _id)
        {
            var result = (IDictionary<string, object>)_fbc.Get("/" + _id + "/albums");
            var data = (IList<object>)result["data"];
            List<FacebookAlbum> _albums = new List<FacebookAlbum>();
            foreach (IDictionary<string, object> _album in data)
            {
                _albums.Add(new FacebookAlbum(_album));
            }
            return _albums;
        }
        public static String CreateAlbum(FacebookClient _fbc, String _id, String _albumName)
        {
            try
            {
                var _parameters = new Dictionary<string, object>();
                _parameters["name"] = _albumName;
                var _result = (IDictionary<string, object>)_fbc.Post("/" + _id + "/albums", _parameters);
                return (String)_result["id"];
            }
            catch (Exception)
            {
                // A failed post, or a response with no "id" key, returns null instead of throwing.
                return null;
            }
        }
    }
}
