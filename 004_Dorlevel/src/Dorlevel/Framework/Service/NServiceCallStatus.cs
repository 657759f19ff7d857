namespace Dorlevel.Framework.Service
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum NServiceCallStatus
    {
        OK
    }
}
