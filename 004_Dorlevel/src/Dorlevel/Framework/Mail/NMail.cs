/*
 * Provides two mail senders behind the same sender interface: one sends over SMTP and one over
 * Exchange Web Services. Each class keeps a static settings copy that Configure sets once per
 * process. CreateNew() without arguments uses that copy and throws until Configure has run.
 * CreateNew(settings) wraps the caller's own object without any checks. SendMail maps a MailInfo
 * into the library's message type and sends it; the Exchange client first validates the message,
 * and it can also send appointments and tasks through an ExchangeService that it creates lazily
 * and caches per instance. The Exchange class's static constructor replaces the process-wide
 * certificate validation callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Dorlevel.Framework.Utils.Extensions;

namespace Dorlevel.Framework.Mail
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NMail
    {
        /// <summary>
        /// Sends through System.Net.Mail; each SendMail call builds a new SmtpClient and
        /// MailMessage from the instance settings and disposes both afterwards.
        /// </summary>
        public class DefaultMailClient : Base.IMailSender
        {
            /// <summary>
            /// Static, so every instance from CreateNew() shares this one copy; it stays null until
            /// Configure succeeds.
            /// </summary>
            static Common.MailSettings _commonSettings;
            static bool _configured;
            /// <summary>
            /// With CreateNew() this is the shared clone; with CreateNew(settings) it is the
            /// caller's object itself, so later edits to that object reach this client.
            /// </summary>
            Common.MailSettings _instanceSettings;

            public static bool Configured { get => _configured;}

            /// <summary>
            /// Private, so instances only come from the CreateNew factories.
            /// </summary>
            DefaultMailClient(Common.MailSettings settings) : base()
            {
                _instanceSettings = settings;
            }
            public static DefaultMailClient CreateNew()
            {
                if (_commonSettings.NotAssigned())
                {
                    throw new Exception("Mail client has not been configured");
                }
                else
                {
                    return new DefaultMailClient(_commonSettings);
                }
            }

            public static DefaultMailClient CreateNew(Common.MailSettings settings)
            {
                return new DefaultMailClient(settings);
            }

            /// <summary>
            /// Succeeds only once per process; a second call throws even with different settings.
            /// The checks run in this order: null settings, a missing server, then a missing user
            /// name or password. The port is not checked.
            /// </summary>
            public static void Configure(Common.MailSettings settings)
            {
                if (Configured)
                {
                    throw new Exception("Mail client has already been configured");
                }
                else
                {
                    if (settings.NotAssigned())
                    {
                        throw new ArgumentNullException(nameof(settings));
                    }
                    else if (settings.Server.NotAssigned())
                    {
                        throw new Exception("Mail server address is required");
                    }
                    else if (settings.UserName.NotAssigned() || settings.Password.NotAssigned())
                    {
                        throw new Exception("Mail server credentials are required");
                    }
                    // Storing a clone keeps later edits to the caller's object out of the shared
                    // configuration.
                    _commonSettings = (Common.MailSettings)settings.Clone();
                    _configured = true;
                }
            }

            public void SendMail(Common.MailInfo message)
            {
                // Disposing the message also disposes its attachments and alternate views, which
                // own the MemoryStreams created in MapToSmtpMailMessage. This happens whether Send
                // returns or throws.
                using (System.Net.Mail.SmtpClient client = CreateSmtpClient())
                using (System.Net.Mail.MailMessage mail = MapToSmtpMailMessage(message))
                {
                    client.Send(mail);
                }
            }

            /// <summary>
            /// An HTML body goes into an alternate view that carries inline attachments as linked
            /// resources. A plain-text body is set directly, and its inline attachments are
            /// dropped.
            /// </summary>
            System.Net.Mail.MailMessage MapToSmtpMailMessage(Common.MailInfo mailInfo)
            {
                var mailMessage = new System.Net.Mail.MailMessage();
                mailMessage.Subject = mailInfo.Subject;
                mailMessage.IsBodyHtml = mailInfo.IsHtml;
                // MailAddress throws for a null, empty or malformed From, before any recipient is
                // added.
                mailMessage.From = new System.Net.Mail.MailAddress(mailInfo.From);
                if (mailMessage.IsBodyHtml)
                {
                    // On this path the body exists only in this view, and MailMessage.Body stays
                    // unset.
                    System.Net.Mail.AlternateView bodyView = System.Net.Mail.AlternateView.CreateAlternateViewFromString(mailInfo.Body, null, System.Net.Mime.MediaTypeNames.Text.Html);
                    foreach (Common.AttachmentInfo attachment in mailInfo.Attachments)
                    {
                        if (attachment.IsInline)
                        {
                            System.Net.Mail.LinkedResource inlineResource = new System.Net.Mail.LinkedResource(new System.IO.MemoryStream(attachment.Content));
                            // The HTML refers to a linked resource by content ID, so
                            // InlineContentId has to match the cid reference inside the body.
                            inlineResource.ContentId = attachment.InlineContentId;
                            bodyView.LinkedResources.Add(inlineResource);
                        }
                        else
                        {
                            System.Net.Mail.Attachment mailAttachment = new System.Net.Mail.Attachment(new System.IO.MemoryStream(attachment.Content), attachment.Name);
                            mailMessage.Attachments.Add(mailAttachment);
                        }
                    }
                    mailMessage.AlternateViews.Add(bodyView);
                }
                else
                {
                    // Inline attachments are skipped here because a plain-text body has no way to
                    // reference them.
                    if (!mailInfo.Attachments.IsEmpty())
                    {
                        foreach (Common.AttachmentInfo attachment in mailInfo.Attachments)
                        {
                            if (attachment.IsInline is false)
                            {
                                System.Net.Mail.Attachment mailAttachment = new System.Net.Mail.Attachment(new System.IO.MemoryStream(attachment.Content), attachment.Name);
                                mailMessage.Attachments.Add(mailAttachment);
                            }
                        }
                    }
                    mailMessage.Body = mailInfo.Body;
                }
                // MailAddressCollection.Add parses each string, so one entry may hold several
                // comma-separated addresses; a malformed entry throws.
                if (!mailInfo.ToRecipients.IsEmpty())
                {
                    mailInfo.ToRecipients.ForEach(to => mailMessage.To.Add(to));
                }
                if (!mailInfo.CcRecipients.IsEmpty())
                {
                    mailInfo.CcRecipients.ForEach(cc => mailMessage.CC.Add(cc));
                }
                if (!mailInfo.BccRecipients.IsEmpty())
                {
                    mailInfo.BccRecipients.ForEach(bcc => mailMessage.Bcc.Add(bcc));
                }
                return mailMessage;
            }

            /// <summary>
            /// The settings are read on every send, so changes to the instance's settings object
            /// take effect on the next SendMail.
            /// </summary>
            System.Net.Mail.SmtpClient CreateSmtpClient()
            {
                var mailClient = new System.Net.Mail.SmtpClient();
                mailClient.Host = _instanceSettings.Server;
                mailClient.Port = _instanceSettings.Port;
                mailClient.EnableSsl = _instanceSettings.SSL;
                mailClient.Credentials = new System.Net.NetworkCredential(_instanceSettings.UserName, _instanceSettings.Password);
                return mailClient;
            }
        }

        /// <summary>
        /// Sends mail, appointments and tasks through Exchange Web Services; each instance builds
        /// its own ExchangeService on first use and reuses it afterwards.
        /// </summary>
        public class ExchangeClient : Base.IMailSender
        {
            /// <summary>
            /// Typed as ExchangeSettings so that Version and SaveCopyOfSentMails are available to
            /// instances from CreateNew().
            /// </summary>
            static Clients.ExchangeSettings _commonSettings;
            static bool _configured;
            Microsoft.Exchange.WebServices.Data.ExchangeService _service;
            Clients.ExchangeSettings _instanceSettings;

            /// <summary>
            /// One static lock for all instances; it guards only the lazy creation in
            /// GetExchangeClient.
            /// </summary>
            static object mutex = new object();
            static System.Net.Security.RemoteCertificateValidationCallback certificateValidationCallback;

            /// <summary>
            /// Runs once, before the class is first used, and assigns ServicePointManager's global
            /// callback. That callback then judges every HTTPS connection that manager makes in the
            /// process, not only Exchange calls, and this assignment replaces any callback set
            /// earlier.
            /// </summary>
            static ExchangeClient()
            {
                if (certificateValidationCallback == null)
                    certificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);

                System.Net.ServicePointManager.ServerCertificateValidationCallback = certificateValidationCallback;
            }

            ExchangeClient(Clients.ExchangeSettings settings)
            {
                _instanceSettings = settings;
            }

            public static bool Configured
            {
                get
                {
                    return _configured;
                }
            }

            public static ExchangeClient CreateNew()
            {
                if (_commonSettings.NotAssigned())
                {
                    throw new Exception("Mail client has not been configured");
                }
                else
                {
                    return new ExchangeClient(_commonSettings);
                }
            }

            public static ExchangeClient CreateNew(Clients.ExchangeSettings settings)
            {
                return new ExchangeClient(settings);
            }

            /// <summary>
            /// The argument must really be an ExchangeSettings: a plain MailSettings passes the
            /// checks, then the cast at the end throws InvalidCastException, and nothing is stored.
            /// </summary>
            public static void Configure(Common.MailSettings settings)
            {
                if (_configured)
                {
                    throw new Exception("Mail client has already been configured");
                }
                else
                {
                    if (settings.NotAssigned())
                    {
                        throw new ArgumentNullException(nameof(settings));
                    }
                    else if (settings.Server.NotAssigned())
                    {
                        throw new Exception("Mail server address is required");
                    }
                    else if (settings.UserName.NotAssigned() || settings.Password.NotAssigned())
                    {
                        throw new Exception("Mail server credentials are required");
                    }
                    _commonSettings = (Clients.ExchangeSettings)settings.Clone();
                    _configured = true;
                }
            }

            public void SendMail(Common.MailInfo message)
            {
                // Validation runs before the service is fetched, so a rejected message never
                // reaches Exchange.
                ValidateEmailMessage(message);
                Microsoft.Exchange.WebServices.Data.ExchangeService exchangeClient = GetExchangeClient();
                Microsoft.Exchange.WebServices.Data.EmailMessage mail = MapToExchangeMessage(exchangeClient, message);
                // SendAndSaveCopy keeps the sent item in the sender's Sent Items folder; Send
                // keeps no copy.
                if (_instanceSettings.SaveCopyOfSentMails)
                {
                    mail.SendAndSaveCopy();
                }
                else
                {
                    mail.Send();
                }
            }

            /// <summary>
            /// Appointments skip ValidateEmailMessage, so an appointment with no attendees or no
            /// subject is still saved.
            /// </summary>
            public void SendAppointment(Common.AppointmentInfo appointment)
            {
                Microsoft.Exchange.WebServices.Data.ExchangeService exchangeClient = GetExchangeClient();
                Microsoft.Exchange.WebServices.Data.Appointment appointmentObject = new Microsoft.Exchange.WebServices.Data.Appointment(exchangeClient)
                {
                    Subject = appointment.Subject,
                    Body = new Microsoft.Exchange.WebServices.Data.MessageBody()
                    {
                        BodyType = appointment.IsHtml ? Microsoft.Exchange.WebServices.Data.BodyType.HTML : Microsoft.Exchange.WebServices.Data.BodyType.Text,
                        Text = appointment.Body
                    },
                    Start = appointment.Start,
                    End = appointment.End,
                    Location = appointment.Location
                };
                if (appointment.RequiredAttendees.Assigned())
                {
                    appointment.RequiredAttendees.ForEach(r => appointmentObject.RequiredAttendees.Add(r));
                }
                if (appointment.OptionalAttendees.Assigned())
                {
                    appointment.OptionalAttendees.ForEach(o => appointmentObject.OptionalAttendees.Add(o));
                }
                // SendToAllAndSaveCopy sends the invitations and keeps the meeting in the
                // organizer's calendar; SendOnlyToAll sends the invitations without keeping a
                // copy.
                if (appointment.SaveCopy)
                {
                    appointmentObject.Save(Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendToAllAndSaveCopy);
                }
                else
                {
                    appointmentObject.Save(Microsoft.Exchange.WebServices.Data.SendInvitationsMode.SendOnlyToAll);
                }
            }

            /// <summary>
            /// Every call goes through the first AssignTo address, so AssignTo needs at least one
            /// entry; an empty one throws at the index. The configured account also needs
            /// impersonation rights on that mailbox.
            /// </summary>
            public void SendTask(Common.TaskInfo taskInfo)
            {
                Microsoft.Exchange.WebServices.Data.ExchangeService exchangeClient = GetExchangeClient();
                // The service is cached per instance, so this impersonation stays in effect for
                // every later call made through this instance, including SendMail and
                // SendAppointment.
                exchangeClient.ImpersonatedUserId = new Microsoft.Exchange.WebServices.Data.ImpersonatedUserId(Microsoft.Exchange.WebServices.Data.ConnectingIdType.SmtpAddress, taskInfo.AssignTo[0]);

                Microsoft.Exchange.WebServices.Data.Task taskObject = new Microsoft.Exchange.WebServices.Data.Task(exchangeClient)
                {
                    Subject = taskInfo.Subject,
                    Body = new Microsoft.Exchange.WebServices.Data.MessageBody()
                    {
                        BodyType = taskInfo.IsHtml ? Microsoft.Exchange.WebServices.Data.BodyType.HTML : Microsoft.Exchange.WebServices.Data.BodyType.Text,
                        Text = taskInfo.Body
                    },
                    IsReminderSet = taskInfo.IsReminderSet,
                    ReminderDueBy = taskInfo.RemindeDueBy,
                    StartDate = taskInfo.StartDate,
                    DueDate = taskInfo.DueDate,
                    ReminderMinutesBeforeStart = taskInfo.RemindeMinutesBeforeStart
                };
                // Saving with no folder stores the task in the default Tasks folder of the mailbox
                // being impersonated.
                taskObject.Save();

                // Save is then called once for each AssignTo address, the first one included, with
                // that mailbox's well-known Tasks folder as the parent.
                foreach (string recipient in taskInfo.AssignTo)
                {
                    Microsoft.Exchange.WebServices.Data.FolderId taskFolderId = new Microsoft.Exchange.WebServices.Data.FolderId(Microsoft.Exchange.WebServices.Data.WellKnownFolderName.Tasks, new Microsoft.Exchange.WebServices.Data.Mailbox(recipient));
                    taskObject.Save(taskFolderId);
                }
            }

            /// <summary>
            /// This is double-checked creation. The outer check skips the lock once _service
            /// exists, and the inner check stops two threads that both saw null from each building
            /// a service. Because the lock is static, first-time creation on different instances
            /// also waits on it.
            /// </summary>
            Microsoft.Exchange.WebServices.Data.ExchangeService GetExchangeClient()
            {
                if (_service.NotAssigned())
                {
                    lock (mutex)
                    {
                        if (_service.NotAssigned())
                        {
                            // Server is used as the full EWS URL here, unlike the SMTP client's
                            // host name. A bare host such as a name with no scheme makes new Uri
                            // throw UriFormatException.
                            _service = new Microsoft.Exchange.WebServices.Data.ExchangeService(_instanceSettings.Version)
                            {
                                Url = new Uri(_instanceSettings.Server),
                                Credentials = new Microsoft.Exchange.WebServices.Data.WebCredentials(_instanceSettings.UserName, _instanceSettings.Password)
                            };
                        }
                    }
                }
                return _service;
            }

            /// <summary>
            /// Reports only the first failure, in this order: no address in any of the three
            /// recipient lists, then an empty body when AllowMessagesWithoutText is false, then an
            /// empty subject when AllowMessagesWithoutSubject is false. For example, a message with
            /// only a Bcc address and no subject passes under the default settings, since both
            /// switches start true.
            /// </summary>
            void ValidateEmailMessage(Common.MailInfo message)
            {
                if (message.ToRecipients.IsEmpty() && message.CcRecipients.IsEmpty() && message.BccRecipients.IsEmpty())
                {
                    throw new Exception("At least one recipient (to, cc or bcc) is required");
                }
                else if (!_instanceSettings.AllowMessagesWithoutText && message.Body.NotAssigned())
                {
                    throw new Exception("Your mail settings do not allow mails with empy message");
                }
                else if (!_instanceSettings.AllowMessagesWithoutSubject && message.Subject.NotAssigned())
                {
                    throw new Exception("Your mail settings do not allow mails with empy subhect");
                }
            }

            /// <summary>
            /// Unlike the SMTP mapping, this keeps every attachment for both body types: inline
            /// ones become file attachments flagged IsInline with their ContentId. Each recipient
            /// list is passed whole to AddRange.
            /// </summary>
            Microsoft.Exchange.WebServices.Data.EmailMessage MapToExchangeMessage(Microsoft.Exchange.WebServices.Data.ExchangeService service, Common.MailInfo message)
            {
                Microsoft.Exchange.WebServices.Data.EmailMessage exchangeMessage = new Microsoft.Exchange.WebServices.Data.EmailMessage(service)
                {
                    Subject = message.Subject,
                    Body = new Microsoft.Exchange.WebServices.Data.MessageBody()
                    {
                        BodyType = message.IsHtml ? Microsoft.Exchange.WebServices.Data.BodyType.HTML : Microsoft.Exchange.WebServices.Data.BodyType.Text,
                        Text = message.Body
                    },
                    From = new Microsoft.Exchange.WebServices.Data.EmailAddress(message.From)
                };

                if (!message.ToRecipients.IsEmpty())
                {
                    exchangeMessage.ToRecipients.AddRange(message.ToRecipients);
                }

                if (!message.CcRecipients.IsEmpty())
                {
                    exchangeMessage.CcRecipients.AddRange(message.CcRecipients);
                }

                if (!message.BccRecipients.IsEmpty())
                {
                    exchangeMessage.BccRecipients.AddRange(message.BccRecipients);
                }

                if (!message.Attachments.IsEmpty())
                {
                    foreach (Common.AttachmentInfo attachment in message.Attachments)
                    {
                        Microsoft.Exchange.WebServices.Data.FileAttachment exchangeAttachment = exchangeMessage.Attachments.AddFileAttachment(attachment.Name, attachment.Content);
                        exchangeAttachment.IsInline = attachment.IsInline;
                        // ContentId is copied for non-inline attachments too, where it may be
                        // null.
                        exchangeAttachment.ContentId = attachment.InlineContentId;
                    }
                }
                return exchangeMessage;
            }

            private static bool ValidateServerCertificate(object obj, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
            {
                // Accepts the certificate only when there is no policy error. A name mismatch, an
                // untrusted chain or a missing certificate rejects the connection.
                return errors == System.Net.Security.SslPolicyErrors.None;
            }
        }
    }
}
