using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using System.Threading;
using Xunit;

namespace PelneTra.Tests
{
    /// <summary>
    /// The online services through the program's own classes, against the MariaDB that
    /// scripts/setup.sh starts with src/PelneTra/Database/schema.sql.
    /// </summary>
    public class ServerTests : IDisposable
    {
        private readonly TestDataBase db = TestDataBase.Create();
        private readonly Server server;
        private readonly CsqlClient client;
        private readonly string email = "family" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example";

        public ServerTests()
        {
            db.setServerName("127.0.0.1");
            db.setSystemEmail(email);
            server = new Server(db);
            stopMailThread(server);
            server.Init();
            client = new CsqlClient { m_dataBaseRef = db, m_server = server };
            CsqlClient.m_sqlReqQueue.Clear();
            Server.m_mailQueue.Clear();
            Assert.Equal("connected", server.HandleClientComm("connect database"));
        }

        /// <summary>
        /// The mail thread would send what the tests queue; the tests read the queue instead. It is
        /// stopped once it sleeps in its loop: stopped while it builds its SmtpClient, it ends the
        /// test run with another exception.
        /// </summary>
        private static void stopMailThread(Server server)
        {
            Thread mail = (Thread)typeof(Server).GetField("m_mailThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server);
            SpinWait.SpinUntil(() => (mail.ThreadState & System.Threading.ThreadState.WaitSleepJoin) != 0, 5000);
            mail.Abort();
        }

        public void Dispose()
        {
            server.HandleClientComm("disconnect database");
        }

        private string definitions()
        {
            return server.HandleClientComm("request Definitions Update%" + email);
        }

        /// <summary>
        /// Runs what CsqlClient queued, as its SQL thread does.
        /// </summary>
        private string sendQueued()
        {
            string answers = "";
            while (CsqlClient.m_sqlReqQueue.Count > 0)
            {
                answers += server.HandleClientComm((string)CsqlClient.m_sqlReqQueue.Dequeue());
            }
            return answers;
        }

        [Fact]
        public void UsersAndGlobalDataAreStoredReadAndDeleted()
        {
            Assert.Equal("", server.HandleClientComm(client.buildInserIntoUserDataStaring(email, "Dana", 3, "abcd", 1)));
            client.updateAllGlobalData(email, true);
            Assert.Equal("", sendQueued());

            string answer = definitions();
            Assert.Contains("UD_Email=" + email + ",UD_Name=Dana,Credit=3,UD_updateCnt=1,Password=abcd,", answer);
            Assert.Contains("Email=" + email + ",updateCunter=1,userSwVersion=Eng21.72,Serial=" + email + ",", answer);

            // A newer counter wins on the server; an older one changes nothing.
            server.HandleClientComm(client.buildInserIntoUserDataStaring(email, "Dana", 8, "abcd", 2));
            server.HandleClientComm(client.buildInserIntoUserDataStaring(email, "Dana", 1, "abcd", 1));
            Assert.Contains("UD_Name=Dana,Credit=8,UD_updateCnt=2,", definitions());

            client.deleteUser(email, "Dana");
            Assert.Equal("", sendQueued());
            Assert.DoesNotContain("UD_Name=Dana", definitions());

            // Read while Init has marked the connection as not connected: nothing, and no reader
            // is left open on the connection.
            server.Init();
            Assert.Equal("", definitions());
            Assert.Equal("", definitions());
        }

        [Fact]
        public void EveryLicenceNumberIsRefusedAndAUsedOneIsADuplicate()
        {
            Assert.Equal("SerType=0", server.HandleClientComm("request Serial type%ABCD-1234"));

            string serial = "ABCD-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            db.setLicense(serial);
            client.updateAllGlobalData(email, true);
            Assert.Equal("", sendQueued());

            // Another account, registered under its e-mail, then given the same number.
            TestDataBase other = TestDataBase.Create();
            CsqlClient otherClient = new CsqlClient { m_dataBaseRef = other, m_server = server };
            otherClient.updateAllGlobalData("other" + email, true);
            Assert.Equal("", sendQueued());
            other.setLicense(serial);
            otherClient.updateAllGlobalData("other" + email, true);
            Assert.Equal("LicenseNumber=Invalid", sendQueued());
        }

        /// <summary>
        /// A Server that never answers: the SQL thread that calls it stops there.
        /// </summary>
        private class ParkedServer : Server
        {
            public readonly ManualResetEvent Parked = new ManualResetEvent(false);

            public ParkedServer(DataBase db) : base(db)
            {
            }

            public override string HandleClientComm(string inputStr)
            {
                Parked.Set();
                Thread.Sleep(Timeout.Infinite);
                return "";
            }
        }

        [Fact]
        public void InitSendsTheStartupRequestsOnceTheServerIsReached()
        {
            // The server cannot be reached when the program starts, and can a little later.
            db.setServerName("nowhere.invalid");
            CsqlClient started = new CsqlClient { m_dataBaseRef = db };
            started.Init();
            stopMailThread(started.m_server);
            Thread.Sleep(2000);
            db.setServerName("127.0.0.1");

            Stopwatch watch = Stopwatch.StartNew();
            while (!definitions().Contains("Email=" + email + ",updateCunter=1,") && watch.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(200);
            }
            Assert.Contains("Email=" + email + ",updateCunter=1,", definitions());

            // The SQL thread is parked, so it takes nothing more from the shared queue.
            ParkedServer parked = new ParkedServer(db);
            stopMailThread(parked);
            started.m_server = parked;
            CsqlClient.m_sqlReqQueue.Enqueue("park");
            Assert.True(parked.Parked.WaitOne(10000));
        }

        [Fact]
        public void AServerRowMergesIntoTheUser()
        {
            db.AddUser("Dana", "abcd", email, false);
            MethodInfo handle = typeof(CsqlClient).GetMethod("handleRcvdData", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string), typeof(DateTime) }, null);
            Func<int, int, bool> receive = (credit, counter) => (bool)handle.Invoke(client, new object[] {
                "UD_Email=" + email + ",UD_Name=Dana,Credit=" + credit + ",UD_updateCnt=" + counter + ",Password=abcd,", DateTime.Now });
            DataBase.t_UserData dana = db.getUserData(1);

