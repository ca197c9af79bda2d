/*
 * Edits a FilterChromaKeyNew through a panel of sliders. Each Scroll handler maps its 0 to 1000
 * slider linearly onto a 0 to 1 property of the filter. UpdateControls does the inverse mapping,
 * pulling the filter's current state back into the sliders, the colour panel and the enable
 * checkbox. The filter arrives through the second constructor or SetFilter, and until then every
 * handler does nothing. Both the hue slider and SetPickedColour change KeyColour, while the header
 * button shows or hides the slider area.
 */
using System;
using System.Windows.Forms;


namespace valdedor
{
    public partial class ChromaKeyNewControl : System.Windows.Forms.UserControl, IFilterControl
    {
        /// <summary>
        /// Stays null until the second constructor or SetFilter assigns it, so every handler checks
        /// it before use.
        /// </summary>
        private RenderHeads.GPUImage.FilterChromaKeyNew m_filter;
        private bool m_active = false;

        /// <summary>
        /// Active changes only the colour panel's border. The filter's Enabled flag is driven by
        /// checkActive instead.
        /// </summary>
        public bool Active
        {
            get
            {
                return m_active;
            }

            set
            {
                m_active = value;
                panelKeyColour.BorderStyle = (m_active ? BorderStyle.FixedSingle : BorderStyle.None);
            }
        }

        public RenderHeads.GPUImage.IImageFilter Filter
        {
            get
            {
                return m_filter;
            }
        }
        public void SetFilter(RenderHeads.GPUImage.FilterChromaKeyNew fil)
        {
            m_filter = fil;
            UpdateControls();
        }
        /// <summary>
        /// This constructor starts with the sliders collapsed. The filter-taking constructor leaves
        /// them visible unless UpdateControls hides them.
        /// </summary>
        public ChromaKeyNewControl()
        {
            InitializeComponent();
            flowMain.Visible = false;
        }

        public ChromaKeyNewControl(RenderHeads.GPUImage.FilterChromaKeyNew chromaKeyFilter, string name)
        {
            InitializeComponent();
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
                // With Minimum 0 and Maximum 1000, a slider at 250 gives 0.25. The float casts
                // prevent integer division, which would turn every position below the maximum into
                // 0. The other five sliders use the same mapping.
                m_filter.HueDistance = (((float)trackBarHueThreshold.Value - trackBarHueThreshold.Minimum) / ((float)trackBarHueThreshold.Maximum - trackBarHueThreshold.Minimum));
            }
        }

