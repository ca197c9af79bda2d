/*
 * Lets the user choose one of the cameras listed by CameraManager.I and a capture time,
 * preselecting the camera named in Config.I.Camera and the stored Config.I.PhotoTime. On OK the
 * chosen camera name is put in SelectedCamera and the capture time is written back to Config.I and
 * saved. On Cancel SelectedCamera is set to null and nothing is saved. The caller reads
 * SelectedCamera once the dialog has closed with its DialogResult.
 */
using System;
using System.Windows.Forms;

namespace valdedor
{
    public partial class CameraSelectDlg : Form
    {
        /// <summary>
        /// Holds the chosen camera name after OK. It is null after Cancel or when the list had
        /// nothing selected.
        /// </summary>
        public string SelectedCamera;

        public CameraSelectDlg()
        {
            InitializeComponent();
            foreach (Touchless.Vision.Camera.Camera cam in CameraManager.I.Cameras)
            {
                this.camaraCombo.Items.Add(cam.Name);
            }
            if (Config.I.Camera != null)
            {
                SelectCameraByName(Config.I.Camera);
            }
            else
            {
                // With no camera the list is empty and stays without a selection.
                this.camaraCombo.SelectedIndex = this.camaraCombo.Items.Count > 0 ? 0 : -1;
            }

            // Config.I.PhotoTime has to lie in the spinner's 1 to 60 range, because NumericUpDown
            // rejects values outside its Minimum and Maximum.
            this.PhotoTime.Value = Config.I.PhotoTime;
        }

        /// <summary>
        /// Matches by exact, case-sensitive string comparison. A saved name that is not in the list
        /// falls back to the first camera, or to no selection when the list is empty.
        /// </summary>
        protected void SelectCameraByName(string _Name)
        {
            for (int i = 0; i < this.camaraCombo.Items.Count; i++)
            {
                if (_Name == this.camaraCombo.Items[i].ToString())
                {
                    this.camaraCombo.SelectedItem = this.camaraCombo.Items[i].ToString();
                    return;
                }
            }
            this.camaraCombo.SelectedIndex = this.camaraCombo.Items.Count > 0 ? 0 : -1;
        }

        private void labelCamera_Click(object sender, EventArgs e)
        {

        }

        private void OnCancelBtnClick(object sender, EventArgs e)
        {
            this.SelectedCamera = null;
            this.DialogResult = DialogResult.Cancel;
        }

        private void OnOkBtnClick(object sender, EventArgs e)
        {
            // The combo is a DropDownList, so SelectedIndex is -1 only while nothing is selected,
            // which happens when no cameras were found.
            if (-1 != this.camaraCombo.SelectedIndex)
                this.SelectedCamera = this.camaraCombo.Items[this.camaraCombo.SelectedIndex].ToString();
            else
                this.SelectedCamera = null;

            // Only the capture time is stored in Config here. The camera choice goes back to the
            // caller through SelectedCamera.
            Config.I.PhotoTime = (int)this.PhotoTime.Value;
            Config.I.Save();

            // Setting DialogResult on a modal form closes it and returns this value from
            // ShowDialog.
            this.DialogResult = DialogResult.OK;
        }
    }
}
