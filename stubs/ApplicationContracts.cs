// Stand-in for ABP's Volo.Abp.Ddd.Application.Contracts: the DTO bases, request and result types and the CRUD service contract.
using Volo.Abp.Data;

namespace Volo.Abp.Application.Dtos
{
    public interface IEntityDto
    {
    }

    public interface IEntityDto<TKey> : IEntityDto
    {
        TKey Id { get; set; }
    }

    public abstract class EntityDto<TKey> : IEntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    public abstract class ExtensibleFullAuditedEntityDto<TKey> : EntityDto<TKey>
    {
        public DateTime CreationTime { get; set; }
        public Guid? CreatorId { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public Guid? LastModifierId { get; set; }
        public bool IsDeleted { get; set; }
        public Guid? DeleterId { get; set; }
        public DateTime? DeletionTime { get; set; }
        public ExtraPropertyDictionary ExtraProperties { get; set; } = new();
    }

    public interface ILimitedResultRequest
    {
        int MaxResultCount { get; set; }
    }

    public interface IPagedResultRequest : ILimitedResultRequest
    {
        int SkipCount { get; set; }
    }

    public interface ISortedResultRequest
    {
        string Sorting { get; set; }
    }

    public class PagedAndSortedResultRequestDto : IPagedResultRequest, ISortedResultRequest
    {
        public virtual string Sorting { get; set; }
        public virtual int SkipCount { get; set; }
        /// <summary>
        /// This stub has no validation of MaxResultCount, unlike ABP, which rejects values below 1
        /// or above the maximum allowed count.
        /// </summary>
        public virtual int MaxResultCount { get; set; } = 10;
    }

    public class PagedResultDto<T>(long totalCount, IReadOnlyList<T> items)
    {
        public long TotalCount { get; set; } = totalCount;

        public IReadOnlyList<T> Items { get; set; } = items;
    }
}

namespace Volo.Abp.Application.Services
{
    using Volo.Abp.Application.Dtos;

    public interface ICrudAppService<TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    {
        Task<TGetOutputDto> GetAsync(TKey id);
        Task<PagedResultDto<TGetListOutputDto>> GetListAsync(TGetListInput input);
        Task<TGetOutputDto> CreateAsync(TCreateInput input);
        Task<TGetOutputDto> UpdateAsync(TKey id, TUpdateInput input);
        Task DeleteAsync(TKey id);
    }
}
