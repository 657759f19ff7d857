using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Pkcs;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.Kisa;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.Nsri;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Asn1.X509;

namespace SignatureVerifier
{
    /// <summary>
    /// Conjunco de digests.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Digest : BaseDigest
    {
        /// <summary>
        /// Algoritmo del hash.
        /// </summary>
        public override DigestAlgorithm digestAlg { get { return this.algorithm; } }

        /// <summary>
        /// Indica si el resultado del digest es extraible mediante el método getHash().
        /// </summary>
        public override bool isExtractable { get { return true; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="idAlgorithm">Identificador del Algoritmo.</param>
        public Digest(Org.BouncyCastle.Asn1.DerObjectIdentifier idAlgorithm)
        {
            this.algorithm = new DigestAlgorithm(idAlgorithm);
        }

        /// <summary>
        /// Constructor por copia.
        /// </summary>
        /// <param name="algorithm">Algoritmo del digest.</param>
        public Digest(DigestAlgorithm algorithm)
        {
            this.algorithm = new DigestAlgorithm(algorithm.id, algorithm.parameters);
        }

        /// <summary>
        /// Constructor..
        /// </summary>
        /// <param name="resultData">Información del Digest</param>
        /// <param name="idAlgorithm">Identificador del Algoritmo.</param>
        private Digest(Org.BouncyCastle.Asn1.DerObjectIdentifier idAlgorithm, byte[] result)
        {
            this.algorithm = new DigestAlgorithm(idAlgorithm);
            this.result = result;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="algorithm"></param>
        /// <param name="result"></param>
        private Digest(DigestAlgorithm algorithm, byte[] result)
        {
            this.algorithm = new DigestAlgorithm(algorithm.id, algorithm.parameters);
            this.result = result;
        }

        /// <summary>
        /// Compara dos digest y devuelve el resultado de la comparacion.
        /// </summary>
        /// <param name="digest">Otro objeto.</param>
        /// <returns>Resultado de la comparacion</returns>
        public override bool compare(BaseDigest digest)
        {
            if (!digest.isExtractable)
                return digest.compare(this);
            if (algorithm.id.Id != digest.digestAlg.id.Id)
                return false;
            byte[] hash1 = getHash();
            if (hash1 == null)
                return false;
            byte[] hash2 = digest.getHash();
            if (hash2 == null)
                return false;
            return XmlUtilities.CompareArray(hash1, hash2);
        }

        /// <summary>
        /// Crear digest a partir de un nombre de algoritmo.
        /// </summary>
        /// <param name="algorithm">Nombre de algoritmo.</param>
        /// <returns>Digest.</returns>
        public static Digest CreateDigest(string algorithm)
        {
            DerObjectIdentifier id = Org.BouncyCastle.Security.DigestUtilities.GetObjectIdentifier(algorithm);
            if (id == null)
                return null;
            return new Digest(id);
        }

        /// <summary>
        /// Crear un digest en funcion de la infomacion de enrtrada.
        /// </summary>
        /// <param name="digestAlgorithm">Algoritmo del digest.</param>
        /// <param name="data">Datos de entrada.</param>
        /// <returns>Digest.</returns>
        public static Digest FromData(DigestAlgorithm digestAlgorithm, byte[] data)
        {
            Digest d = new Digest(digestAlgorithm);
            d.updateBlock(data);
            return d;
        }

        /// <summary>
        /// Crear digest
        /// </summary>
        /// <param name="resultData">Informacion del digest.</param>
        /// <returns>Digest.</returns>
        public static Digest FromDigestInfo(byte[] resultData)
        {
            DigestInfo digestInfo = DigestInfo.GetInstance(Asn1Object.FromByteArray(resultData));
            return new Digest(digestInfo.AlgorithmID.ObjectID, digestInfo.GetDigest());
        }

        /// <summary>
        /// Crear digest
        /// </summary>
        /// <param name="resultData">Informacion del digest.</param>
        /// <param name="idAlgorithm">Algoritmo.</param>
        /// <returns>Digest.</returns>
        public static Digest FromPrecalculatedData(DerObjectIdentifier idAlgorithm, byte[] result)
        {
            return new Digest(idAlgorithm, result);
        }

        public static Digest FromPrecalculatedData(DigestAlgorithm idAlgorithm, byte[] result)
        {
            return new Digest(idAlgorithm, result);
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
        /// Realiza el calculo del digest.
        /// </summary>
        /// <param name="data">Resultado de la codificacion del nodo.</param>
        /// <param name="position">Posición de inicio en los datos de entrada.</param>
        /// <param name="length">Longitud de los datos de entrada.</param>
        public override void updateBlock(byte[] data, int pos, int len)
        {
            prepareDigestTool();
            if (len > 0)
                digestTool.BlockUpdate(data, pos, len);
        }
    }
}
