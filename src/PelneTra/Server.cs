/*
 * Turns '%'-separated command strings from clients into database-handler calls or outgoing mail,
 * and returns a text reply. Mail requests become MailMessage objects on a static synchronized
 * queue. A background thread started by the constructor drains that queue over SMTP, reports each
 * delivery to the DataBase object and asks the user whether to retry failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Security;
using System.Net.Mail;
using System.Threading;
using System.IO;

namespace PelneTra
{
    public class Server
    {
        DatabaseHandler m_DatabaseHandler;
        /// <summary>
        /// Static, so all Server instances and their mail threads share one queue; the Synchronized
        /// wrapper lets the client and mail threads use it together.
        /// </summary>
        public static Queue m_mailQueue = Queue.Synchronized( new Queue() );
        private Thread m_mailThread;
        public DataBase m_dataBaseRef; 
        private object thisLock = new object();

        public Server( DataBase dataBaseRef)
        {
            m_DatabaseHandler = new DatabaseHandler(dataBaseRef);
            m_dataBaseRef = dataBaseRef;
            // A background thread, so the endless send loop does not keep the process alive once
            // the foreground threads end.
            m_mailThread = new Thread(this.sendMailMsg);
            m_mailThread.IsBackground = true;
            m_mailThread.Start();
        }

        /// <summary>
        /// Never returns: it sends every queued message, then sleeps a second before polling again.
        /// A failed send shows a Yes/No box. Yes puts the message at the back of the queue, so it
        /// is retried in the same drain pass; No disposes it.
        /// </summary>
        public void sendMailMsg()
        {
            SmtpClient MySmtp = new SmtpClient();
            MySmtp.Host = "smtp.sendgrid.net";
            MySmtp.Port = 587;
            MySmtp.EnableSsl = true;
            MySmtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            MySmtp.Credentials = new System.Net.NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");
            MySmtp.Timeout = 10000;

            while (true)
            {
                while (m_mailQueue.Count > 0)
                {
                    MailMessage msg = (MailMessage)m_mailQueue.Dequeue();
                    
                    try
                    {
                        MySmtp.Send(msg);
                        m_dataBaseRef.showMailMessage();
                        // Attachments are released only after a successful send, which frees their
                        // file handles.
                        foreach (Attachment attachment in msg.Attachments)
                            attachment.Dispose();
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                        DialogResult result = MessageBox.Show("Mail delivery failed", "Do you want to retry?", MessageBoxButtons.YesNo);
                        if ( result == DialogResult.Yes)
                            m_mailQueue.Enqueue(msg);
                        else
                            msg.Dispose();
                    }
                }
                Thread.Sleep(1000);
            }
        }

        public virtual void Init()
        {
            m_DatabaseHandler.Init();
        }

        /// <summary>
        /// The first '%'-separated field selects the command. The reply stays "Fail" when connect
        /// returns false, and unknown commands get an error text.
        /// </summary>
        public virtual string HandleClientComm( string inputStr )
        {
            string output;
			
            string[] inputFields = inputStr.Split( '%' );
			output = "Fail";
			switch ( inputFields[0] )
			{
				case "connect database":
					if ( m_DatabaseHandler.connect() )
					{
						output = "connected";
					}
					break;
				
				case "disconnect database":
					m_DatabaseHandler.disconnect();
					output = "disconnected";
					break;
					
				case "request Serial type": 
					output = m_DatabaseHandler.requestSerialType( inputFields );
					break;
					
                case "send mail":
                    output = sendMail(inputFields);
                    break;

				case "request Definitions Update": 
					output = m_DatabaseHandler.reqDefUpd( inputFields );
					break;
					
				case "request user Limits": 
					// Shifts the fields from index 2 onward down by one, dropping field 1 and
					// leaving the last field duplicated; for example, [cmd, a, b, c] becomes [cmd,
					// b, c, c].
					for ( int i = 1; i < inputFields.Length - 1; i++ )
					{
                        inputFields[i] = inputFields[i + 1];
					}
					output = m_DatabaseHandler.getAllUserLimits(inputFields );
					break;
					
				case "set data global Data": 
                case "set data global Data missing fields":
					for ( int i = 1; i < inputFields.Length - 1; i++ )
					{
						inputFields[i] = inputFields[i + 1];
					}
                    output = m_DatabaseHandler.setData(inputFields);
                    break;
					
                case "set User data":
                case "set data daily data":
                case "set User data missing fields":
                case "delete user":
					for ( int i = 1; i < inputFields.Length - 1; i++ )
					{
						inputFields[i] = inputFields[i + 1];
					}
                    output = m_DatabaseHandler.setData(inputFields);
                    break;
					
				default: 
					output = "Invalid command to the server \n";
					break;
			}
            return output;
        }

        /// <summary>
        /// Expects the address, name, subject and body in fields 1 to 4, so fewer fields throw, and
        /// optional attachment paths from field 5 on. It returns "send OK" once the message is
        /// queued, before any delivery attempt.
        /// </summary>
        private string sendMail(string[] input)
        {
            string output = "send OK";
            string toAdress = input[1];
            string toName = input[2];
			string mailSubject = input[3];
            string mailMsg = input[4];
            string filePath = string.Empty;


            // Commas in the body become line breaks, so "Hi,Done" is sent as two lines.
            mailMsg = mailMsg.Replace(",", "\n" );
            MailAddress from = new MailAddress("user@training-tracker.example", "Training Tracker server");
            MailAddress to = new MailAddress(toAdress, toName);
            MailMessage msg = new MailMessage(from, to);

            if (input.Length > 5)
            {
                lock (thisLock)
                {
                    // Only files in the program's data folder are attached.
                    string dataFolder = Path.GetDirectoryName(Path.GetFullPath(m_dataBaseRef.getFullFileName())) + Path.DirectorySeparatorChar;
                    for (int i = 5; i < input.Length; i++)
                    {
                        filePath = input[i];
                        // Paths that resolve outside the folder holding the database file are
                        // skipped without notice. The trailing separator stops a sibling folder
                        // such as data2 from matching data.
                        if (filePath != null && Path.GetFullPath(filePath).StartsWith(dataFolder, StringComparison.Ordinal))
                            msg.Attachments.Add(new Attachment(filePath));
                    }
                }
            }

            msg.Subject = mailSubject;
			msg.Body = mailMsg; 
            m_mailQueue.Enqueue(msg);
            return output;
        }
	}
}
