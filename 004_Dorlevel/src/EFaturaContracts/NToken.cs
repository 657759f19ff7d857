/*
 * Holds the label, model and manufacturer strings that describe a token in a slot.
 */
using System;
using System.Runtime.InteropServices;
using EFaturaContracts.Native;

namespace EFaturaContracts
{
    [Serializable]
    [ComVisible(false)]
    public class NToken
    {
        public string Label { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
    }
}
