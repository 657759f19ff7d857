using System.Collections.Generic;
using System.Runtime.InteropServices;
using AlvoDex.LogoApp.Common;

namespace AlvoDex.LogoApp.Models
{
    /// <summary>
    /// Property names double as the field names of the host's JSON, so renaming one changes the format.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class WidgetConfigReq : BaseSerializer<WidgetConfigReq>
    {
        public string type { get; set; }
        public string progid { get; set; }
        public int? tag { get; set; }
    }

    [ClassInterface(ClassInterfaceType.None)]
    public class HostExecutionReq : BaseSerializer<HostExecutionReq>
    {
        public string actType { get; set; }
        public string mode { get; set; }
        public string formId { get; set; }
        public string refId { get; set; }
        public string content { get; set; }
        public string NetLookUp { get; set; }
        public string restMethod { get; set; }
        public string urlParam { get; set; }
        public string restApiVer { get; set; }
        public string firmId { get; set; }
        public string progId { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string path { get; set; }
        public string author { get; set; }
        public string editPassword { get; set; }
    }

    public class HostRestCallResult<T>
    {
        public int result_code { get; set; }
        public T result_Data { get; set; }
    }

    public class ErpHostedResponse
    {
        public List<int> checkedIds { get; set; }
    }

    public class ErpHostedDorlevelResponse
    {
        public string result_Data { get; set; }
    }

    public class UserConfig
    {
        public int FirmNr { get; set; }
        public string CurrentPeriod { get; set; }
        public string UserName { get; set; }
        public string AppVersion { get; set; }
    }

    public class Widget
    {
        public List<WidgetSetting> settings { get; set; }
    }

    public class WidgetSetting
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class UserRight
    {
        public int tag { get; set; }
    }

    public class UserCount
    {
        public int count { get; set; }
    }

    [ClassInterface(ClassInterfaceType.None)]
    public class DorlevelNetLookUp : BaseSerializer<DorlevelNetLookUp>
    {
        public List<DorlevelLookUpFields> LookUpFields { get; set; } = new List<DorlevelLookUpFields>();
        public string LookUpCation { get; set; }
        public int ReturnIndex { get; set; }
        public string ViewName { get; set; }
    }

    public class DorlevelLookUpFields
    {
        public string FieldCaption { get; set; }
        public string FieldName { get; set; }
        public int FieldType { get; set; }
    }
}
