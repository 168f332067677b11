using System;
using System.IO.Ports;
using System.Threading;

namespace PelneTra
{
    /// <summary>
    /// The loop-back sensor: a switch on the wheel joins the transmit and receive lines of the
    /// chosen COM port once per turn. A thread keeps sending a byte and reading it back; an echo
    /// after a silent probe is one turn. Read synchronously, since Mono never raises DataReceived.
    /// </summary>
    public class ComPortSelect
    {
        public DataBase m_DataBaseRef;
        public settingForm m_settingRef;

        private SerialPort m_SerialPort;
        private Thread m_probeThread;
        private volatile bool m_active;
        private int m_Counter;
        private int m_Speed;
        private DateTime m_LastReceiveTime = DateTime.Now;

        public void initConnection()
        {
            closeConnection();
            try
            {
                openPort(m_DataBaseRef.getHwPortName());
                m_active = true;
                m_probeThread = new Thread(probe);
                m_probeThread.IsBackground = true;
                m_probeThread.Start(m_SerialPort);
            }
            catch (Exception)
            {
                m_DataBaseRef.setHwState(false, DataBase.HwType.eloopBk);
            }
        }

        private void closeConnection()
        {
            m_active = false;
            if (m_probeThread != null)
            {
                m_probeThread.Join();
                m_probeThread = null;
            }
            if (m_SerialPort != null)
            {
                m_SerialPort.Close();
                m_SerialPort = null;
            }
        }

        private void probe(object portObject)
        {
            SerialPort port = (SerialPort)portObject;
            byte[] probeByte = { 0x55 };
            bool lastEchoed = false;
            DateTime lastTurn = DateTime.MinValue;
            DateTime prevTurn = DateTime.MinValue;
            DateTime lastReport = DateTime.MinValue;

            while (m_active)
            {
                try
                {
                    port.Write(probeByte, 0, 1);
                    bool echoed;
                    try
                    {
                        port.ReadByte();
                        echoed = true;
                    }
                    catch (TimeoutException)
                    {
                        echoed = false;
                    }

                    DateTime now = DateTime.Now;
                    if (echoed && !lastEchoed)
                    {
                        m_Counter++;
                        prevTurn = lastTurn;
                        lastTurn = now;
                        m_DataBaseRef.setCurrPadlingCnt(m_Counter);
                        m_settingRef.setCounter(m_Counter);
                    }
                    lastEchoed = echoed;

                    if ((now - lastReport).TotalMilliseconds >= 1000)
                    {
                        lastReport = now;
                        m_Speed = turnsPerMinute(prevTurn, lastTurn, now);
                        m_LastReceiveTime = now;
                        m_settingRef.setSpeed(m_Speed);
                    }
                    Thread.Sleep(5);
                }
                catch (Exception)
                {
                    // The port went away: the sensor is not working until the port opens again.
                    m_DataBaseRef.setHwState(false, DataBase.HwType.eloopBk);
                    port.Close();
                    port = reopen(port.PortName);
                    prevTurn = lastTurn = DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Opens the port (9600, 8N1) and marks the sensor working; throws when it cannot.
        /// </summary>
        private SerialPort openPort(string portName)
        {
            SerialPort port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            port.Handshake = Handshake.None;
            port.ReadTimeout = 20;
            port.WriteTimeout = 100;
            port.Open();
            m_SerialPort = port;
            m_DataBaseRef.setHwState(true, DataBase.HwType.eloopBk);
            return port;
        }

        private SerialPort reopen(string portName)
        {
            while (m_active)
            {
                Thread.Sleep(2000);
                try
                {
                    return openPort(portName);
                }
                catch (Exception)
                {
                }
            }
            return m_SerialPort;
        }

        /// <summary>
        /// Turns per minute from the time between the last two turns, or from the time since the
        /// last turn once that is longer, so the speed falls when the wheel slows or stops.
        /// </summary>
        private static int turnsPerMinute(DateTime prevTurn, DateTime lastTurn, DateTime now)
        {
            if (prevTurn == DateTime.MinValue)
            {
                return 0;
            }
            double period = Math.Max((lastTurn - prevTurn).TotalMilliseconds, (now - lastTurn).TotalMilliseconds);
            return period > 60000 ? 0 : (int)Math.Round(60000 / Math.Max(period, 1));
        }

        /// <summary>
        /// ArduinoReader's rule with the turn speed: true strictly above the user's minimum; a
        /// lower non-zero speed sets speedBelowMin. The speed counts as 0 after 3 s without an
        /// update from the probe thread.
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
