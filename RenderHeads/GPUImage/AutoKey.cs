/*
 * Estimates chroma-key settings from an image in two sampling rounds over one Histogram held in
 * m_histogramData. Process, or ProcessRGBA32 for a raw buffer, builds hue, saturation and value
 * histograms and picks a key hue from the hue peak. It then narrows the histogram ranges around
 * that hue, samples the same image again and cleans up the three channels. Apply reads the cleaned
 * channels to set the colour, distance and feather values of a chroma-key filter and a
 * spill-suppression filter, so it must run after a Process call; before one, the field is null.
 */
using System;
using SlimDX.Direct3D9;
using Device = SlimDX.Direct3D9.Device;
using System.Drawing;
namespace RenderHeads.GPUImage
{
    public class AutoKey
    {
        public enum HueSearch
        {
            All = 0, GreenOnly, BlueOnly, GreenBlueOnly
        };

        Histogram m_histogramData;

        public Histogram Histogram
        {
            get { return m_histogramData; }
        }

        public void Process(Bitmap bitmap, HueSearch search)
        {
            m_histogramData = new Histogram();
            Sample(bitmap);
            float hue = 0;
            switch (search)
            {
                case HueSearch.All: hue = m_histogramData.Hue.FindPeak(0.1f); break;
                // 80..160 and 200..260 are hue bucket indices, lower bound inclusive and upper
                // bound exclusive, while the returned hue is a bucket value in 0..1. If no bucket
                // in the range exceeds 0.1, the result is 0.
                case HueSearch.GreenOnly: { float gv; hue = m_histogramData.Hue.FindPeakInRange(0.1f, 80, 160, out gv); } break;
                case HueSearch.BlueOnly: { float bv; hue = m_histogramData.Hue.FindPeakInRange(0.1f, 200, 260, out bv); } break;
                case HueSearch.GreenBlueOnly:
                    {
                        float gv, bv, h1, h2;
                        h1 = m_histogramData.Hue.FindPeakInRange(0.1f, 80, 160, out gv);
                        h2 = m_histogramData.Hue.FindPeakInRange(0.1f, 200, 260, out bv);
                        hue = h1;
                        // Blue wins only when its peak bucket is strictly taller. On a tie, or
                        // when neither range has a peak (both outputs float.MinValue), the green
                        // result is kept, which is 0 in that last case.
                        if (bv > gv)
                        {
                            hue = h2;
                        }
                    }
                    break;
            }
            IsolateHue(hue);
            Sample(bitmap);
            Optimise();

        }

		/// <summary>
		/// Same flow as Process, but the raw pixel buffer goes with its width and height to the
		/// histogram's raw-data Build overload.
		/// </summary>
		public void ProcessRGBA32(uint width, uint height, byte[] data, HueSearch search)
		{
			m_histogramData = new Histogram();
			SampleRGBA32(width, height, data);
			float hue = 0;
			switch (search)
			{
				case HueSearch.All: hue = m_histogramData.Hue.FindPeak(0.1f); break;
				case HueSearch.GreenOnly: { float gv; hue = m_histogramData.Hue.FindPeakInRange(0.1f, 80, 160, out gv); } break;
				case HueSearch.BlueOnly: { float bv; hue = m_histogramData.Hue.FindPeakInRange(0.1f, 200, 260, out bv); } break;
				case HueSearch.GreenBlueOnly:
					{
						float gv, bv, h1, h2;
						h1 = m_histogramData.Hue.FindPeakInRange(0.1f, 80, 160, out gv);
						h2 = m_histogramData.Hue.FindPeakInRange(0.1f, 200, 260, out bv);
						hue = h1;
						if (bv > gv)
						{
							hue = h2;
						}
					}
					break;
			}
			IsolateHue(hue);
			SampleRGBA32(width, height, data);
			Optimise();
		}

		void Sample(Bitmap bitmap)
        {
            m_histogramData.StartSampling();
            m_histogramData.Build(bitmap);
            m_histogramData.EndSampling();
        }

		void SampleRGBA32(uint width, uint height, byte[] data)
		{
			m_histogramData.StartSampling();
			m_histogramData.Build(width, height, data);
			m_histogramData.EndSampling();
		}

        void IsolateHue(float hue)
        {
            // Keeps 0.06 on each side of the peak, so hue 0.35 gives 0.29..0.41; saturation and
            // value keep everything from 0.004 to 1.
            m_histogramData.SetHueRange(
                hue - 0.06f,
                hue + 0.06f);
            m_histogramData.SetSatRange(0.004f, 1.0f);
            m_histogramData.SetValRange(0.004f, 1.0f);
        }

        void Optimise()
        {
            // Hue is smoothed with wrap because hue is circular, so its first and last buckets are
            // neighbours. ZeroBelow then drops buckets under 2.5% of each channel's tallest, and
            // RemoveIslands keeps only the heaviest remaining run.
            m_histogramData.Hue.SmoothHannFilter(2, true);
            m_histogramData.Sat.SmoothHannFilter(2, false);
            m_histogramData.Val.SmoothHannFilter(2, false);

            m_histogramData.Hue.ZeroBelow(0.025f);
            m_histogramData.Sat.ZeroBelow(0.025f);
            m_histogramData.Val.ZeroBelow(0.025f);

            m_histogramData.Hue.RemoveIslands();
            m_histogramData.Sat.RemoveIslands();
            m_histogramData.Val.RemoveIslands();
        }

        public void Apply(FilterChromaKeyNew chroma, FilterChromaKeySpillSuppression spill)
        {
            float hue = m_histogramData.Hue.FindPeak(0.1f);
            Color keyColour = Utility.HSV2Color(hue, 1.0f, 1.0f);
            chroma.KeyColour = keyColour;
            spill.KeyColour = keyColour;

            // hueRange is the width of the nonzero hue span, capped at 1. A span measured as
            // 0.3..0.8 gives 0.5: HueDistance 0.5, HueFeather 1.0, EdgeDistance 1.0 and
            // EdgeFeather 2.0.
            float hueRange = Math.Min(1, m_histogramData.Hue.GetMax() - m_histogramData.Hue.GetMin());
            chroma.HueDistance = hueRange * 1.0f;
            chroma.HueFeather = hueRange * 2.0f;

            // The lowest nonzero saturation, floored at 0.2, is split into two thirds distance and
            // one third feather. For example, 0.3 gives distance 0.2 and feather 0.1, which add
            // back to satRange. Value uses the same rule below.
            float satRange = Math.Max(0.2f, m_histogramData.Sat.GetMin());
            chroma.SaturationDistance = satRange - (satRange / 3);
            chroma.SaturationFeather = satRange / 3;

            float valRange = Math.Max(0.2f, m_histogramData.Val.GetMin());
            chroma.ValueDistance = valRange - (valRange / 3);
            chroma.ValueFeather = valRange / 3;

            spill.EdgeDistance = hueRange * 2;
            spill.EdgeFeather = hueRange * 4;


        }
    }
}
