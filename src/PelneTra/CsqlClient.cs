using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PelneTra;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace PelneTra
{
    public class CsqlClient
    {
        private String m_serial = "";
        private String m_connectCmnd = "connect database";
        private String m_disconnectCmnd = "disconnect database";
        public enum UpdateType
        {
            eUpdateRequest,
            eCupponNum,
        }
        public CsqlClient()
        {
        }

        public static Queue m_sqlReqQueue = Queue.Synchronized(new Queue());
        public DataBase m_dataBaseRef;
        public settingForm     m_settingFormRef;
        bool m_IsConnected = false;
        bool initialUpdate = false;
        public Server m_server;

        bool m_sqlTreadActive = false;

        long m_UserDataUpdateTime = 0;
        long m_GlobalDataUpdateTime = 0;
        int m_NoNewReqCounter = 0;
        public bool Init()
        {
            m_server = new Server(m_dataBaseRef);
            bool retVal = true;
            sendDataTask("sqlTask");
            requestSerialType();
            requestDefinitionsUpdate();

            return retVal;
        }
        public string findName(string cmnd)
        {
            string sqlLastArgPatt = "VALUES (";
            int idx = cmnd.LastIndexOf(sqlLastArgPatt);
            string iname = cmnd.Substring(idx + sqlLastArgPatt.Length, cmnd.Length - idx - sqlLastArgPatt.Length);
            idx = iname.IndexOf(",");
            sqlLastArgPatt = ",";
            iname = iname.Substring(idx + sqlLastArgPatt.Length, iname.Length - idx - sqlLastArgPatt.Length);
            iname = iname.Substring(1, iname.IndexOf(",") - sqlLastArgPatt.Length - 1);
            return iname;
        }

        private static String sqlEscape(String value)
        {
            if (value == null)
            {
                return "";
            }
            return MySqlHelper.EscapeString(value);
        }

        public void ProposeUpdateAllUserData(String usrEmail, String usrName)
        {
            String reqString = "";
            uint UpdateCnt = 0;
            if((m_clientThread != null) &&(m_clientThread.IsAlive == false))
            {
                m_sqlTreadActive = false;
                sendDataTask("sqlTask");
            }
            usrName = m_dataBaseRef.strConvert(usrName);
            try
            {
                
                int idx = m_dataBaseRef.getUserIdx(usrName);
                if (idx == -1)
                {
                    MessageBox.Show("You try to update invalid user name");
                    return;
                }
                UpdateCnt = m_dataBaseRef.m_GlobalData.updatedUserData[idx].UpdateCounter;

                int credit = m_dataBaseRef.m_GlobalData.updatedUserData[idx].Credit;
                String pass = m_dataBaseRef.getUserPass((uint)idx);
                reqString = buildInserIntoUserDataStaring(usrEmail, usrName, credit, pass, UpdateCnt);
                m_sqlReqQueue.Enqueue(reqString);
            }
            catch (Exception exp)
            {
                String errString = exp.ToString();
                MessageBox.Show(errString, "!!!");
                exp.ToString();
            }
        }

        public virtual void deleteUser(String Email, String Name, bool connectToDb = true)
        {
            String cmd = "delete user%";
            String kk = "";
            try
            {
                kk = cmd + Email + "%"
                        + "DELETE FROM usrlimits WHERE DD_Name = \"" + sqlEscape(Name) + "\" AND DD_Email = \"" + sqlEscape(Email) + "\"";
                m_sqlReqQueue.Enqueue(kk);
                kk = cmd + Email + "%"
                        + "DELETE FROM userData WHERE UD_Name = \"" + sqlEscape(Name) + "\" AND UD_Email = \"" + sqlEscape(Email) + "\"";
                m_sqlReqQueue.Enqueue(kk);
            }
            catch (Exception exp)
            {
                String errString = exp.ToString();
                MessageBox.Show(errString, "!!!");
                exp.ToString();
            }
        }

        public void updateAllGlobalData(String Email, Boolean forceUpdate = false)
        {
            String cmd = "set data global Data%";
            String kk = "";
            uint updateCunter = 0;
            if ((m_clientThread != null) && (m_clientThread.IsAlive == false))
            {
                m_sqlTreadActive = false;
                sendDataTask("sqlTask");
            }
            try
            {
                if(forceUpdate)
                {
                    updateCunter = m_dataBaseRef.getUpdateCunter()+1;
                }
                else
                {
                    updateCunter = m_dataBaseRef.getUpdateCunter();
                }
                kk = cmd + Email + "%";
                String licNum = m_dataBaseRef.getLicense();
                if(licNum.Contains("Invalid")||licNum.Contains("XXXX")||(licNum.Contains("@")))
                {
                    licNum = Email;
                }
                kk +=
                    "INSERT INTO  globalData (Email,updateCunter,userSwVersion,Serial) VALUES (\"" + sqlEscape(Email) + "\"," 
                    + updateCunter.ToString()  + ",\"" + sqlEscape(m_dataBaseRef.getVersion()) +"\",\"" + sqlEscape(licNum) + "\")"
                    + " ON DUPLICATE KEY UPDATE Serial         = IF(" + updateCunter.ToString() + " > updateCunter,\"" + sqlEscape(m_dataBaseRef.getLicense()) + "\",Serial)" +
                    ",userSwVersion  = IF(" + updateCunter.ToString() + " > updateCunter,\"" + sqlEscape(m_dataBaseRef.getVersion()) + "\",userSwVersion)" +
                    ",updateCunter   = IF(" + updateCunter.ToString() + " > updateCunter," + updateCunter.ToString() + ",updateCunter)";
                m_sqlReqQueue.Enqueue(kk);
            }
            catch (Exception exp)
            {
                String errString = exp.ToString();
                MessageBox.Show(errString, "!!!");
                exp.ToString();
            }
        }

        public void requestSerialType()
        {
            String cmd = "request Serial type%";
            String kk = "";
            kk = cmd + m_dataBaseRef.getLicense();
            m_sqlReqQueue.Enqueue(kk);
        }
        public Boolean isInternetConnectionExist()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    using (client.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
        public virtual void requestDefinitionsUpdate()
        {
            String cmd = "request Definitions Update%";
            String kk = "";
            if(m_dataBaseRef.getUpdateCunter() == 0)
            {
                updateAllGlobalData(m_dataBaseRef.getSystemEmail(), true);
            }
            for (uint i = 0; i < m_dataBaseRef.getNumUsers(); i++)
            {
                if(m_dataBaseRef.getUpdateCnt(i) == 0)
                {
                    String reqString = buildInserIntoUserDataStaring(m_dataBaseRef.getUserEmail(i), m_dataBaseRef.getUserName(i), 
                            m_dataBaseRef.getUserCredit(i), m_dataBaseRef.getUserPass(i), 1);
                    initialUpdate = true;
                    m_sqlReqQueue.Enqueue(reqString);
                }
            }
            if ((m_clientThread != null) && (m_clientThread.IsAlive == false))
            {
                m_sqlTreadActive = false;
                sendDataTask("sqlTask");
            }
            kk = cmd + m_dataBaseRef.getSystemEmail();
            m_sqlReqQueue.Enqueue(kk);
        }
        
        public void sendMail(string usrEmail , string clientName, string subjet ,string Msg,List<string> attach = null)
        {
            String hh = "send mail";
            String qq = "";
            qq = hh + "%" + usrEmail + "%" + clientName + "%" + subjet + "%" + Msg;
            if(attach != null)
            {
                for(int i = 0;i < attach.Count;i++)
                {
                    qq = qq + "%" + attach[i];
                }
            }
            m_server.HandleClientComm(qq);
            
        }
        ////////////////////////////////////////////////////////Threading
        Thread m_clientThread;
        private void sendDataTask(String updateString)
        {
            if (m_sqlTreadActive == false)
            {
                m_clientThread = new Thread(this.SqlUpdateTask);
                m_clientThread.Start(updateString);
                m_sqlTreadActive = true;
            }
        }

        private void SqlUpdateTask(object ObjString)
        {   
            bool looper = true;
            String retString = "";
            String cmdString = "";

            m_server.HandleClientComm(m_disconnectCmnd);
            try
            {
                m_IsConnected = false;
                m_NoNewReqCounter = 0;
                m_sqlReqQueue.Clear();
                m_server.Init();
                while (looper)
                {
                    if (m_sqlReqQueue.Count > 0)
                    {
                        retString = "";
                        cmdString = (String)m_sqlReqQueue.Dequeue();
                        m_NoNewReqCounter = 0;
                        if (m_IsConnected == false)
                        {
                            retString = m_server.HandleClientComm(m_connectCmnd);
                            if (retString == "connected")
                            {
                                m_IsConnected = true;
                            }
                        }
                        retString = m_server.HandleClientComm(cmdString);

                        if (retString.Contains("Invalid"))
                        {
                            if (retString == "LicenseNumber=Invalid")
                            {
                                
                                MessageBox.Show("Your license number is aready used");
                                m_dataBaseRef.setLicenseType(DataBase.LicenseType.eInvalidLic);
                                m_dataBaseRef.setLicense(m_dataBaseRef.getSystemEmail());
                            
                            }
                            else
                            {
                                m_dataBaseRef.handleCriticalException(retString + ":" + cmdString);

                            }
                        }

                        if(cmdString.Contains("INSERT INTO  userData"))
                        {
                            if (initialUpdate == false)
                            {
                                String name = findName(cmdString);
                                int id = m_dataBaseRef.getUserIdx(name);
                                if (id >= 0)
                                {
                                    m_dataBaseRef.setUpdtedData(id);
                                }

                            }
                            else
                            {
                                initialUpdate = false;
                            }
                        }
                        if ((retString != "Fail") && (retString != ""))
                        {
                            m_dataBaseRef.setOnline(true);
                            if(handleRcvdData(retString))
                            {
                                m_dataBaseRef.setLastUpdateTime(DateTime.Now.ToBinary());
                            }
                        }
                    }
                    else
                    {
                        m_NoNewReqCounter ++;
                        if((m_IsConnected == true) && (m_NoNewReqCounter > 5000))
                        {
                            m_server.HandleClientComm(m_disconnectCmnd);
                            m_IsConnected = false;
                        }
                        Thread.Sleep(1);
                    }
                }
            }
            catch (Exception exp)
            {
                exp.ToString();
                m_dataBaseRef.setOnline(false);
                m_sqlReqQueue.Clear();
                Thread.Sleep(15000);
                m_sqlTreadActive = false;
                sendDataTask("sqlTask");

            }
            m_sqlTreadActive = false;
        }


        bool handleRcvdData(String retString)
        {
            return handleRcvdData(retString,DateTime.Now);
        }

        private static bool isDownloadUri(String value, out Uri uri)
        {
            if (value == null || !Uri.TryCreate(value.Trim(), UriKind.Absolute, out uri))
            {
                uri = null;
                return false;
            }
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }
        bool handleRcvdData(String retString, DateTime time)
        {
            String serverData = retString;
            List<string> values = new List<string>(serverData.Split(','));
            String btnString = "";
            String email = "None";
            String user = "None";
            int Credit = 0;
            int updateCunter = 0;
            int rcvdType = 0;
            int uidx = -1;
            int UD_updateCnt = 0;
            try
            {
                for (int i = 0; i < values.Count; i++)
                {
                    int idx = values[i].LastIndexOf("=") + 1;
                    if (idx == 0)
                    {
                        btnString = values[i];
                        if (btnString == "Updated version availible")
                        {
                            String ver = values[i + 1];
                            String pathToExe = values[i + 2];
                            Uri downloadUri;
                            if (isDownloadUri(pathToExe, out downloadUri) &&
                                MessageBox.Show("Press yes to download the new version?", ver, MessageBoxButtons.YesNo
                                , MessageBoxIcon.Information) == DialogResult.Yes)
                            {
                                System.Diagnostics.Process.Start(downloadUri.AbsoluteUri);
                            }
                            
                            break;
                        }
                    }
                    else
                    {
                        
                        String cmd = values[i].Substring(0, idx - 1);
                        if (values[i].Length != idx)
                        {
                            switch (cmd)
                            {
                                case "userSwVersion":
                                    continue;
                                case "SerType":
                                    rcvdType = Convert.ToInt32(values[i].Substring(idx));
                                    m_dataBaseRef.setLicenseType((DataBase.LicenseType)rcvdType);
                                    m_UserDataUpdateTime = DateTime.Now.ToBinary();
                                    break;
                                case "UD_Email":
                                    {
                                        email = values[i].Substring(idx);
                                        email = email.Replace("%40", "@");
                                        m_UserDataUpdateTime = DateTime.Now.ToBinary();
                                    }
                                    break;
                                case "UD_Name":
                                    {
                                        user = values[i].Substring(idx);
                                        uidx = m_dataBaseRef.getUserIdx(user);
                                        if (uidx >= 0)
                                        {
                                            m_dataBaseRef.setLastUpdateTime(DateTime.Now.ToBinary());
                                        }
                                        user = m_dataBaseRef.strConvert(user);
                                        m_UserDataUpdateTime = DateTime.Now.ToBinary();
                                        break;
                                    }
                                case "Password":
                                    String userPass = values[i].Substring(idx);
                                    uidx = m_dataBaseRef.getUserIdx(user);
                                    if(uidx == -1)
                                    {
                                        break;
                                    }
                                    m_dataBaseRef.getUpdateCnt((uint)uidx);
                                    m_dataBaseRef.handleSqlUpdate(uidx, Credit, (uint)UD_updateCnt, time);
                                    ProposeUpdateAllUserData(email, user);
                                    m_UserDataUpdateTime = DateTime.Now.ToBinary();
                                    break;
                                case "Credit":
                                    {
                                        Credit = Convert.ToInt32(values[i].Substring(idx));
                                        break;
                                    }
                                case "UD_updateCnt":
                                    {
                                        UD_updateCnt = Convert.ToInt32(values[i].Substring(idx));
                                        break;
                                    }
                                case "Email":
                                    {
                                        email = values[i].Substring(idx);
                                        email = email.Replace("%40", "@");
                                        m_GlobalDataUpdateTime = DateTime.Now.ToBinary();
                                    }
                                    break;
                                case "updateCunter":
                                    {
                                        updateCunter = Convert.ToInt32(values[i].Substring(idx));
                                        break;
                                    }
                                case "Serial":
                                    m_serial = Convert.ToString(values[i].Substring(idx));
                                    if (email.ToLower() == m_dataBaseRef.getSystemEmail().ToLower())
                                    {
                                        if (updateCunter >= m_dataBaseRef.getUpdateCunter())
                                        {
                                            m_dataBaseRef.setUpdateCunter((uint)updateCunter);
                                            m_dataBaseRef.setLicense(m_serial);

                                        }
                                        else
                                        {
                                            updateAllGlobalData(m_dataBaseRef.getSystemEmail());

                                        }
                                        m_GlobalDataUpdateTime = DateTime.Now.ToBinary();

                                    }

                                    break;
                                default:
                                    values[i].Substring(idx);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                String errString = exp.ToString();
                MessageBox.Show(errString, "!!!");
                return false;
            }
            return true;
        }
        public String buildInserIntoUserDataStaring(String UD_Email, String UD_Name, int Credit, String Password,uint UD_updateCnt)
        {
            String cmd = "set User data%" + UD_Email + "%";
            String msg =   cmd + 
                "INSERT INTO  userData (UD_Email,UD_Name,Credit,Password,UD_updateCnt) VALUES (\"" +
                            sqlEscape(UD_Email) + "\",\"" + sqlEscape(UD_Name) + "\"," + Credit.ToString() + ",\"" + sqlEscape(Password) + "\"," +
                            UD_updateCnt.ToString() + ")" +
                            " ON DUPLICATE KEY UPDATE Credit  = IF(" + UD_updateCnt.ToString() + " > UD_updateCnt," +
                            Credit.ToString() + ",Credit)" +
                            ",Password  = IF(" + UD_updateCnt.ToString() + " > UD_updateCnt,\"" +
                            sqlEscape(Password) + "\",Password)" +
                            ",UD_updateCnt  = IF(" + UD_updateCnt.ToString() + " > UD_updateCnt," +
                            UD_updateCnt.ToString() + ",UD_updateCnt)";
            return msg;
        }
    }

}
