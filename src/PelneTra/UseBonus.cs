using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelneTra
{
    /// <summary>
    /// Gives one user extra coupons and extra minutes at once. The settings window keeps one
    /// instance and shows it again, so it hides instead of closing.
    /// </summary>
    public class UseBonus : Form
    {
        private IContainer components;
        private Label labelUser;
        private Label labelCuppons;
        private NumericUpDown numericCuppons;
        private Label labelTime;
        private NumericUpDown numericTime;
        private Button buttonApply;
        private Button buttonCancel;

        public DataBase DataBaseRef = null;
        private int m_usrIdx = 0;

        public UseBonus()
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
            this.labelUser = new Label();
            this.labelCuppons = new Label();
            this.numericCuppons = new NumericUpDown();
            this.labelTime = new Label();
            this.numericTime = new NumericUpDown();
            this.buttonApply = new Button();
            this.buttonCancel = new Button();
            ((ISupportInitialize)(this.numericCuppons)).BeginInit();
            ((ISupportInitialize)(this.numericTime)).BeginInit();
            this.SuspendLayout();
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold);
            this.labelUser.Location = new Point(16, 12);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new Size(40, 17);
            this.labelUser.TabIndex = 0;
            this.labelUser.Text = "User";
            // 
            // labelCuppons
            // 
            this.labelCuppons.AutoSize = true;
            this.labelCuppons.Location = new Point(16, 42);
            this.labelCuppons.Name = "labelCuppons";
            this.labelCuppons.Size = new Size(140, 13);
            this.labelCuppons.TabIndex = 1;
            this.labelCuppons.Text = "Add cuppons credit to user";
            // 
            // numericCuppons
            // 
            this.numericCuppons.Location = new Point(19, 60);
            this.numericCuppons.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericCuppons.Name = "numericCuppons";
            this.numericCuppons.Size = new Size(70, 20);
            this.numericCuppons.TabIndex = 2;
            // 
            // labelTime
            // 
            this.labelTime.AutoSize = true;
            this.labelTime.Location = new Point(16, 92);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new Size(130, 13);
            this.labelTime.TabIndex = 3;
            this.labelTime.Text = "Add time credit to user";
            // 
            // numericTime
            // 
            this.numericTime.Location = new Point(19, 110);
            this.numericTime.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.numericTime.Name = "numericTime";
            this.numericTime.Size = new Size(70, 20);
            this.numericTime.TabIndex = 4;
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new Point(19, 146);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new Size(75, 23);
            this.buttonApply.TabIndex = 5;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(110, 146);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // UseBonus
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(220, 184);
            this.ControlBox = false;
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.labelCuppons);
            this.Controls.Add(this.numericCuppons);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.numericTime);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.Name = "UseBonus";
            this.Text = "Add user bonus";
            this.Load += new EventHandler(this.UseBonus_Load);
            ((ISupportInitialize)(this.numericCuppons)).EndInit();
            ((ISupportInitialize)(this.numericTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void UseBonus_Load(object sender, EventArgs e)
        {
            this.Text = DataBaseRef.Names[152];
            // These texts come from DataBaseRef, which must be set before the form is first shown.
            labelCuppons.Text = DataBaseRef.Names[133];
            labelTime.Text = DataBaseRef.Names[134];
            buttonApply.Text = DataBaseRef.Names[14];
            buttonCancel.Text = DataBaseRef.Names[132];
        }

        public void setUser(int usrIdx)
        {
            m_usrIdx = usrIdx;
            // Both boxes go back to zero for each user, so an earlier bonus is never carried into
            // the next one.
            labelUser.Text = DataBaseRef.getUserName((uint)usrIdx);
            numericCuppons.Value = 0;
            numericTime.Value = 0;
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Coupons are added to the credit; the minutes raise the coupon time, kept in
            // milliseconds.
            int cupponTime = DataBaseRef.getUserCupponTime((uint)m_usrIdx) + (int)SelectionTable.TimeSelect.shownValue(numericTime) * 60000;
            DataBaseRef.setUserCreditAndCupponTime((uint)m_usrIdx, (int)SelectionTable.TimeSelect.shownValue(numericCuppons), cupponTime);
            this.Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
