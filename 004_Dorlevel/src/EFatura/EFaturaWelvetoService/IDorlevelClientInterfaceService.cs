namespace EFatura.EFaturaWelvetoService {
    // Service contract and enums of the Welveto integrator that DorlevelClientInterfaceServiceClient (Reference.cs) calls.

    public enum EArchiveDocumentTypes { INVOICE }

    public enum InvoiceStatus { }

    public enum AppRespStatus { }

    public enum SendRecvType { }

    public enum UserListType { }

    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "EFaturaWelvetoService.IDorlevelClientInterfaceService")]
    public interface IDorlevelClientInterfaceService {
        [System.ServiceModel.OperationContractAttribute()]
        string Ping();

        [System.ServiceModel.OperationContractAttribute()]
        string ALive(string key);

        [System.ServiceModel.OperationContractAttribute()]
        bool Login(out bool LoginResultSpecified, out string sessionID, LoginType login1);

        [System.ServiceModel.OperationContractAttribute()]
        void Logout(string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendEnvelope(out bool sendEnvelopeResultSpecified, DocumentType envelope, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendInvoice(out bool sendInvoiceResultSpecified, DocumentType invoice, string alias, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool sendApplicationResponse(out bool sendApplicationResponseResultSpecified, DocumentType appResp, string alias, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int sendEnvelopeEx(out bool sendEnvelopeExResultSpecified, DocumentType envelope, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int sendInvoiceEx(out bool sendInvoiceExResultSpecified, DocumentType invoice, string alias, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int sendApplicationResponseEx(out bool sendApplicationResponseExResultSpecified, DocumentType appResp, string alias, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int sendEArchiveDocument(out bool sendEArchiveDocumentResultSpecified, DocumentType document, EArchiveDocumentTypes docType, bool docTypeSpecified, bool isSigned, bool isSignedSpecified, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool receiveDocument(out bool receiveDocumentResultSpecified, out DocumentType document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int receiveDone(out bool receiveDoneResultSpecified, string fileID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool receiveInvoice(out bool receiveInvoiceResultSpecified, out ElementType document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int receiveInvoiceDone(out bool receiveInvoiceDoneResultSpecified, string uuid, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool receiveApplicationResponse(out bool receiveApplicationResponseResultSpecified, out ElementType document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int receiveApplicationResponseDone(out bool receiveApplicationResponseDoneResultSpecified, string uuid, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getApplicationResponse(out bool getApplicationResponseResultSpecified, out DocumentType document, string envelopeID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getInvoiceStatus(out bool getInvoiceStatusResultSpecified, out InvoiceStatus status, out bool statusSpecified, out string statusDescription, out string envelopeId, string uuid, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getAppRespStatus(out bool getAppRespStatusResultSpecified, out AppRespStatus status, out bool statusSpecified, out string statusDescription, out string envelopeId, string uuid, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        string[] getEnvelopeList(System.DateTime beginDate, bool beginDateSpecified, System.DateTime endDate, bool endDateSpecified, SendRecvType opType, bool opTypeSpecified, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        DocumentType getEnvelope(string envelopeID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        string[] getInvoiceList(System.DateTime beginDate, bool beginDateSpecified, System.DateTime endDate, bool endDateSpecified, SendRecvType opType, bool opTypeSpecified, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        DocumentType getInvoice(string invoiceID, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        DocumentType getUserList(LoginType login, UserListType listType, bool listTypeSpecified);

        [System.ServiceModel.OperationContractAttribute()]
        bool getApprovalFlowList(out bool getApprovalFlowListResultSpecified, out DocumentType document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool setApprovalFlowId(out bool setApprovalFlowIdResultSpecified, string invoiceUuid, int flowId, bool flowIdSpecified, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getApprovalFlowRes(out bool getApprovalFlowResResultSpecified, out int flowRes, out bool flowResSpecified, out int flowAction, out bool flowActionSpecified, string invoiceUuid, int flowId, bool flowIdSpecified, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int getDocumentStatus(out bool respStatusSpecified, out int responseCode, out bool responseCodeSpecified, out string responseDesc, out string envelopeId, int docType, bool docTypeSpecified, string uuid, int relRef, bool relRefSpecified, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int getDocumentStatusEx(out bool respStatusSpecified, out int responseCode, out bool responseCodeSpecified, out string responseDesc, out string envelopeId, out System.DateTime currentDate, out bool currentDateSpecified, int docType, bool docTypeSpecified, string uuid, int relRef, bool relRefSpecified, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        bool getEArchiveXslt(out bool getEArchiveXsltResultSpecified, out DocumentType document, string sessionID);

        [System.ServiceModel.OperationContractAttribute()]
        int getInvoiceApplicationResponse(out bool getInvoiceApplicationResponseResultSpecified, string sessionID, string uuid);

        [System.ServiceModel.OperationContractAttribute()]
        bool setApplicationResponseOption(out bool setApplicationResponseOptionResultSpecified, string sessionID, int option, bool optionSpecified);

        [System.ServiceModel.OperationContractAttribute()]
        bool getEArchiveInvoicePdfData(out bool getEArchiveInvoicePdfDataResultSpecified, out byte[] pdfData, string sessionID, string uuid, bool allInvoicesOrJustSigned, bool allInvoicesOrJustSignedSpecified);
    }
}
