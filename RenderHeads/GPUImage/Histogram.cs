/*
 * Builds hue, saturation and value histograms from sparse pixel samples of an image. StartSampling
 * clears the three channels, and Build does not clear them itself. Build reads every tenth pixel
 * on each axis, converts it from RGB to HSV and passes it to AddSampleHSV. Only samples inside all
 * three configured ranges reach the channels. Both constructors reset the ranges with
 * SetDefaultRange, and the Set*Range methods can narrow them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenderHeads.GPUImage
{
	public class Histogram: ICloneable
	{
		HistogramChannel m_hue;
		HistogramChannel m_sat;
		HistogramChannel m_val;
		float m_hmin;
		float m_hmax;
		float m_smin;
		float m_smax;
		float m_vmin;
		float m_vmax;

		public HistogramChannel Hue { get { return m_hue; } }
		public HistogramChannel Sat { get { return m_sat; } }
		public HistogramChannel Val { get { return m_val; } }

		public Histogram()
		{
			// Hue uses 360 buckets and saturation and value 256 each; the other constructor lets
			// the caller choose the counts.
			m_hue = new HistogramChannel(360);
			m_sat = new HistogramChannel(256);
			m_val = new HistogramChannel(256);
			SetDefaultRange();
		}

		public Histogram(uint numBucketsH, uint numBucketsS, uint numBucketsV)
		{
			m_hue = new HistogramChannel(numBucketsH);
			m_sat = new HistogramChannel(numBucketsS);
			m_val = new HistogramChannel(numBucketsV);
			SetDefaultRange();
		}

		public void SetDefaultRange()
		{
			m_hmin = 0.0f; m_hmax = 1.0f;
			// Samples whose saturation or value is below 0.05 are dropped by default.
			m_smin = 0.05f; m_smax = 1.0f;
			m_vmin = 0.05f; m_vmax = 1.0f;
		}

		public void SetHueRange(float min, float max)
		{
			m_hmin = min;
			m_hmax = max;
		}

		public void SetSatRange(float min, float max)
		{
			m_smin = min;
			m_smax = max;
		}

		public void SetValRange(float min, float max)
		{
			m_vmin = min;
			m_vmax = max;
		}

		public object Clone()
		{
			// Starts from the default constructor, then replaces its channels with clones, so the
			// copy keeps this histogram's bucket counts and ranges.
			Histogram newhist = new Histogram();
			newhist.m_hue = (HistogramChannel)m_hue.Clone();
			newhist.m_sat = (HistogramChannel)m_sat.Clone();
			newhist.m_val = (HistogramChannel)m_val.Clone();
			newhist.m_hmin = m_hmin; newhist.m_hmax = m_hmax;
			newhist.m_smin = m_smin; newhist.m_smax = m_smax;
			newhist.m_vmin = m_vmin; newhist.m_vmax = m_vmax;
			return newhist;
		}

		public void StartSampling()
		{
			m_hue.Clear(); m_sat.Clear(); m_val.Clear();
		}

		public void EndSampling()
		{
		}

		public void AddSampleHSV(float h, float s, float v)
		{
			// All bounds are inclusive, and a sample is kept or dropped as a whole, so samples
			// added here reach all three channels together.
			if(h >= m_hmin && h <= m_hmax &&
				s >= m_smin && s <= m_smax &&
				v >= m_vmin && v <= m_vmax)
			{
				m_hue.AddSample(h);
				m_sat.AddSample(s);
				m_val.AddSample(v);
			}
		}

		public void AddSampleRGB(float r, float g, float b)
		{
			float h;
			float s;
			float v;
			Utility.RGB2HSV(r, g, b, out h, out s, out v);
			// The hue from the conversion is divided by 360 before it is tested against the 0–1
			// hue range.
			AddSampleHSV(h / 360.0f, s, v);
		}

		public void Build(Bitmap sourceBitmap)
		{
			// Locking as Format24bppRgb lets SamplePixel assume three bytes per pixel. The finally
			// block unlocks the bits even if sampling throws.
			BitmapData sourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			try
			{
				// A 100x50 bitmap samples x = 0,10,…,90 and y = 0,10,…,40, which is 50 pixels.
				int sampleSpacing = 10;
				for (int y = 0; y < sourceBitmap.Height; y += sampleSpacing)
				{
					for (int x = 0; x < sourceBitmap.Width; x += sampleSpacing)
					{
						SamplePixel(sourceData, x, y);
					}
				}
			}
			finally
			{
				sourceBitmap.UnlockBits(sourceData);
			}
		}

		/// <summary>
		/// Expects tightly packed 4-byte pixels with no row padding and blue in the first byte.
		/// </summary>
		public void Build(UInt32 width, UInt32 height, byte[] data)
		{
			int sampleSpacing = 10;
			for (int y = 0; y < height; y += sampleSpacing)
			{
				for (int x = 0; x < width; x += sampleSpacing)
				{
					SamplePixel(data, x, y, width, height);
				}
			}
		}

		unsafe void SamplePixel(BitmapData sourceData, int x, int y)
		{
			byte* sourcePtr = (byte*)sourceData.Scan0;
			// Each pixel's bytes are read in blue, green, red order. Rows are Stride bytes apart,
			// so pixel (20,3) starts at byte 60 + 3·Stride.
			float b = *(sourcePtr + (x * 3) + 0 + y * sourceData.Stride) / 255.0f;
			float g = *(sourcePtr + (x * 3) + 1 + y * sourceData.Stride) / 255.0f;
			float r = *(sourcePtr + (x * 3) + 2 + y * sourceData.Stride) / 255.0f;
			AddSampleRGB(r, g, b);
		}

		void SamplePixel(byte[] sourceData, int x, int y, UInt32 width, UInt32 height)
		{
			// The offset is x·4 + y·width·4; at width 640, pixel (20,3) starts at byte 80 + 7680 =
			// 7760.
			float b = sourceData[(x * 4) + 0 + (y * width * 4)] / 255.0f;
			float g = sourceData[(x * 4) + 1 + (y * width * 4)] / 255.0f;
			float r = sourceData[(x * 4) + 2 + (y * width * 4)] / 255.0f;
			AddSampleRGB(r, g, b);
		}
	}
}
