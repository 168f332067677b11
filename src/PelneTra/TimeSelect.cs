using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelneTra;

namespace SelectionTable
{
    /// <summary>
    /// A user's weekly limits: for each weekday the minutes per day and three time windows, each
    /// from a start hour and minute to an end hour and minute. A new window is made each time.
    /// </summary>
    public class TimeSelect : Form
    {
        /// <summary>
        /// One weekday's limits. DataBase keeps seven per user; each array holds the three windows.
        /// </summary>
        public struct dayLimits
        {
            public int MinPerDay;
            public int[] StrtHr, StrtMin, EndHr, EndMin;
            public int updateCount;
        }

        private IContainer components;
        private Label labelMinutes;
        private Label[] labelStart;
        private Label[] labelEnd;
        private Label[] labelDays;
        private NumericUpDown[] numericMinutes;
        /// <summary>
        /// [day, window] boxes, days Sunday (0) to Saturday (6).
        /// </summary>
        private NumericUpDown[,] numericStrtHr;
        private NumericUpDown[,] numericStrtMin;
        private NumericUpDown[,] numericEndHr;
        private NumericUpDown[,] numericEndMin;
        private CheckBox checkBoxSameTime;
        private Button buttonSave;
        private Button buttonCancel;

        private uint m_usrIdx;
        private settingForm m_settingRef;

        /// <summary>
        /// limits must hold seven entries, Sunday first. names must reach index 132.
        /// </summary>
        public TimeSelect(string userName, uint usrIdx, dayLimits[] limits, string[] names, settingForm settingRef)
        {
            m_usrIdx = usrIdx;
            m_settingRef = settingRef;
            InitializeComponent();

            this.Text = names[127] + " " + userName;
            labelMinutes.Text = names[51];
            for (int win = 0; win < 3; win++)
            {
                labelStart[win].Text = names[50];
                labelEnd[win].Text = names[49];
            }
            checkBoxSameTime.Text = names[54];
            buttonSave.Text = names[71];
            buttonCancel.Text = names[132];

            for (int day = 0; day < 7; day++)
            {
                labelDays[day].Text = names[55 + day];
                // Only MinPerDay is capped. Stored window values must lie within their boxes'
                // ranges (hours 0–23, minutes 0–59), since a Value outside the range throws.
                numericMinutes[day].Value = Math.Min(limits[day].MinPerDay, (int)numericMinutes[day].Maximum);
                for (int win = 0; win < 3; win++)
                {
                    numericStrtHr[day, win].Value = valueAt(limits[day].StrtHr, win);
                    numericStrtMin[day, win].Value = valueAt(limits[day].StrtMin, win);
                    numericEndHr[day, win].Value = valueAt(limits[day].EndHr, win);
                    numericEndMin[day, win].Value = valueAt(limits[day].EndMin, win);
                }
            }
        }

        /// <summary>
        /// Limits of an unknown user come without arrays; those windows show as unset.
        /// </summary>
        private static int valueAt(int[] values, int win)
        {
            // A null array, or one shorter than three, shows 0 for the missing windows.
            return (values != null && win < values.Length) ? values[win] : 0;
        }

