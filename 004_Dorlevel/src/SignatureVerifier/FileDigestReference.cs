using System;
using System.Collections.Generic;
using System.IO;

namespace SignatureVerifier
{
    /// <summary>
    /// Clase que permite identificar los enlaces a ficheros.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FileDigestReference
    {
        public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

        public bool found;
        /// <summary>
        /// Ruta del fichero que coincide con la referencia.
        /// </summary>
        public string filePath;
        public string referencePath;
        /// <summary>
        /// Guardar el resultado del tamaño del fichero
        /// </summary>
        public int size = -1;

        public Delegates.Proc<FileDigestReference, BaseDigest, object, bool, BaseDigest> callback;
        public List<DigestReference> listDigest = new List<DigestReference>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="referencePath">Camino de referencia.</param>
        public FileDigestReference(string referencePath)
        {
            this.referencePath = referencePath;
        }

        /// <summary>
        /// Añadir un digest.
        /// </summary>
        /// <param name="digest">Digest.</param>
        /// <param name="reference">Referencia.</param>
        public void addDigest(BaseDigest digest, object reference)
        {
            DigestReference dr = new DigestReference(digest);
            dr.reference = reference;
            listDigest.Add(dr);
        }

        /// <summary>
        /// Notificación de evento la la clase.
        /// </summary>
        /// <param name="e">Argumentos del evento.</param>
        protected virtual void OnProgress(ProgressEventArgs e)
        {
            if (ProgressEvent != null)
                ProgressEvent(this, e);
        }

        /// <summary>
        /// Comprobar un digest ya calculado contra los digests registrados.
        /// </summary>
        /// <param name="digest">Digest.</param>
        /// <param name="file">Fichero</param>
        /// <returns>Se ha encontrado coincidencia.</returns>
        public bool tryCmsDigest(BaseDigest digest, string file)
        {
            foreach (DigestReference dr in listDigest)
            {
                if (dr.digest.digestAlg != digest.digestAlg || !dr.digest.compare(digest))
                    continue;
                found = true;
                filePath = file;
                callback(this, dr.digest, dr.reference, true, digest);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Comprobar un fichero.
        /// </summary>
        /// <param name="file">Nombre físico del fichero.</param>
        public void tryFile(string file)
        {
            tryFile(file, false);
        }

        /// <summary>
        /// Comprobar un fichero.
        /// </summary>
        /// <param name="file">Nombre físico del fichero.</param>
        /// <param name="forced">Forzar el checkeo.</param>
        public void tryFile(string file, bool forced)
        {
            FileStream fileData = null;
            try
            {
                fileData = new FileStream(file, FileMode.Open, FileAccess.Read);
                DigestsGroup<DigestReference> digests = new DigestsGroup<DigestReference>();
                foreach (DigestReference dr in listDigest)
                    digests.addDigest(dr, dr.digest.digestAlg);
                byte[] buffer = new byte[8192];
                long len = 0;
                if (fileData.CanSeek)
                    len = fileData.Length;
                long rx = 0;
                int notif = 0;
                if (fileData.Length != 0 || !fileData.CanSeek)
                {
                    while (true)
                    {
                        int delta = fileData.Read(buffer, 0, buffer.Length);
                        if (delta <= 0)
                            break;
                        rx += delta;
                        notif++;
                        if (notif > 100)
                        {
                            notif = 0;
                            OnProgress(new ProgressEventArgs((rx * 100d) / len));
                        }
                        digests.updateBlock(buffer, 0, delta);
                    }
                }
                else // fichero vacio
                    digests.updateBlock(new Byte[0]);
                fileData.Close();
                bool calculatedForced = forced;
                foreach (DigestReference dr in listDigest)
                {
                    if (!dr.digest.compare(digests[dr]))
                        continue;
                    calculatedForced = true;
                }
                if (calculatedForced == true)
                {
                    found = true;
                    filePath = file;

                    foreach (DigestReference dr in listDigest)
                    {
                        if (forced)
                            callback(this, dr.digest, dr.reference, dr.digest.compare(digests[dr]), digests[dr]);
                        else
                        {
                            if (!dr.digest.compare(digests[dr]))
                                continue;
                            callback(this, dr.digest, dr.reference, true, digests[dr]);
                        }
                    }
                }
            }
            catch { }
            try
            {
                if (fileData != null)
                    fileData.Close();
            }
            catch { }
        }

        /// <summary>
        /// Parametros del eventos del progreso de la comprobacion.
        /// </summary>
        public class ProgressEventArgs : EventArgs
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="percent">Porcentaje realizado.</param>
            public ProgressEventArgs(double percent)
            {
                this.percent = percent;
            }
            /// <summary>
            /// Porcentaje realizado.
            /// </summary>
            private double percent;
        }

        /// <summary>
        /// Evento que identifica el proceso de comprobacion.
        /// </summary>
        public event ProgressEventHandler ProgressEvent;

        /// <summary>
        /// Clase que identifica una referencia a un digest.
        /// </summary>
        public class DigestReference
        {
            /// <summary>
            /// Digest.
            /// </summary>
            public BaseDigest digest;
            /// <summary>
            /// Referencia(Link).
            /// </summary>
            public object reference;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="digest">Digest.</param>
            public DigestReference(BaseDigest digest)
            {
                this.digest = digest;
            }
        }
    }
}
