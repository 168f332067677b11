/*
 * Watches a paired executable through a named pipe, then restarts it or kills extra copies of it
 * when the heartbeat stops. One constructor builds the server role and the other the client role.
 * Each sets its fields, then connect() starts the pipe thread for that role, then a keep-alive
 * thread. The pipe thread bumps a receive counter on every line it reads. The keep-alive thread
 * wakes every test interval, compares that counter with its last snapshot, and calls startProcess
 * when nothing arrived. Both roles name the pipe by the session id, so only processes in the same
 * session pair up.
 */
using System;
using System.IO.Pipes;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;


namespace KeepAlive
{
    class PipeHandle
    {
        private NamedPipeServerStream m_pipeServer;
        private NamedPipeClientStream m_pipeClient;
        public Thread m_ClientKeepAliveThread;
        public Thread m_ServerKeepAliveThread;
        public Thread m_HandleClientThread;
        public Thread m_HandleServerThread;
        /// <summary>
        /// Receive counters are written by the pipe thread and read by the keep-alive thread; each
        /// unit is one line read from the pipe.
        /// </summary>
        private int m_ServerRcvCounter = 0;
        private int m_ClientRcvCounter = 0;
        /// <summary>
        /// Snapshots taken by the keep-alive loops; an unchanged counter across one interval counts
        /// as a stall.
        /// </summary>
        private int m_LastServerRcvCounter = 0;
        private int m_LastClientRcvCounter = 0;
        private bool m_server;
        private string m_appToActivate = null;
        /// <summary>
        /// Only the client pipe loop reads this, as its pause between round trips and after each
        /// connect.
        /// </summary>
        private int m_sendTime = 1000;
        /// <summary>
        /// Clearing it ends every loop in this class, but only once the current sleep or blocking
        /// pipe call returns.
        /// </summary>
        public bool m_Active = true;
        private int m_testTime = 10000;

        //server constractor to activate process
        public PipeHandle(string appToActivate, int testTime)
        {
            // m_server must be set before connect(), which reads it to choose the pipe thread.
            m_server = true;
            m_testTime = testTime;
            m_appToActivate = appToActivate;

            connect();

            m_ServerKeepAliveThread = new Thread(handleServerKeepAlive);
            m_ServerKeepAliveThread.Start();        
        }

        //client constructor that listen to process running 
        //appToActivate full file name of the executable
        //testTime mSec 
        //sendTime mSec
        public PipeHandle(string appToActivate,int testTime,int sendTime)
        {
            m_server = false;
            m_testTime = testTime;
            m_sendTime = sendTime;
            m_appToActivate = appToActivate;

            connect();

            m_ClientKeepAliveThread = new Thread(handleClientKeepAlive);
            m_ClientKeepAliveThread.Start();
        }

        private void handleClient()
        {
            try
            {
                // The pipe name is the session id, as in handleServer; "." means the local
                // machine.
                m_pipeClient = new NamedPipeClientStream(".", Process.GetCurrentProcess().SessionId.ToString(), 
                                System.IO.Pipes.PipeDirection.InOut, 
                                System.IO.Pipes.PipeOptions.None);

                while (!m_pipeClient.IsConnected)
                {
                    // Connect() with no timeout waits until a server pipe of this name is
                    // available.
                    m_pipeClient.Connect();
                    Thread.Sleep(m_sendTime);
                }

                string messageToServer = "Hello";
                StreamReader sr = new StreamReader(m_pipeClient);
                StreamWriter sw = new StreamWriter(m_pipeClient);

                while (m_Active)
                {
                    // Sends back whatever it last read: "Hello" first, then the server's echo, so
                    // a single line keeps circulating, and each reply read bumps the client
                    // counter.
                    sw.WriteLine(messageToServer);
                    sw.Flush();
                    messageToServer = sr.ReadLine();
                    m_ClientRcvCounter++;
                    Thread.Sleep(m_sendTime);
                }
                
            }
            catch (Exception )
            {
                // Any failure closes the pipe, waits 5 s and starts a new handler thread through
                // connect(); this thread then ends.
                m_pipeClient.Close();
                Thread.Sleep(5000);
                connect();
            }
        }

