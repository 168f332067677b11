using System;

using System.Net.Mail;
using System.Net;
using System.Net.Mime; 

namespace PelneTra
{
    class CMailTo
    {
        /// <summary>
        /// Sends one message synchronously, so the calling thread blocks until the server answers
        /// or the timeout expires. A failed send throws to the caller.
        /// </summary>
        public void sendMsg(ClientData Data)
        {
           MailAddress frmAddr = new MailAddress("sender@mail.example", "PelneTra");
           // MailAddress throws on a null, empty or malformed address, and this happens outside
           // the try, so that error reaches the caller.
           MailAddress toAddr = new MailAddress(Data.EmailAdress, Data.ClientName);
            SmtpClient client;
            MailMessage message = null;
                
            // Port 587 with EnableSsl upgrades the connection with STARTTLS; Timeout is in
            // milliseconds, so 20000 allows 20 seconds per send.
            client = new SmtpClient()
            {
                Host = "smtp.gmail.com",
                Port = 587,
                EnableSsl = true,
                DeliveryMethod = SmtpDeliveryMethod.Network,
                Credentials = new NetworkCredential(frmAddr.Address, "<SMTP_PASSWORD>"),
                Timeout = 20000
            };

            message = new MailMessage(frmAddr, toAddr);
            message.Subject = Data.Subject;
            message.Body = Data.Body;
            try
            {
                client.Send(message);
            }
            finally
            {
                message.Dispose();
                client.Dispose();
            }
        }
    }
}
