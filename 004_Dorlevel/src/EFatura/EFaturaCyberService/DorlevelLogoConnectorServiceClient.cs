namespace EFatura.EFaturaCyberService {

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class DorlevelLogoConnectorServiceClient : System.ServiceModel.ClientBase<DorlevelLogoConnectorService>, DorlevelLogoConnectorService {

        public DorlevelLogoConnectorServiceClient() {
        }

        public DorlevelLogoConnectorServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName) {
        }

        public DorlevelLogoConnectorServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public DorlevelLogoConnectorServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress) {
        }

        public DorlevelLogoConnectorServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.loginResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.login(EFatura.EFaturaCyberService.loginRequest request) {
            return base.Channel.login(request);
        }

        public bool login(EFatura.EFaturaCyberService.loginType arg0, out string sessionID) {
            EFatura.EFaturaCyberService.loginRequest inValue = new EFatura.EFaturaCyberService.loginRequest();
            inValue.arg0 = arg0;
            EFatura.EFaturaCyberService.loginResponse retVal = ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).login(inValue);
            sessionID = retVal.sessionID;
            return retVal.@return;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.logoutResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.logout(EFatura.EFaturaCyberService.logoutRequest request) {
            return base.Channel.logout(request);
        }

        public void logout(string sessionID) {
            EFatura.EFaturaCyberService.logoutRequest inValue = new EFatura.EFaturaCyberService.logoutRequest();
            inValue.sessionID = sessionID;
            ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).logout(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.getApplicationResponseResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.getApplicationResponse(EFatura.EFaturaCyberService.getApplicationResponseRequest request) {
            return base.Channel.getApplicationResponse(request);
        }

        public bool getApplicationResponse(string envelopeID, string sessionID, out EFatura.EFaturaCyberService.documentType document) {
            EFatura.EFaturaCyberService.getApplicationResponseRequest inValue = new EFatura.EFaturaCyberService.getApplicationResponseRequest();
            inValue.envelopeID = envelopeID;
            inValue.sessionID = sessionID;
            EFatura.EFaturaCyberService.getApplicationResponseResponse retVal = ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).getApplicationResponse(inValue);
            document = retVal.document;
            return retVal.@return;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.sendEnvelopeResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.sendEnvelope(EFatura.EFaturaCyberService.sendEnvelopeRequest request) {
            return base.Channel.sendEnvelope(request);
        }

        public bool sendEnvelope(EFatura.EFaturaCyberService.documentType envelope, string sessionID) {
            EFatura.EFaturaCyberService.sendEnvelopeRequest inValue = new EFatura.EFaturaCyberService.sendEnvelopeRequest();
            inValue.envelope = envelope;
            inValue.sessionID = sessionID;
            EFatura.EFaturaCyberService.sendEnvelopeResponse retVal = ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).sendEnvelope(inValue);
            return retVal.@return;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.sendInvoiceResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.sendInvoice(EFatura.EFaturaCyberService.sendInvoiceRequest request) {
            return base.Channel.sendInvoice(request);
        }

        public bool sendInvoice(EFatura.EFaturaCyberService.documentType invoice, string alias, string sessionID) {
            EFatura.EFaturaCyberService.sendInvoiceRequest inValue = new EFatura.EFaturaCyberService.sendInvoiceRequest();
            inValue.invoice = invoice;
            inValue.alias = alias;
            inValue.sessionID = sessionID;
            EFatura.EFaturaCyberService.sendInvoiceResponse retVal = ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).sendInvoice(inValue);
            return retVal.@return;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.sendApplicationResponseResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.sendApplicationResponse(EFatura.EFaturaCyberService.sendApplicationResponseRequest request) {
            return base.Channel.sendApplicationResponse(request);
        }

        public bool sendApplicationResponse(EFatura.EFaturaCyberService.documentType appResp, string alias, string sessionID) {
            EFatura.EFaturaCyberService.sendApplicationResponseRequest inValue = new EFatura.EFaturaCyberService.sendApplicationResponseRequest();
            inValue.appResp = appResp;
            inValue.alias = alias;
            inValue.sessionID = sessionID;
            EFatura.EFaturaCyberService.sendApplicationResponseResponse retVal = ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).sendApplicationResponse(inValue);
            return retVal.@return;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.receiveDocumentResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.receiveDocument(EFatura.EFaturaCyberService.receiveDocumentRequest request) {
            return base.Channel.receiveDocument(request);
        }

        public bool receiveDocument(string sessionID, out EFatura.EFaturaCyberService.documentType document) {
            EFatura.EFaturaCyberService.receiveDocumentRequest inValue = new EFatura.EFaturaCyberService.receiveDocumentRequest();
            inValue.sessionID = sessionID;
            EFatura.EFaturaCyberService.receiveDocumentResponse retVal = ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).receiveDocument(inValue);
            document = retVal.document;
            return retVal.@return;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.receiveDoneResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.receiveDone(EFatura.EFaturaCyberService.receiveDoneRequest request) {
            return base.Channel.receiveDone(request);
        }

        public int receiveDone(string fileID, string sessionID) {
            EFatura.EFaturaCyberService.receiveDoneRequest inValue = new EFatura.EFaturaCyberService.receiveDoneRequest();
            inValue.fileID = fileID;
            inValue.sessionID = sessionID;
            EFatura.EFaturaCyberService.receiveDoneResponse retVal = ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).receiveDone(inValue);
            return retVal.@return;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        EFatura.EFaturaCyberService.getDocumentStatusResponse EFatura.EFaturaCyberService.DorlevelLogoConnectorService.getDocumentStatus(EFatura.EFaturaCyberService.getDocumentStatusRequest request) {
            return base.Channel.getDocumentStatus(request);
        }

        public int getDocumentStatus(int docType, string uuid, string sessionID, out int responseCode, out string responseDesc, out string envelopeId) {
            EFatura.EFaturaCyberService.getDocumentStatusRequest inValue = new EFatura.EFaturaCyberService.getDocumentStatusRequest();
            inValue.docType = docType;
            inValue.uuid = uuid;
            inValue.sessionID = sessionID;
            EFatura.EFaturaCyberService.getDocumentStatusResponse retVal = ((EFatura.EFaturaCyberService.DorlevelLogoConnectorService)(this)).getDocumentStatus(inValue);
            responseCode = retVal.responseCode;
            responseDesc = retVal.responseDesc;
            envelopeId = retVal.envelopeId;
            return retVal.respStatus;
        }
    }
}
