/*
 * Defines the service's error model and turns it into wire faults. EFaturaException carries a
 * short error code taken from a StateCodeType value, a description looked up for that code, and an
 * optional detail message; each subclass below fixes one state code. EFaturaFault is the
 * data-contract body sent to WCF clients. Its static helpers convert any exception into a
 * FaultException<EFaturaFault> or an ASMX SoapException, wrapping other exceptions as SystemError
 * or as code 0 respectively.
 */
using System;
using System.Runtime.Serialization;

namespace Dorlevel.EFatura.Service
{
    /// <summary>
    /// DataContractSerializer writes this type under the given namespace, and only the two
    /// DataMember properties travel to the client.
    /// </summary>
    [DataContract(Namespace = "http://gib.gov.tr/vedop3/eFatura")]
    [Serializable]
    public class EFaturaFault
    {
        private string fErrorMessage;
        private string fExceptionMessage;
        /// <summary>
        /// Sets ErrorMessage through the one-argument constructor first, then stores the detail
        /// text.
        /// </summary>
        public EFaturaFault(string errorMessage, string exceptionMessage):
            this(errorMessage)
        {
            this.fExceptionMessage = exceptionMessage; 
        }

        public EFaturaFault(string errorMessage)
        {
            this.fErrorMessage = errorMessage;
        }
        
        [DataMember]
        public string ErrorMessage
        {
            get { return fErrorMessage; }
            set { fErrorMessage = value; }
        }

        [DataMember]
        public string ExceptionMessage
        {
            get { return fExceptionMessage; }
            set { fExceptionMessage = value; }
        }

        /// <summary>
        /// Both branches build the same reason text: code, colon, message, newline, detail. For
        /// example, code 10 with message M and an empty detail gives "10:M\n". The branches differ
        /// in two ways: the fault body carries the detail only when it is non-empty, and the fault
        /// code is namespaced only in the second branch.
        /// </summary>
        public static global::System.ServiceModel.FaultException<EFaturaFault> GetNewFaultException(EFaturaException e)
        {
            if(e.ExceptionMessage.Equals(string.Empty))
            {
                return new global::System.ServiceModel.FaultException<EFaturaFault>(
                new EFaturaFault(e.ErrorMessage),
                new System.ServiceModel.FaultReason(e.ErrorCode + ":" + e.ErrorMessage + "\n" + e.ExceptionMessage),
                new System.ServiceModel.FaultCode(e.ErrorCode.ToString()));
            }
            else
            {
                return new global::System.ServiceModel.FaultException<EFaturaFault>(
                new EFaturaFault(e.ErrorMessage,e.ExceptionMessage),
                new System.ServiceModel.FaultReason(e.ErrorCode + ":" + e.ErrorMessage + "\n" + e.ExceptionMessage),
                new System.ServiceModel.FaultCode(e.ErrorCode.ToString(), "http://gib.gov.tr/vedop3/eFatura"));
            }
        }

        /// <summary>
        /// Other exceptions keep only their Message, which becomes the detail of a SystemError, so
        /// their type and stack trace are not sent.
        /// </summary>
        public static global::System.ServiceModel.FaultException<EFaturaFault> GetNewFaultException(Exception e)
        {
            EFaturaException ex=null;
            if (e is EFaturaException)
                ex = (EFaturaException)e;
            else
                ex = new SystemError(e.Message);
            return GetNewFaultException(ex);
        }

        /// <summary>
        /// An EFaturaException becomes a SOAP 1.2 Receiver fault with the reason "code:message",
        /// language en-US and a detail element. Any other exception becomes a client fault whose
        /// detail carries code 0 and its Message.
        /// </summary>
        public static global::System.Web.Services.Protocols.SoapException GetSoapException(Exception e)
        {
            if (e is EFaturaException)
            {
                var ex = e as EFaturaException;
                return new global::System.Web.Services.Protocols.SoapException(ex.ErrorCode + ":" + ex.ErrorMessage, 
                    new global::System.Xml.XmlQualifiedName("Receiver", "http://www.w3.org/2003/05/soap-envelope"),
                    "", 
                    "", 
                    "en-US", 
                    GetSoapXml(ex.ErrorCode, ex.ErrorMessage), 
                    null, 
                    null);
            }
            else
            {
                return new global::System.Web.Services.Protocols.SoapException(e.Message,global::System.Web.Services.Protocols.SoapException.ClientFaultCode,"", GetSoapXml(0, e.Message));
            }
        }

