/*
 * Extends ABP's CrudAppService into an abstract base that adds bulk insert and hard delete helpers
 * for any entity and DTO pair keyed by TKey. The bulk insert maps DTOs to entities, stamps the
 * current tenant, and writes the entities through the repository in fixed chunks. Both delete
 * paths first look entities up through the repository queryable. When the entity type supports
 * soft delete, they turn off the soft-delete data filter around the delete, and the multi-row path
 * also lifts the tenant filter for host callers. Every added method carries
 * RemoteService(IsEnabled = false), so none is exposed by ABP's auto API, and GetUpdateInputAsync
 * only throws until a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Common
{
    public abstract class PureAppService<TEntity, TEntityDto, TKey> : CrudAppService<TEntity, TEntityDto, TKey>, IPureAppService<TEntityDto, TKey>
            where TEntity : class, IEntity<TKey>
            where TEntityDto : IEntityDto<TKey>
    {
        /// <summary>
        /// 菜单权限过滤名称,在getList,get,create,update,del,excludeField,MenuAttribute中应用
        /// </summary>
        protected virtual string MenuPolicyName { get; set; } = default!;

        protected PureAppService(IRepository<TEntity, TKey> repository)
          : base(repository)
        {
        }

        /// <summary>
        /// 重写Get接口，歀见components.tsx 的 <see cref="GenProUIService" />的apiPath，自行实现get接口
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        [HttpGet]
        [Volo.Abp.RemoteService(IsEnabled = false)]
        public virtual async Task<OptionalResult<TEntityDto>> GetUpdateInputAsync(TKey id)
        {
            // Always fails with a user-facing message that includes the id, so any subclass that
            // relies on this lookup must override it.
            throw new UserFriendlyException($"根据id获取单条记录详情没有实现:{id}");
        }

        /// <summary>
        /// 批量创建，自已在组成一个能转换为<seealso cref="CreateInputDto"/>
        /// </summary>
        /// <param name="createInputs"></param>
        /// <returns></returns>
        [HttpPost]
        [Volo.Abp.RemoteService(IsEnabled = false)]
        public virtual async Task<int> CreateManyItemAsync(IEnumerable<TEntityDto> createInputs)
        {
            // A null mapping result becomes an empty list, in which case the method returns 0
            // without calling the repository.
            var entities = ObjectMapper.Map<IEnumerable<TEntityDto>, IEnumerable<TEntity>>(createInputs)?.ToList() ?? new List<TEntity>();
            // Tenant ids are stamped only when a tenant is active, and host calls keep the
            // entities exactly as mapped.
            if (CurrentTenant?.Id != null)
            {
                foreach (var item in entities)
                {
                    TryToSetTenantId(item);
                }
            }

            if (entities.Any())
            {
                // Rows are written in chunks of 100, each saved at once. For example, 250 entities
                // give offsets 0, 100 and 200 with chunks of 100, 100 and 50, so the method
                // returns 250.
                int batchSize = 100;

                int inserted = 0;

                for (int offset = 0; offset < entities.Count; offset += batchSize)
                {
                    var chunk = entities.Skip(offset).Take(batchSize).ToList();

                    await Repository.InsertManyAsync(chunk, autoSave: true);

                    inserted += chunk.Count;
                }

                return inserted;
            }

            return 0;
        }

        /// <summary>
        /// 无条件硬删除一条记录(无论IsHardDelete=true或false)，修复HardDeleteManyAsync无批量栏位，其它方法都需要拆借库逻辑的问题
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete]
        [Volo.Abp.RemoteService(IsEnabled = false)]
        public virtual async Task<bool> HardDeleteAsync(TKey id)
        {
            // A null id fails with ArgumentNullException before the try block, so this error
            // reaches the caller unwrapped.
            ArgumentNullException.ThrowIfNull(id);
            try
            {
                var queryable = await Repository.GetQueryableAsync();
                // The lookup runs with the ambient data filters still on, so a row those filters
                // hide counts as absent and the method returns false.
                var entity = await AsyncExecuter.FirstOrDefaultAsync(queryable.Where(x => x.Id.Equals(id)));
                if (entity == null)
                {
                    return false;
                }
                // Tests the runtime type of the loaded instance, and only in this branch is the
                // soft-delete filter off while the delete is saved immediately.
                if (entity is ISoftDelete)
                {
                    using (DataFilter.Disable<ISoftDelete>())
                    {
                        await Repository.DeleteAsync(entity, autoSave: true);
                    }
                    return true;
                }
                // Entities without soft delete are removed with autoSave false, which leaves
                // saving to the surrounding unit of work.
                await Repository.DeleteAsync(entity, autoSave: false);
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or delete becomes a warning-level
                // UserFriendlyException that carries the original message but no inner exception.
                throw new UserFriendlyException($"删除记录失败: {ex.Message}", code: null, null, innerException: null, Microsoft.Extensions.Logging.LogLevel.Warning);
            }
            return true;
        }

        /// <summary>
        /// 无条件硬删除多条记录(忽略IsHardDelete=true还是false)，修复HardDeleteManyAsync无批量栏位，其它方法都需要拆借库逻辑的问题
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [HttpDelete]
        [Volo.Abp.RemoteService(IsEnabled = false)]
        public virtual async Task<int> HardDeleteManyAsync(IEnumerable<TKey> ids)
        {
            var count = 0;
            // Tenant filtering is off for the lookup only for the host, so a tenant caller
            // matches and deletes only its own rows.
            using (CurrentTenant.Id == null ? DataFilter.Disable<IMultiTenant>() : null)
            {
                var queryable = await Repository.GetQueryableAsync();
                // Each matching row is loaded once however often its id repeats. So ids {1, 1, 2}
                // with both rows present give a count of 2, and empty ids give 0.
                var allEntities = await AsyncExecuter.ToListAsync(queryable.Where(x => ids.Contains(x.Id)));

                count = allEntities.Count;
                if (allEntities.Any())
                {
                    // 因为这里无法判断实例TEntity是否有实现ISoftDelete,当然也可以使用继承类型System.Reflection.TypeExtensions.IsAssignableTo，但.NStandard.Reflection针对abp路由会存在些问题
                    if (typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)))
                    {
                        using (DataFilter.Disable<ISoftDelete>())
                        {
                            await Repository.DeleteManyAsync(allEntities, autoSave: true);
                        }
                        // The returned count is taken before deleting; the rows are saved while
                        // the soft-delete filter is still off, so they go for good.
                        return count;
                    }

                    // Without soft-delete support, the rows are deleted with autoSave false, and
                    // the count taken before deletion is returned after the using block ends.
                    await Repository.DeleteManyAsync(allEntities, autoSave: false);
                }
            }
            return count;
        }

    }
}
