// Stand-in for ABP's Volo.Abp.Ddd.Application: the application service bases and the module that sets up the host parts.
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Uow;

namespace Volo.Abp.Application.Services
{
    public abstract class ApplicationService : ITransientDependency
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

        protected IObjectMapper ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper>();
        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();
        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
        protected IDataFilter DataFilter => LazyServiceProvider.LazyGetRequiredService<IDataFilter>();
        protected IUnitOfWorkManager UnitOfWorkManager => LazyServiceProvider.LazyGetRequiredService<IUnitOfWorkManager>();
    }

    public abstract class CrudAppService<TEntity, TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>(
        IRepository<TEntity, TKey> repository)
        : ApplicationService, ICrudAppService<TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        where TEntity : class, IEntity<TKey>
        where TGetOutputDto : IEntityDto<TKey>
        where TGetListOutputDto : IEntityDto<TKey>
    {
        protected IRepository<TEntity, TKey> Repository { get; } = repository;

        public virtual async Task<TGetOutputDto> GetAsync(TKey id)
            => ObjectMapper.Map<TEntity, TGetOutputDto>(await Repository.GetAsync(id));

        /// <summary>
        /// Unlike ABP's CrudAppService, none of these methods checks permissions. A list input
        /// without Sorting keeps the rows' stored order here, where ABP applies a default order to
        /// limited requests.
        /// </summary>
        public virtual async Task<PagedResultDto<TGetListOutputDto>> GetListAsync(TGetListInput input)
        {
            var query = await Repository.GetQueryableAsync();
            var totalCount = await AsyncExecuter.CountAsync(query);
            query = ApplyPaging(ApplySorting(query, input), input);
            return new PagedResultDto<TGetListOutputDto>(totalCount, await MapToGetListOutputDtosAsync(await AsyncExecuter.ToListAsync(query)));
        }

        public virtual async Task<TGetOutputDto> CreateAsync(TCreateInput input)
        {
            var entity = ObjectMapper.Map<TCreateInput, TEntity>(input);
            TryToSetTenantId(entity);
            await Repository.InsertAsync(entity, autoSave: true);
            return ObjectMapper.Map<TEntity, TGetOutputDto>(entity);
        }

        public virtual async Task<TGetOutputDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            var entity = ObjectMapper.Map(input, await Repository.GetAsync(id));
            await Repository.UpdateAsync(entity, autoSave: true);
            return ObjectMapper.Map<TEntity, TGetOutputDto>(entity);
        }

        public virtual Task DeleteAsync(TKey id) => Repository.DeleteAsync(id);

        /// <summary>
        /// Orders by the input's Sorting when it has one; otherwise the query keeps its order.
        /// </summary>
        protected virtual IQueryable<TEntity> ApplySorting(IQueryable<TEntity> query, TGetListInput input)
            => input is ISortedResultRequest { Sorting: { Length: > 0 } sorting } ? query.OrderBy(sorting) : query;

        protected virtual IQueryable<TEntity> ApplyPaging(IQueryable<TEntity> query, TGetListInput input) => input switch
        {
            IPagedResultRequest paged => query.PageBy(paged.SkipCount, paged.MaxResultCount),
            ILimitedResultRequest limited => query.Take(limited.MaxResultCount),
            _ => query
        };

        protected virtual Task<List<TGetListOutputDto>> MapToGetListOutputDtosAsync(List<TEntity> entities)
            => Task.FromResult(entities.Select(ObjectMapper.Map<TEntity, TGetListOutputDto>).ToList());

        /// <summary>
        /// Stamps the current tenant's id on a multi-tenant entity; outside a tenant it does nothing.
        /// </summary>
        protected virtual void TryToSetTenantId(TEntity entity)
        {
            if (entity is IMultiTenant && CurrentTenant.Id != null)
            {
                entity.GetType().GetProperty(nameof(IMultiTenant.TenantId))?.SetValue(entity, CurrentTenant.Id);
            }
        }
    }

    public abstract class CrudAppService<TEntity, TEntityDto, TKey>(IRepository<TEntity, TKey> repository)
        : CrudAppService<TEntity, TEntityDto, TEntityDto, TKey, PagedAndSortedResultRequestDto, TEntityDto, TEntityDto>(repository)
        where TEntity : class, IEntity<TKey>
        where TEntityDto : IEntityDto<TKey>
    {
    }
}

namespace Volo.Abp.Application
{
    using Volo.Abp.Application.Services;

    /// <summary>
    /// Host part: registers application services so that they get LazyServiceProvider when resolved, and
    /// the in-memory repository of every entity type.
    /// </summary>
    public class AbpDddApplicationModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            var registrars = context.Services.GetConventionalRegistrars();
            registrars[registrars.FindIndex(r => r.GetType() == typeof(DefaultConventionalRegistrar))] = new ApplicationServiceRegistrar();
        }

        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // ABP's application module registers no repository. Here one in-memory store per
            // entity type, registered as a singleton, holds the rows for the application's whole
            // life.
            context.Services.AddSingleton(typeof(IRepository<,>), typeof(InMemoryRepository<,>));
        }

        private sealed class ApplicationServiceRegistrar : DefaultConventionalRegistrar
        {
            protected override ServiceDescriptor CreateServiceDescriptor(Type implementationType, object serviceKey, Type exposingServiceType,
                List<ServiceIdentifier> allExposingServiceTypes, ServiceLifetime lifeTime)
            {
                if (!typeof(ApplicationService).IsAssignableFrom(implementationType))
                {
                    return base.CreateServiceDescriptor(implementationType, serviceKey, exposingServiceType, allExposingServiceTypes, lifeTime);
                }
                return ServiceDescriptor.Describe(exposingServiceType, provider =>
                {
                    var service = (ApplicationService)ActivatorUtilities.CreateInstance(provider, implementationType);
                    service.LazyServiceProvider = provider.GetRequiredService<IAbpLazyServiceProvider>();
                    return service;
                }, lifeTime);
            }
        }
    }
}
