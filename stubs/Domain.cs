// Stand-in for ABP's Volo.Abp.Ddd.Domain: entity bases, the repository contract and an in-memory repository.
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Domain.Entities
{
    public interface IEntity
    {
    }

    public interface IEntity<TKey> : IEntity
    {
        TKey Id { get; }
    }

    public interface IHasConcurrencyStamp
    {
        string ConcurrencyStamp { get; set; }
    }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    public abstract class FullAuditedAggregateRoot<TKey> : IEntity<TKey>, ISoftDelete, IHasConcurrencyStamp
    {
        public virtual TKey Id { get; protected set; }
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
        public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");
        public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();

        protected FullAuditedAggregateRoot()
        {
        }

        protected FullAuditedAggregateRoot(TKey id)
        {
            Id = id;
        }
    }
}

namespace Volo.Abp.Domain.Repositories
{
    using Volo.Abp.Domain.Entities;

    public interface IRepository<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        Task<IQueryable<TEntity>> GetQueryableAsync();
        Task<TEntity> GetAsync(TKey id, CancellationToken cancellationToken = default);
        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
        Task HardDeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task HardDeleteAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Host part: keeps the rows of one entity type in memory, standing in for the database.
    /// </summary>
    public class InMemoryRepository<TEntity, TKey>(IDataFilter dataFilter, ICurrentTenant currentTenant)
        : IRepository<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        private readonly List<TEntity> _rows = new();

        /// <summary>
        /// Returns a filtered copy taken under the lock, not a live database query as with ABP's EF
        /// Core repository, so rows added later do not appear in it.
        /// </summary>
        public Task<IQueryable<TEntity>> GetQueryableAsync()
        {
            var softDeleteOn = dataFilter.IsEnabled<ISoftDelete>();
            var tenantId = dataFilter.IsEnabled<IMultiTenant>() ? currentTenant.Id : null;
            lock (_rows)
            {
                return Task.FromResult(_rows
                    .Where(x => !(softDeleteOn && x is ISoftDelete { IsDeleted: true }))
                    .Where(x => tenantId == null || x is not IMultiTenant multiTenant || multiTenant.TenantId == tenantId)
                    .ToList().AsQueryable());
            }
        }

        public async Task<TEntity> GetAsync(TKey id, CancellationToken cancellationToken = default)
        {
            // ABP throws EntityNotFoundException here; this stub throws a plain AbpException.
            return (await GetQueryableAsync()).FirstOrDefault(x => x.Id.Equals(id))
                ?? throw new AbpException($"There is no {typeof(TEntity).Name} with id {id}");
        }

        public async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            await InsertManyAsync(new[] { entity }, autoSave, cancellationToken);
            return entity;
        }

        public Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            foreach (var entity in entities)
            {
                // ABP takes ids from its GUID generator and fills audit fields such as CreatorId;
                // this stub gives a random Guid and only CreationTime from the local clock,
                // ignoring autoSave and the token.
                if (entity.Id is Guid id && id == Guid.Empty)
                {
                    typeof(TEntity).GetProperty(nameof(IEntity<TKey>.Id))!.SetValue(entity, Guid.NewGuid());
                }
                if (entity is Entities.Auditing.FullAuditedAggregateRoot<TKey> { CreationTime.Ticks: 0 } audited)
                {
                    audited.CreationTime = DateTime.Now;
                }
                lock (_rows)
                {
                    _rows.Add(entity);
                }
            }
            return Task.CompletedTask;
        }

        public async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            await UpdateManyAsync(new[] { entity }, autoSave, cancellationToken);
            return entity;
        }

        public Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            lock (_rows)
            {
                foreach (var entity in entities)
                {
                    // No ConcurrencyStamp check and no LastModificationTime, unlike ABP with EF
                    // Core, which rejects a stale stamp.
                    var index = _rows.FindIndex(x => x.Id.Equals(entity.Id));
                    if (index < 0)
                    {
                        throw new AbpException($"There is no {typeof(TEntity).Name} with id {entity.Id}");
                    }
                    _rows[index] = entity;
                }
            }
            return Task.CompletedTask;
        }

        public Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
            => DeleteManyAsync(new[] { entity }, autoSave, cancellationToken);

        public async Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default)
            => await DeleteAsync(await GetAsync(id, cancellationToken: cancellationToken), autoSave, cancellationToken);

        public Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            if (!typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)) || !dataFilter.IsEnabled<ISoftDelete>())
            {
                return HardDeleteAsync(entities, autoSave, cancellationToken);
            }
            lock (_rows)
            {
                foreach (var row in _rows.Where(r => entities.Any(e => e.Id.Equals(r.Id))))
                {
                    // Only IsDeleted is set; ABP also fills DeletionTime and DeleterId.
                    row.GetType().GetProperty(nameof(ISoftDelete.IsDeleted))!.SetValue(row, true);
                }
            }
            return Task.CompletedTask;
        }

        public Task HardDeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
            => HardDeleteAsync(new[] { entity }, autoSave, cancellationToken);

        public Task HardDeleteAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var ids = entities.Select(x => x.Id).ToList();
            lock (_rows)
            {
                _rows.RemoveAll(r => ids.Contains(r.Id));
            }
            return Task.CompletedTask;
        }
    }
}
