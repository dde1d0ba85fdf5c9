namespace Oblalix.Web.Common;

/// <summary>
/// 更纯净的AppService,需要时继承.一般需要一个 HardDelete
/// </summary>
/// <typeparam name="TKey"></typeparam>
public interface IPureAppService<TEntityDto, TKey>
{
    /// <summary>
    /// 获取更新实体,需登录权限
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<OptionalResult<TEntityDto>> GetUpdateInputAsync(TKey id);

    /// <summary>
    /// 批量创建
    /// </summary>
    /// <param name="createInputs"></param>
    /// <returns></returns>
    Task<int> CreateManyItemAsync(IEnumerable<TEntityDto> createInputs);

    /// <summary>
    /// 物理删除
    /// </summary>
    /// <param name="id"></param>
    Task<bool> HardDeleteAsync(TKey id);

    /// <summary>
    /// 物理批量删除
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    Task<int> HardDeleteManyAsync(IEnumerable<TKey> ids);
}
