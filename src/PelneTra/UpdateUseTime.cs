using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelneTra
{
    /// <summary>
    /// Minutes of computer time per weekday for one user. The settings window keeps one instance
    /// and shows it again, so it hides instead of closing.
    /// </summary>
    public class UpdateUseTime : Form
    {
        private IContainer components;
        /// <summary>
        /// One label and one box per weekday, Sunday (0) to Saturday (6), the DayOfWeek order.
        /// </summary>
        private Label[] labelDays;
        private NumericUpDown[] numericMinutes;
        private Button buttonApply;
        private Button buttonCancel;

        public DataBase DataBaseRef = null;
        private int m_usrIdx = 0;

        public UpdateUseTime()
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
            this.labelDays = new Label[7];
            this.numericMinutes = new NumericUpDown[7];
            this.buttonApply = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            for (int day = 0; day < 7; day++)
            {
                this.labelDays[day] = new Label();
                this.numericMinutes[day] = new NumericUpDown();
                ((ISupportInitialize)(this.numericMinutes[day])).BeginInit();
                // 
                // labelDays
                // 
                this.labelDays[day].AutoSize = true;
                this.labelDays[day].Location = new Point(16, 18 + day * 28);
                this.labelDays[day].Name = "labelDay" + day;
                this.labelDays[day].Size = new Size(70, 13);
                this.labelDays[day].TabIndex = day * 2;
                // 
                // numericMinutes
                // 
                this.numericMinutes[day].Location = new Point(110, 16 + day * 28);
                this.numericMinutes[day].Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
                this.numericMinutes[day].Name = "numericMinutes" + day;
                this.numericMinutes[day].Size = new Size(70, 20);
                this.numericMinutes[day].TabIndex = day * 2 + 1;
                ((ISupportInitialize)(this.numericMinutes[day])).EndInit();
                this.Controls.Add(this.labelDays[day]);
                this.Controls.Add(this.numericMinutes[day]);
            }
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new Point(16, 216);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new Size(75, 23);
            this.buttonApply.TabIndex = 14;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(105, 216);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 15;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // UpdateUseTime
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(200, 252);
            this.ControlBox = false;
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.Name = "UpdateUseTime";
            this.Text = "Usage time per day";
            this.Load += new EventHandler(this.UpdateUseTime_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void UpdateUseTime_Load(object sender, EventArgs e)
        {
            // Load swaps in texts from the database's name table, so DataBaseRef must be set
            // before the form is first shown.
            this.Text = DataBaseRef.Names[151];
            for (int day = 0; day < 7; day++)
            {
                labelDays[day].Text = DataBaseRef.Names[55 + day];
            }
            buttonApply.Text = DataBaseRef.Names[14];
            buttonCancel.Text = DataBaseRef.Names[132];
        }

        /// <summary>
        /// Remembers the user and shows that user's minutes for each weekday.
        /// </summary>
        public void updateNumeric(int usrIdx)
        {
            // Only the minutes are shown; the window hours read alongside them are ignored here.
            decimal min = 0, strHr = 0, strtMin = 0, endHr = 0, endMin = 0;

            m_usrIdx = usrIdx;
            for (int day = 0; day < 7; day++)
            {
                DataBaseRef.GetDailyData(ref min, ref strHr, ref strtMin, ref endHr, ref endMin, day, usrIdx);
                // A stored value above 1440 would make setting Value throw, so it is capped at the
                // box's Maximum.
                numericMinutes[day].Value = Math.Min(min, numericMinutes[day].Maximum);
            }
        }

        /// <summary>
        /// Writes back for the user last passed to updateNumeric, so call that before showing the
        /// form.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            for (int day = 0; day < 7; day++)
            {
                DataBaseRef.SetDailyData((int)SelectionTable.TimeSelect.shownValue(numericMinutes[day]), day, m_usrIdx);
            }
            // Today's allowance takes the new value at once instead of at the next day.
            DataBaseRef.setNewDayUserlimits(m_usrIdx, true);
            this.Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
