// Stand-in for GİB's e-invoice web service (EFaturaPortType: sendDocument, getApplicationResponse) that
// EFaturaFacade's EFaturaService sends to, and for GİB's delivery of envelopes to the receiver's web service.
// SOAP 1.1 over HTTPS, with the request in MTOM or plain text; envelopes are kept in out/gib/. It also
// catches e-mail (SMTP on 127.0.0.1) for the web service's rejection mails: each one in out/gib/mail/.
// Settings: gib-data.json (its address, the SMTP port, the receivers' web services by alias).
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

var here = AppContext.BaseDirectory;
var settingsFile = args.Length > 0 ? args[0] : Path.Combine(here, "gib-data.json");
var settings = JsonDocument.Parse(File.ReadAllText(settingsFile)).RootElement;
var dataDir = args.Length > 1 ? args[1] : Path.Combine(Directory.GetCurrentDirectory(), "out", "gib");
Directory.CreateDirectory(Path.Combine(dataDir, "envelopes"));
var url = new Uri(settings.GetProperty("Url").GetString());
var routes = settings.GetProperty("Routes").EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString(), StringComparer.OrdinalIgnoreCase);
var store = new Store(dataDir);

await Mail.StartAsync(settings.GetProperty("SmtpPort").GetInt32(), Path.Combine(dataDir, "mail"));

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, url.Port, o =>
    o.UseHttps(X509Certificate2.CreateFromPemFile(Path.Combine(dataDir, "cert.pem"), Path.Combine(dataDir, "key.pem")))));
var app = builder.Build();
var http = new HttpClient();

app.MapPost(url.AbsolutePath, async (HttpContext context) =>
{
    using var buffer = new MemoryStream();
    await context.Request.Body.CopyToAsync(buffer);
    var request = Soap.Read(buffer.ToArray(), context.Request.ContentType ?? "");
    var call = request.Body.Elements().First();
    XElement answer;
    try
    {
        answer = call.Name.LocalName switch
        {
            "documentRequest" => SendDocument(call),
            "getAppRespRequest" => GetApplicationResponse(call),
            _ => throw new GibFault(2005, "BILINMEYEN ISLEM " + call.Name.LocalName)
        };
    }
    catch (GibFault fault)
    {
        context.Response.StatusCode = 500;
        answer = fault.ToXml();
    }
    var (contentType, bytes) = Soap.Write(answer, request.Mtom);
    context.Response.ContentType = contentType;
    await context.Response.Body.WriteAsync(bytes);
});

Console.WriteLine($"GİB stand-in on {url}, SMTP on 127.0.0.1:{settings.GetProperty("SmtpPort").GetInt32()}");
await app.RunAsync();

