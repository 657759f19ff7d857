/*
 * Picks, caches and logs in the integrator service behind the e-invoice facade, and provides XML
 * helpers that prepare UBL documents and run XSLT through Saxon. GetService maps ModuleId to an
 * integrator/module pair in _efModel and keeps the first service object it builds in _serviceBase
 * for reuse. CheckUblExtensions serializes the current fObj and, where needed, adds an empty
 * ExtensionContent element. TransformXslBySaxon needs the Saxon assemblies in the Temelset\TUIK
 * folder, and CurrentDomain_AssemblyResolve loads them from there (and NReco.PdfGenerator from
 * Temelset). The public members forward to helper singletons, log their outcome, and clean up temp
 * files, including from the finalizer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using EFatura.Base;
using EFatura.Utility;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.DataObjects.Utility;
using Saxon.Api;

namespace Dorlevel.EFatura;
public partial class EFaturaFacade
{
    #region [ Private Methods ]

    /// <summary>
    /// Hangi E-fatura module göre globalservice oluşturulacak belirler.
    /// </summary>
    /// <returns></returns>
    [ComVisible(false)]
    private EFaturaServiceBase GetService()
    {
        // _efModel is rebuilt on every call, so it always reflects the current ModuleId even when
        // the cached service was created for another module.
        _efModel = new EFaturaContracts.EFModel();
        // Several ids share a pairing: 86 and 109 both give Gib/GibOnline with EFaturaService, and
        // 89 and 111 both give Logo/Logo with LogoService(Test, 0).
        switch (ModuleId)
        {
            case 85:
                { //UBL-TR Gib Offline
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Gib;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.GibOffline;
                    // A service is created only the first time; later calls reuse _serviceBase
                    // even if ModuleId has changed since then.
                    if (_serviceBase == null)
                        _serviceBase = new EFaturaService(Test);
                    break;
                }
            case 86:
                { //UBL-TR Gib
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Gib;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.GibOnline;
                    if (_serviceBase == null)
                        _serviceBase = new EFaturaService(Test);
                    break;
                }
            case 89:
                { //UBL-TR Logo
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Logo;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.Logo;
                    if (_serviceBase == null)
                        _serviceBase = new LogoService(Test, 0) {SignatureSettings = SignatureSettings};
                    break;
                }
            case 90:
                {//Cybersoft
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Cybersoft;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.Cybersoft;
                    if (_serviceBase == null)
                        _serviceBase = new CyberService(Test) {SignatureSettings = SignatureSettings};
                    break;
                }
            case 91:
                {//Veriban
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Veriban;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.Veriban;
                    if (_serviceBase == null)
                        _serviceBase = new VeribanService(Test) {SignatureSettings = SignatureSettings};
                    break;
                }
            case 93:
                {//Vakifbank
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Vakifbank;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.Vakifbank;
                    if (_serviceBase == null)
                        _serviceBase = new VakifbankService(Test) {SignatureSettings = SignatureSettings};
                    break;
                }
            case 94:
                {//Welveto
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Welveto;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.Welveto;
                    if (_serviceBase == null)
                        _serviceBase = new WelvetoService(Test) {SignatureSettings = SignatureSettings };
                    break;
                }
            case 95:
                {//Isis
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Isis;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.Isis;
                    if (_serviceBase == null)
                        _serviceBase = new IsisService(Test) {SignatureSettings = SignatureSettings};
                    break;
                }
            case 109:
                { //UBL-TR Gib
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Gib;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.GibOnline;
                    if (_serviceBase == null)
                        _serviceBase = new EFaturaService(Test);
                    break;
                }
            case 111:
                { //UBL-TR Logo
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Logo;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.Logo;
                    if (_serviceBase == null)
                        _serviceBase = new LogoService(Test, 0) {SignatureSettings = SignatureSettings};
                    break;
                }
            // Only this case passes ModuleId (999) and a hard-coded false test flag to
            // LogoService, unlike the other Logo cases, which pass Test and 0.
            case 999: // Logo Guvenlik Imzasi Sertifika Secimi icin
                {
                    _efModel.EFIntegrator = EFaturaContracts.Enums.EFIntegrator.Logo;
                    _efModel.EFModule = EFaturaContracts.Enums.EFModule.Logo;
                    _serviceBase ??= new LogoService(false, ModuleId) {SignatureSettings = SignatureSettings};
                    break;
                }
            // Unlike every other case, an unknown ModuleId always replaces the cached service with
            // a new EFaturaService and leaves _efModel's integrator and module unset.
            default:
                {
                    _serviceBase = new EFaturaService(Test);
                    break;
                }
        }       

        // Login runs only when the service has no session yet, so a cached, logged-in service is
        // returned as is; module 999 never logs in here.
        if (string.IsNullOrEmpty(_serviceBase.SessionId) && ModuleId != 999)
        {
            _serviceBase.Login();
        }

        return _serviceBase;
    }


    /// <summary>
    /// Eğer UblExtensions node'u varsa ve ExtensionContent boşsa ExtensionContent elementini ekler
    /// Veriban Vdoc Şemasına Uygun olması için yapıldı
    /// </summary>
    /// <returns></returns>
    [ComVisible(false)]
    private string CheckUblExtensions()
    {
        #region Xml serinin, Namespcler ile düzeltilmesi için yapıldı.

        // The serialized text is returned unchanged on every path except the one that inserts the
        // missing element.
        var result = Utility.Serialization.SerializeObject(fObj);
        bool hasUblExtensions = false;

        // Exact type checks are used, so a subclass of these document types leaves
        // hasUblExtensions false and skips the XML edit.
        if (fObj.GetType() == typeof(MainDoc.InvoiceType))
            hasUblExtensions = (fObj as MainDoc.InvoiceType).UBLExtensions != null;

        if (fObj.GetType() == typeof(MainDoc.ApplicationResponseType))
            hasUblExtensions = (fObj as MainDoc.ApplicationResponseType).UBLExtensions != null;

        if (fObj.GetType() == typeof(MainDoc.DespatchAdviceType))
            hasUblExtensions = (fObj as MainDoc.DespatchAdviceType).UBLExtensions != null;

        if (fObj.GetType() == typeof(MainDoc.ReceiptAdviceType))
            hasUblExtensions = (fObj as MainDoc.ReceiptAdviceType).UBLExtensions != null;

        if (fObj.GetType() == typeof(MainDoc.CreditNoteType))
            hasUblExtensions = (fObj as MainDoc.CreditNoteType).UBLExtensions != null;

        // Without a UBLExtensions object there is nothing to complete, so the serializer output is
        // returned without parsing.
        if (!hasUblExtensions)
            return result;

        // PreserveWhitespace keeps the serialized formatting intact when InnerXml is read back
        // below.
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.LoadXml(result);
        var nsmgr = new XmlNamespaceManager(doc.NameTable);
        nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
        nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
        nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
        nsmgr.AddNamespace("sh", "http://www.unece.org/cefact/namespaces/StandardBusinessDocumentHeader");

        // If any ExtensionContent exists anywhere in the document, the original string is
        // returned, not a reserialized copy.
        var extensionContent = (XmlElement)doc.SelectSingleNode("//ext:ExtensionContent", nsmgr);
        if (extensionContent != null)
            return result;

        // The new element goes under the first UBLExtensions found; if serialization produced
        // none, the method throws instead of returning an incomplete document.
        var ublExtensions = (XmlElement)doc.SelectSingleNode("//ext:UBLExtensions", nsmgr);
        if (ublExtensions == null)
            throw new Exception("UBLExtensions node cannot be found in xml document.");

        // Both elements are created in the CommonExtensionComponents-2 namespace with the ext
        // prefix, giving UBLExtensions/UBLExtension/ExtensionContent.
        var extension = doc.CreateElement("ext", "UBLExtension", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
        var extensionContentE = doc.CreateElement("ext", "ExtensionContent", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
        extension.AppendChild(extensionContentE);
        ublExtensions.AppendChild(extension);

        return doc.InnerXml;

        #endregion
    }

    /// <summary>
    /// Saxon kütüphanesi ile xml'i dönüştürür.
    /// </summary>
    /// <param name="xml"></param>
    /// <param name="xsltPath"></param>
    /// <returns></returns>
    private static byte[] TransformXslBySaxon(string xml, string xsltPath)
    {
        // Every failure, including a missing XSLT file, malformed XML or a compile error, is
        // swallowed and ends in a null return, so callers must treat null as "no output".
        try
        {
            //Kütüphanemiz ana assembly'nin altında olmadığı için kontrol
            if (
                !File.Exists(
                    ConsoleUtility.GetNetworkLocation(Path.Combine(Path.Combine(Directory.GetParent(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath)).ToString(), "Temelset", "TUIK"),
                        "saxon9he-api.dll"))))
                return null;

            // The stylesheet is read as bytes and later compiled from a MemoryStream.
            var xsltText = File.ReadAllBytes(xsltPath);

            var codeBase = AppDomain.CurrentDomain.BaseDirectory;

            var proc = new Processor();

            var doc = new XmlDocument();
            doc.LoadXml(xml);

            // The base URI is the application base directory, and XmlUrlResolver lets relative
            // references in the input be resolved against it.
            var docBuilder = proc.NewDocumentBuilder();
            docBuilder.BaseUri = new Uri(codeBase);
            docBuilder.XmlResolver = new XmlUrlResolver();

            // The DOM is converted to a Saxon XdmNode, which becomes the context node for the
            // transform.
            XdmNode input = docBuilder.Build(doc);

            var xsltCompiler = proc.NewXsltCompiler();
            xsltCompiler.ErrorList = new List<Exception>();

            // The stylesheet is compiled as XSLT 2.0.
            xsltCompiler.XsltLanguageVersion = "2.0";

            using (var inputStream = new MemoryStream(xsltText))
            {
                var executable = xsltCompiler.Compile(inputStream);
                var errorCount = xsltCompiler.ErrorList.Count;
                var transformer = executable.Load();

                // Without an initial context node the stylesheet's match templates would have no
                // input document to apply to.
                transformer.InitialContextNode = input;

                using (var ms = new MemoryStream())
                {
                    var serializer = new Serializer();
                    serializer.SetOutputStream(ms);
                    // The serializer writes the transform result straight into ms, and ToArray
                    // returns the whole buffer regardless of Position.
                    transformer.Run(serializer);

                    ms.Position = 0;

                    doc.RemoveAll();
                    doc = null;

                    return ms.ToArray();
                }
            }
        }
        catch
        {
        }

        return null;
    }
    /// <summary>
    /// Saxon DLL geçiş noktası
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
        //Ana Dizin
        var dorlevelHomeDirectory =
            Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

        // With no assembly location there is no folder to search, so the load falls back to the
        // runtime's own failure.
        if (dorlevelHomeDirectory == null)
            return null;

        //Yüklenecek assemblyleri bulmak
        //Aranacak Path

        string[] dllList =
        {
            "IKVM.OpenJDK.Charsets.dll", "IKVM.OpenJDK.Core.dll", "IKVM.OpenJDK.Text.dll", "IKVM.OpenJDK.Util.dll","IKVM.OpenJDK.XML.API.dll",
            "IKVM.Runtime.dll", "saxon9he.dll","saxon9he-api.dll"
        };

        // The requested full name is reduced to its simple name plus ".dll"; for example
        // "IKVM.Runtime, Version=…" becomes "IKVM.Runtime.dll".
        var searchDllName = string.Format("{0}.dll", new AssemblyName(args.Name).Name);

        // NReco.PdfGenerator is looked up one level higher, in <parent>\Temelset, rather than in
        // the TUIK subfolder.
        if (searchDllName.Equals("NReco.PdfGenerator.dll"))
        {
            var pdfGeneratorDllPath = ConsoleUtility.GetNetworkLocation(Path.Combine(
                Path.Combine(Directory.GetParent(dorlevelHomeDirectory).ToString(), "Temelset")));

            if (!Directory.Exists(pdfGeneratorDllPath)) return null;

            var pdfGeneratorDllDirectory = new DirectoryInfo(pdfGeneratorDllPath);
            // The file name must match the requested name exactly; a missing file returns null.
            var pdfGeneratorFilesystemInfo = pdfGeneratorDllDirectory.GetFiles("*.dll")
                .FirstOrDefault(fi => fi.Name == string.Format("{0}.dll", new AssemblyName(args.Name).Name));

            // The assembly is loaded from the file's bytes, not from its path.
            return pdfGeneratorFilesystemInfo != null ? AppDomain.CurrentDomain.Load(File.ReadAllBytes(ConsoleUtility.GetNetworkLocation(pdfGeneratorFilesystemInfo.FullName))) : null;
        }

        // Any other name that does not begin an entry in dllList is not handled here and returns
        // null.
        if (dllList.All(t => !t.StartsWith(searchDllName)))
            return null;

        // The IKVM and Saxon assemblies live in <parent of the assembly folder>\Temelset\TUIK, the
        // same folder TransformXslBySaxon checks for saxon9he-api.dll.
        var dllPath = ConsoleUtility.GetNetworkLocation(Path.Combine(
            Path.Combine(Directory.GetParent(dorlevelHomeDirectory).ToString(), "Temelset", "TUIK")));

        if (!Directory.Exists(dllPath)) return null;

        var dllDirectory = new DirectoryInfo(dllPath);
        var filesystemInfo = dllDirectory.GetFiles("*.dll")
            .FirstOrDefault(fi => fi.Name == string.Format("{0}.dll", new AssemblyName(args.Name).Name));

        return filesystemInfo != null ? AppDomain.CurrentDomain.Load(File.ReadAllBytes(ConsoleUtility.GetNetworkLocation(filesystemInfo.FullName))) : null;

    }

    /// <summary>
    /// Methodların signature'a göre bulunması için eklendi.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="returnType"></param>
    /// <param name="parameterTypes"></param>
    /// <returns></returns>
    private static IEnumerable<MethodInfo> GetMethodsBySig(System.Type type, System.Type returnType, params System.Type[] parameterTypes) =>
          from m in type.GetMethods()
          where m.ReturnType == returnType
          let pis = m.GetParameters()
          where (parameterTypes == null || parameterTypes.Length == 0)
                ? pis.Length == 0
                : pis.Length == parameterTypes.Length
          let parms = from i in Enumerable.Range(0, parameterTypes?.Length ?? 0)
                      select pis[i].ParameterType == parameterTypes[i]
          where parms.All((b) => b == true)
          select m;

    #endregion

    #region [ Public Methods ]

    /// <summary>
    /// Zarf Bilgisinden Receiver VKN'e ulaşmak için eklendi. Welveto E-Fatura için yapıldı.
    /// </summary>
    /// <param name="zarfInckeyno"></param>
    /// <returns></returns>
    public string GetReceiverVKNByZarfId(int zarfInckeyno)
    {
        // The lookup is delegated entirely to the EnvelopeHelper singleton.
        return EnvelopeHelper.Instance.GetReceiverVKNByZarfId(zarfInckeyno);
    }

    /// <summary>
    /// E-Arşiv işleminde SMS ile giriş için dll icerisindeki metod cagiriliyor.
    /// </summary>
    public void Get2FACode()
    {
        try
        {
            // The registry key is required only when _fromWindows is set; otherwise an empty key
            // is allowed.
            if (string.IsNullOrEmpty(RegistryKey) && _fromWindows)
                throw new Exception("Registry Key Not Found");

            var eArsivService = EArsivHelper.Instance.GetEArchiveService(_company,
                _entityId);

            // The result code and message come back through out parameters and are written to the
            // log, not returned.
            eArsivService.Get2FACode(out var resultCode, out var resultMessage);

            EFaturaRepository.InsertLog("E-Arşiv SMS gönderimi sonucu: " + resultCode + " - " + resultMessage);

            // Logout and collection run only on success; any exception jumps to the catch block.
            eArsivService.Logout();
            GC.Collect();
        }
        catch (Exception exception)
        {
            // The failure is logged first and then rethrown unchanged, so callers still see the
            // original exception.
            EFaturaRepository.InsertLog($"Get2FACode Hatasi: {exception}");
            throw;
        }
    }

    /// <summary>
    ///  Oluşturulan tüm Temp dosyaları siler.
    /// </summary>
    public void DeleteTempFiles()
    {
        try
        {
            // Delete failures are logged rather than thrown, so callers and the finalizer are not
            // stopped by a file that cannot be removed.
            EDocFileHelper.Instance.DeleteTempFiles();
        }
        catch (Exception ex)
        {
            EFaturaRepository.InsertLog($"Temp dosyalar silinirken hata oluştu. Hata detayı: {ex}");
        }
    }

    /// <summary>
    /// The finalizer runs when the garbage collector finalizes the facade, so temp files are
    /// removed even if DeleteTempFiles was never called.
    /// </summary>
    ~EFaturaFacade()
    {
        DeleteTempFiles();
    }

    #endregion
}
