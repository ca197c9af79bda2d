/*
 * Asks for a Facebook access token and, on Aceptar, wraps the trimmed token in a
 * FacebookOAuthResult that the caller reads from result.
 */
using System;
using System.Windows.Forms;
using Facebook;

namespace valdedor
{
    /// <summary>
    /// Facebook sign-in. Mono's WebBrowser has no engine here, so the account's access token is
    /// typed in; Aceptar answers OK with the result built from it.
    /// </summary>
    public class FacebookLoginForm : Form
    {
        public FacebookOAuthResult result;

        public FacebookLoginForm()
        {
            InitializeComponent();
        }

        private void OnOkBtnClick(object sender, EventArgs e)
        {
            // A blank token leaves DialogResult unset, so the dialog stays open; result stays null
            // until a token is accepted.
            if (tokenText.Text.Trim().Length == 0)
            {
                return;
            }

            result = new FacebookOAuthResult(tokenText.Text.Trim());
            DialogResult = DialogResult.OK;
        }

        private void OnCancelBtnClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private TextBox tokenText;
        private Button okBtn;
        private Button cancelBtn;

        private void InitializeComponent()
        {
            this.tokenText = new TextBox();
            this.okBtn = new Button();
            this.cancelBtn = new Button();

            this.tokenText.Location = new System.Drawing.Point(12, 32);
            this.tokenText.Size = new System.Drawing.Size(368, 20);
            this.tokenText.Name = "tokenText";
            this.okBtn.Location = new System.Drawing.Point(224, 65);
            this.okBtn.Text = "Aceptar";
            this.okBtn.Name = "okBtn";
            this.okBtn.Click += new EventHandler(this.OnOkBtnClick);
            this.cancelBtn.Location = new System.Drawing.Point(305, 65);
            this.cancelBtn.Text = "Cancelar";
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Click += new EventHandler(this.OnCancelBtnClick);

            this.Controls.Add(new Label { Text = "Token de acceso de la cuenta de Facebook:", Location = new System.Drawing.Point(12, 12), AutoSize = true });
            this.Controls.Add(this.tokenText);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.AcceptButton = this.okBtn;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(392, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Conectar con Facebook";
            this.Name = "FacebookLoginForm";
        }
    }
}
