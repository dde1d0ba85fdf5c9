// Stand-in for ABP's Volo.Abp.EventBus.Abstractions: the distributed event bus contract.
namespace Volo.Abp.EventBus.Distributed;

public interface IDistributedEventBus
{
}
