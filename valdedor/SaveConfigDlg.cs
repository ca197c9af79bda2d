/*
 * Takes a name, checks that it can be a file name, copies the live filter values into Config.I and
 * saves it as that name plus .cfg.
 */
using System;
using System.Windows.Forms;

namespace valdedor
{
    /// <summary>
    /// Saves the current chroma settings under a name, as name.cfg in the config folder.
    /// </summary>
    public class SaveConfigDlg : Form
    {
        public SaveConfigDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The live filter values go into the config, which is written under the new name; the
        /// config keeps its own file name afterwards.
        /// </summary>
        private void OnOkBtnClick(object sender, EventArgs e)
        {
            string name = nameText.Text.Trim();
            // Blank names, and names with characters a file name can't hold, are refused with a
            // warning, and the dialog stays open.
            if (name.Length == 0 || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show("Ingrese un nombre válido", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Main.I.CamControl().UpdateConfig(ref Config.I);
            string fileName = Config.I.FileName;
            Config.I.FileName = name + ".cfg";
            Config.I.Save();
            // The file name is put back right after saving, so later saves go to the config's
            // usual file and not to the named copy; typing boda writes boda.cfg.
            Config.I.FileName = fileName;

            DialogResult = DialogResult.OK;
        }

        private void OnCancelBtnClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private TextBox nameText;
        private Button okBtn;
        private Button cancelBtn;

        private void InitializeComponent()
        {
            this.nameText = new TextBox();
            this.okBtn = new Button();
            this.cancelBtn = new Button();

            this.nameText.Location = new System.Drawing.Point(80, 12);
            this.nameText.Size = new System.Drawing.Size(200, 20);
            this.nameText.Name = "nameText";
            this.okBtn.Location = new System.Drawing.Point(124, 45);
            this.okBtn.Text = "Guardar";
            this.okBtn.Name = "okBtn";
            this.okBtn.Click += new EventHandler(this.OnOkBtnClick);
            this.cancelBtn.Location = new System.Drawing.Point(205, 45);
            this.cancelBtn.Text = "Cancelar";
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Click += new EventHandler(this.OnCancelBtnClick);

            this.Controls.Add(new Label { Text = "Nombre:", Location = new System.Drawing.Point(12, 15), AutoSize = true });
            this.Controls.Add(this.nameText);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.AcceptButton = this.okBtn;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(292, 80);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Guardar Chroma Config";
            this.Name = "SaveConfigDlg";
        }
    }
}
