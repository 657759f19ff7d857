using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Asn1;

namespace SignatureVerifier
{
    /// <summary>
    /// Digest cifrado.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EncryptedDigest : BaseDigest
    {
        /// <summary>
        /// Algoritmo del hash.
        /// </summary>
        public override DigestAlgorithm digestAlg { get { return this.algorithm; } }

        /// <summary>
        /// Indica si el resultado del digest es extraible mediante el método getHash().
        /// </summary>
        public override bool isExtractable { get { return extractState; } }

        /// <summary>
        /// Indica si no es posible extraer el digest manualmente..
        /// </summary>
        private bool extractState = true;

        private AsymmetricKeyParameter key;
        private byte[] encryptedData;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="idAlgorithm">Identificador del Algoritmo.</param>
        public EncryptedDigest(DerObjectIdentifier idAlgorithm)
        {
            this.algorithm = new DigestAlgorithm(idAlgorithm);
        }

        /// <summary>
        /// Compara dos digest y devuelve el resultado de la comparacion.
        /// </summary>
        /// <param name="digest">Otro objeto.</param>
        /// <returns>Resultado de la comparacion</returns>
        public override bool compare(BaseDigest digest)
        {
            if (!digest.isExtractable)
            {
                if (!isExtractable)
                    throw new Exception("No se pueden comparar dos hash inextraibles");

                return digest.compare(this);
            }
            if (algorithm.id.Id != digest.digestAlg.id.Id)
                return false;

            if (isExtractable)
            {
                byte[] hash1 = getHash();
                if (hash1 == null)
                    return false;
                byte[] hash2 = digest.getHash();
                if (hash2 == null)
                    return false;
                return XmlUtilities.CompareArray(hash1, hash2);
            }
            else
            {
                if (!(key is Org.BouncyCastle.Crypto.Parameters.DsaKeyParameters))
                    throw new Exception("Unknown Key type");
                ISigner signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner("NONEwithDSA");
                byte[] hash = digest.getHash();
                signer.Init(false, key);
                signer.BlockUpdate(hash, 0, hash.Length);
                return signer.VerifySignature(encryptedData);
            }
        }

        /// <summary>
        /// Crear un Digest en función de un valor cifrado.
        /// </summary>
        /// <param name="digestAlgorithm">Algoritmo.</param>
        /// <param name="key">Clave Publica.</param>
        /// <param name="encryptedData">Datos cifrados.</param>
        /// <returns>Digest.</returns>
        public static EncryptedDigest CreateFromEncrypted(DerObjectIdentifier digestAlgorithm, AsymmetricKeyParameter key, byte[] encryptedData)
        {
            EncryptedDigest digest = new EncryptedDigest(digestAlgorithm);
            if (!(key is Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters))
            {
                digest.extractState = false;
                digest.key = key;
                digest.encryptedData = encryptedData;
            }
            else
            {
                IBufferedCipher cipher = CipherUtilities.GetCipher("RSA//PKCS1Padding");
                cipher.Init(false, key);
                byte[] encodedDigest = cipher.DoFinal(encryptedData);
                DigestInfo info = DigestInfo.GetInstance(Asn1Object.FromByteArray(encodedDigest));
                if (info.GetEncoded().Length != encodedDigest.Length)
                    throw new Exception("malformed RSA signature");
                if (digest.algorithm == null)
                    digest.algorithm.id = info.AlgorithmID.ObjectID;
                else
                    if (digest.algorithm.id.Id != info.AlgorithmID.ObjectID.Id)
                        throw new Exception("malformed RSA signature");
                digest.result = info.GetDigest();
            }
            return digest;
        }

        /// <summary>
        /// Devuelve el resultado del digest.
        /// </summary>
        /// <returns>Resultado del Digest.</returns>
        public override byte[] getHash()
        {
            if (result == null && digestTool != null)
            {
                result = new byte[digestTool.GetDigestSize()];
                digestTool.DoFinal(result, 0);
            }
            return result;
        }

        /// <summary>
        /// Realiza la recogida de de datos para poder calcular el digest.
        /// </summary>
        public override void resetCalculation()
        {
            base.resetCalculation();
            extractState = true;
        }
    }
}
