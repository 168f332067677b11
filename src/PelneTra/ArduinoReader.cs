/*
 * Finds the serial port whose device answers a "Test" line with a reply containing "SerPelneTra",
 * then listens on it for comma-separated key=value lines carrying a paddling counter and a speed.
 * findArduinoPort runs the search and records the port name and state in m_DataBaseRef. Init later
 * reopens the port from that stored name. DataReceivedHandler parses each incoming line into the
 * database and m_settingRef. IsPaddelingExist compares the last reported speed against a per-user
 * minimum, treating silence longer than 3 seconds as zero speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

using InTheHand.Net; // For BluetoothAddress
using InTheHand.Net.Bluetooth; // For BluetoothRadio and BluetoothDeviceInfo
using InTheHand.Net.Sockets; // For BluetoothClient, BluetoothListener and BluetoothEndPoint


namespace PelneTra
{
    public class ArduinoReader
    {
        #region member
        /// <summary>
        /// Replaced by findArduinoPort and reused by Init; after a successful search it is left
        /// open on the matching port.
        /// </summary>
        SerialPort m_SerialPort;
        public DataBase m_DataBaseRef;
        public settingForm m_settingRef;
        /// <summary>
        /// Set on every received line; IsPaddelingExist zeroes the speed once this is more than 3
        /// seconds old.
        /// </summary>
        DateTime m_LastReceiveTime = DateTime.Now;

        /// <summary>
        /// Static, so all instances share one last reported speed, written by the receive handler
        /// and read by IsPaddelingExist.
        /// </summary>
        static int m_Speed;

        #endregion 

        public void resetArduinoPort()
        {
            if (m_SerialPort != null)
            {
                m_SerialPort.Close();
                // The field still refers to the disposed port afterwards; findArduinoPort assigns
                // a new one.
                m_SerialPort.Dispose(); 
            }
        }
        
        
        public void findArduinoPort()
        {
            string[] ports = SerialPort.GetPortNames();
            bool boFound = false;
            try 
            {
                if (m_SerialPort != null)
                {
                    m_SerialPort.Close();
                    m_SerialPort.Dispose(); 
                }

            }
            catch (Exception)
            { }

            m_SerialPort = new SerialPort();
            for (int i = 0; i < ports.Length; i++)
            {
                try 
                { 
                    // Each port is probed at 9600 baud, 8N1, with no handshake.
                    m_SerialPort.PortName = ports[i];
                    m_SerialPort.BaudRate = 9600;
                    m_SerialPort.Parity = Parity.None;
                    m_SerialPort.StopBits = StopBits.One;
                    m_SerialPort.WriteTimeout = 10;
                    m_SerialPort.DataBits = 8;
                    m_SerialPort.Handshake = Handshake.None;
                    m_SerialPort.Open();
                    m_SerialPort.WriteLine("Test");
                    // Waits up to 3 seconds for the reply line; a timeout throws and moves on to
                    // the next port.
                    m_SerialPort.ReadTimeout = 3000;
                    string output = m_SerialPort.ReadLine();
                    if (output.Contains("SerPelneTra"))
                    {
                        boFound = true;
                        // Breaking here leaves the port open so it can be subscribed below.
                        break; 
                    }
                    m_SerialPort.Close();
                    // Non-matching ports are closed and paused 2 seconds before the next probe;
                    // failed probes pause 1 second.
                    System.Threading.Thread.Sleep(2000);
                }
                catch (Exception )
                {
                    if (m_SerialPort != null && m_SerialPort.IsOpen)
                    {
                        m_SerialPort.Close(); 
                    }
                    System.Threading.Thread.Sleep(1000);
                }
            }

            // Do not delete this line
            System.Threading.Thread.Sleep(1000);

            // When no port matched, m_SerialPort is left closed and the hardware state is not
            // touched here.
            if (boFound)
            {
                // we found the Arduino, update hwDB
                m_DataBaseRef.setHwPortName(m_SerialPort.PortName);
                m_DataBaseRef.setHwState(true, DataBase.HwType.eSerial);

                // try to read from port
                m_SerialPort.DataReceived +=
                    new SerialDataReceivedEventHandler(DataReceivedHandler);
            }
        }
        /// <summary>
        /// DataRcvHandler : handling all incomming serial commands 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataReceivedHandler(
                            object sender,
                            SerialDataReceivedEventArgs e)
        {
            try
            {
            try
            {
            
            SerialPort sp = (SerialPort)sender;
            // Blocks until a newline arrives, so each event handles one full line.
            string indata = sp.ReadLine();

            m_LastReceiveTime = DateTime.Now; 

            // Parse input data
            List<string> tokens = new List<string>(indata.Split(','));

            int newCounter = 0;
            for (int i = 0; i < tokens.Count; i++)
            {
                // For "Counter=12", p is 8, leftArg is "Counter" and the value is "12"; keys other
                // than Counter and Speed are ignored.
                int p = tokens[i].LastIndexOf("=") + 1;
                // A token without "=" gives p of 0 and a negative length, which throws and is
                // logged by the outer catch.
                string leftArg = tokens[i].Substring(0, p - 1);
                switch (leftArg)
                {
                    case "Counter":
                        // A non-numeric value makes Convert.ToInt32 throw, which is also logged by
                        // the outer catch.
                        newCounter = Convert.ToInt32(tokens[i].Substring(p));
                        m_DataBaseRef.setCurrPadlingCnt(newCounter); 
                        break;
                    case "Speed":
                        m_Speed = Convert.ToInt32(tokens[i].Substring(p));
                        break; 
                }
            }

            m_DataBaseRef.setHwState(true, DataBase.HwType.eSerial);

            // If the line had no Counter token, newCounter is still 0 and 0 is passed on. Speed
            // keeps its previous value when absent.
            m_settingRef.setCounter(newCounter);
            m_settingRef.setSpeed(m_Speed);
        }
            catch (InvalidCastException)
            {
                // Only InvalidCastException marks the serial hardware as down; other errors are
                // just logged.
                m_DataBaseRef.setHwState(false, DataBase.HwType.eSerial);
            }
            }
            catch (Exception exp)
            {
                // Log error
                m_DataBaseRef.handleException(exp.ToString());
            }
        }
                               
        public bool Init()
        {
            // Reset flag to false
            m_DataBaseRef.setHwState(false, DataBase.HwType.eSerial);
            bool boSuccess = false; 
            try  {
               // If findArduinoPort never ran, m_SerialPort is null, so this throws and Init
               // returns false.
               if (m_DataBaseRef.getHwPortName() == m_SerialPort.PortName && m_SerialPort.IsOpen)
               {
                   // Same Port, reading is already initialized 
                   boSuccess = true; 
               }

               else if (m_DataBaseRef.getHwPortName().Contains("COM"))
                {
                    // Stays false until the next received line, where DataReceivedHandler sets it
                    // true.
                    m_SerialPort.Close(); 
                    m_SerialPort.PortName = m_DataBaseRef.getHwPortName();
                    m_SerialPort.BaudRate = 9600;
                    m_SerialPort.Parity = Parity.None;
                    m_SerialPort.StopBits = StopBits.One;
                    m_SerialPort.DataBits = 8;
                    m_SerialPort.Handshake = Handshake.None;
                    m_SerialPort.Open();

                    // Try to read from port, with one subscription however often this runs
                    m_SerialPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceivedHandler);
                    m_SerialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
                    boSuccess = true; 
                }
                else
                {
                    m_DataBaseRef.setHwState(false, DataBase.HwType.eSerial);
                    boSuccess = false;
                }
            
            }
            catch (Exception e)
            {
                e.ToString();
                boSuccess = false;
            }
            return boSuccess;
        }


        #region Dynamic Query Methods

        /// <summary>
        /// Introduce a thread safe mechnaism, minor race issues here 
        /// </summary>
        /// <returns></returns>
        public bool IsPaddelingExist(int usrIdx, ref bool speedBelowMin)
        {
            // Any gap over 3 seconds since the last line counts as stopped.
            TimeSpan timeDif = DateTime.Now - m_LastReceiveTime;
            

            // time out after 3 seconds 
            if (timeDif.TotalSeconds > 3)
            {
                m_Speed = 0;
            }
            bool boPaddeling = false; 

         
           // With a minimum of 10, speed 12 returns true; speed 7 returns false and sets
           // speedBelowMin. The flag is never reset to false here, so the caller's value persists.
           if (m_Speed > m_DataBaseRef.getMinimumSpeed(usrIdx))
            {
                boPaddeling = true;
            }
            else if(m_Speed>0)
            {
                // If speed is too low than minimum, we'll alert the user
                speedBelowMin= true;
            }

            return boPaddeling; 
        }
        #endregion
    }
}