        /// <summary>
        /// Builds env:Detail in the SOAP 1.2 envelope namespace, holding an ns3:EFaturaFault
        /// element with unqualified code and msg children. The node belongs to a throwaway
        /// XmlDocument and is returned without being attached to it.
        /// </summary>
        private static global::System.Xml.XmlNode GetSoapXml(int errorCode, string errorMessage)
        {
            var doc = new global::System.Xml.XmlDocument();
            var node = doc.CreateNode(global::System.Xml.XmlNodeType.Element, "env", "Detail", "http://www.w3.org/2003/05/soap-envelope");
            var element = doc.CreateElement("ns3", "EFaturaFault", "http://gib.gov.tr/vedop3/eFatura");
            element.SetAttribute("xmlns:xmime", "http://www.w3.org/2005/05/xmlmime");            
            var code = doc.CreateNode(global::System.Xml.XmlNodeType.Element, "code", "");
            code.InnerText = errorCode.ToString();
            element.AppendChild(code);
            var msg = doc.CreateNode(global::System.Xml.XmlNodeType.Element, "msg", "");
            msg.InnerText = errorMessage;
            element.AppendChild(msg);
            node.AppendChild(element);
            return node;
        }
    }

    /// <summary>
    /// Carries an error code and text for the fault helpers above. The constructors call the
    /// parameterless Exception base, so Exception.Message is the framework default and the details
    /// live in ErrorMessage and ExceptionMessage.
    /// </summary>
    public class EFaturaException: Exception
    {
        private readonly short fErrorCode;
        public EFaturaException(global::EFatura.Enums.StateCodeType stateCode, string message) :
            this(stateCode)
        {
            this.fExceptionMessage = message;
        }
        /// <summary>
        /// These start as empty strings, so an exception built from a code alone has an empty
        /// ExceptionMessage, which GetNewFaultException tests for.
        /// </summary>
        private string fErrorMessage = "";
        private string fExceptionMessage = "";
        public EFaturaException(global::EFatura.Enums.StateCodeType stateCode)
        {
            // The enum value is narrowed to short, and the description comes from the lookup keyed
            // by the same state code.
            this.fErrorCode = (short)stateCode;
            this.fErrorMessage = global::EFatura.Enums.StateCodeValue.GetStateDescription(stateCode);
        }

        public short ErrorCode
        {
            get { return fErrorCode; }
        }

        public string ErrorMessage
        {
            get { return fErrorMessage; }
           
        }
        public string ExceptionMessage
        {
            get { return fExceptionMessage; }

        }
    }
    /// <summary>
    /// Each subclass pins one state code; only XmlSchemaException, DocumentCannotParseException and
    /// SystemError also take a detail message.
    /// </summary>
    public class MD5HashException : EFaturaException
    {
        public MD5HashException()
            : base(global::EFatura.Enums.StateCodeType.stMD5HashError)
        { }
    }
    public class ZipFileExctractException : EFaturaException
    {
        public ZipFileExctractException()
            : base(global::EFatura.Enums.StateCodeType.stNotZipFile)
        { }
    }
    public class ZipFileNameException : EFaturaException
    {
        public ZipFileNameException()
            : base(global::EFatura.Enums.StateCodeType.stIdAndZipFileNameMustBeSame)
        { }
    }
    public class EnvelopeNotFoundException : EFaturaException
    {
        public EnvelopeNotFoundException()
            : base(global::EFatura.Enums.StateCodeType.stEnvelopeIdNotFound)
        { }
    }
    public class XmlSchemaException : EFaturaException
    {
        public XmlSchemaException(string message)
            : base(global::EFatura.Enums.StateCodeType.stXmlSchemaError,message)
        { }
    }
    public class XmlSignException : EFaturaException
    {
        public XmlSignException()
            : base(global::EFatura.Enums.StateCodeType.stSignOwnerCannotBeIdentified)
        { }
    }
    public class DocumentCannotParseException : EFaturaException
    {
        public DocumentCannotParseException(string message)
            : base(global::EFatura.Enums.StateCodeType.stDocumentCannotParse,message)
        { }
    }
    public class SystemError : EFaturaException
    {
        public SystemError(string message)
            : base(global::EFatura.Enums.StateCodeType.stSystemError,message)
        { }
    }
    public class ExistingEnvelopeIdException : EFaturaException
    {
        public ExistingEnvelopeIdException()
            : base(global::EFatura.Enums.StateCodeType.stExistingEnvelopeId)
        { }
    }
    public class InvalidEnvelopeFileNameException : EFaturaException
    {
        public InvalidEnvelopeFileNameException()
            : base(global::EFatura.Enums.StateCodeType.stInvalidEnvelopeFileName)
        { }
    }
}
