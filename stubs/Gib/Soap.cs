// SOAP 1.1 messages of the GİB stand-in: the request in plain XML or MTOM (multipart/related, its binary parts
// taken back in place of their xop:Include), the answer in the form the request came in.
using System.Text;
using System.Xml.Linq;

record SoapRequest(XElement Body, bool Mtom);

static class Soap
{
    static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace Xop = "http://www.w3.org/2004/08/xop/include";
    const string Boundary = "MIMEBoundary_gib";

    public static SoapRequest Read(byte[] body, string contentType)
    {
        if (!contentType.StartsWith("multipart/related", StringComparison.OrdinalIgnoreCase))
            return new SoapRequest(XDocument.Load(new MemoryStream(body)).Root.Element(Env + "Body"), false);

        var text = Encoding.Latin1.GetString(body);
        var boundary = Parameter(contentType, "boundary");
        if (boundary == null)
        {
            // Some writers put the MIME headers (with the boundary) at the start of the body.
            var headerEnd = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            boundary = Parameter(text.Substring(0, headerEnd), "boundary");
        }
        var parts = new Dictionary<string, byte[]>();
        XElement root = null;
        foreach (var part in text.Split("--" + boundary).Skip(1))
        {
            if (part.StartsWith("--")) break;
            var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            var headers = part.Substring(0, split);
            var content = Encoding.Latin1.GetBytes(part.Substring(split + 4).TrimEnd('\r', '\n'));
            if (root == null)
                root = XDocument.Load(new MemoryStream(content)).Root;
            else
                parts[Header(headers, "Content-ID").Trim('<', '>')] = content;
        }
        foreach (var include in root.Descendants(Xop + "Include").ToList())
            include.Parent.Value = Convert.ToBase64String(parts[include.Attribute("href").Value.Substring(4)]);
        return new SoapRequest(root.Element(Env + "Body"), true);
    }

    public static (string ContentType, byte[] Bytes) Write(XElement content, bool mtom)
    {
        var envelope = new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Env), new XElement(Env + "Body", content));
        var xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting);
        if (!mtom)
            return ("text/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
        var multipart = $"--{Boundary}\r\nContent-Type: application/xop+xml; charset=utf-8; type=\"text/xml\"\r\n" +
                        $"Content-Transfer-Encoding: binary\r\nContent-ID: <root.message@gib>\r\n\r\n{xml}\r\n--{Boundary}--\r\n";
        return ($"multipart/related; type=\"application/xop+xml\"; boundary=\"{Boundary}\"; start=\"<root.message@gib>\"; start-info=\"text/xml\"",
            Encoding.UTF8.GetBytes(multipart));
    }

    static string Parameter(string header, string name)
    {
        var at = header.IndexOf(name + "=", StringComparison.OrdinalIgnoreCase);
        if (at < 0) return null;
        var value = header.Substring(at + name.Length + 1);
        return value.StartsWith('"') ? value.Substring(1, value.IndexOf('"', 1) - 1) : value.Split(';', '\r', '\n')[0].Trim();
    }

    static string Header(string headers, string name) =>
        headers.Split("\r\n").Where(l => l.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase)).Select(l => l.Substring(name.Length + 1).Trim()).FirstOrDefault() ?? "";
}
