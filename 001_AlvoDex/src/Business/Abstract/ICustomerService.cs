/*
 * Contract for customer lookups: a filtered list of payment customers wrapped in a data result,
 * the customer form, and group codes.
 */
using AlvoDex.Model;
using AlvoDex.Model.ClientModels;
using AlvoDex.Model.Results;

namespace AlvoDex.Business.Abstract
{
    public interface ICustomerService
    {
        IDataResult<string> SelectSheetPaymentCustomers(CustomerSelectModel customerSelectModel);
        string OpenCustomerForm();
        GroupCodeModel SelectGroupCodes();
    }
}
