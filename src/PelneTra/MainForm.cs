/*
 * Runs the full-screen main window of a usage-time controller. A user picks a name and enters a
 * password, then either spends stored time or credit or asks for a mailed homework code. After
 * that the form minimizes and timers count the session down. A one-second CycleClock tick
 * (timer1_Tick) does the rest of the work: day, week and month rollover, charging elapsed time to
 * DataBase, polling pedalling hardware through HandlePaddling, and forcing the window back on top
 * while it is maximized. CreditClock plays staged end-of-session warnings and finally calls
 * MaximizeMainScreen. DataBase events, the keyboard event source and worker threads mostly raise
 * flags that the next tick consumes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Media;
using System.Net;
using System.Net.Cache;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PelneTra
{
    /// <summary>
    /// Creates its helper objects once in the constructor and keeps them for the life of the
    /// process. Its timer handlers run on the UI thread. Hardware searches, the clock check and
    /// warning sounds run on short-lived worker threads.
    /// </summary>
    public class MainForm : Form
    {
        //---------------- stracts and types ----------------------------
        public struct t_UserData
        {
            public int Credit;
            public int CurrTime;
            public int LeftOverTime;
            public int[] timePerDay;
            public string Name;
            public string Password;
        }
        public struct t_GlobalData
        {
            public t_UserData[] UserData;
            public int NumOfCup;
            public int NumUsers;
            public bool dataUpdate;
            public int spare;
            public int[] CupArray;
        }



        /// <summary>
        /// Why the main screen was minimized; UNDEF means it is showing. MaximizeMainScreen,
        /// timer1_Tick and CreditClock_Tick branch on this value to decide how elapsed time is
        /// charged and what ending a session does.
        /// </summary>
        public enum MinimizeType
        {
            MINIMIZE_UNDEF,
            MINIMIZE_SETTING,
            MINIMIZE_PADDLING,//use computer
            MINIMIZE_HOMEORK,
            MINIMIZE_CREDIT
        };

        /// <summary>
        /// Warning stages of a timed session, in the order CreditClock_Tick walks them.
        /// initNotification ties them to leads of 300000, 60000, 10000 and 5000 ms before the end,
        /// and END to the end itself. The order matters because each tick moves on to the next
        /// value.
        /// </summary>
        private enum NotificationStage
        {
            NOTICE_FIVE_MINUTE,
            NOTICE_MINUTE,
            NOTICE_10_SEC,
            NOTICE_5_SEC,
            NOTICE_END
        };

        //---------------- fields -------------------------

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox UserCombo;
        private System.Windows.Forms.TextBox UserPassWord;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button SettingButt;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox1;
        private System.Windows.Forms.Timer CycleClock;
        /// <summary>
        /// Set by MinimizeMainScreen and reset to UNDEF by MaximizeMainScreen. While minimized,
        /// each tick charges credit time, pedalling time or nothing (homework) according to this
        /// value.
        /// </summary>
        private MinimizeType m_MinimizeType;
        /// <summary>
        /// Static and public so it can be raised from outside this instance. The next CycleClock
        /// tick maximizes the screen, clears the flag and skips the rest of that tick.
        /// </summary>
        public static bool m_HandlePowerOff;
        /// <summary>
        /// Raised by DataBaseEventHandeler for several database events. The tick clears it and
        /// calls updateTextStatus, which replaces the placeholder text that MaximizeMainScreen
        /// writes.
        /// </summary>
        private bool definitonsUpdated;
        /// <summary>
        /// Raised by database event 1006 and consumed by the tick only while minimized. It
        /// recomputes CreditClock only for a credit session; for any other session type the request
        /// is dropped.
        /// </summary>
        private static bool ResetTimerInterval;
        /// <summary>
        /// Written by the checkTimeTask worker thread and read by the UI tick, which acts on it
        /// only while the screen is minimized.
        /// </summary>
        private static bool ClockNeedTune;
        private bool updateMinimize;
        /// <summary>
        /// Set by closeApp. The tick calls doExit when it sees the flag, so the exit runs on the UI
        /// thread.
        /// </summary>
        private bool m_CloseApp;
        private MyMsgBox m_MyMsgBox;
        private string m_OriginalTitle;
        public DataBase.LangEnum eLang;
        private System.Windows.Forms.TextBox NumOfCredit;
        private System.Windows.Forms.Button update;
        private System.Windows.Forms.ProgressBar TimeProgressBar;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer CreditClock;
        private long m_NotificationTime;
        /// <summary>
        /// DateTime.ToBinary value taken at the last credit charge. The tick divides the difference
        /// to now by 10000 to get milliseconds, then moves this value forward so each interval is
        /// charged once.
        /// </summary>
        private long m_lastUpdateTime;
        /// <summary>
        /// Works like m_lastUpdateTime but for pedalling time. HandlePaddling sets it when a
        /// pedalling session starts.
        /// </summary>
        private long m_PedalingMinimizeTime;
        private DataBase m_DataBase;
        /// <summary>
        /// True while the user list is dropped down. During that time the tick stops re-asserting
        /// the window, so the open list is left alone.
        /// </summary>
        private bool m_disableOnTop;
        private CRegistrationForm m_CRegistrationForm;
        /// <summary>
        /// Guards UseTheComputer against re-entry from a keyboard event that arrives while a start
        /// is still running.
        /// </summary>
        private bool m_EnterInProcess;
        /// <summary>
        /// Set while testHw runs, so a second worker started in the meantime returns at once.
        /// </summary>
        private bool m_hwIsTesting;
        private System.Drawing.Size maxSize;
        private WindowHandler m_WindowHandler;
        private settingForm m_settingForm;
        private ComPortSelect m_ComPortSelect;
        private CsqlClient m_sqlClient;
        private ArduinoReader m_ArduinoReader;
        private BluetoothTester.BluetoothHandle m_BluetoothHandle;
        private CMailTo m_MailTo;
        /// <summary>
        /// Mouse-down position inside m_groupBox. On mouse-up it is used to move the box by the
        /// drag distance.
        /// </summary>
        private System.Drawing.Point p;
        private KeyBoardEvent keyboard;
        /// <summary>
        /// The warning stage CreditClock is counting toward. initNotification sets it and
        /// CreditClock_Tick advances it.
        /// </summary>
        private NotificationStage noteStage;
        public System.Windows.Forms.GroupBox m_groupBox;
        private System.Windows.Forms.TextBox leftOverTime;
        private System.Windows.Forms.Label timeTxt;
        private System.Windows.Forms.Label cupponsTxt;
        private System.Windows.Forms.Timer timerMsg;
        private System.Windows.Forms.Label labelMsg;
        private System.Windows.Forms.GroupBox m_groupBoxMsg;
        private System.Windows.Forms.Button msgNobut;
        private System.Windows.Forms.Button msgYesBut;
        private IntPtr m_ThisWindowHandle;
        /// <summary>
        /// Raised when the user list is clicked. isTopLevelWindow keeps returning true while it is
        /// set, and clears it after five further increments of m_selectionCount made with the
        /// cursor over the form.
        /// </summary>
        private bool m_ComboChanged;
        /// <summary>
        /// True only once DataBase.Init has returned without throwing. Until then the tick does
        /// nothing.
        /// </summary>
        private bool m_databaseLoaded;
        /// <summary>
        /// Set when Settings is pressed with a wrong password, so Enter in the password box retries
        /// Settings instead of starting a session. MinimizeMainScreen and dispalySettingWin clear
        /// it.
        /// </summary>
        private bool m_AdminSettingReq;
        private long m_powerUpTime;
        /// <summary>
        /// Index of the chosen user in both UserCombo and DataBase. Index 0 is the only one allowed
        /// into settings.
        /// </summary>
        private int m_SelectedIndex;
        private int m_selectionCount;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TextBox KeyTextBox;
        private System.Windows.Forms.Label labelCode;
        private System.Windows.Forms.RadioButton radioButtonForFun;
        private System.Windows.Forms.RadioButton radioButtonHomeWork;
        private System.Windows.Forms.Label labelTip;
        private System.Windows.Forms.Label labelAdmin;
        private System.Windows.Forms.Label labelUpdate;
        private System.Windows.Forms.Timer timerOnlineTest;
        private System.Windows.Forms.Button buttonTestHw;

        //---------------- external API -------------------------

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool LockWorkStation();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Laid out sequentially to match the Win32 POINT passed to GetCursorPos and
        /// WindowFromPoint. The implicit operator lets it be used where a Drawing.Point is
        /// expected.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }

        /// <summary>
        /// The field order matches the Win32 SYSTEMTIME layout that SetSystemTime expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }

        [DllImport("user32.dll")]
        static extern IntPtr WindowFromPoint(POINT Point);

        [DllImport("user32.dll")]
        static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern IntPtr GetAncestor(IntPtr hwnd, GetAncestor_Flags gaFlags);

        /// <summary>
        /// Values passed to GetAncestor. They match the Win32 GA_PARENT, GA_ROOT and GA_ROOTOWNER
        /// constants.
        /// </summary>
        public enum GetAncestor_Flags
        {
            GetParent = 1,
            GetRoot = 2,
            /// <summary>
            /// Retrieves the owned root window by walking the chain of parent and owner windows returned by GetParent.
            /// </summary>
            GetRootOwner = 3
        }
        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr GetWindow(IntPtr hwnd, int wFlag);

        /// <summary>
        /// Returns the session attached to the physical console. The keep-alive checks compare
        /// process session ids against it, so a copy running in another session does not count.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int WTSGetActiveConsoleSessionId();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetSystemTime([In]ref SYSTEMTIME st);     // NOTE: ref



        //---------------- start init component --------------------------   
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.UserCombo = new System.Windows.Forms.ComboBox();
            this.UserPassWord = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SettingButt = new System.Windows.Forms.Button();
            this.m_groupBox = new System.Windows.Forms.GroupBox();
            this.buttonTestHw = new System.Windows.Forms.Button();
            this.labelUpdate = new System.Windows.Forms.Label();
            this.labelAdmin = new System.Windows.Forms.Label();
            this.labelTip = new System.Windows.Forms.Label();
            this.radioButtonForFun = new System.Windows.Forms.RadioButton();
            this.radioButtonHomeWork = new System.Windows.Forms.RadioButton();
            this.timeTxt = new System.Windows.Forms.Label();
            this.cupponsTxt = new System.Windows.Forms.Label();
            this.leftOverTime = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.TimeProgressBar = new System.Windows.Forms.ProgressBar();
            this.update = new System.Windows.Forms.Button();
            this.NumOfCredit = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripTextBox1 = new System.Windows.Forms.ToolStripTextBox();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.CycleClock = new System.Windows.Forms.Timer(this.components);
            this.CreditClock = new System.Windows.Forms.Timer(this.components);
            this.timerMsg = new System.Windows.Forms.Timer(this.components);
            this.labelMsg = new System.Windows.Forms.Label();
            this.m_groupBoxMsg = new System.Windows.Forms.GroupBox();
            this.labelCode = new System.Windows.Forms.Label();
            this.KeyTextBox = new System.Windows.Forms.TextBox();
            this.msgYesBut = new System.Windows.Forms.Button();
            this.msgNobut = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timerOnlineTest = new System.Windows.Forms.Timer(this.components);
            this.m_groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.m_groupBoxMsg.SuspendLayout();
            this.SuspendLayout();
            // 
            // UserCombo
            // 
            this.UserCombo.FormattingEnabled = true;
            this.UserCombo.Items.AddRange(new object[] {
            "Admin"});
            this.UserCombo.Location = new System.Drawing.Point(226, 19);
            this.UserCombo.Name = "UserCombo";
            this.UserCombo.Size = new System.Drawing.Size(105, 21);
            this.UserCombo.TabIndex = 0;
            this.UserCombo.DropDown += new System.EventHandler(this.UserCombo_DropDown);
            this.UserCombo.SelectionChangeCommitted += new System.EventHandler(this.UserCombo_SelectionChangeCommitted);
            this.UserCombo.DropDownClosed += new System.EventHandler(this.UserCombo_DropDownClosed);
            this.UserCombo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UserCombo_MouseUp);
            // 
            // UserPassWord
            // 
            this.UserPassWord.Location = new System.Drawing.Point(226, 59);
            this.UserPassWord.Name = "UserPassWord";
            this.UserPassWord.Size = new System.Drawing.Size(105, 20);
            this.UserPassWord.TabIndex = 1;
            this.UserPassWord.UseSystemPasswordChar = true;
            this.UserPassWord.TextChanged += new System.EventHandler(this.UserPassWord_TextChanged);
            this.UserPassWord.KeyDown += new System.Windows.Forms.KeyEventHandler(this.UserPassWord_KeyDown);
            this.UserPassWord.MouseHover += new System.EventHandler(this.UserPassWord_MouseHover);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(253, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Password";
            // 
            // SettingButt
            // 
            this.SettingButt.Location = new System.Drawing.Point(33, 50);
            this.SettingButt.Name = "SettingButt";
            this.SettingButt.Size = new System.Drawing.Size(75, 23);
            this.SettingButt.TabIndex = 3;
            this.SettingButt.Text = "Settings";
            this.SettingButt.UseVisualStyleBackColor = true;
            this.SettingButt.Click += new System.EventHandler(this.SettingButt_Click);
            // 
            // m_groupBox
            // 
            this.m_groupBox.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.m_groupBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.m_groupBox.Controls.Add(this.buttonTestHw);
            this.m_groupBox.Controls.Add(this.labelUpdate);
            this.m_groupBox.Controls.Add(this.labelAdmin);
            this.m_groupBox.Controls.Add(this.labelTip);
            this.m_groupBox.Controls.Add(this.radioButtonForFun);
            this.m_groupBox.Controls.Add(this.radioButtonHomeWork);
            this.m_groupBox.Controls.Add(this.timeTxt);
            this.m_groupBox.Controls.Add(this.cupponsTxt);
            this.m_groupBox.Controls.Add(this.leftOverTime);
            this.m_groupBox.Controls.Add(this.pictureBox1);
            this.m_groupBox.Controls.Add(this.TimeProgressBar);
            this.m_groupBox.Controls.Add(this.update);
            this.m_groupBox.Controls.Add(this.NumOfCredit);
            this.m_groupBox.Controls.Add(this.SettingButt);
            this.m_groupBox.Controls.Add(this.UserCombo);
            this.m_groupBox.Controls.Add(this.UserPassWord);
            this.m_groupBox.Controls.Add(this.label1);
            this.m_groupBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_groupBox.Location = new System.Drawing.Point(257, 12);
            this.m_groupBox.Name = "m_groupBox";
            this.m_groupBox.Size = new System.Drawing.Size(456, 246);
            this.m_groupBox.TabIndex = 8;
            this.m_groupBox.TabStop = false;
            this.m_groupBox.Text = "PelneTra Ver: ";
            this.m_groupBox.Enter += new System.EventHandler(this.m_groupBox_Enter);
            // 
            // buttonTestHw
            // 
            this.buttonTestHw.Location = new System.Drawing.Point(33, 78);
            this.buttonTestHw.Name = "buttonTestHw";
            this.buttonTestHw.Size = new System.Drawing.Size(75, 23);
            this.buttonTestHw.TabIndex = 28;
            this.buttonTestHw.Text = "TestHw";
            this.buttonTestHw.UseVisualStyleBackColor = true;
            this.buttonTestHw.Click += new System.EventHandler(this.buttonTestHw_Click);
            // 
            // labelUpdate
            // 
            this.labelUpdate.AutoSize = true;
            this.labelUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpdate.ForeColor = System.Drawing.Color.DarkRed;
            this.labelUpdate.Location = new System.Drawing.Point(89, 106);
            this.labelUpdate.Name = "labelUpdate";
            this.labelUpdate.Size = new System.Drawing.Size(0, 16);
            this.labelUpdate.TabIndex = 27;
            this.labelUpdate.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelAdmin
            // 
            this.labelAdmin.AutoSize = true;
            this.labelAdmin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAdmin.ForeColor = System.Drawing.Color.DarkRed;
            this.labelAdmin.Location = new System.Drawing.Point(337, 24);
            this.labelAdmin.Name = "labelAdmin";
            this.labelAdmin.Size = new System.Drawing.Size(28, 16);
            this.labelAdmin.TabIndex = 26;
            this.labelAdmin.Text = "Tip";
            this.labelAdmin.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelTip
            // 
            this.labelTip.AutoSize = true;
            this.labelTip.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTip.ForeColor = System.Drawing.Color.DarkRed;
            this.labelTip.Location = new System.Drawing.Point(223, 85);
            this.labelTip.Name = "labelTip";
            this.labelTip.Size = new System.Drawing.Size(28, 16);
            this.labelTip.TabIndex = 24;
            this.labelTip.Text = "Tip";
            this.labelTip.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // radioButtonForFun
            // 
            this.radioButtonForFun.AutoSize = true;
            this.radioButtonForFun.Location = new System.Drawing.Point(198, 148);
            this.radioButtonForFun.Name = "radioButtonForFun";
            this.radioButtonForFun.Size = new System.Drawing.Size(85, 17);
            this.radioButtonForFun.TabIndex = 22;
            this.radioButtonForFun.TabStop = true;
            this.radioButtonForFun.Text = "radioButton2";
            this.radioButtonForFun.UseVisualStyleBackColor = true;
            this.radioButtonForFun.Click += new System.EventHandler(this.radioButtonForFun_Click);
            // 
            // radioButtonHomeWork
            // 
            this.radioButtonHomeWork.AutoSize = true;
            this.radioButtonHomeWork.Location = new System.Drawing.Point(198, 125);
            this.radioButtonHomeWork.Name = "radioButtonHomeWork";
            this.radioButtonHomeWork.Size = new System.Drawing.Size(85, 17);
            this.radioButtonHomeWork.TabIndex = 21;
            this.radioButtonHomeWork.TabStop = true;
            this.radioButtonHomeWork.Text = "radioButton1";
            this.radioButtonHomeWork.UseVisualStyleBackColor = true;
            this.radioButtonHomeWork.Click += new System.EventHandler(this.radioButtonHomeWork_Click);
            // 
            // timeTxt
            // 
            this.timeTxt.AutoSize = true;
            this.timeTxt.Location = new System.Drawing.Point(268, 170);
            this.timeTxt.Name = "timeTxt";
            this.timeTxt.Size = new System.Drawing.Size(24, 13);
            this.timeTxt.TabIndex = 17;
            this.timeTxt.Text = "זמן";
            // 
            // cupponsTxt
            // 
            this.cupponsTxt.AutoSize = true;
            this.cupponsTxt.Location = new System.Drawing.Point(212, 170);
            this.cupponsTxt.Name = "cupponsTxt";
            this.cupponsTxt.Size = new System.Drawing.Size(48, 13);
            this.cupponsTxt.TabIndex = 16;
            this.cupponsTxt.Text = "קופונים";
            // 
            // leftOverTime
            // 
            this.leftOverTime.Location = new System.Drawing.Point(266, 186);
            this.leftOverTime.Name = "leftOverTime";
            this.leftOverTime.Size = new System.Drawing.Size(50, 20);
            this.leftOverTime.TabIndex = 15;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = global::PelneTra.Properties.Resources.PelneTra_logo_THUMBNAIL;
            this.pictureBox1.Location = new System.Drawing.Point(92, 125);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 81);
            this.pictureBox1.TabIndex = 14;
            this.pictureBox1.TabStop = false;
            // 
            // TimeProgressBar
            // 
            this.TimeProgressBar.Location = new System.Drawing.Point(92, 212);
            this.TimeProgressBar.Name = "TimeProgressBar";
            this.TimeProgressBar.Size = new System.Drawing.Size(239, 23);
            this.TimeProgressBar.TabIndex = 13;
            // 
            // update
            // 
            this.update.Location = new System.Drawing.Point(33, 21);
            this.update.Name = "update";
            this.update.Size = new System.Drawing.Size(75, 23);
            this.update.TabIndex = 11;
            this.update.Text = "update";
            this.update.UseVisualStyleBackColor = true;
            this.update.Click += new System.EventHandler(this.update_Click);
            // 
            // NumOfCredit
            // 
            this.NumOfCredit.Location = new System.Drawing.Point(210, 186);
            this.NumOfCredit.Name = "NumOfCredit";
            this.NumOfCredit.Size = new System.Drawing.Size(50, 20);
            this.NumOfCredit.TabIndex = 10;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBox1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(161, 29);
            this.contextMenuStrip1.Text = "PelneTra";
            // 
            // toolStripTextBox1
            // 
            this.toolStripTextBox1.Name = "toolStripTextBox1";
            this.toolStripTextBox1.Size = new System.Drawing.Size(100, 23);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipText = "PelneTra";
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "PelneTra";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // CycleClock
            // 
            this.CycleClock.Interval = 1000;
            this.CycleClock.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // CreditClock
            // 
            this.CreditClock.Tick += new System.EventHandler(this.CreditClock_Tick);
            // 
            // timerMsg
            // 
            this.timerMsg.Tick += new System.EventHandler(this.timerMsg_Tick);
            // 
            // labelMsg
            // 
            this.labelMsg.AutoSize = true;
            this.labelMsg.Location = new System.Drawing.Point(23, 29);
            this.labelMsg.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelMsg.Name = "labelMsg";
            this.labelMsg.Size = new System.Drawing.Size(57, 17);
            this.labelMsg.TabIndex = 0;
            this.labelMsg.Text = "MsgBox";
            // 
            // m_groupBoxMsg
            // 
            this.m_groupBoxMsg.BackColor = System.Drawing.Color.Yellow;
            this.m_groupBoxMsg.Controls.Add(this.labelCode);
            this.m_groupBoxMsg.Controls.Add(this.KeyTextBox);
            this.m_groupBoxMsg.Controls.Add(this.msgYesBut);
            this.m_groupBoxMsg.Controls.Add(this.msgNobut);
            this.m_groupBoxMsg.Controls.Add(this.labelMsg);
            this.m_groupBoxMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.m_groupBoxMsg.Location = new System.Drawing.Point(30, 348);
            this.m_groupBoxMsg.Margin = new System.Windows.Forms.Padding(2);
            this.m_groupBoxMsg.Name = "m_groupBoxMsg";
            this.m_groupBoxMsg.Padding = new System.Windows.Forms.Padding(2);
            this.m_groupBoxMsg.Size = new System.Drawing.Size(357, 148);
            this.m_groupBoxMsg.TabIndex = 9;
            this.m_groupBoxMsg.TabStop = false;
            this.m_groupBoxMsg.Text = "groupBox1";
            this.m_groupBoxMsg.Enter += new System.EventHandler(this.groupBoxMsg_Enter);
            // 
            // labelCode
            // 
            this.labelCode.AutoSize = true;
            this.labelCode.Location = new System.Drawing.Point(213, 89);
            this.labelCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCode.Name = "labelCode";
            this.labelCode.Size = new System.Drawing.Size(39, 17);
            this.labelCode.TabIndex = 4;
            this.labelCode.Text = "code";
            // 
            // KeyTextBox
            // 
            this.KeyTextBox.Location = new System.Drawing.Point(201, 107);
            this.KeyTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.KeyTextBox.Name = "KeyTextBox";
            this.KeyTextBox.Size = new System.Drawing.Size(68, 23);
            this.KeyTextBox.TabIndex = 3;
            // 
            // msgYesBut
            // 
            this.msgYesBut.Location = new System.Drawing.Point(123, 107);
            this.msgYesBut.Margin = new System.Windows.Forms.Padding(2);
            this.msgYesBut.Name = "msgYesBut";
            this.msgYesBut.Size = new System.Drawing.Size(50, 23);
            this.msgYesBut.TabIndex = 2;
            this.msgYesBut.Text = "Yes";
            this.msgYesBut.UseVisualStyleBackColor = true;
            this.msgYesBut.Click += new System.EventHandler(this.msgYesBut_Click);
            // 
            // msgNobut
            // 
            this.msgNobut.Location = new System.Drawing.Point(29, 107);
            this.msgNobut.Margin = new System.Windows.Forms.Padding(2);
            this.msgNobut.Name = "msgNobut";
            this.msgNobut.Size = new System.Drawing.Size(50, 23);
            this.msgNobut.TabIndex = 1;
            this.msgNobut.Text = "No";
            this.msgNobut.UseVisualStyleBackColor = true;
            this.msgNobut.Click += new System.EventHandler(this.msgNobut_Click);
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            // 
            // timerOnlineTest
            // 
            this.timerOnlineTest.Interval = 300000;
            this.timerOnlineTest.Tick += new System.EventHandler(this.timerOnlineTest_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(792, 507);
            this.ControlBox = false;
            this.Controls.Add(this.m_groupBoxMsg);
            this.Controls.Add(this.m_groupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MainForm";
            this.ShowInTaskbar = false;
            this.Text = "Pelnetra";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.m_groupBox.ResumeLayout(false);
            this.m_groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip1.PerformLayout();
            this.m_groupBoxMsg.ResumeLayout(false);
            this.m_groupBoxMsg.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Tells the tick whether this form is under the mouse. The window below the cursor is
        /// walked up to its root owner and compared with this form's handle. It also returns true
        /// while m_ComboChanged is set, even with the cursor elsewhere.
        /// </summary>
        private bool isTopLevelWindow()
        {
            IntPtr hWnd = IntPtr.Zero;
            bool retVal = false;
            POINT p;

            GetCursorPos(out p);
            hWnd = WindowFromPoint(p);  // | All of the Children and Window above
            hWnd = GetAncestor(hWnd, GetAncestor_Flags.GetRootOwner);   // | the root ancestor from all the children windows we got
            // The cursor is over another application's window, so this form is not reported as top
            // here.
            if (this.Handle != hWnd)
            {
                retVal = false;
            }
            else
            {
                // After a click on the user list, the flag is held for five more calls made with
                // the cursor over the form; the flag and the counter are then cleared. With the
                // cursor elsewhere the counter does not move, so the flag lasts until the cursor
                // returns.
                if (m_ComboChanged)
                {
                    if (m_selectionCount > 4)
                    {
                        m_selectionCount = 0;
                        m_ComboChanged = false;
                    }
                    else
                    {
                        m_selectionCount++;
                    }
                }
                else
                {
                    // With no pending list click the counter stays at zero, so the next click gets
                    // the full count.
                    m_selectionCount = 0;
                }

                retVal = true;
            }

            return retVal || m_ComboChanged;
        }

        /// <summary>
        /// Database events 1010 and 1011 set and clear this flag, and the next tick sets it back to
        /// true.
        /// </summary>
        private bool m_online = true;
        public MainForm(string lang)
        {
            // The lang argument picks the UI language. Only the three exact strings below are
            // mapped; anything else, null included, leaves eNotSelected.
            DataBase.LangEnum currLang = DataBase.LangEnum.eNotSelected;

            switch (lang)
            {
                case "Heb":
                    currLang = DataBase.LangEnum.eHebrew;
                    break;
                case "Eng":
                    currLang = DataBase.LangEnum.eEnglish;
                    break;
                case "Chn":
                    currLang = DataBase.LangEnum.eChines;
                    break;

            }

            this.WindowState = FormWindowState.Minimized;

            m_powerUpTime = (uint)DateTime.Now.ToBinary();
            m_DataBase = new DataBase(currLang);
            m_MyMsgBox = new MyMsgBox();
            keyboard = new KeyBoardEvent();
            m_CRegistrationForm = new CRegistrationForm();
            m_WindowHandler = new WindowHandler();
            m_MailTo = new CMailTo();
            m_settingForm = new settingForm();
            m_sqlClient = new CsqlClient();
            m_ArduinoReader = new ArduinoReader();
            m_BluetoothHandle = new BluetoothTester.BluetoothHandle();
            m_ComPortSelect = new ComPortSelect();
            p = new System.Drawing.Point();

            // Every helper gets its references here, so they are all in place before the Init
            // calls below run.
            m_settingForm.m_ArduinoReaderRef = m_ArduinoReader;
            m_ArduinoReader.m_DataBaseRef = m_DataBase;
            m_ArduinoReader.m_settingRef = m_settingForm;
            m_sqlClient.m_dataBaseRef = m_DataBase;
            m_sqlClient.m_settingFormRef = m_settingForm;
            m_MyMsgBox.m_DataBaseRef = m_DataBase;
            m_CRegistrationForm.m_DatabaseRef = m_DataBase;
            m_CRegistrationForm.m_sqlClientRef = m_sqlClient;
            m_CRegistrationForm.settingRef = m_settingForm;
            m_CRegistrationForm.m_mainFormRef = this;
            m_WindowHandler.m_DatabaseRef = m_DataBase;
            m_DataBase.m_sqlClientRef = m_sqlClient;
            m_DataBase.m_RegistrationFormRef = m_CRegistrationForm;
            m_BluetoothHandle.m_DataBaseRef = m_DataBase;
            m_BluetoothHandle.m_settingRef = m_settingForm;
            m_ComPortSelect.m_DataBaseRef = m_DataBase;
            m_ComPortSelect.m_settingRef = m_settingForm;

            m_DataBase.DebugMode = false;
            keyboard.datRef = m_DataBase;

            maxSize = this.MaximumSize;

            m_settingForm.m_sqlClientRef = m_sqlClient;
            m_settingForm.DataBaseRef = m_DataBase;
            m_settingForm.Text = m_DataBase.Names[18];
            m_settingForm.SettingEvent += SettingEventHandler;



            // If DataBase.Init throws, m_databaseLoaded stays false and m_sqlClient.Init is
            // skipped. The form still opens, but every tick returns at once for the life of the
            // process.
            try
            {
                m_DataBase.Init();
                m_databaseLoaded = true;
                m_sqlClient.Init();
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }

            keyboard.KeyboardEvent += KeyboardEventHandler;
            // Controls exist only from here on, so nothing above this line touches a control.
            InitializeComponent();
            SettingButt.Enabled = true;
            CreditClock.Enabled = false;
        }

        /// <summary>
        /// This only raises m_CloseApp. The actual exit happens on the next CycleClock tick, on the
        /// UI thread.
        /// </summary>
        public void closeApp()
        {
            m_CloseApp = true;
        }

        /// <summary>
        /// Shows the yellow overlay box rather than a modal dialog, so the timers keep running;
        /// timerMsg hides it after interval ms. code shows the code entry box and yesNo shows the
        /// two buttons. interval must be positive, because the timer rejects values of zero or
        /// less.
        /// </summary>
        public void showMsg(string title, string text, int interval, bool yesNo = false, bool code = false)
        {
            if (code)
            {
                KeyTextBox.Visible = true;
                labelCode.Visible = true;
            }
            else
            {
                KeyTextBox.Visible = false;
                labelCode.Visible = false;
            }

            if (yesNo)
            {
                msgNobut.Visible = true;
                msgYesBut.Visible = true;
            }
            else
            {
                msgNobut.Visible = false;
                msgYesBut.Visible = false;
            }

            m_groupBoxMsg.Text = title;
            m_groupBoxMsg.Visible = true;
            labelMsg.Text = text;

            // Setting Interval on a running timer restarts its count, so a new message gets its
            // full time even if an older one is still showing.
            timerMsg.Enabled = true;
            timerMsg.Interval = interval;
        }

        /// <summary>
        /// Starts KeepAlive.exe from the application folder if no process whose name contains
        /// KeepAlive is running in the console session. Returns true when a copy was already
        /// running or the file is absent, and false after starting a new copy.
        /// </summary>
        private bool runKeepAlive()
        {
            bool alive = false;

            Process[] Processes = Process.GetProcesses();

            if (!File.Exists(m_DataBase.getApplicationDirectory() + "KeepAlive.exe"))
            {
                return true;
            }

            for (int i = 0; i < Processes.Length; i++)
            {
                // The name match is an ordinal, case-sensitive substring test, so keepAliveBackup
                // does not match here.
                if (Processes[i].ProcessName.Contains("KeepAlive") && Processes[i].SessionId == WTSGetActiveConsoleSessionId())
                {
                    alive = true;
                    break;
                }
            }

            if (alive == false)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(m_DataBase.getApplicationDirectory() + "KeepAlive.exe");
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;

                Process.Start(startInfo);
            }

            return alive;
        }

        /// <summary>
        /// The same check-and-start as runKeepAlive, for keepAliveBackup.exe. Form1_Load calls this
        /// one at startup.
        /// </summary>
        private bool runKeepAliveBackup()
        {
            bool alive = false;

            Process[] Processes = Process.GetProcesses();

            if (!File.Exists(m_DataBase.getApplicationDirectory() + "keepAliveBackup.exe"))
            {
                return true;
            }

            for (int i = 0; i < Processes.Length; i++)
            {
                if (Processes[i].ProcessName.Contains("keepAliveBackup") && Processes[i].SessionId == WTSGetActiveConsoleSessionId())
                {
                    alive = true;
                    break;
                }
            }

            if (alive == false)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(m_DataBase.getApplicationDirectory() + "keepAliveBackup.exe");
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;

                Process.Start(startInfo);
            }

            return alive;
        }

        /// <summary>
        /// Reads the desktop wallpaper path from the current user's registry. Any failure, a
        /// missing key or value included, is shown and logged and yields an empty path. That empty
        /// path makes the Bitmap in Form1_Load throw, so the built-in image is used instead.
        /// </summary>
        private string GetCurrentWallpaper()
        {
            string currentWallpaper = "";
            try
            {

                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", false))
                {
                    currentWallpaper = registryKey.GetValue("WallPaper").ToString();
                }
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());

            }

            return currentWallpaper;
        }

        //----------------- finsih init component

        public void HwEventHandler(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// handling the Paddling
        /// </summary>
        ///
        public void HandlePaddling()
        {
            // Polls the hardware once per tick. userHasMoved is passed by reference to each reader
            // asked, so it can come back true even when no pedalling is reported.
            bool userHasMoved = false;

            // Links are tried in the order serial, Bluetooth, loopback. A link is asked only if
            // DataBase reports it OK, and the first one that reports pedalling ends the chain, so
            // later links are not asked.
            if ((m_DataBase.isHwOk(DataBase.HwType.eSerial) && m_ArduinoReader.IsPaddelingExist(m_SelectedIndex, ref userHasMoved))
                || (m_DataBase.isHwOk(DataBase.HwType.eBlueTooth) && m_BluetoothHandle.IsPaddelingExist(m_SelectedIndex, ref userHasMoved))
                || (m_DataBase.isHwOk(DataBase.HwType.eloopBk) && m_ComPortSelect.IsPaddelingExist(m_SelectedIndex, ref userHasMoved)))
            {
                // Pedalling starts a session only from the maximized screen and inside the user's
                // day limits. Outside the limits a warning and a sound are given instead, even
                // while minimized. When already minimized and inside the limits, only the counters
                // are updated.
                if (m_DataBase.ScreenMaxSize && m_DataBase.UserInDayTimeLimits(m_SelectedIndex))
                {
                    MinimizeMainScreen(MinimizeType.MINIMIZE_PADDLING);
                    m_PedalingMinimizeTime = DateTime.Now.ToBinary();
                }
                else if (!m_DataBase.UserInDayTimeLimits(m_SelectedIndex))
                {
                    showMsg("!!!!!!", m_DataBase.Names[28], 5000);
                    SoundPlayer sp = new SoundPlayer(m_DataBase.getFullPathName() + "TimesUp.wav");
                    sp.Play();
                }

                // Pedalling time and the progress bar are updated on every tick that detects
                // pedalling. The bar keeps its default 0 to 100 range, so a percentage outside it
                // throws, and timer1_Tick's catch then stops the one-second cycle.
                m_DataBase.setCurrPadlingTime(m_SelectedIndex, m_DataBase.getCurrPadlingCnt(), false);
                TimeProgressBar.Value = (int)m_DataBase.getCupponnGainPrecentage((uint)m_SelectedIndex);
            }
            else
            {
                // No pedalling was reported, but some movement was, so it is still credited and
                // the bar is refreshed.
                if (userHasMoved == true)
                {
                    m_DataBase.setCurrPadlingTime(m_SelectedIndex, m_DataBase.getCurrPadlingCnt(), false);
                    TimeProgressBar.Value = (int)m_DataBase.getCupponnGainPrecentage((uint)m_SelectedIndex);
                }

                if (m_DataBase.isHwOk(DataBase.HwType.eSerial) ||
                    m_DataBase.isHwOk(DataBase.HwType.eBlueTooth) ||
                    m_DataBase.isHwOk(DataBase.HwType.eloopBk))
                {
                    // Stopping pedalling ends a pedalling session, but only while at least one
                    // link reports OK. Credit and homework sessions are not touched here.
                    if (m_DataBase.ScreenMaxSize == false && m_MinimizeType == MinimizeType.MINIMIZE_PADDLING)
                    {
                        MaximizeMainScreen();
                    }
                }

                if (userHasMoved == true)
                {
                    labelUpdate.Text = m_DataBase.Names[146];
                }
            }
        }

        /// <summary>
        /// handling the setting 
        /// </summary>
        ///
        public void SettingEventHandler(object sender, EventArgs e)
        {
            // Raised by the settings form. Bringing back the main screen also clears the SETTING
            // minimize type and requests fresh definitions.
            MaximizeMainScreen();
        }

        private void UseTheComputer()
        {
            // Does nothing while minimized. Otherwise the radio buttons choose between a credit
            // session and a homework code request.
            if (m_DataBase.ScreenMaxSize)
            {
                if (radioButtonForFun.Checked)
                {
                    UseCupponButt_Click();
                }
                else
                {
                    makeHomworkBut_Click();
                }
            }
        }

        public void KeyboardEventHandler(object sender, EventArgs e)
        {
            // The database's debug value selects the action. 100 drops TopMost, 105 starts a
            // session, 101 exits, 102 forces the window on top, 103 maximizes and 106 does
            // nothing.
            int val = m_DataBase.getDebugVal();


            try
            {
                switch (val)
                {
                    case 100:   //minimize and topmost
                        if (m_DataBase.ScreenMaxSize == true)
                        {
                            this.TopMost = false;
                        }
                        break;

                    case 105:   // start session
                        // m_EnterInProcess stops a second 105 event from starting another session
                        // before the first call returns.
                        if (m_EnterInProcess == false)
                        {
                            m_EnterInProcess = true;
                            UseTheComputer();
                            m_EnterInProcess = false;
                        }
                        break;

                    case 101:   //minimize
                        doExit();
                        break;
                    case 102:   // top most
                        // The window is forced on top only when maximized and when neither debug
                        // mode nor the settings window is active, which are the same conditions
                        // the tick uses.
                        if (m_DataBase.ScreenMaxSize && !m_DataBase.DebugMode && !m_DataBase.SettingActive)
                        {
                            m_WindowHandler.Maximize(this, true);
                        }
                        break;

                    case 103:   //maximize
                        if (m_DataBase.ScreenMaxSize == false)
                        {
                            MaximizeMainScreen();
                        }
                        break;
                    case 106:   // enter
                        break;

                }
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// Kills the first process named keepAlive, then closes the form. Close raises FormClosing,
        /// which saves and kills this process itself, so the final Kill is reached only if closing
        /// returns.
        /// </summary>
        private void doExit()
        {
            Process[] prData = Process.GetProcessesByName("keepAlive");

            if (prData.Length > 0)
            {
                prData[0].Kill();
            }
            Close();

            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Check User Levels
        /// </summary>
        ///
        private Boolean CheckPassword()
        {
            // Compares the typed text with the stored password of the selected user and writes the
            // match or mismatch tip. If the lookup throws, it is shown and logged and counts as a
            // mismatch.
            Boolean retVal = false;
            try
            {
                retVal = m_DataBase.getUserPassword((uint)m_SelectedIndex) == UserPassWord.Text;
                if (retVal)
                {
                    labelTip.Text = m_DataBase.Names[135];
                }
                else
                {
                    labelTip.Text = m_DataBase.Names[136];
                }
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }

            return retVal;

        }


        private void Form1_Load(object sender, EventArgs e)
        {
            KeepAlive.PipeHandle keepAlive = new KeepAlive.PipeHandle((m_DataBase.getApplicationDirectory() + "KeepAlive.exe"), 15000, 5 * 1000);

            runKeepAliveBackup();

            m_ThisWindowHandle = this.Handle;

            // The overlay stays hidden until showMsg is called.
            m_groupBoxMsg.Visible = false;

            labelAdmin.Text = m_DataBase.Names[1];

            toolTip1.SetToolTip(UserCombo, m_DataBase.Names[80]);
            toolTip1.SetToolTip(update, m_DataBase.Names[81]);
            toolTip1.SetToolTip(radioButtonForFun, m_DataBase.Names[82]);
            toolTip1.SetToolTip(NumOfCredit, m_DataBase.Names[83]);
            toolTip1.SetToolTip(leftOverTime, m_DataBase.Names[84]);
            toolTip1.SetToolTip(TimeProgressBar, m_DataBase.Names[85]);
            toolTip1.SetToolTip(radioButtonHomeWork, m_DataBase.Names[86]);
            toolTip1.SetToolTip(SettingButt, m_DataBase.Names[87]);
            toolTip1.SetToolTip(UserPassWord, m_DataBase.Names[89]);


            // SetToolTip replaces any earlier text for the same control, so for controls set twice
            // the later call wins. For example, SettingButt ends with Names[166] and UserCombo
            // with Names[48].
            toolTip1.SetToolTip(SettingButt, m_DataBase.Names[166]);
            toolTip1.SetToolTip(buttonTestHw, m_DataBase.Names[167]);

            toolTip1.SetToolTip(UserPassWord, m_DataBase.Names[89]);
            toolTip1.SetToolTip(UserCombo, m_DataBase.Names[48]);
            toolTip1.SetToolTip(leftOverTime, m_DataBase.Names[84]);
            toolTip1.SetToolTip(TimeProgressBar, m_DataBase.Names[85]);
            toolTip1.SetToolTip(update, m_DataBase.Names[81]);
            toolTip1.SetToolTip(NumOfCredit, m_DataBase.Names[83]);

            cupponsTxt.Text = m_DataBase.Names[73];
            buttonTestHw.Text = m_DataBase.Names[13];
            timeTxt.Text = m_DataBase.Names[74];
            labelTip.Text = m_DataBase.Names[136];

            try
            {
                // Uses the user's wallpaper as the full-screen background. Any failure, including
                // an empty path from GetCurrentWallpaper, falls back to the built-in image.
                this.BackgroundImage = new Bitmap(GetCurrentWallpaper());
            }
            catch (Exception)
            {
                this.BackgroundImage = PelneTra.Properties.Resources.Water_lilies;
            }

            // For Hebrew, only the password label is switched to right-to-left.
            if (m_DataBase.getLanguagh() == DataBase.LangEnum.eHebrew)
            {
                label1.RightToLeft = RightToLeft.Yes;
            }
            label1.Text = m_DataBase.Names[0];
            SettingButt.Text = m_DataBase.Names[2];
            update.Text = m_DataBase.Names[3];
            radioButtonForFun.Text = m_DataBase.Names[4];
            radioButtonHomeWork.Text = m_DataBase.Names[36];
            // Database events are handled only from here on. Any events raised during the
            // constructor's Init are not seen by this form.
            m_DataBase.DatabaseEvent += DataBaseEventHandeler;
            m_groupBox.MouseDown += new MouseEventHandler(this.groupBox1_MouseDown);
            m_groupBox.MouseUp += new MouseEventHandler(this.groupBox1_MouseUp);

            Rectangle rect = Screen.PrimaryScreen.Bounds;

            // Centres the main group box on the primary screen. On a 1920x1080 screen the 456x246
            // box goes to (960-228, 540-123) = (732, 417).
            m_groupBox.Location = new System.Drawing.Point((rect.Width / 2) - (m_groupBox.Width / 2), (rect.Height / 2) - (m_groupBox.Height / 2)); //Set the location

            m_DataBase.saveToFile();
            resetCombobox();
            // Selects index 0, the user allowed into settings, and shows that user's figures.
            m_SelectedIndex = UserCombo.SelectedIndex = 0;
            updateTextStatus();
            // Ticks can only run once this handler returns, so the title and the hardware test
            // below are still set up before the first tick.
            CycleClock.Enabled = true;
            radioButtonForFun.Checked = true;

            try
            {
                timerOnlineTest.Enabled = true;

                m_OriginalTitle = "Pelnetra Ver: " + m_DataBase.getVersion();

                // Runs the first hardware test at startup, just as pressing TestHw does.
                buttonTestHw_Click();
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        public void DataBaseEventHandeler(object sender, EventArgs e)
        {
            try
            {
                // The database's debug value says what changed. Most handled codes only raise
                // flags that the next tick acts on; 1020 minimizes for settings at once.
                switch (m_DataBase.getDebugVal())
                {
                    case 1000:
                        definitonsUpdated = true;
                        break;
                    case 1001:
                        definitonsUpdated = true;
                        break;
                    case 1002:
                        definitonsUpdated = true;
                        break;
                    case 1005:
                        definitonsUpdated = true;
                        break;
                    case 1006:
                        ResetTimerInterval = true;
                        break;
                    case 1010:
                        m_online = true;
                        break;
                    case 1011:
                        m_online = false;
                        break;
                    case 1020:
                        MinimizeMainScreen(MinimizeType.MINIMIZE_SETTING);
                        break;


                    default:
                        break;
                }
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }

        }

        private void ExitTime_Click(object sender, EventArgs e)
        {
            MaximizeMainScreen();
        }

        /// <summary>
        /// Brings the main screen back and ends any running session: the password is cleared, the
        /// choice returns to the credit option and CreditClock stops.
        /// </summary>
        private void MaximizeMainScreen()
        {
            try
            {
                radioButtonForFun.Checked = true;

                UserPassWord.Text = "";
                labelTip.Text = m_DataBase.Names[136];

                // After a credit, pedalling or settings session, fresh definitions are requested.
                // The figures show a placeholder until the resulting database event makes the tick
                // call updateTextStatus. A homework session skips this step.
                if (m_MinimizeType == MinimizeType.MINIMIZE_CREDIT ||
                    m_MinimizeType == MinimizeType.MINIMIZE_PADDLING ||
                    m_MinimizeType == MinimizeType.MINIMIZE_SETTING)
                {
                    m_sqlClient.requestDefinitionsUpdate();
                    NumOfCredit.Text = "Proc...";
                    leftOverTime.Text = "Proc...";
                }

                m_MinimizeType = MinimizeType.MINIMIZE_UNDEF;
                CreditClock.Enabled = false;
                m_WindowHandler.Maximize(this, true);
                m_DataBase.ScreenMaxSize = true;
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// Hides the main screen for a session of the given type. m_MinimizeType is set first, so
        /// the tick charges the right kind of time from its next run. Passing false for showToolTip
        /// skips the tray balloon.
        /// </summary>
        public void MinimizeMainScreen(MinimizeType minimizeType, bool showToolTip = true)
        {
            try
            {
                m_MinimizeType = minimizeType;

                m_AdminSettingReq = false;
                // Only a credit session requests fresh definitions on the way down. Pedalling and
                // settings sessions request them only on the way back up, in MaximizeMainScreen.
                if (m_MinimizeType == MinimizeType.MINIMIZE_CREDIT)
                {
                    m_sqlClient.requestDefinitionsUpdate();
                }
                m_WindowHandler.Minimize(this);
                m_DataBase.ScreenMaxSize = false;


                if (showToolTip)
                {
                    notifyIcon1.ShowBalloonTip(3000, m_DataBase.Names[41], m_DataBase.Names[42], ToolTipIcon.Info);
                }
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /*
          start the timer every 1000 mSec
         */
        private void timer1_Tick(object sender, EventArgs e)
        {

            // Runs once a second and does nothing until DataBase.Init has succeeded.
            if (m_databaseLoaded == false)
            {
                return;
            }
            //handel the label of the licens
            DataBase.LicenseType lic = m_DataBase.getLicenseType();
            try
            {

                // Calendar rollover runs first, so the limits and figures below use the new
                // period.
                m_DataBase.handleNewDay();
                m_DataBase.handleNewWeek();
                m_DataBase.handleNewMonth();

                m_DataBase.setNewDayUserlimits(m_SelectedIndex, false);

                if (lic != DataBase.LicenseType.eNotSetLic)
                {
                    // The title is written only when it differs, so the box is not repainted every
                    // second.
                    if (m_groupBox.Text != m_OriginalTitle + m_DataBase.getLiceTitle(lic))
                    {
                        m_groupBox.Text = m_OriginalTitle + m_DataBase.getLiceTitle(lic);
                    }
                }
                else if (m_groupBox.Text != m_OriginalTitle)
                {
                    m_groupBox.Text = m_OriginalTitle;
                }

                // A power-off event takes priority over everything else in this tick.
                if (m_HandlePowerOff)
                {
                    MaximizeMainScreen();
                    m_HandlePowerOff = false;
                    return;
                }

                if (m_DataBase.showMailsendNotification)
                {
                    labelUpdate.Text = m_DataBase.Names[164];

                    m_DataBase.showMailsendNotification = false;
                }

                m_DataBase.getTimePastFromMinimize();
                // The user-update notice stays while the database reports an update. Once the
                // update ends, the label is cleared only if it still holds that notice, so any
                // other message there is kept.
                if (m_DataBase.isUserUpdated())
                {
                    labelUpdate.Text = m_DataBase.Names[150];
                }
                else
                {
                    if (labelUpdate.Text == m_DataBase.Names[150])
                    {
                        labelUpdate.Text = "";
                    }
                }
                // doExit closes and kills the process, so nothing after it runs in practice.
                if (m_CloseApp)
                {
                    doExit();
                }

                // Pedalling is polled every tick, whether the screen is minimized or not.
                HandlePaddling();

                if (definitonsUpdated == true)
                {
                    definitonsUpdated = false;

                    updateTextStatus();
                }

                if (m_online == false)
                {
                    m_online = true;
                }

                // Minimized: the running session is counted down. The else branch below keeps the
                // maximized screen on top instead.
                if (m_DataBase.ScreenMaxSize == false)
                {
                    // Outside the day's allowed hours during a non-homework session, the warning
                    // and both sounds repeat on every tick for as long as this holds.
                    if (m_DataBase.UserInDayTimeLimits(m_SelectedIndex) == false && m_MinimizeType != MinimizeType.MINIMIZE_HOMEORK)
                    {
                        showMsg(m_DataBase.Names[40], m_DataBase.Names[28], 5000);
                        m_NotificationTime = DateTime.Now.ToBinary();
                        SoundPlayer sp = new SoundPlayer(m_DataBase.getFullPathName() + "TimesUp.wav");
                        sp.Play();
                        sp = new SoundPlayer(m_DataBase.getFullPathName() + "10Sec.wav");
                        sp.Play();
                    }

                    // Set by the background clock check. Sessions of users other than index 0 are
                    // ended before the notice is shown.
                    if (ClockNeedTune)
                    {
                        ClockNeedTune = false;
                        if (m_SelectedIndex > 0)
                        {
                            MaximizeMainScreen();
                        }

                        MessageBox.Show("The windows clock need to be tune");
                    }

                    // The clock is recomputed only for a credit session; for other session types
                    // the request is dropped.
                    if (ResetTimerInterval)
                    {
                        ResetTimerInterval = false;
                        if (m_MinimizeType == MinimizeType.MINIMIZE_CREDIT)
                        {
                            resetTheClockInterval();
                        }
                    }

                    if (updateMinimize)
                    {
                        updateMinimize = false;
                    }

                    if (m_MinimizeType == MinimizeType.MINIMIZE_CREDIT)
                    {
                        long currTime = DateTime.Now.ToBinary();
                        // Elapsed time since the last charge. ToBinary differences are in 100 ns
                        // ticks, so dividing by 10000 gives milliseconds; for example, 10,000,000
                        // ticks becomes 1000 ms. m_lastUpdateTime then moves to now, so each
                        // interval is charged once.
                        uint pastTime = (uint)((currTime - m_lastUpdateTime) / (10000));
                        m_lastUpdateTime = DateTime.Now.ToBinary();
                        m_DataBase.updataUsageTime((uint)m_SelectedIndex, (int)pastTime);

                    }
                    else if (m_MinimizeType == MinimizeType.MINIMIZE_PADDLING)
                    {
                        long currTime = DateTime.Now.ToBinary();
                        uint pastTime = (uint)((currTime - m_PedalingMinimizeTime) / (10000));
                        m_PedalingMinimizeTime = DateTime.Now.ToBinary();
                        m_DataBase.updataPedalingTime((uint)m_SelectedIndex, (int)pastTime);
                    }



                    int totalTime = 0;

                    // Remaining homework time is the coupon value minus the time since minimizing.
                    // Other sessions use the user's total time.
                    if (m_MinimizeType == MinimizeType.MINIMIZE_HOMEORK)
                    {
                        totalTime = (int)(m_DataBase.getcupponValue() - (long)m_DataBase.getTimePastFromMinimize());
                    }
                    else
                    {
                        totalTime = m_DataBase.getUserTotalTime((uint)m_SelectedIndex);
                    }
                    // Splits the milliseconds into minutes and seconds. For example, 125,000 ms
                    // gives 2 minutes and 5 seconds.
                    int minutesLeft = totalTime / 60000;
                    int secondLeft = (totalTime - (minutesLeft * 60000)) / 1000;

                    // NotifyIcon.Text allows at most 63 characters, so a longer text (a long user
                    // name or translation) is cut to that length.
                    string trayText = "PelneTra" + m_DataBase.Names[122] + m_DataBase.getUserName((uint)m_SelectedIndex);
                    trayText += "," + m_DataBase.Names[74] + ":" + minutesLeft.ToString() + "::" + secondLeft.ToString();
                    trayText += "," + m_DataBase.Names[73] + ":" + m_DataBase.getUserCredit((uint)m_SelectedIndex).ToString();
                    notifyIcon1.Text = trayText.Length > 63 ? trayText.Substring(0, 63) : trayText;

                }
                else if (!m_DataBase.SettingActive && !m_DataBase.DebugMode && !m_disableOnTop)
                {
                    // Maximized, and not in settings, debug mode or an open list: the window is
                    // re-asserted each second, and WindowHandler is told whether the form is
                    // already under the cursor.
                    if (isTopLevelWindow())
                    {
                        m_WindowHandler.Maximize(this, false);
                    }
                    else
                    {
                        m_WindowHandler.Maximize(this, true);
                    }
                }

            }
            catch (Exception error)
            {
                // Any exception stops the one-second cycle before the critical handler is called,
                // so a failing tick does not repeat every second.
                CycleClock.Stop();
                string ErrorMsg = error.ToString();
                m_DataBase.handleCriticalException(ErrorMsg);
            }
        }
        /// <summary>
        /// Refreshes the credit, remaining time and progress bar for the selected user. Time shows
        /// as minutes::seconds without padding, and under 5 seconds the seconds read 0. For
        /// example, 63,000 ms shows 1::0 and 68,000 ms shows 1::8.
        /// </summary>
        private void updateTextStatus()
        {
            try
            {
                int totalTime = m_DataBase.getUserTotalTime((uint)m_SelectedIndex);

                int minutesLeft = totalTime / 60000;
                int secondLeft = (totalTime - (minutesLeft * 60000)) / 1000;

                if (secondLeft < 5)
                {
                    secondLeft = 0;
                }
                NumOfCredit.Text = m_DataBase.getUserCredit((uint)m_SelectedIndex).ToString();
                leftOverTime.Text = minutesLeft.ToString() + "::" + secondLeft.ToString();
                TimeProgressBar.Value = (int)m_DataBase.getCupponnGainPrecentage((uint)m_SelectedIndex);
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        private void groupBox1_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Moves the box by the drag distance on release. Pressed at (10,10) and released
                // at (60,30), it moves by (50,20). The box does not follow the mouse while
                // dragging.
                m_groupBox.Location = new System.Drawing.Point(e.X - p.X + m_groupBox.Location.X, e.Y - p.Y + m_groupBox.Location.Y);
            }
            catch (Exception error)
            {

                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }
        private void groupBox1_MouseDown(object sender, MouseEventArgs e)
        {
            p.X = e.X;
            p.Y = e.Y;
        }

        /// <summary>
        /// Sets CreditClock to fire at the first warning point of the selected user's potential
        /// time. Negative time counts as 0, which ends the session at once.
        /// </summary>
        private void resetTheClockInterval()
        {
            int internalInterval = m_DataBase.getUserPotetialTime((uint)m_SelectedIndex);

            int alramClockInterval = internalInterval;
            if (alramClockInterval < 0)
            {
                alramClockInterval = 0;
            }

            if (alramClockInterval == 0)
            {
                MaximizeMainScreen();

            }
            else
            {
                // initNotification picks the lead and the stage, and the clock fires lead ms
                // before the end. For 1,200,000 ms the lead is 300,000, so the first tick comes
                // after 900,000 ms at the five-minute stage. For 3,000 ms the lead is 0, and the
                // tick at 3,000 ms ends the session.
                int notifyInterval = initNotification((uint)alramClockInterval);

                if (alramClockInterval - notifyInterval > 0)
                {
                    CreditClock.Interval = (alramClockInterval - notifyInterval);
                }
                else
                {
                    CreditClock.Interval = notifyInterval;
                }

                m_DataBase.saveMinimizeTime(alramClockInterval);
                CreditClock.Enabled = true;
            }
        }

        /// <summary>
        /// Starts a credit session: the password is checked first, then eligibility.
        /// </summary>
        private void UseCupponButt_Click()
        {

            try
            {
                if (!CheckPassword())
                {
                    showMsg("!!!", m_DataBase.Names[25], 2_000);
                }
                else if (CheckIfCanUseComputer())
                {
                    UserPassWord.Text = "";
                    // The clock is set before minimizing, and m_lastUpdateTime is taken after it,
                    // so the first tick charges only time from this point on.
                    resetTheClockInterval();
                    MinimizeMainScreen(MinimizeType.MINIMIZE_CREDIT);
                    m_lastUpdateTime = DateTime.Now.ToBinary();
                    CreditClock.Enabled = true;
                }
                // Re-runs the check against the box's current text to refresh labelTip after the
                // outcome above.
                CheckPassword();
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// Returns the lead in ms for the first warning and sets noteStage to match. The
        /// comparisons are strict, so exactly 300,000 ms gives the one-minute lead of 60,000, and
        /// 5,000 or less gives 0 and END.
        /// </summary>
        private int initNotification(uint useTime)
        {
            int nextTime = 0;

            try
            {
                if (useTime > 300_000)
                {
                    nextTime = 300_000;
                    noteStage = NotificationStage.NOTICE_FIVE_MINUTE;
                }
                else if (useTime > 60_000)
                {
                    nextTime = 60_000;
                    noteStage = NotificationStage.NOTICE_MINUTE;
                }
                else if (useTime > 10_000)
                {
                    nextTime = 10_000;
                    noteStage = NotificationStage.NOTICE_10_SEC;
                }
                else if (useTime > 5_000)
                {
                    nextTime = 5_000;
                    noteStage = NotificationStage.NOTICE_5_SEC;
                }
                else
                {
                    nextTime = 0;
                    noteStage = NotificationStage.NOTICE_END;
                }
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }

            return nextTime;
        }

        /// <summary>
        /// Rebuilds the user list from DataBase while keeping the current selection. The index is
        /// read before Items.Clear because clearing resets SelectedIndex to -1.
        /// </summary>
        private void resetCombobox()
        {
            try
            {
                if (UserCombo.SelectedIndex < 0)
                {
                    UserCombo.SelectedIndex = 0;
                    m_SelectedIndex = 0;
                }
                else
                {
                    m_SelectedIndex = UserCombo.SelectedIndex;
                }

                UserCombo.Items.Clear();
                if (m_DataBase.getNumUsers() > 0)
                {
                    for (uint i = 0; i < m_DataBase.getNumUsers(); i++)
                    {
                        UserCombo.Items.Add(m_DataBase.getUserName(i));
                    }
                }
                else
                {
                    // With no users stored, a single Admin entry keeps index 0 selectable.
                    UserCombo.Items.Add("Admin");
                }

                // If the new list is shorter than the old index, this throws, and the catch shows
                // and logs it.
                UserCombo.SelectedIndex = m_SelectedIndex;
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// Decides whether the selected user may start a credit session: the user must be inside
        /// the day's hours and have either potential time or credit left. The clock check runs on
        /// its own thread and only raises ClockNeedTune later, so it never changes this result.
        /// </summary>
        private bool CheckIfCanUseComputer()
        {
            bool retVal = true;

            try
            {
                if (m_DataBase.checkTimeValidity())
                {
                    Thread tTime = new Thread(checkTimeTask);
                    tTime.Start();
                }

                labelTip.Text = m_DataBase.Names[137];

                long milliseconds = DateTime.Now.ToBinary();

                if (!m_DataBase.UserInDayTimeLimits(m_SelectedIndex))
                {
                    showMsg("!!!!!!", m_DataBase.Names[28], 5000);
                    SoundPlayer sp = new SoundPlayer(m_DataBase.getFullPathName() + "TimesUp.wav");
                    sp.Play();
                    retVal = false;
                }
                else if (m_DataBase.getUserPotetialTime((uint)m_SelectedIndex) > 0)
                {
                    retVal = true;
                }
                else if (m_DataBase.getUserCredit((uint)m_SelectedIndex) > 0)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                    showMsg("!!!!!!", m_DataBase.Names[27], 5000);
                }

            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                retVal = false;
                m_DataBase.handleException(error.ToString());
            }
            return retVal;
        }

        private void update_Click(object sender, EventArgs e)
        {
            try
            {
                m_DataBase.setNewDayUserlimits(m_SelectedIndex, false);
                m_sqlClient.requestDefinitionsUpdate();
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// Fires at each warning point of a running session. Each tick plays its stage's sound on a
        /// worker thread and sets the next interval. The four steps after the five-minute point add
        /// up to 240 + 50 + 5 + 5 = 300 seconds.
        /// </summary>
        private void CreditClock_Tick(object sender, EventArgs e)
        {
            // Captured before the switch advances noteStage, so the sound matches the warning that
            // has just fallen due.
            NotificationStage stage = noteStage;

            try
            {
                // This is a guard against a tick that fires while more than five minutes remain.
                // It only logs and returns, so the timer keeps its current interval and fires
                // again. A homework session is timed from the coupon value, not the user's time.
                // timer1_Tick charges the session once a second, so the time since its last
                // charge (m_lastUpdateTime) is taken off here as well. The timers are not exact
                // to the millisecond (under Mono this tick comes some 10 ms early) and the clock
                // starts before the charging does, so a tick within a second of the five-minute
                // point is on time.
                if (m_MinimizeType != MinimizeType.MINIMIZE_HOMEORK && m_DataBase.getUserPotetialTime((uint)m_SelectedIndex) - (DateTime.Now.ToBinary() - m_lastUpdateTime) / 10000 > 300_000 + 1_000)
                {
                    m_DataBase.handleException("Notification of end time was received to early !!, interval = " + CreditClock.Interval.ToString() + '\n');
                    return;
                }

                // doBeep sleeps between sounds, so it runs on its own thread to keep the UI
                // responsive.
                Thread soundThread = new Thread(new ParameterizedThreadStart(doBeep));
                soundThread.Start(stage);

                switch (noteStage)
                {
                    case NotificationStage.NOTICE_FIVE_MINUTE:
                        CreditClock.Interval = 240_000;
                        noteStage = NotificationStage.NOTICE_MINUTE;
                        break;

                    case NotificationStage.NOTICE_MINUTE:
                        CreditClock.Interval = 50_000;
                        noteStage = NotificationStage.NOTICE_10_SEC;
                        break;

                    case NotificationStage.NOTICE_10_SEC:
                        CreditClock.Interval = 5_000;
                        noteStage = NotificationStage.NOTICE_5_SEC;
                        break;

                    case NotificationStage.NOTICE_5_SEC:
                        CreditClock.Interval = 5_000;
                        noteStage = NotificationStage.NOTICE_END;
                        break;

                    case NotificationStage.NOTICE_END:
                        // END: the screen comes back and the clock stops.
                        MaximizeMainScreen();
                        CreditClock.Enabled = false;
                        break;

                }
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// Applies a user picked from the list. Index 0 shows the admin label. If DataBase refuses
        /// the user, the selection falls back to index 0.
        /// </summary>
        private void UserCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                m_ComboChanged = false;
                UserPassWord.Text = "";
                if (UserCombo.SelectedIndex < 0)
                {
                    UserCombo.SelectedIndex = 0;
                }
                m_SelectedIndex = UserCombo.SelectedIndex;
                if (m_SelectedIndex == 0)
                {
                    labelAdmin.Text = m_DataBase.Names[1];
                }
                else
                {
                    labelAdmin.Text = m_DataBase.Names[165];
                }
                if (!m_DataBase.setCurrentUser(m_SelectedIndex))
                {
                    MessageBox.Show(m_DataBase.Names[139], m_DataBase.Names[140], MessageBoxButtons.OK);
                    UserCombo.SelectedIndex = 0;
                    m_SelectedIndex = 0;
                }

                // Rebuilds the list so changed names show, then refreshes the figures for the new
                // index.
                resetCombobox();
                updateTextStatus();

            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// Opens the settings window over everything and minimizes the main screen. SettingActive
        /// stops the tick from forcing the main form back on top while settings are open.
        /// </summary>
        private void dispalySettingWin()
        {
            m_AdminSettingReq = false;
            UserPassWord.Text = "";
            m_DataBase.SettingActive = true;
            m_settingForm.Show();
            m_settingForm.TopMost = true;
            m_settingForm.Focus();
            MinimizeMainScreen(MinimizeType.MINIMIZE_SETTING);

        }

        /// <summary>
        /// Only the user at index 0 may open settings, and only with the right password. A wrong
        /// password sets m_AdminSettingReq, so pressing Enter in the password box tries Settings
        /// again.
        /// </summary>
        private void SettingButt_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_SelectedIndex == 0)
                {
                    if (CheckPassword())
                    {
                        dispalySettingWin();
                    }
                    else
                    {
                        m_AdminSettingReq = true;
                        labelTip.Text = m_DataBase.Names[24];
                    }
                }
                else
                {
                    labelTip.Text = m_DataBase.Names[138];
                }
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                m_DataBase.saveToFile();
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// The tray icon is hidden and disposed before the process is killed, so it does not stay
        /// in the tray afterwards.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                notifyIcon1.Visible = false;
                notifyIcon1.Dispose();
                notifyIcon1 = null;
                m_DataBase.saveToFile();
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        /// <summary>
        /// One-shot: hides the overlay and stops, so each showMsg shows its message once.
        /// </summary>
        private void timerMsg_Tick(object sender, EventArgs e)
        {
            timerMsg.Enabled = false;
            m_groupBoxMsg.Visible = false;
        }

        private void groupBoxMsg_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Homework path: after a correct password, a one-time code is mailed and the code entry is
        /// shown for 600,000 ms, which is ten minutes. msgYesBut_Click starts the session when the
        /// typed code matches.
        /// </summary>
        private void makeHomworkBut_Click()
        {
            if (!CheckPassword())
            {
                showMsg("!!!", m_DataBase.Names[25], 3_000);
            }

            else
            {
                byte[] rnd = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(rnd);
                }
                // The code runs from 1 to 99: a random 32-bit value mod 99, plus 1. For example,
                // 250 % 99 = 52, giving 53.
                int val = (int)(BitConverter.ToUInt32(rnd, 0) % 99) + 1;
                m_DataBase.m_conformationCode = val.ToString();

                // The name stored for user 0 is used as the mail recipient.
                string toAdrr = m_DataBase.getUserName(0);
                string body = m_DataBase.Names[34] + toAdrr + ",";
                body += m_DataBase.getUserName((uint)m_SelectedIndex) + ",";
                body += m_DataBase.Names[38] + ", code -  " + m_DataBase.m_conformationCode;

                m_sqlClient.sendMail(m_DataBase.getSystemEmail(), toAdrr, m_DataBase.Names[37], body, null);
                showMsg(m_DataBase.Names[36], m_DataBase.Names[39], 600_000, true, true);
            }
        }

        private void msgYesBut_Click(object sender, EventArgs e)
        {
            try
            {
                // A wrong code clears the box but keeps the same code, so the user can try again
                // until the overlay times out.
                if (KeyTextBox.Text != m_DataBase.m_conformationCode)
                {
                    showMsg(m_DataBase.Names[117], m_DataBase.Names[118], 3000);
                    KeyTextBox.Text = "";
                    return;
                }

                KeyTextBox.Text = "";
                UserPassWord.Text = "";
                MinimizeMainScreen(MinimizeType.MINIMIZE_HOMEORK);
                // The same scheme as resetTheClockInterval, but timed from the coupon value. For
                // 1,800,000 ms the clock first fires after 1,500,000 ms.
                CreditClock.Interval = m_DataBase.getcupponValue() - initNotification((uint)m_DataBase.getcupponValue());
                CreditClock.Enabled = true;
                m_groupBoxMsg.Visible = false;
            }
            catch (Exception error)
            {
                string ErrorMsg = error.ToString();
                MessageBox.Show(ErrorMsg, "!!!");
                m_DataBase.handleException(error.ToString());
            }
        }

        private void msgNobut_Click(object sender, EventArgs e)
        {
            m_groupBoxMsg.Visible = false;
            UserPassWord.Text = "";
        }

        private void UserCombo_MouseUp(object sender, MouseEventArgs e)
        {
            // A click on the list sets m_ComboChanged, so isTopLevelWindow keeps reporting this
            // form as top for a few more ticks; the names are also refreshed.
            m_ComboChanged = true;
            resetCombobox();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            MaximizeMainScreen();
        }

        private void m_groupBox_Enter(object sender, EventArgs e)
        {

        }

        private void UserPassWord_TextChanged(object sender, EventArgs e)
        {
            // Gives live feedback while the password is typed; CheckPassword writes the tip.
            labelTip.Text = m_DataBase.Names[136];
            if (CheckPassword())
            {
                if (m_SelectedIndex == 0)
                {
                    labelTip.Text = m_DataBase.Names[135];
                }
            }
        }

        private void radioButtonHomeWork_Click(object sender, EventArgs e)
        {
            if (radioButtonHomeWork.Checked == true)
            {
                radioButtonForFun.Checked = false;
            }
        }

        private void radioButtonForFun_Click(object sender, EventArgs e)
        {
            if (radioButtonForFun.Checked == true)
            {
                radioButtonHomeWork.Checked = false;
            }
        }

        private void UserPassWord_MouseHover(object sender, EventArgs e)
        {
            UserPassWord_TextChanged(sender, e);
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            UseTheComputer();
        }
        /// <summary>
        /// Fetches the current time from the NIST web time service. The reply's time attribute
        /// holds microseconds since 1970; it is divided by 1000 to get milliseconds and converted
        /// from UTC to local time. Returns DateTime.MinValue on a non-OK status, while network and
        /// parse errors are thrown to the caller.
        /// </summary>
        public static DateTime GetNistTime()
        {
            DateTime dateTime = DateTime.MinValue;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://nist.time.gov/actualtime.cgi?lzbc=siqm9b");
            request.Method = "GET";
            request.Accept = "text/html, application/xhtml+xml, */*";
            request.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Trident/6.0)";
            request.ContentType = "application/x-www-form-urlencoded";
            // No caching, so each call reads a fresh time.
            request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Disposing the response closes this stream too.
                StreamReader stream = new StreamReader(response.GetResponseStream());
                string html = stream.ReadToEnd();//<timestamp time="1395772696469995" delay="1395772696469995"/>
                // Takes the text after time=" up to the next quote. No match gives an empty
                // string, which Convert.ToInt64 rejects with a FormatException.
                string time = Regex.Match(html, @"(?<=\btime="")[^""]*").Value;
                // For example, time="2500000" gives 2500 ms.
                double milliseconds = Convert.ToInt64(time) / 1000.0;
                // The epoch DateTime has an unspecified kind, which ToLocalTime treats as UTC.
                dateTime = new DateTime(1970, 1, 1).AddMilliseconds(milliseconds).ToLocalTime();
            }
            return dateTime;
        }

        /// <summary>
        /// Worker thread body: a difference of more than 30 minutes raises ClockNeedTune. Any
        /// error, such as no network, is swallowed, so the check simply reports nothing.
        /// </summary>
        private void checkTimeTask()
        {
            try
            {
                if (checkTime(GetNistTime()))
                {
                    ClockNeedTune = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Compares only the hour and minute of the local clock with the given time, ignoring the
        /// date. Returns true when they differ by more than 30 minutes; for example, 14:00 against
        /// 13:20 is 840 - 800 = 40, so it returns true.
        /// </summary>
        private static bool checkTime(DateTime dateTime)
        {
            bool retVal = false;

            int currTime;
            int timeToCheck;
            int deltaTime;
            currTime = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            timeToCheck = dateTime.Hour * 60 + dateTime.Minute;
            deltaTime = currTime - timeToCheck;
            // Across midnight 00:10 against 23:50 is 20 minutes, not almost a day.
            if (deltaTime > 720) deltaTime -= 1440;
            if (deltaTime < -720) deltaTime += 1440;
            if ((deltaTime > 30) || (deltaTime < -30))
            {
                retVal = true;
            }

            return retVal;
        }

        private void UserPassWord_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter in the password box repeats the last intent: Settings after a failed admin
                // attempt, otherwise a session start.
                if (m_AdminSettingReq)
                {
                    SettingButt_Click(sender, e);
                }
                else
                {
                    UseTheComputer();
                }
            }
        }

        /// <summary>
        /// While the list is open, the tick's on-top handling is paused; DropDownClosed resumes it.
        /// </summary>
        private void UserCombo_DropDown(object sender, EventArgs e)
        {
            m_disableOnTop = true;

        }

        private void UserCombo_DropDownClosed(object sender, EventArgs e)
        {
            m_disableOnTop = false;
        }

        /// <summary>
        /// Runs on a worker thread started by CreditClock_Tick. SoundPlayer.Play returns at once,
        /// so the five-second sleep lets the clip play before the beeps. The five-minute stage
        /// gives five 500 ms beeps at 1000 Hz with 250 ms gaps; the one-minute stage gives one
        /// beep.
        /// </summary>
        private void doBeep(object noteStage)
        {
            NotificationStage stage = (NotificationStage)noteStage;
            SoundPlayer sp;

            switch (stage)
            {
                case NotificationStage.NOTICE_FIVE_MINUTE:
                    sp = new SoundPlayer(m_DataBase.getFullPathName() + "5Min.wav");
                    sp.Play();
                    Thread.Sleep(5000);

                    for (int i = 0; i < 5; i++)
                    {
                        Console.Beep(1000, 500);
                        Thread.Sleep(250);
                    }

                    break;

                case NotificationStage.NOTICE_MINUTE:
                    sp = new SoundPlayer(m_DataBase.getFullPathName() + "1Min.wav");
                    sp.Play();
                    Thread.Sleep(5000);
                    for (int i = 0; i < 1; i++)
                    {
                        Console.Beep(1000, 500);
                        Thread.Sleep(250);
                    }
                    break;

                case NotificationStage.NOTICE_10_SEC:
                    sp = new SoundPlayer(m_DataBase.getFullPathName() + "10Sec.wav");
                    sp.Play();
                    break;

                case NotificationStage.NOTICE_5_SEC:
                    sp = new SoundPlayer(m_DataBase.getFullPathName() + "5Sec.wav");
                    sp.Play();
                    break;

                // END plays nothing, because the screen is coming back at that point.
                case NotificationStage.NOTICE_END:
                    break;
            }
        }

        private void timerOnlineTest_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Worker thread body that searches for the configured serial or Bluetooth device and
        /// writes the result through SetHwOkRadioButton. For other types it only clears
        /// m_hwIsTesting.
        /// </summary>
        private void testHw()
        {
            if (m_hwIsTesting)
            {
                return;
            }

            m_hwIsTesting = true;
            
            DataBase.HwType hwType = m_DataBase.getHwType();
            try
            {
                if (hwType == DataBase.HwType.eSerial)
                {
                    // The link's state is cleared before the search, so isHwOk afterwards reports
                    // only what this search found.
                    m_DataBase.setHwState(false, DataBase.HwType.eSerial);
                    m_ArduinoReader.findArduinoPort();
                    if (m_DataBase.isHwOk(DataBase.HwType.eSerial))
                    {
                        SetHwOkRadioButton(m_DataBase.Names[147]);
                    }
                    else
                    {
                        SetHwOkRadioButton(m_DataBase.Names[148]);
                    }
                }
                else if (hwType == DataBase.HwType.eBlueTooth)
                {
                    m_DataBase.setHwState(false, DataBase.HwType.eBlueTooth);
                    m_BluetoothHandle.FindBluetooth();
                    if (m_DataBase.isHwOk(DataBase.HwType.eBlueTooth))
                    {
                        SetHwOkRadioButton(m_DataBase.Names[147]);
                    }
                    else
                    {
                        SetHwOkRadioButton(m_DataBase.Names[148]);
                    }
                    
                }

                m_hwIsTesting = false;
            }
            catch(Exception err)
            {
                m_hwIsTesting = false;
                m_DataBase.handleException(err.ToString());
                SetHwOkRadioButton(m_DataBase.Names[148]);
            }
        }

        private delegate void SetHwCallback(string text);

        /// <summary>
        /// Writes labelUpdate from any thread. On a worker thread it re-invokes itself on the UI
        /// thread and waits for that call to finish.
        /// </summary>
        private void SetHwOkRadioButton(string text)
        {
            if (this.labelTip.InvokeRequired)
            {
                SetHwCallback d = new SetHwCallback(SetHwOkRadioButton);
                this.Invoke(d, new object[] { text });
            }
            else
            {
                this.labelUpdate.Text = text;
            }
        }
        /// <summary>
        /// Shows the testing notice and starts the test. The loopback link is tested synchronously
        /// on the UI thread, while serial and Bluetooth searches run on a new thread so the form
        /// keeps responding.
        /// </summary>
        private void buttonTestHw_Click()
        {
            SetHwOkRadioButton(m_DataBase.Names[149]);
            if (DataBase.HwType.eloopBk == m_DataBase.getHwType())
            {
                m_DataBase.setHwState(false, DataBase.HwType.eloopBk);
                m_ComPortSelect.initConnection();
                SetHwOkRadioButton(m_DataBase.Names[m_DataBase.isHwOk(DataBase.HwType.eloopBk) ? 147 : 148]);
            }
            else
            { 
                Thread tHw = new Thread(testHw);
                tHw.Start();
            }
        }

        private void buttonTestHw_Click(object sender, EventArgs e)
        {
            buttonTestHw_Click();
        }

    }
}
