/*
 * Sends one HTML email through an SMTP server, using the sender, recipient, server and login given
 * to the constructor. Each call to SendMessage builds its own client and message and disposes both
 * before returning.
 */
using System.Net;
using System.Net.Mail;

namespace welvitec.Core.Common
{
    public class EmailSender
    {
        #region Private fields

        //email config
        private string emailFrom;
        private string emailTo;
        private string emailSmtpServer;

        private string emailLogin;
        private string emailPassword;

        #endregion

        #region Constructor

        public EmailSender(string from, string to,
            string smtpServer, string login, string password)
        {
            this.emailFrom = from;
            this.emailTo = to;
            this.emailSmtpServer = smtpServer;
            this.emailLogin = login;
            this.emailPassword = password;
        }

        #endregion

        #region Public methods

        public void SendMessage(string subject, string message)
        {
            using (SmtpClient smtp = new SmtpClient())
            {
                smtp.Host = this.emailSmtpServer;
                // The port and SSL setting are fixed, so the server must accept authenticated SSL
                // connections on 587.
                smtp.Port = 587;
                smtp.EnableSsl = true;
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = new NetworkCredential(this.emailLogin, this.emailPassword);

                using(MailMessage mailMessage = new MailMessage(this.emailFrom, this.emailTo))
                {
                    mailMessage.Subject = subject;
                    mailMessage.Body = message;
                    // The body is always sent as HTML, so plain text containing '<' or '&' is read
                    // as markup.
                    mailMessage.IsBodyHtml = true;

                    // Send blocks until the server replies and throws SmtpException on failure;
                    // nothing here catches it.
                    smtp.Send(mailMessage);
                }

            }
        }

        #endregion

    }
}
