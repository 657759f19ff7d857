using System;
using System.Collections.Generic;
using System.Xml;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1.Kisa;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.Iana;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Asn1.Misc;
using Org.BouncyCastle.Asn1.Ntt;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Asn1.Rosstandart;
using Org.BouncyCastle.Asn1;

namespace SignatureVerifier
{
    /// <summary>
    /// Clase que identifica un Metodo de Firma.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SignatureMethod
    {
        /// <summary>
        /// Estado de la comprobación del algoritmo de canonificacion.
        /// </summary>
        public enum canonDevelop { CHANGED, OK };
        /// <summary>
        /// Algoritmo de firma.
        /// </summary>
        public DerObjectIdentifier algorithm;
        /// <summary>
        /// Algoritmo del digest.
        /// </summary>
        public DerObjectIdentifier digest;
        /// <summary>
        /// Sinonimos de los algoritmos de firma.
        /// </summary>
        private Dictionary<string, DerObjectIdentifier> SigAsoc = new Dictionary<string, DerObjectIdentifier>() { 
            { "http://www.w3.org/2000/09/xmldsig#rsa-sha1", OiwObjectIdentifiers.Sha1WithRsa },
            {"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", PkcsObjectIdentifiers.Sha256WithRsaEncryption},
            {"http://www.w3.org/2001/04/xmldsig-more#rsa-sha384", PkcsObjectIdentifiers.Sha384WithRsaEncryption},
            {"http://www.w3.org/2001/04/xmldsig-more#rsa-sha512", PkcsObjectIdentifiers.Sha512WithRsaEncryption}
         };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="algMethod">Algoritmo de firma.</param>
        public SignatureMethod(string algMethod)
        {
            if (SigAsoc.ContainsKey(algMethod))
            {
                algorithm = SigAsoc[algMethod];
                string c = SignerUtilities.GetEncodingName(algorithm).ToUpperInvariant().Split(new[] { "WITH" }, System.StringSplitOptions.None)[0];
                digest = DigestUtilities.GetObjectIdentifier(c);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="algMethod">Algoritmo de firma.</param>
        public SignatureMethod(XmlNode algMethod) : this(getAlgorithm(algMethod)) { ;}

        /// <summary>
        /// Obtener el atributo de un nodo canonico.
        /// </summary>
        /// <param name="canonMethod">Nodo canonico.</param>
        /// <returns>Valor del atributo.</returns>
        private static string getAlgorithm(XmlNode canonMethod)
        {
            foreach (XmlNode attr in canonMethod.Attributes)
            {
                if (attr.LocalName != "Algorithm" || (attr.Prefix != canonMethod.Prefix && attr.Prefix != "") || attr.NodeType != XmlNodeType.Attribute)
                    continue;
                return attr.InnerText;
            }
            return "";
        }

        /// <summary>
        /// Obtener el identificador del algoritmo de firma.
        /// </summary>
        /// <returns>Algoritmo de firma.</returns>
        public DerObjectIdentifier getHashAlgorithm()
        {
            return algorithm;
        }
    }
}
