/*
 * Queries and updates the state of issued e-archive and e-mustahsil records, creates their
 * cancellation and objection records, attaches stored documents to the current invoice, and copies
 * received envelopes to disk. Most public methods follow one pattern: load a record through a
 * repository, get a service object from EArsivHelper or EMustahsilHelper for the current _company
 * and _entityId, call it, log out, then write the response back through the repository. The
 * envelopeParams list is shared state: AddEnvelopeParams fills it, and
 * GetEArchiveDocumentStatusFromList walks it and then clears it. Cancellation and objection
 * therefore save a new row, queue it and poll it at once. Received-envelope downloads run on a
 * background task, guarded by the _downloadStarted flag.
 */
using EFatura.Base;
using EFatura.Utility;
using EFaturaContracts;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Dorlevel.EFatura
{
    public partial class EFaturaFacade
    {
        /// <summary>
        /// E-Arşiv Belgesinin Durumunu Kontrol Eder
        /// </summary>
        public void GetEArchiveDocumentStatusFromList()
        {
            // Any failure is logged with its full text and then rethrown unchanged, so callers
            // still see the original exception.
            try
            {
                // A registry key is required only when running from Windows (_fromWindows);
                // otherwise a missing key is tolerated.
                if (string.IsNullOrEmpty(RegistryKey) && _fromWindows) throw new Exception("Registry Key Not Found");

                // One service object serves every queued record and is logged out once, in the
                // finally block below, even if a record throws.
                EFaturaServiceBase eArsivService = EArsivHelper.Instance.GetEArchiveService(_company, _entityId);

                EArsivRepository eArsivRepository = new EArsivRepository();

                try
                {
                // A queued Inckeyno with no matching row throws and ends the loop early. The
                // finally still logs out, but Clear below is skipped, so the remaining entries
                // stay queued.
                foreach (EnvelopeParams item in envelopeParams)
                {
                    var eArsiv = eArsivRepository.GetEArsivWithoutXmlText(item.Inckeyno);
                    if (eArsiv == null) throw new Exception($"{item.Inckeyno} Arsiv id li kayit bulunamadi");
                    
                    // Rows without an EARSIVID are skipped, and no status is written for them.
                    if (!eArsiv.EARSIVID.HasValue)
                    {
                        continue;
                    }



                    var service = eArsivService;
                    int statusCode;
                    string desc;
                    // EARSIVTIP 1 uses the GIB queries. TIP 1 rows, the cancellation rows created
                    // by CancelEArchiveInvoice, ask for cancel status; every other TIP asks for
                    // document status.
                    if (eArsiv.EARSIVTIP == 1)
                    {
                        if (eArsiv.TIP == 1)
                        {
                            service.GetCancelGIBEArchiveStatus(eArsiv.UUID, out statusCode, out desc);
                        }
                        else
                        {
                            string fatirsNo;
                            service.GetGIBDocumentStatus(eArsiv.UUID, out statusCode, out desc, out fatirsNo);
                            // Only status 40 stores the GIB-assigned number and fetches the signed
                            // document. Other codes get only the status and description written at
                            // the end of the loop.
                            if (statusCode == 40)//belge onaylı
                            {
                                // The provider type comes from the registry database type:
                                // "MSSQL", in any letter case, selects the SQL client, and any
                                // other value selects the Oracle client.
                                eArsivRepository.UpdateGIBFatirsNo(eArsiv.INCKEYNO, fatirsNo, eArsiv.FATIRS_NO, eArsiv.FTIRSIP, NRegistry.GetTemelsetInfo().RegistryInfo.DatabaseType.Equals("MSSQL", StringComparison.InvariantCultureIgnoreCase) ? ProviderType.SystemDataSqlClient : ProviderType.SystemDataOracleClient);
                                service.GetSignedDocument(eArsiv.INCKEYNO, eArsiv.UUID, statusCode, eArsiv.DURUM);
                            }
                        }
                    }
                    else
                    {
                        // For EARSIVTIP values other than 1, the lookup uses the numeric EARSIVID,
                        // and the signed document is requested whatever status code comes back.
                        string fatirsNo;
                        service.GetDocumentStatus(eArsiv.EARSIVID.Value, eArsiv.UUID, out fatirsNo, out statusCode, out desc);
                        service.GetSignedDocument(eArsiv.INCKEYNO, eArsiv.UUID, statusCode, eArsiv.DURUM);
                    }

                    // Runs for every row that passed the EARSIVID check, whichever branch filled
                    // statusCode and desc.
                    eArsivRepository.UpdateResponseStatus(item.Inckeyno, statusCode, desc);
                }
                }
                finally
                {
                eArsivService.Logout();
                }


                // Clearing after a full pass makes the next call process only entries added later.
                envelopeParams.Clear();
                GC.Collect();
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog($"GetEArchiveDocumentStatusFromList hatasi: {ex}");
                throw;
            }
        }

        public void GetIVDDocumentList(DateTime beginDate, DateTime endDate)
        {
            EFaturaServiceBase service;
            
            // The e-control module uses the e-archive service; every other module uses the general
            // service from GetService. Login is called here explicitly before the list request.
            if (ModuleId == (int)ModulNo.EKontrol)
                service = EArsivHelper.Instance.GetEArchiveService(_company, _entityId);
            else
                service = GetService();

            service.Login();
            service.GetIVDDocumentList(beginDate, endDate, BranchId);
        }
        /// <summary>
        /// Fetches one e-mustahsil record's status, downloads its signed document, logs out, and
        /// then stores the status. Each step writes a progress log line keyed by FATIRS_NO.
        /// </summary>
        public void GetEMustahsilDocumentStatus(int mustInckeyNo)
        {
            try
            {
                if (string.IsNullOrEmpty(RegistryKey) && _fromWindows) throw new Exception("Registry Key Not Found");
                EMustahsilRepository eMustahsilRepository = new EMustahsilRepository();
                var eMustahsil = eMustahsilRepository.GetEMustahsilWithoutXmlText(mustInckeyNo);
                if (eMustahsil == null) throw new Exception($"{mustInckeyNo} Arsiv id li kayit bulunamadi");

                EFaturaServiceBase eMustahsilService = EMustahsilHelper.Instance.GetEMustService(_company, _entityId);

                // The statusCode and desc returned here are used twice: passed to
                // GetMustSignedDocument and stored by UpdateResponseStatus.
                eMustahsilService.GetMustahsilStatus(eMustahsil.UUID, out var statusCode, out var desc);

                EFaturaRepository.InsertLog($"{eMustahsil.FATIRS_NO} müstahsil belgesinin durumu alındı.");

                eMustahsilService.GetMustSignedDocument(mustInckeyNo, eMustahsil.UUID, statusCode, eMustahsil.DURUM);

                EFaturaRepository.InsertLog($"{eMustahsil.FATIRS_NO} müstahsil belgesinin imzalı belgesi alındı.");

                // Logout comes before the database update, so the service session is closed before
                // the status is written.
                eMustahsilService.Logout();

                eMustahsilRepository.UpdateResponseStatus(mustInckeyNo, statusCode, desc);

                EFaturaRepository.InsertLog($"{eMustahsil.FATIRS_NO} müstahsil durumu veritabanında güncellendi.");

                GC.Collect();
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog($"GetEArchiveDocumentStatushatasi {ex}");
                throw;
            }

        }
        /// <summary>
        /// GIB'den Firma Listesini Günceller
        /// </summary>
        public string GetUserList()
        {
            var result = GetService().GetUserList();
            GC.Collect();
            return result;
        }

        public bool UpdateGIBUser(bool isEFatura, string vknTckn, bool isPasifGuncelle, bool isManuelPasifGuncelle)
        {
            // A new LogoService is built on each call with the arguments false and 0, separate
            // from the service that GetService returns.
            return new LogoService(false, 0).UpdateGIBUser(isEFatura, vknTckn, isPasifGuncelle, isManuelPasifGuncelle);
        }
        public void GetDocumentList(DateTime startDate, DateTime endDate, int dateBy, int userId)
        {
            GetService().GetDocumentList(startDate, endDate, dateBy, userId);
            GC.Collect();
        }
        public string GetArsivXmlByInckeyno(int arsivInckeyNo)
        {
            // A key of zero means no record, so the method returns an empty string without calling
            // the helper; the zip methods below follow the same rule.
            if (arsivInckeyNo == 0) return string.Empty;
            return EArsivHelper.Instance.GetArsivXmlByInckeyno(arsivInckeyNo);
        }

        public string SaveArsivZip(int arsivInckeyNo, string zipFilePath)
        {
            if (arsivInckeyNo == 0) return string.Empty;
            return EArsivHelper.Instance.SaveArsivZip(arsivInckeyNo, zipFilePath);
        }

        public string SaveMustahsilZip(int mustInckeyNo, string zipFilePath)
        {
            if (mustInckeyNo == 0) return string.Empty;
            return EMustahsilHelper.Instance.SaveMustahsilZip(mustInckeyNo, zipFilePath);
        }

        public bool CheckModulDetail(int modulNo,string vno)
        {
            return SsoProxy.CheckModulDetail(modulNo,vno);
        }
        public void PrepareResendEnvelope(int zafInckeyNo)
        {
            var envelopeRepository = new EFatZarfRepository();
            byte status;
            var invoices = envelopeRepository.GetEnvelopeInvoices(zafInckeyNo, out status);
            // An envelope with no invoices is left as it is and nothing is sent to the repository.
            if (invoices.Length == 0) return;
            // The envelope XML is fetched once. Each invoice's XMLVERI is then replaced by the
            // fragment inside it that matches the invoice's UUID, before the repository prepares
            // the resend.
            var envelopeXml = EnvelopeHelper.Instance.GetEnvelopeXmlByZarfInckeyno(zafInckeyNo);
            foreach (var invoice in invoices)
            {
                invoice.XMLVERI =
                    EnvelopeHelper.Instance.GetInvoiceXmlFromEnvelopeXml(envelopeXml, invoice.UUID);
            }
            envelopeRepository.PrepareResendEnvelope(zafInckeyNo, invoices);
        }

        /// <summary>
        /// Envelope Cevap Durum Aciklamasi
        /// </summary>
        /// <param name="yanitId"></param>
        /// <returns></returns>
        public string GetAppResponseReason(string yanitId)
        {
            return EnvelopeHelper.Instance.GetAppResponseReason(yanitId);
        }

        /// <summary>
        /// EFatura Ekleme
        /// </summary>
        /// <param name="docIds">Vknden gelen Ek DocumentId liste</param>
        public void AddInvoiceAttachments(string docIds)
        {
            try
            {
                // Becomes true only when at least one id parses as an integer and its document
                // exists; otherwise no reference is added to the invoice.
                var anyReference = false;
                if (string.IsNullOrEmpty(docIds)) return;

                // Works only when fObj's runtime type is exactly InvoiceType, because the type
                // comparison rejects subclasses; in any other case it returns silently.
                if (fObj == null || fObj.GetType() != typeof(InvoiceType)) return;

                var invoice = (InvoiceType)fObj;

                // Ids are separated by semicolons and empty segments are dropped. For example,
                // "12;;x;7" gives "12", "x" and "7", and "x" is later skipped because it does not
                // parse as an integer.
                var docArray = docIds.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                if (!docArray.Any()) return;

                var companyRepository = new CompanyRepository();
                // Every document found goes into one temporary zip, which the finally block
                // deletes whether or not a reference was added.
                var tempZipFilePath = ZipOperations.GetTempZipFileName();

                try
                {
                foreach (var docId in docArray)
                {
                    if (int.TryParse(docId, out var docIdNumber))
                    {
                        var document = companyRepository.GetDocument(docIdNumber);
                        if (document == null) continue;
                        // The zip entry uses only the file-name part of DOSYAADI, without its
                        // directory.
                        ZipOperations.AddToZip(document.BILGI, Path.GetFileName(document.DOSYAADI), tempZipFilePath);
                        anyReference = true;
                    }
                }

                // Returning inside the try still runs the finally, so the temporary file is
                // removed.
                if (!anyReference) return;

                // The reference gets a new GUID as its ID, today's date, and the whole zip
                // embedded with encoding code Base64 and the zip MIME code.
                var additionalDocumentReference = new DocumentReferenceType
                {
                    ID = new IDType
                    {
                        Value = Guid.NewGuid().ToString()
                    },
                    IssueDate = new IssueDateType
                    {
                        Value = DateTime.Today
                    },
                    Attachment = new AttachmentType
                    {
                        EmbeddedDocumentBinaryObject = new EmbeddedDocumentBinaryObjectType
                        {
                            characterSetCode = "UTF-8",
                            encodingCode = "Base64",
                            mimeCode = BinaryObjectMimeCodeContentType.applicationzip.GetXmlEnumDescription(),
                            filename = Path.GetFileName(tempZipFilePath),
                            Value = File.ReadAllBytes(tempZipFilePath)
                        }
                    }
                };
                invoice.AddAdditionalDocumentReference(additionalDocumentReference);
                }
                finally
                {
                    File.Delete(tempZipFilePath);
                }
            }
            catch (Exception ex)
            {
                EFaturaRepository.InsertLog($"Efatura dosya ekleme hatasi {ex}");
                // Callers get a generic message; the original exception's details appear only in
                // the log.
                throw new Exception("EFatura dosya eki eklenirken hata olustu");
            }
        }


        public string CurrencyCodeContentTypeToStr(CurrencyCodeContentType currencyCodeContentType)
        {
            // Returns the XML enum description of the value, and the unit-code method below does
            // the same for its enum.
            return currencyCodeContentType.GetXmlEnumDescription();
        }
        public string UnitCodeContentTypeToStr(UnitCodeContentType unitCodeContentType)
        {
            return unitCodeContentType.GetXmlEnumDescription();
        }

        public void RetractCanceledEArchive(int inckeyNo)
        {
            if (inckeyNo == 0) return;
            var eArsivRepository = new EArsivRepository();
            var eArsiv = eArsivRepository.GetEArsiv(inckeyNo);
            if (eArsiv == null) throw new Exception($"{inckeyNo} nolu E-Arşiv kaydı bulunamadı");
            var service = EArsivHelper.Instance.GetEArchiveService(_company, _entityId);
            // The stored XMLBYTES are sent under the name "<UUID>.zip". Only when the call reports
            // success is the local row deleted, with its GIB_FATIRS_NO and TIP passed along;
            // Logout runs before that delete.
            var res = service.RetractCanceledEArchiveBase($"{eArsiv.UUID}.zip", eArsiv.XMLBYTES, eArsiv.UUID);
            service.Logout();
            if (res)
                eArsivRepository.DeleteEArchive(inckeyNo, eArsiv.GIB_FATIRS_NO, eArsiv.TIP);
            GC.Collect();
        }

        public void DoObjectionToEArchive(int inckeyNo, string objectionMethod, string description, string recUser)
        {
            if (inckeyNo == 0) return;
            var eArsivRepository = new EArsivRepository();
            var eArsiv = eArsivRepository.GetEArsiv(inckeyNo);
            if (eArsiv == null) throw new Exception($"{inckeyNo} nolu E-Arşiv kaydı bulunamadı");
            // The objection is a copy of the original row with TIP 2, DURUM 1, the current time
            // and recUser. EARSIVID is copied too, which matters because the status poll skips
            // rows without one.
            var eArsivObj = new TBLEARSIV
            {
                CARI_KODU = eArsiv.CARI_KODU,
                DURUM = 1,
                FATIRS_NO = eArsiv.FATIRS_NO,
                FTIRSIP = eArsiv.FTIRSIP,
                GIB_FATIRS_NO = eArsiv.GIB_FATIRS_NO,
                SUBE_KODU = eArsiv.SUBE_KODU,
                TARIH = DateTime.Now,
                TIP = 2,
                UUID = eArsiv.UUID,
                XMLVERI = eArsiv.XMLVERI,
                YEDEK1 = eArsiv.YEDEK1,
                YEDEK2 = eArsiv.YEDEK2,
                YEDEK3 = eArsiv.YEDEK3,
                YEDEK4 = eArsiv.YEDEK4,
                YEDEK5 = eArsiv.YEDEK5,
                YEDEK6 = eArsiv.YEDEK6,
                YEDEK7 = eArsiv.YEDEK7,
                YEDEK8 = eArsiv.YEDEK8,
                YEDEK9 = eArsiv.YEDEK9,
                YEDEK10 = eArsiv.YEDEK10,
                YEDEK11 = eArsiv.YEDEK11,
                YEDEK12 = eArsiv.YEDEK12,
                KAYITYAPANKUL = recUser,
                KAYITTARIHI = DateTime.Now,
                EARSIVTIP = eArsiv.EARSIVTIP,
                EARSIVID = eArsiv.EARSIVID
            };
            var service = EArsivHelper.Instance.GetEArchiveService(_company, _entityId);
            var res = service.ObjectionToEArchive(eArsivObj.GIB_FATIRS_NO, eArsivObj.UUID, objectionMethod, description);
            // Only a successful objection saves the copy, queues its new key and polls it at once;
            // after a failed call nothing is stored.
            if (res)
            {
                var inckeyno = eArsivRepository.Save(eArsivObj);

                AddEnvelopeParams("", inckeyno, "");
                // The poll calls GetEArchiveService again and logs that service out; the service
                // used in this method is logged out only after the poll returns.
                GetEArchiveDocumentStatusFromList();
            }
            service.Logout();
            GC.Collect();
        }


        public void RetractCanceledEMust(int inckeyNo)
        {
            if (inckeyNo == 0) return;
            var eMustRepository = new EMustahsilRepository();
            var eMustObj = eMustRepository.GetEMustahsil(inckeyNo);
            if (eMustObj == null) throw new Exception($"{inckeyNo} nolu E-Arşiv kaydı bulunamadı");
            var service = EMustahsilHelper.Instance.GetEMustService(_company, _entityId);
            // Works like RetractCanceledEArchive for e-mustahsil rows, and also passes
            // GIB_FATIRS_NO to the retract call.
            var res = service.RetractCanceledEMustBase($"{eMustObj.UUID}.zip", eMustObj.XMLBYTES, eMustObj.UUID, eMustObj.GIB_FATIRS_NO);
            service.Logout();
            if (res)
                eMustRepository.DeleteEMust(inckeyNo, eMustObj.GIB_FATIRS_NO, eMustObj.TIP);
            GC.Collect();
        }


        public void CancelEArchiveInvoice(int inckeyNo, string RecUser)
        {
            if (inckeyNo == 0) return;
            var eArsivRepository = new EArsivRepository();
            var eArsiv = eArsivRepository.GetEArsiv(inckeyNo);
            if (eArsiv == null) throw new Exception($"{inckeyNo} nolu E-Arşiv kaydı bulunamadı");

            var doc = new XmlDocument { PreserveWhitespace = true };
            // Only EARSIVTIP 0 rows have their XML rewritten; other types keep the stored XMLVERI
            // unchanged.
            if (eArsiv.EARSIVTIP == 0)
            {
                doc.LoadXml(eArsiv.XMLVERI);

                var nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
                nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
                nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");




                // The cancellation marker is an AdditionalDocumentReference whose cbc:ID text is
                // exactly "faturaIptal". Its sibling DocumentType is set to "1" and its sibling
                // IssueDate to today.
                var docIptalTypeNode = doc.SelectSingleNode($"//cac:AdditionalDocumentReference/cbc:ID[text()='faturaIptal']", nsmgr);
                if (docIptalTypeNode == null) throw new Exception("AdditionalDocumentReference altında faturaIptal bilgisi bulunamadı");
                if (docIptalTypeNode.ParentNode == null) throw new Exception("AdditionalDocumentReference altında faturaIptal bilgisi bulunamadı");
                var docTypeNode = docIptalTypeNode.ParentNode.SelectSingleNode("cbc:DocumentType", nsmgr);
                if (docTypeNode == null) throw new Exception("AdditionalDocumentReference altında DocumentType bilgisi bulunamadı");

                docTypeNode.InnerText = "1";


                // RemoveChild is called on DocumentElement, so it works only when UBLExtensions is
                // a direct child of the root. If the // search finds a deeper node, RemoveChild
                // throws ArgumentException.
                var ublExtNode = doc.SelectSingleNode($"//ext:UBLExtensions", nsmgr);
                if (ublExtNode != null)
                    doc.DocumentElement.RemoveChild(ublExtNode);

                // ProfileID is set to EARSIVFATURA only if the element exists; otherwise the XML
                // keeps no ProfileID.
                var profileIdNode = doc.SelectSingleNode("//cbc:ProfileID", nsmgr);
                if (profileIdNode != null)
                    profileIdNode.InnerText = "EARSIVFATURA";

                var issueDateNode = doc.SelectSingleNode("//cbc:IssueDate", nsmgr);

                var packageIssueDateNode = docIptalTypeNode.ParentNode.SelectSingleNode("cbc:IssueDate", nsmgr);
                // The date is built by hand as year-MM-dd with zero padding, so month 3 and day 5
                // give "-03-05".
                if (packageIssueDateNode != null)
                    packageIssueDateNode.InnerText = $"{DateTime.Today.Year}-{DateTime.Today.Month.ToString().PadLeft(2, '0')}-{DateTime.Today.Day.ToString().PadLeft(2, '0')}";
            }
            // The cancellation is a new row with TIP 1 and RESPONSECODE 0. Unlike the objection
            // copy, EARSIVID is not set here, so the poll below skips this row unless
            // SendToEArchive stores one.
            var eArsivObj = new TBLEARSIV
            {
                CARI_KODU = eArsiv.CARI_KODU,
                DURUM = 1,
                FATIRS_NO = eArsiv.FATIRS_NO,
                FTIRSIP = eArsiv.FTIRSIP,
                GIB_FATIRS_NO = eArsiv.GIB_FATIRS_NO,
                SUBE_KODU = eArsiv.SUBE_KODU,
                TARIH = DateTime.Now,
                TIP = 1,
                UUID = eArsiv.UUID,
                XMLVERI = eArsiv.EARSIVTIP == 0 ? doc.InnerXml : eArsiv.XMLVERI,
                YEDEK1 = eArsiv.YEDEK1,
                YEDEK2 = eArsiv.YEDEK2,
                YEDEK3 = eArsiv.YEDEK3,
                YEDEK4 = eArsiv.YEDEK4,
                YEDEK5 = eArsiv.YEDEK5,
                YEDEK6 = eArsiv.YEDEK6,
                YEDEK7 = eArsiv.YEDEK7,
                YEDEK8 = eArsiv.YEDEK8,
                YEDEK9 = eArsiv.YEDEK9,
                YEDEK10 = eArsiv.YEDEK10,
                YEDEK11 = eArsiv.YEDEK11,
                YEDEK12 = eArsiv.YEDEK12,
                KAYITYAPANKUL = RecUser,
                KAYITTARIHI = DateTime.Now,
                EARSIVTIP = eArsiv.EARSIVTIP,
                RESPONSECODE = 0
            };



            // The order matters: saving yields the new key, which is then used to send, queue and
            // poll the row.
            var inckeyno = eArsivRepository.Save(eArsivObj);

            SendToEArchive(inckeyno, "");

            AddEnvelopeParams("", inckeyno, "");

            GetEArchiveDocumentStatusFromList();

        }
        public void CancelEMustahsilInvoice(int inckeyNo, string RecUser)
        {
            if (inckeyNo == 0) return;
            var eMustRepository = new EMustahsilRepository();
            var eMust = eMustRepository.GetEMustahsil(inckeyNo);
            if (eMust == null) throw new Exception($"{inckeyNo} nolu E-Mustahsil kaydı bulunamadı");

            // Unlike the e-archive path, the XML here is always rewritten: ProfileID becomes
            // EARSIVBELGE, and no faturaIptal reference is looked for.
            var doc = new XmlDocument { PreserveWhitespace = true };

            doc.LoadXml(eMust.XMLVERI);

            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("cac", "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");
            nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");


            var ublExtNode = doc.SelectSingleNode($"//ext:UBLExtensions", nsmgr);
            if (ublExtNode != null)
                doc.DocumentElement.RemoveChild(ublExtNode);

            var profileIdNode = doc.SelectSingleNode("//cbc:ProfileID", nsmgr);
            if (profileIdNode != null)
                profileIdNode.InnerText = "EARSIVBELGE";

            var issueDateNode = doc.SelectSingleNode("//cbc:IssueDate", nsmgr);




            var eMustahsilObj = new TBLEMUSTAHSIL
            {
                CARI_KODU = eMust.CARI_KODU,
                DURUM = 1,
                FATIRS_NO = eMust.FATIRS_NO,
                FTIRSIP = eMust.FTIRSIP,
                GIB_FATIRS_NO = eMust.GIB_FATIRS_NO,
                SUBE_KODU = eMust.SUBE_KODU,
                TARIH = DateTime.Now,
                TIP = 1,
                UUID = eMust.UUID,
                XMLVERI = doc.InnerXml,
                YEDEK1 = eMust.YEDEK1,
                YEDEK2 = eMust.YEDEK2,
                YEDEK3 = eMust.YEDEK3,
                YEDEK4 = eMust.YEDEK4,
                YEDEK5 = eMust.YEDEK5,
                YEDEK6 = eMust.YEDEK6,
                YEDEK7 = eMust.YEDEK7,
                YEDEK8 = eMust.YEDEK8,
                YEDEK9 = eMust.YEDEK9,
                YEDEK10 = eMust.YEDEK10,
                YEDEK11 = eMust.YEDEK11,
                YEDEK12 = eMust.YEDEK12,
                KAYITYAPANKUL = RecUser,
                KAYITTARIHI = DateTime.Now
            };

            // The cancellation row is saved before the request is sent. A nonzero id from the
            // service is stored on the new row; a zero id leaves it unset.
            var inckeyno = eMustRepository.Save(eMustahsilObj);

            var service = EMustahsilHelper.Instance.GetEMustService(_company, _entityId);
            // The request sends the original row's XMLBYTES, not the rewritten XML saved above.
            var id = service.SendEMustahsilCancelDocument($"{eMust.UUID}.zip", eMust.UUID, eMust.GIB_FATIRS_NO, eMust.XMLBYTES);
            if (id != 0)
                eMustRepository.UpdateEMustId(inckeyno, id);

            service.Logout();


            GC.Collect();

            // The status is then fetched for the new row through GetEMustahsilDocumentStatus,
            // which gets and logs out its own service.
            GetEMustahsilDocumentStatus(inckeyno);
        }


        public string GetExportAppResponseXml(string invoiceUuid, out string errMessage)
        {
            return EnvelopeHelper.Instance.GetExportAppResponseXml(invoiceUuid, out errMessage);
        }

        private void StartDownloadReceivedEnvelopes(int inckeyno)
        {
            // The flag stops a second download from starting while one runs. It is reset only by
            // the continuation, which ContinueWith runs whether the task succeeds or fails.
            if (_downloadStarted) return;
            _downloadStarted = true;


            Task.Factory.StartNew(() => ChooseDownloadDocuments(inckeyno, envelopeParams), CancellationToken.None,
                TaskCreationOptions.None, TaskScheduler.Default).ContinueWith(DownloadReceivedDocumentsCompleted);


        }
        private void ChooseDownloadDocuments(int inckeyno, List<EnvelopeParams> envelopes)
        {
            // -1 means process every queued envelope's Inckeyno; any other value processes only
            // that one.
            if (inckeyno == -1)
            {
                foreach (var envelope in envelopes)
                    DownloadReceivedDocuments(envelope.Inckeyno);
            }
            else
            {
                DownloadReceivedDocuments(inckeyno);
            }
        }
        /// <summary>
        /// The given key only selects a branch (SUBE_KODU). Every not-yet-downloaded envelope of
        /// that branch is written as a zip under
        /// &lt;path&gt;\EFatura\&lt;company&gt;_&lt;year&gt;_&lt;entity&gt;\Gelen\&lt;yyyyMMdd&gt;
        /// and marked as downloaded.
        /// </summary>
        private void DownloadReceivedDocuments(int inckeyno)
        {
            var failedEnvelopeId = string.Empty;
            try
            {
                EFatZarfRepository efatZarfRepository = new EFatZarfRepository();
                var missedEnvelope = EFaturaRepository.GetEnvelopeWithInckeyNo(inckeyno);
                if (missedEnvelope == null) return;

                var envelopePath = efatZarfRepository.GetEnvelopePath(missedEnvelope.SUBE_KODU, out var envelopeSet);
                // When envelopeSet is false, no path is configured for the branch and the method
                // stops. An empty configured path falls back to _programDirectory, and if that is
                // empty too, nothing is written.
                if (!envelopeSet) return;

                var notDownloadedEnvelopes = efatZarfRepository.GetNotDownloadedEnvelopes(missedEnvelope.SUBE_KODU);

                if (notDownloadedEnvelopes == null || !notDownloadedEnvelopes.Any()) return;

                if (string.IsNullOrEmpty(envelopePath))
                    envelopePath = _programDirectory;

                if (string.IsNullOrEmpty(envelopePath))
                    return;

                try
                {
                    // A path such as "Z:\Docs" that starts with a drive letter is mapped to its
                    // network share through HKCU\Network\<letter>\RemotePath. With RemotePath R,
                    // it becomes R\Docs. A bare "Z:" fails the length test, and any registry error
                    // is swallowed, leaving the path unchanged.
                    if (envelopePath.Length > 2 && envelopePath[1] == ':')
                    {
                        var driverLetter = envelopePath[0];
                        if ((driverLetter >= 'a' && driverLetter <= 'z') || (driverLetter >= 'A' && driverLetter <= 'Z'))
                        {
                            using (var subKeys = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Network"))
                            if (subKeys != null)
                            {
                                var propertyNames = subKeys.GetSubKeyNames();
                                foreach (var name in propertyNames)
                                {
                                    using (var key = subKeys.OpenSubKey(name))
                                    if (key != null && driverLetter.ToString().Equals(name, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        var remotePath = key.GetValue("RemotePath", string.Empty);
                                        envelopePath = envelopePath.Replace(driverLetter + ":", remotePath.ToString());
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // ignored
                }

                var programDirectory = Path.Combine(envelopePath, "EFatura");
                if (!Directory.Exists(programDirectory))
                    Directory.CreateDirectory(programDirectory);
                // The year comes from the current clock, so downloads start a new folder each
                // calendar year.
                programDirectory = Path.Combine(programDirectory,
                    $"{_company}_{DateTime.Now.Year}_{_entityId}");
                if (!Directory.Exists(programDirectory))
                    Directory.CreateDirectory(programDirectory);
                programDirectory = Path.Combine(programDirectory, "Gelen");
                if (!Directory.Exists(programDirectory)) Directory.CreateDirectory(programDirectory);


                foreach (var envelope in notDownloadedEnvelopes)
                {
                    // Records the envelope being processed so that the log line in the outer catch
                    // can name it.
                    failedEnvelopeId = envelope.ZARFID;
                    // The day folder comes from KAYITTARIHI as yyyyMMdd. A null KAYITTARIHI throws
                    // from .Value, and the outer catch then stops the rest of the loop.
                    var zarfPath = Path.Combine(programDirectory,
                        $@"{envelope.KAYITTARIHI.Value.Year}{envelope.KAYITTARIHI.Value.Month.ToString().PadLeft(2, '0')}{envelope.KAYITTARIHI.Value.Day.ToString().PadLeft(2, '0')}");
                    if (!Directory.Exists(zarfPath)) Directory.CreateDirectory(zarfPath);


                    var file = efatZarfRepository.GetEnvelopeXml(envelope.INCKEYNO);
                    var filePath = Path.Combine(zarfPath, $"{envelope.ZARFID}.zip");
                    // An existing zip is overwritten. An IOException skips only this envelope and
                    // leaves it unmarked; any other exception ends the whole loop through the
                    // outer catch.
                    try
                    {
                        if (File.Exists(filePath))
                            File.Delete(filePath);
                        ZipOperations.ZipContent(file.ConvertXmlBytesToXmlVeri(),
                            filePath);
                        efatZarfRepository.UpdateAsDownloaded(envelope.INCKEYNO);
                    }
                    catch (IOException)
                    {
                        // ignored
                    }

                }
            }
            catch (Exception exception)
            {
                // The log line holds the last envelope id reached, the Windows domain and user,
                // and the exception text. The exception is not rethrown, so the background task
                // still completes normally.
                EFaturaRepository.InsertLog($"{failedEnvelopeId} {Environment.UserDomainName}\\{Environment.UserName} Error on DownloadReceivedDocuments:{exception}");
            }
        }
        private void DownloadReceivedDocumentsCompleted(Task task)
        {
            // Resetting the flag lets the next StartDownloadReceivedEnvelopes call start a new
            // download.
            _downloadStarted = false;
        }
    }
}
