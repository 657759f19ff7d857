/*
 * Plain data class holding a success flag, an error code and message, and an untyped result
 * object.
 */
using System;

namespace BriraRia
{
    public class DorlevelAIResult
    {
        public bool fIsSuccess { get; set; }
        public int fErrorCode { get; set; }
        public String fErrorMessage { get; set; }

        public object fResultObject { get; set; }
    }
}
