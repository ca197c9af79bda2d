namespace valdedor
{
    partial class ChromaKeyNewControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupMain = new System.Windows.Forms.GroupBox();
            this.checkActive = new System.Windows.Forms.CheckBox();
            this.buttonShowHide = new System.Windows.Forms.Button();
            this.flowMain = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBoxColour = new System.Windows.Forms.GroupBox();
            this.labelKeyColour = new System.Windows.Forms.Label();
            this.trackBarHueSoftness = new System.Windows.Forms.TrackBar();
            this.labelHueSoftness = new System.Windows.Forms.Label();
            this.panelKeyColour = new System.Windows.Forms.Panel();
            this.trackBarHueThreshold = new System.Windows.Forms.TrackBar();
            this.labelHueThreshold = new System.Windows.Forms.Label();
            this.groupBoxGreys = new System.Windows.Forms.GroupBox();
            this.labelSatThreshold = new System.Windows.Forms.Label();
            this.trackBarSatSoftness = new System.Windows.Forms.TrackBar();
            this.labelSatSoftness = new System.Windows.Forms.Label();
            this.trackBarSatThreshold = new System.Windows.Forms.TrackBar();
            this.groupBoxDarks = new System.Windows.Forms.GroupBox();
            this.labelBrightnessThreshold = new System.Windows.Forms.Label();
            this.trackBarBrightnessSoftness = new System.Windows.Forms.TrackBar();
            this.labelBrightnessSoftness = new System.Windows.Forms.Label();
            this.trackBarBrightnessThreshold = new System.Windows.Forms.TrackBar();
            this.trackBarHue = new System.Windows.Forms.TrackBar();
            this.groupMain.SuspendLayout();
            this.flowMain.SuspendLayout();
            this.groupBoxColour.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHueSoftness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHueThreshold)).BeginInit();
            this.groupBoxGreys.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSatSoftness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSatThreshold)).BeginInit();
            this.groupBoxDarks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarBrightnessSoftness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarBrightnessThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHue)).BeginInit();
            this.SuspendLayout();
            // 
            // groupMain
            // 
            this.groupMain.AutoSize = true;
            this.groupMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupMain.BackColor = System.Drawing.SystemColors.ControlLight;
            this.groupMain.Controls.Add(this.checkActive);
            this.groupMain.Controls.Add(this.buttonShowHide);
            this.groupMain.Controls.Add(this.flowMain);
            this.groupMain.Location = new System.Drawing.Point(3, 3);
            this.groupMain.Name = "groupMain";
            this.groupMain.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.groupMain.Size = new System.Drawing.Size(168, 459);
            this.groupMain.TabIndex = 9;
            this.groupMain.TabStop = false;
            // 
            // checkActive
            // 
            this.checkActive.AutoSize = true;
            this.checkActive.Checked = true;
            this.checkActive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkActive.Location = new System.Drawing.Point(6, 9);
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
            this.buttonShowHide.Location = new System.Drawing.Point(29, 9);
            this.buttonShowHide.Name = "buttonShowHide";
            this.buttonShowHide.Size = new System.Drawing.Size(133, 23);
            this.buttonShowHide.TabIndex = 12;
            this.buttonShowHide.Text = "Chroma Key";
            this.buttonShowHide.UseVisualStyleBackColor = true;
            this.buttonShowHide.Click += new System.EventHandler(this.buttonShowHide_Click);
            // 
            // flowMain
            // 
            this.flowMain.AutoSize = true;
            this.flowMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowMain.Controls.Add(this.groupBoxColour);
            this.flowMain.Controls.Add(this.groupBoxGreys);
            this.flowMain.Controls.Add(this.groupBoxDarks);
            this.flowMain.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowMain.Location = new System.Drawing.Point(6, 32);
            this.flowMain.Name = "flowMain";
            this.flowMain.Size = new System.Drawing.Size(156, 408);
            this.flowMain.TabIndex = 6;
            // 
            // groupBoxColour
            // 
            this.groupBoxColour.Controls.Add(this.trackBarHue);
            this.groupBoxColour.Controls.Add(this.labelKeyColour);
            this.groupBoxColour.Controls.Add(this.trackBarHueSoftness);
            this.groupBoxColour.Controls.Add(this.labelHueSoftness);
            this.groupBoxColour.Controls.Add(this.panelKeyColour);
            this.groupBoxColour.Controls.Add(this.trackBarHueThreshold);
            this.groupBoxColour.Controls.Add(this.labelHueThreshold);
            this.groupBoxColour.Location = new System.Drawing.Point(3, 3);
            this.groupBoxColour.Name = "groupBoxColour";
            this.groupBoxColour.Size = new System.Drawing.Size(150, 171);
            this.groupBoxColour.TabIndex = 12;
            this.groupBoxColour.TabStop = false;
            this.groupBoxColour.Text = "Key";
            // 
            // labelKeyColour
            // 
            this.labelKeyColour.AutoSize = true;
            this.labelKeyColour.Location = new System.Drawing.Point(3, 16);
            this.labelKeyColour.Name = "labelKeyColour";
            this.labelKeyColour.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelKeyColour.Size = new System.Drawing.Size(61, 18);
            this.labelKeyColour.TabIndex = 8;
            this.labelKeyColour.Text = "Key Colour:";
            // 
            // trackBarHueSoftness
            // 
            this.trackBarHueSoftness.AutoSize = false;
            this.trackBarHueSoftness.Location = new System.Drawing.Point(3, 146);
            this.trackBarHueSoftness.Maximum = 1000;
            this.trackBarHueSoftness.Name = "trackBarHueSoftness";
            this.trackBarHueSoftness.Size = new System.Drawing.Size(141, 19);
            this.trackBarHueSoftness.TabIndex = 3;
            this.trackBarHueSoftness.TickFrequency = 100;
            this.trackBarHueSoftness.Scroll += new System.EventHandler(this.trackBarHardness_Scroll);
            // 
            // labelHueSoftness
            // 
            this.labelHueSoftness.AutoSize = true;
            this.labelHueSoftness.Location = new System.Drawing.Point(3, 127);
            this.labelHueSoftness.Name = "labelHueSoftness";
            this.labelHueSoftness.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelHueSoftness.Size = new System.Drawing.Size(51, 16);
            this.labelHueSoftness.TabIndex = 2;
            this.labelHueSoftness.Text = "Softness:";
            // 
            // panelKeyColour
            // 
            this.panelKeyColour.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.panelKeyColour.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelKeyColour.ForeColor = System.Drawing.SystemColors.ControlText;
            this.panelKeyColour.Location = new System.Drawing.Point(5, 37);
            this.panelKeyColour.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
            this.panelKeyColour.Name = "panelKeyColour";
            this.panelKeyColour.Size = new System.Drawing.Size(139, 23);
            this.panelKeyColour.TabIndex = 7;
            this.panelKeyColour.Click += new System.EventHandler(this.control_Click);
            // 
            // trackBarHueThreshold
            // 
            this.trackBarHueThreshold.AutoSize = false;
            this.trackBarHueThreshold.Location = new System.Drawing.Point(3, 105);
            this.trackBarHueThreshold.Maximum = 1000;
            this.trackBarHueThreshold.Name = "trackBarHueThreshold";
            this.trackBarHueThreshold.Size = new System.Drawing.Size(141, 19);
            this.trackBarHueThreshold.TabIndex = 0;
            this.trackBarHueThreshold.TickFrequency = 100;
            this.trackBarHueThreshold.Scroll += new System.EventHandler(this.trackBarThreshold_Scroll);
            // 
            // labelHueThreshold
            // 
            this.labelHueThreshold.AutoSize = true;
            this.labelHueThreshold.Location = new System.Drawing.Point(3, 84);
            this.labelHueThreshold.Name = "labelHueThreshold";
            this.labelHueThreshold.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelHueThreshold.Size = new System.Drawing.Size(57, 18);
            this.labelHueThreshold.TabIndex = 1;
            this.labelHueThreshold.Text = "Threshold:";
            // 
            // groupBoxGreys
            // 
            this.groupBoxGreys.Controls.Add(this.labelSatThreshold);
            this.groupBoxGreys.Controls.Add(this.trackBarSatSoftness);
            this.groupBoxGreys.Controls.Add(this.labelSatSoftness);
            this.groupBoxGreys.Controls.Add(this.trackBarSatThreshold);
            this.groupBoxGreys.Location = new System.Drawing.Point(3, 180);
            this.groupBoxGreys.Name = "groupBoxGreys";
            this.groupBoxGreys.Size = new System.Drawing.Size(150, 107);
            this.groupBoxGreys.TabIndex = 13;
            this.groupBoxGreys.TabStop = false;
            this.groupBoxGreys.Text = "Exclude Highlights";
            // 
            // labelSatThreshold
            // 
            this.labelSatThreshold.AutoSize = true;
            this.labelSatThreshold.Location = new System.Drawing.Point(3, 16);
            this.labelSatThreshold.Name = "labelSatThreshold";
            this.labelSatThreshold.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelSatThreshold.Size = new System.Drawing.Size(57, 18);
            this.labelSatThreshold.TabIndex = 7;
            this.labelSatThreshold.Text = "Threshold:";
            // 
            // trackBarSatSoftness
            // 
            this.trackBarSatSoftness.AutoSize = false;
            this.trackBarSatSoftness.Location = new System.Drawing.Point(3, 80);
            this.trackBarSatSoftness.Maximum = 1000;
            this.trackBarSatSoftness.Name = "trackBarSatSoftness";
            this.trackBarSatSoftness.Size = new System.Drawing.Size(141, 19);
            this.trackBarSatSoftness.TabIndex = 11;
            this.trackBarSatSoftness.TickFrequency = 100;
            this.trackBarSatSoftness.Scroll += new System.EventHandler(this.trackBarSatSoftness_Scroll);
            // 
            // labelSatSoftness
            // 
            this.labelSatSoftness.AutoSize = true;
            this.labelSatSoftness.Location = new System.Drawing.Point(3, 59);
            this.labelSatSoftness.Name = "labelSatSoftness";
            this.labelSatSoftness.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelSatSoftness.Size = new System.Drawing.Size(51, 18);
            this.labelSatSoftness.TabIndex = 10;
            this.labelSatSoftness.Text = "Softness:";
            // 
            // trackBarSatThreshold
            // 
            this.trackBarSatThreshold.AutoSize = false;
            this.trackBarSatThreshold.Location = new System.Drawing.Point(3, 37);
            this.trackBarSatThreshold.Maximum = 1000;
            this.trackBarSatThreshold.Name = "trackBarSatThreshold";
            this.trackBarSatThreshold.Size = new System.Drawing.Size(141, 19);
            this.trackBarSatThreshold.TabIndex = 9;
            this.trackBarSatThreshold.TickFrequency = 100;
            this.trackBarSatThreshold.Scroll += new System.EventHandler(this.trackBarSatThreshold_Scroll);
            // 
            // groupBoxDarks
            // 
            this.groupBoxDarks.Controls.Add(this.labelBrightnessThreshold);
            this.groupBoxDarks.Controls.Add(this.trackBarBrightnessSoftness);
            this.groupBoxDarks.Controls.Add(this.labelBrightnessSoftness);
            this.groupBoxDarks.Controls.Add(this.trackBarBrightnessThreshold);
            this.groupBoxDarks.Location = new System.Drawing.Point(3, 293);
            this.groupBoxDarks.Name = "groupBoxDarks";
            this.groupBoxDarks.Size = new System.Drawing.Size(150, 112);
            this.groupBoxDarks.TabIndex = 10;
            this.groupBoxDarks.TabStop = false;
            this.groupBoxDarks.Text = "Exclude Shadows";
            // 
            // labelBrightnessThreshold
            // 
            this.labelBrightnessThreshold.AutoSize = true;
            this.labelBrightnessThreshold.Location = new System.Drawing.Point(6, 16);
            this.labelBrightnessThreshold.Name = "labelBrightnessThreshold";
            this.labelBrightnessThreshold.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelBrightnessThreshold.Size = new System.Drawing.Size(57, 18);
            this.labelBrightnessThreshold.TabIndex = 12;
            this.labelBrightnessThreshold.Text = "Threshold:";
            // 
            // trackBarBrightnessSoftness
            // 
            this.trackBarBrightnessSoftness.AutoSize = false;
            this.trackBarBrightnessSoftness.Location = new System.Drawing.Point(3, 80);
            this.trackBarBrightnessSoftness.Maximum = 1000;
            this.trackBarBrightnessSoftness.Name = "trackBarBrightnessSoftness";
            this.trackBarBrightnessSoftness.Size = new System.Drawing.Size(141, 19);
            this.trackBarBrightnessSoftness.TabIndex = 15;
            this.trackBarBrightnessSoftness.TickFrequency = 100;
            this.trackBarBrightnessSoftness.Scroll += new System.EventHandler(this.trackBarBrightnessSoftness_Scroll);
            // 
            // labelBrightnessSoftness
            // 
            this.labelBrightnessSoftness.AutoSize = true;
            this.labelBrightnessSoftness.Location = new System.Drawing.Point(6, 59);
            this.labelBrightnessSoftness.Name = "labelBrightnessSoftness";
            this.labelBrightnessSoftness.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelBrightnessSoftness.Size = new System.Drawing.Size(51, 18);
            this.labelBrightnessSoftness.TabIndex = 14;
            this.labelBrightnessSoftness.Text = "Softness:";
            // 
            // trackBarBrightnessThreshold
            // 
            this.trackBarBrightnessThreshold.AutoSize = false;
            this.trackBarBrightnessThreshold.Location = new System.Drawing.Point(3, 37);
            this.trackBarBrightnessThreshold.Maximum = 1000;
            this.trackBarBrightnessThreshold.Name = "trackBarBrightnessThreshold";
            this.trackBarBrightnessThreshold.Size = new System.Drawing.Size(141, 19);
            this.trackBarBrightnessThreshold.TabIndex = 13;
            this.trackBarBrightnessThreshold.TickFrequency = 100;
            this.trackBarBrightnessThreshold.Scroll += new System.EventHandler(this.trackBarBrightnessThreshold_Scroll);
            // 
            // trackBarHue
            // 
            this.trackBarHue.AutoSize = false;
            this.trackBarHue.Location = new System.Drawing.Point(3, 62);
            this.trackBarHue.Maximum = 359;
            this.trackBarHue.Name = "trackBarHue";
            this.trackBarHue.Size = new System.Drawing.Size(141, 19);
            this.trackBarHue.TabIndex = 9;
            this.trackBarHue.TickFrequency = 100;
            this.trackBarHue.Scroll += new System.EventHandler(this.trackBarHue_Scroll);
            // 
            // ChromaKeyNewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupMain);
            this.Name = "ChromaKeyNewControl";
            this.Size = new System.Drawing.Size(174, 465);
            this.groupMain.ResumeLayout(false);
            this.groupMain.PerformLayout();
            this.flowMain.ResumeLayout(false);
            this.groupBoxColour.ResumeLayout(false);
            this.groupBoxColour.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHueSoftness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHueThreshold)).EndInit();
            this.groupBoxGreys.ResumeLayout(false);
            this.groupBoxGreys.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSatSoftness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSatThreshold)).EndInit();
            this.groupBoxDarks.ResumeLayout(false);
            this.groupBoxDarks.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarBrightnessSoftness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarBrightnessThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox groupMain;
        private System.Windows.Forms.FlowLayoutPanel flowMain;
        private System.Windows.Forms.Panel panelKeyColour;
        private System.Windows.Forms.Label labelHueThreshold;
        private System.Windows.Forms.TrackBar trackBarHueThreshold;
        private System.Windows.Forms.Label labelHueSoftness;
        private System.Windows.Forms.TrackBar trackBarHueSoftness;
        private System.Windows.Forms.Label labelSatThreshold;
        private System.Windows.Forms.Label labelKeyColour;
        private System.Windows.Forms.CheckBox checkActive;
        private System.Windows.Forms.TrackBar trackBarSatThreshold;
        private System.Windows.Forms.Label labelSatSoftness;
        private System.Windows.Forms.TrackBar trackBarSatSoftness;
        private System.Windows.Forms.Label labelBrightnessThreshold;
        private System.Windows.Forms.TrackBar trackBarBrightnessThreshold;
        private System.Windows.Forms.Label labelBrightnessSoftness;
        private System.Windows.Forms.TrackBar trackBarBrightnessSoftness;
        private System.Windows.Forms.GroupBox groupBoxColour;
        private System.Windows.Forms.GroupBox groupBoxGreys;
        private System.Windows.Forms.GroupBox groupBoxDarks;
        private System.Windows.Forms.Button buttonShowHide;
        private System.Windows.Forms.TrackBar trackBarHue;
    }
}
