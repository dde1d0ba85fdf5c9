using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Uow;

namespace Oblalix.Web.Common {
    /// <summary>
    /// 一个应用服务基类。
    /// </summary>
    /// <typeparam name="TEntity">指定的实体类型。</typeparam>
    /// <typeparam name="TGetOutputDto">指定的通用输出数据类型。</typeparam>
    /// <typeparam name="TKey">指定的主键类型。</typeparam>
    /// <typeparam name="TGetListInput">指定的列表输入数据类型。</typeparam>
    /// <typeparam name="TCreateInput">指定的新建输入数据类型。</typeparam>
    public abstract class OneAppService<TEntity, TGetOutputDto, TKey, TGetListInput, TCreateInput>
        : OneAppService<TEntity, TGetOutputDto, TGetOutputDto, TKey, TGetListInput, TCreateInput, TCreateInput>
        where TEntity : class, IEntity<TKey>, ISoftDelete
        where TGetOutputDto : IEntityDto<TKey> {
        /// <summary>
        /// 构造器。
        /// </summary>
        /// <param name="repository">指定的仓储实现。</param>
        protected OneAppService(IRepository<TEntity, TKey> repository)
            : base(repository) {
        }
    }
}
