/*
 * Gives the generic response envelope a concrete CompanyInfo data type.
 */
namespace TalroVia.Models
{
	public class CompanyInfoResponse : BaseMobileERPResponse<CompanyInfo>
	{

	}



}
