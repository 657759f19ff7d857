// The Cybersoft (eFinans) connector service. Its client sends every operation with the same empty SOAP
// action, so one catch-all operation reads the operation from the body's wrapper element and answers it
// over the Store. Its client (Mono's XmlSerializer) writes the message parts in the wrapper's namespace
// and their fields unqualified, and reads the answer the same way.
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Linq;

namespace EInvoiceServices
{
    [ServiceContract(Namespace = Cybersoft.Ns)]
    public interface ICybersoftConnector
    {
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message Process(Message request);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Cybersoft : ICybersoftConnector
    {
        public const string Ns = "http://ws.connector.dorlevel.com.tr/";
        readonly Store _store;
        public Cybersoft(Store store) { _store = store; }

        static readonly XNamespace Part = Ns;

        static XElement Document(string name, Doc doc, byte[] data = null) => doc == null ? null : new XElement(Part + name,
            new XElement("binaryData", Convert.ToBase64String(data ?? doc.Data)), new XElement("fileName", doc.FileName),
            new XElement("hash", ""), new XElement("currentDate", doc.Date.ToString("s")));

        public Message Process(Message request)
        {
            var reader = request.GetReaderAtBodyContents();
            reader.MoveToContent();
            var call = (XElement)XNode.ReadFrom(reader);
            Func<string, string> arg = name => call.Element(Part + name)?.Value;
            Func<string, byte[]> data = name => Convert.FromBase64String(call.Element(Part + name).Element("binaryData").Value);
            Func<string, string> fileName = name => call.Element(Part + name).Element("fileName")?.Value;
            var session = arg("sessionID");
            object[] answer;
            Doc doc;
            try
            {
                switch (call.Name.LocalName)
                {
                    case "login":
                        var login = call.Element(Part + "arg0");
                        answer = new object[] { new XElement(Part + "return", true), new XElement(Part + "sessionID", _store.Login(login.Element("userName")?.Value, login.Element("passWord")?.Value)) };
                        break;
                    case "logout":
                        _store.Logout(session);
                        answer = new object[0];
                        break;
                    case "sendEnvelope":
                        answer = new object[] { new XElement(Part + "return", _store.Send(session, "envelope", fileName("envelope"), data("envelope")).Status == Store.Completed) };
                        break;
                    case "sendInvoice":
                        answer = new object[] { new XElement(Part + "return", _store.Send(session, "invoice", fileName("invoice"), data("invoice"), arg("alias")).Status == Store.Completed) };
                        break;
                    case "sendApplicationResponse":
                        answer = new object[] { new XElement(Part + "return", _store.Send(session, "appresp", fileName("appResp"), data("appResp"), arg("alias")).Status == Store.Completed) };
                        break;
                    case "receiveDocument":
                        doc = _store.Receive(session, "envelope", "invoice", "appresp");
                        answer = new object[] { new XElement(Part + "return", doc != null), Document("document", doc) };
                        break;
                    case "receiveDone":
                        answer = new object[] { new XElement(Part + "return", _store.ReceiveDone(session, arg("fileID"))) };
                        break;
                    case "getApplicationResponse":
                        doc = _store.Find(session, arg("envelopeID"));
                        answer = new object[] { new XElement(Part + "return", doc != null), Document("document", doc, doc == null ? null : _store.SystemResponse(doc, true)) };
                        break;
                    case "getDocumentStatus":
                        doc = _store.Find(session, arg("uuid"));
                        answer = new object[]
                        {
                            new XElement(Part + "respStatus", doc == null ? 0 : 1), new XElement(Part + "responseCode", doc?.Status ?? -1),
                            new XElement(Part + "responseDesc", doc == null ? $"{arg("uuid")} bulunamadı" : _store.Describe(doc.Status)),
                            new XElement(Part + "envelopeId", doc?.EnvelopeId ?? "")
                        };
                        break;
                    default:
                        throw new FaultException($"Bilinmeyen işlem: {call.Name.LocalName}");
                }
            }
            catch (FaultException fault)
            {
                return Message.CreateMessage(request.Version, MessageFault.CreateFault(fault.Code, fault.Reason), null);
            }
            var body = new XElement(XName.Get(call.Name.LocalName + "Response", Ns), answer.Where(a => a != null));
            return Message.CreateMessage(request.Version, null, body.CreateReader());
        }
    }
}
