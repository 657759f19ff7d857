namespace EFatura.EFaturaVeribanService {
    // Client of the Veriban integrator's DorlevelService: the operations and data types that VeribanService calls.

    public class LoginType {
        public string password { get; set; }
        public string userName { get; set; }
        public string version { get; set; }
    }

    public class DocumentType {
        public byte[] binaryData { get; set; }
        public System.DateTime currentDate { get; set; }
        public string fileName { get; set; }
        public string hash { get; set; }
    }

    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "EFaturaVeribanService.DorlevelService")]
    public interface DorlevelService {
        [System.ServiceModel.OperationContractAttribute()]
        bool Login(out string sessionID, LoginType login);

        [System.ServiceModel.OperationContractAttribute()]
        void Logout(string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendEnvelope(DocumentType envelope, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendInvoice(DocumentType invoice, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendApplicationResponse(DocumentType appResp, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool receiveDocument(out DocumentType document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int receiveDone(string fileID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID);
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class DorlevelServiceClient : System.ServiceModel.ClientBase<DorlevelService>, DorlevelService {

        public DorlevelServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public bool Login(out string sessionID, LoginType login) { return base.Channel.Login(out sessionID, login); }

        public void Logout(string sessionID) { base.Channel.Logout(sessionID); }

        public bool sendEnvelope(DocumentType envelope, string sessionID) { return base.Channel.sendEnvelope(envelope, sessionID); }

        public bool sendInvoice(DocumentType invoice, string sessionID) { return base.Channel.sendInvoice(invoice, sessionID); }

        public bool sendApplicationResponse(DocumentType appResp, string sessionID) { return base.Channel.sendApplicationResponse(appResp, sessionID); }

        public bool receiveDocument(out DocumentType document, string sessionID) { return base.Channel.receiveDocument(out document, sessionID); }

        public int receiveDone(string fileID, string sessionID) { return base.Channel.receiveDone(fileID, sessionID); }

        public bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID) { return base.Channel.getApplicationResponse(out document, envelopeID, sessionID); }
    }
}
