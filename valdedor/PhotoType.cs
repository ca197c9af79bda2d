using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace valdedor
{
	/// <summary>
	/// One photo frame: the images drawn behind and in front of the camera image, at photo size and
	/// at print size, and the preview of the framed photo. Each frame that loads adds itself to
	/// Types, which stays null while none has loaded.
	/// </summary>
	public class PhotoType
	{
		public static List<PhotoType> Types = null;

		public Image Back;
		public Image Front;
		public Image BackFull;
		public Image FrontFull;
		public Image Composed;

		/// <summary>
		/// Frame i's images are data/photo/i_back.png, i_front.png, i_back_full.png,
		/// i_front_full.png and i_composed.png; a frame with a missing image is left out.
		/// </summary>
		public PhotoType(int _index)
		{
			try
			{
				string prefix = Path.Combine(Settings.I.DataDir, "photo", _index.ToString());
				Back = Image.FromFile(prefix + "_back.png");
				Front = Image.FromFile(prefix + "_front.png");
				BackFull = Image.FromFile(prefix + "_back_full.png");
				FrontFull = Image.FromFile(prefix + "_front_full.png");
				Composed = Image.FromFile(prefix + "_composed.png");
			}
			catch (Exception)
			{
				return;
			}

			if (Types == null)
			{
				Types = new List<PhotoType>();
			}
			Types.Add(this);
		}
	}
}
