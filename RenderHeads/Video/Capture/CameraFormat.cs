/*
 * Holds one camera capture mode's width, height, frame rate, format index and four-character
 * format code, set once in the constructor and exposed read-only.
 */
using System;

namespace RenderHeads.Video.Capture
{
	public class CameraFormat
	{
		// Private members
		private uint m_width;
		private uint m_height;
		private float m_frameRate;
		private int m_formatIndex;

		private string m_format4CC;

		// Public

		public CameraFormat(uint width, uint height, float frameRate, string format4cc, int formatIndex)
		{
			m_width = width;
			m_height = height;
			m_frameRate = frameRate;
			m_formatIndex = formatIndex;
			m_format4CC = format4cc;
		}
		/// <summary>
		/// Each getter boxes its field as ValueType, so callers must unbox to the field's exact
		/// type: (uint)Width works, but (int)Width throws InvalidCastException.
		/// </summary>
		public ValueType Width {  get { return m_width;  }  }
		public ValueType Height { get { return m_height; } }
		public ValueType FrameRate { get { return m_frameRate; } }
		public ValueType FormatIndex {  get { return m_formatIndex;  }  }
		public string Format4CC {  get { return m_format4CC;  }  }
	}
}
