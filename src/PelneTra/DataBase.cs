using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace PelneTra
{
    public class DataBase
    {
        public enum HwType { eBlueTooth, eSerial, eloopBk };
        public enum ComRequest { eUpdateRequest, eUserUpdate, eUserLogOff, eAckRequest, eAckResponse };
        public enum LicenseType { eNotSetLic = -1, eInvalidLic = 0, ePcOnlyLice = 10, eFullLice = 20 };
        public enum reportTyp { eDaily, eWeekly, eMonthly, eNoRep };
        public enum systemState { eLoad, eDefUpdate, eUserUpdate, eInternalUpdate };

        public struct t_slaveUpdateStruct
        {
            public ComRequest msgId;
            public int userId;
            public int Credit;
            public double CurrPadlingTime;
            public uint LeftOverTime;
            public uint CupponTime;
            public uint RequestNumber;
        }

        public event EventHandler DatabaseEvent;
        public event EventHandler KeyboardEvent;

        private string _File;
        public bool DebugMode;
        public bool LimitMode;
        public bool SettingActive;
        public bool showMailsendNotification;
        public CsqlClient m_sqlClientRef;
        public CRegistrationForm m_RegistrationFormRef;
        private object thisLock = new object();
        public static int m_CurrVersion = 72;
        public static int m_databaseVersion = 21;
        private static long m_lastUpdateTime = DateTime.Now.ToBinary();

        /// <summary>
        /// Per-user state. Time balances (LeftOverTime, CupponTime) are in milliseconds. Credit
        /// counts whole unspent coupons.
        /// </summary>
        public class t_UserData
        {
            public int Credit;
            public uint UpdateCounter;
            public uint CurrPadlingCnt;
            public int CupponTime;              // Time accumulated by cupons
            public int LeftOverTime;
            public long logInTime;
            public struct t_dailyData
            {
                public int MinPerDay;
                public int[] StrtHr, StrtMin;
                public int[] EndHr, EndMin;
                public int updateCount;
            }
            public struct dailiyLimits
            {
                public SelectionTable.TimeSelect.dayLimits[] limits;
            }
            public SelectionTable.TimeSelect.dayLimits[] dailyData;

            /// <summary>
            /// Shallow copy: dailyData, the report arrays and the per-day hour arrays stay shared
            /// with the original.
            /// </summary>
            public t_UserData copyUser()
            {
                return (t_UserData)this.MemberwiseClone();
            }
            public int m_UpdateDay = DateTime.Today.Day;
            public int minimumPedalingSpeed = 10;
            public int NumOfPedalingPerCupon = 1200 ;
            public string Name = "Name";
            public string Email = "Email";
            public string Password = "Password";
            public bool IsSync = true;
            public int dailyLimitsUpdateDay = DateTime.Today.Day;
            /// <summary>
            /// Indexed by day of month, 1..31. Slot 0 is not reported.
            /// </summary>
            public int[] dailyUsageReport = new int[32];
            public int[] dailyPedalingReport = new int[32];
            /// <summary>
            /// Three time windows per weekday. Loading and saving always touch all three, so each
            /// array must keep length 3.
            /// </summary>
            public t_UserData()
            {
                dailyData = new SelectionTable.TimeSelect.dayLimits[7];
                for (int i = 0; i < dailyData.Length; i++)
                {
                    dailyData[i].StrtHr = new int[3];
                    dailyData[i].StrtMin = new int[3];
                    dailyData[i].EndHr = new int[3];
                    dailyData[i].EndMin = new int[3];
                }

            }
            /// <summary>
            /// new int[3] already holds zeros, so the explicit resets repeat the defaults for
            /// window 0.
            /// </summary>
            public t_UserData(string name, string passWord, string email)
            {
                Credit = 0;
                CurrPadlingCnt = 0;
                LeftOverTime = 0;
                CupponTime = 0;
                Name = name;
                Password = passWord;
                Email = email;

                dailyData = new SelectionTable.TimeSelect.dayLimits[7];
                for (int i = 0; i < dailyData.Length; i++)
                {
                    dailyData[i].StrtHr = new int[3];
                    dailyData[i].StrtMin = new int[3];
                    dailyData[i].EndHr = new int[3];
                    dailyData[i].EndMin = new int[3];

                    dailyData[i].MinPerDay = 0;
                    dailyData[i].StrtHr[0] = 0;
                    dailyData[i].StrtMin[0] = 0;
                    dailyData[i].EndHr[0] = 0;
                }

            }
        }
        public enum LangEnum { eHebrew, eEnglish, eNotSelected, eChines };

        /// <summary>
        /// Everything here except m_hwOk-style runtime flags and the language fallback is persisted
        /// by saveToFile.
        /// </summary>
        public class t_GlobalData
        {
            public int NumOfCup = 0;
            public int m_Counter = 0;
            public int currentUser = 0;
            public bool m_hwOk = false;
            public bool hwBtValid = false;
            public bool hwSerialValid= false;
            public bool hwLoopBkValid = false;
            public int NumUsers = 0;
            /// <summary>
            /// UserData, updatedUserData and SyncUserData are parallel by user index: live values,
            /// values staged from the server, and values at the last sync. Up to 100 entries.
            /// </summary>
            public t_UserData[] UserData = new t_UserData[100];
            public t_UserData[] updatedUserData = new t_UserData[100];
            public t_UserData[] SyncUserData = new t_UserData[100];
            public int databaseVersion = 0;
            public UInt32 UpdateNumber = 0;
            public UInt32 PaddelCntPerCuppon = 600;
            public double baseSpeed = 100;
            public bool spareBool = true;
            public int[] CupArray;
            public DateTime installDay;
            public string m_SystemMail = "system@mail.example";
            public string m_License = "XXXX-XXXX-XXXX-XXXX";
            public string m_server = "server.example";
            public reportTyp m_repType = reportTyp.eWeekly;
            public int m_LicenseType = (int)LicenseType.eNotSetLic;
            public int m_PrevDay = DateTime.Now.Day;
            /// <summary>
            /// Must use the same DayOfYear / 7 bucket as handleNewWeek.
            /// </summary>
            public int m_PrevWeek = DateTime.Now.DayOfYear / 7;
            public int m_PrevMonth = DateTime.Now.Month;

            public string HwPortName = "";
            public HwType HwType = HwType.eSerial;
            public UInt32 cupponValue = 15000;
            public LangEnum eLang = LangEnum.eNotSelected;
            public bool m_online = true;
            public bool m_checkTimeValidity = true;
        }
        public t_GlobalData m_GlobalData = new t_GlobalData();
        public bool ScreenMaxSize = true;
        public string[] Names = new string[200];
        public string m_conformationCode = "";
        public int m_UpdateDay = -5;
        public DataBase()
        {
        }

        public DataBase(LangEnum Lang)
        {
            m_GlobalData.eLang = Lang;
            initNames();
        }
        /// <summary>
        /// Shares the given object rather than copying it.
        /// </summary>
        public DataBase(t_GlobalData globData)
        {
            m_GlobalData = globData;
        }

        public string getLiceTitle(LicenseType licType)
        {
            return getLiceTitle(licType, DateTime.Today);
        }

        /// <summary>
        /// The public overload passes today's date, and installDay is always a date at midnight, so
        /// the remaining days are whole. Example: installed 12 days ago gives " (Evaluation left 18
        /// days)".
        /// </summary>
        private string getLiceTitle(LicenseType licType, DateTime time)
        {
            string retVal = "";

            if (licType == LicenseType.eFullLice || licType == LicenseType.ePcOnlyLice)
            {
                retVal = " (Registered)";
            }
            else
            {
                TimeSpan ts = time - m_GlobalData.installDay;
                if (ts.TotalDays < 30)
                {
                    retVal = " (Evaluation left " + (30 - (time - m_GlobalData.installDay).TotalDays).ToString() +" days)";
                }
                else
                {
                    retVal = " (Evaluation Ends)";
                }

            }


            return retVal;

        }

        public void saveInstallDay()
        {
            m_GlobalData.installDay = DateTime.Today;
        }

        public bool evaluationEnded()
        {
            return evaluationEnded(DateTime.Today);
        }

        /// <summary>
        /// Ends only after more than 30 days, so day 30 itself still counts as inside the
        /// evaluation.
        /// </summary>
        private bool evaluationEnded(DateTime dateTime)
        {
            bool retVal = ((dateTime - m_GlobalData.installDay).TotalDays > 30);
            return retVal;
        }

        public string getLicense()
        {
            return m_GlobalData.m_License;
        }

        public void setReportPeriod(reportTyp repType)
        {
            m_GlobalData.m_repType = repType;
        }

        /// <summary>
        /// The update number is raised before saving so the stored settings count as changed.
        /// </summary>
        public void setLicense(string license)
        {
            m_GlobalData.m_License = license;
            ++m_GlobalData.UpdateNumber;
            saveToFile();
        }



        public LicenseType getLicenseType()
        {
            return (LicenseType)m_GlobalData.m_LicenseType;
        }

        public void setLicenseType(LicenseType licenseType)
        {
            m_GlobalData.m_LicenseType = (int)licenseType;
            saveToFile();
        }

        public string getSystemEmail()
        {
            return m_GlobalData.m_SystemMail;
        }

        public void setSystemEmail(string mail)
        {
            m_GlobalData.m_SystemMail = mail;
        }

        /// <summary>
        /// m_hwOk always follows the last reported source, while each per-source flag keeps its own
        /// last state.
        /// </summary>
        public void setHwState(bool hwOk,HwType src)
        {
            m_GlobalData.m_hwOk = hwOk;
            if (src == HwType.eBlueTooth)
            {
                m_GlobalData.hwBtValid = hwOk;
            }
            else if (src == HwType.eSerial)
            {
                m_GlobalData.hwSerialValid = hwOk;
            }
            else if (src == HwType.eloopBk)
            {
                m_GlobalData.hwLoopBkValid = hwOk;
            }
            saveToFile();
        }

        public bool isHwOk(HwType hwType)
        {
            if (hwType == HwType.eBlueTooth)
            {
                return m_GlobalData.hwBtValid;
            }
            else if (hwType == HwType.eSerial)
            {
                return m_GlobalData.hwSerialValid;
            }
            else
            {
                // Any type other than Bluetooth or serial reads the loopback flag.
                return m_GlobalData.hwLoopBkValid;
            }
        }

        public int getMinimumSpeed(int usrIdx)
        {
            return m_GlobalData.UserData[usrIdx].minimumPedalingSpeed;
        }

        public void setMinimumSpeed(int usrIdx, int minimumSpeed)
        {
            m_GlobalData.UserData[usrIdx].minimumPedalingSpeed = minimumSpeed;
        }
        public int getPedalingPerCupon(int usrIdx)
        {
            return m_GlobalData.UserData[usrIdx].NumOfPedalingPerCupon;
        }

        public void setPedalingPerCupon(int usrIdx, int pedalingPerCupon)
        {
            m_GlobalData.UserData[usrIdx].NumOfPedalingPerCupon = pedalingPerCupon;
        }
        public string getFileName()
        {
            return "newTime.data";
        }

        /// <summary>
        /// Under the machine-wide common application data folder, so every Windows account uses the
        /// same settings file.
        /// </summary>
        public virtual string getFullFileName()
        {
            return (System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) + "\\PelneTra\\" + getFileName();
        }

        /// <summary>
        /// Every language except English, including Chinese and none selected, uses the Heb folder.
        /// </summary>
        public virtual string getFullPathName()
        {
            if (m_GlobalData.eLang == LangEnum.eEnglish)
            {
                return (System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) + "\\PelneTra\\language\\Eng\\";
            }
            else
            {
                return (System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) + "\\PelneTra\\language\\Heb\\";
            }
        }

        /// <summary>
        /// Adds a rule to the file's existing access list; existing rules are kept.
        /// </summary>
        public void AddFileSecurity(string fileName, string account,
                FileSystemRights rights, AccessControlType controlType)
        {
            FileSecurity fSecurity = File.GetAccessControl(fileName);
            fSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
            File.SetAccessControl(fileName, fSecurity);
        }

        /// <summary>
        /// Both a 64-bit process and a 32-bit one under WOW64 (PROCESSOR_ARCHITEW6432 set) are on
        /// 64-bit Windows, where 32-bit programs sit under ProgramFiles(x86).
        /// </summary>
        private string ProgramFilesx86()
        {
            if (8 == IntPtr.Size || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }

            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        public string getApplicationDirectory()
        {
            string ProgPath = ProgramFilesx86();
            string progDir = ProgPath+"\\PelneTra\\";
            return progDir;
        }

        /// <summary>
        /// Adds an Everyone full-control rule. It is inherited by sub-folders and files, but with
        /// NoPropagateInherit only by immediate children.
        /// </summary>
        public bool GrantAccess(string fullPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new FileSystemAccessRule(@"everyone",
            FileSystemRights.FullControl, InheritanceFlags.ContainerInherit |
                InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);
            return true;
        }

        /// <summary>
        /// _File must be set before loading. saveToFile also writes to it, so any save before Init
        /// has no path.
        /// </summary>
        public bool Init()
        {
            _File = getFullFileName();

            bool retVal = loadFromFile();
            initNames();
            return retVal;
        }

        /// <summary>
        /// Converts between Hebrew letters and a Latin-letter spelling, with "_heb" marking the
        /// Latin form. Letters not in the table, including upper case, pass through unchanged. In
        /// the Latin form the digits '1' and '2' also stand for letters, so a marked string cannot
        /// carry those digits literally.
        /// </summary>
        public string strConvert(string inputString)
        {
            string orgstring = inputString;
            string hebTag = "_heb";
            if (inputString.Contains(hebTag))
            {
                // The tag is assumed to be the last four characters. A tag elsewhere in the string
                // still triggers decoding, but the last four characters are removed.
                inputString = inputString.Remove(inputString.Length - hebTag.Length);
                
                for (int i = 0; i < inputString.Length; i++)
                {
                    inputString = inputString.Replace('a', 'א');
                    inputString = inputString.Replace('b', 'ב');
                    inputString = inputString.Replace('c', 'ג');
                    inputString = inputString.Replace('d', 'ד');
                    inputString = inputString.Replace('e', 'ה');
                    inputString = inputString.Replace('f', 'ו');
                    inputString = inputString.Replace('g', 'ז');
                    inputString = inputString.Replace('h', 'ח');
                    inputString = inputString.Replace('i', 'ט');
                    inputString = inputString.Replace('2', 'י');
                    inputString = inputString.Replace('j', 'כ');
                    inputString = inputString.Replace('k', 'ל');
                    inputString = inputString.Replace('l', 'מ');
                    inputString = inputString.Replace('m', 'נ');
                    inputString = inputString.Replace('n', 'ס');
                    inputString = inputString.Replace('1', 'ע');
                    inputString = inputString.Replace('o', 'פ');
                    inputString = inputString.Replace('p', 'צ');
                    inputString = inputString.Replace('q', 'ק');
                    inputString = inputString.Replace('r', 'ר');
                    inputString = inputString.Replace('s', 'ש');
                    inputString = inputString.Replace('t', 'ת');
                    inputString = inputString.Replace('w', 'ף');
                    inputString = inputString.Replace('x', 'ך');
                    inputString = inputString.Replace('y', 'ץ');
                    inputString = inputString.Replace('z', 'ן');
                }
            }
            else
            {
                for (int i = 0; i < inputString.Length; i++)
                {
                    inputString = inputString.Replace('א', 'a');
                    inputString = inputString.Replace('ב', 'b');
                    inputString = inputString.Replace('ג', 'c');
                    inputString = inputString.Replace('ד', 'd');
                    inputString = inputString.Replace('ה', 'e');
                    inputString = inputString.Replace('ו', 'f');
                    inputString = inputString.Replace('ז', 'g');
                    inputString = inputString.Replace('ח', 'h');
                    inputString = inputString.Replace('ט', 'i');
                    inputString = inputString.Replace('י', '2');
                    inputString = inputString.Replace('כ', 'j');
                    inputString = inputString.Replace('ל', 'k');
                    inputString = inputString.Replace('מ', 'l');
                    inputString = inputString.Replace('נ', 'm');
                    inputString = inputString.Replace('ס', 'n');
                    inputString = inputString.Replace('ע', '1');
                    inputString = inputString.Replace('פ', 'o');
                    inputString = inputString.Replace('צ', 'p');
                    inputString = inputString.Replace('ק', 'q');
                    inputString = inputString.Replace('ר', 'r');
                    inputString = inputString.Replace('ש', 's');
                    inputString = inputString.Replace('ת', 't');
                    inputString = inputString.Replace('ף', 'w');
                    inputString = inputString.Replace('ך', 'x');
                    inputString = inputString.Replace('ץ', 'y');
                    inputString = inputString.Replace('ן', 'z');
                }
                // The tag is added only when at least one Hebrew letter was replaced, so a plain
                // Latin string comes back unchanged.
                if (orgstring != inputString)
                {
                inputString = inputString + hebTag;
                }
            }
            return inputString;
        }

        public bool UserInDayTimeLimits(int userId)
        {
            return UserInDayTimeLimits(userId,  DateTime.Now);
        }

        /// <summary>
        /// Returns true when the time falls inside any of the three windows set for that weekday,
        /// or whenever SettingActive is set. Windows are indexed by DayOfWeek, Sunday being 0.
        /// </summary>
        private bool UserInDayTimeLimits(int userId, DateTime time)
        {
            bool[] validArr = new bool[3];
            for (int i = 0; i < 3; i++)
            {
                // Times become fractional hours. Example: 7:30 gives 7.5 and 23:59 gives about
                // 23.983.
                double limitStart = m_GlobalData.UserData[userId].dailyData[(int)time.DayOfWeek].StrtHr[i] + m_GlobalData.UserData[userId].dailyData[(int)time.DayOfWeek].StrtMin[i] / 60.0;
                double limitEnd = m_GlobalData.UserData[userId].dailyData[(int)time.DayOfWeek].EndHr[i] + m_GlobalData.UserData[userId].dailyData[(int)time.DayOfWeek].EndMin[i] / 60.0;
                // Seconds are ignored, so an end of 23:59 still matches at 23:59:59.
                double currTime = time.Hour + time.Minute / 60.0;

                // A window whose start and end are within 0.01 h (36 s) of each other counts as
                // unset and matches nothing.
                if ((Math.Abs(limitEnd - limitStart)) < 0.01)
                {
                    validArr[i] = false; // invalid limits
                    continue;
                }

                // Both bounds are inclusive, with a small tolerance for rounding at either end.
                validArr[i] = (((((currTime <= limitEnd) && (currTime >= limitStart)) || (Math.Abs(currTime - limitEnd) < 0.01)) || (Math.Abs(currTime - limitStart) < 0.00001))) ? true : false;
            }

            if (SettingActive ||(validArr[0]) || (validArr[1]) || (validArr[2]))
            {
                return true;
            }

            return false;

            
        }

        public string getHwPortName()
        {
            return m_GlobalData.HwPortName;
        }

        public void setHwType(HwType hwType)
        {
            m_GlobalData.HwType = hwType;
        }

        public HwType getHwType()
        {
            return m_GlobalData.HwType;
        }
        public void setHwPortName(string name)
        {
            m_GlobalData.HwPortName = name;
            saveToFile();
        }

        public int getCurrentUser()
        {
            return m_GlobalData.currentUser;
        }

        /// <summary>
        /// Asks the server for the license type only while it is unset. With waitforReply the
        /// caller blocks for at most 60 polls of 100 ms, about 6 s, until something else sets
        /// m_LicenseType. The loop itself never changes it.
        /// </summary>
        public void checkLicense(string liceNumber, bool forcReset = false, bool waitforReply = false)
        {
            int counter = 0;

            if (forcReset)
            {
                m_GlobalData.m_LicenseType = (int)(LicenseType.eNotSetLic);
            }
            if (m_GlobalData.m_LicenseType == (int)LicenseType.eNotSetLic)
            {
                m_sqlClientRef.requestSerialType();
                if (waitforReply)
                {
                    while (counter < 60)
                    {
                        counter++;
                        if (m_GlobalData.m_LicenseType != (int)LicenseType.eNotSetLic)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                }
            }
        }

        public bool setCurrentUser(int idx)
        {
            return setCurrentUser(idx, DateTime.Now);
        }
        /// <summary>
        /// Refuses the login only when the license is invalid or unset and the evaluation period
        /// has passed. A definitions update is requested whether or not the login succeeds.
        /// </summary>
        public bool setCurrentUser(int idx, DateTime time)
        {
            bool retVal = true;
            // Called without waiting, so the type read next is the one already stored; a reply to
            // this request only affects later logins.
            checkLicense(getLicense());
            LicenseType licType = getLicenseType();
            if ((licType == LicenseType.eInvalidLic) || (licType == LicenseType.eNotSetLic))
            {
                if (evaluationEnded())
                {
                    retVal = false;
                }
            }
            if (retVal)
            {
                m_GlobalData.currentUser = idx;
                // The log-in time is stored as a ToBinary value, the same encoding isUserUpdated
                // and getTimePastFromMinimize subtract.
                m_GlobalData.UserData[idx].logInTime = time.ToBinary();
                setNewDayUserlimits(idx);
        
            }
            m_sqlClientRef.requestDefinitionsUpdate();
        
            return retVal;
        }

        public uint getUpdateCunter()
        {
            return m_GlobalData.UpdateNumber;
        }

        public void setUpdateCunter(uint val)
        {
            m_GlobalData.UpdateNumber = val;
            saveToFile();
        }

        public void setUserUpdateCunter(UInt32 usrIdx,UInt32 updateCounter)
        {
            m_GlobalData.UserData[usrIdx].UpdateCounter = updateCounter;
            saveToFile();
        }

        public void setServerName(string server)
        {
            m_GlobalData.m_server = server;
        }

        public string getServerName()
        {
            return m_GlobalData.m_server;
        }

        public void setDailyDataUpdateCunter(UInt32 usrIdx, UInt32 day, int updateCounter)
        {
            m_GlobalData.UserData[usrIdx].dailyData[day].updateCount = updateCounter;
            saveToFile();
        }

        public int getDailyDataUpdateCunter(UInt32 usrIdx, UInt32 day)
        {
            return m_GlobalData.UserData[usrIdx].dailyData[day].updateCount;
        }

        public void SetDailyData(int min, int DayIdx, int UsrIdx, bool updateSql = true)
        {
            m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].MinPerDay = min;
            saveToFile();
        }
        /// <summary>
        /// The arrays are stored by reference, so later changes the caller makes to them change
        /// this user's limits too.
        /// </summary>
        public void SetDailyData(int min, int[] strHr, int[] StrtMin, int[] EndHr, int[] EndMin, int DayIdx, int UsrIdx)
        {
            m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].MinPerDay = min;

            m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].StrtHr = strHr;
            m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].StrtMin = StrtMin;
            m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].EndHr = EndHr;
            m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].EndMin = EndMin;
            saveToFile();
        }
        /// <summary>
        /// Only window 0 of each day is returned.
        /// </summary>
        public void GetDailyData(ref decimal min, ref decimal strHr, ref decimal StrtMin, ref decimal EndHr, ref decimal EndMin, int DayIdx, int UsrIdx)
        {
            min = m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].MinPerDay;
            strHr = m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].StrtHr[0];
            StrtMin = m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].StrtMin[0];
            EndHr = m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].EndHr[0];
            EndMin = m_GlobalData.UserData[UsrIdx].dailyData[DayIdx].EndMin[0];

        }

        /// <summary>
        /// An empty string matches the pattern and counts as valid. Passing an ErrorProvider clears
        /// every error it holds, not just this control's.
        /// </summary>
        public bool checkNumber(
            string number,
            Control buttn = null,
            ErrorProvider errorProvider = null,
            bool showDialog = true
            )
        {
            bool retVal = true;
            Regex r = new Regex("^[0-9]*$");
           if (errorProvider != null && buttn != null)
           {
                errorProvider.SetIconAlignment(buttn, ErrorIconAlignment.MiddleLeft);
           }

            if (r.IsMatch(number))
            {
                if (errorProvider != null)
                {
                errorProvider.Clear();
                }
            }
            else
            {
                if (errorProvider!=null && buttn != null)
                {
                    errorProvider.SetError(buttn, "invalid number");
                }
                if(showDialog)
                {
                    MessageBox.Show("Invalid number - use 0-9", "!!");
                }
                retVal = false;
            }
            return retVal;
        }
        
        public bool checkNameAndPass(
            string namePass,
            Control buttn = null,
            ErrorProvider errorProvider = null,
            bool showDialog = true
            )
        {
            bool retVal = true;
            Regex r = new Regex("^[a-zA-Z0-9]*$");
            if (errorProvider != null && buttn != null)
            {
                errorProvider.SetIconAlignment(buttn, ErrorIconAlignment.MiddleLeft);
            }

            // Tested separately because the pattern alone would accept an empty string.
            if (namePass=="")
            {
                if (errorProvider!=null && buttn != null)
                {
                    errorProvider.SetError(buttn, "invalid name or password");
                }

                if(showDialog)
                {
                    System.Windows.Forms.MessageBox.Show("Invalid name or password - use a-z, 0-9", "!!");
                }
                retVal = false;
            }
            else
            {    if (r.IsMatch(namePass))
                {
                    if (errorProvider != null)
                    {
                    errorProvider.Clear();
                    }
                }
                else
                {
                    if(errorProvider!=null && buttn != null)
                    {
                    errorProvider.SetError(buttn, "invalid name or password");
                    }
                    if(showDialog)
                    {
                        System.Windows.Forms.MessageBox.Show("Invalid name or password - use a-z, 0-9", "!!");
                    }
                    retVal = false;
                }
            }

            return retVal;
        }

        public bool checkEmail(
            string namePass, 
            Control buttn = null,
            ErrorProvider errorProvider = null,
            bool showDialog = true
            )
        {
            bool retVal = true;
            Regex r = new Regex("^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9._-]+\\.[a-zA-Z]{2,}$");

            if (errorProvider != null && buttn != null)
            {
                errorProvider.SetIconAlignment(buttn, ErrorIconAlignment.MiddleLeft);
            }

            // Tested separately so an empty field gets the same message as a badly formed one.
            if (namePass == "")
            {
                if (errorProvider != null && buttn != null)
                {
                errorProvider.SetError(buttn, "invalid Email");
                }
                if(showDialog)
                {
                    System.Windows.Forms.MessageBox.Show("Invalid Email - Use Email format XX@XX.CC", "!!");
                }
                retVal = false;
            }
            else
            {
                if (r.IsMatch(namePass))
                {
                    if (errorProvider != null)
                    {
                        errorProvider.Clear();
                    }
                }
                else
                {
                    if (errorProvider != null && buttn != null)
                    {
                        errorProvider.SetError(buttn, "invalid Email");
                    }
                    if (showDialog)
                    {
                        System.Windows.Forms.MessageBox.Show("Invalid Email - Use Email format XX@XX.CC", "!!");
                    }
                    retVal = false;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Name and password must be non-empty and alphanumeric, and the email must pass
        /// checkEmail. A name that already exists, compared without case, is silently ignored. The
        /// user gets fresh entries at the same index in all three parallel arrays.
        /// </summary>
        public void AddUser(string Name, string Password, string Email, bool showMsg = true)
        {
            if (checkNameAndPass(Name, null, null, showMsg) && checkNameAndPass(Password, null, null, showMsg) && checkEmail(Email, null, null, showMsg))
            {
                if (getUserIdx(Name) < 0)
                {
                    m_GlobalData.UserData[m_GlobalData.NumUsers] = new t_UserData(
                        Name,
                        Password,Email);
                    m_GlobalData.updatedUserData[m_GlobalData.NumUsers] = new t_UserData(
                        Name,
                        Password,Email);
                    m_GlobalData.SyncUserData[m_GlobalData.NumUsers] = new t_UserData(
                        Name,
                        Password,Email);
                    m_GlobalData.NumUsers++;

                    if(null!= DatabaseEvent)
                    {
                        setDebugVal(1001);
                        DatabaseEvent(this, EventArgs.Empty);
                    }
                }
            }
        }

        public void showMailMessage()
        {
            showMailsendNotification = true;
        }

        /// <summary>
        /// Index 0 is the admin and cannot be removed. The user is deleted on the server before the
        /// local list shrinks. Later users move down one slot in all three parallel arrays, so
        /// indexes held elsewhere shift too.
        /// </summary>
        public void RemoveUser(int usrIdx)
        {
            int i = 0;

            if (usrIdx < 1)
            {
                return;
            }
            m_sqlClientRef.deleteUser(getUserEmail((UInt32)usrIdx), getUserName((UInt32)usrIdx), true);
            m_GlobalData.NumUsers--;
            for (i = usrIdx; i < m_GlobalData.NumUsers; i++)
            {
                m_GlobalData.UserData[i] = m_GlobalData.UserData[i + 1];
                m_GlobalData.updatedUserData[i] = m_GlobalData.updatedUserData[i + 1];
                m_GlobalData.SyncUserData[i] = m_GlobalData.SyncUserData[i + 1];
            }

            if (null != DatabaseEvent)
            {
                setDebugVal(1002);
                DatabaseEvent(this, EventArgs.Empty);
            }
        }

        public void setUserPassword(int idx,string pass, bool fromSqlUpdat = false)
        {
            m_GlobalData.UserData[idx].Password = pass;
            saveToFile();
        }
        public void setUserName(int idx, string name)
        {
            m_GlobalData.UserData[idx].Name = name;
            saveToFile();
        }
        public void setUserEmail(int idx, string email)
        {
            m_GlobalData.UserData[idx].Email = email;
            saveToFile();
        }
        /// <summary>
        /// The stored language is used only when none was chosen through the constructor. It is
        /// still read for versions after 19 to keep the reader aligned. Earlier files default to
        /// English.
        /// </summary>
        private void loadLangugh(System.IO.BinaryReader R, int Version)
        {
            LangEnum tempLang = m_GlobalData.eLang;
            if (Version > 19)
            {
                tempLang = (LangEnum)R.ReadInt32();
            }
            else
            {
                tempLang = LangEnum.eEnglish;
            }
            if (m_GlobalData.eLang == LangEnum.eNotSelected)
            {
                m_GlobalData.eLang = tempLang;
            }
            
        }
        private void loadUpdateDay(System.IO.BinaryReader R, int Version)
        {
            if (Version > 1)
            {
                m_UpdateDay = R.ReadInt32();
            }
            else
            {
                m_UpdateDay = DateTime.Now.Day;
            }
        }

        private void loadHwStatus(System.IO.BinaryReader R, int Version)
        {
            if (Version > 3)
            {
                m_GlobalData.m_hwOk = R.ReadBoolean();
            }
            else
            {
                m_GlobalData.m_hwOk = true;
            }
        }

        private void loadSystemMail(System.IO.BinaryReader R, int Version)
        {
            if (Version > 4)
            {
                m_GlobalData.m_SystemMail = R.ReadString();
            }
            else
            {
                m_GlobalData.m_SystemMail = "system@mail.example";
            }
        }

        /// <summary>
        /// The date string is read in every version. For version 9 and below its content is
        /// ignored. An unparsable date falls back to today.
        /// </summary>
        private void loadinstallDay(System.IO.BinaryReader R, int Version)
        {
            try
            {
                string dateString = R.ReadString();
                if (Version > 9)
                {
                    m_GlobalData.installDay = DateTime.ParseExact(dateString, "d", CultureInfo.InvariantCulture);
                }
                else
                {
                    m_GlobalData.installDay = DateTime.Today;
                }
            }
            catch (Exception)
            {
                m_GlobalData.installDay = DateTime.Today;
            }
        }

        private void loadRepType(System.IO.BinaryReader R, int ver)
        {
            if (ver < 16)
            {
                m_GlobalData.m_repType = reportTyp.eWeekly;
            }
            else
            {
                m_GlobalData.m_repType = (reportTyp)R.ReadInt32();
            }
        }

        private void loadPrevDays(System.IO.BinaryReader R, int ver)
        {
            if(ver < 17)
            {
                m_GlobalData.m_PrevDay = DateTime.Now.Day;
                m_GlobalData.m_PrevWeek = DateTime.Now.DayOfYear / 7;
                m_GlobalData.m_PrevMonth = DateTime.Now.Month;
            }
            else
            {
                m_GlobalData.m_PrevDay = R.ReadInt32();
                m_GlobalData.m_PrevWeek = R.ReadInt32();
                m_GlobalData.m_PrevMonth = R.ReadInt32();
            }
        }

        /// <summary>
        /// Files before version 15 have no report section, so the arrays are zeroed without
        /// reading.
        /// </summary>
        private void loadUsageReport(System.IO.BinaryReader R, int ver, int usrIdx)
        {
            if (ver < 15)
            {
                for(int i=0;i< m_GlobalData.UserData[usrIdx].dailyPedalingReport.Length;i++)
                {
                    m_GlobalData.UserData[usrIdx].dailyUsageReport[i] = 0;
                    m_GlobalData.UserData[usrIdx].dailyPedalingReport[i] = 0;
                }
            }
            else
            {
                for (int i = 0; i < m_GlobalData.UserData[usrIdx].dailyPedalingReport.Length; i++)
                {
                    m_GlobalData.UserData[usrIdx].dailyUsageReport[i] = R.ReadInt32();
                    m_GlobalData.UserData[usrIdx].dailyPedalingReport[i] = R.ReadInt32();
                }
            }
        }

        /// <summary>
        /// Before version 13 only window 0 was stored, grouped by field across the seven days.
        /// Later files store every window, grouped by day.
        /// </summary>
        private void loadDailyLimits(System.IO.BinaryReader R,int ver, int usrIdx)
        {
            if (ver < 13)
            {
                m_GlobalData.UserData[usrIdx].dailyData[0].StrtHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[1].StrtHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[2].StrtHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[3].StrtHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[4].StrtHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[5].StrtHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[6].StrtHr[0] = R.ReadInt32();

                m_GlobalData.UserData[usrIdx].dailyData[0].StrtMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[1].StrtMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[2].StrtMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[3].StrtMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[4].StrtMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[5].StrtMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[6].StrtMin[0] = R.ReadInt32();

                m_GlobalData.UserData[usrIdx].dailyData[0].EndHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[1].EndHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[2].EndHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[3].EndHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[4].EndHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[5].EndHr[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[6].EndHr[0] = R.ReadInt32();

                m_GlobalData.UserData[usrIdx].dailyData[0].EndMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[1].EndMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[2].EndMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[3].EndMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[4].EndMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[5].EndMin[0] = R.ReadInt32();
                m_GlobalData.UserData[usrIdx].dailyData[6].EndMin[0] = R.ReadInt32();
            }
            else
            {

                for (int iDay = 0; iDay < 7; iDay++)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        m_GlobalData.UserData[usrIdx].dailyData[iDay].StrtHr[i] = R.ReadInt32();
                        m_GlobalData.UserData[usrIdx].dailyData[iDay].StrtMin[i] = R.ReadInt32();
                        m_GlobalData.UserData[usrIdx].dailyData[iDay].EndHr[i] = R.ReadInt32();
                        m_GlobalData.UserData[usrIdx].dailyData[iDay].EndMin[i] = R.ReadInt32();
                    }
                }
            }
        }

        private void loadHwType(System.IO.BinaryReader R, int Version)
        {
            if (Version > 20)
            {
                m_GlobalData.HwType = (HwType)R.ReadInt32();
            }
            else
            {
                m_GlobalData.HwType = HwType.eSerial;
            }
        }

        private void loadServerName(System.IO.BinaryReader R, int Version)
        {
            if (Version > 17)
            {
                m_GlobalData.m_server = R.ReadString();
            }
            else
            {
                m_GlobalData.m_server = "server.example";
            }
        }

        private void loadLicense(System.IO.BinaryReader R, int Version)
        {
            if (Version > 9)
            {
                m_GlobalData.m_License = R.ReadString();
            }
            else
            {
                m_GlobalData.m_License = "xxxx-xxxx-xxxx-xxxx";
            }
        }

        private void loadLicenseType(System.IO.BinaryReader R, int Version)
        {
            if (Version > 10)
            {
                m_GlobalData.m_LicenseType = R.ReadInt32();
            }
            else
            {
                m_GlobalData.m_LicenseType = -1;
            }
        }
        private void loadHwPortName(System.IO.BinaryReader R, int Version)
        {
            if (Version > 2)
            {
                m_GlobalData.HwPortName = R.ReadString();
            }
            else
            {
                m_GlobalData.HwPortName = "";
            }
        }

        /// <summary>
        /// -5 never equals a day of month, so the first login after loading an old file resets the
        /// allowance.
        /// </summary>
        private void loadUpdateDay(System.IO.BinaryReader R, int Version, int usrIdx)
        {
            if (Version > 8)
            {
                m_GlobalData.UserData[usrIdx].m_UpdateDay = R.ReadInt32();
            }
            else
            {
                m_GlobalData.UserData[usrIdx].m_UpdateDay = -5;
            }
        }

        private void loadMinimumSpeed(System.IO.BinaryReader R, int Version, int usrIdx)
        {
            if (Version > 13)
            {
                m_GlobalData.UserData[usrIdx].minimumPedalingSpeed = R.ReadInt32();
            }
            else
            {
                m_GlobalData.UserData[usrIdx].minimumPedalingSpeed = 10;
            }
        }
        private void loadNumOfPedalingPerCupon(System.IO.BinaryReader R, int Version, int usrIdx)
        {
            if (Version > 13)
            {
               m_GlobalData.UserData[usrIdx].NumOfPedalingPerCupon = R.ReadInt32();
            }
            else
            {
                m_GlobalData.UserData[usrIdx].NumOfPedalingPerCupon = 1200;
            }
        }


        /// <summary>
        /// Per-day update counters exist only from version 8; older files start them at 0.
        /// </summary>
        private void loadDailyDataCounter(System.IO.BinaryReader R, int Version, int usrIdx, int day)
        {
            if (Version > 7)
            {
                m_GlobalData.UserData[usrIdx].dailyData[day].updateCount = R.ReadInt32();
            }
            else
            {
                m_GlobalData.UserData[usrIdx].dailyData[day].updateCount = 0;
            }
        }

        public void setTimeValidity(bool checkTimeValidity)
        {
            m_GlobalData.m_checkTimeValidity = checkTimeValidity;
        }

        public bool checkTimeValidity()
        {
            return m_GlobalData.m_checkTimeValidity;
        }

        private void loadUserEmail(System.IO.BinaryReader R, int Version, int usrIdx)
        {
            if (Version > 6)
            {
                m_GlobalData.UserData[usrIdx].Email = R.ReadString();
            }
            else
            {
                m_GlobalData.UserData[usrIdx].Email = "Email"; ;
            }
        }
        /// <summary>
        /// Files up to version 18 stored the count as a double. The cast truncates toward zero.
        /// </summary>
        private void loadPadlingCntCounter(System.IO.BinaryReader R, int Version, int usrIdx)
        {
            if (Version > 18)
            {
                m_GlobalData.UserData[usrIdx].CurrPadlingCnt = R.ReadUInt32();
            }
            else
            {
                m_GlobalData.UserData[usrIdx].CurrPadlingCnt = (UInt32)R.ReadDouble();
            }
        }

        private void loadUpdateCounter(System.IO.BinaryReader R, int Version, int usrIdx)
        {
            if (Version > 5)
            {
                m_GlobalData.UserData[usrIdx].UpdateCounter = R.ReadUInt32();
            }
            else
            {
                m_GlobalData.UserData[usrIdx].UpdateCounter = 0;
            }
        }

        private void loadcheckTimeValidity(System.IO.BinaryReader R, int Version)
        {
            if (Version > 11)
            {
                m_GlobalData.m_checkTimeValidity = R.ReadBoolean();
            }
            else
            {
                m_GlobalData.m_checkTimeValidity = true;
            }


        }

        /// <summary>
        /// Reads one file of any supported version in the order saveToFile writes. Each load helper
        /// reads only when the file version is above its threshold. Otherwise it assigns a default
        /// and consumes nothing, so older files stay aligned.
        /// </summary>
        private void loadVersion(System.IO.BinaryReader R, int ver=0)
        {
            m_GlobalData.UpdateNumber = R.ReadUInt32();
            m_GlobalData.spareBool = R.ReadBoolean();
            m_GlobalData.NumUsers = R.ReadInt32();
            m_GlobalData.NumOfCup = R.ReadInt32();
            // Reserved field written by saveToFile; its value is skipped.
            R.ReadUInt32();
            loadLangugh(R, ver);
            loadUpdateDay(R, ver);
            loadHwPortName(R, ver);
            loadHwStatus(R,ver);
            loadSystemMail(R,ver);
            // Must come after loadSystemMail and before loadLicense, because it consumes one
            // string in every file version.
            loadinstallDay(R, ver);
            loadLicense(R,ver);
            loadLicenseType(R,ver);
            m_GlobalData.cupponValue = R.ReadUInt32();
            loadcheckTimeValidity(R, ver);
            loadRepType(R, ver);
            loadPrevDays(R, ver);
            loadServerName(R, ver);
            loadHwType(R, ver);
            m_userlastUpdateTime = DateTime.Now.ToBinary() - 200000000;

            // Entries are replaced with fresh objects. Counters in SyncUserData and
            // updatedUserData therefore start at zero after a load, which handleSqlUpdate reads as
            // "not yet synced".
            for (int userNum = 0; userNum < m_GlobalData.NumUsers; userNum++)
            {
                m_GlobalData.UserData[userNum] = new t_UserData();
                m_GlobalData.SyncUserData[userNum] = new t_UserData();
                m_GlobalData.updatedUserData[userNum] = new t_UserData();
                m_GlobalData.UserData[userNum].Credit = R.ReadInt32();
                loadPadlingCntCounter(R, ver, userNum);
                // The value is written as a signed int. Reading the same four bytes as unsigned
                // and casting back restores it, negatives included, in the default unchecked
                // context.
                m_GlobalData.UserData[userNum].CupponTime = (int)R.ReadUInt32();
                m_GlobalData.UserData[userNum].LeftOverTime = (int) R.ReadUInt32();
                m_GlobalData.UserData[userNum].Name = R.ReadString();
                m_GlobalData.UserData[userNum].Password = R.ReadString();
                loadUpdateCounter(R, ver, userNum)  ;
                loadUserEmail(R,ver, userNum);

                // Minutes per day for Sunday (0) through Saturday (6), the same index as
                // DayOfWeek.
                m_GlobalData.UserData[userNum].dailyData[0].MinPerDay = R.ReadInt32();
                m_GlobalData.UserData[userNum].dailyData[1].MinPerDay = R.ReadInt32();
                m_GlobalData.UserData[userNum].dailyData[2].MinPerDay = R.ReadInt32();
                m_GlobalData.UserData[userNum].dailyData[3].MinPerDay = R.ReadInt32();
                m_GlobalData.UserData[userNum].dailyData[4].MinPerDay = R.ReadInt32();
                m_GlobalData.UserData[userNum].dailyData[5].MinPerDay = R.ReadInt32();
                m_GlobalData.UserData[userNum].dailyData[6].MinPerDay = R.ReadInt32();

                loadDailyLimits(R, ver, userNum);
                loadUsageReport(R, ver, userNum);
                loadDailyDataCounter(R, ver, userNum, 0);
                loadDailyDataCounter(R, ver, userNum, 1);
                loadDailyDataCounter(R, ver, userNum, 2);
                loadDailyDataCounter(R, ver, userNum, 3);
                loadDailyDataCounter(R, ver, userNum, 4);
                loadDailyDataCounter(R, ver, userNum, 5);
                loadDailyDataCounter(R, ver, userNum, 6);
                loadUpdateDay(R, ver, userNum);
                loadMinimumSpeed(R,ver,userNum);
                loadNumOfPedalingPerCupon(R, ver, userNum);
            }

            if (m_GlobalData.NumOfCup > 0)
            {
                for (int i = 0; i < m_GlobalData.NumOfCup; i++)
                {
                    m_GlobalData.CupArray[i] = R.ReadInt32();
                }
            }
        }

        /// <summary>
        /// Example: English with database version 21 and program version 72 gives "Eng21.72". With
        /// no language selected there is no prefix.
        /// </summary>
        public string getVersion()
        {
            string lang = "";
            if (m_GlobalData.eLang == LangEnum.eHebrew)
            {
                lang = "HEB";
            }
            else if (m_GlobalData.eLang == LangEnum.eEnglish)
            {
                lang = "Eng";
            }
            else if (m_GlobalData.eLang == LangEnum.eChines)
            {
                lang = "Chn";
            }

            return  lang + m_GlobalData.databaseVersion + "." + m_CurrVersion;
        }

        public string getVersionNum()
        {
           return m_GlobalData.databaseVersion + "." + m_CurrVersion;
        }

        /// <summary>
        /// Returns false only when reading threw. A missing file is not an error here. Both open the
        /// registration dialog, so m_RegistrationFormRef must be set first.
        /// </summary>
        public bool loadFromFile()
        {
            bool retVal = true;
            FileStream fs = null;

            try
            {
                
                if (System.IO.File.Exists(_File))
                {
                    fs = new FileStream(_File, FileMode.Open);
                    BinaryReader R = new BinaryReader(fs);
                    m_GlobalData.databaseVersion = R.ReadInt32();
                    switch (m_GlobalData.databaseVersion)
                    {
                        case 1:
                            loadVersion(R, 1);
                            break;
                        case 2:
                            loadVersion(R, 2);
                            break;
                        case 3:
                            loadVersion(R, 3);
                            break;
                        case 4:
                            loadVersion(R, 4);
                            break;
                        case 5:
                            loadVersion(R, 5);
                            break;
                        case 6:
                            loadVersion(R, 6);
                            break;
                        case 7:
                            loadVersion(R, 7);
                            break;
                        case 8:
                            loadVersion(R, 8);
                            break;
                        case 9:
                            loadVersion(R, 9);
                            break;
                        case 10:
                            loadVersion(R, 10);
                            break;
                        case 11:
                            loadVersion(R, 11);
                            break;
                        case 12:
                            loadVersion(R, 12);
                            break;
                        case 13:
                            loadVersion(R, 13);
                            break;
                        case 14:
                            loadVersion(R, 14);
                            break;
                        case 15:
                            loadVersion(R, 15);
                            break;
                        case 16:
                            loadVersion(R, 16);
                            break;

                        case 17:
                            loadVersion(R, 17);
                            break;
                        case 18:
                            loadVersion(R, 18);
                            break;
                        case 19:
                            loadVersion(R, 19);
                            break;
                        case 20:
                            loadVersion(R, 20);
                            break;
                        case 21:
                            loadVersion(R, 21);
                            break;

                        // An unknown version reads nothing past the version number and keeps
                        // whatever was in memory.
                        default:
                            break;
                    }
                    R.Close();
                    fs.Close();
                }
                else
                {

                    initNames();
                    m_RegistrationFormRef.ShowDialog();
                }
                // Set after a successful read, so the next save rewrites the file in the current
                // layout whatever version was loaded.
                m_GlobalData.databaseVersion = m_databaseVersion;
            }
            catch (Exception)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                retVal = false;
                // Any read error, including a truncated file, opens the registration dialog as a
                // missing file does, and the new admin's database is written over the file.
                initNames();
                m_RegistrationFormRef.ShowDialog();
            }

            return retVal;
        }

        public int getDbVersion()
        {
            return m_databaseVersion;
        }
        
        
        
        /// <summary>
        /// Overwrites slot 0 with the admin and resets global settings. The first save then
        /// rewrites the file in the current layout.
        /// </summary>
        public bool startNewDataBase(string adminName, string adminPass, string adminMail)
        {
            m_GlobalData.UserData[0] = new t_UserData(adminName, adminPass,adminMail);
            m_GlobalData.updatedUserData[0] = new t_UserData(adminName, adminPass, adminMail);
            m_GlobalData.SyncUserData[0] = new t_UserData(adminName, adminPass, adminMail);
            for (int i = 0; i < 7; i++)
            {
                m_GlobalData.UserData[0].dailyData[i].MinPerDay = 60;
                m_GlobalData.UserData[0].dailyData[i].StrtHr[0] = 0;
                m_GlobalData.UserData[0].dailyData[i].StrtMin[0] = 0;
                m_GlobalData.UserData[0].dailyData[i].EndHr[0] = 23;
                m_GlobalData.UserData[0].dailyData[i].EndMin[0] = 59;
            }
            // Matches today's 60-minute allowance: 60 * 60 * 1000 = 3,600,000 ms.
            m_GlobalData.UserData[0].LeftOverTime = 3600000;
            m_GlobalData.NumOfCup = 0;
            m_GlobalData.currentUser = 0;
            m_GlobalData.m_hwOk = false;
            m_GlobalData.m_SystemMail = adminMail;
            m_GlobalData.m_License = "XXXX-XXXX-XXXX-XXXX";
            m_GlobalData.m_server = "server.example";
            m_GlobalData.m_repType = reportTyp.eWeekly;
            m_GlobalData.m_LicenseType = -1;
            m_GlobalData.NumUsers = 1;
            m_GlobalData.databaseVersion = getDbVersion();
            m_GlobalData.UpdateNumber = 0;
            m_GlobalData.baseSpeed = 1.0;
            m_GlobalData.HwPortName = "";
            // One coupon is worth 3,600,000 ms, the same 60 minutes.
            m_GlobalData.cupponValue = 3600000;
            m_GlobalData.m_checkTimeValidity = true;
            m_GlobalData.installDay = DateTime.Today;
            m_GlobalData.HwType = HwType.eSerial;
          
            return saveToFile();
        }

        /// <summary>
        /// Writes the whole database in one fixed order. loadVersion reads the same fields in the
        /// same order with no tags or lengths. Any field added, removed or moved here needs the
        /// matching change in loadVersion, a new file version and a new case in loadFromFile.
        /// </summary>
        public bool saveToFile()
        {
            int i = 0;
            
            bool retVal = true;
            FileStream fs = null;
            int j, k, l, m;
            // An empty user list is still written; only the return value reports it.
            if (m_GlobalData.NumUsers == 0)
            {
                retVal = false;
                
            }

            // thisLock serialises saves and report writes made through this instance.
            lock(thisLock)
            {

                // FileMode.CreateNew and FileMode.Open do not create the PelneTra folder,
                // so that folder must already exist.
                if (!System.IO.File.Exists(_File))
                {
                    fs = new FileStream(_File, FileMode.CreateNew);
                }
                else
                {
                    fs = new FileStream(_File, FileMode.Open);
                }
                BinaryWriter R = new BinaryWriter(fs);
                // The file is opened without truncation. A save shorter than the previous one
                // leaves old bytes after the new end. The loader reads by counts, so it never
                // reaches them.
                R.Seek(0, SeekOrigin.Begin);

                R.Write(m_GlobalData.databaseVersion);
                R.Write(m_GlobalData.UpdateNumber);
                R.Write(m_GlobalData.spareBool);
                R.Write(m_GlobalData.NumUsers);
                R.Write(m_GlobalData.NumOfCup);
                // The loader reads and discards this field, so its value has no effect. The four
                // bytes must stay to keep every later field aligned.
                R.Write(2000);
                R.Write((Int32)m_GlobalData.eLang);
                R.Write(m_UpdateDay);
                R.Write(m_GlobalData.HwPortName);
                R.Write(m_GlobalData.m_hwOk);
                R.Write(m_GlobalData.m_SystemMail);
                // The "d" format in the invariant culture must match the ParseExact in
                // loadinstallDay. Any other format makes the load fall back to today.
                R.Write(m_GlobalData.installDay.ToString("d", CultureInfo.InvariantCulture));
                R.Write(m_GlobalData.m_License);
                R.Write(m_GlobalData.m_LicenseType);
                R.Write(m_GlobalData.cupponValue);
                R.Write(m_GlobalData.m_checkTimeValidity);
                R.Write((Int32)m_GlobalData.m_repType);
                R.Write(m_GlobalData.m_PrevDay);
                R.Write(m_GlobalData.m_PrevWeek);
                R.Write(m_GlobalData.m_PrevMonth);
                R.Write(m_GlobalData.m_server);
                R.Write((Int32)m_GlobalData.HwType);

                // Per-user block. Its order must match the loop in loadVersion field for field.
                for (i = 0; i < m_GlobalData.NumUsers; i++)
                {
                    R.Write(m_GlobalData.UserData[i].Credit);
                    R.Write(m_GlobalData.UserData[i].CurrPadlingCnt);
                    R.Write(m_GlobalData.UserData[i].CupponTime);
                    R.Write(m_GlobalData.UserData[i].LeftOverTime);
                    R.Write(m_GlobalData.UserData[i].Name);
                    R.Write(m_GlobalData.UserData[i].Password);
                    R.Write(m_GlobalData.UserData[i].UpdateCounter);
                    R.Write(m_GlobalData.UserData[i].Email);

                    R.Write(m_GlobalData.UserData[i].dailyData[0].MinPerDay);
                    R.Write(m_GlobalData.UserData[i].dailyData[1].MinPerDay);
                    R.Write(m_GlobalData.UserData[i].dailyData[2].MinPerDay);
                    R.Write(m_GlobalData.UserData[i].dailyData[3].MinPerDay);
                    R.Write(m_GlobalData.UserData[i].dailyData[4].MinPerDay);
                    R.Write(m_GlobalData.UserData[i].dailyData[5].MinPerDay);
                    R.Write(m_GlobalData.UserData[i].dailyData[6].MinPerDay);

                    // Seven days by three windows, each as start hour, start minute, end hour, end
                    // minute. This is the layout read for file versions 13 and later.
                    for (j = 0; j < 7; j++)
                    {
                        for (k = 0; k < 3; k++)
                        {
                            R.Write(m_GlobalData.UserData[i].dailyData[j].StrtHr[k]);
                            R.Write(m_GlobalData.UserData[i].dailyData[j].StrtMin[k]);
                            R.Write(m_GlobalData.UserData[i].dailyData[j].EndHr[k]);
                            R.Write(m_GlobalData.UserData[i].dailyData[j].EndMin[k]);
                        }
                    }

                    // Usage and pedaling values are interleaved per slot, 32 pairs per user,
                    // matching loadUsageReport.
                    for (l = 0; l < m_GlobalData.UserData[i].dailyPedalingReport.Length; l++)
                    {
                        R.Write(m_GlobalData.UserData[i].dailyUsageReport[l]);
                        R.Write(m_GlobalData.UserData[i].dailyPedalingReport[l]);
                    }

                    R.Write(m_GlobalData.UserData[i].dailyData[0].updateCount);
                    R.Write(m_GlobalData.UserData[i].dailyData[1].updateCount);
                    R.Write(m_GlobalData.UserData[i].dailyData[2].updateCount);
                    R.Write(m_GlobalData.UserData[i].dailyData[3].updateCount);
                    R.Write(m_GlobalData.UserData[i].dailyData[4].updateCount);
                    R.Write(m_GlobalData.UserData[i].dailyData[5].updateCount);
                    R.Write(m_GlobalData.UserData[i].dailyData[6].updateCount);
                    R.Write(m_GlobalData.UserData[i].m_UpdateDay);
                    R.Write(m_GlobalData.UserData[i].minimumPedalingSpeed);
                    R.Write(m_GlobalData.UserData[i].NumOfPedalingPerCupon);

                }

                // The count was written in the header above, so the loader knows how many entries
                // follow.
                if (m_GlobalData.NumOfCup > 0)
                {
                    for (m = 0; m < m_GlobalData.NumOfCup; m++)
                    {
                        R.Write(m_GlobalData.CupArray[m]);
                    }
                }

                R.Close();
                fs.Close();
                // Handlers run while the lock is still held. The lock is re-entrant on the same
                // thread, so a handler that saves again re-enters this method.
                if (null != DatabaseEvent)
                {
                    setDebugVal(1001);
                    DatabaseEvent(this, EventArgs.Empty);
                }
            }
           
            return retVal;
        }

        public int getNumUsers()
        {
            return m_GlobalData.NumUsers;
        }

        /// <summary>
        /// Out-of-range indexes get the placeholder text instead of throwing; the same applies to
        /// the email and name getters below.
        /// </summary>
        public string getUserPass(UInt32 index)
        {
            if (index<m_GlobalData.NumUsers)
            {
                return m_GlobalData.UserData[index].Password;
            }

            return "new user";
        }

        public string getUserEmail(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
            {
                return m_GlobalData.UserData[index].Email;
            }

            return "new user";
        }
        public string getUserName(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
            {
                return m_GlobalData.UserData[index].Name;
            }

            return "new user";
        }

        /// <summary>
        /// A negative index gets seven default entries whose hour and minute arrays are unset.
        /// </summary>
        public SelectionTable.TimeSelect.dayLimits[] getUsrLimits(int index)
        {
            if (index < 0)
            {
                return (new SelectionTable.TimeSelect.dayLimits[7]);
            }
            return m_GlobalData.UserData[index].dailyData;
        }

        public long getUserUpdateTime(UInt32 index)
        {
            return m_GlobalData.UserData[index].logInTime;
        }

        public int getcupponValue()
        {
            return (int)m_GlobalData.cupponValue;
        }

        /// <summary>
        /// The comparison ignores case through ToLower, so names differing only in case count as
        /// the same user.
        /// </summary>
        public int getUserIdx(String usrName)
        {
            int retVal = -1;
            for (int i = 0; i < m_GlobalData.NumUsers; i++)
            {
                if (usrName.ToLower() == m_GlobalData.UserData[i].Name.ToLower())
                {
                    retVal = i;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// 40 is outside 1..31, so for an unknown user it never equals today's day of month.
        /// </summary>
        public int getUpdateDay(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
            {
                return m_GlobalData.UserData[index].m_UpdateDay;
            }

            return 40;
        }
        
        public string getUserPassword(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
                return m_GlobalData.UserData[index].Password;

            return "";
        }

        public Int32 getUserLeftOverTime(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
                return m_GlobalData.UserData[index].LeftOverTime;

            return 0;
        }

        public void setUserCupponTime(UInt32 index, UInt32 cupponTime, bool fromSqlUpdat = false)
        {
            m_GlobalData.UserData[index].CupponTime = (int)cupponTime;
            if (null != DatabaseEvent)
            {
                setDebugVal(1005);
                DatabaseEvent(this, EventArgs.Empty);
            }
            saveToFile();
        }

        /// <summary>
        /// Total usable milliseconds: today's remainder plus coupon time plus unspent credits at
        /// cupponValue each.
        /// </summary>
        public int getUserPotetialTime(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
            {
                // The product is formed in long so a large credit count does not overflow int
                // before the cast. Example: 2 credits at 3,600,000 gives 7,200,000.
                return m_GlobalData.UserData[index].LeftOverTime + m_GlobalData.UserData[index].CupponTime + (int)(m_GlobalData.UserData[index].Credit * (long)m_GlobalData.cupponValue);
            }

            return 0;
        }

        public int getUserTotalTime(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
            {
                return m_GlobalData.UserData[index].LeftOverTime + m_GlobalData.UserData[index].CupponTime;
            }

            return 0;
        }

        public int getUserCupponTime(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
            {
                return m_GlobalData.UserData[index].CupponTime;
            }

            return 0;
        }

        /// <summary>
        /// Adds to the usage slot for today's day of month.
        /// </summary>
        public void updataPedalingTime(UInt32 index, int usetime)
        {
            m_GlobalData.UserData[index].dailyUsageReport[DateTime.Now.Day] += usetime;
        }

        /// <summary>
        /// Spends usage from today's remainder. handleNegative then borrows any shortfall from
        /// coupon time and credits. Nothing is saved here.
        /// </summary>
        public void updataUsageTime(UInt32 index, int usetime)
        {

            m_GlobalData.UserData[index].LeftOverTime -= usetime;
            handleNegative(m_GlobalData.UserData[index]);
            m_GlobalData.UserData[index].dailyUsageReport[DateTime.Now.Day] += usetime;


            if (null != DatabaseEvent)
            {
                setDebugVal(1005);
                DatabaseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows the message, raises the event, then blocks the calling thread for 86,400,000 ms
        /// (24 h) before raising KeyboardEvent.
        /// </summary>
        public void handleCriticalException(string exception)
        {
            MessageBox.Show("Critical fault - Pelnetra will now exit");

            if (null != DatabaseEvent)
            {
                setDebugVal(1020);
                DatabaseEvent(this, EventArgs.Empty);
            }
            m_sqlClientRef.sendMail("support@mail.example", "Support", "critical Fault from: "+getSystemEmail(), exception, null);
            Thread.Sleep(86400000);
            setDebugVal(101);
            if (null != KeyboardEvent)
            {
                KeyboardEvent(this, EventArgs.Empty);
            }
        }

        public void setCupVal(UInt32 val)
        {
            m_GlobalData.cupponValue = val;
        }

        private int DebugVal;

        /// <summary>
        /// Handlers read this code through getDebugVal to tell which change raised DatabaseEvent.
        /// It must be set before raising.
        /// </summary>
        public void setDebugVal(int Val)
        {
            DebugVal = Val;
        }
        public int getDebugVal()
        {
            return DebugVal;
        }

        static private Int64 m_userlastUpdateTime;
        public void setLastUpdateTime(Int64 Val)
        {
            m_lastUpdateTime = Val;
        }

        /// <summary>
        /// Both values come from ToBinary on local times, which carry the same kind flag. Their
        /// difference is therefore in 100 ns ticks, and dividing by 1E7 gives whole seconds.
        /// Integer division makes this true for updates up to just under two seconds old. A stored
        /// time later than now returns false.
        /// </summary>
        public bool isUserUpdated()
        {
            Int64 Diff = DateTime.Now.ToBinary();
            if (Diff > m_lastUpdateTime)
            {
                if (((Diff - m_lastUpdateTime)/(long)1E7) < 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// credit is added as a change and the result is floored at 0, while cupponTime replaces
        /// the stored value. The save runs even for an out-of-range index.
        /// </summary>
        public void setUserCreditAndCupponTime(UInt32 index, Int32 credit, Int32 cupponTime)
        {
            if (index < m_GlobalData.NumUsers)
            {
                m_GlobalData.UserData[index].Credit += credit;
                if (m_GlobalData.UserData[index].Credit < 0)
                {
                    m_GlobalData.UserData[index].Credit = 0;
                }
            
                m_GlobalData.UserData[index].CupponTime = cupponTime;
            }
            saveToFile();
        }
        /// <summary>
        /// ToBinary differences are in 100 ns ticks; dividing by 10,000 gives milliseconds, the
        /// unit used for time balances.
        /// </summary>
        public UInt32 getTimePastFromMinimize()
        {
            return (UInt32)((DateTime.Now.ToBinary() - m_MinimizeEventTime) / 10000);
        }

        Int64 m_MinimizeEventTime;
        public int m_MinimizeTime;
        public void saveMinimizeTime(int minimizeTime)
        {
            m_MinimizeEventTime = DateTime.Now.ToBinary();
            m_MinimizeTime = minimizeTime;
        }

        /// <summary>
        /// Checked only while the window is not maximised. The event fires when the requested break
        /// is longer than all the time the user could still draw on.
        /// </summary>
        public void checkIfCanUseComputer(UInt32 index)
        {
            if(!ScreenMaxSize)
            {
            if ((m_MinimizeTime > 0) && (m_MinimizeTime > getUserPotetialTime(index)))
                {
                    if (null != DatabaseEvent)
                    {
                        setDebugVal(1006);
                        DatabaseEvent(this, EventArgs.Empty);
                    }

                }
            }
        }

        /// <summary>
        /// Adds a change without a floor, unlike setUserCreditAndCupponTime.
        /// </summary>
        public void setUserCredit(UInt32 index, Int32 credit)
        {

            if (index < m_GlobalData.NumUsers)
            {
                m_GlobalData.UserData[index].Credit += credit;
                

            }
            saveToFile();
            if (null != DatabaseEvent)
            {
                setDebugVal(1000);
                DatabaseEvent(this, EventArgs.Empty);
            }
        }

        public UInt32 getUpdateCnt(UInt32 index)
        {
            UInt32 updtaeVal = 0;
            if (index < m_GlobalData.NumUsers)
                 updtaeVal =  m_GlobalData.UserData[index].UpdateCounter;

            return updtaeVal;
        }

        public UInt32 getCurrPadlingTime(UInt32 index)
        {
            UInt32 cntVal = 0;
            if (index < m_GlobalData.NumUsers)
                cntVal = m_GlobalData.UserData[index].CurrPadlingCnt;

            return cntVal;
        }

        /// <summary>
        /// Share of the way to the next coupon, clamped to 0..100. Example: 600 of 1200 gives 50.
        /// </summary>
        public double getCupponnGainPrecentage(UInt32 userIdx)
        {
            double retVal = 0;

            if (userIdx < m_GlobalData.NumUsers)
            {
                retVal = (100.0 * (m_GlobalData.UserData[userIdx].CurrPadlingCnt)) / (m_GlobalData.UserData[userIdx].NumOfPedalingPerCupon);
                if (retVal > 100.0)
                {
                    retVal = 100;
                }
                else if (retVal < 0)
                {
                    retVal = 0;
                }
            }
            else
            {
                retVal = 0;
            }
            return retVal;
        }
        public int getUserCredit(UInt32 index)
        {
            if (index < m_GlobalData.NumUsers)
            {
                return m_GlobalData.UserData[index].Credit;
            }

            return 0;
        }

        public LangEnum getLanguagh()
        {
            return m_GlobalData.eLang;
        }

        public void setLanguagh(LangEnum lang)
        {
            m_GlobalData.eLang = lang;
            saveToFile();
        }
        /// <summary>
        /// From the server the count is set as an absolute value and never earns credit. Locally it
        /// is a delta that adds up toward the next coupon. Indexes outside the user list are
        /// ignored.
        /// </summary>
        public void setCurrPadlingTime(int userIdx, int PaddleCnt, bool fromSqlUpdat = false)
        {
            if ((userIdx<0) || (userIdx>=m_GlobalData.NumUsers))
	        {
		        return;
	        }
            if (fromSqlUpdat)
            {
                m_GlobalData.UserData[userIdx].CurrPadlingCnt = (UInt32)PaddleCnt;
            }
            else
            {
                m_GlobalData.UserData[userIdx].CurrPadlingCnt += (UInt32)PaddleCnt;
                // On reaching the threshold exactly one credit is added and the count restarts at
                // 0; the excess is dropped. Example: threshold 1200, count 1150 + 80 = 1230, so
                // credit + 1 and count 0.
                if (m_GlobalData.UserData[userIdx].CurrPadlingCnt >= m_GlobalData.UserData[userIdx].NumOfPedalingPerCupon)
                {
                    setUserCredit((UInt32)userIdx,1);
                    m_GlobalData.UserData[userIdx].CurrPadlingCnt = 0;
                }
            }
            // Slot by day of month (1..31). For a server update this adds the absolute count, not
            // a delta.
            m_GlobalData.UserData[userIdx].dailyPedalingReport[DateTime.Now.Day]+=PaddleCnt;
		    saveToFile();
        }

        private int m_BaseCounter = 0;

        /// <summary>
        /// Returns the counter's growth since the previous call and moves the baseline to the
        /// current value. If the counter went backwards the result is 0, but the baseline still
        /// follows the new value.
        /// </summary>
        public int getCurrPadlingCnt()
        {
            int retval =  m_GlobalData.m_Counter-m_BaseCounter;
            m_BaseCounter = m_GlobalData.m_Counter;
            if (retval < 0)
	        {
		        retval = 0;
	        }
            return retval;
        }
       
       public void setCurrPadlingCnt(int padCnt)
       {
           m_GlobalData.m_Counter = padCnt;
       }

       public void handleSqlUpdate(int usrIdx, int usrCredit, UInt32 userUpdCnt)
       {
           handleSqlUpdate(usrIdx, usrCredit,  userUpdCnt, DateTime.Now);
       }

       /// <summary>
       /// Merges a credit value fetched from the server into the staged copy in updatedUserData.
       /// Nothing reaches UserData until setUpdtedData runs. In every branch the staged counter
       /// ends up one above the counter that won, so the next exchange can tell which side is
       /// newer.
       /// </summary>
       public void handleSqlUpdate(int usrIdx, int usrCredit, UInt32 userUpdCnt, DateTime time)
       {
           if (m_GlobalData.UserData[usrIdx].UpdateCounter == 0)
           {
               // manager did not update data
               m_GlobalData.updatedUserData[usrIdx].Credit = usrCredit;
               m_GlobalData.updatedUserData[usrIdx].UpdateCounter = userUpdCnt+1;
           }
           else
           {
               // SyncUserData holds the credit and counter as they were at the last applied sync.
               // A zero counter here means no sync has been applied since load, because
               // loadVersion creates these entries fresh. Once a sync exists, the local change
               // since then is added to the server value. Example: server 5, local 3, last synced
               // 2, so the staged credit is 5 + (3 - 2) = 6.
               if (m_GlobalData.SyncUserData[usrIdx].UpdateCounter == 0)
               {
                   // A strictly larger server counter wins. On a tie the local data is kept and
                   // today's allowance is reset first if the day changed.
                   if (userUpdCnt > m_GlobalData.UserData[usrIdx].UpdateCounter)
                   {
                       // prev data is older
                       m_GlobalData.updatedUserData[usrIdx].Credit = usrCredit;
                       m_GlobalData.updatedUserData[usrIdx].UpdateCounter = userUpdCnt + 1;
                   }
                   else
                   {
                       // prev data is newer
                       setNewDayUserlimits(time,usrIdx);
                       m_GlobalData.updatedUserData[usrIdx].Credit = m_GlobalData.UserData[usrIdx].Credit;
                       m_GlobalData.updatedUserData[usrIdx].UpdateCounter = m_GlobalData.UserData[usrIdx].UpdateCounter + 1;
                   }
               }
               else
               {
                   // keep change 
                   m_GlobalData.updatedUserData[usrIdx].Credit = usrCredit + (m_GlobalData.UserData[usrIdx].Credit - m_GlobalData.SyncUserData[usrIdx].Credit);
                   m_GlobalData.updatedUserData[usrIdx].UpdateCounter = userUpdCnt + 1;

                   // Adding the local change can leave the staged credit negative. This applies
                   // the same borrow and zeroing rules as local usage, but to the staged copy
                   // only.
                   handleNegative(m_GlobalData.updatedUserData[usrIdx]);
               }
           }
       }

       /// <summary>
       /// Brings a user's balance back to non-negative. A LeftOverTime deficit is first moved into
       /// CupponTime. While CupponTime is below zero, one credit is spent per cupponValue added.
       /// Example: LeftOverTime -5000, CupponTime 2000, Credit 1, cupponValue 3,600,000 gives
       /// CupponTime 3,597,000 and Credit 0.
       /// </summary>
       public void handleNegative(t_UserData usrData)
       {
           if (usrData.LeftOverTime < 0)
           {
               usrData.CupponTime += usrData.LeftOverTime;
               usrData.LeftOverTime = 0;
           }

           while (usrData.CupponTime < 0)
           {
               // With a zero cupponValue the loop could never raise CupponTime. This branch zeroes
               // everything instead, which also ends the loop.
               if (m_GlobalData.cupponValue > 0)
               {
                   usrData.CupponTime += (int)m_GlobalData.cupponValue;
                   usrData.Credit--;
               
               }
               else
               {
                   usrData.CupponTime = 0;
                   usrData.LeftOverTime = 0;
                   usrData.Credit = 0;
               }
           }

           // If the borrowing drove Credit below zero, the whole balance is cleared rather than
           // left owing.
           if (usrData.Credit < 0)
           {
               usrData.LeftOverTime = 0;
               usrData.CupponTime = 0;
               usrData.Credit = 0;
           }
       }

       public bool isOnline()
       {
           return m_GlobalData.m_online;
       }

       /// <summary>
       /// State changes only while DatabaseEvent has a subscriber; the event itself is not raised
       /// here.
       /// </summary>
       public void setOnline(bool online)
       {
           if (null != DatabaseEvent)
           {
               if (online)
               {
                   setDebugVal(1010);
                   if (!m_GlobalData.m_online)
                   {
                       m_GlobalData.m_online = online;
                   }
               }
               else
               {
                   setDebugVal(1011);
                   if (m_GlobalData.m_online)
                   {
                       m_GlobalData.m_online = online;
                   }
               }
           }
       }
       /// <summary>
       /// Subtracts one full daily allowance, and only if today's reset has already happened. No
       /// floor is applied here.
       /// </summary>
       public void DecreaseNewDayUserlimits(int usrIdx)
       {
           if (m_GlobalData.UserData[usrIdx].m_UpdateDay == DateTime.Now.Day)
           {
               m_GlobalData.UserData[usrIdx].LeftOverTime -= (m_GlobalData.UserData[usrIdx].dailyData[(int)DateTime.Now.DayOfWeek].MinPerDay) * 60 * (1000);
           }
       }


       public void handleNewDay()
       {
           handleNewDay(DateTime.Now);
       }
       public void handleNewDay(DateTime  time)
       {
           // Daily reports do not clear anything. Monthly clearing is done only in handleNewMonth.
           if (m_GlobalData.m_PrevDay != time.Day)
           {
               m_GlobalData.m_PrevDay = time.Day;
               if (m_GlobalData.m_repType == reportTyp.eDaily)
               {
                   CreateUsersReports();
               }
               saveToFile();
           }
       }

       public void handleNewWeek()
       {
           handleNewWeek(DateTime.Now);
       }

       public void handleNewWeek(DateTime  time)
       {
           // Weeks are DayOfYear / 7 buckets. Days 1 to 6 fall in bucket 0 and days 7 to 13 in
           // bucket 1. The change fires when the bucket number differs, including the drop to 0 at
           // the start of a year, not on a fixed weekday. m_PrevWeek must be computed the same way
           // wherever it is set.
           if (m_GlobalData.m_PrevWeek != (time.DayOfYear / 7))
           {
               m_GlobalData.m_PrevWeek = time.DayOfYear / 7;
               if (m_GlobalData.m_repType == reportTyp.eWeekly)
               {
                   CreateUsersReports();
               }
               saveToFile();
           }
       }

       public void handleNewMonth()
       {
           handleNewMonth(DateTime.Now);
       }
       public void handleNewMonth(DateTime time)
       {
           if(m_GlobalData.m_PrevMonth != time.Month)
           {
               m_GlobalData.m_PrevMonth = time.Month;
               // The report is built before the loop below clears the arrays it reads. Reversing
               // the order would email an empty month.
               if (m_GlobalData.m_repType == reportTyp.eMonthly)
               {
                   CreateUsersReports();
               }
               // clear monthly data
               for (int i = 0; i < m_GlobalData.NumUsers;i++ )
               {
                   for (int j = 0; j < m_GlobalData.UserData[i].dailyPedalingReport.Length; j++)
                   {
                       m_GlobalData.UserData[i].dailyPedalingReport[j] = 0;
                       m_GlobalData.UserData[i].dailyUsageReport[j] = 0;
                   }
               }
               saveToFile();
           }
       }

       public void setNewDayUserlimits(int usrIdx, bool foceUpd = false)
       {
           setNewDayUserlimits(DateTime.Now, usrIdx, foceUpd);
       }

       /// <summary>
       /// Resets the daily allowance once per day: LeftOverTime becomes that weekday's MinPerDay in
       /// milliseconds. Unused time from earlier days is replaced, not carried over. foceUpd resets
       /// even on the same day.
       /// </summary>
       private void setNewDayUserlimits(DateTime time, int usrIdx, bool foceUpd = false)
       {
           // Only the day of month is compared, not month or year. The -5 default for old files
           // never equals a real day, so it always triggers a reset.
           if ((m_GlobalData.UserData[usrIdx].m_UpdateDay != time.Day) || foceUpd)
           {
               m_GlobalData.UserData[usrIdx].m_UpdateDay = time.Day;
               // Minutes to milliseconds. Example: 45 min gives 45 * 60 * 1000 = 2,700,000.
               m_GlobalData.UserData[usrIdx].LeftOverTime = (m_GlobalData.UserData[usrIdx].dailyData[(int)time.DayOfWeek].MinPerDay) * 60 * (1000);
               if (null != DatabaseEvent)
               {
                   setDebugVal(1001);
                   DatabaseEvent(this, EventArgs.Empty);
               }

           }
       }


       /// <summary>
       /// A negative index gives null; an index past the array throws.
       /// </summary>
       public t_UserData getUserData(int usrIdx)
       {
           if (usrIdx >= 0)
           {
               return m_GlobalData.UserData[usrIdx];
           }
           return null;
       }

       /// <summary>
       /// Fills the language folder's template and writes "&lt;user name&gt; SingleUserReport.htm"
       /// next to it. Returns an empty string when the template is missing or anything throws, and
       /// callers treat that as failure.
       /// </summary>
       public string createUserReport(UInt32 usrIdx)
       {
           string retval = getUserName(usrIdx);
           string admin = getUserName(0);
           string myPc = Environment.MachineName;
           string srcPath = getFullPathName() + "SingleUserReportSrc.htm";
           string reportPath = string.Empty;

           try
           {
               if (File.Exists(srcPath))
               {
                   string textToWrite = File.ReadAllText(srcPath);
                   // AdminName is replaced before UserName, so an admin name containing "UserName"
                   // would also be replaced by the user's name.
                   textToWrite = textToWrite.Replace("AdminName", admin);
                   textToWrite = textToWrite.Replace("ComputerName", myPc);
                   textToWrite = textToWrite.Replace("UserName", retval);
                   int totalUsageMin = 0;
                   int totalpedalCnt = 0;

                   // Starts at 1 because slots are indexed by day of month (1..31). Slot 0 of the
                   // 32-entry arrays is not reported.
                   for (int i = 1; i < m_GlobalData.UserData[usrIdx].dailyUsageReport.Length; i++)
                   {
                       string compUsageInMin = "CompTm";
                       string dailyPedalCnt = "PedalTm";

                       // Days 1 to 3 use two-digit placeholders (CompTm01, PedalTm03). This stops
                       // "CompTm1" from also matching inside CompTm10..19, "CompTm2" inside
                       // CompTm20..29, and "CompTm3" inside CompTm30 and CompTm31. Days 4 to 9
                       // have no two-digit day sharing their prefix, so they stay single-digit.
                       // The template must use the same names.
                       if (i < 4)
                       {
                           compUsageInMin += "0";
                           dailyPedalCnt += "0";
                       }
                       compUsageInMin += i.ToString();
                       dailyPedalCnt += i.ToString();

                       
                       // Usage is stored in milliseconds and is truncated to whole minutes here,
                       // then shown as hours "::" minutes. Example: 5,430,000 ms gives 90 min,
                       // shown as "1::30". The total adds the truncated minutes, so it can be
                       // lower than the sum of the raw milliseconds.
                       int usageMinutes = (m_GlobalData.UserData[usrIdx].dailyUsageReport[i] / (1000 * 60));
                       totalUsageMin += usageMinutes;
                       string compUsageString = ((usageMinutes / 60).ToString() + "::" + (usageMinutes % 60).ToString());
                       textToWrite = textToWrite.Replace(compUsageInMin, compUsageString);
                       textToWrite = textToWrite.Replace(dailyPedalCnt, m_GlobalData.UserData[usrIdx].dailyPedalingReport[i].ToString());
                       totalpedalCnt += m_GlobalData.UserData[usrIdx].dailyPedalingReport[i];
                   }

                   string totalCompUsageString = ((totalUsageMin / 60).ToString() + "::" + (totalUsageMin % 60).ToString());
                   textToWrite = textToWrite.Replace("TotalPedal", totalpedalCnt.ToString());
                   textToWrite = textToWrite.Replace("TotalComp", totalCompUsageString);

                   reportPath = getFullPathName() + retval + " SingleUserReport.htm";
                   lock (thisLock)
                   {
                       File.WriteAllText(reportPath, textToWrite);
                   }
               }
           }
           catch (Exception ex)
           {
               handleException(ex.ToString());
           }
           return reportPath;

       }
       
       /// <summary>
       /// Sends only reports already on disk from an earlier CreateUsersReports; missing files are
       /// skipped. The name built here must match the one createUserReport writes. Errors are
       /// swallowed, so nothing reports a failed send.
       /// </summary>
       public void resendUserReport()
       {
           try
           {
               List<string> attachmentsList = new List<string>();
               for (UInt32 i = 0; i < getNumUsers(); i++)
               {
                   string reportPath = "userName SingleUserReport.htm";
                   reportPath = reportPath.Replace("userName", getUserName(i));
                   reportPath = getFullPathName() + "\\" + reportPath;
                   if (File.Exists(reportPath))
                   {
                       attachmentsList.Add(reportPath);
                   }
               }

               m_sqlClientRef.sendMail(getSystemEmail(), getUserName(0), "Usage Report", "This is a monthly usage report from PelneTra", attachmentsList);
           }
           catch (Exception)
           {
           }
       }

       /// <summary>
       /// Appends to log.txt in the current working directory and mails the text with the log
       /// attached. Every failure here is swallowed so that reporting an error cannot throw again.
       /// </summary>
       public void handleException(string exString)
       {
           try
           {
               string filename= @"log.txt";
               StreamWriter sw = new StreamWriter(filename,true);
               sw.WriteLine(exString + " " + DateTime.Now.ToString());
               sw.Close();

               List<string> attachmentsList = new List<string>();
               attachmentsList.Add("log.txt");
               m_sqlClientRef.sendMail("support@mail.example", "Support", "critical Fault from: " + getSystemEmail(), exString, attachmentsList);
           }
           catch (Exception)
           {
           }
       }

       /// <summary>
       /// Builds every user's report and sends them in one mail to the system address. Returns
       /// false if any report could not be built. The subject and body come from Names[161] and
       /// Names[162], so initNames must have run for a selected language.
       /// </summary>
       public bool CreateUsersReports()
       {
           bool userinfoSent = true;
           try
           {
               List<string> attachmentsList = new List<string>();
               for (UInt32 i = 0; i < getNumUsers(); i++)
               {
                   string reportPath = createUserReport(i);
                   if (reportPath != string.Empty)
                   {
                       attachmentsList.Add(reportPath);
                   }
                   else
                   {
                       MessageBox.Show("Fail to send report");
                       userinfoSent = false;
                   }

               }

               m_sqlClientRef.sendMail(getSystemEmail(), getUserName(0), Names[161] + Environment.MachineName, Names[162], attachmentsList);
               // A mail is still sent with whatever reports were built; the count check only
               // affects the return value.
               if (attachmentsList.Count != m_GlobalData.NumUsers)
               {
                   userinfoSent = false;
               }
           }
           catch (Exception e)
           {
               userinfoSent = false;
               handleException(e.ToString());
           }

           return userinfoSent;
       }

        /// <summary>
        /// Applies the values staged by handleSqlUpdate. It then records them in SyncUserData as
        /// the new sync baseline, so the next merge counts local changes from this point.
        /// </summary>
        public void setUpdtedData(int usrIdx)
        {
            m_GlobalData.UserData[usrIdx].Credit = m_GlobalData.updatedUserData[usrIdx].Credit;
            m_GlobalData.UserData[usrIdx].UpdateCounter = m_GlobalData.updatedUserData[usrIdx].UpdateCounter;
            m_GlobalData.SyncUserData[usrIdx].Credit = m_GlobalData.UserData[usrIdx].Credit;
            m_GlobalData.SyncUserData[usrIdx].UpdateCounter = m_GlobalData.UserData[usrIdx].UpdateCounter;
            saveToFile();
            checkIfCanUseComputer((uint)usrIdx);
            setDebugVal(1000);
            if (null != DatabaseEvent)
            {
               DatabaseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fills UI strings by fixed index for the current language. Indexes 62 to 69 and 77 to 78
        /// are never set. Chinese leaves out 86, 166 and 167. Entries this language does not set
        /// keep their earlier value, or null, so callers must allow for missing text.
        /// </summary>
        private void initNames()
        {
            if (m_GlobalData.eLang == LangEnum.eHebrew)
            {
                Names[0] = "סיסמא";
                Names[1] = "מנהל";
                Names[2] = "הגדרות";
                Names[3] = "רענן";
                Names[4] = "בשביל הכיף";
                Names[5] = "תן לי זמן";
                Names[6] = "טען קופונים";
                Names[7] = "חיישן תקין";
                Names[8] = "התראת סיום";
                Names[9] = "נשארו 5 דקות";
                Names[10] = "נשארה 1 דקה";
                Names[11] = "נשארו 10 שניות";
                Names[12] = "נשארו 5 שניות";
                Names[13] = "בדוק חמרה";
                Names[14] = "שמור";
                Names[15] = "הגדר משתמשים";
                Names[16] = "הגדרות כלליות";
                Names[17] = "הגדרות חמרה";
                Names[18] = "הגדרות";
                Names[19] = "הוסף משתמש";
                Names[20] = "הוסף משתמש חדש";
                Names[21] = "מחק את המשתמש הנבחר";
                Names[22] = "שם משתמש";
                Names[23] = "עדכן מזהה המשתמש";
                Names[24] = "סיסמת מנהל שגויה";
                Names[25] = "סיסמא שגויה";
                Names[26] = "האם להשתמש בקופון?";
                Names[27] = "אין זמן";
                Names[28] = "חרגת משעות השימוש";
                Names[29] = "              רישום מנהל המחשב";
                Names[30] = " שם מנהל המחשב באנגלית";
                Names[31] = "     סיסמת המנהל";
                Names[32] = "  של המנהל לקבלת דיווחים Email";
                Names[33] = "רישום למערכת";
                Names[34] = "שלום ";
                Names[35] = " אנא השב להודעה על מנת להשלים את תהליך הרישום ";
                Names[36] = "השתמש במחשב לשיעורי בית";
                Names[37] = "בקשה לשימוש במחשב לטובת שיעורי בית";
                Names[38] = "מבקש להשתמש במחשב לשיעורי בית";
                Names[39] = "הכנס את הקוד שנשלח להורים";
                Names[40] = "הודעה";
                Names[41] = "להפסקה זמנית של השימוש במחשב - הקלק על הצלמית או על המקש 'ScLk'";
                Names[42] = "תוכל להמשיך מאוחר יותר";
                Names[43] = "סיום";
                Names[44] = "האם לשמור שינויים";
                Names[45] = "החלף קבוצה למשתמש";

                Names[46] = "מספר פידולים לקבלת קופון";
                Names[47] = "ערך הקופון בדקות";
                Names[48] = "בחר משתמש";
                Names[49] = "שעת סיום";
                Names[50] = "שעת התחלה";
                Names[51] = "מספר דקות ביום";
                Names[52] = "תוספת זמן חד פעמית";
                Names[53] = "תוספת קופונים חד פעמית";
                Names[54] = "זמן קבוע בכל יום";

                Names[55] = "ראשון";
                Names[56] = "שני";
                Names[57] = "שלישי";
                Names[58] = "רביעי";
                Names[59] = "חמישי";
                Names[60] = "שישי";
                Names[61] = "שבת";

                Names[70] = "עדכן דואל ראשי";
                Names[71] = "שמור";
                Names[72] = "אין גישה לבסיס הנתונים";
                Names[73] = "קופונים";
                Names[74] = "זמן";
                Names[75] = "מנותק מהשרת";
                Names[76] = "מקבל נתונים";
                Names[79] = "נתוני המשתמש מעודכנים ומסונכרנים לבסיס הנתונים";
                Names[80] = "בחר משתמש";
                Names[81] = "בקשה לעדכון בסיס הנתונים מהרשת";
                Names[82] = "השתמש במחשב במסגרת השעות המותרות";
                Names[83] = "מספר קופונים צבורים - הקופונים ניתנים עיי ההורים או פעילות ספורטיבית ומאפשרים שימוש נוסף במחשב";
                Names[84] = "זמן נותר לשימוש";
                Names[85] = "זמן פעילות ספורטיבית שבוצעה - מאפשר לדרוש מהילדים פעילות ספורטיבית בתמורה לזמן מחשב";
                Names[86] = "השתמש במחשב למטרה חיובית כגון שיעורי בית באישור ההורים - ההורים יקבלו הודעת מייל";
                Names[87] = "הגדרות המערכת - גבולות שימוש וכדומה, לשימוש המנהל בלבד";
                Names[88] = "מציין שאין אפשרות להתקשרות עם השרת באינטרנט - ניתן להשתמש במחשב";
                Names[89] = "הקלד סיסמת משתמש";
                Names[90] = "בחירת נושא";
                Names[91] = "בדיקת ערוץ התקשורת עם האופניים";
                Names[92] = "חיווי על תקינות חיישן הפידול";
                Names[93] = "בחירת ערוץ תקשורת לחיישן הפידול";
                Names[94] = "הגדרת ערך בדקות לכל קופון";
                Names[95] = "הגדרת מספר סיבובי הפדלים הדרושה לקבלת קופון - לבעלי אפני כושר";
                Names[96] = "עדכון המייל הראשי של המערכת - משמש לשליחת הודעות להורים";
                Names[97] = "בחירת משתמש להגדרה";
                Names[98] = "תוספת זמן מיידית למשתמש";
                Names[99] = "תוספת קופונים מיידית למשתמש";
                Names[100] = "הגדרת זמן זהה בכל יום";
                Names[101] = "הגדרת שעת התחלה זהה בכל יום";
                Names[102] = "הגדרת דקת התחלה זהה בכל יום";
                Names[103] = "הגדרת שעת סיום זהה בכל יום";
                Names[104] = "הגדרת דקת סיום זהה בכל יום";
                Names[105] = "שם המשתמש";
                Names[106] = "סיסמת המשתמש";
                Names[107] = "מייל ראשי של המשתמש - משמש להגדרת שיכות לקבוצת משתמשים";
                Names[108] = "שם משתמש חדש או עדכני";
                Names[109] = "סיסמת המשתמש חדשה או עדכנית";
                Names[110] = "מייל ראשי של המשתמש החדש - משמש להגדרת שיכות לקבוצת משתמשים";
                Names[111] = "הוסף משתמש חדש";
                Names[112] = "הסר את המשתמש הנבחר";
                Names[113] = "עדכן את השדות של המשתמש הנבחר";
                Names[114] = "העתק את השדות של המשתמש הנבחר - מיועד לחסוך הקלדה מיותרת בעדכונים והוספת משתמשים";
                Names[115] = "נתוני המשתמש לא מעודכנים";
                Names[116] = "בקשת העדכון מהשרת";
                Names[117] = "קוד אישור לא תקין";
                Names[118] = "נסה שנית";
                Names[119] = "גרסה חדשה זמינה";
                Names[120] = "על מנת לעדכן את הגרסה yes לחץ";
                Names[121] = "http://www.site.example";

                Names[122] = " עודכן ";
                Names[123] = " משתמש ";
                Names[124] = " משתמש ";
                Names[125] = "קבוצת משתמשים";
                Names[126] = " עודכן";
                Names[127] = "הגדר גבולות שימוש";
                Names[128] = "הגדר משתמש חדש";
                Names[129] = "הסר את המשתמש הנבחר";
                Names[130] = "עדכן זיהוי משתמש";
                Names[131] = "עדכן את קבוצת המשתמש";
                Names[132] = "ביטול";
                Names[133] = "הוסף למשתמש קופונים";
                Names[134] = "הוסף למשתמש זמן";
                Names[135] = "ENTER לשימוש במחשב הקש" ;
                Names[136] = "!! הקלד סיסמא";
                Names[137] = "... המתן";
                Names[138] = "רק המנהל יכול לעדכן הגדרות";
                Names[139] = "פנה לתמיכה לקבלת רישיון תקף";
                Names[140] = "הרישיון שלך פג";
                Names[141] = "התחל";
                Names[142] = "הגדרת משתמשים";
                Names[143] = "האם ברצונך להגדיר משתמשים";
                Names[144] = "בדוק חוקיות השעון";
                Names[145] = "אפס שדות";
                Names[146] = "!! הגבר מהירות";
                Names[147] = "חיבור לאופניים תקין";
                Names[148] = "אין חיבור לאופניים";
                Names[149] = "...בודק חיבור לאופניים";
                Names[150] = "... מעדכן נתונים מהשרת";
                Names[151] = "זמן שימוש יומי";
                Names[152] = "הוסף בונוס למשתמש";
                Names[153] = "הגדרות ספורט";
                Names[154] = "דוחות";
                Names[155] = "דוח יומי";
                Names[156] = "דוח שבועי";
                Names[157] = "דוח חודשי";
                Names[158] = "ללא דוחות";
                Names[159] = "צור דוח מיידי";
                Names[160] = "נשלח דוח, המתן 2 דקות לקבלה";
                Names[161] = "דוח שימוש למחשב: ";
                Names[162] = "להלן דיווח על שימוש במחשב במהלך החודש";
                Names[163] = "נשלח דואר למנהל - המתן לקבלה";
                Names[164] = "נשלח דואל להורים";
                Names[165] = "משתמש";
                Names[166] = "לשימוש מנהל המחשב בלבד - הגדרות המערכת";
                Names[167] = "בדיקת החיבור לאופניים";
            }
            else if (m_GlobalData.eLang == LangEnum.eEnglish)
            {
                Names[0] = "Password";
                Names[1] = "Admin";
                Names[2] = "Setting";
                Names[3] = "Refresh";
                Names[4] = "Use the computer for fun";
                Names[5] = "Use time";
                Names[6] = "Recharge coupons";
                Names[7] = "Sensore is ok";
                Names[8] = "Time Status";
                Names[9] = "5 min left";
                Names[10] = "1 min left";
                Names[11] = "10 sec left";
                Names[12] = "5 sec left";
                Names[13] = "Test HW";
                Names[14] = "Apply";
                Names[15] = "Users definitions";
                Names[16] = "General definitions";
                Names[17] = "Hw Definitions";
                Names[18] = "Settings";
                Names[19] = "Add user";
                Names[20] = "New user";
                Names[21] = "Remove selected user";
                Names[22] = "User Name";
                Names[23] = "Update users ID";
                Names[24] = "Invalid admin password";
                Names[25] = "Invalid password";
                Names[26] = "Do you want to use cuppon?";
                Names[27] = "No Time";
                Names[28] = "You Are out of your time zone";
                Names[29] = "Register the admin";
                Names[30] = "Admin name";
                Names[31] = "Admin password";
                Names[32] = "Admin Email for reports and requests";
                Names[33] = "Registration";
                Names[34] = "Hi ";
                Names[35] = " Please reply to this email to complete \n the registration";
                Names[36] = "Use the computer for homework";
                Names[37] = "Notification of request to use the computer for homework";
                Names[38] = "Is requesting to use the computer for Homework";
                Names[39] = "Insert the code that was sent to the parents";
                Names[40] = "Message";
                Names[41] = "To take a break press this icon or 'ScLk' button on the keyboard";
                Names[42] = "You can continue using the computer later on";
                Names[43] = "Done";
                Names[44] = "Save chanes ?";
                Names[45] = "Update users group";
                Names[46] = "Paddeling per cuppon";
                Names[47] = "Cuppon value in minutes";
                Names[48] = "Select a user";
                Names[49] = "End time";
                Names[50] = "Start time";
                Names[51] = "Minutes per day";
                Names[52] = "Add one tme time bonus";
                Names[53] = "Add one time cuppon bonus";
                Names[54] = "Same time every day";
                Names[55] = "Sunday";
                Names[56] = "Monday";
                Names[57] = "Tuesday";
                Names[58] = "Wednesday";
                Names[59] = "Thursday";
                Names[60] = "Friday";
                Names[61] = "Saturday";
                Names[70] = "Update system mail";
                Names[71] = "Save";
                Names[72] = "Warning \n No connection to the online database";
                Names[73] = "Cuppons";
                Names[74] = "Time";
                Names[75] = "Offline";
                Names[76] = "Rceiving data";
                Names[79] = "User data are sync with the database - updated";
                Names[80] = "Select user";
                Names[81] = "Request definitions update from the server";
                Names[82] = "Use the computer for fun at the defined time limits";
                Names[83] = "Total number of cuppons - the cuppons are given manually by the parents or automatically by sport activity and can be used for extra computer time";
                Names[84] = "Time left for computer usage";
                Names[85] = "Sport activity measure - can be used to get acces computer time";
                Names[86] = "Use of the computer for homework with parrents approval - parrents will receive a notification Email";
                Names[87] = "System settings: time limits,user managment etc - limited to admin access";
                Names[88] = "Notification about comunication failure with the network DB - you can use the computer";
                Names[89] = "Insert user password";
                Names[90] = "Tab select";
                Names[91] = "Communication test with the bikes";
                Names[92] = "Notification about valid sensor";
                Names[93] = "Sellect channel for the bikes sensor";
                Names[94] = "Define the cuppon value in minutes";
                Names[95] = "Define the number of paddling required for receiving a cuppon";
                Names[96] = "Update the system mail - used for receivig usage notifications";
                Names[97] = "Select the user to be defined";
                Names[98] = "Instance time bonus";
                Names[99] = "Instance cuppon bonus";
                Names[100] = "Define equal usage time each day";
                Names[101] = "Define same start hour every day";
                Names[102] = "Define same start minute every day";
                Names[103] = "Define same end hour every day";
                Names[104] = "Define same end minute every day";
                Names[105] = "User name";
                Names[106] = "User password";
                Names[107] = "User major email - used for definition of a group";
                Names[108] = "New or updated user name";
                Names[109] = "New or updated user password";
                Names[110] = "User major email - used for definition of a group";
                Names[111] = "Add new user";
                Names[112] = "Remove the selected user";
                Names[113] = "Update the selected user";
                Names[114] = "Copy the user fields - this is used for saving the retyping of data";
                Names[115] = "User data are not updated";
                Names[116] = "Please press the \"update\" button";
                Names[117] = "Invalid conformation code";
                Names[118] = "Please try again";
                Names[119] = "Updated version availible";
                Names[120] = "Press yes to download the new version";
                Names[121] = "http://www.site.example/english";

                Names[122] = "user ";
                Names[123] = " Was added";
                Names[124] = " Was removed";
                Names[125] = "Users group";
                Names[126] = " Was updated";
                Names[127] = "Update users limits";
                Names[128] = "Add new user";
                Names[129] = "Remove selected user";
                Names[130] = "Update user ID";
                Names[131] = "Update users group Email";
                Names[132] = "Cancel";
                Names[133] = "Add cuppons credit to user";
                Names[134] = "Add time credit to user";
                Names[135] = "Press Enter to start!";
                Names[136] = "Type your password";
                Names[137] = "Please wait ...";
                Names[138] = "Only the admin can change settings";
                Names[139] = "Please purchase a valiv license";
                Names[140] = "Your licence expired";
                Names[141] = "Start";
                Names[142] = "Define users";
                Names[143] = "Would you like to define users limits?";
                Names[144] = "Check clock validity";
                Names[145] = "Clear Fields";
                Names[146] = "Increase speed!!";
                Names[147] = "Bike connection OK";
                Names[148] = "No Bike connected!!";
                Names[149] = "Testing bike connection ...";
                Names[150] = "Updating the database...";
                Names[151] = "Usage time per daya";
                Names[152] = "Add user bonus";
                Names[153] = "Sport definitions";
                Names[154] = "Reports";
                Names[155] = "Daily report";
                Names[156] = "Weekly report";
                Names[157] = "Monthly report";
                Names[158] = "No report";
                Names[159] = "Immediate report";
                Names[160] = "Report was emailed, please wait 2Min for delivery";
                Names[161] = "Usage Report for computer: ";
                Names[162] = "This is a monthly usage report from PelneTra";
                Names[163] = "A mail was sent to the Admin - wait for reception";
                Names[164] = "Mail was sent to parents";
                Names[165] = "User";
                Names[166] = "System configuration - For admin user only";
                Names[167] = "Test the bike connection";
            }
            else if (m_GlobalData.eLang == LangEnum.eChines)
            {
                Names[0] = "密码";
                Names[1] = "管理员";
                Names[2] = "设置";
                Names[3] = "刷新";
                Names[4] = "电脑娱乐";
                Names[5] = "花费时间";
                Names[6] = "增加优惠券";
                Names[7] = "传感器正常";
                Names[8] = "时间状态";
                Names[9] = "剩余5分钟";
                Names[10] = "剩下1分钟";
                Names[11] = "剩下10秒钟";
                Names[12] = "剩下5秒钟";
                Names[13] = "检测健身车连接情况";
                Names[14] = "应用";
                Names[15] = "用户自定义";
                Names[16] = "一般自定义";
                Names[17] = "设置家庭作业时间";
                Names[18] = "设置";
                Names[19] = "添加用户";
                Names[20] = "新用户";
                Names[21] = "移除所选用户";
                Names[22] = "用户名";
                Names[23] = "更新密码";
                Names[24] = "无效的管理员密码";
                Names[25] = "无效密码？";
                Names[26] = "使用优惠券吗?";
                Names[27] = "时间用完";
                Names[28] = "不在所在时区";
                Names[29] = "注册管理员账户";
                Names[30] = "管理员名字";
                Names[31] = "管理员密码";
                Names[32] = "用以报告以及请求的管理员邮箱";
                Names[33] = "注册";
                Names[34] = "你好";
                Names[35] = "请回复此邮件以完成注册";
                Names[36] = "使用电脑做家庭作业";
                Names[37] = "请求使用电脑做家庭作业";
                Names[38] = "正在请求使用电脑做家庭作业";
                Names[39] = "输入验证码";
                Names[40] = "消息";
                Names[41] = "按图标或键盘滚动锁定按钮结束会话";
                Names[42] = "你以后可以继续";
                Names[43] = "完成 ";
                Names[44] = "保存？";
                Names[45] = "更新用户分组";
                Names[46] = "一个优惠券需要踩踏的圈数";
                Names[47] = "一个优惠券值几分钟";
                Names[48] = "选择用户";
                Names[49] = "结束时间";
                Names[50] = "开始计时";
                Names[51] = "一天允许玩多长时间";
                Names[52] = "增加一次时间奖励";
                Names[53] = "增加一次优惠券奖励";
                Names[54] = "每天设置一样的时间";
                Names[55] = "周日";
                Names[56] = "周一";
                Names[57] = "周二";
                Names[58] = "周三";
                Names[59] = "周四";
                Names[60] = "周五";
                Names[61] = "周六";
                Names[70] = "更新系统邮箱";
                Names[71] = "保存";
                Names[72] = "警告！未与在线数据库相连";
                Names[73] = "优惠券";
                Names[74] = "时间";
                Names[75] = "离线";
                Names[76] = "接收数据";
                Names[79] = "用户资料与数据库同步--更新";
                Names[80] = "选择用户";
                Names[81] = "请求从服务器更新";
                Names[82] = "在设定的时间范围内使用电脑 ";
                Names[83] = "总的优惠券数量---优惠券由父母手动给予或者通过运动来自动获取--用来增加额外的电脑使用时间";
                Names[84] = "剩余的电脑使用时间";
                Names[85] = "运动测量--可以用来获得使用电脑的时间";
                Names[87] = "系统设置：时间区间，用户管理等";
                Names[88] = "通知与网络DB通信失败--你可以使用电脑";
                Names[89] = "输入用户密码";
                Names[90] = "选择";
                Names[91] = "与健身车的连接状况";
                Names[92] = "通知感应器有效";
                Names[93] = "选择健身车感应器通道";
                Names[94] = "定义优惠券的价值分钟数";
                Names[95] = "设置获得一个优惠券需要的脚踏数";
                Names[96] = "更新系统邮箱--用以接收使用状况的报告";
                Names[97] = "选择要设置的用户";
                Names[98] = "持续的时间奖励";
                Names[99] = "持续的优惠券奖励";
                Names[100] = "设置每天使用的相同时间";
                Names[101] = "设置每天开始的一样小时";
                Names[102] = "设置每天开始的一样分钟";
                Names[103] = "设置每天结束的一样小时";
                Names[104] = "设置么天结束的一样分钟";
                Names[105] = "用户名";
                Names[106] = "用户密码";
                Names[107] = "用户主邮箱--用来管理组成员的资料";
                Names[108] = "新用户名";
                Names[109] = "新用户密码";
                Names[110] = "户主邮箱--用来管理组成员的资料";
                Names[111] = "添加新用户";
                Names[112] = "移除所选用户";
                Names[113] = "更新已选用户的资料";
                Names[114] = "复制用户资料--用来保存用户的输入资料";
                Names[115] = "用户资料未更新";
                Names[116] = "请点击更新按钮";
                Names[117] = "无效验证码";
                Names[118] = "请重试";
                Names[119] = "有新版本";
                Names[120] = "点击是来下载新版本";
                Names[121] = "网址";
                Names[122] = "用户";
                Names[123] = "已添加";
                Names[124] = "已移除";
                Names[125] = "用户组";
                Names[126] = "已更新";
                Names[127] = "更新用户设置";
                Names[128] = "添加新用户";
                Names[129] = "移除已选用户";
                Names[130] = "更新用户密码";
                Names[131] = "更新用户组的密码";
                Names[132] = "取消";
                Names[133] = "添加优惠券分值给用户";
                Names[134] = "添加时间分值给用户";
                Names[135] = "点击回车开始";
                Names[136] = "输入你的密码";
                Names[137] = "请稍等……";
                Names[138] = "只有管理员有权限修改设置";
                Names[139] = "请购买有效证书";
                Names[140] = "证书已过期";
                Names[141] = "开始";
                Names[142] = "设置用户信息";
                Names[143] = "你要设置用户权限吗";
                Names[144] = "检查时钟有效性";
                Names[145] = "清除用户资料";
                Names[146] = "加速！！";
                Names[147] = "车子连接正常";
                Names[148] = "车子未连接";
                Names[149] = "检测车子连接状况";
                Names[150] = "更新数据库";
                Names[151] = "每天的使用时间";
                Names[152] = "添加奖励";
                Names[153] = "运动设置";
                Names[154] = "报告";
                Names[155] = "日报";
                Names[156] = "周报";
                Names[157] = "月报";
                Names[158] = "无报告";
                Names[159] = "即时报告";
                Names[160] = "报告已发送，请等2分钟";
                Names[161] = "使用报告";
                Names[162] = "这是来自pelnetra的月使用报告";
                Names[163] = "邮件已发送管理员---等待接收";
                Names[164] = "邮箱已发送父母";
                Names[165] = "用户";
            }
        }
    }
}
