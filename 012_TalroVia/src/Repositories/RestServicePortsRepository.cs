/*
 * Repository for RestServicePorts that adds nothing to GenericRepository; its constructor only
 * calls the base constructor.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;

namespace TalroVia.Repositories
{
    public class RestServicePortsRepository : GenericRepository<RestServicePorts>
    {
        public RestServicePortsRepository() : base() { }
    }
}
