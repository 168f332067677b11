// STAND-IN for the 32feet.NET Bluetooth library (InTheHand.Net), which no package registry here
// serves. It has only the members PelneTra's BluetoothHandle calls. There is no radio: the
// "devices in range" are listed by the environment variable PELNETRA_BT_DEVICES as
// name=port pairs separated by ';' (e.g. "BikeBT=5555;Phone=5556"), and a connection to a
// device's serial-port service is a TCP connection to that port on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace InTheHand.Net
{
    /// <summary>
    /// A device address; here it is the TCP port the device listens on.
    /// </summary>
    public class BluetoothAddress
    {
        public BluetoothAddress(long address)
        {
            Address = address;
        }

        public long Address { get; private set; }

        public override string ToString()
        {
            return Address.ToString("X12");
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        /// <summary>
        /// The serial-port profile (SPP) service class id.
        /// </summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(string name, BluetoothAddress address)
        {
            DeviceName = name;
            DeviceAddress = address;
        }

        public string DeviceName { get; private set; }
        public BluetoothAddress DeviceAddress { get; private set; }
    }

    public class BluetoothClient : IDisposable
    {
        private TcpClient m_tcp;

        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            List<BluetoothDeviceInfo> devices = new List<BluetoothDeviceInfo>();
            string list = Environment.GetEnvironmentVariable("PELNETRA_BT_DEVICES") ?? "";
            foreach (string pair in list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                long port;
                if (parts.Length == 2 && long.TryParse(parts[1].Trim(), out port))
                {
                    devices.Add(new BluetoothDeviceInfo(parts[0].Trim(), new BluetoothAddress(port)));
                }
            }
            return devices.ToArray();
        }

        public void Connect(BluetoothAddress address, Guid service)
        {
            if (service != InTheHand.Net.Bluetooth.BluetoothService.SerialPort)
            {
                throw new SocketException((int)SocketError.ConnectionRefused);
            }
            m_tcp = new TcpClient();
            m_tcp.Connect("127.0.0.1", (int)address.Address);
        }

        public bool Connected
        {
            get { return m_tcp != null && m_tcp.Connected; }
        }

        public NetworkStream GetStream()
        {
            return m_tcp.GetStream();
        }

        public void Close()
        {
            if (m_tcp != null)
            {
                m_tcp.Close();
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
