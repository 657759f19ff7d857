/*
 * Routes incoming e-document envelopes into storage through one shared EnvelopeHelper whose
 * settings are held in static fields set by Configure, so Configure should run before either
 * processing method. ProcessDocument stores a request that is already parsed, may build the
 * follow-up records and mail a notice for a rejected invoice, then queues a delayed application
 * response on a background task. ProcessDocumentWithoutResponse parses the raw binary itself,
 * picks the branch from the invoice's customer identifiers and stores it without sending any
 * response. Both methods capture BaseRepository's connection string and schema first and pass them
 * back to RevertConnectionString in finally.
 */
using EFatura.EFaturaWebService;
using EFatura.Enums;
using Dorlevel.EFatura.Common;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.Envelope;
using Dorlevel.EFatura.MainDoc;
using Dorlevel.EFatura.Utility;
using NReco.PdfGenerator;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EFatura.Utility
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class EnvelopeHelper
    {
        /// <summary>
        /// Created once when the type initialises; the private constructor leaves Instance as the
        /// only way to reach it.
        /// </summary>
        private static readonly EnvelopeHelper _instance = new EnvelopeHelper();
        private static bool _test;
        private static bool _validateSignature;
        private static EmailParams _emailParams;
        private static int _entityId;
        private static string _ozelDonemAy;
        private static int _sirketYili;
        private static int _devirsizSirketYili;
        private EnvelopeHelper()
        {

        }
        public static EnvelopeHelper Instance
        {
            get { return _instance; }
        }
        public static int entityId { get { return _entityId; } set { _entityId = value; } }
        /// <summary>
        /// Overwrites all shared settings at once, so any argument left out falls back to its
        /// default rather than keeping an earlier value; _devirsizSirketYili is always reset to -1.
        /// </summary>
        public static void Configure(bool test, string ozelDonemAy = null, bool validateSignature = false, EmailParams emailParams = null, int sirketYili = 0)
        {
            _test = test;
            _validateSignature = validateSignature;
            _emailParams = emailParams;
            _ozelDonemAy = ozelDonemAy;
            _sirketYili = sirketYili;
            _devirsizSirketYili = -1;
        }

        public void InsertLog(string message)
        {
            EFaturaRepository.InsertLog(new TBLEFATURALOG
            {
                INFOLOG = message,
                TARIH = DateTime.Now
            });
        }

        /// <summary>
        /// Returns the stored envelope's ACIKLAMA text or an empty string; on any exception it logs
        /// and returns the error text instead of throwing.
        /// </summary>
        public string ProcessDocument(InsertEnvelopeRequest request, string fileName, short branchCode, string oldData)
        {
            string conStr = BaseRepository.ConnectionString;
            string defaultSchema = BaseRepository.Schema;
            try
            {
                // Runs before the state code is forced to success, which discards any state the
                // request already held.
                CheckEnvelopeForOldSchema(request, oldData, branchCode);

                request.StateCode = StateCodeType.stEnvelopeHandledSuccessfully;
                request.IoType = 2;
                var result = InsertEnvelope(request, branchCode);

                result.IoType = "2";
                // Test mode and envelopes stored with a schematron or system error state get no
                // follow-up records; despatch advices use their own builder.
                if (!_test && result.Zarf.DURUM != (short)StateCodeType.stSchematronError && result.Zarf.DURUM != (short)StateCodeType.stSystemError)
                {
                    if (request.PackageElements.First().GetElementType() == ElementType.etDespatchAdvice)
                        CreateMasAndKalemForDespatch(result);
                    else
                        CreateMasAndKalem(result);
                }

                // Rejection mail goes out only for application responses to TICARIFATURA or
                // IHRACAT profiles whose response code is anything other than KABUL, and only when
                // email settings are assigned.
                if (result.Zarf.DURUM != (short)StateCodeType.stSchematronError && result.Zarf.DURUM != (short)StateCodeType.stSystemError && _emailParams != null &&
                    _emailParams.IsAssigned && request.PackageElements != null && request.PackageElements.Count > 0
                    && request.PackageElements.First().GetElementType() == ElementType.etApplicationResponse)
                {
                    var response = (ApplicationResponseType)request.PackageElements[0];
                    var referenceNo = response.GetReferenceId();
                    if (response.ProfileID != null && !string.IsNullOrEmpty(response.ProfileID.Value))
                    {
                        if (response.ProfileID.Value.Equals("TICARIFATURA", StringComparison.InvariantCultureIgnoreCase) || response.ProfileID.Value.Equals("IHRACAT", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var responseDesc = response.GetResponseDesc();
                            if (!response.GetResponseCode().Equals("KABUL", StringComparison.InvariantCultureIgnoreCase))
                            {
                                SendEmailForDeniedInvoices(referenceNo, branchCode, responseDesc);
                            }
                        }
                    }
                }
                // System envelopes get no application response; every other type is answered on a
                // background task that captures request and result, so it runs after this method
                // has returned and its finally block has run.
                if (request.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.Type != EnvelopeType.etSystemEnvelope)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // The response is sent four seconds after the task starts, not right away.
                        Thread.Sleep(4000);
                        short code = result.Zarf.DURUM;
                        // Converts the stored DURUM number back into a StateCodeType so the
                        // response carries the stored state and description rather than the forced
                        // success value.
                        Enum.TryParse(code.ToString(), out StateCodeType stateCode);
                        request.StateCode = stateCode;
                        request.StateDesc = result.Zarf.ACIKLAMA;
                        CreateAndSendApplicationResponseCallBack(new CallBackObj
                        {
                            InsertEnvelopeRequest = request,
                            Test = _test
                        }, branchCode);
                        // The request is cleared only after the callback has used it, which is why
                        // it happens inside the task.
                        request.Clear();
                        GC.Collect();
                    });
                }
                return string.IsNullOrEmpty(result.Zarf.ACIKLAMA) ? string.Empty : result.Zarf.ACIKLAMA;
            }

            catch (Exception ex)
            {
                InsertLog(string.Format("{0} dosyasında hata olustu:{1}", fileName, ex));
                return string.Format("{0} dosyasında hata olustu:{1}", fileName, ex);
            }
            finally
            {
                RevertConnectionString(conStr, defaultSchema);
            }
        }

        /// <summary>
        /// Unlike ProcessDocument, this rethrows after logging and returns an empty string on
        /// success, so callers learn of failure only through the exception.
        /// </summary>
        public string ProcessDocumentWithoutResponse(documentType documentRequest, short branchCode, string oldData, DateTime currentDate, StateCodeType stateCode = StateCodeType.stEnvelopeHandledSuccessfully, byte ioType = 2)
        {
            string conStr = BaseRepository.ConnectionString;
            string defaultSchema = BaseRepository.Schema;
            try
            {
                var requestEnvelope = GetInsertEnvelopeRequest(documentRequest.binaryData.Value);
                var newEnvelope = (StandardBusinessDocument)Serialization.DeSerializeObject(requestEnvelope.XmlString, typeof(StandardBusinessDocument));

                // -99 marks "no branch found"; any value still equal to it at InsertEnvelope means
                // the caller's branchCode is used.
                short branch = -99;
                try
                {
                    var itemList = newEnvelope.Package.ParseElements();
                    // A package with no elements is ignored without storing anything or raising an
                    // error.
                    if(itemList.Count == 0)
                        return string.Empty;
                    CheckEnvelopeForOldSchema(requestEnvelope, oldData, branchCode);

                    if (itemList[0].GetType() == typeof(InvoiceType))
                    {
                        var invoice = (InvoiceType)itemList[0];
                        // A missing invoice ID is reported through the return value and nothing is
                        // stored.
                        if (invoice == null || invoice.ID == null || invoice.ID.Value == null)
                            return "INVOICE ID NULL(GIB TEST ZARFI)";
                        if (invoice.AccountingCustomerParty != null && invoice.AccountingCustomerParty.Party != null && invoice.AccountingCustomerParty.Party.PartyIdentification != null && invoice.AccountingCustomerParty.Party.PartyIdentification.Any())
                        {
                            // Only identifiers whose scheme is SUBENO, in any letter case, are
                            // taken as branch numbers; the first match wins.
                            var buisnessListById = invoice.AccountingCustomerParty.Party.PartyIdentification
                                .Where(t => t.ID.schemeID.Equals("SUBENO", StringComparison.InvariantCultureIgnoreCase));
                            if (buisnessListById.Any())
                            {
                                // For example, "12" gives branch 12, kept if EFaturaRepository
                                // knows it and replaced by branchCode if not; "AB" fails to parse
                                // and leaves -99.
                                branch = short.TryParse(buisnessListById.First().ID.Value, out branch) ? branch : (short)-99;
                                if (branch != -99)
                                    branch = EFaturaRepository.BranchExists(branch) ? branch : branchCode;
                            }
                        }
                    }
                }
                catch
                {
                    throw;
                }

                // The parsed document and the caller's state, IO type and date are set on the
                // request only after branch resolution, just before it is stored.
                requestEnvelope.StandardBusinessDocument = newEnvelope;
                requestEnvelope.StateCode = stateCode;
                requestEnvelope.IoType = ioType;
                requestEnvelope.CurrentDate = currentDate;
                var result = InsertEnvelope(requestEnvelope, branch != -99 ? branch : branchCode);
                result.IoType = ioType.ToString();
                // Master and line records are always built here regardless of test mode, and
                // despatch advices go through the same builder as invoices.
                CreateMasAndKalem(result);

                return string.Empty;
            }

            catch (Exception ex)
            {
                InsertLog(string.Format("{0} dosyasında hata olustu:{1}", documentRequest.fileName, ex));
                throw ex;
            }
            finally
            {
                RevertConnectionString(conStr, defaultSchema);
            }
        }
    }
}
