/*
 * Declares plain enumerations with no behaviour: forecast model choices, frequency codes and log
 * categories in one namespace, and database provider, package and program identifiers in another.
 * Most members carry explicit values, so anything that stores them as numbers depends on those
 * values staying fixed.
 */
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.OracleClient;
using System.Data.SqlClient;
using Dorlevel.Framework.SsoService.SsoContracts;

namespace MelvoVio
{
    public enum ForecastType
    {
        ftyARIMA = 0,
        ftyBATS = 1,
        ftyNNAR = 2,
        ftyProphet = 3,
        ftymSSA = 4,
        ftyATA = 5
    }

    public enum ProphetFreqType
    {
        Y = 0,
        Q = 1,
        M = 2,
        W = 3,
        D = 4
    }

    public enum LogType
    {
        OperationLog,
        MethodLog,
        ExceptionLog
    }
}

namespace BriraRia
{
    /// <summary>
    /// The prediction engine compares only against MsSql and builds the other style of date
    /// arithmetic for any other value.
    /// </summary>
    public enum DorlevelDBProvider
    {
        MsSql = 0,
        Oracle = 2
    }

    public enum DorlevelPack
    {
        Enterprise = 0,
        Standard = 1,
        Entegre = 2
    }

    public enum DorlevelProgram
    {
        npProf = 0,
        npDemirbas = 1,
        npPersonel = 2,
        npIsletme = 3,
        npMuhPaket = 4,
        npNDI = 5,
        npYedek2 = 6,
        npYedek3 = 7,
        npYedek4 = 8,
        npDorlevel = 9
    }
}
