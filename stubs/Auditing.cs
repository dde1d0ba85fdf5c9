// Stand-in for ABP's Volo.Abp.Auditing.Contracts: the DisableAuditing marker.
namespace Volo.Abp.Auditing;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property)]
public class DisableAuditingAttribute : Attribute
{
}
