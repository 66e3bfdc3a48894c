using System.ServiceModel;

namespace Services.PublishSubscribe.Contracts
{
    /// <summary>
    /// Subscription to a service's callbacks: to one callback operation by its name, or to all of them.
    /// </summary>
    [ServiceContract]
    public interface ISubscriptionContract
    {
        [OperationContract(Name = "SubscribeAll")]
        void Subscribe();

        [OperationContract]
        void Subscribe(string eventOperation);

        [OperationContract(Name = "UnsubscribeAll")]
        void Unsubscribe();

        [OperationContract]
        void Unsubscribe(string eventOperation);
    }
}
