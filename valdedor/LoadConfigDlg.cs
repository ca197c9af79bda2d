/*
 * Fills the list from the config folder's file names. On Cargar or a double click, loads the
 * chosen file into Config.I and writes it back under the current file name.
 */
using System;
using System.Windows.Forms;

namespace valdedor
{
    /// <summary>
    /// Lists the saved configs of the config folder and loads the chosen one into the config,
    /// answering OK so that the caller applies it.
    /// </summary>
    public class LoadConfigDlg : Form
    {
        public LoadConfigDlg()
        {
            InitializeComponent();
            configList.Items.AddRange(Config.I.GetConfigFilesNames());
        }

        /// <summary>
        /// The loaded values are saved back under the config's own file name, so they stay after a
        /// restart.
        /// </summary>
        private void OnOkBtnClick(object sender, EventArgs e)
        {
            // With no selection the dialog stays open and gives no result.
            if (configList.SelectedIndex == -1)
            {
                return;
            }

            string fileName = Config.I.FileName;
            // The extension is added here, so the list holds bare names: choosing boda loads
            // boda.cfg, and the old name is restored before saving.
            Config.I.FileName = configList.SelectedItem.ToString() + ".cfg";
            Config.I.Load();
            Config.I.FileName = fileName;
            Config.I.Save();

            DialogResult = DialogResult.OK;
        }

        private void OnCancelBtnClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private ListBox configList;
        private Button okBtn;
        private Button cancelBtn;

        private void InitializeComponent()
        {
            this.configList = new ListBox();
            this.okBtn = new Button();
            this.cancelBtn = new Button();

            this.configList.Location = new System.Drawing.Point(12, 12);
            this.configList.Size = new System.Drawing.Size(268, 150);
            this.configList.Name = "configList";
            this.configList.DoubleClick += new EventHandler(this.OnOkBtnClick);
            this.okBtn.Location = new System.Drawing.Point(124, 170);
            this.okBtn.Text = "Cargar";
            this.okBtn.Name = "okBtn";
            this.okBtn.Click += new EventHandler(this.OnOkBtnClick);
            this.cancelBtn.Location = new System.Drawing.Point(205, 170);
            this.cancelBtn.Text = "Cancelar";
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Click += new EventHandler(this.OnCancelBtnClick);

            this.Controls.Add(this.configList);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.AcceptButton = this.okBtn;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(292, 205);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Cargar Chroma Config";
            this.Name = "LoadConfigDlg";
        }
    }
}
