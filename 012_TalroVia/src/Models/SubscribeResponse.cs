/*
 * Subscribe response whose payload is a bool, built on BaseMobileERPResponse.
 */
using System.Text.Json.Serialization;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace TalroVia.Models;

public class SubscribeResponse : BaseMobileERPResponse<bool>
{
    
}
