using System;
using System.Data;
using System.Linq;

using MySql.Data.MySqlClient;

namespace PelneTra
{
    class DatabaseHandler
    {
        
        public DataBase m_dataBaseRef;
        String server = "dbserver.example";
        String database = "compute1_Data";
        String uid = "DB_USER";
        String password = "DB_PASSWORD";
        MySqlConnection m_MySqlConnection;
        MySqlConnection m_MySqlSerialConnection;
        bool m_isConnected = false;
        public DatabaseHandler(DataBase dataBaseRef)
        {
            m_dataBaseRef = dataBaseRef;
            server = m_dataBaseRef.getServerName();
            
            InitConnection();
        }


        public void Init()
        {
            m_isConnected = false;
        }
        private void InitConnection()
        {
            String connectionString = "SERVER=" + server + ";" +
                "DATABASE=" + database + ";" +
                "UID=" + uid + ";" +
                "PASSWORD=" + password + ";";

            m_MySqlConnection = new MySqlConnection(connectionString);
            connectionString = "SERVER=" + server + ";" +
                "DATABASE=" + "compute1_Serials" + ";" +
                "UID=" + uid + ";" +
                "PASSWORD=" + password + ";";

            m_MySqlSerialConnection = new MySqlConnection(connectionString);
        }
        
