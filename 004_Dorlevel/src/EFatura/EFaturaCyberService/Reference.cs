namespace EFatura.EFaturaCyberService {
    // Messages and data types of the Cybersoft connector service that DorlevelLogoConnectorServiceClient calls.

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ws.connector.dorlevel.com.tr/")]
    public partial class loginType {
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string userName { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public string passWord { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public string versio { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ws.connector.dorlevel.com.tr/")]
    public partial class documentType {
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, DataType = "base64Binary", Order = 0)]
        public byte[] binaryData { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public string fileName { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public string hash { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
        public System.DateTime currentDate { get; set; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://ws.connector.dorlevel.com.tr/", ConfigurationName = "DorlevelLogoConnectorService")]
    public interface DorlevelLogoConnectorService {
        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        loginResponse login(loginRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        logoutResponse logout(logoutRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        getApplicationResponseResponse getApplicationResponse(getApplicationResponseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        sendEnvelopeResponse sendEnvelope(sendEnvelopeRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        sendInvoiceResponse sendInvoice(sendInvoiceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        sendApplicationResponseResponse sendApplicationResponse(sendApplicationResponseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        receiveDocumentResponse receiveDocument(receiveDocumentRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        receiveDoneResponse receiveDone(receiveDoneRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "", ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        getDocumentStatusResponse getDocumentStatus(getDocumentStatusRequest request);
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "login", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class loginRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public loginType arg0;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "loginResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class loginResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public bool @return;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "logout", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class logoutRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "logoutResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class logoutResponse {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "getApplicationResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class getApplicationResponseRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string envelopeID;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "getApplicationResponseResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class getApplicationResponseResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public bool @return;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public documentType document;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "sendEnvelope", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class sendEnvelopeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public documentType envelope;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "sendEnvelopeResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class sendEnvelopeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public bool @return;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "sendInvoice", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class sendInvoiceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public documentType invoice;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string alias;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 2)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "sendInvoiceResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class sendInvoiceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public bool @return;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "sendApplicationResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class sendApplicationResponseRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public documentType appResp;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string alias;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 2)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "sendApplicationResponseResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class sendApplicationResponseResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public bool @return;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "receiveDocument", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class receiveDocumentRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "receiveDocumentResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class receiveDocumentResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public bool @return;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public documentType document;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "receiveDone", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class receiveDoneRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public string fileID;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "receiveDoneResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class receiveDoneResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public int @return;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "getDocumentStatus", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class getDocumentStatusRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public int docType;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public string uuid;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 2)]
        public string sessionID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "getDocumentStatusResponse", WrapperNamespace = "http://ws.connector.dorlevel.com.tr/", IsWrapped = true)]
    public partial class getDocumentStatusResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 0)]
        public int respStatus;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 1)]
        public int responseCode;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 2)]
        public string responseDesc;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "", Order = 3)]
        public string envelopeId;
    }
}
