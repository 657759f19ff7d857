/*
 * Contract for opening the bank form, as a receipt or not, and for listing contracts.
 */
using AlvoDex.Model;

namespace AlvoDex.Business.Abstract
{
    public interface IBankService
    {
        string OpenBanklForm(bool isReceipt);
        string SelectContractList();
    }
}
