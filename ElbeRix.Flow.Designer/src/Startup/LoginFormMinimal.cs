/*
 * Runs a small login dialog that builds an admin session. The constructor fills in the server and
 * login saved from the last successful login. The login handler then validates the input, resolves
 * the URL and connects. It rejects incompatible server versions and, when external login is
 * checked, gets a token in a way that depends on the server's minor version. Finally it starts the
 * session, saves the server and login, and closes. Callers read Session after the form closes; it
 * stays null unless a login succeeded. Validation and connection errors are shown in a message
 * box, and the inputs are unlocked so the user can retry.
 */
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Elberix.Flow.Studio.Common;
using Elberix.Flow.Studio.Common.Presenter;
using Elberix.Framework.Common.Util;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Authentication;
using ElbeRix.Flow.Designer.Services;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Startup
{
    public class LoginFormMinimal : Form
    {
        private readonly LoginService service;

        System.ComponentModel.IContainer components;
        Label label1;
        TextBox serverBox;
        Label label2;
        TextBox loginBox;
        Label label3;
        TextBox passwordBox;
        Button loginButton;
        Button exitButton;

        /// <summary>
        /// The saved-login file sits in a fixed subfolder of the roaming application data folder.
        /// </summary>
        private static readonly string directoryName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElbeRix\\Flow Studio\\Debug");
        private static readonly string fileName = Path.Combine(directoryName, "loginDetails.json");

        private const string TOKEN_ONLY = "TokenOnlyDefault";
        private CheckBox tokenOnlyCheckbox;

        /// <summary>
        /// This is set only after StartSession succeeds, just before the form closes.
        /// </summary>
        public AdminSession Session { get; private set; }

        public LoginFormMinimal()
        {
            this.InitializeComponent();

            var clientProvider = new DesignerClientProvider(LoginCommon.GetDeviceId(), LoginCommon.GetDeviceName(), 100000);
            this.service = new LoginService(clientProvider);

            // On a first run there is no saved file, so the boxes stay empty and SetEnabled is not
            // called here.
            if (!File.Exists(fileName)) return;
            var loginData = JsonConvert.DeserializeObject<LastLoginData>(File.ReadAllText(fileName));
            this.serverBox.Text = loginData.Server;
            this.loginBox.Text = loginData.Login;
            this.SetEnabled();
        }

        private async void LoginButtonClick(object sender, EventArgs e)
        {
            this.LockForm(true);
            try
            {
                if (string.IsNullOrEmpty(this.serverBox.Text))
                    throw new FlowClientUserMessageException("Server URL cannot be empty!");
                // An empty login is accepted only when external login is checked.
                if (string.IsNullOrEmpty(this.loginBox.Text) && !this.tokenOnlyCheckbox.Checked)
                    throw new FlowClientUserMessageException("Login cannot be empty!");

                var address = this.service.ResolveUrl(this.serverBox.Text);
                
                var contact = await this.service.ConnectToServer(address);
                if (contact == null)
                    throw new FlowClientUserMessageException("Cannot connect to a server with: " + address);

                // An incompatible server stops the login here. The error message shows the
                // server's major and minor version.
                if (!AssemblyUtil.AssemblyVersionsCompatible(contact.NcAssemblyVersion, AssemblyUtil.GetAssemblyVersion(this.GetType())))
                    throw new FlowClientUserMessageException(
                        $"This Flow Studio version is not compatible with Flow Server {contact.NcAssemblyVersion.Major}.{contact.NcAssemblyVersion.Minor}");

                var externalLoginToken = "";
                if (this.tokenOnlyCheckbox.Checked)
                {
                    // Only the minor part of the server version chooses the path. 12 or above
                    // needs an OpenID configuration, and 8 to 11 needs a client id that parses as
                    // a Guid. For example, minor 10 uses the client id. Below 8 no token is
                    // fetched, so the token stays empty.
                    if (contact.NcAssemblyVersion.Minor >= 12)
                    {
                        if (contact.HasOpenIdConfiguration)
                        {
                            externalLoginToken = await LoginPresenter.GetExternalCredentials(contact.OpenIdConfiguration);
                        }
                        else
                        {
                            throw new FlowClientUserMessageException("Open id login attempt failed");
                        }
                    }
                    else if (contact.NcAssemblyVersion.Minor >= 8)
                    {
                        if (Guid.TryParse(contact.AzureClientId, out var clientId))
                            externalLoginToken = await LoginPresenter.GetExternalCredentials(clientId, contact.AzureTenant);
                        else
                            throw new FlowClientUserMessageException("Azure login attempt failed");
                    }
                }

                // The password box text is passed even when external login has disabled that box.
                var session = contact.StartSession(this.loginBox.Text, this.passwordBox.Text, Enumerable.Empty<SharedExternalCredential>(), externalLoginToken);
                this.Session = new AdminSession(session);
                // Only the server and login are written to the file; the password never is.
                this.StoreLoginData();
                this.Close();
            }
            catch (AggregateException ex)
            {
                // Asynchronous failures arrive wrapped, so the innermost exception gives the
                // message shown. User-facing messages are not written to debug output.
                var inner = LoginPresenter.GetMostInnerException(ex);
                if (!(inner is FlowClientUserMessageException))
                    Debug.WriteLine(inner);
                MessageBox.Show(inner.Message, "Error occurred", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.LockForm(false);
            }
            catch (FlowClientUserMessageException ex)
            {
                // The message is shown to the user. The form is unlocked so they can correct the
                // input and retry.
                MessageBox.Show(ex.Message, "Error occurred", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.LockForm(false);
            }
            catch (Exception ex)
            {
                // Any other failure also goes to the debug output. Its message is shown and the
                // form is re-enabled.
                Debug.WriteLine(ex);
                MessageBox.Show(ex.Message, "Error occurred", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.LockForm(false);
            }
        }

        private void CheckBoxClick(object sender, EventArgs e)
        {
            SetEnabled();
        }

        private void SetEnabled()
        {
            // The password box is enabled only while external login is unchecked.
            var disable = this.tokenOnlyCheckbox.Checked;
            this.passwordBox.Enabled = !disable;
        }

        private void StoreLoginData()
        {
            var json = JsonConvert.SerializeObject(new LastLoginData()
            {
                Server = this.serverBox.Text,
                Login = this.loginBox.Text
            });

            // The folder is created on first save, so WriteAllText does not fail on a missing
            // path.
            if (!Directory.Exists(directoryName)) Directory.CreateDirectory(directoryName);
            File.WriteAllText(fileName, json);
        }

        private void ExitButtonClick(object sender, EventArgs e)
        {
            this.Close();
        }

        void EditorKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in any of the three text boxes runs the same handler as the Login button.
            if (e.KeyCode != Keys.Return) return;
            this.LoginButtonClick(sender, e);
        }

        private void LockForm(bool locked)
        {
            this.serverBox.Enabled = !locked;
            this.loginBox.Enabled = !locked;
            this.passwordBox.Enabled = !locked;
            this.exitButton.Enabled = !locked;
            this.loginButton.Enabled = !locked;
            // SetEnabled runs last, so the checkbox rule decides the password box's final state.
            this.SetEnabled();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed dialog layout. The three text boxes share EditorKeyDown, the checkbox's
        /// Click reruns SetEnabled, and the tab order runs down the boxes, then Login, External
        /// login and Exit.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginFormMinimal));
            this.label1 = new Label();
            this.serverBox = new TextBox();
            this.label2 = new Label();
            this.loginBox = new TextBox();
            this.label3 = new Label();
            this.passwordBox = new TextBox();
            this.loginButton = new Button();
            this.exitButton = new Button();
            this.tokenOnlyCheckbox = new CheckBox();
            this.SuspendLayout();

            // label1
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(64, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Server URL:";

            // serverBox
            this.serverBox.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.serverBox.Location = new Point(16, 29);
            this.serverBox.Name = "serverBox";
            this.serverBox.Size = new Size(276, 22);
            this.serverBox.TabIndex = 1;
            this.serverBox.KeyDown += new KeyEventHandler(this.EditorKeyDown);

            // label2
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label2.Location = new Point(13, 57);
            this.label2.Name = "label2";
            this.label2.Size = new Size(39, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Login:";

            // loginBox
            this.loginBox.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.loginBox.Location = new Point(16, 73);
            this.loginBox.Name = "loginBox";
            this.loginBox.Size = new Size(276, 22);
            this.loginBox.TabIndex = 3;
            this.loginBox.KeyDown += new KeyEventHandler(this.EditorKeyDown);

            // label3
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label3.Location = new Point(13, 101);
            this.label3.Name = "label3";
            this.label3.Size = new Size(59, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Password:";

            // passwordBox
            this.passwordBox.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.passwordBox.Location = new Point(16, 117);
            this.passwordBox.Name = "passwordBox";
            this.passwordBox.PasswordChar = '•';
            this.passwordBox.Size = new Size(276, 22);
            this.passwordBox.TabIndex = 5;
            this.passwordBox.KeyDown += new KeyEventHandler(this.EditorKeyDown);

            // loginButton
            this.loginButton.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.loginButton.Location = new Point(217, 144);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new Size(75, 23);
            this.loginButton.TabIndex = 6;
            this.loginButton.Text = "Login";
            this.loginButton.UseVisualStyleBackColor = true;
            this.loginButton.Click += new EventHandler(this.LoginButtonClick);

            // exitButton
            this.exitButton.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.exitButton.Location = new Point(16, 144);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new Size(75, 23);
            this.exitButton.TabIndex = 8;
            this.exitButton.Text = "Exit";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new EventHandler(this.ExitButtonClick);

            // tokenOnlyCheckbox
            this.tokenOnlyCheckbox.Font = new Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            this.tokenOnlyCheckbox.Location = new Point(104, 144);
            this.tokenOnlyCheckbox.Name = "tokenOnlyCheckbox";
            this.tokenOnlyCheckbox.Size = new Size(107, 23);
            this.tokenOnlyCheckbox.TabIndex = 7;
            this.tokenOnlyCheckbox.Text = "External login";
            this.tokenOnlyCheckbox.UseVisualStyleBackColor = true;
            this.tokenOnlyCheckbox.Click += new EventHandler(this.CheckBoxClick);


            // LoginFormMinimal
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(306, 179);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.loginButton);
            this.Controls.Add(this.tokenOnlyCheckbox);
            this.Controls.Add(this.passwordBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.loginBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.serverBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginFormMinimal";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
