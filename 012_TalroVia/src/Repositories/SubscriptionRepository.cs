/*
 * Adds token lookup of Subscription rows on top of the generic repository, querying whatever
 * GetTableName returns.
 */
using System.Data;
using System.Linq;
using Dapper;
using TalroVia.Interfaces;
using TalroVia.Models;

namespace TalroVia.Repositories;
public class SubscriptionRepository : GenericRepository<Subscription>, ISubscriptionRepository
{
	#region Constructor

	public SubscriptionRepository() { }

	#endregion

	#region Base Control Methods

	public Subscription GetByToken(string token)
	{
		IEnumerable<Subscription> result = null;

		try
		{
			string tableName = GetTableName();

			// The token goes in as a parameter, not as text in the query.
			string query = $"SELECT * FROM {tableName} WHERE TOKEN = @token";

			using (IDbConnection conn = CreateConnection())
			{
				result = conn.Query<Subscription>(query, new { token });
			}
		}
		catch (Exception ex)
		{
			throw;
		}

		// With several matching rows the first is returned; with none, null.
		return result?.FirstOrDefault();
	}

	#endregion

	protected override bool GetExcludeKey()
	{
		return false;
	}
}