// sendDocument: checks the MD5 and the file name, keeps the envelope, answers at once and delivers it after.
XElement SendDocument(XElement call)
{
    var fileName = call.Element("fileName")?.Value ?? "";
    var data = Convert.FromBase64String(call.Element("binaryData")?.Value ?? "");
    var hash = call.Element("hash")?.Value ?? "";
    if (!Convert.ToHexString(MD5.HashData(data)).Equals(hash, StringComparison.OrdinalIgnoreCase))
        throw new GibFault(2000, "MD5 HASH DEGERI HATALI");
    if (!fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
        throw new GibFault(2006, "GECERSIZ ZARF ADI");

    var envelope = Envelope.Read(data, Path.GetFileNameWithoutExtension(fileName));
    if (store.Exists(envelope.Id))
        throw new GibFault(2001, "ZARF ID MEVCUT");
    store.Save(envelope, data);
    if (envelope.Status == 1200)
        Task.Run(() => Deliver(envelope, fileName, data, hash));
    return new XElement(call.Name.Namespace + "documentResponse",
        new XElement(Unqualified(call, "msg"), "ZARF BASARIYLA ALINDI"),
        new XElement(Unqualified(call, "hash"), hash));
}

// getApplicationResponse: a system envelope with the state of the envelope asked for.
XElement GetApplicationResponse(XElement call)
{
    var id = call.Element("instanceIdentifier")?.Value ?? call.Elements().FirstOrDefault()?.Value ?? "";
    var state = store.Get(id) ?? throw new GibFault(2004, "ZARF ID BULUNAMADI");
    return new XElement(call.Name.Namespace + "getAppRespResponse",
        new XElement(Unqualified(call, "applicationResponse"), Envelope.SystemResponse(state).ToString(SaveOptions.DisableFormatting)));
}

// A system response ends the state of the envelope it answers (1300 when the receiver handled it);
// every envelope goes on to its receiver's web service when GİB knows one.
async Task Deliver(Envelope envelope, string fileName, byte[] data, string hash)
{
    if (envelope.Type == "SYSTEMENVELOPE" && envelope.ReferenceId != null && store.Get(envelope.ReferenceId) is { } answered)
        store.SetStatus(answered.Id, envelope.ResponseCode == "1200" ? 1300 : 1230);
    if (!routes.TryGetValue(envelope.Receiver ?? "", out var target))
        return;
    XNamespace gib = "http://gib.gov.tr/vedop3/eFatura", xmime = "http://www.w3.org/2005/05/xmlmime";
    var document = new XElement(gib + "documentRequest",
        new XElement("fileName", fileName),
        new XElement("binaryData", new XAttribute(xmime + "contentType", "application/zip"), Convert.ToBase64String(data)),
        new XElement("hash", hash));
    try
    {
        var content = new ByteArrayContent(Soap.Write(document, false).Bytes);
        content.Headers.TryAddWithoutValidation("Content-Type", "text/xml; charset=utf-8");
        content.Headers.Add("SOAPAction", "\"http://gib.gov.tr/vedop3/eFatura/sendDocument\"");
        var response = await http.PostAsync(target, content);
        Console.WriteLine($"{envelope.Id} delivered to {target}: {(int)response.StatusCode}");
        if (!response.IsSuccessStatusCode)
            store.SetStatus(envelope.Id, 1210);
    }
    catch (Exception e)
    {
        Console.WriteLine($"{envelope.Id} not delivered to {target}: {e.Message}");
        store.SetStatus(envelope.Id, 1210);
    }
}

// Child elements of the answer are unqualified, as in the request (the default namespace is left out).
static XName Unqualified(XElement call, string name) => call.Elements().Any(e => e.Name.Namespace != XNamespace.None) ? call.Name.Namespace + name : name;

class GibFault(int code, string message) : Exception(message)
{
    public XElement ToXml()
    {
        XNamespace s = "http://schemas.xmlsoap.org/soap/envelope/", gib = "http://gib.gov.tr/vedop3/eFatura";
        return new XElement(s + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", $"{code}:{Message}"),
            new XElement("detail", new XElement(gib + "EFaturaFault", new XElement("code", code), new XElement("msg", Message))));
    }
}

record EnvelopeState(string Id, string Type, string Sender, string Receiver, int Status);

class Store(string dir)
{
    private readonly ConcurrentDictionary<string, EnvelopeState> _states = new(StringComparer.OrdinalIgnoreCase);

    public bool Exists(string id) => _states.ContainsKey(id);
    public EnvelopeState Get(string id) => _states.TryGetValue(id, out var state) ? state : null;

    public void Save(Envelope envelope, byte[] zip)
    {
        _states[envelope.Id] = new EnvelopeState(envelope.Id, envelope.Type, envelope.Sender, envelope.Receiver, envelope.Status);
        File.WriteAllBytes(Path.Combine(dir, "envelopes", envelope.Id + ".zip"), zip);
        Write();
    }

    public void SetStatus(string id, int status)
    {
        _states.AddOrUpdate(id, _ => null, (_, s) => s with { Status = status });
        Write();
    }

    private void Write()
    {
        lock (this)
            File.WriteAllText(Path.Combine(dir, "envelopes.json"), JsonSerializer.Serialize(_states.Values.OrderBy(s => s.Id)));
    }
}

class Envelope
{
    static readonly XNamespace Sh = "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader";
    static readonly XNamespace Ef = "http://www.efatura.gov.tr/package-namespace";
    static readonly XNamespace Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
    static readonly XNamespace Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
    static readonly XNamespace Ar = "urn:oasis:names:specification:ubl:schema:xsd:ApplicationResponse-2";

    public string Id, Type, Sender, Receiver, ReferenceId, ResponseCode;
    public int Status;

    // The zip's one XML is a StandardBusinessDocument whose InstanceIdentifier is the file's name.
    public static Envelope Read(byte[] zip, string name)
    {
        var envelope = new Envelope { Id = name, Status = 1200 };
        XDocument doc;
        try
        {
            using var archive = new ZipArchive(new MemoryStream(zip));
            var entry = archive.Entries.FirstOrDefault(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
            if (entry == null) { envelope.Status = 1131; return envelope; }
            using var stream = entry.Open();
            doc = XDocument.Load(stream);
        }
        catch (InvalidDataException) { envelope.Status = 1130; return envelope; }
        catch (System.Xml.XmlException) { envelope.Status = 1140; return envelope; }

        var header = doc.Root?.Element(Sh + "StandardBusinessDocumentHeader");
        var id = header?.Element(Sh + "DocumentIdentification")?.Element(Sh + "InstanceIdentifier")?.Value;
        if (id == null) { envelope.Status = 1141; return envelope; }
        if (!id.Equals(name, StringComparison.OrdinalIgnoreCase)) envelope.Status = 1142;
        envelope.Id = id;
        envelope.Type = header.Element(Sh + "DocumentIdentification")?.Element(Sh + "Type")?.Value;
        envelope.Sender = header.Element(Sh + "Sender")?.Element(Sh + "Identifier")?.Value;
        envelope.Receiver = header.Element(Sh + "Receiver")?.Element(Sh + "Identifier")?.Value;
        var response = doc.Descendants(Ar + "ApplicationResponse").FirstOrDefault();
        envelope.ReferenceId = response?.Descendants(Cac + "DocumentReference").FirstOrDefault()?.Element(Cbc + "ID")?.Value;
        envelope.ResponseCode = response?.Descendants(Cac + "LineResponse").Descendants(Cbc + "ResponseCode").FirstOrDefault()?.Value;
        return envelope;
    }

    static readonly Dictionary<int, string> Descriptions = new()
    {
        [1130] = "ZIP ACILAMADI", [1131] = "ZIP BOS", [1140] = "DOKUMAN AYRISTIRILAMADI", [1141] = "ZARF ID YOK",
        [1142] = "ZARF ID VE ZIP DOSYASI ADI AYNI OLMALI", [1200] = "ZARF BASARIYLA ISLENDI",
        [1210] = "DOKUMAN BULUNAN ADRESE GONDERILEMEDI", [1230] = "HEDEFTEN SISTEM YANITI BASARISIZ GELDI",
        [1300] = "BASARIYLA TAMAMLANDI"
    };

    // GİB's system envelope for the sender: an ApplicationResponse whose response code is the envelope's state.
    public static XElement SystemResponse(EnvelopeState state)
    {
        var now = DateTime.Now;
        var response = new XElement(Ar + "ApplicationResponse",
            new XAttribute(XNamespace.Xmlns + "cac", Cac), new XAttribute(XNamespace.Xmlns + "cbc", Cbc),
            new XElement(Cbc + "UBLVersionID", "2.1"), new XElement(Cbc + "CustomizationID", "TR1.2"),
            new XElement(Cbc + "ProfileID", "TEMELFATURA"), new XElement(Cbc + "ID", Guid.NewGuid().ToString().ToUpperInvariant()),
            new XElement(Cbc + "UUID", Guid.NewGuid().ToString().ToUpperInvariant()),
            new XElement(Cbc + "IssueDate", now.ToString("yyyy-MM-dd")), new XElement(Cbc + "IssueTime", now.ToString("HH:mm:ss")),
            new XElement(Cac + "DocumentResponse",
                new XElement(Cac + "Response", new XElement(Cbc + "ReferenceID", state.Id),
                    new XElement(Cbc + "ResponseCode", state.Status), new XElement(Cbc + "Description", Descriptions.GetValueOrDefault(state.Status, ""))),
                new XElement(Cac + "DocumentReference", new XElement(Cbc + "ID", state.Id), new XElement(Cbc + "IssueDate", now.ToString("yyyy-MM-dd"))),
                new XElement(Cac + "LineResponse", new XElement(Cac + "LineReference", new XElement(Cbc + "LineID", "NA")),
                    new XElement(Cac + "Response", new XElement(Cbc + "ReferenceID", state.Id),
                        new XElement(Cbc + "ResponseCode", state.Status), new XElement(Cbc + "Description", Descriptions.GetValueOrDefault(state.Status, ""))))));
        Func<string, XElement> partner = (name) => new XElement(Sh + name, new XElement(Sh + "Identifier", name == "Sender" ? "urn:mail:defaultgb@gib.gov.tr" : state.Sender));
        return new XElement(Sh + "StandardBusinessDocument",
            new XAttribute(XNamespace.Xmlns + "sh", Sh), new XAttribute(XNamespace.Xmlns + "ef", Ef),
            new XElement(Sh + "StandardBusinessDocumentHeader", new XElement(Sh + "HeaderVersion", "1.0"), partner("Sender"), partner("Receiver"),
                new XElement(Sh + "DocumentIdentification", new XElement(Sh + "Standard", "UBL-TR"), new XElement(Sh + "TypeVersion", "1.2"),
                    new XElement(Sh + "InstanceIdentifier", Guid.NewGuid().ToString().ToUpperInvariant()), new XElement(Sh + "Type", "SYSTEMENVELOPE"),
                    new XElement(Sh + "CreationDateAndTime", now.ToString("s")))),
            new XElement(Ef + "Package", new XElement("Elements", new XElement("ElementType", "APPLICATIONRESPONSE"),
                new XElement("ElementCount", 1), new XElement("ElementList", response))));
    }
}
