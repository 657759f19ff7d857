/*
 * Holds one outgoing e-mail as a data contract: subject, body, sender, three recipient lists, an
 * HTML flag and attachments. Two serialized names differ from the property names: Body is written
 * as "text" and From as "from".
 */
#region usings

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

#endregion

namespace Dorlevel.Framework.Mail.Common
{
    [Serializable]
    [DataContract(Name = "emailData", Namespace = "http://www.dorlevel.com.tr/Common")]
    [ComVisible(false)]
    public class MailInfo
    {
        [DataMember(Name = "subject")]
        public string Subject { get; set; }

        [DataMember(Name = "text")]
        public string Body { get; set; }

        [DataMember(Name = "from")]
        public string From { get; set; }

        [DataMember(Name = "toRecipients")]
        public List<string> ToRecipients { get; set; }

        [DataMember(Name = "ccRecipients")]
        public List<string> CcRecipients { get; set; }

        [DataMember(Name = "bccRecipients")]
        public List<string> BccRecipients { get; set; }

        [DataMember(Name = "isHtml")]
        public bool IsHtml { get; set; }

        [DataMember(Name = "attachments")]
        public List<AttachmentInfo> Attachments { get; set; }

        public MailInfo()
        {
            // All four lists start empty, so callers can add entries without a null check.
            // DataContractSerializer does not run constructors, so lists missing from incoming
            // data can still arrive as null.
            ToRecipients = new List<string>();
            CcRecipients = new List<string>();
            BccRecipients = new List<string>();
            Attachments = new List<AttachmentInfo>();
        }
    }
}
