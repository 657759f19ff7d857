/*
 * Holds the server address, port, SSL flag, credentials and two empty-message switches used by
 * both mail clients. Configure stores a clone, so each client's shared configuration is separate
 * from the caller's object.
 */
using System;
using System.Runtime.Serialization;

namespace Dorlevel.Framework.Mail.Common
{
    [Serializable]
    [DataContract]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MailSettings : ICloneable
    {
        [DataMember]
        public string Server { get; set; }
        [DataMember]
        public int Port { get; set; }
        [DataMember]
        public bool SSL { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool AllowMessagesWithoutSubject { get; set; }

        [DataMember]
        public bool AllowMessagesWithoutText { get; set; }

        public MailSettings()
        {
            // Both switches default to true, so ExchangeClient accepts a missing subject or body
            // unless a caller turns the switch off.
            AllowMessagesWithoutSubject = true;
            AllowMessagesWithoutText = true;
        }

        public object Clone()
        {
            // MemberwiseClone keeps the runtime type, so cloning an ExchangeSettings returns an
            // ExchangeSettings with Version and SaveCopyOfSentMails copied.
            return MemberwiseClone();
        }
    }
}
