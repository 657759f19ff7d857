namespace EFatura.EFaturaVakifBankService {
    // Client of the Vakıfbank integrator's PostBoxService: the operations and data types that VakifbankService calls.

    public class LoginType {
        public string password { get; set; }
        public string userName { get; set; }
        public string version { get; set; }
    }

    public class DocumentType {
        public byte[] binaryData { get; set; }
        public string currentDate { get; set; }
        public string fileName { get; set; }
        public string hash { get; set; }
    }

    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "EFaturaVakifBankService.PostBoxService")]
    public interface PostBoxService {
        [System.ServiceModel.OperationContractAttribute()]
        bool Login(out string sessionID, LoginType login);

        [System.ServiceModel.OperationContractAttribute()]
        void Logout(string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendInvoice(DocumentType invoice, string alias, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendApplicationResponse(DocumentType appResp, string alias, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool receiveDocument(out DocumentType document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int receiveDone(string fileID, string sessionID);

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

        public bool sendInvoice(DocumentType invoice, string alias, string sessionID) { return base.Channel.sendInvoice(invoice, alias, sessionID); }

        public bool sendApplicationResponse(DocumentType appResp, string alias, string sessionID) { return base.Channel.sendApplicationResponse(appResp, alias, sessionID); }

        public bool receiveDocument(out DocumentType document, string sessionID) { return base.Channel.receiveDocument(out document, sessionID); }

        public int receiveDone(string fileID, string sessionID) { return base.Channel.receiveDone(fileID, sessionID); }

        public int getDocumentStatus(out int responseCode, out string responseDesc, out string envelopeId, int docType, string uuid, string sessionID) { return base.Channel.getDocumentStatus(out responseCode, out responseDesc, out envelopeId, docType, uuid, sessionID); }
    }
}