        public bool connect()
        {
            if (server != m_dataBaseRef.getServerName())
            {
                server = m_dataBaseRef.getServerName();
                InitConnection();
            }
            m_MySqlConnection.Open();
            m_isConnected = true;
            return m_isConnected;
        }
        public void disconnect()
        {
            m_MySqlConnection.Close();
            m_isConnected = false;
            
        }
        public String requestSerialType(String[] stringArray)
        {
            String retVal = "";
             string queryCmd = "SELECT SerType from SerialData WHERE Serial = @serial";
            m_MySqlSerialConnection.Open();
            try
            {
                MySqlCommand cmd = new MySqlCommand(queryCmd, m_MySqlSerialConnection);
                cmd.Parameters.AddWithValue("@serial", stringArray[1]);
                MySqlDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        retVal += rdr.GetName(i) + "=";
                        if (rdr.IsDBNull(i) == true)
                        {
                            retVal += "" + ",";
                        }
                        else
                        {
                            retVal += rdr.GetString(i) + ",";
                        }
                    }
                }
                if(retVal == "")
                {
                    retVal = "SerType=0";
                }
                rdr.Close();
            }
            finally
            {
                m_MySqlSerialConnection.Close();
            }
            return retVal;
        }
        public String getUserData(String[] stringArray)
        {
            String retVal = "";
            String queryCmd = "SELECT * from userData WHERE UD_Email = @email"; ;
            MySqlCommand cmd = new MySqlCommand(queryCmd, m_MySqlConnection);
            cmd.Parameters.AddWithValue("@email", stringArray[1]);
            using (MySqlDataReader rdr = cmd.ExecuteReader())
            if (m_isConnected == true)
            {
                while (rdr.Read())
                {

                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        retVal += rdr.GetName(i) + "=";
                        if (rdr.IsDBNull(i) == true)
                        {
                            retVal += "" + ",";
                        }
                        else
                        {
                            retVal += rdr.GetString(i) + ",";
                        }
                    }
                }
                rdr.Close();
            }
            return retVal;
        }

        public String getAllUserLimits(String[] stringArray)
        {
            String retVal = "";
            String queryCmd = "SELECT * from usrlimits WHERE DD_Email = @email";
            MySqlCommand cmd = new MySqlCommand(queryCmd, m_MySqlConnection);
            cmd.Parameters.AddWithValue("@email", stringArray[1]);
            using (MySqlDataReader rdr = cmd.ExecuteReader())
            if (m_isConnected == true)
            {
                while (rdr.Read())
                {

                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        retVal += rdr.GetName(i) + "=";
                        if (rdr.IsDBNull(i) == true)
                        {
                            retVal += "" + ",";
                        }
                        else
                        {
                            retVal += rdr.GetString(i) + ",";
                        }
                    }
                }
                rdr.Close();
            }
            return retVal;
        }

        public String getUserLimits(String[] stringArray)
        {
            String retVal = "";
            String queryCmd = "SELECT * from usrlimits WHERE DD_Email = @email" + 
                        " AND DD_Name = @name AND Day = @day";
             MySqlCommand cmd = new MySqlCommand(queryCmd, m_MySqlConnection);
             cmd.Parameters.AddWithValue("@email", stringArray[1]);
             cmd.Parameters.AddWithValue("@name", stringArray[2]);
             cmd.Parameters.AddWithValue("@day", stringArray[3]);
             using (MySqlDataReader rdr = cmd.ExecuteReader())
             if (m_isConnected == true)
             {
                 while (rdr.Read())
                 {
                     for (int i = 0; i < rdr.FieldCount; i++)
                     {
                         retVal += rdr.GetName(i) + "=";
                         if (rdr.IsDBNull(i) == true)
                         {
                             retVal += "" + ",";
                         }
                         else
                         {
                             retVal += rdr.GetString(i) + ",";
                         }
                     }
                 }
                 rdr.Close();
             }
             return retVal;
        }
           
        
        public String getGlobalData(String[] stringArray)
        {
            String retVal = "";
            String queryCmd = "SELECT * from  globalData WHERE Email = @email";
             MySqlCommand cmd = new MySqlCommand(queryCmd, m_MySqlConnection);
             cmd.Parameters.AddWithValue("@email", stringArray[1]);
             using (MySqlDataReader rdr = cmd.ExecuteReader())
             if (m_isConnected == true)
             {
                 while (rdr.Read())
                 {
                     for (int i = 0; i < rdr.FieldCount; i++)
                     {
                         retVal += rdr.GetName(i) + "=";
                         if (rdr.IsDBNull(i) == true)
                         {
                             retVal += "" + ",";
                         }
                         else
                         {
                             retVal += rdr.GetString(i) + ",";
                         }
                     }
                 }
                 rdr.Close();
             }
             return retVal;
        }

        public String reqDefUpd(String[] stringArray)
        {
            String retVal = "";
            String allUserLimits = "";
            String globalData = "";
            retVal = getUserData(stringArray);
            allUserLimits = getAllUserLimits(stringArray);
            globalData = getGlobalData(stringArray);
            return retVal + allUserLimits + globalData;
        }
        public String setData(String[] stringArray)
        {
            String retVal = "";
            String queryCmd = "";

             // The request carries values only (@p1, @p2, ... in the order of its fields); the
             // statements are the server's own.
             switch (stringArray[0])
            {
                case "delete user":
                    queryCmd = "DELETE FROM usrlimits WHERE DD_Name = @p2 AND DD_Email = @p1;" +
                               "DELETE FROM userData WHERE UD_Name = @p2 AND UD_Email = @p1";
                    break;
                case "set User data":
                case "set User data missing fields":
                    queryCmd = "INSERT INTO  userData (UD_Email,UD_Name,Credit,Password,UD_updateCnt) VALUES (@p1,@p2,@p3,@p4,@p5)" +
                               " ON DUPLICATE KEY UPDATE Credit  = IF(@p5 > UD_updateCnt,@p3,Credit)" +
                               ",Password  = IF(@p5 > UD_updateCnt,@p4,Password)" +
                               ",UD_updateCnt  = IF(@p5 > UD_updateCnt,@p5,UD_updateCnt)";
                    break;
                case "set data daily data":
                    break;
                case "set data global Data":
                case "set data global Data missing fields":
                    queryCmd = "INSERT INTO  globalData (Email,updateCunter,userSwVersion,Serial) VALUES (@p1,@p2,@p3,@p4)" +
                               " ON DUPLICATE KEY UPDATE Serial         = IF(@p2 > updateCunter,@p4,Serial)" +
                               ",userSwVersion  = IF(@p2 > updateCunter,@p3,userSwVersion)" +
                               ",updateCunter   = IF(@p2 > updateCunter,@p2,updateCunter)";
                    break;
            }
         try
         {
            if (m_isConnected == true && queryCmd != "")
            {
                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = queryCmd; //Set the SQL
                sqlCmd.Connection = m_MySqlConnection;        //Associate with the connection
                for (int i = 1; i < stringArray.Length; i++)
                {
                    sqlCmd.Parameters.AddWithValue("@p" + i, stringArray[i]);
                }
                sqlCmd.ExecuteNonQuery();  //Execute the command
            }
            else
            {
                retVal = "Fail";
            }
         }
         catch(Exception exp)
         {
             if(exp.ToString().Contains("Duplicate"))
             {
                 retVal = "LicenseNumber=Invalid";
             }
             else
             {
                 retVal = "Fail" ;  
                 throw exp;
             }
         }
         return retVal;
        }
        }
    }
