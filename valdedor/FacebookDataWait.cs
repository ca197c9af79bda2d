using System.Windows.Forms;

namespace valdedor
{
    /// <summary>
    /// Shown while the program reads the Facebook pages; whoever shows it closes it.
    /// </summary>
    public class FacebookDataWait : Form
    {
        public FacebookDataWait()
        {
            Controls.Add(new Label { Text = "Conectando con Facebook, espere por favor...", Location = new System.Drawing.Point(12, 20), AutoSize = true });
            ClientSize = new System.Drawing.Size(300, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Facebook";
        }
    }
}
