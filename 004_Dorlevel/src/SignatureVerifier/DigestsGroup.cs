using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.X509;

namespace SignatureVerifier
{
    /// <summary>
    /// Clase que identifica un grupo de digests.
    /// </summary>
    /// <typeparam name="DigestLinkType">Tipo que contiene la ligazón para un Digest.</typeparam>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DigestsGroup<DigestLinkType> : IEnumerable<KeyValuePair<DigestLinkType, BaseDigest>>
    {
        /// <summary>
        /// Lista de Digests.
        /// </summary>
        private List<BaseDigest> listDigests;
        /// <summary>
        /// Diccionario de Digests(indice por enlance)
        /// </summary>
        private Dictionary<DigestLinkType, BaseDigest> dic;

        /// <summary>
        /// Indexador de digest.
        /// </summary>
        /// <param name="index">Link</param>
        /// <returns>Digest.</returns>
        public BaseDigest this[DigestLinkType index]
        {
            get
            {
                if (!dic.ContainsKey(index))
                    return null;
                return dic[index];
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DigestsGroup() { ;}

        /// <summary>
        /// Añadir un digest al grupo.
        /// </summary>
        /// <param name="reference">Enlace.</param>
        /// <param name="algorithm">Algoritmo.</param>
        public void addDigest(DigestLinkType reference, DerObjectIdentifier algorithm)
        {
            addDigest(reference, new DigestAlgorithm(algorithm));
        }

        /// <summary>
        /// Añadir un digest al grupo.
        /// </summary>
        /// <param name="reference">Enlace.</param>
        /// <param name="algorithm">Algoritmo.</param>
        public void addDigest(DigestLinkType reference, DigestAlgorithm algorithm)
        {
            BaseDigest digest = getDigest(algorithm);
            if (digest == null)
            {
                digest = new Digest(algorithm);
                listDigests.Add(digest);
            }
            addDigestFinale(reference, digest);
        }

        /// <summary>
        /// Añadir un digest al grupo.
        /// </summary>
        /// <param name="reference">Enlace.</param>
        /// <param name="digest">Digest.</param>
        public void addDigest(DigestLinkType reference, BaseDigest digest)
        {
            if (getDigest(digest.digestAlg) != digest && !listDigests.Contains(digest))
                listDigests.Add(digest);
            addDigestFinale(reference, digest);
        }

        /// <summary>
        /// Añadir un digest al grupo (final).
        /// </summary>
        /// <param name="reference">Enlace.</param>
        /// <param name="digest">Digest</param>
        private void addDigestFinale(DigestLinkType reference, BaseDigest digest)
        {
            if (dic == null)
                dic = new Dictionary<DigestLinkType, BaseDigest>();
            if (dic.ContainsKey(reference))
                return;
            dic.Add(reference, digest);
        }

        /// <summary>
        /// Obtener un digest en función de la información de un algoritmo.
        /// </summary>
        /// <param name="digest">Algoritmo</param>
        /// <returns>Digest encontrado.</returns>
        private BaseDigest getDigest(DigestAlgorithm digest)
        {
            if (listDigests == null)
                listDigests = new List<BaseDigest>();
            foreach (BaseDigest d in listDigests)
            {
                if (d.digestAlg.id.Id != digest.id.Id)
                    continue;
                return d;
            }
            return null;
        }

        /// <summary>
        /// Enumerador de digests.
        /// </summary>
        /// <returns>Enumerador de digests.</returns>
        public IEnumerator<KeyValuePair<DigestLinkType, BaseDigest>> GetEnumerator()
        {
            if (dic == null)
                yield break;
            foreach (KeyValuePair<DigestLinkType, BaseDigest> p in dic)
            {
                yield return p;
            }
        }

        /// <summary>
        /// Enumerador de digests.
        /// </summary>
        /// <returns>Enumerador de digests.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Realiza el calculo del digest.
        /// </summary>
        /// <param name="data">Resultado de la codificacion del nodo.</param>
        public void updateBlock(byte[] data)
        {
            foreach (BaseDigest digest in listDigests)
                digest.updateBlock(data);
        }

        /// <summary>
        /// Realiza el calculo del digest.
        /// </summary>
        /// <param name="data">Resultado de la codificacion del nodo.</param>
        /// <param name="position">Posición de inicio en los datos de entrada.</param>
        /// <param name="length">Longitud de los datos de entrada.</param>
        public void updateBlock(byte[] data, int pos, int len)
        {
            foreach (BaseDigest digest in listDigests)
                digest.updateBlock(data, pos, len);
        }
    }
}
