namespace EFatura.EFaturaLogoService {
    // Client of the e-Logo integrator's PostBoxService: the operations and data types that LogoService calls.

    public class base64BinaryData {
        public string contentType { get; set; }
        public byte[] Value { get; set; }
    }

    public class DocumentType {
        public base64BinaryData binaryData { get; set; }
        public System.DateTime currentDate { get; set; }
        public string fileName { get; set; }
        public string hash { get; set; }
    }

    public class ElementType {
        public base64BinaryData binaryData { get; set; }
        public System.DateTime currentDate { get; set; }
        public string fileName { get; set; }
        public string hash { get; set; }
    }

    public class LoginType {
        public string appStr { get; set; }
        public string passWord { get; set; }
        public string userName { get; set; }
        public string version { get; set; }
    }

    public class eFaturaWebServiceResultType {
        public int errorCode { get; set; }
        public string[] outputList { get; set; }
        public int resultCode { get; set; }
        public string resultMsg { get; set; }
    }

    public class DocumentStatusType {
        public int code { get; set; }
        public string description { get; set; }
        public string[] statusDetail { get; set; }
    }

    public class Document {
        public string[] docInfo { get; set; }
        public string documentJSon { get; set; }
        public string documentUuid { get; set; }
    }

    public class GibUserType {
        public GibUserAliasType[] DespatchAdvicePkList { get; set; }
        public GibUserAliasType[] InvoicePkList { get; set; }
    }

    public class GibUserAliasType {
        public string Alias { get; set; }
        public System.DateTime FirstCreationTime { get; set; }
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }

    public enum InvoiceStatus { RAW }

    public enum AppRespStatus { RAW }

    public enum EArchiveDocumentTypes { INVOICE }

