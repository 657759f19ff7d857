/*
 * Holds the per-category verification states of an XML signature and folds them into the
 * matchAttributes and matchData results that SignMatch declares. Callers build up each category
 * with AddState, where Error sticks, Warning replaces Ok, and Ok only replaces Unset. The getters
 * then combine selected categories through evaluateMultipleState. hasOutReferences decides whether
 * internalObjects counts toward the attribute result or the data result. The setters keep no
 * value, so every read recomputes the result from the state fields.
 */
using System.Security.Cryptography.X509Certificates;

namespace SignatureVerifier
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class XadesMatch : SignMatch
    {
        public enum state
        {
            Unset = 0,
            Ok = 1,
            Error = 2,
            Warning = 3
        }
        /// <summary>
        /// Counts compared in matchData: the data check passes only while externalFoundObjects is
        /// at least externalReferencedObjects, for example 2 found against 3 referenced fails.
        /// </summary>
        public int externalFoundObjects = 0;
        public int externalReferencedObjects = 0;
        public state signatureCoincidence = XadesMatch.state.Unset;
        public state internalObjects = XadesMatch.state.Unset;
        public state externalObjects = XadesMatch.state.Unset;
        public state otherObjects = XadesMatch.state.Unset;
        public state specialObjects = XadesMatch.state.Unset;
        public bool hasOutReferences = true;

        public override bool matchAttributes
        {
            get
            {
                // With out references, internalObjects is judged with the attributes; without them
                // it moves to the data check instead.
                if (!hasOutReferences)
                    return evaluateMultipleState(signatureCoincidence, otherObjects);
                else
                    return evaluateMultipleState(signatureCoincidence, internalObjects, otherObjects);
            }
            set
            {
            }
        }
        public override bool matchCounterSign
        {
            get
            {
                // Countersignatures are never reported as matching for this signature type.
                return false;
            }
            set
            {
            }
        }
        public override bool matchData
        {
            get
            {
                if (hasOutReferences)
                {
                    // For example, externalObjects Ok with specialObjects Unset passes this step,
                    // and the result then depends on the object counts alone.
                    bool allOK1 = evaluateMultipleState(externalObjects, specialObjects);
                    if (!allOK1)
                        return false;
                    else
                        return (externalFoundObjects >= externalReferencedObjects);
                }
                else
                {
                    bool allOK2 = evaluateMultipleState(internalObjects, externalObjects, specialObjects);
                    if (!allOK2)
                        return false;
                    else
                        return (externalFoundObjects >= externalReferencedObjects);
                }
            }
            set
            {
            }
        }
        
        /// <summary>
        /// Maps true to Ok and false to Error before merging.
        /// </summary>
        public static void AddState(ref state oldState, bool p)
        {
            AddState(ref oldState, (p) ? state.Ok : state.Error);
        }

        /// <summary>
        /// Merge trace: Unset+Warning gives Warning, Warning+Ok stays Warning, Ok+Warning gives
        /// Warning, and once Error is set no later call changes it.
        /// </summary>
        public static void AddState(ref state oldState, state p)
        {
            if (oldState != state.Error)
            {
                if (p == state.Error)
                    oldState = state.Error;
                else if (p == state.Warning)
                    oldState = state.Warning;
                else if (p == state.Ok && oldState == state.Unset)
                    oldState = state.Ok;
            }
        }
        /// <summary>
        /// Any Error fails the set. Otherwise a single Ok or Warning is enough to pass, so (Ok,
        /// Unset) passes and (Unset, Unset) fails.
        /// </summary>
        private bool evaluateMultipleState(params state[] flags)
        {
            bool oks = false;
            bool fails = false;
            bool warns = false;
            foreach (state fl in flags)
            {
                if (fl == state.Ok)
                    oks = true;
                else if (fl == state.Warning)
                    warns = true;
                else if (fl == state.Error)
                    fails = true;
            }
            if (fails)
                return false;
            else if (oks)
                return true;
            else if (warns)
                return true;
            else return false;
        }
    }
}
