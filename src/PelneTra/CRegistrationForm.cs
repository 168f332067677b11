/*
 * A first-run dialog collects an admin name, password and email, checks each through
 * m_DatabaseRef, and then starts a new database with them. The caller must set m_DatabaseRef,
 * settingRef and m_mainFormRef before the form is shown, because Load and the Apply handler use
 * them directly. On success the form hides and asks whether to open the settings form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

// Class that use for create first registration for the program when we start the program first time

namespace PelneTra
{
    public class CRegistrationForm : Form
    {
        private IContainer components;
        private Label labelName;
        private TextBox textBox1;
        private TextBox textBox2;
        private Label labelPassword;
        private TextBox textBox3;
        private Label labelEmail;
        private Button buttonApply;
        private ErrorProvider RegisterErrorProvider;

        /// <summary>
        /// These public references are assigned from outside; the form itself never sets them.
        /// </summary>
        public DataBase m_DatabaseRef = null;
        public CsqlClient m_sqlClientRef = null;
        public settingForm settingRef = null;
        public MainForm m_mainFormRef = null;

        public CRegistrationForm()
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
            this.textBox1 = new TextBox();
            this.textBox2 = new TextBox();
            this.labelPassword = new Label();
            this.textBox3 = new TextBox();
            this.labelEmail = new Label();
            this.buttonApply = new Button();
            this.RegisterErrorProvider = new ErrorProvider(this.components);
            ((ISupportInitialize)(this.RegisterErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(177)));
            this.labelName.Location = new Point(134, 16);
            this.labelName.Margin = new Padding(2, 0, 2, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new Size(88, 17);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Admin Name";
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(126, 40);
            this.textBox1.Margin = new Padding(2);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(104, 20);
            this.textBox1.TabIndex = 1;
            // 
            // textBox2
            // 
            this.textBox2.Location = new Point(126, 92);
            this.textBox2.Margin = new Padding(2);
            this.textBox2.Name = "textBox2";
            this.textBox2.PasswordChar = '*';
            this.textBox2.Size = new Size(104, 20);
            this.textBox2.TabIndex = 3;
            this.textBox2.UseSystemPasswordChar = true;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(177)));
            this.labelPassword.Location = new Point(123, 73);
            this.labelPassword.Margin = new Padding(2, 0, 2, 0);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(112, 17);
            this.labelPassword.TabIndex = 2;
            this.labelPassword.Text = "Admin Password";
            // 
            // textBox3
            // 
            this.textBox3.Location = new Point(40, 143);
            this.textBox3.Margin = new Padding(2);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new Size(270, 20);
            this.textBox3.TabIndex = 5;
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(177)));
            this.labelEmail.Location = new Point(56, 114);
            this.labelEmail.Margin = new Padding(2, 0, 2, 0);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new Size(75, 17);
            this.labelEmail.TabIndex = 4;
            this.labelEmail.Text = "User email";
            this.labelEmail.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new Point(137, 177);
            this.buttonApply.Margin = new Padding(2);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new Size(91, 21);
            this.buttonApply.TabIndex = 6;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            // 
            // RegisterErrorProvider
            // 
            this.RegisterErrorProvider.ContainerControl = this;
            // 
            // CRegistrationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(373, 206);
            this.ControlBox = false;
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.labelEmail);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.labelName);
            this.Margin = new Padding(2);
            this.Name = "CRegistrationForm";
            this.Text = "Create new acount";
            this.Load += new EventHandler(this.CRegistrationForm_Load);
            ((ISupportInitialize)(this.RegisterErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void CRegistrationForm_Load(object sender, EventArgs e)
        {
            // Designer captions are replaced by strings from m_DatabaseRef.Names, indexed by
            // Commen.eSTRING_NAMES.
            this.Text = m_DatabaseRef.Names[(int)Commen.eSTRING_NAMES.CREATE_NEW_ACCOUNT];
            labelName.Text = m_DatabaseRef.Names[(int)Commen.eSTRING_NAMES.ADMIN_NAME];
            labelPassword.Text = m_DatabaseRef.Names[(int)Commen.eSTRING_NAMES.ADMIN_PASSWORD];
            labelEmail.Text = m_DatabaseRef.Names[(int)Commen.eSTRING_NAMES.USER_EMAIL];

            // For Hebrew, the name box and the password and email labels are right-aligned, while
            // the name label keeps its designer alignment.
            if (m_DatabaseRef.getLanguagh() == DataBase.LangEnum.eHebrew)
            {
                textBox1.TextAlign = HorizontalAlignment.Right;
                labelPassword.TextAlign = ContentAlignment.BottomRight;
                labelEmail.TextAlign = ContentAlignment.BottomRight;
            }

            // TopMost keeps the dialog above other windows until Apply succeeds.
            this.TopMost = true;
        }

        /// <summary>
        /// The checks are nested in the order name, password, email, so a later field is checked
        /// only if the earlier ones pass, and only the failing field is reset.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            String name = textBox1.Text;
            String password = textBox2.Text;
            String email = textBox3.Text;

            try
            {
                if (m_DatabaseRef.checkNameAndPass(name, textBox1, RegisterErrorProvider, true))
                {
                    if (m_DatabaseRef.checkNameAndPass(password, textBox2, RegisterErrorProvider, true))
                    {
                        if (m_DatabaseRef.checkEmail(email, textBox3, RegisterErrorProvider, true))
                        {
                            m_DatabaseRef.startNewDataBase(name, password, email);
                            // TopMost is cleared and the form is hidden, not closed, before the
                            // settings question appears.
                            TopMost = false;
                            this.Hide();

                            DialogResult result = MessageBox.Show(m_DatabaseRef.Names[(int)Commen.eSTRING_NAMES.SETTING_FORM_DIALOG],
                                m_DatabaseRef.Names[(int)Commen.eSTRING_NAMES.TITLE_SETTING], MessageBoxButtons.YesNo);

                            if (DialogResult.Yes == result)
                            {
                                // Yes marks settings as active, minimizes the main screen in
                                // setting mode and shows settingRef.
                                m_DatabaseRef.SettingActive = true;
                                m_mainFormRef.MinimizeMainScreen(MainForm.MinimizeType.MINIMIZE_SETTING, false);
                                settingRef.Show();
                            }
                        }
                        else
                        {
                            // This clears settingRef's error provider, not RegisterErrorProvider,
                            // then puts a sample address in the box.
                            settingRef.errorProvider1.Clear();
                            textBox3.Text = "XXXX@gmail.com";
                        }
                    }
                    else
                    {
                        textBox2.Text = "";
                    }
                }
                else
                {
                    textBox1.Text = "";
                }
            }
            catch (Exception error)
            {
                // Any exception from the checks or the database setup is shown as full text, and
                // the form stays open.
                MessageBox.Show(error.ToString(), "!!!");
            }
        }
    }
}
