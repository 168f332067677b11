using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PelneTra;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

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
        int initialUpdate = 0;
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
            // "set User data%<email>%<UD_Email>%<UD_Name>%...": the name is the fourth field.
            return cmnd.Split('%')[3];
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
            String request = "";
            try
            {
                // The server deletes the user's limits and data rows.
                request = cmd + Email + "%" + Email + "%" + Name;
                m_sqlReqQueue.Enqueue(request);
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
            String request = "";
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
                request = cmd + Email + "%";
                String licNum = m_dataBaseRef.getLicense();
                if(licNum.Contains("Invalid")||licNum.Contains("XXXX")||(licNum.Contains("@")))
                {
                    licNum = Email;
                }
                // Email, updateCunter, userSwVersion and Serial; the server inserts the row, or
                // updates it when this counter is newer.
                request += Email + "%" + updateCunter.ToString() + "%" + m_dataBaseRef.getVersion() + "%" + licNum;
                m_sqlReqQueue.Enqueue(request);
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
            String request = "";
            request = cmd + m_dataBaseRef.getLicense();
            m_sqlReqQueue.Enqueue(request);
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
            String request = "";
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
                    initialUpdate++;
                    m_sqlReqQueue.Enqueue(reqString);
                }
            }
            if ((m_clientThread != null) && (m_clientThread.IsAlive == false))
            {
                m_sqlTreadActive = false;
                sendDataTask("sqlTask");
            }
            request = cmd + m_dataBaseRef.getSystemEmail();
            m_sqlReqQueue.Enqueue(request);
        }
        
        public void sendMail(string usrEmail , string clientName, string subjet ,string Msg,List<string> attach = null)
        {
            String cmd = "send mail";
            String request = "";
            request = cmd + "%" + usrEmail + "%" + clientName + "%" + subjet + "%" + Msg;
            if(attach != null)
            {
                for(int i = 0;i < attach.Count;i++)
                {
                    request = request + "%" + attach[i];
                }
            }
            m_server.HandleClientComm(request);
            
        }
        ////////////////////////////////////////////////////////Threading
        Thread m_clientThread;
        private void sendDataTask(String updateString)
        {
            if (m_sqlTreadActive == false)
            {
                m_clientThread = new Thread(this.SqlUpdateTask);
                m_clientThread.IsBackground = true;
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

                        if(cmdString.StartsWith("set User data%"))
                        {
                            if (initialUpdate == 0)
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
                                initialUpdate--;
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
                // The requests still queued are kept for the thread started below.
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
            List<string> values = new List<string>(retString.Split(','));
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
                                    m_serial = values[i].Substring(idx);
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
            // The server inserts the row, or updates it when this UD_updateCnt is newer.
            String msg =   cmd + 
                            UD_Email + "%" + UD_Name + "%" + Credit.ToString() + "%" + Password + "%" +
                            UD_updateCnt.ToString();
            return msg;
        }
    }

}