        private void handleServer()
        {
            try
            {

                // The last argument allows at most one server instance of this pipe name at a
                // time.
                m_pipeServer = new NamedPipeServerStream(Process.GetCurrentProcess().SessionId.ToString(), 
                    System.IO.Pipes.PipeDirection.InOut, 1);
                if(!m_pipeServer.IsConnected)
                    m_pipeServer.WaitForConnection();

                StreamReader sr = new StreamReader(m_pipeServer);
                StreamWriter sw = new StreamWriter(m_pipeServer);
                string replyToClient;
                while (m_Active)
                {
                    // Echoes each line straight back; the counter counts lines served.
                    replyToClient = sr.ReadLine();
                    sw.WriteLine(replyToClient);
                    sw.Flush();
                    m_ServerRcvCounter++;                   
                }


            }
            catch (Exception)
            {
                // Null when the stream was never created.
                if(m_pipeServer != null)
                    m_pipeServer.Close();
                Thread.Sleep(5000);
                connect();
            }
        }

        private void handleServerKeepAlive()
        {
            // Snapshot taken before the first sleep, so the first check compares against the count
            // at start.
            m_LastServerRcvCounter = m_ServerRcvCounter;
            int eventId = 0;
            while (m_Active)
            {
                Thread.Sleep(m_testTime);
                int i = m_appToActivate.LastIndexOf("\\");
                int j = m_appToActivate.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                // The path must contain ".exe", in any case. For "C:\Tools\App.exe": i=8, j=12,
                // Substring(9,3) gives "App".
                string processName = m_appToActivate.Substring(i + 1, j - i - 1);
                List<Process> myproc = getProc(processName);

                //check if another process already working if so kill current process
                if (myproc.Count > 1)
                {
                    // Kills every copy except the last one in the list and logs each kill; for 3
                    // copies, indices 0 and 1 die. This branch neither restarts nor updates the
                    // snapshot.
                    for (int count = 0; count < myproc.Count - 1; count++)
                    {
                        myproc[count].Kill();
                        EventLog.WriteEntry("PelneTra", "Kill of: " + myproc[count].ProcessName + 
                                            "From handleClientKeepAlive", EventLogEntryType.Warning, eventId++);
                    }
                }
                //is no activety run m_appToActivate
                else if (m_LastServerRcvCounter == m_ServerRcvCounter)
                {
                    // With the client's default 1000 ms pace and testTime 10000, about ten lines
                    // arrive per interval, so an unchanged count means the peer stalled or is
                    // gone.
                    startProcess();
                }
                else
                {
                    // Roll the snapshot forward so the next interval is judged on its own traffic.
                    m_LastServerRcvCounter = m_ServerRcvCounter;
                }
               
            }
        }

