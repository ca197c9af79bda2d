namespace valdedor
{
    partial class CameraSelectDlg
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
            this.labelCamera = new System.Windows.Forms.Label();
            this.camaraCombo = new System.Windows.Forms.ComboBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.labelPhotoTime = new System.Windows.Forms.Label();
            this.PhotoTime = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.PhotoTime)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCamera
            // 
            this.labelCamera.Location = new System.Drawing.Point(49, 15);
            this.labelCamera.Name = "labelCamera";
            this.labelCamera.Size = new System.Drawing.Size(46, 13);
            this.labelCamera.TabIndex = 0;
            this.labelCamera.Text = "Camara:";
            this.labelCamera.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelCamera.Click += new System.EventHandler(this.labelCamera_Click);
            // 
            // camaraCombo
            // 
            this.camaraCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.camaraCombo.FormattingEnabled = true;
            this.camaraCombo.Location = new System.Drawing.Point(112, 12);
            this.camaraCombo.Name = "camaraCombo";
            this.camaraCombo.Size = new System.Drawing.Size(267, 21);
            this.camaraCombo.TabIndex = 1;
            // 
            // okBtn
            // 
            this.okBtn.Location = new System.Drawing.Point(224, 124);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.TabIndex = 2;
            this.okBtn.Text = "Aceptar";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.OnOkBtnClick);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(305, 124);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 3;
            this.cancelBtn.Text = "Cancelar";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.OnCancelBtnClick);
            // 
            // labelPhotoTime
            // 
            this.labelPhotoTime.Location = new System.Drawing.Point(1, 43);
            this.labelPhotoTime.Name = "labelPhotoTime";
            this.labelPhotoTime.Size = new System.Drawing.Size(94, 13);
            this.labelPhotoTime.TabIndex = 4;
            this.labelPhotoTime.Text = "Tiempo Captura:";
            this.labelPhotoTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // PhotoTime
            // 
            this.PhotoTime.Location = new System.Drawing.Point(112, 41);
            this.PhotoTime.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            this.PhotoTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.PhotoTime.Name = "PhotoTime";
            this.PhotoTime.Size = new System.Drawing.Size(82, 20);
            this.PhotoTime.TabIndex = 5;
            this.PhotoTime.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // CameraSelectDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(391, 159);
            this.ControlBox = false;
            this.Controls.Add(this.PhotoTime);
            this.Controls.Add(this.labelPhotoTime);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.camaraCombo);
            this.Controls.Add(this.labelCamera);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CameraSelectDlg";
            this.Text = "Configuracion Camara";
            ((System.ComponentModel.ISupportInitialize)(this.PhotoTime)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelCamera;
        private System.Windows.Forms.ComboBox camaraCombo;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.Label labelPhotoTime;
        private System.Windows.Forms.NumericUpDown PhotoTime;
    }
}
