
/*
 * Holds a typed message with a numeric code.
 */
namespace TalroVia.Models;

public class ResponseMessage
{
    public ResponseMessageType Type { get; set; }
    public int Code { get; set; }
    public string Message { get; set; }

    /// <summary>
    /// A new message starts as an Error with code 0 until a caller changes them.
    /// </summary>
    public ResponseMessage()
    {
        this.Type = ResponseMessageType.Error;
        this.Code = 0;
    }
}
