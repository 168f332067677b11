using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelneTra
{
    /// <summary>
    /// A user's minimum pedalling speed and pedalling counts per coupon. The settings window keeps
    /// one instance and shows it again, so it hides instead of closing.
    /// </summary>
    public class CSportDefinitions : Form
    {
        private IContainer components;
        private Label labelUser;
        private Label labelSpeed;
        private NumericUpDown numericSpeed;
        private Label labelPedaling;
        private NumericUpDown numericPedaling;
        private Button buttonApply;
        private Button buttonCancel;

        public DataBase DataBaseRef = null;
        /// <summary>
        /// setUser must run before the form is shown; otherwise Apply writes to user 0.
        /// </summary>
        private int m_usrIdx = 0;

        public CSportDefinitions()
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
            this.labelSpeed = new Label();
            this.numericSpeed = new NumericUpDown();
            this.labelPedaling = new Label();
            this.numericPedaling = new NumericUpDown();
            this.buttonApply = new Button();
            this.buttonCancel = new Button();
            ((ISupportInitialize)(this.numericSpeed)).BeginInit();
            ((ISupportInitialize)(this.numericPedaling)).BeginInit();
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
            // labelSpeed
            // 
            this.labelSpeed.AutoSize = true;
            this.labelSpeed.Location = new Point(16, 42);
            this.labelSpeed.Name = "labelSpeed";
            this.labelSpeed.Size = new Size(80, 13);
            this.labelSpeed.TabIndex = 1;
            this.labelSpeed.Text = "Minimum speed";
            // 
            // numericSpeed
            // 
            this.numericSpeed.Location = new Point(19, 60);
            this.numericSpeed.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericSpeed.Name = "numericSpeed";
            this.numericSpeed.Size = new Size(70, 20);
            this.numericSpeed.TabIndex = 2;
            // 
            // labelPedaling
            // 
            this.labelPedaling.AutoSize = true;
            this.labelPedaling.Location = new Point(16, 92);
            this.labelPedaling.Name = "labelPedaling";
            this.labelPedaling.Size = new Size(120, 13);
            this.labelPedaling.TabIndex = 3;
            this.labelPedaling.Text = "Paddeling per cuppon";
            // 
            // numericPedaling
            // 
            this.numericPedaling.Location = new Point(19, 110);
            this.numericPedaling.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.numericPedaling.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericPedaling.Name = "numericPedaling";
            this.numericPedaling.Size = new Size(70, 20);
            this.numericPedaling.TabIndex = 4;
            this.numericPedaling.Value = new decimal(new int[] { 1200, 0, 0, 0 });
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
            // CSportDefinitions
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(220, 184);
            this.ControlBox = false;
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.labelSpeed);
            this.Controls.Add(this.numericSpeed);
            this.Controls.Add(this.labelPedaling);
            this.Controls.Add(this.numericPedaling);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.Name = "CSportDefinitions";
            this.Text = "Sport definitions";
            this.Load += new EventHandler(this.CSportDefinitions_Load);
            ((ISupportInitialize)(this.numericSpeed)).EndInit();
            ((ISupportInitialize)(this.numericPedaling)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Load runs on the first show only, so DataBaseRef must be set by then.
        /// </summary>
        private void CSportDefinitions_Load(object sender, EventArgs e)
        {
            this.Text = DataBaseRef.Names[153];
            labelPedaling.Text = DataBaseRef.Names[46];
            buttonApply.Text = DataBaseRef.Names[14];
            buttonCancel.Text = DataBaseRef.Names[132];
        }

        public void setUser(int usrIdx)
        {
            m_usrIdx = usrIdx;
            labelUser.Text = DataBaseRef.getUserName((uint)usrIdx);
            // Setting Value outside the box's range throws, so the stored values are clamped
            // first. Pedaling is also raised to its minimum of 1.
            numericSpeed.Value = Math.Min(DataBaseRef.getMinimumSpeed(usrIdx), numericSpeed.Maximum);
            numericPedaling.Value = Math.Max(numericPedaling.Minimum, Math.Min(DataBaseRef.getPedalingPerCupon(usrIdx), numericPedaling.Maximum));
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // shownValue picks up text typed but not yet committed.
            DataBaseRef.setMinimumSpeed(m_usrIdx, (int)SelectionTable.TimeSelect.shownValue(numericSpeed));
            DataBaseRef.setPedalingPerCupon(m_usrIdx, (int)SelectionTable.TimeSelect.shownValue(numericPedaling));
            DataBaseRef.saveToFile();
            this.Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
