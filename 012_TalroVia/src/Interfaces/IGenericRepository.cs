/*
 * Generic entity access: lookup by an int or string id, a full listing, add, update and delete
 * each returning a bool, query execution, and the table name.
 */
namespace TalroVia.Interfaces
{
    public interface IGenericRepository<T> : IBaseRepository
    {
        T GetById(int id);

        T GetById(string id);

        IEnumerable<T> GetAll();

        bool Add(T entity);

        bool Update(T entity);

        bool Delete(T entity);

        IEnumerable<T> GetRecordsByQuery(string query);

        string GetTableName();

    }
}