    public enum UserListType { PKLIST }

    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "EFaturaLogoService.PostBoxService")]
    public interface PostBoxService {
        [System.ServiceModel.OperationContractAttribute()]
        bool Login(out string sessionID, LoginType login);

        [System.ServiceModel.OperationContractAttribute()]
        void Logout(string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendEnvelope(DocumentType envelope, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendInvoice(DocumentType invoice, string alias, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendApplicationResponse(DocumentType appResp, string alias, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        long sendEArchiveDocument(DocumentType document, EArchiveDocumentTypes docType, bool isSigned, string sessionID, string param);

        [System.ServiceModel.OperationContractAttribute()]
        bool receiveDocument(out DocumentType document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int receiveDone(string fileID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getInvoiceStatus(out InvoiceStatus status, out string statusDescription, out string envelopeId, string uuid, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getAppRespStatus(out AppRespStatus status, out string statusDescription, out string envelopeId, string uuid, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int getDocumentStatus(out int responseCode, out string responseDesc, out string envelopeId, int docType, string uuid, long relRef, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        DocumentType getEnvelope(string envelopeID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        DocumentType getUserListNew(LoginType login, UserListType listType);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType SendDocument(out long id, string sessionID, string[] paramList, DocumentType document);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType GetDocument(out ElementType document, string sessionID, string[] paramList);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType GetDocumentDone(string sessionID, string uuid, string[] paramList);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType MarkAsUnreceived(string sessionID, string uuid, string[] paramList);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType GetDocumentStatus1(string sessionID, string uuid, string[] paramList, out DocumentStatusType status);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType GetDocumentData1(string sessionID, string uuid, string[] paramList, out DocumentType document);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType GetDocumentList(out Document[] documents, string sessionID, string[] paramList);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType Get5K30KCancelObjectionStatus(string sessionID, string uuid);

        [System.ServiceModel.OperationContractAttribute()]
        eFaturaWebServiceResultType Get2FACode(string sessionID, string param);

        [System.ServiceModel.OperationContractAttribute()]
        void CheckGibUser(out GibUserType[] users, string sessionID, string[] vknTcknList);
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PostBoxServiceClient : System.ServiceModel.ClientBase<PostBoxService>, PostBoxService {

        public PostBoxServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public bool Login(out string sessionID, LoginType login) { return base.Channel.Login(out sessionID, login); }

        public void Logout(string sessionID) { base.Channel.Logout(sessionID); }

        public bool sendEnvelope(DocumentType envelope, string sessionID) { return base.Channel.sendEnvelope(envelope, sessionID); }

        public bool sendInvoice(DocumentType invoice, string alias, string sessionID) { return base.Channel.sendInvoice(invoice, alias, sessionID); }

        public bool sendApplicationResponse(DocumentType appResp, string alias, string sessionID) { return base.Channel.sendApplicationResponse(appResp, alias, sessionID); }

        public long sendEArchiveDocument(DocumentType document, EArchiveDocumentTypes docType, bool isSigned, string sessionID, string param) { return base.Channel.sendEArchiveDocument(document, docType, isSigned, sessionID, param); }

        public bool receiveDocument(out DocumentType document, string sessionID) { return base.Channel.receiveDocument(out document, sessionID); }

        public int receiveDone(string fileID, string sessionID) { return base.Channel.receiveDone(fileID, sessionID); }

        public bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID) { return base.Channel.getApplicationResponse(out document, envelopeID, sessionID); }

        public bool getInvoiceStatus(out InvoiceStatus status, out string statusDescription, out string envelopeId, string uuid, string sessionID) { return base.Channel.getInvoiceStatus(out status, out statusDescription, out envelopeId, uuid, sessionID); }

        public bool getAppRespStatus(out AppRespStatus status, out string statusDescription, out string envelopeId, string uuid, string sessionID) { return base.Channel.getAppRespStatus(out status, out statusDescription, out envelopeId, uuid, sessionID); }

        public int getDocumentStatus(out int responseCode, out string responseDesc, out string envelopeId, int docType, string uuid, long relRef, string sessionID) { return base.Channel.getDocumentStatus(out responseCode, out responseDesc, out envelopeId, docType, uuid, relRef, sessionID); }

        public DocumentType getEnvelope(string envelopeID, string sessionID) { return base.Channel.getEnvelope(envelopeID, sessionID); }

        public DocumentType getUserListNew(LoginType login, UserListType listType) { return base.Channel.getUserListNew(login, listType); }

        public eFaturaWebServiceResultType SendDocument(out long id, string sessionID, string[] paramList, DocumentType document) { return base.Channel.SendDocument(out id, sessionID, paramList, document); }

        public eFaturaWebServiceResultType GetDocument(out ElementType document, string sessionID, string[] paramList) { return base.Channel.GetDocument(out document, sessionID, paramList); }

        public eFaturaWebServiceResultType GetDocumentDone(string sessionID, string uuid, string[] paramList) { return base.Channel.GetDocumentDone(sessionID, uuid, paramList); }

        public eFaturaWebServiceResultType MarkAsUnreceived(string sessionID, string uuid, string[] paramList) { return base.Channel.MarkAsUnreceived(sessionID, uuid, paramList); }

        public eFaturaWebServiceResultType GetDocumentStatus1(string sessionID, string uuid, string[] paramList, out DocumentStatusType status) { return base.Channel.GetDocumentStatus1(sessionID, uuid, paramList, out status); }

        public eFaturaWebServiceResultType GetDocumentData1(string sessionID, string uuid, string[] paramList, out DocumentType document) { return base.Channel.GetDocumentData1(sessionID, uuid, paramList, out document); }

        public eFaturaWebServiceResultType GetDocumentList(out Document[] documents, string sessionID, string[] paramList) { return base.Channel.GetDocumentList(out documents, sessionID, paramList); }

        public eFaturaWebServiceResultType Get5K30KCancelObjectionStatus(string sessionID, string uuid) { return base.Channel.Get5K30KCancelObjectionStatus(sessionID, uuid); }

        public eFaturaWebServiceResultType Get2FACode(string sessionID, string param) { return base.Channel.Get2FACode(sessionID, param); }

        public void CheckGibUser(out GibUserType[] users, string sessionID, string[] vknTcknList) { base.Channel.CheckGibUser(out users, sessionID, vknTcknList); }
    }
}
