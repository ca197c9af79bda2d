/*
 * Holds the application's settings in one shared instance: the constructor sets defaults and Load
 * overwrites them from an XML file. Init builds the instance once. Because the constructor stores
 * itself in the static I, the rest of the program reads settings through Config.I. Load and Save
 * map each field to an attribute of a single root element named config, using the same attribute
 * names in both directions. The GetAttr helpers fall back to a default for any attribute that is
 * missing or does not parse, and the file lives in a per-user folder under the local application
 * data directory.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml;

namespace valdedor
{
    public class Config
    {
        /// <summary>
        /// Every constructor call sets this, so it points at the most recently built instance,
        /// which is not necessarily the one built by Init.
        /// </summary>
        public static Config I = null;

        public static String DefaultFilename = "default";

        public String Camera = "";

        public ConfigPrinter Printer1;
        public ConfigPrinter Printer2;

        public ConfigChromaKey ChromaKeyConfig;

        public ConfigChromaSpill ChromaSpillConfig;

        public int Crop;

        public int RCrop;

        public int PhotoTime;
        public int PhotoHD;

        public int PrintScale;

        public String m_Filename = "";

        public static void Init()
        {
            if (I == null)
            {
                // The constructor assigns I = this, which is what makes the I.Load() call below
                // reach the new instance.
                new Config();
                I.Load();
            }
        }

        /// <summary>
        /// Index 0 selects Printer1; any other value, including a negative one, selects Printer2.
        /// </summary>
        public ConfigPrinter GetConfigPrinter(int _n)
        {
            if (0 == _n)
                return Printer1;
            else
                return Printer2;
        }

        public String Folder
        {
            get
            {
                return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                    "valdedor");
            }
        }
        public String FileName
        {
            get { return m_Filename; }
            set { m_Filename = value; }
        }
        public String FilePath
        {
            // FileName must include the extension, since nothing appends it here; the
            // constructor's default ends in ".cfg".
            get { return Path.Combine(Folder, FileName); }
        }

        /// <summary>
        /// Returns the base names of the *.cfg files in Folder with the extension removed. For
        /// example, "C:\...\valdedor\party.cfg" becomes "party".
        /// </summary>
        public String[] GetConfigFilesNames()
        {
            String[] files = Directory.GetFiles(Folder, "*.cfg");

            for (int i = 0; i < files.Length; i++)
            {
                String extension = Path.GetExtension(files[i]);
                files[i] = Path.GetFileName(files[i]);
                // Cutting by the extension's length, rather than at the first dot, keeps names
                // with inner dots intact, so "a.b.cfg" becomes "a.b".
                files[i] = files[i].Substring(0, files[i].Length - extension.Length);
            }
            return files;
        }

        public Config()
        {
            I = this;
            // The field initializer has already set m_Filename to the empty string when this runs,
            // so every new instance starts with the name "default.cfg".
            if ("" == m_Filename)
                m_Filename = DefaultFilename + ".cfg";

            Directory.CreateDirectory(I.Folder);
            Camera = null;

            // Each value set here that Load also reads has the same fallback there, so a missing
            // attribute yields the same value as a fresh instance.
            PrintScale = 100;

            Printer1 = new ConfigPrinter();
            Printer2 = new ConfigPrinter();
            ChromaKeyConfig = new ConfigChromaKey();
            ChromaKeyConfig.Enabled = true;
            ChromaKeyConfig.KeyColor = Color.FromArgb(255, 0, 255, 152);
            ChromaKeyConfig.HueDistance = 0.065f;
            ChromaKeyConfig.HueFeather = 0.094f;
            ChromaKeyConfig.SaturationDistance = 0.346f;
            ChromaKeyConfig.SaturationFeather = 0.173f;
            ChromaKeyConfig.ValueDistance = 0.296f;
            ChromaKeyConfig.ValueFeather = 0.148f;

            ChromaSpillConfig = new ConfigChromaSpill();
            ChromaSpillConfig.Enabled = true;
            ChromaSpillConfig.EdgeDistance = 0.105f;
            ChromaSpillConfig.EdgeFeather = 0.188f;
            ChromaSpillConfig.MinSaturation = 0.194f;
            ChromaSpillConfig.AlphaStrength = 0.1f;

            Printer1.Printer = null;
            Printer1.PhotoWidth = 152;
            Printer1.PhotoX = 0;
            Printer1.PhotoY = 0;
            Printer1.PhotoRotate = 0;

            Printer2.Printer = null;
            Printer2.PhotoWidth = 152;
            Printer2.PhotoX = 0;
            Printer2.PhotoY = 0;
            Printer2.PhotoRotate = 0;

            PhotoTime = 10;
            PhotoHD = 1;
        }
        public void Load()
        {
            String oldExeConfigFilePath = Path.Combine(Folder, "valdedor.cfg");
            // A "valdedor.cfg" file is moved to the current name only if the current file does not
            // already exist, so an existing file is never overwritten.
            if (!File.Exists(FilePath) && File.Exists(oldExeConfigFilePath))
                File.Move(oldExeConfigFilePath, FilePath);

            // Any exception in this block is swallowed: a missing file, malformed XML, or a root
            // element not named config (doc["config"] is then null and the first GetAttr call
            // throws). Fields read before the failure keep their loaded values, and the rest keep
            // what they had.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FilePath);
                XmlElement configElem = doc["config"];

                Camera = GetAttrString(configElem, "camera", null);
                PhotoTime = GetAttrInt(configElem, "photoTime", 10);
                PrintScale = GetAttrInt(configElem, "printScale", 100);
                // A printer saved as null is written as an empty attribute, so after a save and
                // load it comes back as "" rather than null.
                Printer1.Printer = GetAttrString(configElem, "printer", null);
                Printer1.PhotoWidth = GetAttrInt(configElem, "photoWidth", 152);
                Printer1.PhotoX = GetAttrInt(configElem, "photoX", 0);
                Printer1.PhotoY = GetAttrInt(configElem, "photoY", 0);
                Printer1.PhotoRotate = GetAttrInt(configElem, "photoRotate", 0);

                Printer2.Printer = GetAttrString(configElem, "printer2", null);
                Printer2.PhotoWidth = GetAttrInt(configElem, "photoWidth2", 152);
                Printer2.PhotoX = GetAttrInt(configElem, "photoX2", 0);
                Printer2.PhotoY = GetAttrInt(configElem, "photoY2", 0);
                Printer2.PhotoRotate = GetAttrInt(configElem, "photoRotate2", 0);

                ChromaKeyConfig.Enabled = GetAttrBool(configElem, "ChromaKeyEnabled", true);
                // Colours are stored as the signed integer from ToArgb. With alpha 255 the top bit
                // is set and the stored value is negative, which Int32.TryParse reads back without
                // loss.
                ChromaKeyConfig.KeyColor = Color.FromArgb(GetAttrInt(configElem, "ChromaKeyColor", Color.FromArgb(255, 0, 255, 152).ToArgb()));
                ChromaKeyConfig.HueDistance = GetAttrFloat(configElem, "ChromaKeyHueDistance", 0.065f);
                ChromaKeyConfig.HueFeather = GetAttrFloat(configElem, "ChromaKeyHueFeather", 0.094f);
                ChromaKeyConfig.SaturationDistance = GetAttrFloat(configElem, "ChromaKeySaturationDistance", 0.346f);
                ChromaKeyConfig.SaturationFeather = GetAttrFloat(configElem, "ChromaKeySaturationFeather", 0.173f);
                ChromaKeyConfig.ValueDistance = GetAttrFloat(configElem, "ChromaKeyValueDistance", 0.296f);
                ChromaKeyConfig.ValueFeather = GetAttrFloat(configElem, "ChromaKeyValueFeather", 0.148f);

                ChromaSpillConfig.Enabled = GetAttrBool(configElem, "ChromaSpillEnabled", true);
                ChromaSpillConfig.KeyColor = Color.FromArgb(GetAttrInt(configElem, "ChromaSpillKeyColor", Color.FromArgb(255, 0, 255, 152).ToArgb()));
                ChromaSpillConfig.EdgeDistance = GetAttrFloat(configElem, "ChromaSpillEdgeDistance", 0.105f);
                ChromaSpillConfig.EdgeFeather = GetAttrFloat(configElem, "ChromaSpillEdgeFeather", 0.188f);
                ChromaSpillConfig.MinSaturation = GetAttrFloat(configElem, "ChromaSpillMinSaturation", 0.194f);
                ChromaSpillConfig.AlphaStrength = GetAttrFloat(configElem, "ChromaSpillAlphaStrength", 0.1f);

                Crop = GetAttrInt(configElem, "Crop", 0);
                RCrop = GetAttrInt(configElem, "RCrop", 0);
            }
            catch (Exception)
            {
            }
        }
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            // Starting from an empty document means the file is rewritten in full, and any
            // attribute not set below is dropped from it.
            doc.LoadXml("<config/>");
            XmlElement configElem = doc["config"];
            configElem.SetAttribute("camera", Camera);
            configElem.SetAttribute("photoTime", PhotoTime.ToString());
            configElem.SetAttribute("printScale", PrintScale.ToString());
            configElem.SetAttribute("printer", Printer1.Printer == null ? "" : Printer1.Printer);
            configElem.SetAttribute("photoWidth", Printer1.PhotoWidth.ToString());
            configElem.SetAttribute("photoX", Printer1.PhotoX.ToString());
            configElem.SetAttribute("photoY", Printer1.PhotoY.ToString());
            configElem.SetAttribute("photoRotate", Printer1.PhotoRotate.ToString());
            configElem.SetAttribute("printer2", Printer2.Printer == null ? "" : Printer2.Printer);
            configElem.SetAttribute("photoWidth2", Printer2.PhotoWidth.ToString());
            configElem.SetAttribute("photoX2", Printer2.PhotoX.ToString());
            configElem.SetAttribute("photoY2", Printer2.PhotoY.ToString());
            configElem.SetAttribute("photoRotate2", Printer2.PhotoRotate.ToString());
            configElem.SetAttribute("Crop", Crop.ToString());
            configElem.SetAttribute("RCrop", RCrop.ToString());
            // Boolean ToString gives "True" or "False", which Boolean.TryParse in GetAttrBool
            // accepts.
            configElem.SetAttribute("ChromaKeyEnabled", ChromaKeyConfig.Enabled.ToString());
            configElem.SetAttribute("ChromaKeyColor", ChromaKeyConfig.KeyColor.ToArgb().ToString());
            configElem.SetAttribute("ChromaKeyHueDistance", ChromaKeyConfig.HueDistance.ToString());
            configElem.SetAttribute("ChromaKeyHueFeather", ChromaKeyConfig.HueFeather.ToString());
            configElem.SetAttribute("ChromaKeySaturationDistance", ChromaKeyConfig.SaturationDistance.ToString());
            configElem.SetAttribute("ChromaKeySaturationFeather", ChromaKeyConfig.SaturationFeather.ToString());
            configElem.SetAttribute("ChromaKeyValueDistance", ChromaKeyConfig.ValueDistance.ToString());
            configElem.SetAttribute("ChromaKeyValueFeather", ChromaKeyConfig.ValueFeather.ToString());

            configElem.SetAttribute("ChromaSpillEnabled", ChromaSpillConfig.Enabled.ToString());
            configElem.SetAttribute("ChromaSpillKeyColor", ChromaSpillConfig.KeyColor.ToArgb().ToString());
            configElem.SetAttribute("ChromaSpillEdgeDistance", ChromaSpillConfig.EdgeDistance.ToString());
            configElem.SetAttribute("ChromaSpillEdgeFeather", ChromaSpillConfig.EdgeFeather.ToString());
            configElem.SetAttribute("ChromaSpillMinSaturation", ChromaSpillConfig.MinSaturation.ToString());
            configElem.SetAttribute("ChromaSpillAlphaStrength", ChromaSpillConfig.AlphaStrength.ToString());

            // Recreated here in case the folder was removed after construction; CreateDirectory
            // does nothing if it already exists.
            Directory.CreateDirectory(Folder);
            doc.Save(FilePath);
        }

		#region >>>>>>>> Utility Functions >>>>>>>>
		protected String GetAttrString(XmlElement _elem, String _attr, String _default)
		{
			// Returns the attribute's text even when it is empty; the default is used only when
			// the attribute is absent.
			if ( _elem.HasAttribute(_attr) )
                return _elem.GetAttribute(_attr);
			else
				return _default;
		}
		
		protected int GetAttrInt(XmlElement _elem, String _attr, int _default)
		{
			int _val = _default;
			// TryParse sets _val to 0 when parsing fails, so the default has to be restored: for
			// "abc" with default 10, _val becomes 0 and then 10 again. When the attribute is
			// missing, the && stops before TryParse and _val keeps the default.
			if (_elem.HasAttribute(_attr) && !(Int32.TryParse(_elem.GetAttribute(_attr), out _val)))
				_val = _default;
			return _val;
		}

        protected float GetAttrFloat(XmlElement _elem, String _attr, float _default)
        {
            float _val = _default;
            // Same missing-or-unparsable fallback as GetAttrInt.
            if (_elem.HasAttribute(_attr) && !(float.TryParse(_elem.GetAttribute(_attr), out _val)))
                _val = _default;
            return _val;
        }

        protected bool GetAttrBool(XmlElement _elem, String _attr, bool _default)
        {
            bool _val = _default;
            // Same fallback again; a failed Boolean.TryParse sets _val to false, so the default is
            // put back.
            if (_elem.HasAttribute(_attr) && !(Boolean.TryParse(_elem.GetAttribute(_attr), out _val)))
                _val = _default;
            return _val;
        }

        #endregion //<<<<<<<< Utility Functions <<<<<<<<
	}
}
