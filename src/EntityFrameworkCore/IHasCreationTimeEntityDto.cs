namespace Oblalix.Web.Common.EntityFrameworkCore.EntityFrameworkCore;

/// <summary>
/// An entity DTO with a creation time, the default sort of OneAppService's lists.
/// </summary>
public interface IHasCreationTimeEntityDto<TKey> : IEntityDto<TKey>
{
    DateTime CreationTime { get; set; }
}
