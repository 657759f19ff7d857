/*
 * Sends notification e-mail over SMTP without blocking the caller, and holds the parameter bags
 * that feed it. SendMail returns silently unless EmailParams.IsAssigned is true. Otherwise it
 * builds an SmtpClient and a MailMessage from the parameters, decrypting the stored password with
 * NCipherUtility before passing it to NetworkCredential, and starts SendAsync. The completion
 * handler logs any delivery error and disposes both objects. Failures before the send starts are
 * logged through EnvelopeHelper, and the partly built objects are disposed there instead.
 */
namespace EFatura.Utility
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Net.Mail;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;

    [ComVisible(false)]
    public class EmailClient
    {
        /// <summary>
        /// Exceptions raised before the send starts are logged and swallowed, so the caller gets no
        /// result either way. Delivery errors show up only through the completion handler's log
        /// entry.
        /// </summary>
        public static void SendMail(EmailParams emailParams, string body, string subject)
        {
            SmtpClient client = null;
            MailMessage message = null;
            try
            {
                if (!emailParams.IsAssigned)
                {
                    return;
                }

                client = new SmtpClient(emailParams.HostName)
                {
                    Port = emailParams.Port,
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    UseDefaultCredentials = false,
                    Credentials = new NetworkCredential(emailParams.UserName, EFaturaContracts.NCipherUtility.Decrypt<AesManaged>(emailParams.PassWord)),
                    EnableSsl = emailParams.EnableSsl
                };
                message = new MailMessage();
                // ToMail may hold several recipients separated by ';'. Empty pieces are dropped,
                // so 'a@x;;b@y;' yields two recipients.
                var mailSplitted = emailParams.ToMail.Split(new [] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var mail in mailSplitted)
                {
                    message.To.Add(mail);
                }
                message.From = new MailAddress(emailParams.FromMail);
                message.Subject = subject;
                message.SubjectEncoding = System.Text.Encoding.UTF8;
                message.Body = body;
                message.BodyEncoding = System.Text.Encoding.UTF8;
                // The handler is attached before SendAsync so completion cannot be missed. Client
                // and message are disposed only inside it because both must stay alive until the
                // asynchronous send finishes.
                client.SendCompleted += (s, e) => { Client_SendCompleted(s, e); client.Dispose(); message.Dispose(); };
                // The user-state string becomes the description that Client_SendCompleted puts at
                // the start of its error log entry.
                client.SendAsync(message, subject + " e-posta gönderimi");
            }
            catch (Exception ex)
            {
               EnvelopeHelper.Instance.InsertLog("Eposta işlemleri sırasında hata oluştu:" + ex.ToString() + " ");
               // Disposes whatever was created before the failure; either object is still null if
               // the exception came before its construction.
               if (message != null)
               {
                   message.Dispose();
               }

               if (client != null)
               {
                   client.Dispose();
               }
            }
        }

        /// <summary>
        /// Runs once per SendAsync. Success and cancellation produce no log entry; only a non-null
        /// e.Error is recorded, together with the description passed as user state.
        /// </summary>
        private static void Client_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            string mailDescription = (string)e.UserState;
            if (e.Error != null)
            {
                EnvelopeHelper.Instance.InsertLog(mailDescription + " başarısız hata:" + e.Error.ToString());
            }
        }

    }


    public class EmailParams
    {
        public string HostName { get; set; }

        public string FromMail { get; set; }

        public string ToMail { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string PassWord { get; set; }

        public bool EnableSsl { get; set; }

        /// <summary>
        /// True only when host, sender, user name, password and recipient list are all non-empty.
        /// Port and EnableSsl are not checked, so a zero port still passes.
        /// </summary>
        public bool IsAssigned
        {
            get
            {
                return !string.IsNullOrEmpty(HostName) && !string.IsNullOrEmpty(FromMail) && !string.IsNullOrEmpty(UserName)
                       && !string.IsNullOrEmpty(PassWord) && !string.IsNullOrEmpty(ToMail);
            }
        }
    }
    public class EnvelopeParams
    {
        public string InstanceIdentifier { get; set; }
        public int Inckeyno { get; set; }
        public bool downloadEnvelopes { get; set; }
        public string responseDesc { get; set; }
    }
}