        /// <summary>
        /// The value the box shows. Under Mono a box can keep its old value when the first edit is
        /// typed into it, so the shown text is taken as the value.
        /// </summary>
        internal static decimal shownValue(NumericUpDown numeric)
        {
            decimal value;
            if (decimal.TryParse(numeric.Text, out value))
            {
                // Typed text may be out of range, so it is clamped before being stored. Text that
                // does not parse leaves Value as it was.
                numeric.Value = Math.Max(numeric.Minimum, Math.Min(value, numeric.Maximum));
            }
            return numeric.Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private NumericUpDown newNumeric(string name, int x, int y, int maximum, int tabIndex)
        {
            NumericUpDown numeric = new NumericUpDown();
            ((ISupportInitialize)(numeric)).BeginInit();
            numeric.Location = new Point(x, y);
            // Minimum stays at its default of 0.
            numeric.Maximum = new decimal(new int[] { maximum, 0, 0, 0 });
            numeric.Name = name;
            numeric.Size = new Size(42, 20);
            numeric.TabIndex = tabIndex;
            ((ISupportInitialize)(numeric)).EndInit();
            this.Controls.Add(numeric);
            return numeric;
        }

        /// <summary>
        /// Tab order per day: the minutes box at day*13, then four boxes per window starting at
        /// day*13 + win*4 + 1. Saturday's last box is 6*13 + 8 + 4 = 90, so the check box at 91
        /// follows it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.labelMinutes = new Label();
            this.labelStart = new Label[3];
            this.labelEnd = new Label[3];
            this.labelDays = new Label[7];
            this.numericMinutes = new NumericUpDown[7];
            this.numericStrtHr = new NumericUpDown[7, 3];
            this.numericStrtMin = new NumericUpDown[7, 3];
            this.numericEndHr = new NumericUpDown[7, 3];
            this.numericEndMin = new NumericUpDown[7, 3];
            this.checkBoxSameTime = new CheckBox();
            this.buttonSave = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelMinutes
            // 
            this.labelMinutes.Location = new Point(90, 8);
            this.labelMinutes.Name = "labelMinutes";
            this.labelMinutes.Size = new Size(60, 30);
            this.labelMinutes.Text = "Minutes per day";
            this.Controls.Add(this.labelMinutes);
            // 
            // labelStart, labelEnd: one pair over each window's four boxes
            // 
            for (int win = 0; win < 3; win++)
            {
                this.labelStart[win] = new Label();
                this.labelStart[win].Location = new Point(160 + win * 200, 20);
                this.labelStart[win].Name = "labelStart" + win;
                this.labelStart[win].Size = new Size(92, 16);
                this.labelStart[win].Text = "Start time";
                this.Controls.Add(this.labelStart[win]);
                this.labelEnd[win] = new Label();
                this.labelEnd[win].Location = new Point(256 + win * 200, 20);
                this.labelEnd[win].Name = "labelEnd" + win;
                this.labelEnd[win].Size = new Size(92, 16);
                this.labelEnd[win].Text = "End time";
                this.Controls.Add(this.labelEnd[win]);
            }
            // 
            // one row per weekday: its name, minutes, then hour and minute boxes of each window
            // 
            for (int day = 0; day < 7; day++)
            {
                int y = 44 + day * 28;
                this.labelDays[day] = new Label();
                this.labelDays[day].Location = new Point(8, y + 2);
                this.labelDays[day].Name = "labelDay" + day;
                this.labelDays[day].Size = new Size(80, 16);
                this.Controls.Add(this.labelDays[day]);
                this.numericMinutes[day] = newNumeric("numericMinutes" + day, 90, y, 1440, day * 13);
                this.numericMinutes[day].Size = new Size(56, 20);
                for (int win = 0; win < 3; win++)
                {
                    int x = 160 + win * 200;
                    int tab = day * 13 + win * 4 + 1;
                    this.numericStrtHr[day, win] = newNumeric("numericStrtHr" + day + win, x, y, 23, tab);
                    this.numericStrtMin[day, win] = newNumeric("numericStrtMin" + day + win, x + 46, y, 59, tab + 1);
                    this.numericEndHr[day, win] = newNumeric("numericEndHr" + day + win, x + 96, y, 23, tab + 2);
                    this.numericEndMin[day, win] = newNumeric("numericEndMin" + day + win, x + 142, y, 59, tab + 3);
                }
            }
            // 
            // checkBoxSameTime
            // 
            this.checkBoxSameTime.AutoSize = true;
            this.checkBoxSameTime.Location = new Point(8, 246);
            this.checkBoxSameTime.Name = "checkBoxSameTime";
            this.checkBoxSameTime.Size = new Size(130, 17);
            this.checkBoxSameTime.TabIndex = 91;
            this.checkBoxSameTime.Text = "Same time every day";
            this.checkBoxSameTime.UseVisualStyleBackColor = true;
            this.checkBoxSameTime.CheckedChanged += new EventHandler(this.checkBoxSameTime_CheckedChanged);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new Point(560, 242);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new Size(75, 23);
            this.buttonSave.TabIndex = 92;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(645, 242);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 93;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // TimeSelect
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(760, 276);
            this.ControlBox = false;
            this.Controls.Add(this.checkBoxSameTime);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCancel);
            this.Name = "TimeSelect";
            this.Text = "Update users limits";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void checkBoxSameTime_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking restores nothing; rows already copied keep their values.
            if (!checkBoxSameTime.Checked)
            {
                return;
            }
            // Sunday's row is copied to every other day.
            for (int day = 1; day < 7; day++)
            {
                // The copy happens only when the box is checked. Later edits to Sunday are not
                // copied.
                numericMinutes[day].Value = shownValue(numericMinutes[0]);
                for (int win = 0; win < 3; win++)
                {
                    numericStrtHr[day, win].Value = shownValue(numericStrtHr[0, win]);
                    numericStrtMin[day, win].Value = shownValue(numericStrtMin[0, win]);
                    numericEndHr[day, win].Value = shownValue(numericEndHr[0, win]);
                    numericEndMin[day, win].Value = shownValue(numericEndMin[0, win]);
                }
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            for (int day = 0; day < 7; day++)
            {
                // Fresh arrays each day, since DataBase keeps the arrays it is given.
                int[] strHr = new int[3], strtMin = new int[3], endHr = new int[3], endMin = new int[3];
                for (int win = 0; win < 3; win++)
                {
                    strHr[win] = (int)shownValue(numericStrtHr[day, win]);
                    strtMin[win] = (int)shownValue(numericStrtMin[day, win]);
                    endHr[win] = (int)shownValue(numericEndHr[day, win]);
                    endMin[win] = (int)shownValue(numericEndMin[day, win]);
                }
                // Every day is written to DataBase first; SaveDailyLimits then runs once for the
                // user.
                m_settingRef.DataBaseRef.SetDailyData((int)shownValue(numericMinutes[day]), strHr, strtMin, endHr, endMin, day, (int)m_usrIdx);
            }
            m_settingRef.SaveDailyLimits(m_usrIdx);
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Nothing has been written to DataBase, so closing discards every edit.
            this.Close();
        }
    }
}
