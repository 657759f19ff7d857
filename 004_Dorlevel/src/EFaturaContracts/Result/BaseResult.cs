/*
 * Defines result types whose shared base carries a ResultCode and a ResultMessage. Each subclass
 * adds one payload: registry information, signature bytes, a signature value string, a slot or
 * device information. All of them are marked serializable and hidden from COM.
 */
using System;
using System.Runtime.InteropServices;

namespace EFaturaContracts.Result
{
    [Serializable]
    [ComVisible(false)]
    public class BaseResult
    {
        public ResultCodes ResultCode { get; set; }
        public string ResultMessage { get; set; }
    }

    [Serializable]
    [ComVisible(false)]
    public class GetTemelsetInfoResult : BaseResult
    {
        public NRegistryInfo RegistryInfo { get; set; }
    }
    [Serializable]
    [ComVisible(false)]
    public class SignDataResult : BaseResult
    {
        public byte[] SignatureBytes { get; set; }
    }
    [Serializable]
    [ComVisible(false)]
    public class SignatureValueResult : BaseResult
    {
        public string SignatureValue { get; set; }
    }
    [Serializable]
    [ComVisible(false)]
    public class GetSlotInfoResult : BaseResult
    {
        public NSlot Slot { get; set; }
    }
    [Serializable]
    [ComVisible(false)]
    public class GetDeviceInfoResult : BaseResult
    {
        public DeviceInfo DeviceInfo { get; set; }
    }
}
