using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace PelneTra.Tests
{
    /// <summary>
    /// The Bluetooth and loop-back bike sensors, each against a peer made here, wired as MainForm
    /// wires them.
    /// </summary>
    public class SensorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own database and
        /// settings window.
        /// </summary>
        private readonly TestDataBase db = TestDataBase.Create();
        private readonly settingForm settings = new settingForm();

        public SensorTests()
        {
            // The sensors write the counter and speed into this window's text boxes, which the
            // tests read back.
            settings.DataBaseRef = db;
        }

        public void Dispose()
        {
            settings.Dispose();
        }

        /// <summary>
        /// Polls every 20 ms. It returns false once the time runs out, so an assert fails instead
        /// of hanging.
        /// </summary>
        private static bool waitFor(Func<bool> condition, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// A Bluetooth device in range: a TCP port that runs the given conversation.
        /// </summary>
        private static TcpListener device(Action<StreamReader, StreamWriter> talk)
        {
            // Port 0 lets the system pick a free port, which is read back through LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        // AutoFlush sends each WriteLine at once; buffered lines would never reach
                        // the sensor.
                        talk(new StreamReader(stream), new StreamWriter(stream) { AutoFlush = true });
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void BluetoothFindsTheBikeAndPassesOnItsLines()
        {
            ManualResetEvent hangUp = new ManualResetEvent(false);
            // Accepts the connection but never answers, and holds it until hangUp is set.
            TcpListener silent = device((reader, writer) => hangUp.WaitOne());
            TcpListener bike = device((reader, writer) =>
            {
                if (reader.ReadLine() == "Test")
                {
                    writer.WriteLine("SerPelneTra");
                    writer.WriteLine("Counter=42,Speed=17");
                    hangUp.WaitOne();
                }
            });
            // Phone is listed first, so the search must pass over a device that does not answer
            // before it reaches the bike.
            Environment.SetEnvironmentVariable("PELNETRA_BT_DEVICES",
                "Phone=" + ((IPEndPoint)silent.LocalEndpoint).Port + ";Bike=" + ((IPEndPoint)bike.LocalEndpoint).Port);
            BluetoothTester.BluetoothHandle handle = new BluetoothTester.BluetoothHandle { m_DataBaseRef = db, m_settingRef = settings };

            // The device that never answers the probe is passed over; the bike is taken.
            handle.FindBluetooth();
            Assert.True(db.isHwOk(DataBase.HwType.eBlueTooth));
            Assert.True(waitFor(() => db.m_GlobalData.m_Counter == 42));
            Assert.True(waitFor(() => UiHelper.Field<System.Windows.Forms.TextBox>(settings, "textBoxSpeed").Text == "17"));
            Assert.Equal("42", UiHelper.Field<System.Windows.Forms.TextBox>(settings, "textBoxCounter").Text);

            bool speedBelowMin = false;
            Assert.True(handle.IsPaddelingExist(0, ref speedBelowMin));
            Assert.False(speedBelowMin);
            // A speed equal to the minimum counts as below it; only a faster speed counts as
            // pedalling.
            db.setMinimumSpeed(0, 17);
            Assert.False(handle.IsPaddelingExist(0, ref speedBelowMin));
            Assert.True(speedBelowMin);

            // Silence: the speed is stale after 3 s. A hang-up marks the sensor not working.
            db.setMinimumSpeed(0, 10);
            // Just past the 3 s after which the last speed is stale.
            Thread.Sleep(3200);
            speedBelowMin = false;
            Assert.False(handle.IsPaddelingExist(0, ref speedBelowMin));
            // A stale speed is not reported as below the minimum.
            Assert.False(speedBelowMin);
            // Releases both device threads, which closes their connections.
            hangUp.Set();
            Assert.True(waitFor(() => !db.isHwOk(DataBase.HwType.eBlueTooth)));
            silent.Stop();
            bike.Stop();
        }

        [Fact]
        public void BluetoothWithoutAnAnsweringDeviceFindsNothing()
        {
            // An empty list means no device is in range.
            Environment.SetEnvironmentVariable("PELNETRA_BT_DEVICES", "");
            BluetoothTester.BluetoothHandle handle = new BluetoothTester.BluetoothHandle { m_DataBaseRef = db, m_settingRef = settings };
            handle.FindBluetooth();
            Assert.False(db.isHwOk(DataBase.HwType.eBlueTooth));
        }

        [Fact]
        public void LoopBackCountsTurnsAndTheirSpeed()
        {
            string port = Path.Combine(db.Folder, "ttyLoop");
            string far = Path.Combine(db.Folder, "ttyFar");
            // socat joins two pseudo-terminals, so bytes written to far arrive at port. The test
            // needs socat on the path.
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + far) { UseShellExecute = false });
            Assert.True(waitFor(() => File.Exists(port) && File.Exists(far)));
            db.setHwPortName(port);
            ComPortSelect loopBack = new ComPortSelect { m_DataBaseRef = db, m_settingRef = settings };
            try
            {
                loopBack.initConnection();
                Assert.True(db.isHwOk(DataBase.HwType.eloopBk));

                // The switch: one echo every half second, 3 turns, 120 turns per minute.
                using (FileStream wheel = new FileStream(far, FileMode.Open, FileAccess.ReadWrite))
                {
                    byte[] probe = new byte[64];
                    for (int turn = 0; turn < 3; turn++)
                    {
                        Thread.Sleep(500);
                        // Reads what the sensor sent before echoing one byte back; each echo
                        // counts as one turn.
                        wheel.Read(probe, 0, probe.Length);
                        wheel.Write(probe, 0, 1);
                        wheel.Flush();
                    }
                    Assert.True(waitFor(() => db.m_GlobalData.m_Counter == 3));
                    Assert.True(waitFor(() => UiHelper.Field<System.Windows.Forms.TextBox>(settings, "textBoxSpeed").Text != "0", 2000));
                    Assert.Equal("3", UiHelper.Field<System.Windows.Forms.TextBox>(settings, "textBoxCounter").Text);

                    bool speedBelowMin = false;
                    Assert.True(loopBack.IsPaddelingExist(0, ref speedBelowMin));
                    // A minimum of 1000 is above any speed that three turns in 1.5 s can give.
                    db.setMinimumSpeed(0, 1000);
                    Assert.False(loopBack.IsPaddelingExist(0, ref speedBelowMin));
                    Assert.True(speedBelowMin);
                }
            }
            finally
            {
                // Killing socat removes the pseudo-terminal, and the checks below depend on that.
                socat.Kill();
            }
            // The port is gone: the sensor is no longer working, and after 3 s nobody pedals.
            Assert.True(waitFor(() => !db.isHwOk(DataBase.HwType.eloopBk)));
            db.setMinimumSpeed(0, 10);
            Thread.Sleep(3200);
            bool belowMin = false;
            Assert.False(loopBack.IsPaddelingExist(0, ref belowMin));
        }

        [Fact]
        public void LoopBackWithAMissingPortIsNotWorking()
        {
            // No file at this path, so opening the port fails.
            db.setHwPortName(Path.Combine(db.Folder, "noSuchPort"));
            new ComPortSelect { m_DataBaseRef = db, m_settingRef = settings }.initConnection();
            Assert.False(db.isHwOk(DataBase.HwType.eloopBk));
        }
    }
}
