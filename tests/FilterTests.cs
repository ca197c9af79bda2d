/*
 * Checks the chroma filters' parameter rules and AutoKey's choice of key on a GPU ImageProcessor.
 * It also checks HistogramChannel's peak search, Hann and median smoothing, variance and island
 * removal on small hand-built histograms.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RenderHeads.GPUImage;
using Xunit;

namespace valdedor.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Builds a processor with 256×256 sizes and a throwaway Control; unlike the camera tests,
        /// it ignores any warnings.
        /// </summary>
        static ImageProcessor Processor()
        {
            ImageProcessor processor = new ImageProcessor();
            List<string> warnings = new List<string>();
            processor.Initialise(false, 256, 256, new Control(), ref warnings);
            return processor;
        }

        [Fact]
        public void AutoKeyFindsTheGreenOfAFrameAndKeysBothChromaFilters()
        {
            // The frame is green (30, 200, 40) with a 50×60 gray block that covers only 3000 of
            // its 30000 pixels. That green's hue is 120 + 60 × (40 − 30) / 170 ≈ 123.5°, inside
            // the asserted 120–130. Its saturation, 170/200 = 0.85, lies in the 0.8–0.86 range
            // checked for distance plus feather.
            Bitmap frame = new Bitmap(200, 150);
            using (Graphics g = Graphics.FromImage(frame))
            {
                g.Clear(Color.FromArgb(30, 200, 40));
                g.FillRectangle(Brushes.Gray, 60, 40, 50, 60);
            }
            ImageProcessor processor = Processor();
            FilterChromaKeyNew chroma = new FilterChromaKeyNew(processor.Renderer);
            FilterChromaKeySpillSuppression spill = new FilterChromaKeySpillSuppression(processor.Renderer);

            AutoKey autoKey = new AutoKey();
            autoKey.Process(frame, AutoKey.HueSearch.GreenOnly);
            autoKey.Apply(chroma, spill);

            float hue, s, v;
            Utility.RGB2HSV(chroma.KeyColour.R / 255f, chroma.KeyColour.G / 255f, chroma.KeyColour.B / 255f, out hue, out s, out v);
            Assert.InRange(hue, 120, 130);
            // Apply gives both filters the same key colour. The hue feather and the spill edge
            // distance are each twice the hue distance, and the saturation distance is twice its
            // feather.
            Assert.Equal(chroma.KeyColour, spill.KeyColour);
            Assert.InRange(chroma.HueDistance, 0.001f, 0.1f);
            Assert.Equal(chroma.HueDistance * 2, chroma.HueFeather, 4);
            Assert.Equal(chroma.HueDistance * 2, spill.EdgeDistance, 4);
            Assert.Equal(chroma.SaturationFeather * 2, chroma.SaturationDistance, 4);
            Assert.InRange(chroma.SaturationDistance + chroma.SaturationFeather, 0.8f, 0.86f);
            processor.Deinitialise();
        }

        [Fact]
        public void FilterParametersAreClampedAndPassCountsFollowThem()
        {
            ImageProcessor processor = Processor();
            FilterChromaKeyNew chroma = new FilterChromaKeyNew(processor.Renderer);
            // The setters clamp to 0–1: 1.5 reads back as 1 and −2 as 0.
            chroma.HueDistance = 1.5f;
            chroma.ValueFeather = -2f;
            Assert.Equal(1f, chroma.HueDistance);
            Assert.Equal(0f, chroma.ValueFeather);

            FilterChromaBlur blur = new FilterChromaBlur(processor.Renderer);
            // The blur passes through only when both radii are zero; a single radius of 2 gives 2
            // passes.
            blur.RadiusH = 0;
            blur.RadiusV = 0;
            Assert.True(blur.IsPassThrough);
            blur.RadiusV = 2;
            Assert.False(blur.IsPassThrough);
            Assert.Equal(2u, blur.Passes);

            FilterDilateErode dilate = new FilterDilateErode(processor.Renderer);
            // A radius of 3 applies the step 3 times, and a radius of 0 makes the filter
            // pass-through.
            dilate.Radius = 3;
            Assert.Equal(3, dilate.ApplyTimes);
            dilate.Radius = 0;
            Assert.True(dilate.IsPassThrough);

            FilterFrameBlend frame = new FilterFrameBlend(processor.Renderer);
            // A frame blend reports pass-through after a device reset.
            processor.Renderer.ResetDevice();
            Assert.True(frame.IsPassThrough);
            processor.Deinitialise();
        }

        [Fact]
        public void HistogramPeakSearchStaysInItsRange()
        {
            HistogramChannel channel = new HistogramChannel(360);
            // Five samples land in bin 40 and three in bin 120, so the whole-range peak is bin 40,
            // reported as 41/360.
            for (int i = 0; i < 5; i++) channel.AddSample(40 / 359f);
            for (int i = 0; i < 3; i++) channel.AddSample(120 / 359f);

            Assert.Equal(41 / 360f, channel.FindPeak(0.1f), 5);
            float peak;
            // Limited to bins 80–160, the search finds bin 120 (121/360) with height 3 in peak. A
            // range with no samples returns 0 and leaves peak at float.MinValue.
            Assert.Equal(121 / 360f, channel.FindPeakInRange(0.1f, 80, 160, out peak), 5);
            Assert.Equal(3f, peak);
            Assert.Equal(0f, channel.FindPeakInRange(0.1f, 200, 260, out peak));
            Assert.Equal(float.MinValue, peak);
        }

        [Fact]
        public void HannSmoothingWrapsOnlyWhenAsked()
        {
            // One sample sits in bin 0 of 8. Clone gives a separate copy, so both smoothing modes
            // start from the same values.
            HistogramChannel wrapped = new HistogramChannel(8);
            wrapped.AddSample(0f);
            HistogramChannel clipped = (HistogramChannel)wrapped.Clone();

            // Window 2 weights the bins 0.25, 0.5, 0.25. With wrapping, bin 0 spreads to bins 7
            // and 1. Without wrapping, the weight past the edge is dropped and the rest
            // renormalised: 0.5 / 0.75 = 2/3, and bin 7 stays 0.
            wrapped.SmoothHannFilter(2, true);
            clipped.SmoothHannFilter(2, false);

            Assert.Equal(0.5f, wrapped.Values[0], 4);
            Assert.Equal(0.25f, wrapped.Values[7], 4);
            Assert.Equal(0.25f, wrapped.Values[1], 4);
            Assert.Equal(2f / 3f, clipped.Values[0], 4);
            Assert.Equal(0f, clipped.Values[7]);
        }

        [Fact]
        public void MedianWithoutWrapAndVarianceWorkOnTheSamples()
        {
            HistogramChannel spike = new HistogramChannel(5);
            // Four samples sit in bin 2 between empty bins. The median over window 1 of (0, 4, 0)
            // is 0, so the spike vanishes.
            for (int i = 0; i < 4; i++) spike.AddSample(2 / 4f);
            spike.SmoothMedianFilter(1, false);
            Assert.Equal(new float[] { 0, 0, 0, 0, 0 }, spike.Values);

            HistogramChannel spread = new HistogramChannel(5);
            // The samples fall in bins 1 and 3, at positions 1/5 and 3/5. Their mean is 0.4 and
            // their variance (0.2² + 0.2²) / 2 = 0.04.
            for (int i = 0; i < 2; i++) spread.AddSample(0.25f);
            for (int i = 0; i < 2; i++) spread.AddSample(0.75f);
            Assert.Equal(0.04f, spread.GetVariance(), 4);
        }

        [Fact]
        public void RemoveIslandsKeepsTheHeaviestRun()
        {
            HistogramChannel channel = new HistogramChannel(10);
            // The occupied bins form the runs {1}, {5, 6} and {9}; only the two-sample run
            // survives. GetMin then reports 5/10, the start of the kept run.
            channel.AddSample(1 / 9f);
            channel.AddSample(5 / 9f);
            channel.AddSample(6 / 9f);
            channel.AddSample(9 / 9f);

            channel.RemoveIslands();

            Assert.Equal(new float[] { 0, 0, 0, 0, 0, 1, 1, 0, 0, 0 }, channel.Values);
            Assert.Equal(5 / 10f, channel.GetMin(), 5);
            Assert.Equal(8 / 10f, channel.GetMax(), 5);
        }
    }
}
