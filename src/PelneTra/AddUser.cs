using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelneTra
{
    /// <summary>
    /// Adds a user, or with m_UpdateUser updates an existing user's password and e-mail. The
    /// settings window keeps one instance and shows it again, so it hides instead of closing.
    /// </summary>
    public class AddUser : Form
    {
        private IContainer components;
        private Label labelName;
        private TextBox textBoxName;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Label labelEmail;
        private TextBox textBoxEmail;
        private Button buttonApply;
        private Button buttonCancel;

        /// <summary>
        /// settingRef gives the ErrorProvider that marks a refused field; m_databaseRef must be set
        /// before the form is shown.
        /// </summary>
        public settingForm settingRef = null;
        public DataBase m_databaseRef = null;
        /// <summary>
        /// Set before each show; VisibleChanged reads it to choose the captions and Apply reads it
        /// to choose update or add.
        /// </summary>
        public bool m_UpdateUser = false;

        public AddUser()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.labelEmail = new Label();
            this.textBoxEmail = new TextBox();
            this.buttonApply = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(24, 16);
            this.labelName.Name = "labelName";
            this.labelName.Size = new Size(58, 13);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "User name";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new Point(27, 34);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(150, 20);
            this.textBoxName.TabIndex = 1;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new Point(24, 64);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(74, 13);
            this.labelPassword.TabIndex = 2;
            this.labelPassword.Text = "User password";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new Point(27, 82);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new Size(150, 20);
            this.textBoxPassword.TabIndex = 3;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Location = new Point(24, 112);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new Size(55, 13);
            this.labelEmail.TabIndex = 4;
            this.labelEmail.Text = "User email";
            // 
            // textBoxEmail
            // 
            this.textBoxEmail.Location = new Point(27, 130);
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.Size = new Size(250, 20);
            this.textBoxEmail.TabIndex = 5;
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new Point(27, 168);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new Size(91, 23);
            this.buttonApply.TabIndex = 6;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(186, 168);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(91, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // AddUser
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(310, 206);
            this.ControlBox = false;
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.labelEmail);
            this.Controls.Add(this.textBoxEmail);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.Name = "AddUser";
            this.Text = "Add user";
            this.VisibleChanged += new EventHandler(this.AddUser_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void AddUser_VisibleChanged(object sender, EventArgs e)
        {
            // VisibleChanged also fires on Hide; only a show reloads the captions.
            if (!Visible)
            {
                return;
            }
            // The same window serves both jobs, so the captions follow m_UpdateUser on every show.
            this.Text = m_UpdateUser ? m_databaseRef.Names[130] : m_databaseRef.Names[128];
            labelName.Text = m_databaseRef.Names[105];
            labelPassword.Text = m_databaseRef.Names[106];
            labelEmail.Text = m_databaseRef.Names[107];
            buttonApply.Text = m_databaseRef.Names[14];
            buttonCancel.Text = m_databaseRef.Names[132];
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            String name = textBoxName.Text;
            String password = textBoxPassword.Text;
            String email = textBoxEmail.Text;
            // settingRef must be set as well as m_databaseRef, or Apply and Cancel throw
            // NullReferenceException.
            ErrorProvider errorProvider = settingRef.errorProvider1;

            // Nothing is stored unless all three fields pass; the refused one is marked.
            if (!m_databaseRef.checkNameAndPass(name, textBoxName, errorProvider, false) ||
                !m_databaseRef.checkNameAndPass(password, textBoxPassword, errorProvider, false) ||
                !m_databaseRef.checkEmail(email, textBoxEmail, errorProvider, false))
            {
                return;
            }

            if (m_UpdateUser)
            {
                // An update needs an existing name. A negative index means there is none, and then
                // nothing is changed.
                int usrIdx = m_databaseRef.getUserIdx(name);
                if (usrIdx < 0)
                {
                    errorProvider.SetIconAlignment(textBoxName, ErrorIconAlignment.MiddleLeft);
                    errorProvider.SetError(textBoxName, "unknown user name");
                    return;
                }
                m_databaseRef.setUserPassword(usrIdx, password);
                m_databaseRef.setUserEmail(usrIdx, email);
                MessageBox.Show(m_databaseRef.Names[122] + name + m_databaseRef.Names[126]);
            }
            else
            {
                m_databaseRef.AddUser(name, password, email, false);
                m_databaseRef.saveToFile();
                MessageBox.Show(m_databaseRef.Names[122] + name + m_databaseRef.Names[123]);
            }

            // The same instance is shown again, so the fields are emptied for the next show.
            textBoxName.Text = "";
            textBoxPassword.Text = "";
            textBoxEmail.Text = "";
            this.Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // errorProvider1 belongs to the settings window, so Clear removes every mark it shows,
            // not only this form's. The typed text stays for the next show.
            settingRef.errorProvider1.Clear();
            this.Hide();
        }
    }
}
