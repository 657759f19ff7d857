/*
 * Static helpers for checking CMS signatures with BouncyCastle. They read attributes such as
 * message digest, signing time, signing certificate and embedded certificates out of a signer's
 * attribute tables, find the signer's certificate, and map digest and cipher names to OIDs and
 * digest engines. Most attribute readers go through getAttributes, which turns a name into an OID
 * through the nested OID table and returns null whenever anything is missing, so callers test for
 * null rather than for an empty list. Certificates are converted between the BouncyCastle and .NET
 * types by re-parsing their DER encoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.Crypto.Digests;

using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace SignatureVerifier
{
	/// <summary>
	/// Stateless helper class, hidden from COM; every member is static and shares no state, so
	/// calls can be made in any order.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class CryptoUtils
	{
    /// <summary>
    /// Byte-by-byte equality: a null on either side gives false, even when both are null, and a
    /// length mismatch is rejected before any byte is read.
    /// </summary>
    public static bool CompareArray(byte[] a, byte[] b)
    {
      if ((a == null) || ( b == null))
        return false;

      if (a.Length != b.Length)
        return false;

      for (int i = 0; i < a.Length; i++)
      {
        if (a[i] != b[i])
          return false;
      }
      return true;

    }

    /// <summary>
    /// Treats two certificates as the same when their optional unique IDs, serial number, subject
    /// and issuer names (compared in order) and public keys all agree. For each unique ID, a null
    /// on one side and a value on the other counts as a mismatch before Equals is ever called.
    /// </summary>
    public static bool compareCerts(X509Certificate cert, X509Certificate cert2)
    {
      if ((cert.SubjectUniqueID == null) != (cert2.SubjectUniqueID == null))
        return false;
        
      if (cert.SubjectUniqueID != null && !(cert.SubjectUniqueID.Equals(cert2.SubjectUniqueID)))
        return false;

      if ((cert.IssuerUniqueID == null) != (cert2.IssuerUniqueID == null))
        return false;

      if (cert.IssuerUniqueID != null && !(cert.IssuerUniqueID.Equals(cert2.IssuerUniqueID)))
        return false;

      if (!(cert.SerialNumber.Equals(cert2.SerialNumber)))
        return false;

      if (!(cert.SubjectDN.Equivalent(cert2.SubjectDN, true)))
        return false;

      if (!(cert.IssuerDN.Equivalent(cert2.IssuerDN, true)))
        return false;

      if (!cert.GetPublicKey().Equals(cert2.GetPublicKey()))
        return false;

      return true;
    }

    /// <summary>
    /// Returns the signer's certificate only when exactly one certificate matches the SignerID; no
    /// match, several matches or a null SignerID all give null. Candidates are the CMS certificate
    /// set plus any certificateValues attribute, as gathered by getAllInternalX509.
    /// </summary>
    public static X509Certificate FindX509(CmsSignedData cms, SignerInformation si)
    {
      List<X509Certificate> oriList = getAllInternalX509(cms, si);

      // The collection store parameters take a non-generic ArrayList, so the list is copied into
      // one.
      ArrayList lista = new ArrayList();
      foreach (X509Certificate c in oriList)
        lista.Add(c);

      if (si.SignerID != null)
      {
        IX509Store store = X509StoreFactory.Create("Certificate/Collection",
                  new X509CollectionStoreParameters(lista));

        var coll = store.GetMatches(si.SignerID);

        if (coll.Count == 1)
        {
          foreach (X509Certificate match in coll) return match;
        }
      }
      return null;
    }


    /// <summary>
    /// Builds a fresh digest engine from an exact, case-sensitive name. SHA-224, SHA-384 and
    /// SHA-512 are accepted only with the hyphen, while SHA-1 and SHA-256 take both spellings, so
    /// the names from getDigestName ("SHA1", "SHA-256") are always accepted.
    /// </summary>
    public static IDigest GenerateDigest(string digestAlg)
    {
      switch (digestAlg)
      {
        case "SHA1":
        case "SHA-1": return new Sha1Digest();
        case "SHA256":
        case "SHA-256": return new Sha256Digest();
        case "GOST3411": return new Gost3411Digest();
        case "MD2": return new MD2Digest();
        case "MD4": return new MD4Digest();
        case "MD5": return new MD5Digest();
        case "RIPEMD128": return new RipeMD128Digest();
        case "RIPEMD160": return new RipeMD160Digest();
        case "RIPEMD256": return new RipeMD256Digest();
        case "RIPEMD320": return new RipeMD320Digest();
        case "SHA-224": return new Sha224Digest();
        case "SHA-384": return new Sha384Digest();
        case "SHA-512": return new Sha512Digest();
        case "TIGER": return new TigerDigest();
        case "WHIRLPOOL": return new WhirlpoolDigest();
      }
      // Any name not listed ends here with an exception rather than a null engine.
      throw new InvalidCipherTextException("Algoritmo inválido");

    }

    /// <summary>
    /// Embedded certificates come first, followed by those from the signer's certificateValues
    /// attribute. When the CMS has no certificate store, the method returns early with an empty
    /// list and the attribute is not read.
    /// </summary>
    public static List<X509Certificate> getAllInternalX509(CmsSignedData cms, SignerInformation si)
    {
      IX509Store xs = cms.GetCertificates("Collection");
      List<X509Certificate> allCerts = new List<X509Certificate>();
      if (xs == null) return allCerts;
      foreach (X509Certificate y in xs.GetMatches(null)) allCerts.Add(y);
      var certificates = obtainCertificateValues(si);
      for (int i = 0; i< certificates.Count; i++) allCerts.Add(certificates[i]);
      return allCerts;
    }

    /// <summary>
    /// Reads every value of one attribute, looked up by a name known to OID.getDOI. A null table, a
    /// missing attribute, a null value set or an empty set all return null instead of an empty
    /// list.
    /// </summary>
    public static List<Asn1Encodable> getAttributes(AttributeTable aTable, string typeToken)
    {
      if (aTable == null) return null;
      Attribute attribute = (Attribute)(aTable.ToDictionary()[OID.getDOI(typeToken)]);
      if (attribute == null) return null;

      Asn1Set set = attribute.AttrValues;
      if (set == null) return null;

      var aes = new List<Asn1Encodable>();
      for (int i = 0; i < set.Count; i++) aes.Add(set[i]);
      if (aes.Count == 0) return null;
      return aes;
    }

    /// <summary>
    /// Reverse lookup limited to the two OIDs that getDigestOid maps itself; any other OID throws.
    /// </summary>
    public static string getDigestName(string digestAlg)
    {
      switch (digestAlg)
      {
        case "1.3.14.3.2.26":
          return "SHA1";
        case "2.16.840.1.101.3.4.2.1":
          return "SHA-256";
      }
      throw new InvalidCipherTextException("OID inválido");
    }

    /// <summary>
    /// The SHA-1 and SHA-256 spellings are answered locally. Any other name is left to
    /// DigestUtilities, and a failure there is rethrown as InvalidCipherTextException, so callers
    /// only have to catch one exception type.
    /// </summary>
    public static string getDigestOid(string digestAlg)
    {
      switch (digestAlg)
      {
        case "SHA-1":
        case "SHA1":
          return "1.3.14.3.2.26";
        case "SHA-256":
        case "SHA256":
          return "2.16.840.1.101.3.4.2.1";
      }
      try
      {
        return DigestUtilities.GetObjectIdentifier(digestAlg).Id;
      }
      catch
      {
        throw new InvalidCipherTextException("Algoritmo inválido");
      }
    }

    /// <summary>
    /// Joins the names as "cipher/digest": for example ("SHA1", "RSA") becomes "RSA/SHA1", which
    /// the overload below maps to 1.3.14.3.2.29.
    /// </summary>
    public static string getEncDigestOid(string digestAlg, string cipherAlg)
    {
      return getEncDigestOid(cipherAlg + "/" + digestAlg);
    }

    /// <summary>
    /// Only three joined names are known. DSA accepts only the "SHA1" spelling, so ("SHA-1", "DSA")
    /// throws.
    /// </summary>
    public static string getEncDigestOid(string encAlg)
    {
      switch (encAlg)
      {
        case "RSA/SHA-1":
        case "RSA/SHA1":
          return "1.3.14.3.2.29";
        case "DSA/SHA1":
          return "1.3.14.3.2.27";
      }
      throw new InvalidCipherTextException("Algoritmo inválido");
    }

    /// <summary>
    /// Only the exact string "RSA" is accepted; null or any other name throws.
    /// </summary>
    public static string getEncryptionOid(string encAlg)
    {
      if (encAlg == null || encAlg != "RSA")
        throw new InvalidCipherTextException("Algoritmo inválido");
      return "1.2.840.113549.1.1.1";
    }

    /// <summary>
    /// Returns the decoded extension, or null when the certificate is null or lacks the extension.
    /// </summary>
    public static Asn1Object GetExtensionValue(X509Certificate cert, string oid)
    {
      if (cert == null)
        return null;
    
      // The extension value comes back wrapped in an octet string; GetOctets unwraps it to the
      // inner DER encoding, which is then parsed.
      byte[] bytes = cert.GetExtensionValue(new DerObjectIdentifier(oid))?.GetOctets();
      if (bytes == null)
        return null;
      return new Asn1InputStream(bytes).ReadObject();
    }

    public static byte[] getMessageDigest(AttributeTable aTable)
    {
      var aes = getAttributes(aTable, "messageDigest");
      if (aes == null || aes.Count == 0) return null;

      // Only the first value is used, and it must be an octet string; any other ASN.1 type throws
      // InvalidCastException.
      return ((DerOctetString)aes[0]).GetOctets();
    }

    /// <summary>
    /// Re-encodes each value of the named attribute and parses it as a complete CMS SignedData. A
    /// value that does not parse throws from the CmsSignedData constructor instead of being
    /// skipped.
    /// </summary>
    public static List<CmsSignedData> getSignedData(AttributeTable aTable, string typeToken)
    {
      if (aTable == null) return null;
      var aes = getAttributes(aTable, typeToken);
      if (aes == null) return null;
      List<CmsSignedData> atrList = new List<CmsSignedData>();
      if (aes == null) return null;
      foreach (var ae in aes) atrList.Add(new CmsSignedData(ae.GetEncoded()));
      return atrList;
    }

    /// <summary>
    /// A missing attribute and one whose first value cannot be parsed both give null, so callers
    /// cannot tell them apart.
    /// </summary>
    public static SigningCertificate getSigningCertificate(AttributeTable aTable)
    {
      var aes = getAttributes(aTable, "signingCertificate");
      if (aes == null || aes.Count == 0) return null;

      try
      {
        return SigningCertificate.GetInstance(aes[0]);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Works like getSigningCertificate but for the V2 attribute: an absent attribute and a bad
    /// first value both give null.
    /// </summary>
    public static SigningCertificateV2 getSigningCertificateV2(AttributeTable aTable)
    {
      var aes = getAttributes(aTable, "signingCertificateV2");
      if (aes == null || aes.Count == 0) return null;

      try
      {
        return SigningCertificateV2.GetInstance(aes[0]);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// A time is returned only when the attribute has exactly one value and that value is a UTCTime
    /// or GeneralizedTime. Several values, another type, or any exception during conversion give
    /// null.
    /// </summary>
    public static DateTime? getSigningTime(AttributeTable aTable)
    {   
      try
      {
        DateTime? result = null;

        var aes = getAttributes(aTable, "signingTime");
        if (aes != null && (aes.Count == 1))
        {
          if (aes[0] is DerUtcTime)
          {
            result = ((DerUtcTime)aes[0]).ToDateTime();
          }
          else
          {
            if (aes[0] is DerGeneralizedTime)
            {
              result = ((DerGeneralizedTime)aes[0]).ToDateTime();
            }
          }
        }

        return result;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Returns the first CN of a distinguished name, falling back to the first OU, then the first
    /// O, and finally to the whole input string when none of them is present.
    /// </summary>
    public static String getSimpleName(String nameComplete)
		{
			try
			{
				X509Name name = new X509Name(nameComplete);
				// GetValueList gives the values of one attribute type in the order they appear;
				// index 0 is the first occurrence.
				ArrayList l = new ArrayList(name.GetValueList(X509Name.CN));
				if(l == null || l.Count <= 0)
				{
					l = new ArrayList(name.GetValueList(X509Name.OU));
					if(l == null || l.Count <= 0)
					{
						l = new ArrayList(name.GetValueList(X509Name.O));
						if(l == null || l.Count <= 0)
							return nameComplete;
						else
							return (String)l[0];
					}
					else
						return (String)l[0];
				}
				else
					return (String)l[0];
			}
			catch
			{}
			// Microsoft hack, in principle shouldn't be necesary
			String edited = nameComplete;
			// Fallback used when X509Name cannot parse the string. Group 1 is one whole
			// "key=value" part, group 2 is the key (a name or a dotted number), and group 7 is the
			// value: either a quoted string or an unquoted run in which "\," is an escaped comma.
			// An unquoted value needs at least two characters to match.
			Regex nameRegex = new Regex("^([ \\t]*(([a-zA-Z_-][a-zA-Z0-9_-]*)|(([0-9]+)([.][0-9]+)*))[ \\t]*=[ \\t]*((\"[^\"]*\")|([^,\"]((\\\\,)|[^,])+))?)(,.*)?$");
			Hashtable names = new Hashtable();
			String key="", value="";
			// Parses one part per pass and then drops it. Example with "CN=Ana\, B,O=Org": the
			// first pass records CN = "Ana, B" and keeps "O=Org"; the second records O = "Org";
			// the remainder is then shorter than part plus comma, so the loop stops.
			while(true)
			{
				Match M = nameRegex.Match(edited,0);
				if(M.Groups.Count < 2)
					break;
				for(int i = 0; i < M.Groups.Count; i++)
				{
                    if (!M.Groups[i].Value.Equals(""))
                    {
                        if (i == 2)
                            key = M.Groups[i].Value;
                        else if (i == 7)
                        {
                            // Quoted values lose their surrounding quotes; unquoted values have
                            // each "\," turned back into a comma.
                            value = M.Groups[i].Value[0] != '"' ? M.Groups[i].Value.Replace("\\,", ",")
                                : M.Groups[i].Value.Substring(1, M.Groups[i].Value.Length - 2);
                            if (!names.ContainsKey(key))
                                names[key] = new ArrayList();
                            ((ArrayList)names[key]).Add(value);
                        }
                    }
				}
				// Skips the parsed part plus one character for the separating comma. When nothing
				// matched, group 1 is empty and only one character is dropped, so the loop keeps
				// eating the text until it is used up.
				if(edited.Length >= M.Groups[1].Length + 1)
					edited = edited.Substring(M.Groups[1].Length + 1);
				else
					break;
			}
			// Keys are compared exactly as written, so a lowercase "cn" would not be found here.
			if (names.ContainsKey("CN"))
				return (String)((ArrayList)names["CN"])[0];
			else if (names.ContainsKey("OU"))
				return (String)((ArrayList)names["OU"])[0];
			else if (!names.ContainsKey("O"))
				return nameComplete;
			else
				return (String)((ArrayList)names["O"])[0];
        }

    /// <summary>
    /// Each element must be an X509Certificate2, otherwise the cast throws; the output keeps the
    /// order of the input.
    /// </summary>
    public static X509Certificate[] IList2X509BC(IList IList)
    {
      X509Certificate[] res = new X509Certificate[IList.Count];

      for (int i = 0; i < IList.Count; i++)
      {
        res[i] = X509_MS2BC((System.Security.Cryptography.X509Certificates.X509Certificate2)IList[i]);
      }

      return res;
    }

    /// <summary>
    /// Reports whether the first signer returned by GetSigners carries the attribute with at least
    /// one value, in its signed or unsigned table according to isSigned. Any other signers are not
    /// checked, and a CMS with no signers gives false.
    /// </summary>
    public static bool isRequestedAttribute(DerObjectIdentifier doi, CmsSignedData cms, bool isSigned)
    {
      ICollection signers = cms.GetSignerInfos().GetSigners();
      SignerInformation si = null;
      foreach (SignerInformation s in signers)
      {
        si = s;
        break;
      }
      if (si == null) return false;
      if (isSigned)
      {
        if (si.SignedAttributes == null) return false;
        // A missing attribute gives null, which the ?? turns into a count of 0, so absent and
        // empty are treated the same.
        if ((((Attribute)si.SignedAttributes.ToHashtable()[doi])?.AttrValues.Count ?? 0) == 0) return false;

        return true;
      }
      else
      {
        if (si.UnsignedAttributes == null) return false;
        if ((((Attribute)si.UnsignedAttributes.ToHashtable()[doi])?.AttrValues.Count ?? 0) == 0) return false;

        return true;
      }
      
    }

    /// <summary>
    /// Tests the runtime class name of the public key object, without regard to case; for example,
    /// an RSA key parameter class contains "rsa" in its name.
    /// </summary>
    public static bool isRSA(X509Certificate x509)
    {
      if (x509.GetPublicKey().GetType().ToString().ToLower().Contains("rsa"))
        return true;
      else
        return false;
    }

    /// <summary>
    /// True only when the certificate's signature checks against its own public key; subject and
    /// issuer names are not compared, and any exception from Verify counts as false.
    /// </summary>
    public static bool isSelfSigned(X509Certificate cert)
    {
      try
      {
        cert.Verify(cert.GetPublicKey());
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Reads certificates from the certificateValues unsigned attribute. When the signer has no
    /// unsigned attributes or no such attribute, the lookups fail inside the try and an empty list
    /// comes back, as it does for a value that cannot be parsed.
    /// </summary>
    private static List<X509Certificate> obtainCertificateValues(SignerInformation si)
		{
      try
      {
        Attribute atr = (Attribute)si.UnsignedAttributes.ToHashtable()[OID.getDOI("certificateValues")];
        // Only the first value of the attribute is read.
        CertificateValues cv = CertificateValues.GetInstance(atr.AttrValues[0]);

        Org.BouncyCastle.Asn1.X509.X509CertificateStructure[] tabcert = cv.GetCertificates();

        List<X509Certificate> certs = new List<X509Certificate>(tabcert.Length);
        for (int i = 0; i < tabcert.Length; i++)
        {
          certs.Add(new X509Certificate(tabcert[i]));
        }
        return certs;
      }
      catch (Exception)
      {
        return new List<X509Certificate>(0);
      }

		}

    /// <summary>
    /// Converts by passing the DER encoding, so the result is a separate object from the input.
    /// </summary>
    public static System.Security.Cryptography.X509Certificates.X509Certificate2 X509_BC2MS(Org.BouncyCastle.X509.X509Certificate X509)
    {
      return new System.Security.Cryptography.X509Certificates.X509Certificate2(X509.GetEncoded());
    }

    /// <summary>
    /// Re-parses the raw DER bytes of the .NET certificate into a BouncyCastle certificate.
    /// </summary>
    public static Org.BouncyCastle.X509.X509Certificate X509_MS2BC(System.Security.Cryptography.X509Certificates.X509Certificate2 X509)
    {
      return (new Org.BouncyCastle.X509.X509CertificateParser()).ReadCertificate(X509.GetRawCertData());
    }

    /// <summary>
    /// Two-way table between attribute or content-type names and their OIDs. getDOI and getName
    /// must list the same pairs, so an entry added to one has to be added to the other.
    /// </summary>
    public static class OID
		{
      /// <summary>
      /// An unknown name gives null, and getAttributes then passes that null on as the lookup key.
      /// </summary>
      public static DerObjectIdentifier getDOI(string cad)
      {
        switch (cad)
        {
          case "messageDigest":
            return new DerObjectIdentifier("1.2.840.113549.1.9.4");
          case "contentType":
            return new DerObjectIdentifier("1.2.840.113549.1.9.3");
          case "signingTime":
            return new DerObjectIdentifier("1.2.840.113549.1.9.5");
          case "counterSignature":
            return new DerObjectIdentifier("1.2.840.113549.1.9.6");
          case "signingCertificate":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.12");
          case "timeStampToken":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.14");
          case "commitmentType":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.16");
          case "revocationRefs":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.22");
          //Attributes de Revocación tipo Xolido
          case "xolidoRevocationRef":
            return new DerObjectIdentifier("1.3.6.1.4.1.35788.1.1.1.1");
          case "xolidoRevocationVals":
            return new DerObjectIdentifier("1.3.6.1.4.1.35788.1.1.1.2");
          case "xolidoRevInfoSigned":
            return new DerObjectIdentifier("1.3.6.1.4.1.35788.1.1.1.3");
          case "xolidoRevInfoPDFSigned":
            return new DerObjectIdentifier("1.3.6.1.4.1.35788.1.1.1.4");
          case "xolidoSignVersion":
            return new DerObjectIdentifier("1.3.6.1.4.1.35788.1.1.1.100");
          case "xolidoSignedDataSize":
            return new DerObjectIdentifier("1.3.6.1.4.1.35788.1.1.1.101");
          case "certificateValues":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.23");
          case "revocationValues":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.24");
          case "escTimeStamp":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.25");
          case "certificateRefs":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.21");
          case "signingCertificateV2":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.47");
          case "otherSigCert":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.19");
          case "content-time-Stamp":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.20");
          case "idSigningPolicy":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.15");
          case "archiveTimestampV2":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.48");
          case "archiveTimeStamp":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.2.27");
          case "revocationInfoArchival":
            return new DerObjectIdentifier("1.2.840.113583.1.1.8");
          case "contentInfo":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.1.6");
          case "data":
            return new DerObjectIdentifier("1.2.840.113549.1.7.1");
          case "signedData":
            return new DerObjectIdentifier("1.2.840.113549.1.7.2");
          case "envelopedData":
            return new DerObjectIdentifier("1.2.840.113549.1.7.3");
          case "digestedData":
            return new DerObjectIdentifier("1.2.840.113549.1.7.5");
          case "encryptedData":
            return new DerObjectIdentifier("1.2.840.113549.1.7.6");
          case "proofOfOrigin":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.6.1");
          case "proofOfReceipt":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.6.2");
          case "proofOfDelivery":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.6.3");
          case "proofOfSender":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.6.4");
          case "proofOfApproval":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.6.5");
          case "proofOfCreation":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.6.6");
          case "sigPolicyQualifierURI":
            return new DerObjectIdentifier("1.2.840.113549.1.9.16.5.1");
          default:
            break;
        }
        return null;

      }

      /// <summary>
      /// The string is turned into an object identifier first, so it has to be in dotted form.
      /// </summary>
      public static string getName(string idSt)
      {
        return getName(new DerObjectIdentifier(idSt));
      }
      /// <summary>
      /// Unknown OIDs give the fixed text "OID no registrado" rather than null, so callers cannot
      /// tell them apart by a null check.
      /// </summary>
      public static string getName(DerObjectIdentifier doi)
      {
        switch (doi.Id)
        {
          case "1.2.840.113549.1.9.4":
            return "messageDigest";
          case "1.2.840.113549.1.9.3":
            return "contentType";
          case "1.2.840.113549.1.9.5":
            return "signingTime";
          case "1.2.840.113549.1.9.6":
            return "counterSignature";
          case "1.2.840.113549.1.9.16.2.12":
            return "signingCertificate";
          case "1.2.840.113549.1.9.16.2.14":
            return "timeStampToken";
          case "1.2.840.113549.1.9.16.2.16":
            return "commitmentType";
          case "1.2.840.113549.1.9.16.2.22":
            return "revocationRefs";
          //Attributes de Revocación tipo Xolido
          case "1.3.6.1.4.1.35788.1.1.1.1":
            return "xolidoRevocationRef";
          case "1.3.6.1.4.1.35788.1.1.1.2":
            return "xolidoRevocationVals";
          case "1.3.6.1.4.1.35788.1.1.1.3":
            return "xolidoRevInfoSigned";
          case "1.3.6.1.4.1.35788.1.1.1.4":
            return "xolidoRevInfoPDFSigned";
          case "1.3.6.1.4.1.35788.1.1.1.100":
            return "xolidoSignVersion";
          case "1.3.6.1.4.1.35788.1.1.1.101":
            return "xolidoSignedDataSize";
          case "1.2.840.113549.1.9.16.2.23":
            return "certificateValues";
          case "1.2.840.113549.1.9.16.2.24":
            return "revocationValues";
          case "1.2.840.113549.1.9.16.2.25":
            return "escTimeStamp";
          case "1.2.840.113549.1.9.16.2.21":
            return "certificateRefs";
          case "1.2.840.113549.1.9.16.2.47":
            return "signingCertificateV2";
          case "1.2.840.113549.1.9.16.2.19":
            return "otherSigCert";
          case "1.2.840.113549.1.9.16.2.20":
            return "content-time-Stamp";
          case "1.2.840.113549.1.9.16.2.15":
            return "idSigningPolicy";
          case "1.2.840.113549.1.9.16.2.48":
            return "archiveTimestampV2";
          case "1.2.840.113549.1.9.16.2.27":
            return "archiveTimeStamp";
          case "1.2.840.113583.1.1.8":
            return "revocationInfoArchival";
          case "1.2.840.113549.1.9.16.1.6":
            return "contentInfo";
          case "1.2.840.113549.1.7.1":
            return "data";
          case "1.2.840.113549.1.7.2":
            return "signedData";
          case "1.2.840.113549.1.7.3":
            return "envelopedData";
          case "1.2.840.113549.1.7.5":
            return "digestedData";
          case "1.2.840.113549.1.7.6":
            return "encryptedData";
          case "1.2.840.113549.1.9.16.6.1":
            return "proofOfOrigin";
          case "1.2.840.113549.1.9.16.6.2":
            return "proofOfReceipt";
          case "1.2.840.113549.1.9.16.6.3":
            return "proofOfDelivery";
          case "1.2.840.113549.1.9.16.6.4":
            return "proofOfSender";
          case "1.2.840.113549.1.9.16.6.5":
            return "proofOfApproval";
          case "1.2.840.113549.1.9.16.6.6":
            return "proofOfCreation";
          case "1.2.840.113549.1.9.16.5.1":
            return "sigPolicyQualifierURI";
          default:
            break;
        }
        return "OID no registrado";
      }
    }
	}
}
