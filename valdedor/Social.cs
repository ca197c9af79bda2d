/*
 * Reads a JPEG from a fixed path into a Facebook media object, then creates an OAuth client from
 * the app id and secret and asks it for a login URL with a token response in popup display. All of
 * this happens in the constructor.
 */
using System.Collections.Generic;
using Facebook;
using System.IO;

namespace valdedor 
{
  public class Social
  {
    protected FacebookClient fb;
    protected FacebookOAuthClient fbo;

    /// <summary>
    /// Only appId and appSecret are used in this class, when the OAuth client is built.
    /// </summary>
    protected string appId = "YOUR_FACEBOOK_APP_ID";
    protected string appSecret = "YOUR_FACEBOOK_APP_SECRET";
    protected string fanPageId = "YOUR_FAN_PAGE_ID";
    protected string albumId = "YOUR_ALBUM_ID";

    public Social()
    {
      string filePath = @"C:\samples\sample.jpg";

      // The file name is stored without its folder; ReadAllBytes throws if the file does not
      // exist.
      FacebookMediaObject fmo = new FacebookMediaObject() { ContentType = "image/jpeg", FileName = Path.GetFileName(filePath) };
      fmo.SetValue(File.ReadAllBytes(filePath));

      fbo = new FacebookOAuthClient() { AppId = appId, AppSecret = appSecret };

      IDictionary<string, object> parameters = new Dictionary<string, object>();
      // Requests a token response and popup display in the generated login URL.
      parameters["response_type"] = "token";
      parameters["display"] = "popup";

      var url = fbo.GetLoginUrl(parameters);
    }
  }
}
