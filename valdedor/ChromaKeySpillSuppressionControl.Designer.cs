namespace valdedor
{
    partial class ChromaKeySpillSuppressionControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox groupMain;
        private System.Windows.Forms.FlowLayoutPanel flowMain;
        private System.Windows.Forms.Panel panelKeyColour;
        private System.Windows.Forms.Label labelThreshold;
        private System.Windows.Forms.TrackBar trackBarThreshold;
        private System.Windows.Forms.Label labelHardness;
        private System.Windows.Forms.TrackBar trackBarHardness;
        private System.Windows.Forms.Label labelKeyColour;
        private System.Windows.Forms.CheckBox checkActive;
        private System.Windows.Forms.Button buttonShowHide;
        private System.Windows.Forms.Label labelMinSaturation;
        private System.Windows.Forms.TrackBar trackBarMinSaturation;
        private System.Windows.Forms.Label labelHueShift;
        private System.Windows.Forms.TrackBar trackBarHueShift;
        private System.Windows.Forms.Label labelAlphaStrength;
        private System.Windows.Forms.TrackBar trackBarAlphaStrength;
        private System.Windows.Forms.TrackBar trackBarHue;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupMain = new System.Windows.Forms.GroupBox();
            this.checkActive = new System.Windows.Forms.CheckBox();
            this.buttonShowHide = new System.Windows.Forms.Button();
            this.flowMain = new System.Windows.Forms.FlowLayoutPanel();
            this.labelKeyColour = new System.Windows.Forms.Label();
            this.panelKeyColour = new System.Windows.Forms.Panel();
            this.labelThreshold = new System.Windows.Forms.Label();
            this.trackBarThreshold = new System.Windows.Forms.TrackBar();
            this.labelHardness = new System.Windows.Forms.Label();
            this.trackBarHardness = new System.Windows.Forms.TrackBar();
            this.labelMinSaturation = new System.Windows.Forms.Label();
            this.trackBarMinSaturation = new System.Windows.Forms.TrackBar();
            this.labelHueShift = new System.Windows.Forms.Label();
            this.trackBarHueShift = new System.Windows.Forms.TrackBar();
            this.labelAlphaStrength = new System.Windows.Forms.Label();
            this.trackBarAlphaStrength = new System.Windows.Forms.TrackBar();
            this.trackBarHue = new System.Windows.Forms.TrackBar();
            this.groupMain.SuspendLayout();
            this.flowMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHardness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarMinSaturation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHueShift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAlphaStrength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHue)).BeginInit();
            this.SuspendLayout();
            // 
            // groupMain
            // 
            this.groupMain.AutoSize = true;
            this.groupMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupMain.Controls.Add(this.checkActive);
            this.groupMain.Controls.Add(this.buttonShowHide);
            this.groupMain.Controls.Add(this.flowMain);
            this.groupMain.Location = new System.Drawing.Point(3, 3);
            this.groupMain.Name = "groupMain";
            this.groupMain.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.groupMain.Size = new System.Drawing.Size(165, 332);
            this.groupMain.TabIndex = 9;
            this.groupMain.TabStop = false;
            // 
            // checkActive
            // 
            this.checkActive.AutoSize = true;
            this.checkActive.Checked = true;
            this.checkActive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkActive.Location = new System.Drawing.Point(6, 11);
            this.checkActive.Name = "checkActive";
            this.checkActive.Padding = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.checkActive.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.checkActive.Size = new System.Drawing.Size(18, 17);
            this.checkActive.TabIndex = 7;
            this.checkActive.UseVisualStyleBackColor = true;
            this.checkActive.CheckedChanged += new System.EventHandler(this.checkActive_CheckedChanged);
            // 
            // buttonShowHide
            // 
            this.buttonShowHide.Location = new System.Drawing.Point(26, 9);
            this.buttonShowHide.Name = "buttonShowHide";
            this.buttonShowHide.Size = new System.Drawing.Size(133, 23);
            this.buttonShowHide.TabIndex = 14;
            this.buttonShowHide.Text = "Spill Suppression";
            this.buttonShowHide.UseVisualStyleBackColor = true;
            this.buttonShowHide.Click += new System.EventHandler(this.buttonShowHide_Click);
            // 
            // flowMain
            // 
            this.flowMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowMain.AutoSize = true;
            this.flowMain.Controls.Add(this.labelKeyColour);
            this.flowMain.Controls.Add(this.panelKeyColour);
            this.flowMain.Controls.Add(this.trackBarHue);

            this.flowMain.Controls.Add(this.labelThreshold);
            this.flowMain.Controls.Add(this.trackBarThreshold);
            this.flowMain.Controls.Add(this.labelHardness);
            this.flowMain.Controls.Add(this.trackBarHardness);
            this.flowMain.Controls.Add(this.labelMinSaturation);
            this.flowMain.Controls.Add(this.trackBarMinSaturation);
            this.flowMain.Controls.Add(this.labelHueShift);
            this.flowMain.Controls.Add(this.trackBarHueShift);
            this.flowMain.Controls.Add(this.labelAlphaStrength);
            this.flowMain.Controls.Add(this.trackBarAlphaStrength);
            this.flowMain.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowMain.Location = new System.Drawing.Point(3, 34);
            this.flowMain.Name = "flowMain";
            this.flowMain.Size = new System.Drawing.Size(156, 279);
            this.flowMain.TabIndex = 6;
            // 
            // labelKeyColour
            // 
            this.labelKeyColour.AutoSize = true;
            this.labelKeyColour.Location = new System.Drawing.Point(3, 0);
            this.labelKeyColour.Name = "labelKeyColour";
            this.labelKeyColour.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelKeyColour.Size = new System.Drawing.Size(61, 18);
            this.labelKeyColour.TabIndex = 8;
            this.labelKeyColour.Text = "Key Colour:";
            // 
            // panelKeyColour
            // 
            this.panelKeyColour.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelKeyColour.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelKeyColour.Location = new System.Drawing.Point(5, 21);
            this.panelKeyColour.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
            this.panelKeyColour.Name = "panelKeyColour";
            this.panelKeyColour.Size = new System.Drawing.Size(143, 23);
            this.panelKeyColour.TabIndex = 7;
            this.panelKeyColour.Click += new System.EventHandler(this.control_Click);
            // 
            // labelThreshold
            // 
            this.labelThreshold.AutoSize = true;
            this.labelThreshold.Location = new System.Drawing.Point(3, 72);
            this.labelThreshold.Name = "labelThreshold";
            this.labelThreshold.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelThreshold.Size = new System.Drawing.Size(57, 18);
            this.labelThreshold.TabIndex = 1;
            this.labelThreshold.Text = "Threshold:";
            // 
            // trackBarThreshold
            // 
            this.trackBarThreshold.AutoSize = false;
            this.trackBarThreshold.Location = new System.Drawing.Point(3, 93);
            this.trackBarThreshold.Maximum = 1000;
            this.trackBarThreshold.Name = "trackBarThreshold";
            this.trackBarThreshold.Size = new System.Drawing.Size(150, 19);
            this.trackBarThreshold.TabIndex = 0;
            this.trackBarThreshold.TickFrequency = 100;
            this.trackBarThreshold.Scroll += new System.EventHandler(this.trackBarThreshold_Scroll);
            // 
            // labelHardness
            // 
            this.labelHardness.AutoSize = true;
            this.labelHardness.Location = new System.Drawing.Point(3, 115);
            this.labelHardness.Name = "labelHardness";
            this.labelHardness.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelHardness.Size = new System.Drawing.Size(51, 16);
            this.labelHardness.TabIndex = 2;
            this.labelHardness.Text = "Softness:";
            // 
            // trackBarHardness
            // 
            this.trackBarHardness.AutoSize = false;
            this.trackBarHardness.Location = new System.Drawing.Point(3, 134);
            this.trackBarHardness.Maximum = 1000;
            this.trackBarHardness.Name = "trackBarHardness";
            this.trackBarHardness.Size = new System.Drawing.Size(150, 19);
            this.trackBarHardness.TabIndex = 3;
            this.trackBarHardness.TickFrequency = 100;
            this.trackBarHardness.Scroll += new System.EventHandler(this.trackBarHardness_Scroll);
            // 
            // labelMinSaturation
            // 
            this.labelMinSaturation.AutoSize = true;
            this.labelMinSaturation.Location = new System.Drawing.Point(3, 156);
            this.labelMinSaturation.Name = "labelMinSaturation";
            this.labelMinSaturation.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelMinSaturation.Size = new System.Drawing.Size(78, 16);
            this.labelMinSaturation.TabIndex = 9;
            this.labelMinSaturation.Text = "Min Saturation:";
            // 
            // trackBarMinSaturation
            // 
            this.trackBarMinSaturation.AutoSize = false;
            this.trackBarMinSaturation.Location = new System.Drawing.Point(3, 175);
            this.trackBarMinSaturation.Maximum = 1000;
            this.trackBarMinSaturation.Name = "trackBarMinSaturation";
            this.trackBarMinSaturation.Size = new System.Drawing.Size(150, 19);
            this.trackBarMinSaturation.TabIndex = 10;
            this.trackBarMinSaturation.TickFrequency = 100;
            this.trackBarMinSaturation.Scroll += new System.EventHandler(this.trackBarMinSaturation_Scroll);
            // 
            // labelHueShift
            // 
            this.labelHueShift.AutoSize = true;
            this.labelHueShift.Location = new System.Drawing.Point(3, 197);
            this.labelHueShift.Name = "labelHueShift";
            this.labelHueShift.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelHueShift.Size = new System.Drawing.Size(51, 16);
            this.labelHueShift.TabIndex = 11;
            this.labelHueShift.Text = "Hue Shift";
            // 
            // trackBarHueShift
            // 
            this.trackBarHueShift.AutoSize = false;
            this.trackBarHueShift.Location = new System.Drawing.Point(3, 216);
            this.trackBarHueShift.Maximum = 1000;
            this.trackBarHueShift.Minimum = -1000;
            this.trackBarHueShift.Name = "trackBarHueShift";
            this.trackBarHueShift.Size = new System.Drawing.Size(150, 19);
            this.trackBarHueShift.TabIndex = 12;
            this.trackBarHueShift.TickFrequency = 100;
            this.trackBarHueShift.Scroll += new System.EventHandler(this.trackBarHueShift_Scroll);
            // 
            // labelAlphaStrength
            // 
            this.labelAlphaStrength.AutoSize = true;
            this.labelAlphaStrength.Location = new System.Drawing.Point(3, 238);
            this.labelAlphaStrength.Name = "labelAlphaStrength";
            this.labelAlphaStrength.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelAlphaStrength.Size = new System.Drawing.Size(77, 16);
            this.labelAlphaStrength.TabIndex = 13;
            this.labelAlphaStrength.Text = "Alpha Strength";
            // 
            // trackBarAlphaStrength
            // 
            this.trackBarAlphaStrength.AutoSize = false;
            this.trackBarAlphaStrength.Location = new System.Drawing.Point(3, 257);
            this.trackBarAlphaStrength.Maximum = 1000;
            this.trackBarAlphaStrength.Name = "trackBarAlphaStrength";
            this.trackBarAlphaStrength.Size = new System.Drawing.Size(150, 19);
            this.trackBarAlphaStrength.TabIndex = 14;
            this.trackBarAlphaStrength.TickFrequency = 100;
            this.trackBarAlphaStrength.Scroll += new System.EventHandler(this.trackBarAlphaStrength_Scroll);
            // 
            // trackBarHue
            // 
            this.trackBarHue.AutoSize = false;
            this.trackBarHue.Location = new System.Drawing.Point(3, 50);
            this.trackBarHue.Maximum = 359;
            this.trackBarHue.Name = "trackBarHue";
            this.trackBarHue.Size = new System.Drawing.Size(141, 19);
            this.trackBarHue.TabIndex = 15;
            this.trackBarHue.TickFrequency = 100;
            this.trackBarHue.Scroll += new System.EventHandler(this.trackBarHue_Scroll);
            // 
            // control
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupMain);
            this.Name = "ChromaKeySpillSuppressionControl";
            this.Size = new System.Drawing.Size(171, 338);
            this.groupMain.ResumeLayout(false);
            this.groupMain.PerformLayout();
            this.flowMain.ResumeLayout(false);
            this.flowMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHardness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarMinSaturation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHueShift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAlphaStrength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
