/*
 * A WinForms user control that edits a chroma-key spill-suppression filter. Each slider's scroll
 * handler turns the bar position into a 0..1 fraction and writes it into a filter property.
 * UpdateControls does the reverse, reading the filter back into the bars, the colour panel and the
 * checkbox. The filter is held in m_filter and set through the constructor or SetFilter. Every
 * slider and checkbox handler does nothing while it is null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenderHeads.GPUImage;

namespace valdedor
{
    public partial class ChromaKeySpillSuppressionControl : UserControl, IFilterControl
    {
        FilterChromaKeySpillSuppression m_filter = null;
        bool m_active = false;

        /// <summary>
        /// Setting this only switches the key-colour panel's border; it never touches the filter.
        /// </summary>
        public bool Active { get { return m_active;} set 
        { 
            m_active = value;
            panelKeyColour.BorderStyle = m_active? BorderStyle.FixedSingle : BorderStyle.None;
        } 
        }
        public IImageFilter Filter { get { return m_filter; } }

        /// <summary>
        /// Passing null is accepted: UpdateControls then skips everything, so the controls keep
        /// whatever values they last showed.
        /// </summary>
        public void SetFilter(FilterChromaKeySpillSuppression fil)
        {
            m_filter = fil;
            UpdateControls();
        }

        //Designer default constructor
        public ChromaKeySpillSuppressionControl()
        {
            InitializeComponent();
            // The settings panel starts hidden here, leaving only the checkbox and header button;
            // the other constructor leaves it visible.
            flowMain.Visible = false;
        }
        public ChromaKeySpillSuppressionControl(FilterChromaKeySpillSuppression chromaKeyFilter, string name)
        {
            InitializeComponent();
            // With a null filter, the designer defaults stay on screen until SetFilter is called.
            if (chromaKeyFilter != null)
            {
                m_filter = chromaKeyFilter;
                UpdateControls();
            }
        }
        private void trackBarThreshold_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                TrackBar bar = (TrackBar)sender;
                m_filter.EdgeDistance = GetSliderNormalValue(bar);
                SliderMoved(bar, m_filter.EdgeDistance);
            }
        }

        private void trackBarHardness_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                TrackBar bar = (TrackBar)sender;
                m_filter.EdgeFeather = GetSliderNormalValue(bar);
                SliderMoved(bar, m_filter.EdgeFeather);
            }
        }

        private void trackBarMinSaturation_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                TrackBar bar = (TrackBar)sender;
                m_filter.MinSaturation = GetSliderNormalValue(bar);
                SliderMoved(bar, m_filter.MinSaturation);
            }
        }

        private void trackBarHueShift_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                TrackBar bar = (TrackBar)sender;
                // The hue-shift bar runs from -1000 to 1000. A value of 500 normalises to
                // 1500/2000 = 0.75, which is stored as 0.25, so the stored shift spans -0.5..0.5.
                m_filter.HueShift = GetSliderNormalValue(bar) - 0.5f;
                SliderMoved(bar, m_filter.HueShift);
            }
        }

        private void trackBarAlphaStrength_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                TrackBar bar = (TrackBar)sender;
                m_filter.AlphaStrength = GetSliderNormalValue(bar);
                SliderMoved(bar, m_filter.AlphaStrength);
            }
        }

        private float GetSliderNormalValue(TrackBar bar)
        {
            // Maps any bar range onto 0..1. For example, 250 on a 0..1000 bar gives 0.25.
            return (float)(bar.Value - bar.Minimum)/ (float)(bar.Maximum - bar.Minimum);
        }

        private void SliderMoved(TrackBar bar, float val)
        {
        }

        /// <summary>
        /// The panel changes only when a filter is attached, so the on-screen colour never drifts
        /// from the filter's key colour. The hue bar is not moved.
        /// </summary>
        public void SetPickedColour(Color c)
        {
            if (m_filter != null)
            {
                panelKeyColour.BackColor = c;
                m_filter.KeyColour = c;
            }
        }

        private void checkActive_CheckedChanged(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                m_filter.Enabled = checkActive.Checked;
                SetControlsEnabled(checkActive.Checked);
            }
        }
        public void UpdateControls()
        {
            if (m_filter != null)
            {
                float h, sat, b;
                // The colour components are scaled to 0..1 first. The hue is truncated and
                // assigned straight to the 0..359 bar, and TrackBar.Value throws if the number
                // falls outside Minimum..Maximum.
                Utility.RGB2HSV(m_filter.KeyColour.R / 255.0f, m_filter.KeyColour.G / 255.0f, m_filter.KeyColour.B / 255.0f, out h, out sat, out b);
                trackBarHue.Value = (int)h;

                // This inverts GetSliderNormalValue, truncating toward the minimum: 0.25 gives
                // 250, and 0.2499 gives 249.
                trackBarThreshold.Value = trackBarThreshold.Minimum + (int)(m_filter.EdgeDistance * (trackBarThreshold.Maximum - trackBarThreshold.Minimum));
                trackBarHardness.Value = trackBarHardness.Minimum + (int)(m_filter.EdgeFeather * (trackBarHardness.Maximum - trackBarHardness.Minimum));

                trackBarMinSaturation.Value = trackBarMinSaturation.Minimum + (int)(m_filter.MinSaturation * (trackBarMinSaturation.Maximum - trackBarMinSaturation.Minimum));
                // The inverse of the bar's handler: a shift of 0.25 on the -1000..1000 bar gives 500.
                trackBarHueShift.Value = (int)(m_filter.HueShift * (trackBarHueShift.Maximum - trackBarHueShift.Minimum));
                panelKeyColour.BackColor = m_filter.KeyColour;
                // CheckedChanged fires only when the state actually changes, so the next line
                // applies the enabled state explicitly for the case where it does not.
                checkActive.Checked = m_filter.Enabled;
                SetControlsEnabled(m_filter.Enabled);
                // A pass-through filter hides the settings; nothing here shows them again
                // otherwise.
                if (m_filter.IsPassThrough)
                {
                    flowMain.Visible = false;
                }
            }
        }

        private void SetControlsEnabled(bool enabled)
        {
            trackBarHardness.Enabled = enabled;
            trackBarThreshold.Enabled = enabled;
            trackBarMinSaturation.Enabled = enabled;
            trackBarHueShift.Enabled = enabled;
            labelHardness.Enabled = enabled;
            labelKeyColour.Enabled = enabled;
            labelThreshold.Enabled = enabled;
            panelKeyColour.Enabled = enabled;
        }

        private void comboBoxAlgorithm_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void control_Click(object sender, EventArgs e)
        {
        }

        private void buttonShowHide_Click(object sender, EventArgs e)
        {
            // The group box auto-sizes with GrowAndShrink, so hiding this panel shrinks the whole
            // control.
            flowMain.Visible = !flowMain.Visible;
        }

        private void trackBarHue_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                float h = (float)trackBarHue.Value;
                // The bar value divided by 360 gives a 0..1 hue, so 120 gives 0.333. Full
                // saturation and brightness replace any colour picked earlier.
                m_filter.KeyColour = Utility.HSV2Color(h / 360.0f, 1, 1);
                panelKeyColour.BackColor = m_filter.KeyColour;
            }
        }
    }
    }