        /// <summary>
        /// Takes one corrective step per call, so recovery can span several intervals: a hung app
        /// is killed on one call, and on the next stalled interval none is found and it is started.
        /// All exceptions are swallowed.
        /// </summary>
        private void startProcess()
        {
            try
            {
                int i = m_appToActivate.LastIndexOf("\\");
                int j = m_appToActivate.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                string processName = m_appToActivate.Substring(i + 1, j - i - 1);

                bool isConnected = false;

                List<Process> myproc = getProc(processName);
                // This list includes the current process itself, which the kill below skips.
                List<Process> ownProc = getProc(Process.GetCurrentProcess().ProcessName);                

                //select Active client/server connection
                if (m_server)
                {
                    if (m_pipeServer != null)
                        isConnected = m_pipeServer.IsConnected;
                }
                else
                {
                    if (m_pipeClient != null)
                        isConnected = m_pipeClient.IsConnected;
                }

                //if there is lingering Current Process kill it
                if (ownProc.Count > 1 && !isConnected)
                {
                    // Runs only when this program has several copies and its own pipe is down; it
                    // kills every copy but the current one.
                    for (int count = 0; count < ownProc.Count; count++)
                    {
                        if (ownProc[count].Id != Process.GetCurrentProcess().Id)
                            ownProc[count].Kill();
                    }
                }
                else
                {
                    //check if lingering dependend process exists kill it
                    //else start app to Activate
                    if (myproc.Count > 0)
                    {
                        // Kills every running copy of the watched app without starting it; the
                        // next stalled interval finds none and reaches the start branch.
                        for (int count = 0; count < myproc.Count; count++)
                        {
                            myproc[count].Kill();
                        }
                    }
                    else
                    {
                        // The client role starts the app hidden without shell execute, which
                        // output redirection requires; the server role starts it through the shell
                        // with a normal window.
                        ProcessStartInfo startInfo = new ProcessStartInfo(m_appToActivate, "");
                        if (!m_server)
                        {
                            startInfo.CreateNoWindow = true;
                            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            startInfo.UseShellExecute = false;
                            startInfo.RedirectStandardOutput = true;
                        }
                        else
                        {
                            startInfo.WindowStyle = ProcessWindowStyle.Normal;
                            startInfo.CreateNoWindow = false;
                            startInfo.UseShellExecute = true;
                        }

                        Process started = Process.Start(startInfo);
                        // The redirected output is read and dropped, so a full pipe never blocks
                        // the child.
                        if (startInfo.RedirectStandardOutput)
                            started.BeginOutputReadLine();
                    }
                }
            }
            catch (Exception )
            { }
        }

        /// <summary>
        /// Same stall check as handleServerKeepAlive, but its duplicate branch kills every copy.
        /// </summary>
        private void handleClientKeepAlive()
        {
            m_LastClientRcvCounter = m_ClientRcvCounter;
            int eventId = 0;
            while (m_Active)
            {
                Thread.Sleep(m_testTime);
                int i = m_appToActivate.LastIndexOf("\\");
                int j = m_appToActivate.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                string processName = m_appToActivate.Substring(i + 1, j - i - 1);
                List<Process> myproc = getProc(processName);

                //check if another process already working if so kill current process
                if (myproc.Count > 1)
                {
                    // Unlike the server loop this kills all copies, the last one too: 2 found
                    // means both are killed, and the stall check resumes next interval.
                    for (int count = 0; count < myproc.Count; count++)
                    {
                        myproc[count].Kill();
                        EventLog.WriteEntry("PelneTra", "Kill of: " + myproc[count].ProcessName + 
                                            "From handleClientKeepAlive", EventLogEntryType.Warning, eventId++);
                    }
                }

                //is no activety run m_appToActivate
                else if (m_LastClientRcvCounter == m_ClientRcvCounter)
                {
                    startProcess();
                }
                else
                {
                    m_LastClientRcvCounter = m_ClientRcvCounter;
                }

            }
            
        }

        /// <summary>
        /// Each call starts a new thread and overwrites the stored thread reference; both pipe
        /// handlers call it from their catch blocks to reconnect.
        /// </summary>
        private void connect()
        {
            if (m_server)
            {
                m_HandleServerThread = new Thread(handleServer);
                m_HandleServerThread.Start();
            }
            else
            {
                m_HandleClientThread = new Thread(handleClient);
                m_HandleClientThread.Start();
            }
        }

        /// <summary>
        /// Reads the server-side stream only.
        /// </summary>
        public bool isConnected()
        {
            return m_pipeServer.IsConnected;
        }

        /// <summary>
        /// Takes the name without ".exe", as GetProcessesByName expects, and keeps only processes
        /// in the caller's session that have not exited.
        /// </summary>
        public List<Process> getProc(string procName)
        {
            Process[] proc = Process.GetProcessesByName(procName);
            int sessionId = Process.GetCurrentProcess().SessionId;
            List<Process> procList = new List<Process>();
            for (int i = 0; i < proc.Length; i++)
            {
                if(proc[i].SessionId == sessionId)
                {
                    try
                    {
                        // HasExited can throw when the process cannot be queried; such a process
                        // is kept in the list.
                        if (!proc[i].HasExited)
                            procList.Add(proc[i]);
                    }
                    catch (Exception)
                    {
                        procList.Add(proc[i]);
                    }
                }
            }
            return (procList);
        }
    }

}
