/*
 * Builds, sends and records a system-envelope application response for an incoming envelope, and
 * saves parsed invoice and despatch rows to their repositories. The public method and the callback
 * follow the same path. CreateEnvelope wraps the output of PrepareApplicationResponse, and the
 * facade serializes it. The XML goes to a temp file named after the response's InstanceIdentifier,
 * which is zipped, sent and then deleted. A non-empty hash sets the incoming envelope's response
 * state to 1, while the response envelope is stored through InsertEnvelope whatever the send
 * result. The Mas/Kalem methods add one row per collected item and save once per repository,
 * returning an empty string or the logged error text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Dorlevel.EFatura;
using Dorlevel.EFatura.DataObjects;
using Dorlevel.EFatura.DataObjects.Repository;
using Dorlevel.EFatura.Enums;
using Dorlevel.EFatura.MainDoc;
using EFatura.EFaturaWebService;
using EFatura.Enums;

namespace EFatura.Utility
{
    public partial class EnvelopeHelper
    {
        /// <summary>
        /// An empty documentReturnType is returned when CreateEnvelope yields null. Exceptions from
        /// later steps are not caught here, so they propagate and the File.Delete calls are not
        /// reached.
        /// </summary>
        public documentReturnType CreateAndSendApplicationResponse(InsertEnvelopeRequest request)
        {
            EFaturaFacade eFaturaFacade = new EFaturaFacade(_test);
            // PrepareApplicationResponse is evaluated as an argument, so it runs before
            // CreateEnvelope, which receives the incoming StandardBusinessDocument as the second
            // input.
            Dorlevel.EFatura.Envelope.StandardBusinessDocument responseEnvelope = CreateEnvelope(EnvelopeType.etSystemEnvelope, request.StandardBusinessDocument, PrepareApplicationResponse(request));
            if (responseEnvelope == null)
            {
                return new documentReturnType();
            }
            eFaturaFacade.Obj = responseEnvelope;
            var xmlStringResponse = eFaturaFacade.SerializeObject();
            // Both paths use the response InstanceIdentifier, so an identifier ABC gives ABC.xml
            // and ABC.zip in the temp folder. A second response with the same identifier writes
            // over the same files.
            string fileNameResponse = Path.Combine(Path.GetTempPath(), responseEnvelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".xml");
            string fileNameResponseZip = Path.Combine(Path.GetTempPath(), responseEnvelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".zip");
            // UTF8Encoding(false) writes no byte-order mark. PreserveWhitespace keeps the
            // serialized string's whitespace when it is saved.
            using (XmlTextWriter tr = new XmlTextWriter(fileNameResponse, new UTF8Encoding(false)))
            {
                XmlDocument xmldocResponse = new XmlDocument { PreserveWhitespace = true };
                xmldocResponse.LoadXml(xmlStringResponse);
                xmldocResponse.Save(tr);
            }
            // Zipping comes after the using block, so the writer has been disposed and the XML
            // file is complete before it is read.
            eFaturaFacade.ZipFile(fileNameResponse, fileNameResponseZip);
            InsertLog(string.Format("{0} Trying to send response from {1}",request.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, fileNameResponseZip));

            // SendDocument is given the zip path and an empty second argument. The result's msg is
            // logged and its hash is checked below.
            var returnResponse = eFaturaFacade.SendDocument(fileNameResponseZip, "");
            InsertLog(string.Format("{0} send response result:{1}", request.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, returnResponse.msg));
            File.Delete(fileNameResponse);
            File.Delete(fileNameResponseZip);

            // The state update is keyed by the incoming envelope's identifier and the request's
            // BranchCode, not by the response envelope.
            if (!string.IsNullOrEmpty(returnResponse.hash))
            {
                EFaturaRepository.UpdateEnvelopeResponseState(request.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, 1, request.BranchCode);
            }

            // The response is recorded with its serialized XML, IoType 1, a successful state code
            // and no XSLT bytes, even when no hash came back.
            InsertEnvelope(new InsertEnvelopeRequest { StandardBusinessDocument = responseEnvelope, XmlString = xmlStringResponse, StateCode = StateCodeType.stSuccessful, IoType = 1, XsltBytes = null },request.BranchCode);

            return returnResponse;
        }

        /// <summary>
        /// The object must be a CallBackObj, because the cast sits outside the try. The test flag
        /// comes from cbObj.Test rather than _test, and the branch code comes from the parameter. A
        /// null envelope returns silently. Any exception inside the try is logged with the incoming
        /// identifier and then swallowed.
        /// </summary>
        private void CreateAndSendApplicationResponseCallBack(object o,short branchCode)
        {
            CallBackObj cbObj = (CallBackObj)o;
            try
            {
                EFaturaFacade eFaturaFacade = new EFaturaFacade(cbObj.Test);
                Dorlevel.EFatura.Envelope.StandardBusinessDocument responseEnvelope = CreateEnvelope(EnvelopeType.etSystemEnvelope, cbObj.InsertEnvelopeRequest.StandardBusinessDocument, PrepareApplicationResponse(cbObj.InsertEnvelopeRequest));
                if (responseEnvelope == null)
                {
                    return;
                }
                eFaturaFacade.Obj = responseEnvelope;
                var xmlStringResponse = eFaturaFacade.SerializeObject();
                string fileNameResponse = Path.Combine(Path.GetTempPath(), responseEnvelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".xml");
                string fileNameResponseZip = Path.Combine(Path.GetTempPath(), responseEnvelope.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier + ".zip");
                using (XmlTextWriter tr = new XmlTextWriter(fileNameResponse, new UTF8Encoding(false)))
                {
                    XmlDocument xmldocResponse = new XmlDocument { PreserveWhitespace = true };
                    xmldocResponse.LoadXml(xmlStringResponse);
                    xmldocResponse.Save(tr);
                }
                eFaturaFacade.ZipFile(fileNameResponse, fileNameResponseZip);
                InsertLog(string.Format("{0} Trying to send response from {1}", cbObj.InsertEnvelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, fileNameResponseZip));
                var returnResponse = eFaturaFacade.SendDocument(fileNameResponseZip, "");
                InsertLog(string.Format("{0} send response result:{1}", cbObj.InsertEnvelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, returnResponse.msg));
                File.Delete(fileNameResponse);
                File.Delete(fileNameResponseZip);

                if (!string.IsNullOrEmpty(returnResponse.hash))
                {
                    EFaturaRepository.UpdateEnvelopeResponseState(cbObj.InsertEnvelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, 1, branchCode);
                }
                InsertEnvelope(new InsertEnvelopeRequest { StandardBusinessDocument = responseEnvelope, XmlString = xmlStringResponse, StateCode = StateCodeType.stSuccessful, IoType = 1, XsltBytes = null }, branchCode);
            }
            catch (Exception exception)
            {
                InsertLog(string.Format("{0} error on sending response for envelope:{1}", cbObj.InsertEnvelopeRequest.StandardBusinessDocument.StandardBusinessDocumentHeader.DocumentIdentification.InstanceIdentifier, exception));
            }
        }

        /// <summary>
        /// InvoiceItems is read without a null check, while DespatchItems may be null. A failure is
        /// logged with the ZARFID and returned, and an empty string means both saves succeeded.
        /// </summary>
        private string CreateMasAndKalem(InsertEnvelopeResult envelopeResult)
        {
            try
            {
                if (envelopeResult.InvoiceItems.Count > 0)
                {
                    var repository = new EFatMasRepository();
                    // Each entry pairs a parsed InvoiceType with its TBLEFATURA row. ParseEFatMas
                    // also takes the envelope's IoType.
                    foreach (KeyValuePair<InvoiceType, TBLEFATURA> invoiceItem in envelopeResult.InvoiceItems)
                    {
                        var fatMas = ParseEFatMas(invoiceItem.Key, invoiceItem.Value, envelopeResult.IoType);
                        repository.AddEFatMas(fatMas);
                    }
                    // Save runs once after every invoice row is added. If the despatch part later
                    // fails, the invoice rows saved here stay saved.
                    repository.Save();
                }

                if (envelopeResult.DespatchItems != null && envelopeResult.DespatchItems.Count > 0)
                {
                    var repository = new EIrsMasRepository();
                    foreach (KeyValuePair<DespatchAdviceType, TBLEFATURA> despatchItem in envelopeResult.DespatchItems)
                    {
                        var irsMas = ParseEIrsMasForDespatch(despatchItem.Key, despatchItem.Value, envelopeResult.IoType);
                        repository.AddEIrsMas(irsMas);
                    }
                    repository.Save();
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                string message = string.Format("{0} error on saving EFATMAS and EFATKALEM:{1}", envelopeResult.Zarf.ZARFID, ex);
                InsertLog(message);
                return message;
            }
        }

        /// <summary>
        /// The despatch-only variant has no null or count check. A null DespatchItems throws, and
        /// that exception is caught and returned as the message. An empty collection still reaches
        /// Save. The error text names EFATMAS and EFATKALEM, as in the invoice method.
        /// </summary>
        private string CreateMasAndKalemForDespatch(InsertEnvelopeResult envelopeResult)
        {
            try
            {
                var repository = new EIrsMasRepository();
                foreach (KeyValuePair<DespatchAdviceType, TBLEFATURA> despatchItem in envelopeResult.DespatchItems)
                {
                    var irsMas = ParseEIrsMasForDespatch(despatchItem.Key, despatchItem.Value, envelopeResult.IoType);
                    repository.AddEIrsMas(irsMas);
                }
                repository.Save();
                return string.Empty;
            }
            catch (Exception ex)
            {
                string message = string.Format("{0} error on saving EFATMAS and EFATKALEM:{1}", envelopeResult.Zarf.ZARFID, ex);
                InsertLog(message);
                return message;
            }
        }
    }
}
