/*
 * Contract for loading the ERP parameter lookup lists into one model.
 */
using AlvoDex.Model.LogoModel;

namespace AlvoDex.Business.Abstract
{
    public interface IParameterService
    {
        ErpParameterSelectListModel selectErpParameterSelectList();
    }
}