        private void trackBarHardness_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                m_filter.HueFeather = (((float)trackBarHueSoftness.Value - trackBarHueSoftness.Minimum) / ((float)trackBarHueSoftness.Maximum - trackBarHueSoftness.Minimum));
            }
        }

        private void trackBarSatThreshold_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                m_filter.SaturationDistance = (((float)trackBarSatThreshold.Value - trackBarSatThreshold.Minimum) / ((float)trackBarSatThreshold.Maximum - trackBarSatThreshold.Minimum));
            }
        }

        private void trackBarSatSoftness_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                m_filter.SaturationFeather = (((float)trackBarSatSoftness.Value - trackBarSatSoftness.Minimum) / ((float)trackBarSatSoftness.Maximum - trackBarSatSoftness.Minimum));
            }
        }

        private void trackBarBrightnessThreshold_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                m_filter.ValueDistance = (((float)trackBarBrightnessThreshold.Value - trackBarBrightnessThreshold.Minimum) / ((float)trackBarBrightnessThreshold.Maximum - trackBarBrightnessThreshold.Minimum));
            }
        }

        private void trackBarBrightnessSoftness_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                m_filter.ValueFeather = (((float)trackBarBrightnessSoftness.Value - trackBarBrightnessSoftness.Minimum) / ((float)trackBarBrightnessSoftness.Maximum - trackBarBrightnessSoftness.Minimum));
            }
        }

        /// <summary>
        /// Does nothing while there is no filter. Otherwise UpdateControls moves the hue slider to
        /// the picked colour's hue.
        /// </summary>
        public void SetPickedColour(System.Drawing.Color c)
        {
            if (m_filter != null)
            {
                panelKeyColour.BackColor = c;
                m_filter.KeyColour = c;
                UpdateControls();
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
                float hue, sat, val;
                RenderHeads.GPUImage.Utility.RGB2HSV(m_filter.KeyColour.R / 255.0f, m_filter.KeyColour.G / 255.0f, m_filter.KeyColour.B / 255.0f, out hue, out sat, out val);
                // The hue is truncated toward zero, and it has to fall within the slider's 0 to
                // 359 range.
                trackBarHue.Value = (int)hue;
                // This is the inverse of the Scroll mapping: a HueDistance of 0.25 gives 0 +
                // (int)(0.25 * 1000) = 250, and 0.2509 also gives 250 because of truncation.
                // Assigning Value does not raise Scroll, so these writes do not feed back into the
                // filter.
                trackBarHueThreshold.Value = trackBarHueThreshold.Minimum + (int)(m_filter.HueDistance * (trackBarHueThreshold.Maximum - trackBarHueThreshold.Minimum));
                trackBarHueSoftness.Value = trackBarHueSoftness.Minimum + (int)(m_filter.HueFeather * (trackBarHueSoftness.Maximum - trackBarHueSoftness.Minimum));
                trackBarSatThreshold.Value = trackBarSatThreshold.Minimum + (int)(m_filter.SaturationDistance * (trackBarSatThreshold.Maximum - trackBarSatThreshold.Minimum));
                trackBarSatSoftness.Value = trackBarSatSoftness.Minimum + (int)(m_filter.SaturationFeather * (trackBarSatSoftness.Maximum - trackBarSatSoftness.Minimum));
                trackBarBrightnessThreshold.Value = trackBarBrightnessThreshold.Minimum + (int)(m_filter.ValueDistance * (trackBarBrightnessThreshold.Maximum - trackBarBrightnessThreshold.Minimum));
                trackBarBrightnessSoftness.Value = trackBarBrightnessSoftness.Minimum + (int)(m_filter.ValueFeather * (trackBarBrightnessSoftness.Maximum - trackBarBrightnessSoftness.Minimum));

                panelKeyColour.BackColor = m_filter.KeyColour;
                // If the value differs, setting Checked raises CheckedChanged, which writes the
                // same flag back to the filter and refreshes the enabled state.
                checkActive.Checked = m_filter.Enabled;
                SetControlsEnabled(m_filter.Enabled);
                
                // A pass-through filter collapses the slider area. Only the header button shows it
                // again.
                if (m_filter.IsPassThrough)
                    this.flowMain.Visible = false;
            }
        }

        /// <summary>
        /// Turns every label and slider, the colour panel and the three group boxes on or off
        /// together. The checkbox and the header button stay usable either way.
        /// </summary>
        private void SetControlsEnabled(bool enabled)
        {
            labelSatThreshold.Enabled = enabled;
            labelKeyColour.Enabled = enabled;
            panelKeyColour.Enabled = enabled;
            
            trackBarHue.Enabled = enabled;
            
            trackBarHueThreshold.Enabled = enabled;
            trackBarHueSoftness.Enabled = enabled;
            trackBarSatThreshold.Enabled = enabled;
            trackBarSatSoftness.Enabled = enabled;
            trackBarBrightnessThreshold.Enabled = enabled;
            trackBarBrightnessSoftness.Enabled = enabled;
            labelHueThreshold.Enabled = enabled;
            labelHueSoftness.Enabled = enabled;
            labelSatThreshold.Enabled = enabled;
            labelSatSoftness.Enabled = enabled;
            labelBrightnessThreshold.Enabled = enabled;
            labelBrightnessSoftness.Enabled = enabled;
            groupBoxGreys.Enabled = enabled;
            groupBoxDarks.Enabled = enabled;

            groupBoxColour.Enabled = enabled;
        }

        private void control_Click(object sender, EventArgs e)
        {

        }

        private void buttonShowHide_Click(object sender, EventArgs e)
        {
            // groupMain and the control auto-size with GrowAndShrink, so hiding the flow panel
            // shrinks the control.
            flowMain.Visible = !flowMain.Visible;
        }

        private void trackBarHue_Scroll(object sender, EventArgs e)
        {
            if (m_filter != null)
            {
                float hue = (float)trackBarHue.Value;
                // The slider value is divided by 360, so 180 gives 0.5. Saturation and value are
                // fixed at 1, so the slider replaces the key colour with a fully saturated,
                // full-brightness colour and drops the saturation and brightness of any picked
                // colour.
                m_filter.KeyColour = RenderHeads.GPUImage.Utility.HSV2Color(hue / 360.0f, 1.0f, 1.0f);
                panelKeyColour.BackColor = m_filter.KeyColour;
            }
        }
    }
}
