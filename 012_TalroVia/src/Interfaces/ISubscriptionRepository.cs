/*
 * Subscription repository that adds a lookup by token.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface ISubscriptionRepository : IGenericRepository<Subscription>, IBaseRepository
    {
        Subscription GetByToken(string token);
    }
}
