/*
 * Data-contract result a service returns to report how a call went, as a status value plus text.
 * The parameterless constructor gives OK with empty text, which is also what a serializer sees
 * before setting members.
 */
#region usings

using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

#endregion

namespace Dorlevel.Framework.Service
{
    [Serializable]
    [DataContract]
    [ComVisible(false)]
    public class NServiceCallResult
    {
        private NServiceCallStatus _callStatus;
        private string _callStatusText;

        public NServiceCallResult() : this(NServiceCallStatus.OK, string.Empty)
        {
        }

        public NServiceCallResult(NServiceCallStatus status, string statusText)
        {
            CallStatus = status;
            // statusText is stored as given; null is not replaced with an empty string.
            CallStatusText = statusText;
        }

        [DataMember]
        public NServiceCallStatus CallStatus
        {
            get { return _callStatus; }
            set { _callStatus = value; }
        }

        [DataMember]
        public string CallStatusText
        {
            get { return _callStatusText; }
            set { _callStatusText = value; }
        }
    }
}
