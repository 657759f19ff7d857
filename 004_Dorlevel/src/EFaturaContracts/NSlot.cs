/*
 * Models one PKCS#11 slot and collects the signing objects found on its token through a
 * Pkcs.Session. Each FindSignatureObjects overload fills SignerCertificates, SignerPrivateKeys and
 * SignerPublicKeys by calling the matching Find methods in a fixed order: certificates, then
 * private keys, then public keys. The session-only Find methods search the token with an attribute
 * template and read values back for every match. The handle-taking overloads read attributes
 * straight from one known object handle. Each Find call assigns a new list, so results from an
 * earlier call are discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using EFaturaContracts.Native;
using EFaturaContracts.Pkcs;

namespace EFaturaContracts
{
    [Serializable]
    [ComVisible(false)]
    public class NSlot
    {
        public int SlotId { get; set; }
        public string SlotDescription { get; set; }

        /// <summary>
        /// Joins description and id with a hyphen, so a description of "Reader A" with SlotId 3
        /// gives "Reader A-3".
        /// </summary>
        public string DisplayValue => $"{SlotDescription}-{SlotId}";

        public NToken Token { get; set; }

        public List<NCertificate> SignerCertificates { get; set; }
        public List<NPrivateKey> SignerPrivateKeys { get; set; }
        public List<NPublicKey> SignerPublicKeys { get; set; }

        /// <summary>
        /// Discovers objects by template search rather than by stored handles, so any of the three
        /// lists can end up empty when nothing on the token passes the filters.
        /// </summary>
        public void FindSignatureObjects(Pkcs.Session session)
        {
            FindCertificates(session);
            FindPrivateKeys(session);
            FindPublicKeys(session);
        }

        /// <summary>
        /// Reads the three objects whose handles are stored in registryInfo, so each list holds at
        /// most one entry afterwards; a null registryInfo throws before any list is touched.
        /// </summary>
        public void FindSignatureObjects(Pkcs.Session session, NEFaturaRegistryInfo registryInfo)
        {
            FindCertificates(session, registryInfo.CertificateHandle);
            FindPrivateKeys(session, registryInfo.PrivateKeyHandle);
            FindPublicKeys(session, registryInfo.PublicKeyHandle);
        }

        /// <summary>
        /// Same as the registry overload, but takes the three handles from the signature settings.
        /// </summary>
        public void FindSignatureObjects(Pkcs.Session session, NSignatureSettings settings)
        {
            FindCertificates(session, settings.CertificateHandle);
            FindPrivateKeys(session, settings.PrivateKeyHandle);
            FindPublicKeys(session, settings.PublicKeyHandle);
        }

        /// <summary>
        /// Matches every object whose certificate type is X.509, then reads its value and label. It
        /// keeps only certificates that carry a key usage extension allowing DigitalSignature and
        /// that are inside their validity period at the moment of the call.
        /// </summary>
        public void FindCertificates(Pkcs.Session session)
        {
            SignerCertificates = new List<NCertificate>();
            var certTemplate = new List<Pkcs.ObjectAttribute>
            {
                new Pkcs.ObjectAttribute(CKA.CKA_CERTIFICATE_TYPE, (uint) CKC.CKC_X_509)
            };
            var certObjs = session.FindAllObjects(certTemplate);

            foreach (var certObj in certObjs)
            {
                // Wraps the found object's id in a fresh handle so its attributes can be read.
                var certAttributesId = new Pkcs.ObjectHandle(certObj.ObjectId);

                List<CKA> certAttributes = new List<CKA>
                {
                    CKA.CKA_VALUE,
                    CKA.CKA_LABEL
                };

                // The returned entries follow the order of certAttributes: index 0 is the DER
                // value and index 1 is the label.
                var result = session.GetAttributeValue(certAttributesId, certAttributes);

                if (result != null)
                {
                    // NUL characters are trimmed from both ends of the label. The certificate
                    // object is built from the raw value bytes.
                    NCertificate item = new NCertificate
                    {
                        HandleId = (int)certObj.ObjectId,
                        Label = result[1].GetValueAsString().Trim("\0".ToCharArray()),
                        SignerCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(result[0].GetValueAsByteArray())
                    };

                    // Certificates without any key usage extension are skipped entirely.
                    var keyUsageExtensions = item.SignerCertificate.Extensions.OfType<System.Security.Cryptography.X509Certificates.X509KeyUsageExtension>().ToArray();
                    if (keyUsageExtensions.Any())
                    {
                        var now = item.SignerCertificate.NotBefore;
                        var notAfter = item.SignerCertificate.NotAfter;
                        var date = DateTime.Now;

                        // Only the first key usage extension is examined, even if more are
                        // present.
                        if (keyUsageExtensions.First().KeyUsages.HasFlag(System.Security.Cryptography.X509Certificates.X509KeyUsageFlags.DigitalSignature))
                        {
                            // Both comparisons are strict and use local time on both sides. A
                            // certificate whose NotBefore tick equals the current tick is
                            // therefore excluded.
                            if (date.Ticks > now.Ticks && date.Ticks < notAfter.Ticks)
                            {
                                SignerCertificates.Add(item);
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// All three template attributes must match: an RSA key, of private key class, with signing
        /// allowed. Every match is added with no further filtering.
        /// </summary>
        public void FindPrivateKeys(Pkcs.Session session)
        {
            SignerPrivateKeys = new List<NPrivateKey>();
            var privateKeyTemplate = new List<Pkcs.ObjectAttribute>
            {
                new Pkcs.ObjectAttribute (CKA.CKA_KEY_TYPE, (uint) CKK.CKK_RSA),
                new Pkcs.ObjectAttribute (CKA.CKA_CLASS, (uint) CKO.CKO_PRIVATE_KEY),
                new Pkcs.ObjectAttribute (CKA.CKA_SIGN, true)
            };

            var privateKeyObjects = session.FindAllObjects(privateKeyTemplate);

            foreach (var privateKeyObj in privateKeyObjects)
            {
                var privateKeyAttributesId = new Pkcs.ObjectHandle(privateKeyObj.ObjectId);
                List<CKA> privateKeyAttributes = new List<CKA>
                {
                    CKA.CKA_MODULUS,
                    CKA.CKA_PUBLIC_EXPONENT,
                    CKA.CKA_LABEL
                };

                // Entries follow privateKeyAttributes: [0] modulus, [1] public exponent, [2]
                // label.
                var result = session.GetAttributeValue(privateKeyAttributesId, privateKeyAttributes);

                if (result != null)
                {
                    // Only the public modulus and exponent are copied into RSAParameters; no
                    // private components are read from the token.
                    NPrivateKey item = new NPrivateKey
                    {
                        HandleId = (int)privateKeyObj.ObjectId,
                        Label = result[2].GetValueAsString().Trim("\0".ToCharArray()),
                        RsaParameters = new System.Security.Cryptography.RSAParameters
                        {
                            Modulus = result[0].GetValueAsByteArray(),
                            Exponent = result[1].GetValueAsByteArray()
                        }
                    };

                    SignerPrivateKeys.Add(item);
                }
            }
        }
        /// <summary>
        /// Mirrors FindPrivateKeys, but matches RSA objects of public key class that allow
        /// verification.
        /// </summary>
        public void FindPublicKeys(EFaturaContracts.Pkcs.Session session)
        {
            SignerPublicKeys = new List<NPublicKey>();

            var PublicKeyTemplate = new List<Pkcs.ObjectAttribute>
            {
                new Pkcs.ObjectAttribute (CKA.CKA_KEY_TYPE, (uint) CKK.CKK_RSA),
                new Pkcs.ObjectAttribute (CKA.CKA_CLASS, (uint) CKO.CKO_PUBLIC_KEY),
                new Pkcs.ObjectAttribute (CKA.CKA_VERIFY, true)
            };

            var PublicKeyObjects = session.FindAllObjects(PublicKeyTemplate);

            foreach (var PublicKeyObj in PublicKeyObjects)
            {
                var PublicKeyAttributesId = new Pkcs.ObjectHandle(PublicKeyObj.ObjectId);
                List<CKA> PublicKeyAttributes = new List<CKA>
                {
                    CKA.CKA_MODULUS,
                    CKA.CKA_PUBLIC_EXPONENT,
                    CKA.CKA_LABEL
                };

                var result = session.GetAttributeValue(PublicKeyAttributesId, PublicKeyAttributes);

                if (result != null)
                {
                    NPublicKey item = new NPublicKey
                    {
                        HandleId = (int)PublicKeyObj.ObjectId,
                        Label = result[2].GetValueAsString().Trim("\0".ToCharArray()),
                        RsaParameters = new System.Security.Cryptography.RSAParameters
                        {
                            Modulus = result[0].GetValueAsByteArray(),
                            Exponent = result[1].GetValueAsByteArray()
                        }
                    };

                    SignerPublicKeys.Add(item);
                }
            }
        }
        /// <summary>
        /// Reads the value and label directly from the object at certHandle. Unlike the search
        /// overload, it applies no key usage or validity filtering.
        /// </summary>
        public void FindCertificates(Pkcs.Session session, int certHandle)
        {
            var certTemplate = new List<Pkcs.ObjectAttribute>
            {
                new Pkcs.ObjectAttribute((uint) CKA.CKA_VALUE, (uint) certHandle),
            };
            var certObjs = session.FindAllObjects(certTemplate);

            SignerCertificates = new List<NCertificate>();
            // Casting to uint wraps negative handles, so -1 becomes 4294967295.
            var certAttributesId = new Pkcs.ObjectHandle((uint)certHandle);

            List<CKA> certAttributes = new List<CKA>
            {
                CKA.CKA_VALUE,
                CKA.CKA_LABEL
            };
            var result = session.GetAttributeValue(certAttributesId, certAttributes);

            // Because the list was reset above, an empty attribute result leaves
            // SignerCertificates empty rather than null.
            if (result.Count == 0)
                return;

            NCertificate item = new NCertificate
            {
                HandleId = (int)certAttributesId.ObjectId,
                Label = result[1].GetValueAsString().Trim("\0".ToCharArray()),
                SignerCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(result[0].GetValueAsByteArray())
            };

            SignerCertificates.Add(item);

        }
        /// <summary>
        /// Reads modulus, exponent and label from the single object at privateHandle, in that index
        /// order. A null result leaves SignerPrivateKeys as an empty list.
        /// </summary>
        public void FindPrivateKeys(Pkcs.Session session, int privateHandle)
        {
            SignerPrivateKeys = new List<NPrivateKey>();

            var privateKeyAttributesId = new Pkcs.ObjectHandle((uint)privateHandle);
            List<CKA> privateKeyAttributes = new List<CKA>
                {
                    CKA.CKA_MODULUS,
                    CKA.CKA_PUBLIC_EXPONENT,
                    CKA.CKA_LABEL
                };

            var result = session.GetAttributeValue(privateKeyAttributesId, privateKeyAttributes);

            if (result == null)
                return;

            NPrivateKey item = new NPrivateKey
            {
                HandleId = (int)privateKeyAttributesId.ObjectId,
                Label = result[2].GetValueAsString().Trim("\0".ToCharArray()),
                RsaParameters = new System.Security.Cryptography.RSAParameters
                {
                    Modulus = result[0].GetValueAsByteArray(),
                    Exponent = result[1].GetValueAsByteArray()
                }
            };

            SignerPrivateKeys.Add(item);

        }
        /// <summary>
        /// Same as the private-key handle read, but fills SignerPublicKeys from publicHandle. A
        /// null result leaves that list empty.
        /// </summary>
        public void FindPublicKeys(EFaturaContracts.Pkcs.Session session, int publicHandle)
        {
            SignerPublicKeys = new List<NPublicKey>();

            var publicKeyAttributesId = new Pkcs.ObjectHandle((uint)publicHandle);
            List<CKA> publicKeyAttributes = new List<CKA>
                {
                    CKA.CKA_MODULUS,
                    CKA.CKA_PUBLIC_EXPONENT,
                    CKA.CKA_LABEL
                };

            var result = session.GetAttributeValue(publicKeyAttributesId, publicKeyAttributes);

            if (result == null)
                return;

            NPublicKey item = new NPublicKey
            {
                HandleId = (int)publicKeyAttributesId.ObjectId,
                Label = result[2].GetValueAsString().Trim("\0".ToCharArray()),
                RsaParameters = new System.Security.Cryptography.RSAParameters
                {
                    Modulus = result[0].GetValueAsByteArray(),
                    Exponent = result[1].GetValueAsByteArray()
                }
            };

            SignerPublicKeys.Add(item);

        }
    }
}
