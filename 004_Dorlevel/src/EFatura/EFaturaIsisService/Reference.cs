namespace EFatura.EFaturaModel {
    // Io type of an envelope received from the Isis integrator (2: received).
    public enum IoType { sIo_USER = 2 }
}

namespace EFatura.EFaturaIsisService {
    // Client of the Isis integrator's ERP service: the operations and data types that IsisService calls.

    public class LoginType {
        public string passWord { get; set; }
        public string userName { get; set; }
        public string version { get; set; }
    }

    public class DocumentType {
        public byte[] binaryData { get; set; }
        public string fileName { get; set; }
        public string hash { get; set; }
    }

    public class base64BinaryData {
        public string contentType { get; set; }
        public byte[] Value { get; set; }
    }

    public class DocumentType1 {
        public base64BinaryData binaryData { get; set; }
        public string fileName { get; set; }
        public string hash { get; set; }
    }

    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "EFaturaIsisService.PostBoxService")]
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
        bool receiveDocument(out DocumentType1 document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int receiveDone(string fileID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int getDocumentStatus(out int responseCode, out string responseDesc, out string envelopeId, int docType, string uuid, string sessionID);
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

        public bool receiveDocument(out DocumentType1 document, string sessionID) { return base.Channel.receiveDocument(out document, sessionID); }

        public int receiveDone(string fileID, string sessionID) { return base.Channel.receiveDone(fileID, sessionID); }

        public bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID) { return base.Channel.getApplicationResponse(out document, envelopeID, sessionID); }

        public int getDocumentStatus(out int responseCode, out string responseDesc, out string envelopeId, int docType, string uuid, string sessionID) { return base.Channel.getDocumentStatus(out responseCode, out responseDesc, out envelopeId, docType, uuid, sessionID); }
    }
}
