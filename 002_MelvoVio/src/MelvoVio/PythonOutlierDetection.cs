/*
 * Declares two property-only classes with no logic. One carries four boolean switches and two
 * DateTime values; the other carries ints, strings and a double that together describe one record.
 */
using System;

namespace MelvoVio
{
    public class PythonOutlierInput
    {
        public bool fSubelerDahil { get; set; }
        public bool fRefKodBazinda { get; set; }
        public bool fProjeKodBazinda { get; set; }
        /// <summary>
        /// Unset DateTime properties hold DateTime.MinValue, and nothing here checks fBastar
        /// against fBittar.
        /// </summary>
        public DateTime fBastar { get; set; }
        public DateTime fBittar { get; set; }
        public bool fMerkezIsletme { get; set; }
    }

    public class PythonOutlierResult
    {
        public int fAY_KODU { get; set; }
        public int fYIL_KODU { get; set; }
        /// <summary>
        /// String properties have no initializer, so they stay null until assigned.
        /// </summary>
        public string fFISNO { get; set; }
        public int fSIRA { get; set; }
        public string fHES_KOD { get; set; }
        public string fREF_KOD { get; set; }
        public string fPROJE_KODU { get; set; }
        public double fTUTAR { get; set; }
    }
}
