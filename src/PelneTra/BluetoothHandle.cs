using System;
using System.IO;
using System.Threading;
using PelneTra;

using InTheHand.Net.Bluetooth; // For BluetoothService
using InTheHand.Net.Sockets; // For BluetoothClient and BluetoothDeviceInfo

namespace BluetoothTester
{
    /// <summary>
    /// The bike's Arduino reached over Bluetooth's serial-port service. It speaks as over a cable:
    /// it answers "Test" with a line holding "SerPelneTra", then sends lines like
    /// "Counter=42,Speed=17", read here on a thread of their own.
    /// </summary>
    public class BluetoothHandle
    {
        public DataBase m_DataBaseRef;
        public settingForm m_settingRef;

        private BluetoothClient m_client;
        private DateTime m_LastReceiveTime = DateTime.Now;
        private int m_Speed;

        /// <summary>
        /// Probes every device in range and keeps the first that answers as the bike. Blocks for
        /// up to 3 s per silent device.
        /// </summary>
        public void FindBluetooth()
        {
            if (m_client != null)
            {
                m_client.Close();
                m_client = null;
            }
            connectBike();
        }

        private bool connectBike()
        {
            foreach (BluetoothDeviceInfo device in new BluetoothClient().DiscoverDevices())
            {
                BluetoothClient client = new BluetoothClient();
                try
                {
                    client.Connect(device.DeviceAddress, BluetoothService.SerialPort);
                    Stream stream = client.GetStream();
                    stream.ReadTimeout = 3000;
                    StreamReader reader = new StreamReader(stream);
                    StreamWriter writer = new StreamWriter(stream);
                    writer.WriteLine("Test");
                    writer.Flush();
                    string output = reader.ReadLine();
                    if (output != null && output.Contains("SerPelneTra"))
                    {
                        // From now on a pause in the data is not a lost connection.
                        stream.ReadTimeout = Timeout.Infinite;
                        m_client = client;
                        m_DataBaseRef.setHwState(true, DataBase.HwType.eBlueTooth);
                        Thread readThread = new Thread(() => readLines(client, reader));
                        readThread.IsBackground = true;
                        readThread.Start();
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                client.Close();
            }
            return false;
        }

        private void readLines(BluetoothClient client, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    handleLine(line);
                }
            }
            catch (Exception)
            {
            }
            // A connection that ends, unless a newer probe replaced it, means the bike is gone
            // until it answers again.
            if (m_client == client)
            {
                m_DataBaseRef.setHwState(false, DataBase.HwType.eBlueTooth);
            }
            while (m_client == client)
            {
                Thread.Sleep(2000);
                if (m_client == client && connectBike())
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Parses one "name=value" line the way ArduinoReader does.
        /// </summary>
        private void handleLine(string line)
        {
            try
            {
                m_LastReceiveTime = DateTime.Now;
                int newCounter = 0;
                foreach (string token in line.Split(','))
                {
                    int p = token.LastIndexOf("=") + 1;
                    switch (token.Substring(0, p - 1))
                    {
                        case "Counter":
                            newCounter = Convert.ToInt32(token.Substring(p));
                            m_DataBaseRef.setCurrPadlingCnt(newCounter);
                            break;
                        case "Speed":
                            m_Speed = Convert.ToInt32(token.Substring(p));
                            break;
                    }
                }

                m_DataBaseRef.setHwState(true, DataBase.HwType.eBlueTooth);
                m_settingRef.setCounter(newCounter);
                m_settingRef.setSpeed(m_Speed);
            }
            catch (Exception exp)
            {
                m_DataBaseRef.handleException(exp.ToString());
            }
        }

        /// <summary>
        /// True while the last speed is strictly above the user's minimum; a lower non-zero speed
        /// sets speedBelowMin. The speed counts as 0 after 3 s without a line.
        /// </summary>
        public bool IsPaddelingExist(int usrIdx, ref bool speedBelowMin)
        {
            if ((DateTime.Now - m_LastReceiveTime).TotalSeconds > 3)
            {
                m_Speed = 0;
            }

            if (m_Speed > m_DataBaseRef.getMinimumSpeed(usrIdx))
            {
                return true;
            }
            if (m_Speed > 0)
            {
                speedBelowMin = true;
            }
            return false;
        }
    }
}
