using System;

namespace EFaturaContracts {
    /// <summary>
    /// Device altında bulunan objeleri(Certificate, PrivateKey gibi) tutmak için bundan inherit edilir.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class DeviceObject {

        public int HandleId {
            get;
            set;
        }

        /// <summary>
        /// Handleid ve objenin içindeki label özelliği birleştirilerek base sınıfta property olarak verilmiştir.
        /// </summary>
        public string DisplayValue {
            get {
                return string.Format("{0}-{1}", Label, HandleId);
            }
        }

        public string Label {
            get;
            set;
        }
    }
}
