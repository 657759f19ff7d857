// Stand-in for the CLR Security library's Security.Cryptography assembly (not served by NuGet): the
// members XMLSign calls, to register RSA-SHA256 for SignedXml, over System.Security.Cryptography.
using System;
using System.Security.Cryptography;

namespace Security.Cryptography
{
    public static class CryptoConfig2
    {
        public static void AddAlgorithm(Type algorithm, params string[] aliases)
        {
            CryptoConfig.AddAlgorithm(algorithm, aliases);
        }
    }

    /// <summary>RSA PKCS#1 v1.5 signatures over SHA-256 (xmldsig-more#rsa-sha256).</summary>
    public class RSAPKCS1SHA256SignatureDescription : SignatureDescription
    {
        public RSAPKCS1SHA256SignatureDescription()
        {
            KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            DigestAlgorithm = typeof(SHA256Managed).FullName;
            FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            var deformatter = new RSAPKCS1SignatureDeformatter(key);
            deformatter.SetHashAlgorithm("SHA256");
            return deformatter;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            var formatter = new RSAPKCS1SignatureFormatter(key);
            formatter.SetHashAlgorithm("SHA256");
            return formatter;
        }
    }
}
