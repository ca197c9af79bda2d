/*
 * Edits one of the config's printer entries. The constructor fills the controls from
 * GetConfigPrinter(n) and the installed printers; Aceptar writes the values back and saves the
 * whole config.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace valdedor
{
    /// <summary>
    /// Chooses printer n's printer among the installed ones and where its photo goes on the page,
    /// then saves the config.
    /// </summary>
    public class PrinterSelectDlg : Form
    {
        protected int printerNum;

        public PrinterSelectDlg(int _n)
        {
            printerNum = _n;
            InitializeComponent();
            // The title counts from one, so n = 0 shows Impresora 1.
            Text = "Configuracion Impresora " + (_n + 1);

            ConfigPrinter cp = Config.I.GetConfigPrinter(printerNum);
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                printerCombo.Items.Add(printer);
            }
            // If the saved printer is not installed, or none was saved, nothing is selected, and
            // the first installed printer is chosen instead.
            printerCombo.SelectedItem = cp.Printer;
            if (printerCombo.SelectedIndex == -1 && printerCombo.Items.Count > 0)
            {
                printerCombo.SelectedIndex = 0;
            }

            // Each box allows 0 to 1000, and NumericUpDown throws when Value is set outside that
            // range, so saved values must stay inside it.
            photoWidth.Value = cp.PhotoWidth;
            photoX.Value = cp.PhotoX;
            photoY.Value = cp.PhotoY;
            photoRotate.Checked = cp.PhotoRotate == 1;
        }

        private void OnOkBtnClick(object sender, EventArgs e)
        {
            ConfigPrinter cp = Config.I.GetConfigPrinter(printerNum);
            // With no printers installed, the entry's printer becomes null.
            cp.Printer = printerCombo.SelectedIndex != -1 ? printerCombo.SelectedItem.ToString() : null;
            cp.PhotoWidth = (int)photoWidth.Value;
            cp.PhotoX = (int)photoX.Value;
            cp.PhotoY = (int)photoY.Value;
            cp.PhotoRotate = photoRotate.Checked ? 1 : 0;
            Config.I.Save();

            DialogResult = DialogResult.OK;
        }

        private void OnCancelBtnClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private ComboBox printerCombo;
        private NumericUpDown photoWidth;
        private NumericUpDown photoX;
        private NumericUpDown photoY;
        private CheckBox photoRotate;
        private Button okBtn;
        private Button cancelBtn;

        private void InitializeComponent()
        {
            this.printerCombo = new ComboBox();
            this.photoWidth = new NumericUpDown();
            this.photoX = new NumericUpDown();
            this.photoY = new NumericUpDown();
            this.photoRotate = new CheckBox();
            this.okBtn = new Button();
            this.cancelBtn = new Button();

            this.printerCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.printerCombo.Location = new System.Drawing.Point(130, 12);
            this.printerCombo.Size = new System.Drawing.Size(250, 21);
            this.printerCombo.Name = "printerCombo";

            this.photoWidth.Location = new System.Drawing.Point(130, 42);
            this.photoWidth.Maximum = 1000;
            this.photoWidth.Name = "photoWidth";
            this.photoX.Location = new System.Drawing.Point(130, 72);
            this.photoX.Maximum = 1000;
            this.photoX.Name = "photoX";
            this.photoY.Location = new System.Drawing.Point(130, 102);
            this.photoY.Maximum = 1000;
            this.photoY.Name = "photoY";

            this.photoRotate.Location = new System.Drawing.Point(130, 130);
            this.photoRotate.Text = "Rotar foto";
            this.photoRotate.Name = "photoRotate";

            this.okBtn.Location = new System.Drawing.Point(224, 165);
            this.okBtn.Text = "Aceptar";
            this.okBtn.Name = "okBtn";
            this.okBtn.Click += new EventHandler(this.OnOkBtnClick);
            this.cancelBtn.Location = new System.Drawing.Point(305, 165);
            this.cancelBtn.Text = "Cancelar";
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Click += new EventHandler(this.OnCancelBtnClick);

            this.Controls.Add(new Label { Text = "Impresora:", Location = new System.Drawing.Point(12, 15), AutoSize = true });
            this.Controls.Add(new Label { Text = "Ancho foto (mm):", Location = new System.Drawing.Point(12, 44), AutoSize = true });
            this.Controls.Add(new Label { Text = "X (mm):", Location = new System.Drawing.Point(12, 74), AutoSize = true });
            this.Controls.Add(new Label { Text = "Y (mm):", Location = new System.Drawing.Point(12, 104), AutoSize = true });
            this.Controls.Add(this.printerCombo);
            this.Controls.Add(this.photoWidth);
            this.Controls.Add(this.photoX);
            this.Controls.Add(this.photoY);
            this.Controls.Add(this.photoRotate);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.AcceptButton = this.okBtn;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(392, 200);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "PrinterSelectDlg";
        }
    }
}