            // Server newer: its credit is taken, one count above its counter.
            dana.Credit = 1;
            dana.UpdateCounter = 3;
            Assert.True(receive(5, 7));
            db.setUpdtedData(1);
            Assert.Equal(5, dana.Credit);
            Assert.Equal(8u, dana.UpdateCounter);

            // A change made here since that sync is kept on top of the server's credit.
            dana.Credit += 2;
            receive(5, 8);
            db.setUpdtedData(1);
            Assert.Equal(7, dana.Credit);
            Assert.Equal(9u, dana.UpdateCounter);
        }

        [Fact]
        public void NewerLocalDataWinsOverTheServerRow()
        {
            db.AddUser("Dana", "abcd", email, false);
            DataBase.t_UserData dana = db.getUserData(1);
            dana.Credit = 4;
            dana.UpdateCounter = 9;
            db.handleSqlUpdate(1, 5, 7);
            db.setUpdtedData(1);
            Assert.Equal(4, dana.Credit);
            Assert.Equal(10u, dana.UpdateCounter);
        }

        [Fact]
        public void SendMailQueuesTheMessageWithItsAttachments()
        {
            string report = Path.Combine(db.Folder, "Dana SingleUserReport.htm");
            File.WriteAllText(report, "<html>report</html>");
            // A file outside the program's data folder is not attached.
            string other = Path.GetTempFileName();

            Assert.Equal("send OK", server.HandleClientComm("send mail%admin@mail.example%Admin%Usage Report%line one,line two%" + report + "%" + other));

            MailMessage message = (MailMessage)Server.m_mailQueue.Dequeue();
            Assert.Equal("admin@mail.example", message.To[0].Address);
            Assert.Equal("Usage Report", message.Subject);
            Assert.Equal("line one\nline two", message.Body);
            Assert.Equal("Dana SingleUserReport.htm", message.Attachments[0].Name);
            Assert.Single(message.Attachments);
        }
    }
}
