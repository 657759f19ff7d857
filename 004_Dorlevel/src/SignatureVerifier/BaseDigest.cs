/*
 * Base class for digest objects that feed bytes into a BouncyCastle IDigest created from the
 * algorithm's id. The digest tool is created lazily on the first update. resetCalculation drops
 * the tool together with any stored result. Subclasses decide how the hash is produced and
 * compared, and whether it can be extracted.
 */
using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using System.Runtime.InteropServices;

namespace SignatureVerifier
{
    [ComVisible(false)]
    public abstract class BaseDigest
    {
        protected DigestAlgorithm algorithm;
        protected byte[] result;
        protected IDigest digestTool;

        protected BaseDigest() { }

        #region Calculation

        public void copyData(BaseDigest cachedDigest)
        {
            // Expects the cached digest to already hold a result; the array is cloned so later
            // changes to either object's bytes stay separate.
            result = (byte[])cachedDigest.result.Clone();
        }

        public virtual DigestInfo getDigestInfo()
        {
            // Returns null instead of a DigestInfo when the subclass reports that its hash can't
            // be extracted.
            if (!isExtractable)
                return null;
            return new DigestInfo(new AlgorithmIdentifier(algorithm.id), getHash());
        }

        protected virtual void prepareDigestTool()
        {
            if (digestTool == null)
            {
                // Clears any earlier result before a new calculation starts, so a finished hash is
                // never mixed with fresh input.
                resetCalculation();
                digestTool = DigestUtilities.GetDigest(algorithm.id);
            }
        }

        public virtual void resetCalculation()
        {
            digestTool = null;
            result = null;
        }

        public virtual void updateBlock(byte[] data)
        {
            prepareDigestTool();
            digestTool.BlockUpdate(data, 0, data.Length);
        }

        public virtual void updateBlock(byte[] data, int pos, int len)
        {
            prepareDigestTool();
            digestTool.BlockUpdate(data, pos, len);
        }

        public void updateStream(Stream stream)
        {
            // Reads 8 KiB at a time until Read returns 0 or less, so a stream of any size is
            // hashed in full. The stream is then closed, and errors from closing it are ignored.
            byte[] buffer = new byte[8192];
            while (true)
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    break;
                updateBlock(buffer, 0, read);
            }
            try
            {
                stream.Close();
            }
            catch (System.Exception)
            {

            }
        }

        #endregion

        #region Esenciales

        public abstract bool compare(BaseDigest digest);

        public abstract byte[] getHash();

        public abstract bool isExtractable { get; }

        public abstract DigestAlgorithm digestAlg { get; }
        #endregion

    }
}
