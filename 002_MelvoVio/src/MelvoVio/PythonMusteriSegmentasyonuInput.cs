/*
 * Carries date, text and flag values as plain settable properties, with no logic or validation of
 * its own.
 */
using System;

namespace MelvoVio
{
    public class PythonMusteriSegmentasyonuInput
    {
        public DateTime fBasTar { get; set; }
        public DateTime fBitTar { get; set; }

        public DateTime fBazTar { get; set; }

        public string fKisitlar { get; set; }

        public bool fMerkezIsletme { get; set; }
        public bool fMerkezSube { get; set; }

        public bool fSubelerDahil { get; set; }
    }
}
