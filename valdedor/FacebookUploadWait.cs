/*
 * Every half second, sums the images still to go across all uploaders and shows the count. Closes
 * the window once each uploader reports it can shut down.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace valdedor
{
    /// <summary>
    /// Shown on closing while photos are still waiting to be uploaded; it closes itself once every
    /// uploader can shut down.
    /// </summary>
    public class FacebookUploadWait : Form
    {
        protected List<FacebookPhotoUpload> uploads;
        protected Label label;
        protected Timer timer;

        public FacebookUploadWait(List<FacebookPhotoUpload> _uploads)
        {
            uploads = _uploads;
            label = new Label { Text = "Subiendo fotos a Facebook...", Location = new System.Drawing.Point(12, 20), AutoSize = true };
            Controls.Add(label);
            ClientSize = new System.Drawing.Size(340, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // With no control box the user can't close the window; only the timer closes it.
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Facebook";

            timer = new Timer();
            timer.Interval = 500;
            timer.Tick += new EventHandler(OnTimerTick);
            timer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            int pending = 0;
            foreach (FacebookPhotoUpload upload in uploads)
            {
                pending += upload.ImagesToGo;
            }
            label.Text = "Subiendo fotos a Facebook, faltan " + pending + "...";

            // With uploads of 3 and 2 images left the label reads faltan 5. An empty list passes
            // TrueForAll at once, so the window closes on the first tick.
            if (uploads.TrueForAll(u => u.CanShutDown))
            {
                timer.Stop();
                Close();
            }
        }
    }
}
