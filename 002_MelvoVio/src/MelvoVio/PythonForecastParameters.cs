/*
 * Plain property classes that carry a series of actual values, period settings and per-model run
 * flags into a forecast step, and carry forecast values, counts and an error code back out.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MelvoVio
{
    public class PythonForecastInput
    {
        public double[] fActualList { get; set; }
        public int fPeriodType { get; set; }
        public int fForecastPeriod { get; set; }
        public DateTime fStartDate { get; set; }
        public int fStartPeriod { get; set; }
        public int fStartYear { get; set; }
        /// <summary>
        /// Each fRun flag is a separate switch, so any combination, including none, can be set.
        /// </summary>
        public bool fRunARIMA { get; set; }
        public bool fRunNNAR { get; set; }
        public bool fRunBATS { get; set; }
        public bool fRunProphet { get; set; }
        public bool fRunmSSA { get; set; }
        public bool fRunATA { get; set; }
    }

    public class PythonForecastResult
    {
        public List<double> fResultList { get; set; }
        public ForecastType fForecastType { get; set; }
        public int fActualResultCount { get; set; }
        public int fActualResultFirstPeriod { get; set; }

        public int fErrorCode { get; set; }
        public string fErrorMessage { get; set; }

        /// <summary>
        /// Error code starts at -1 with an empty message, and fResultList stays null until
        /// assigned.
        /// </summary>
        public PythonForecastResult()
        {
            fActualResultCount = 0;
            fActualResultFirstPeriod = 0;
            fErrorCode = -1;
            fErrorMessage = "";
        }
    }
}
