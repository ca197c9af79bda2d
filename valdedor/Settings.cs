/*
 * Process-wide configuration held in a single shared instance. Init creates it once (the
 * constructor stores itself in I) and loads an encoded XML file next to the executable. Load reads
 * general options, fan pages, resolution and centering offsets, and mail and SMTP options, then
 * layout rectangles per screen, falling back to built-in defaults drawn for a 1600x900 canvas.
 * Screens read rectangles through GetLayoutRect and extra element attributes through
 * GetLayoutAttrInt. Missing or unparseable attributes become defaults.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using System.Xml;
using System.IO;

using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

using Touchless.Vision.Camera;
using Touchless.Vision.Contracts;

using System.Reflection;

using System.Net.Mime;
namespace valdedor
{
  public class Settings
  {
    /// <summary>
    /// Assigned by every constructor call; Init builds and loads only while it is null.
    /// </summary>
    public static Settings I;

    public int NumPhotos = 4;

    public List<FanPage> FanPages = new List<FanPage>();

    /// <summary>
    /// Layout holds every known element name, defaults included; LayoutElem holds only elements
    /// actually present in the XML.
    /// </summary>
    public Dictionary<string, Rectangle> Layout = new Dictionary<string, Rectangle>();
    public Dictionary<string, XmlElement> LayoutElem = new Dictionary<string, XmlElement>();
    public string SaveTo = @"C:\";
    public string DataDir = "data";
    public int ResWidth = 1600;
    public int ResHeight = 900;

    /// <summary>
    /// Offsets that centre the 1600x900 design on the configured resolution; they stay zero when
    /// auto-adjust is disabled.
    /// </summary>
    public int DifWidth;
    public int DifHeight;
    public bool MailButtonEnabled = true;
    public bool DisableAutoAdjust;
    public bool MailVersion = false;
    public bool MailVersionAutoAdj = true;
    public bool PostToFacebook = true;
    public bool UseFacebook = true;
    public bool AttachPhoto = true;

    public bool ScreenSplited = true;
    public bool Print = false;
    public int FanPageCount;
    public string TOSUrl = "";
    
    public string SmtpHost;
    public int SmtpPort;
    public string SmtpUser;
    public string SmtpPassword;
    public bool SmtpSSL;
    public string SmtpFrom;
    public string SmtpSubject;
    public string SmtpBody;



    public Settings()
    {
      I = this;
    }

    public static void Init()
    {
      if (I == null)
      {
        new Settings();
        I.Load();
      }
    }

    /// <summary>
    /// These accessors index FanPages directly, so an index beyond FanPageCount throws.
    /// </summary>
    public string GetFanPage(int _page)
    {
        return FanPages[_page].Id;
    }

    public string GetFanPageAlbumName(int _page)
    {
        return FanPages[_page].Name;
    }

    public int GetFanPageSplit(int _page)
    {
        return FanPages[_page].Split;
    }

    #region PRIVATE METHODS

    public string GetAppPath()
    {
      // The returned folder path ends with a separator, so file names can be appended directly.
      return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
    }
    public void Load()
    {
      var settings = new XmlDocument();
      // With no resolver, external resources referenced by the document are not fetched.
      settings.XmlResolver = null;

      byte[] b = File.ReadAllBytes(GetAppPath() + "settings.xmb");
      // Each byte is XORed with a mask derived from its position before the bytes are parsed as
      // XML.
      for (int i = 0; i < b.Length; i++)
      {
        b[i] = (byte)(b[i] ^ ((byte)i & 0xFF ^ 129));
      }
      MemoryStream m = new MemoryStream(b);

      settings.Load(m);

      var set = settings["settings"];

      // numPhotos is required; int.Parse throws if it is missing or not a number.
      NumPhotos = int.Parse(set.GetAttribute("numPhotos"));

      string fp = "";
      string fpn = "";
      string fpAlbumName = "";
      int fpSplit = 0;

      // Pages are read as fanPageN, fanPageNAlbumName and fanPageNSplit for N up to 100, stopping
      // at the first N missing either the id or the album name.
      for (int s = 1; s <= 100; s++)
      {
        fp = "fanPage" + s.ToString();
        fpn = GetAttrString(set, fp, "");
        fpAlbumName = GetAttrString(set, fp + "AlbumName", "");
        fpSplit = GetAttrString(set, fp + "Split", "") == "right" ? FanPage.SPLIT_RIGHT : FanPage.SPLIT_LEFT;

        // Page 2 defaults to the right side when it has no split attribute, so two plain pages
        // become left then right.
        if ( ( s == 2 ) && ( !set.HasAttribute( ( fp + "Split" ) ) ) )
        {
          fpSplit = FanPage.SPLIT_RIGHT;
        }

        if ("" == fpn || "" == fpAlbumName)
          break;

        FanPages.Add( new FanPage( fpn, fpAlbumName, fpSplit ) );
        
      }
      FanPageCount = FanPages.Count;

      // Split mode requires both screenMode "split" (the default) and at least two fan pages.
      ScreenSplited = ( GetAttrString( set, "screenMode", "split" ) == "split" ) && ( FanPageCount >= 2 );
      Print = GetAttrBool( set, "print", true );

      ResWidth = GetAttrInt( set, "resWidth", 1600 );
      ResHeight = GetAttrInt( set, "resHeight", 900 );

      XmlElement layout = set["layout"];

      // Without a layout element the design is centred, as with disableAutoAdjust false.
      DisableAutoAdjust = layout != null && GetAttrBool(layout, "disableAutoAdjust", false);
      if ( !DisableAutoAdjust )
      {
        // A resolution of 1920x1080 gives offsets of 160 and 90; a screen smaller than the design
        // gives negative offsets.
        DifWidth = (int) ( (float)(ResWidth - 1600) * 0.5f );
        DifHeight = (int) ( (float)(ResHeight - 900) * 0.5f );
      }
      TOSUrl = GetAttrString( set, "TOSUrl", "" );

      if (set.HasAttribute("dataDir") )
        DataDir = set.GetAttribute("dataDir");

      MailVersion = GetAttrBool(set, "MailVersion", false);
      MailButtonEnabled = GetAttrBool(set, "MailButtonEnabled", true);
      if (set.HasAttribute("saveTo"))
        SaveTo = set.GetAttribute("saveTo");
      else
        SaveTo = GetAppPath();
      // Posting defaults to off and is forced off when UseFacebook is present and false.
      PostToFacebook = GetAttrBool( set, "postToFacebook", false );

      if (set.HasAttribute("UseFacebook"))
      {
        UseFacebook = GetAttrBool(set, "UseFacebook", false);
        if (!UseFacebook)
          PostToFacebook = false;
      }
      else
        UseFacebook = true;

      // The smtp element and its body child are read without null checks, so the file is expected
      // to contain both.
      XmlElement smtp = set["smtp"];
      SmtpHost = GetAttrString(smtp, "host", "");
      SmtpPort = GetAttrInt(smtp, "port", 25);
      SmtpUser = GetAttrString(smtp, "user", "");
      SmtpPassword = GetAttrString(smtp, "password", "");
      // SSL is on only when the attribute parses to exactly 1.
      SmtpSSL = GetAttrInt(smtp, "ssl", 0) == 1;
      SmtpSubject = GetAttrString(smtp, "subject", "");
      SmtpBody = smtp["body"].InnerText;
      SmtpFrom = GetAttrString(smtp, "from", "");
      AttachPhoto = GetAttrBool(smtp, "attachPhoto", true);


      LoadLayout(layout, set);


      MetricsCollector.Init();
    }
    /// <summary>
    /// Each attribute of a present element overrides its default on its own: an "ok" element with
    /// only x="100" gives (100, 740, 190, 66). A missing element or section stores the default
    /// rectangle, and returns null when the section is missing.
    /// </summary>
    private XmlElement LoadLayoutElement(XmlElement layout, string ElementName, Rectangle DefaultRect)
    {
      if (layout != null)
      {
        XmlElement element = layout[ElementName];
        if (element != null)
        {
          Rectangle r = new Rectangle(
            GetAttrInt(element, "x", DefaultRect.X),
            GetAttrInt(element, "y", DefaultRect.Y),
            GetAttrInt(element, "width", DefaultRect.Width),
            GetAttrInt(element, "height", DefaultRect.Height));

          Layout[ElementName] = r;
          LayoutElem[ElementName] = element;
        }
        else
          Layout[ElementName] = DefaultRect;
        return element;
      }
      else
        Layout[ElementName] = DefaultRect;

      return null;
    }
    public Rectangle GetLayoutRect(string name)
    {
      return Layout[name];
    }
    /// <summary>
    /// Works only for elements present in the XML; any other name throws KeyNotFoundException.
    /// </summary>
    public int GetLayoutAttrInt(string _name, string _attr, int _default)
    {
      return GetAttrInt(LayoutElem[_name], _attr, _default);
    }
    private void LoadLayout(XmlElement layout, XmlElement settings)
    {
      // Section names must be spelled exactly as they appear in the XML, including "ScreenChoise".
      XmlElement xCapture = GetSecElem(layout, "ScreenCapture");


      LoadLayoutElement(xCapture, "cameraCtrl", new Rectangle(290, 210, 900, 600));

      LoadLayoutElement(xCapture, "countdown", new Rectangle(1300, 250, 0, 0));

      XmlElement xChoise = GetSecElem(layout, "ScreenChoise");

      LoadLayoutElement(xChoise, "ok", new Rectangle(1310, 740, 190, 66));
      LoadLayoutElement(xChoise, "tryAgain", new Rectangle(1110, 740, 190, 66));
      LoadLayoutElement(xChoise, "facebook", new Rectangle(1123, 666, 60, 60));

      LoadLayoutElement(xChoise, "copyCount1", new Rectangle(1123, 585, 60, 60));
      LoadLayoutElement(xChoise, "copyCount2", new Rectangle(1210, 585, 60, 60));
      LoadLayoutElement(xChoise, "copyCount3", new Rectangle(1300, 585, 60, 60));

      LoadLayoutElement(xChoise, "backToGallery", new Rectangle(1115, 805, 196, 62));
      LoadLayoutElement(xChoise, "termsOfService", new Rectangle(1338, 805, 262, 93));
      LoadLayoutElement(xChoise, "email", new Rectangle(1123, 630, 370, 28));
      LoadLayoutElement(xChoise, "emailCheckbox", new Rectangle(1169, 683, 60, 60));
      

      LoadLayoutElement(xChoise, "photoCapturing", new Rectangle(150, 190, 900, 600));

      XmlElement xDone = GetSecElem(layout, "ScreenDone");

      LoadLayoutElement(xDone, "startAgain", new Rectangle(1110, 744, 190, 66));
      LoadLayoutElement(xDone, "photoCaptured", new Rectangle(128, 178, 900, 600));

      XmlElement xPhotoSelect = GetSecElem(layout, "ScreenPhotoSelect");
      LoadLayoutElement(xPhotoSelect, "photoSel", new Rectangle(1100, 290, 128, 107));
      LoadLayoutElement(xPhotoSelect, "photoSelected", new Rectangle(154, 200, 900, 600));
      LoadLayoutElement(xPhotoSelect, "next", new Rectangle(1328, 622, 185, 60));
      LoadLayoutElement(xPhotoSelect, "back", new Rectangle(1142, 622, 185, 60));

      // With no ScreenChoise section, the flag is true only when no settings element is passed;
      // Load passes the element it already read from.
      if (xChoise != null)
        MailVersionAutoAdj = GetAttrBool(xChoise, "use_auto_adjust_for_email_version", true);
      else
        MailVersionAutoAdj = settings == null;


    }

    /// <summary>
    /// Returns null when either the layout or the named child is absent.
    /// </summary>
    protected XmlElement GetSecElem(XmlElement lay, string name)
    {
      if (lay != null)
      {
        return lay[name];
      }
      return null;
    }
    protected string GetAttrString(XmlElement _elem, string _attr, string _default)
    {
      if (_elem.HasAttribute(_attr))
      {
        return _elem.GetAttribute(_attr);
      }
      else
      {
        return _default;
      }
    }
    /// <summary>
    /// Matching is case-sensitive: only "yes", "true", "si" and "1" count as true, so "True" reads
    /// as false.
    /// </summary>
    protected bool GetAttrBool(XmlElement _elem, string _attr, bool _default)
    {
      string strDefault = (_default) ? "true" : "false";
      string scratch = GetAttrString(_elem, _attr, strDefault);
      return ( (scratch == "yes") || (scratch == "true") || (scratch == "si") || (scratch == "1") );
    }
    /// <summary>
    /// A missing attribute, or text such as "abc", returns the default.
    /// </summary>
    protected int GetAttrInt(XmlElement _elem, string _attr, int _default)
    {
      int scratch = _default;
      if (_elem.HasAttribute(_attr))
      {
       

        if (!int.TryParse(_elem.GetAttribute(_attr), out scratch))
        {
          scratch = _default;
        }
      }
      return scratch;
    }
    #endregion


    /// <summary>
    /// Does nothing for an empty URL and ignores any exception raised while launching it.
    /// </summary>
    public void goToSite(string Url)
    {
      
      try
      {
        if (Url != "")
          Process.Start(Url);
      }
      catch (Exception)
      {
      }
    }
  }
}
