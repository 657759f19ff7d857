/*
 * Carries a single Company value in a request model.
 */
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class ChangeCompanyRequest
    {
        public Company Company { get; set; }
    }
}
