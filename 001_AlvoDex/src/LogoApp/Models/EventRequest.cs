/*
 * One host event, which goes to AppHelper.ProcessEvent and on to its subscribers. It carries the
 * form and control involved, the event type and number, the form's data as a JSON object, and a
 * saved flag.
 */
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace AlvoDex.LogoApp.Models
{
    [ClassInterface(ClassInterfaceType.None)]   
    public class EventRequest : AlvoDex.LogoApp.Common.BaseSerializer<DorlevelNetLookUp>
    {
        public string formName { get; set; }
        public JObject formData { get; set; }
        public string controlName { get; set; }
        public int controlIndex { get; set; }
        public int formId { get; set; }
        public int eventType { get; set; }
        public int data { get; set; }
        public int openFormId { get; set; }
        public bool savedData { get; set; }
    }
}
