/*
 * Validates an XML string against one XSD schema and throws a single exception listing every
 * validation message left after filtering. Validate resets its state, writes the XML to a temp
 * file registered with EDocFileHelper, and reads it to the end so the handler sees every event.
 */
using System;
using System.IO;
using System.Xml;
using EFatura.Utility;
using Dorlevel.EFatura.DataObjects.Utility;

namespace Dorlevel.EFatura.Utility
{

    /// <summary>
    /// XMLValidator
    /// </summary>
    public class XMLValidator
    {
        #region [ Private Fields ]

        /// <summary>
        /// Reset at the start of each Validate call and filled by ValidationHandler.
        /// </summary>
        private string ErrorMessage = "";
        private int ErrorsCount;
        private bool _sealUsage = true;
        private bool _test = true;

        /// <summary>
        /// An error or warning
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ValidationHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            // When sealUsage is false, messages mentioning UBLExtensions, ExtensionContent or the
            // XML-DSig namespace are not counted.
            if (!_sealUsage)
            {
                if (args.Message.IndexOf("UBLExtensions", StringComparison.InvariantCultureIgnoreCase) > -1 ||
                    args.Message.IndexOf("ExtensionContent", StringComparison.InvariantCultureIgnoreCase) > -1 ||
                    args.Message.IndexOf("http://www.w3.org/2000/09/xmldsig", StringComparison.InvariantCultureIgnoreCase) > -1)
                    return;
            }
            // In test mode a message reporting 'TRY' as invalid is dropped; the match is on
            // message text, so it depends on the runtime's wording.
            if (_test && args.Message.IndexOf("The value 'TRY' is invalid", StringComparison.InvariantCultureIgnoreCase) > -1)
                return;

            ErrorMessage = ErrorMessage + args.Message + "\r\n";
            ErrorsCount++;
        }

        #endregion [ Private Fields ]

        #region [ Public Methods ]

        public void Validate(string strXMLDoc, string xsdPath, bool sealUsage, bool test)
        {
            _sealUsage = sealUsage;
            _test = test;
            ErrorMessage = "";
            ErrorsCount = 0;

            using var xsd = XmlReader.Create(xsdPath);

            var settings = new XmlReaderSettings();

            settings.ValidationEventHandler += ValidationHandler;

            // A null target namespace makes the schema's own targetNamespace be used.
            settings.Schemas.Add(null, xsd);

            settings.ValidationType = ValidationType.Schema;

            var tempFilePath = EnvelopeHelper.Instance.GetTempFileName();
            System.IO.File.WriteAllText(tempFilePath, strXMLDoc, System.Text.Encoding.UTF8);
            EDocFileHelper.Instance.AddTempFile(tempFilePath);
            GC.Collect();
            using (var fileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
            {
                using (var reader = XmlReader.Create(fileStream, settings))
                {
                    // Validation events fire only as nodes are read, so the whole document must be
                    // consumed.
                    while (reader.Read())
                        // do nothing
                        ;
                }
            }
            if (ErrorsCount > 0)
                throw new Exception(ErrorMessage);
        }

        #endregion [ Public Methods ]
    }
}
