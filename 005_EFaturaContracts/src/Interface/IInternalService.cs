using System.ServiceModel;

namespace EFaturaContracts.Interface
{
    /// <summary>
    /// The e-invoice web service's internal WCF endpoint (InternalService, hosted by InternalServiceHostFactory)
    /// </summary>
    [ServiceContract]
    public interface IInternalService
    {
        [OperationContract]
        string Ping();
    }
}
