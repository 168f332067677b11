/*
 * A settings window that reads and writes values on a shared DataBase object. The owner must set
 * DataBaseRef, and m_sqlClientRef for the general-settings and license buttons, before the form is
 * shown. On Load it fills control texts and tooltips from DataBaseRef.Names by index. Each time
 * visibility changes it refills the user list, sensor type, COM port, coupon values, license text
 * and report period. Handlers either write straight to DataBaseRef, often followed by saveToFile,
 * or hand DataBaseRef and the selected user index to a child form and show it. setCounter and
 * setSpeed may be called from any thread, and closing or Done raises SettingEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using System.IO.Ports;
using System.Net.Sockets;
using System.DirectoryServices;

namespace PelneTra
{
    /// <summary>
    /// The child forms are created once with this form and reused, so repeated clicks show the same
    /// window instance again.
    /// </summary>
    public class settingForm : Form
    {
        /// <summary>
        /// Load, VisibleChanged and nearly every handler dereference this without a null check, so
        /// it must be assigned before the form is first shown.
        /// </summary>
        public DataBase DataBaseRef;
        /// <summary>
        /// Used only to push global data after general settings are saved and after a full or
        /// PC-only license is confirmed.
        /// </summary>
        public CsqlClient m_sqlClientRef;

        NetworkBrowser m_NetworkBrowser;
        public ArduinoReader m_ArduinoReaderRef;

        private AddUser m_addUser = new AddUser();
        private UpdateUseTime m_updateLimits = new UpdateUseTime();
        private UseBonus m_useBonus = new UseBonus();
        private CSportDefinitions m_sportDef = new CSportDefinitions();

        public settingForm()
        {
            m_NetworkBrowser = new NetworkBrowser();
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the items from the database in user index order, so an item's index is the
        /// index the DataBase getters expect. With no users it adds a single Admin placeholder. The
        /// old selection is kept if it is still in range, otherwise item 0 is chosen: with index 3
        /// selected and three items left, 3 is not below 3, so the selection becomes 0.
        /// </summary>
        private void updateComboBoxs(ComboBox box)
        {
            // Read before Clear, because clearing the items resets SelectedIndex to -1.
            int nCurIndex = box.SelectedIndex;
            box.Items.Clear();
            if(DataBaseRef.getNumUsers() > 0)
            { 
                for(uint idx = 0; idx < DataBaseRef.getNumUsers(); ++idx)
                { 
                    box.Items.Add(DataBaseRef.getUserName(idx));
                }
            }
            else
            { 
                box.Items.Add("Admin");
            }

            // A previous index of -1 is below Count, so a combo with no selection stays
            // unselected.
            if(nCurIndex < box.Items.Count)
                box.SelectedIndex = nCurIndex;
            else
                box.SelectedIndex = 0;
        }

        /// <summary>
        /// Used with Invoke so setCounter and setSpeed can re-enter themselves on the UI thread.
        /// </summary>
        private delegate void SetCounterCallback(int counter);
        private delegate void SetSpeedCallback(int speed);

        private void refresh()
        {
        }

        /// <summary>
        /// Several controls are assigned twice from different Names indexes, such as buttonAddUser
        /// from 128 and then 20. The later assignment is the text that shows.
        /// </summary>
        private void settingForm_Load(object sender, EventArgs e)
        {
            buttonUpdatePass.Text = DataBaseRef.Names[130];
            buttonRemoveUsr.Text = DataBaseRef.Names[129];
            buttonAddUser.Text = DataBaseRef.Names[128];
            buttonUpdateLimits.Text = DataBaseRef.Names[127];
            label5.Text = DataBaseRef.Names[125];
            label7.Text = DataBaseRef.Names[46];
            label3.Text = DataBaseRef.Names[47];
            label16.Text = DataBaseRef.Names[48];
            buttonGnrlSettings.Text = DataBaseRef.Names[14];
            tabPage3.Text = DataBaseRef.Names[15];
            tabPage2.Text = DataBaseRef.Names[16];
            tabPage1.Text = DataBaseRef.Names[17];
            buttonBonus.Text = DataBaseRef.Names[152];
            buttonAddUser.Text = DataBaseRef.Names[20];
            buttonRemoveUsr.Text = DataBaseRef.Names[21];
            buttonSportDef.Text = DataBaseRef.Names[153];
            UserPassLabel.Text = DataBaseRef.Names[0];
            buttonUpdatePass.Text = DataBaseRef.Names[23];
            buttonDone.Text = DataBaseRef.Names[43];
            buttonUpdEmail.Text = DataBaseRef.Names[70];
            buttonSetTimePerDay.Text = DataBaseRef.Names[151];
            checkBoxCheckTime.Text = DataBaseRef.Names[144];
            toolTip1.SetToolTip(this.tabControl1, DataBaseRef.Names[90]);
            toolTip1.SetToolTip(this.numericCupponsVal, DataBaseRef.Names[94]);
            toolTip1.SetToolTip(this.numericCupponsPaddle, DataBaseRef.Names[95]);
            toolTip1.SetToolTip(this.buttonUpdEmail, DataBaseRef.Names[96]);
            toolTip1.SetToolTip(this.comboBoxUsers, DataBaseRef.Names[97]);
            toolTip1.SetToolTip(this.textBoxUserPass, DataBaseRef.Names[106]);
            toolTip1.SetToolTip(this.textBoxUserEmail, DataBaseRef.Names[107]);
            toolTip1.SetToolTip(this.buttonAddUser, DataBaseRef.Names[111]);
            toolTip1.SetToolTip(this.buttonRemoveUsr, DataBaseRef.Names[112]);
            toolTip1.SetToolTip(this.buttonUpdatePass, DataBaseRef.Names[113]);
            labelReport.Text = DataBaseRef.Names[154];
            radioButtonDayRep.Text = DataBaseRef.Names[155];
            radioButtonWeekRep.Text = DataBaseRef.Names[156];
            radioButtonMonthRep.Text = DataBaseRef.Names[157];
            radioButtonNoRep.Text = DataBaseRef.Names[158];
            buttonCreateRep.Text = DataBaseRef.Names[159];
            // Opens on the third page added to tabControl1, Users Def.
            tabControl1.SelectedIndex = 2;
            m_addUser.settingRef = this;
        }   
        
        /// <summary>
        /// Shows the system email and the selected user's pedalling per coupon. The value is
        /// clamped to the control's Maximum of 10000, since a NumericUpDown throws
        /// ArgumentOutOfRangeException when Value is set above Maximum.
        /// </summary>
        public void updateNumeric()
        {
            textBoxSysEmail.Text = DataBaseRef.getSystemEmail();
            numericCupponsPaddle.Value = Math.Min(DataBaseRef.getPedalingPerCupon(comboBoxUsers.SelectedIndex), numericCupponsPaddle.Maximum);
        }
        
        /// <summary>
        /// Loads the selected user's stored password and email into the Users Def text boxes,
        /// casting SelectedIndex to uint.
        /// </summary>
        private void updateCurrentUserFields()
        { 
              textBoxUserPass.Text = DataBaseRef.getUserPass((uint)comboBoxUsers.SelectedIndex);
              textBoxUserEmail.Text = DataBaseRef.getUserEmail((uint)comboBoxUsers.SelectedIndex);
        }

        private void comboBoxUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Writes the whole database to file, whichever user index is passed.
        /// </summary>
        public void SaveDailyLimits(uint usrIdx)
        {
            DataBaseRef.saveToFile();
        }

        public void SaveChanges()
        { 
            DataBaseRef.saveToFile();
        }
        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveChanges();
        }

        /// <summary>
        /// The coupon box value is multiplied by 60000 before it is stored: 15 is stored as 900000,
        /// and the box's maximum of 1000 gives 60000000, which fits in a uint. The database is
        /// saved to file before the global data is pushed through the SQL client.
        /// </summary>
        private void buttonGnrlSettings_Click(object sender, EventArgs e)
        {
            DataBaseRef.setServerName(textBoxServer.Text);
            DataBaseRef.setCupVal(60000u * decimal.ToUInt32(numericCupponsVal.Value));
            // The pedalling per coupon is the selected user's, as in Sport definitions.
            DataBaseRef.setPedalingPerCupon(comboBoxUsers.SelectedIndex, (int)SelectionTable.TimeSelect.shownValue(numericCupponsPaddle));
            // The button stays disabled until one of the coupon boxes or the server name changes.
            buttonGnrlSettings.Enabled = false;
            DataBaseRef.saveToFile();
            m_sqlClientRef.updateAllGlobalData(DataBaseRef.getSystemEmail(), true);
        }

        private void numericCupponsVal_ValueChanged(object sender, EventArgs e)
        {
            buttonGnrlSettings.Enabled = true;
        }

        private void textBoxServer_TextChanged(object sender, EventArgs e)
        {
            buttonGnrlSettings.Enabled = true;
        }

        private void numericAddTime_ValueChanged(object sender, EventArgs e)
        {
        }

        private void numeric_ValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Walks the WinNT directory provider two levels down, top-level entries and then their
        /// children, collecting each child's name except entries named Schema. Returns an empty
        /// list when nothing is listed.
        /// </summary>
        public static List<string> GetComputersOnNetwork()
        {
            List<string> computerlist = new List<string>();

            using (DirectoryEntry root = new DirectoryEntry("WinNT:"))
            {
                // The using on the loop variable disposes each DirectoryEntry after its body runs,
                // including the inner entries.
                foreach (DirectoryEntry workgroup in root.Children)
                using (workgroup)
                {
                    foreach (DirectoryEntry comp in workgroup.Children)
                    using (comp)
                    {
                        if (comp.Name != "Schema")
                            computerlist.Add(comp.Name);
                    }
                }
            }

            return computerlist;
        }

        /// <summary>
        /// Fires only for a choice made by the user. It rebuilds the list, keeping the index, then
        /// reloads the numeric fields and the user's password and email. Any exception is shown in
        /// a message box instead of leaving the handler.
        /// </summary>
        private void comboBoxUsers_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            { 
                  updateComboBoxs(comboBoxUsers);
                  updateNumeric();
                  textBoxUserPass.Text = DataBaseRef.getUserPassword((uint)comboBoxUsers.SelectedIndex);
                  textBoxUserEmail.Text = DataBaseRef.getUserEmail((uint)comboBoxUsers.SelectedIndex);
            }
            catch (Exception ex)
            {
                string s = ex.ToString();
                MessageBox.Show(s, "!!!");
                s.ToString();
            }
        }

        private void numericCupponsPaddle_ValueChanged(object sender, EventArgs e)
        {
            buttonGnrlSettings.Enabled = true;
        }

        /// <summary>
        /// ControlBox is false, so the form has no close box. Both this path and Done reset
        /// SettingActive and raise SettingEvent.
        /// </summary>
        private void settingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            DataBaseRef.SettingActive = false;
            if (SettingEvent != null) 
                SettingEvent(this, EventArgs.Empty);
        }

        private void numericAddCuppon_ValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilding on each click picks up users added or removed elsewhere since the list was
        /// last filled.
        /// </summary>
        private void comboBoxUsers_MouseUp(object sender, MouseEventArgs e)
        {
             updateComboBoxs(comboBoxUsers);
        }

        /// <summary>
        /// Hides rather than closes, so the form and its child forms stay alive, and VisibleChanged
        /// reloads everything when it is next shown.
        /// </summary>
        private void buttonDone_Click(object sender, EventArgs e)
        {
            SaveChanges();
            this.Hide();
            DataBaseRef.SettingActive = false;
            if (SettingEvent != null)
                SettingEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Off the UI thread, Invoke runs this method again on the UI thread and blocks the caller
        /// until the text is set.
        /// </summary>
        public void setCounter(int counter)
        { 
            if(this.textBoxCounter.InvokeRequired)
            {
                SetCounterCallback d = new SetCounterCallback(setCounter);
                this.Invoke(d, new object[] {counter});
            }
            else
            {
                textBoxCounter.Text = counter.ToString();
            }
        }

        public void setSpeed(int speed)
        {
            if (this.textBoxSpeed.InvokeRequired)
            {
                SetSpeedCallback d = new SetSpeedCallback(setSpeed);
                this.Invoke(d, new object[] { speed });
            }
            else
            {
                textBoxSpeed.Text = speed.ToString();
            }

        }

        /// <summary>
        /// Raised with EventArgs.Empty when the form is closed or Done is pressed. The null check
        /// means having no subscribers is allowed.
        /// </summary>
        public event EventHandler SettingEvent;

        /// <summary>
        /// VisibleChanged also fires when Done hides the form, so this reload runs on hide as well
        /// as on show.
        /// </summary>
        private void settingForm_VisibleChanged(object sender, EventArgs e)
        {
            TopMost = true;
            this.Focus();
            
            string[] portNames = SerialPort.GetPortNames();
            checkBoxCheckTime.Checked = DataBaseRef.checkTimeValidity();
            updateComboBoxs(comboBoxUsers);
            // The combo index and the HwType value are converted into each other here and in
            // comboBoxSensorType_SelectedIndexChanged. The item order ArduinoBt, ArduinoSerial,
            // LoopBack must therefore match the enum's numeric values. Changing SelectedIndex here
            // fires that handler, which writes the type back and clears all three hardware states.
            comboBoxSensorType.SelectedIndex = (int)DataBaseRef.getHwType();
            // Only for the loopback type is the port list refilled from the ports present now. The
            // stored port is preselected when it is found; otherwise nothing is selected.
            if( DataBaseRef.getHwType() == DataBase.HwType.eloopBk )
            { 
                comboBoxComPort.Items.Clear();
                string hwPortName = DataBaseRef.getHwPortName();
                int nPortIdx = -1;
                for (int nPort= 0; nPort < portNames.Length; ++nPort )
                {
                    comboBoxComPort.Items.Add(portNames[nPort]);
                    if (hwPortName == portNames[nPort])
                        nPortIdx = nPort;
                }
                if (nPortIdx >= 0)
                    comboBoxComPort.SelectedIndex = nPortIdx;
            }
            else
            {
                 // The port list is neither cleared nor refilled on this path, only disabled.
                 comboBoxComPort.Enabled = false;
            }

            // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so user 0's
            // email and password are loaded here by hand.
            comboBoxUsers.SelectedIndex = 0;
            textBoxUserEmail.Text = DataBaseRef.getUserEmail(0);
            textBoxUserPass.Text = DataBaseRef.getUserPassword(0);
            textBoxServer.Text = DataBaseRef.getServerName();
            updateNumeric();
            // Reverses the multiply done on save: 900000 gives 15. The cast truncates, so a stored
            // 950000 gives 15.83 and shows as 15.
            numericCupponsVal.Value = (int)(1.0 / 60000 * DataBaseRef.getcupponValue());
            // The assignments above raise ValueChanged and TextChanged, which enable the button,
            // so it is disabled again only after all values are loaded.
            buttonGnrlSettings.Enabled = false;
            textCheckLicense.Text = DataBaseRef.getLicense();
            // Checking a radio button from code fires its CheckedChanged handler, which writes the
            // same period back. An unmatched value leaves the radios unchanged.
            switch (DataBaseRef.m_GlobalData.m_repType)
            {
                case DataBase.reportTyp.eDaily:
                    radioButtonDayRep.Checked = true;
                    break;
                case DataBase.reportTyp.eMonthly:
                    radioButtonMonthRep.Checked = true;
                    break;
                case DataBase.reportTyp.eNoRep:
                    radioButtonNoRep.Checked = true;
                    break;
                case DataBase.reportTyp.eWeekly:
                    radioButtonWeekRep.Checked = true;
                    break;
                default:
                    break; 
            }
        }

        private void comboBoxUserRemove_SelectedIndexChanged(object sender, EventArgs e)
        {
             updateCurrentUserFields();
        }

        private void comboBoxSelectComPort_Click(object sender, EventArgs e)
        {
        }

        private void comboBoxSelectComPort_SelectedIndexChanged(object sender, EventArgs e)
        { 
        }

        /// <summary>
        /// Changes the system email in memory only. It reaches the file on the next saveToFile,
        /// such as the one in Done.
        /// </summary>
        private void buttonUpdEmail_Click(object sender, EventArgs e)
        {
            DataBaseRef.setSystemEmail(textBoxSysEmail.Text);
            buttonUpdEmail.Enabled = false;
        }

        private void textBoxSysEmail_TextChanged(object sender, EventArgs e)
        {
            buttonUpdEmail.Enabled = true;
        }

        private void tabPage1_Click(object sender, EventArgs e)
        {

        }

        private void textBoxAddName_TextChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();
        }

        private void textBoxAddPass_TextChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();    
        }

        private void comboBoxUsers_SelectedIndexChanged_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The mode flag and the database are set on the shared AddUser form before it is shown.
        /// </summary>
        private void buttonUpdatePass_Click(object sender, EventArgs e)
        {
            m_addUser.m_databaseRef = DataBaseRef;
            m_addUser.m_UpdateUser = true;
            m_addUser.Show();
            m_addUser.TopMost = true;
        }

        /// <summary>
        /// Index 0 cannot be removed. The error icon is set and then cleared after the modal
        /// message box returns, so it shows only while the box is open.
        /// </summary>
        private void buttonRemoveUsr_Click(object sender, EventArgs e)
        {
            if (comboBoxUsers.SelectedIndex == 0)
            {
                errorProvider1.SetIconAlignment(buttonRemoveUsr, ErrorIconAlignment.MiddleLeft);
                errorProvider1.SetError(buttonRemoveUsr, "Can't remove admin");
                MessageBox.Show("Can't remove admin","!!");
                errorProvider1.Clear();
            }
            else 
            {
                  // The name is read for the message before RemoveUser runs, while the index still
                  // refers to that user.
                  MessageBox.Show(DataBaseRef.Names[122]
                                  + DataBaseRef.getUserName((uint)comboBoxUsers.SelectedIndex)
                                  + DataBaseRef.Names[124]);
                  DataBaseRef.RemoveUser(comboBoxUsers.SelectedIndex);
                  DataBaseRef.saveToFile();
                  // The items are rebuilt without the removed user.
                  updateComboBoxs(comboBoxUsers);
                  // Resets to user 0, because after removal the old index may point to a different
                  // user or be out of range.
                  comboBoxUsers.SelectedIndex = 0;
                  textBoxUserPass.Text = DataBaseRef.getUserPassword(0);
                  textBoxUserEmail.Text = DataBaseRef.getUserEmail(0);
                  updateNumeric();
            }
        }

        private void buttonUpdateGroup_Click(object sender, EventArgs e)
        {
            m_addUser.m_databaseRef = DataBaseRef;
            m_addUser.m_UpdateUser = true;
            m_addUser.Show();
            m_addUser.TopMost = true;
        }

        private void buttonAddUser_Click_1(object sender, EventArgs e)
        {
            m_addUser.m_databaseRef = DataBaseRef;
            m_addUser.m_UpdateUser = false;
            m_addUser.Show();
            m_addUser.TopMost = true;
        }

        /// <summary>
        /// Unlike the other child forms, a new TimeSelect is created on each click. It receives the
        /// user's name, index, limits, the Names table and this form.
        /// </summary>
        private void buttonUpdateLimits_Click(object sender, EventArgs e)
        {
            uint usrIdx = (uint)comboBoxUsers.SelectedIndex;
            SelectionTable.TimeSelect timSel = new SelectionTable.TimeSelect(DataBaseRef.getUserName(usrIdx),
                                                                             usrIdx,
                                                                             DataBaseRef.getUsrLimits((int)usrIdx),
                                                                             DataBaseRef.Names,
                                                                             this);
            timSel.Show();
            timSel.TopMost = true;
        }

        /// <summary>
        /// Refresh repaints the label at once, so the checking text is visible while checkLicense
        /// runs on the UI thread. Only the full and PC-only results push global data, and any other
        /// license type leaves the checking text in place.
        /// </summary>
        private void buttonUpdateLicNumber_Click(object sender, EventArgs e)
        {
            labelLicStatus.Text = "Checking license...";
            labelLicStatus.Refresh();
            DataBaseRef.setLicense( textCheckLicense.Text );
            DataBaseRef.checkLicense(textCheckLicense.Text, true, true);

            switch (DataBaseRef.getLicenseType())
            { 
                case DataBase.LicenseType.eInvalidLic:
                        labelLicStatus.Text = "Invalid license number";
                    break;
                case DataBase.LicenseType.eNotSetLic:
                        labelLicStatus.Text = "No connection with server";
                    break;
                case DataBase.LicenseType.eFullLice:
                        labelLicStatus.Text = "You have a full license";
                        m_sqlClientRef.updateAllGlobalData(DataBaseRef.getSystemEmail(), true);
                    break;
                case DataBase.LicenseType.ePcOnlyLice:
                        labelLicStatus.Text = "Your SW license is valid";
                        m_sqlClientRef.updateAllGlobalData(DataBaseRef.getSystemEmail(), true);
                    break;
            }
        }

        /// <summary>
        /// Written as soon as the box changes, including when VisibleChanged sets it from the
        /// stored value.
        /// </summary>
        private void checkBoxCheckTime_CheckedChanged(object sender, EventArgs e)
        {
            DataBaseRef.setTimeValidity(checkBoxCheckTime.Checked);
        }

        /// <summary>
        /// The child form is positioned after Show, 20 pixels right of this form's right edge and
        /// level with its top. For this form at X 100 with Width 499, it opens at X 619.
        /// </summary>
        private void buttonSetTimePerDay_Click(object sender, EventArgs e)
        {
             m_updateLimits.DataBaseRef = DataBaseRef;
             m_updateLimits.updateNumeric(comboBoxUsers.SelectedIndex);
             m_updateLimits.Show();
             m_updateLimits.Location = new Point(this.Location.X + this.Width + 20, this.Location.Y);
             m_updateLimits.TopMost = true;
        }

        /// <summary>
        /// Wired to buttonBonus. It hands the selected user index to the shared UseBonus form and
        /// places it like the Time per day form.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            m_useBonus.DataBaseRef = DataBaseRef;
            m_useBonus.setUser(comboBoxUsers.SelectedIndex);
            m_useBonus.Show();
            m_useBonus.TopMost = true;
            m_useBonus.Location = new Point(this.Location.X + this.Width + 20, this.Location.Y);
        }

        private void buttonSportDef_Click(object sender, EventArgs e)
        {
            m_sportDef.DataBaseRef = DataBaseRef; 
            m_sportDef.setUser(comboBoxUsers.SelectedIndex);
            m_sportDef.Show();
            m_sportDef.TopMost = true;
            m_sportDef.Location = new Point(this.Location.X + this.Width + 20, this.Location.Y);
        }

        /// <summary>
        /// A message is shown only when CreateUsersReports returns true; a false result shows
        /// nothing.
        /// </summary>
        private void buttonCreateRep_Click(object sender, EventArgs e)
        {
            if (DataBaseRef.CreateUsersReports() == true)
            {
                MessageBox.Show(DataBaseRef.Names[160]);
            }
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck. The Checked test makes each radio
        /// handler write only for the button that became checked.
        /// </summary>
        private void radioButtonDayRep_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonDayRep.Checked == true)
                DataBaseRef.setReportPeriod(DataBase.reportTyp.eDaily);
        }

        private void radioButtonNoRep_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonNoRep.Checked == true)
                DataBaseRef.setReportPeriod(DataBase.reportTyp.eNoRep);
        }

        private void radioButtonWeekRep_CheckedChanged(object sender, EventArgs e)
        {
            if( radioButtonWeekRep.Checked == true )
                DataBaseRef.setReportPeriod( DataBase.reportTyp.eWeekly );
        }

        private void radioButtonMonthRep_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonMonthRep.Checked == true)
                DataBaseRef.setReportPeriod(DataBase.reportTyp.eMonthly);
        }

        /// <summary>
        /// The -1 guard skips events where no port is selected, such as after the items are cleared
        /// in VisibleChanged.
        /// </summary>
        private void comboBoxComPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            if( comboBoxComPort.SelectedIndex > -1 )
            { 
                DataBaseRef.setHwPortName((string)comboBoxComPort.Items[comboBoxComPort.SelectedIndex]);
            }
        }

        /// <summary>
        /// The new type enables the port list only for loopback. It is stored, then the hardware
        /// state of all three types is set to false.
        /// </summary>
        private void comboBoxSensorType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxSensorType.SelectedIndex > -1 )
            {
                DataBase.HwType newHwType = ( DataBase.HwType )comboBoxSensorType.SelectedIndex;
                if(newHwType == DataBase.HwType.eloopBk )
                    comboBoxComPort.Enabled = true;
                else
                    comboBoxComPort.Enabled = false;

                DataBaseRef.setHwType(newHwType);
                DataBaseRef.setHwState(false, DataBase.HwType.eBlueTooth);
                DataBaseRef.setHwState(false, DataBase.HwType.eloopBk);
                DataBaseRef.setHwState(false, DataBase.HwType.eSerial);

            }
        }

        /// <summary>
        /// Holds errorProvider1 and toolTip1, which Dispose releases with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the limits the code above relies on: numericCupponsPaddle has Maximum 10000, and
        /// numericCupponsVal has Maximum 1000 with a step of 5. It also wires every event handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.comboBoxUsers = new System.Windows.Forms.ComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.comboBoxSensorType = new System.Windows.Forms.ComboBox();
            this.comboBoxComPort = new System.Windows.Forms.ComboBox();
            this.labelSpeed = new System.Windows.Forms.Label();
            this.labelCounter = new System.Windows.Forms.Label();
            this.textBoxSpeed = new System.Windows.Forms.TextBox();
            this.textBoxCounter = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.labelServer = new System.Windows.Forms.Label();
            this.textBoxServer = new System.Windows.Forms.TextBox();
            this.radioButtonNoRep = new System.Windows.Forms.RadioButton();
            this.radioButtonMonthRep = new System.Windows.Forms.RadioButton();
            this.radioButtonWeekRep = new System.Windows.Forms.RadioButton();
            this.radioButtonDayRep = new System.Windows.Forms.RadioButton();
            this.labelReport = new System.Windows.Forms.Label();
            this.buttonCreateRep = new System.Windows.Forms.Button();
            this.checkBoxCheckTime = new System.Windows.Forms.CheckBox();
            this.labelLicStatus = new System.Windows.Forms.Label();
            this.textCheckLicense = new System.Windows.Forms.TextBox();
            this.buttonUpdateLicNumber = new System.Windows.Forms.Button();
            this.textBoxSysEmail = new System.Windows.Forms.TextBox();
            this.buttonUpdEmail = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.numericCupponsPaddle = new System.Windows.Forms.NumericUpDown();
            this.buttonGnrlSettings = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.numericCupponsVal = new System.Windows.Forms.NumericUpDown();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.buttonSportDef = new System.Windows.Forms.Button();
            this.buttonBonus = new System.Windows.Forms.Button();
            this.buttonSetTimePerDay = new System.Windows.Forms.Button();
            this.buttonUpdateLimits = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxUserEmail = new System.Windows.Forms.TextBox();
            this.UserPassLabel = new System.Windows.Forms.Label();
            this.textBoxUserPass = new System.Windows.Forms.TextBox();
            this.buttonUpdatePass = new System.Windows.Forms.Button();
            this.buttonRemoveUsr = new System.Windows.Forms.Button();
            this.buttonAddUser = new System.Windows.Forms.Button();
            this.label16 = new System.Windows.Forms.Label();
            this.buttonDone = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericCupponsPaddle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericCupponsVal)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxUsers
            // 
            this.comboBoxUsers.FormattingEnabled = true;
            this.comboBoxUsers.Location = new System.Drawing.Point(6, 43);
            this.comboBoxUsers.Name = "comboBoxUsers";
            this.comboBoxUsers.Size = new System.Drawing.Size(121, 21);
            this.comboBoxUsers.TabIndex = 18;
            this.comboBoxUsers.SelectedIndexChanged += new System.EventHandler(this.comboBoxUsers_SelectedIndexChanged_1);
            this.comboBoxUsers.SelectionChangeCommitted += new System.EventHandler(this.comboBoxUsers_SelectionChangeCommitted);
            this.comboBoxUsers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.comboBoxUsers_MouseUp);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(12, 30);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(458, 352);
            this.tabControl1.TabIndex = 19;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.comboBoxSensorType);
            this.tabPage1.Controls.Add(this.comboBoxComPort);
            this.tabPage1.Controls.Add(this.labelSpeed);
            this.tabPage1.Controls.Add(this.labelCounter);
            this.tabPage1.Controls.Add(this.textBoxSpeed);
            this.tabPage1.Controls.Add(this.textBoxCounter);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(450, 326);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "HwControl";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage1.Click += new System.EventHandler(this.tabPage1_Click);
            // 
            // comboBoxSensorType
            // 
            this.comboBoxSensorType.FormattingEnabled = true;
            this.comboBoxSensorType.Items.AddRange(new object[] {
            "ArduinoBt",
            "ArduinoSerial",
            "LoopBack"});
            this.comboBoxSensorType.Location = new System.Drawing.Point(239, 30);
            this.comboBoxSensorType.Name = "comboBoxSensorType";
            this.comboBoxSensorType.Size = new System.Drawing.Size(121, 21);
            this.comboBoxSensorType.TabIndex = 5;
            this.comboBoxSensorType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSensorType_SelectedIndexChanged);
            // 
            // comboBoxComPort
            // 
            this.comboBoxComPort.FormattingEnabled = true;
            this.comboBoxComPort.Location = new System.Drawing.Point(140, 31);
            this.comboBoxComPort.Name = "comboBoxComPort";
            this.comboBoxComPort.Size = new System.Drawing.Size(92, 21);
            this.comboBoxComPort.TabIndex = 4;
            this.comboBoxComPort.SelectedIndexChanged += new System.EventHandler(this.comboBoxComPort_SelectedIndexChanged);
            // 
            // labelSpeed
            // 
            this.labelSpeed.AutoSize = true;
            this.labelSpeed.Location = new System.Drawing.Point(40, 58);
            this.labelSpeed.Name = "labelSpeed";
            this.labelSpeed.Size = new System.Drawing.Size(38, 13);
            this.labelSpeed.TabIndex = 3;
            this.labelSpeed.Text = "Speed";
            // 
            // labelCounter
            // 
            this.labelCounter.AutoSize = true;
            this.labelCounter.Location = new System.Drawing.Point(37, 12);
            this.labelCounter.Name = "labelCounter";
            this.labelCounter.Size = new System.Drawing.Size(44, 13);
            this.labelCounter.TabIndex = 2;
            this.labelCounter.Text = "Counter";
            // 
            // textBoxSpeed
            // 
            this.textBoxSpeed.Location = new System.Drawing.Point(22, 74);
            this.textBoxSpeed.Name = "textBoxSpeed";
            this.textBoxSpeed.Size = new System.Drawing.Size(100, 20);
            this.textBoxSpeed.TabIndex = 1;
            // 
            // textBoxCounter
            // 
            this.textBoxCounter.Location = new System.Drawing.Point(22, 31);
            this.textBoxCounter.Name = "textBoxCounter";
            this.textBoxCounter.Size = new System.Drawing.Size(100, 20);
            this.textBoxCounter.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.labelServer);
            this.tabPage2.Controls.Add(this.textBoxServer);
            this.tabPage2.Controls.Add(this.radioButtonNoRep);
            this.tabPage2.Controls.Add(this.radioButtonMonthRep);
            this.tabPage2.Controls.Add(this.radioButtonWeekRep);
            this.tabPage2.Controls.Add(this.radioButtonDayRep);
            this.tabPage2.Controls.Add(this.labelReport);
            this.tabPage2.Controls.Add(this.buttonCreateRep);
            this.tabPage2.Controls.Add(this.checkBoxCheckTime);
            this.tabPage2.Controls.Add(this.labelLicStatus);
            this.tabPage2.Controls.Add(this.textCheckLicense);
            this.tabPage2.Controls.Add(this.buttonUpdateLicNumber);
            this.tabPage2.Controls.Add(this.textBoxSysEmail);
            this.tabPage2.Controls.Add(this.buttonUpdEmail);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.numericCupponsPaddle);
            this.tabPage2.Controls.Add(this.buttonGnrlSettings);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.numericCupponsVal);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(450, 326);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "General Settings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // labelServer
            // 
            this.labelServer.AutoSize = true;
            this.labelServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelServer.Location = new System.Drawing.Point(127, 247);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(48, 16);
            this.labelServer.TabIndex = 126;
            this.labelServer.Text = "Server";
            // 
            // textBoxServer
            // 
            this.textBoxServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxServer.Location = new System.Drawing.Point(81, 266);
            this.textBoxServer.Name = "textBoxServer";
            this.textBoxServer.Size = new System.Drawing.Size(150, 22);
            this.textBoxServer.TabIndex = 125;
            this.textBoxServer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxServer.TextChanged += new System.EventHandler(this.textBoxServer_TextChanged);
            // 
            // radioButtonNoRep
            // 
            this.radioButtonNoRep.AutoSize = true;
            this.radioButtonNoRep.Location = new System.Drawing.Point(314, 187);
            this.radioButtonNoRep.Name = "radioButtonNoRep";
            this.radioButtonNoRep.Size = new System.Drawing.Size(74, 17);
            this.radioButtonNoRep.TabIndex = 124;
            this.radioButtonNoRep.TabStop = true;
            this.radioButtonNoRep.Text = "אל תדווח";
            this.radioButtonNoRep.UseVisualStyleBackColor = true;
            this.radioButtonNoRep.CheckedChanged += new System.EventHandler(this.radioButtonNoRep_CheckedChanged);
            // 
            // radioButtonMonthRep
            // 
            this.radioButtonMonthRep.AutoSize = true;
            this.radioButtonMonthRep.Location = new System.Drawing.Point(314, 163);
            this.radioButtonMonthRep.Name = "radioButtonMonthRep";
            this.radioButtonMonthRep.Size = new System.Drawing.Size(90, 17);
            this.radioButtonMonthRep.TabIndex = 123;
            this.radioButtonMonthRep.TabStop = true;
            this.radioButtonMonthRep.Text = "דיווח חודשי";
            this.radioButtonMonthRep.UseVisualStyleBackColor = true;
            this.radioButtonMonthRep.CheckedChanged += new System.EventHandler(this.radioButtonMonthRep_CheckedChanged);
            // 
            // radioButtonWeekRep
            // 
            this.radioButtonWeekRep.AutoSize = true;
            this.radioButtonWeekRep.Location = new System.Drawing.Point(314, 138);
            this.radioButtonWeekRep.Name = "radioButtonWeekRep";
            this.radioButtonWeekRep.Size = new System.Drawing.Size(90, 17);
            this.radioButtonWeekRep.TabIndex = 122;
            this.radioButtonWeekRep.TabStop = true;
            this.radioButtonWeekRep.Text = "דיווח שבועי";
            this.radioButtonWeekRep.UseVisualStyleBackColor = true;
            this.radioButtonWeekRep.CheckedChanged += new System.EventHandler(this.radioButtonWeekRep_CheckedChanged);
            // 
            // radioButtonDayRep
            // 
            this.radioButtonDayRep.AutoSize = true;
            this.radioButtonDayRep.Location = new System.Drawing.Point(314, 114);
            this.radioButtonDayRep.Name = "radioButtonDayRep";
            this.radioButtonDayRep.Size = new System.Drawing.Size(79, 17);
            this.radioButtonDayRep.TabIndex = 121;
            this.radioButtonDayRep.TabStop = true;
            this.radioButtonDayRep.Text = "דיווח יומי";
            this.radioButtonDayRep.UseVisualStyleBackColor = true;
            this.radioButtonDayRep.CheckedChanged += new System.EventHandler(this.radioButtonDayRep_CheckedChanged);
            // 
            // labelReport
            // 
            this.labelReport.AutoSize = true;
            this.labelReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelReport.Location = new System.Drawing.Point(341, 62);
            this.labelReport.Name = "labelReport";
            this.labelReport.Size = new System.Drawing.Size(43, 16);
            this.labelReport.TabIndex = 120;
            this.labelReport.Text = "דוחות";
            // 
            // buttonCreateRep
            // 
            this.buttonCreateRep.Location = new System.Drawing.Point(314, 83);
            this.buttonCreateRep.Name = "buttonCreateRep";
            this.buttonCreateRep.Size = new System.Drawing.Size(99, 23);
            this.buttonCreateRep.TabIndex = 118;
            this.buttonCreateRep.Text = "צור דוח מיידי";
            this.buttonCreateRep.UseVisualStyleBackColor = true;
            this.buttonCreateRep.Click += new System.EventHandler(this.buttonCreateRep_Click);
            // 
            // checkBoxCheckTime
            // 
            this.checkBoxCheckTime.AutoSize = true;
            this.checkBoxCheckTime.Location = new System.Drawing.Point(9, 294);
            this.checkBoxCheckTime.Name = "checkBoxCheckTime";
            this.checkBoxCheckTime.Size = new System.Drawing.Size(99, 17);
            this.checkBoxCheckTime.TabIndex = 117;
            this.checkBoxCheckTime.Text = "Check day time";
            this.checkBoxCheckTime.UseVisualStyleBackColor = true;
            this.checkBoxCheckTime.CheckedChanged += new System.EventHandler(this.checkBoxCheckTime_CheckedChanged);
            // 
            // labelLicStatus
            // 
            this.labelLicStatus.AutoSize = true;
            this.labelLicStatus.Location = new System.Drawing.Point(108, 213);
            this.labelLicStatus.Name = "labelLicStatus";
            this.labelLicStatus.Size = new System.Drawing.Size(96, 13);
            this.labelLicStatus.TabIndex = 115;
            this.labelLicStatus.Text = "xxxx-xxxx-xxxx-xxxx";
            // 
            // textCheckLicense
            // 
            this.textCheckLicense.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textCheckLicense.Location = new System.Drawing.Point(81, 188);
            this.textCheckLicense.Name = "textCheckLicense";
            this.textCheckLicense.Size = new System.Drawing.Size(150, 22);
            this.textCheckLicense.TabIndex = 114;
            this.textCheckLicense.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // buttonUpdateLicNumber
            // 
            this.buttonUpdateLicNumber.Location = new System.Drawing.Point(87, 159);
            this.buttonUpdateLicNumber.Name = "buttonUpdateLicNumber";
            this.buttonUpdateLicNumber.Size = new System.Drawing.Size(142, 23);
            this.buttonUpdateLicNumber.TabIndex = 113;
            this.buttonUpdateLicNumber.Text = "Update license number";
            this.buttonUpdateLicNumber.UseVisualStyleBackColor = true;
            this.buttonUpdateLicNumber.Click += new System.EventHandler(this.buttonUpdateLicNumber_Click);
            // 
            // textBoxSysEmail
            // 
            this.textBoxSysEmail.Location = new System.Drawing.Point(52, 119);
            this.textBoxSysEmail.Name = "textBoxSysEmail";
            this.textBoxSysEmail.Size = new System.Drawing.Size(179, 20);
            this.textBoxSysEmail.TabIndex = 112;
            this.textBoxSysEmail.TextChanged += new System.EventHandler(this.textBoxSysEmail_TextChanged);
            // 
            // buttonUpdEmail
            // 
            this.buttonUpdEmail.Enabled = false;
            this.buttonUpdEmail.Location = new System.Drawing.Point(87, 90);
            this.buttonUpdEmail.Name = "buttonUpdEmail";
            this.buttonUpdEmail.Size = new System.Drawing.Size(144, 23);
            this.buttonUpdEmail.TabIndex = 111;
            this.buttonUpdEmail.Text = "עדכן דוא\"ל ראשי";
            this.buttonUpdEmail.UseVisualStyleBackColor = true;
            this.buttonUpdEmail.Click += new System.EventHandler(this.buttonUpdEmail_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(162, 3);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(102, 16);
            this.label7.TabIndex = 109;
            this.label7.Text = "זמן פידול לקופון";
            // 
            // numericCupponsPaddle
            // 
            this.numericCupponsPaddle.Location = new System.Drawing.Point(180, 28);
            this.numericCupponsPaddle.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericCupponsPaddle.Name = "numericCupponsPaddle";
            this.numericCupponsPaddle.Size = new System.Drawing.Size(49, 20);
            this.numericCupponsPaddle.TabIndex = 108;
            this.numericCupponsPaddle.ValueChanged += new System.EventHandler(this.numericCupponsPaddle_ValueChanged);
            // 
            // buttonGnrlSettings
            // 
            this.buttonGnrlSettings.Location = new System.Drawing.Point(321, 15);
            this.buttonGnrlSettings.Name = "buttonGnrlSettings";
            this.buttonGnrlSettings.Size = new System.Drawing.Size(75, 23);
            this.buttonGnrlSettings.TabIndex = 102;
            this.buttonGnrlSettings.Text = "שמור";
            this.buttonGnrlSettings.UseVisualStyleBackColor = true;
            this.buttonGnrlSettings.Click += new System.EventHandler(this.buttonGnrlSettings_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(6, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(103, 16);
            this.label3.TabIndex = 101;
            this.label3.Text = "ערך קופון בדקות";
            // 
            // numericCupponsVal
            // 
            this.numericCupponsVal.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericCupponsVal.Location = new System.Drawing.Point(27, 28);
            this.numericCupponsVal.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericCupponsVal.Name = "numericCupponsVal";
            this.numericCupponsVal.Size = new System.Drawing.Size(49, 20);
            this.numericCupponsVal.TabIndex = 100;
            this.numericCupponsVal.ValueChanged += new System.EventHandler(this.numericCupponsVal_ValueChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.buttonSportDef);
            this.tabPage3.Controls.Add(this.buttonBonus);
            this.tabPage3.Controls.Add(this.buttonSetTimePerDay);
            this.tabPage3.Controls.Add(this.buttonUpdateLimits);
            this.tabPage3.Controls.Add(this.label5);
            this.tabPage3.Controls.Add(this.textBoxUserEmail);
            this.tabPage3.Controls.Add(this.UserPassLabel);
            this.tabPage3.Controls.Add(this.textBoxUserPass);
            this.tabPage3.Controls.Add(this.buttonUpdatePass);
            this.tabPage3.Controls.Add(this.buttonRemoveUsr);
            this.tabPage3.Controls.Add(this.buttonAddUser);
            this.tabPage3.Controls.Add(this.label16);
            this.tabPage3.Controls.Add(this.comboBoxUsers);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(450, 326);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Users Def";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // buttonSportDef
            // 
            this.buttonSportDef.Location = new System.Drawing.Point(134, 269);
            this.buttonSportDef.Name = "buttonSportDef";
            this.buttonSportDef.Size = new System.Drawing.Size(163, 23);
            this.buttonSportDef.TabIndex = 115;
            this.buttonSportDef.Text = "Sport Definitions";
            this.buttonSportDef.UseVisualStyleBackColor = true;
            this.buttonSportDef.Click += new System.EventHandler(this.buttonSportDef_Click);
            // 
            // buttonBonus
            // 
            this.buttonBonus.Location = new System.Drawing.Point(134, 182);
            this.buttonBonus.Name = "buttonBonus";
            this.buttonBonus.Size = new System.Drawing.Size(163, 23);
            this.buttonBonus.TabIndex = 114;
            this.buttonBonus.Text = "Instant Bonus";
            this.buttonBonus.UseVisualStyleBackColor = true;
            this.buttonBonus.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonSetTimePerDay
            // 
            this.buttonSetTimePerDay.Location = new System.Drawing.Point(134, 153);
            this.buttonSetTimePerDay.Name = "buttonSetTimePerDay";
            this.buttonSetTimePerDay.Size = new System.Drawing.Size(163, 23);
            this.buttonSetTimePerDay.TabIndex = 113;
            this.buttonSetTimePerDay.Text = "Time per day";
            this.buttonSetTimePerDay.UseVisualStyleBackColor = true;
            this.buttonSetTimePerDay.Click += new System.EventHandler(this.buttonSetTimePerDay_Click);
            // 
            // buttonUpdateLimits
            // 
            this.buttonUpdateLimits.Location = new System.Drawing.Point(134, 124);
            this.buttonUpdateLimits.Name = "buttonUpdateLimits";
            this.buttonUpdateLimits.Size = new System.Drawing.Size(163, 23);
            this.buttonUpdateLimits.TabIndex = 112;
            this.buttonUpdateLimits.Text = "Update user limits";
            this.buttonUpdateLimits.UseVisualStyleBackColor = true;
            this.buttonUpdateLimits.Click += new System.EventHandler(this.buttonUpdateLimits_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(339, 19);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 13);
            this.label5.TabIndex = 110;
            this.label5.Text = "Users group";
            // 
            // textBoxUserEmail
            // 
            this.textBoxUserEmail.Location = new System.Drawing.Point(294, 43);
            this.textBoxUserEmail.Name = "textBoxUserEmail";
            this.textBoxUserEmail.Size = new System.Drawing.Size(155, 20);
            this.textBoxUserEmail.TabIndex = 109;
            // 
            // UserPassLabel
            // 
            this.UserPassLabel.AutoSize = true;
            this.UserPassLabel.Location = new System.Drawing.Point(181, 19);
            this.UserPassLabel.Name = "UserPassLabel";
            this.UserPassLabel.Size = new System.Drawing.Size(53, 13);
            this.UserPassLabel.TabIndex = 108;
            this.UserPassLabel.Text = "Password";
            // 
            // textBoxUserPass
            // 
            this.textBoxUserPass.Location = new System.Drawing.Point(150, 43);
            this.textBoxUserPass.Name = "textBoxUserPass";
            this.textBoxUserPass.PasswordChar = '*';
            this.textBoxUserPass.Size = new System.Drawing.Size(121, 20);
            this.textBoxUserPass.TabIndex = 107;
            // 
            // buttonUpdatePass
            // 
            this.buttonUpdatePass.Location = new System.Drawing.Point(134, 240);
            this.buttonUpdatePass.Name = "buttonUpdatePass";
            this.buttonUpdatePass.Size = new System.Drawing.Size(163, 23);
            this.buttonUpdatePass.TabIndex = 106;
            this.buttonUpdatePass.Text = "Update users password";
            this.buttonUpdatePass.UseVisualStyleBackColor = true;
            this.buttonUpdatePass.Click += new System.EventHandler(this.buttonUpdatePass_Click);
            // 
            // buttonRemoveUsr
            // 
            this.buttonRemoveUsr.Location = new System.Drawing.Point(134, 211);
            this.buttonRemoveUsr.Name = "buttonRemoveUsr";
            this.buttonRemoveUsr.Size = new System.Drawing.Size(163, 23);
            this.buttonRemoveUsr.TabIndex = 105;
            this.buttonRemoveUsr.Text = "Remove selected user";
            this.buttonRemoveUsr.UseVisualStyleBackColor = true;
            this.buttonRemoveUsr.Click += new System.EventHandler(this.buttonRemoveUsr_Click);
            // 
            // buttonAddUser
            // 
            this.buttonAddUser.Location = new System.Drawing.Point(134, 95);
            this.buttonAddUser.Name = "buttonAddUser";
            this.buttonAddUser.Size = new System.Drawing.Size(163, 23);
            this.buttonAddUser.TabIndex = 104;
            this.buttonAddUser.Text = "New user";
            this.buttonAddUser.UseVisualStyleBackColor = true;
            this.buttonAddUser.Click += new System.EventHandler(this.buttonAddUser_Click_1);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(21, 19);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(69, 13);
            this.label16.TabIndex = 43;
            this.label16.Text = "בחר משתמש";
            // 
            // buttonDone
            // 
            this.buttonDone.Location = new System.Drawing.Point(186, 387);
            this.buttonDone.Margin = new System.Windows.Forms.Padding(2);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(91, 21);
            this.buttonDone.TabIndex = 20;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            this.buttonDone.Click += new System.EventHandler(this.buttonDone_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // settingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(483, 415);
            this.ControlBox = false;
            this.Controls.Add(this.buttonDone);
            this.Controls.Add(this.tabControl1);
            this.Name = "settingForm";
            this.Text = "setting";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.settingForm_FormClosed);
            this.Load += new System.EventHandler(this.settingForm_Load);
            this.VisibleChanged += new System.EventHandler(this.settingForm_VisibleChanged);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericCupponsPaddle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericCupponsVal)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ComboBox comboBoxUsers;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Its value is multiplied by 60000 when saved and divided by 60000 when loaded.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericCupponsVal;
        private System.Windows.Forms.Button buttonGnrlSettings;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown numericCupponsPaddle;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.Button buttonUpdEmail;
        private System.Windows.Forms.TextBox textBoxSysEmail;
        /// <summary>
        /// Public, unlike the other controls, so code outside this class can reach it.
        /// </summary>
        public System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button buttonUpdatePass;
        private System.Windows.Forms.Button buttonRemoveUsr;
        private System.Windows.Forms.Button buttonAddUser;
        private System.Windows.Forms.Label UserPassLabel;
        private System.Windows.Forms.TextBox textBoxUserPass;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxUserEmail;
        private System.Windows.Forms.Button buttonUpdateLimits;
        private System.Windows.Forms.Button buttonUpdateLicNumber;
        private System.Windows.Forms.TextBox textCheckLicense;
        private System.Windows.Forms.Label labelLicStatus;
        private System.Windows.Forms.CheckBox checkBoxCheckTime;
        private System.Windows.Forms.Button buttonSetTimePerDay;
        private System.Windows.Forms.Label labelSpeed;
        private System.Windows.Forms.Label labelCounter;
        private System.Windows.Forms.TextBox textBoxSpeed;
        private System.Windows.Forms.TextBox textBoxCounter;
        private System.Windows.Forms.Button buttonBonus;
        private System.Windows.Forms.Button buttonSportDef;
        private System.Windows.Forms.Button buttonCreateRep;
        private System.Windows.Forms.Label labelReport;
        private System.Windows.Forms.RadioButton radioButtonMonthRep;
        private System.Windows.Forms.RadioButton radioButtonWeekRep;
        private System.Windows.Forms.RadioButton radioButtonDayRep;
        private System.Windows.Forms.RadioButton radioButtonNoRep;
        private System.Windows.Forms.TextBox textBoxServer;
        private System.Windows.Forms.Label labelServer;
        /// <summary>
        /// Enabled only while the sensor type is loopback.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxComPort;
        private System.Windows.Forms.ComboBox comboBoxSensorType;
    }
}
