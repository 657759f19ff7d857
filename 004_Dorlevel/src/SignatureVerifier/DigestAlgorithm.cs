using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;
using System.Collections.Generic;

namespace SignatureVerifier
{
    /// <summary>
    /// Clase que define un Algoritmo Digest.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DigestAlgorithm
    {
        /// <summary>
        /// Diccionario inverso Id_Algorithmo->Nombre
        /// </summary>
        private static Dictionary<string, string> mapInverse;
        
        /// <summary>
        /// Propiedad que devuelve el diccionario.
        /// </summary>
        private Dictionary<string, string> MapInverse
        {
            get
            {
                if (mapInverse == null)
                    mapInverse = new Dictionary<string, string>() {
                        {"1.3.14.3.2.26", "SHA1" }, 
                        {"2.16.840.1.101.3.4.2.1", "SHA256"}, 
                        {"2.16.840.1.101.3.4.2.2", "SHA384"},
                        {"2.16.840.1.101.3.4.2.3", "SHA512"},
                        {"1.3.36.3.2.1", "RIPEMD160"}, 
                        {"1.2.840.113549.2.5", "MD5"}, 
                        {"1.2.840.113549.1.9.16.3.6", "TripleDESKeyWrap"}, 
                        {"1.2.840.113549.3.2", "RC2"}, 
                        {"1.3.14.3.2.7", "DES"},
                        {"1.2.840.113549.3.7", "TripleDES"}};
                return mapInverse;
            }
        }
        /// <summary>
        /// Identificador del Algoritmo del digest.
        /// </summary>
        public DerObjectIdentifier id;
        /// <summary>
        /// Parametros del algoritmo.
        /// </summary>
        public object parameters;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DigestAlgorithm() { ;}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">Identificador del algoritmo.</param>
        public DigestAlgorithm(DerObjectIdentifier id)
        {
            this.id = id;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">Identificador del algoritmo.</param>
        /// <param name="parameters">Parametros del Algoritmo.</param>
        public DigestAlgorithm(DerObjectIdentifier id, object parameters)
        {
            this.id = id;
            this.parameters = parameters;
        }

        /// <summary>
        /// Comparador.
        /// </summary>
        /// <param name="obj">Objeto.</param>
        public override bool Equals(object obj)
        {
            if (!(obj is DigestAlgorithm))
                return false;
            return ((DigestAlgorithm)obj == this);
        }

        /// <summary>
        /// Crea un Algoritmo en función de un nombre.
        /// </summary>
        /// <param name="algName">Nombre del Algoritmo.</param>
        /// <returns>Algoritmo del digest.</returns>
        public static DigestAlgorithm FromName(string algName)
        {
            return new DigestAlgorithm(Org.BouncyCastle.Security.DigestUtilities.GetObjectIdentifier(algName));
        }

        /// <summary>
        /// Calculo del hash.
        /// </summary>
        /// <returns>Hash.</returns>
        public override int GetHashCode()
        {
            return id.Id.GetHashCode();
        }

        /// <summary>
        /// Calcula del nombre.
        /// </summary>
        /// <returns>Nombre del Algoritmo.</returns>
        public string GetName()
        {
            if (MapInverse.ContainsKey(id.Id))
            {
                string tmp = MapInverse[id.Id];
                if (tmp != null)
                    return tmp;
            }
            return DigestUtilities.GetAlgorithmName(id);
        }

        /// <summary>
        /// Comparador de algoritmos.
        /// </summary>
        public class DirectEqualityComparer : IEqualityComparer<DigestAlgorithm>
        {
            /// <summary>
            /// Comparador de algoritmosd. 
            /// </summary>
            /// <param name="x">Algoritmo 1.</param>
            /// <param name="y">Algoritmo 2.</param>
            /// <returns>Resultado de la comparación.</returns>
            public bool Equals(DigestAlgorithm x, DigestAlgorithm y)
            {
                return (x == y);
            }

            /// <summary>
            /// Hash del algoritmo.
            /// </summary>
            /// <param name="obj">Algoritmo.</param>
            /// <returns>Hash.</returns>
            public int GetHashCode(DigestAlgorithm obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
