using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Services;

namespace Oblalix.Web.Common;

/// <summary>
/// Extends the ABP CRUD contract with unpaged lists, cloning, permanent deletion, bulk writes,
/// enable/disable and spreadsheet import/export.
/// </summary>
public interface IOneAppService<TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
    : ICrudAppService<TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
{
    #region 新增添加的类

    /// <summary>
    /// 获取不分页列表
    /// </summary>
    Task<List<TGetListOutputDto>> GetListNopagedAsync();

    /// <summary>
    /// 获取可更新传入的实体,用于前端 Modal 等修改返回
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<TUpdateInput> GetCreateUpdateInputAsync(TKey id);

    /// <summary>
    /// 获取更详细信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<OptionalResult<TUpdateInput>> GetDetailAsync(TKey id);

    /// <summary>
    /// 获取更新实体,需登录权限
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<OptionalResult<TUpdateInput>> GetUpdateInputAsync(TKey id);

    /// <summary>
    /// 根据ids 查询多条数据
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    Task<List<TGetListOutputDto>> GetListByMultipleIdAsync(IEnumerable<TKey> ids);

    /// <summary>
    /// 克隆 Item
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<TGetOutputDto> CloneItemAsync(TKey id);

    #endregion 新增添加的类

    #region 物理方法区域

    /// <summary>
    /// 物理删除,在仓库的外面添加
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<bool> HardDeleteAsync(TKey id);

    /// <summary>
    /// 物理删除
    /// </summary>
    /// <param name="entityDto"></param>
    /// <returns></returns>
    Task<bool> HardDeleteAsync(TGetOutputDto entityDto);

    /// <summary>
    /// 物理批量删除
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    Task<int> HardDeleteManyAsync(IEnumerable<TKey> ids);

    /// <summary>
    /// 批量创建DTO,列表数据输出到EF保存
    /// </summary>
    /// <param name="entityDtos"></param>
    /// <returns></returns>
    Task<int> CreateManyDataAsync(IEnumerable<TGetOutputDto> entityDtos);

    /// <summary>
    /// 批量创建,适用于输入增加调用时
    /// </summary>
    /// <param name="entityDtos"></param>
    /// <returns></returns>
    Task<int> CreateManyItemAsync(IEnumerable<TCreateInput> entityDtos);

    /// <summary>
    ///  批量更新
    /// </summary>
    /// <param name="entityDtos"></param>
    /// <returns></returns>
    Task<int> UpdateManyOutputAsync(IEnumerable<TGetOutputDto> entityDtos);

    /// <summary>
    ///  批量更新
    /// </summary>
    /// <param name="listOutputs"></param>
    /// <returns></returns>
    Task<int> UpdateManyListAsync(IEnumerable<TGetListOutputDto> listOutputs);

    #endregion 物理方法区域

    #region abp扩展

    /// <summary>
    /// The key here is always a Guid, whatever TKey is; targetStatus defaults to true, so enabling
    /// is the default. Returns a count.
    /// </summary>
    Task<int> DisableOrEnableAsync(Guid id, bool targetStatus = true);

    #endregion abp扩展

    #region 导出
    /// <summary>
    /// 导出列表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    Task<byte[]> DownloadExcelAsync(TGetListInput input, string fileName, bool isColumnWritten = true);


    /// <summary>
    /// 导出列表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    Task<IActionResult> DownloadExcel2022Async(TGetListInput input, string fileName, bool isColumnWritten = true);

    /// <summary>
    /// 导入列表
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    Task<bool> ImportExcelAsync(string filePath);
    #endregion
}
