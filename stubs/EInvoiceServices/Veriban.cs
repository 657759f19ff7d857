// The Veriban integrator's DorlevelService, over the Store.
using System.ServiceModel;
using EFatura.EFaturaVeribanService;

namespace EInvoiceServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class VeribanTransfer : DorlevelService
    {
        readonly Store _store;
        public VeribanTransfer(Store store) { _store = store; }

        public bool Login(out string sessionID, LoginType login)
        {
            sessionID = _store.Login(login.userName, login.password);
            return true;
        }

        public void Logout(string sessionID) => _store.Logout(sessionID);

        public bool sendEnvelope(DocumentType envelope, string sessionID) =>
            _store.Send(sessionID, "envelope", envelope.fileName, envelope.binaryData).Status == Store.Completed;

        public bool sendInvoice(DocumentType invoice, string sessionID) =>
            _store.Send(sessionID, "invoice", invoice.fileName, invoice.binaryData).Status == Store.Completed;

        public bool sendApplicationResponse(DocumentType appResp, string sessionID) =>
            _store.Send(sessionID, "appresp", appResp.fileName, appResp.binaryData).Status == Store.Completed;

        public bool receiveDocument(out DocumentType document, string sessionID)
        {
            var doc = _store.Receive(sessionID, "envelope", "invoice", "appresp");
            document = doc == null ? null : new DocumentType { binaryData = doc.Data, fileName = doc.FileName, hash = "", currentDate = doc.Date };
            return doc != null;
        }

        public int receiveDone(string fileID, string sessionID) => _store.ReceiveDone(sessionID, fileID);

        public bool getApplicationResponse(out DocumentType document, string envelopeID, string sessionID)
        {
            var doc = _store.Find(sessionID, envelopeID);
            document = doc == null ? null : new DocumentType { binaryData = _store.SystemResponse(doc, true), fileName = doc.FileName, hash = "", currentDate = doc.Date };
            return doc != null;
        }
    }
}
