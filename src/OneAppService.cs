/*
 * Serves as a generic base for CRUD application services over soft-deletable entities. It adds
 * dynamic-string filtering and sorting for paged lists, unpaged and by-id lookups, cloning, hard
 * deletes, bulk insert and update from DTOs, Excel export and import, and a helper that runs work
 * in its own unit of work. Read paths start from Repository.GetQueryableAsync, narrow the query
 * and count it, then page and map only when rows exist. Bulk writes map DTOs to entities, stamp
 * the current tenant when one is set, and pass the list to the repository. Excel export reuses
 * GetListAsync through a temporary file, and import feeds sheet rows into CreateManyDataAsync.
 */
using Microsoft.AspNetCore.Mvc;
using Oblalix.Net.Basic;
using System.Linq.Dynamic.Core;
using Oblalix.Web.Common.EntityFrameworkCore.EntityFrameworkCore;

namespace Oblalix.Web.Common;

public abstract class OneAppService<TEntity, TGetOutputDto, TGetListOutputDto,
    TKey,
    TGetListInput,
    TCreateInput,
    TUpdateInput>(IRepository<TEntity, TKey> repository)
    : CrudAppService<TEntity, TGetOutputDto, TGetListOutputDto,
        TKey,
        TGetListInput,
        TCreateInput,
        TUpdateInput>(repository), IOneAppService<TGetOutputDto, TGetListOutputDto,
    TKey,
    TGetListInput,
    TCreateInput,
    TUpdateInput>
    where TGetOutputDto : IEntityDto<TKey>
    where TGetListOutputDto : IEntityDto<TKey>
    where TEntity : class, IEntity<TKey>, ISoftDelete
{
    /// <summary>
    /// Each helper is resolved through LazyServiceProvider only when the property is first read, so
    /// derived services that never use a helper never resolve it.
    /// </summary>
    public IAppHelper AppHelper => LazyServiceProvider.LazyGetRequiredService<IAppHelper>();
    public IFakeHelper FakeHelper => LazyServiceProvider.LazyGetRequiredService<IFakeHelper>();
    protected ILookupFilterHelper LookupFilterHelper => LazyServiceProvider.LazyGetRequiredService<ILookupFilterHelper>();
    protected IDistributedEventBus DistributedEventBus => LazyServiceProvider.LazyGetRequiredService<IDistributedEventBus>();
    public IVirtualFileProvider VirtualFileProvider => LazyServiceProvider.LazyGetRequiredService<IVirtualFileProvider>();

    protected virtual string? MenuPolicyName { get; set; }

    /// <summary>
    /// Maps a whole entity list to detail DTOs in one mapper call rather than item by item.
    /// </summary>
    protected virtual List<TGetOutputDto> MapToGetOutputDtoList(List<TEntity> entities)
        => ObjectMapper.Map<List<TEntity>, List<TGetOutputDto>>(entities);

    /// <summary>
    /// 查询列表自增排序和表达式查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost]
    [RemoteService(IsEnabled = false)]
    public override async Task<PagedResultDto<TGetListOutputDto>> GetListAsync(TGetListInput input)
    {
        // The raw predicate from the input is applied first, then the structured AndFilter
        // converted to a predicate string; each Where narrows the previous query, so both
        // conditions must hold.
        var query = await Repository.GetQueryableAsync();
        if (input is IKeywordLookupInput keywordLookupInput)
        {
            if (!keywordLookupInput.Predicate.IsNullOrWhiteSpace())
            {
                // Predicate is a System.Linq.Dynamic.Core expression string, for example Age > 3
                // && Name != null, and it is trimmed before being parsed.
                query = query.Where(keywordLookupInput.Predicate.Trim());
            }

            if (keywordLookupInput.AndFilter != null)
            {
                // LookupFilterHelper turns the AndFilter object into another predicate string; an
                // empty or whitespace result adds no condition.
                var filterPredicate = await LookupFilterHelper.AndFilterToPredicate(keywordLookupInput.AndFilter);
                if (!string.IsNullOrWhiteSpace(filterPredicate))
                {
                    query = query.Where(filterPredicate.Trim());
                }
            }
        }

        // Counting runs on the filtered query before sorting and paging, so totalCount reflects
        // every match and not just one page; when it is zero the data query is skipped and an
        // empty item list is returned.
        var totalCount = await AsyncExecuter.CountAsync(query);
        var items = new List<TGetListOutputDto>();
        if (totalCount > 0)
        {
            if (input is ISortedResultRequest sorted)
            {
                // 如果提供了排序字段，应用排序
                if (!sorted.Sorting.IsNullOrWhiteSpace())
                {
                    // Sorting is a dynamic order string such as Name desc, Id; when it is blank,
                    // the fallback becomes CreationTime desc because nameof yields only the member
                    // name.
                    query = query.OrderBy(sorted.Sorting);
                }
                else
                {
                    // 默认按创建时间降序
                    query = query.OrderBy(nameof(IHasCreationTimeEntityDto<long>.CreationTime)+" desc");
                }
            }
            // The base ApplySorting and ApplyPaging run after the ordering above; paging comes
            // last so that it cuts the already ordered sequence.
            query = ApplySorting(query, input);

            query = ApplyPaging(query, input);

            var entitys = await AsyncExecuter.ToListAsync(query);
            items = await MapToGetListOutputDtosAsync(entitys);
        }

        return new PagedResultDto<TGetListOutputDto>(
            totalCount,
            items
        );
    }

    /// <summary>
    /// 查询列表不分页
    /// </summary>
    /// <returns></returns>
    [HttpGet]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<List<TGetListOutputDto>> GetListNopagedAsync()
    {
        // Returns every row the repository's default filters allow, with no filter, sort or
        // paging; the count only avoids running the list query when the table is empty.
        var query = await Repository.GetQueryableAsync();
        var totalCount = await AsyncExecuter.CountAsync(query);
        var items = new List<TGetListOutputDto>();
        if (totalCount > 0)
        {
            var entitys = await AsyncExecuter.ToListAsync(query);
            items = await MapToGetListOutputDtosAsync(entitys);
        }

        return items;
    }

    [HttpGet]
    [RemoteService(IsEnabled = false)]
    public override async Task<TGetOutputDto> GetAsync(TKey id)
        => await base.GetAsync(id);

    /// <summary>
    /// Always throws a UserFriendlyException that names the requested id; a derived service
    /// overrides it to return real detail.
    /// </summary>
    [HttpGet]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<OptionalResult<TUpdateInput>> GetDetailAsync(TKey id)
    {
        throw new UserFriendlyException($"根据id获取单条记录详情没有实现:{id}");
    }

    [HttpGet]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<TUpdateInput> GetCreateUpdateInputAsync(TKey id)
    {
        await Task.CompletedTask;
        throw new UserFriendlyException("根据id获取单条记录详情没有实现");
    }

    /// <summary>
    /// 获取明细
    /// 编辑界面需要使用的方法，返回详情
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [HttpGet]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<OptionalResult<TUpdateInput>> GetUpdateInputAsync(TKey id)
    {
        await Task.CompletedTask;
        throw new UserFriendlyException("获取明细没有实现");
    }

    [HttpPost]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<List<TGetListOutputDto>> GetListByMultipleIdAsync(IEnumerable<TKey> ids)
    {
        var items = new List<TGetListOutputDto>();
        // A null ids collection yields an empty list instead of throwing; Where returns each
        // matching entity once, so duplicate ids do not duplicate rows.
        if (ids != null)
        {
            var query = await Repository.GetQueryableAsync();
            query = query.Where(x => ids.Contains(x.Id));
            var entitys = await AsyncExecuter.ToListAsync(query);
            if (entitys != null)
            {
                items = await MapToGetListOutputDtosAsync(entitys);
            }
        }
        return items;
    }

    [HttpGet]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<TGetOutputDto> CloneItemAsync(TKey id)
    {
        // Reads the stored record as a detail DTO and maps it to a create input, then clears
        // identity fields so the copy goes in as a new record.
        var detaildto = await GetAsync(id);
        var input = ObjectMapper.Map<TGetOutputDto, TCreateInput>(detaildto);
        if (input is IStandardDto model)
        {
            // A fresh UniqueId keeps the clone from sharing the source record's unique identifier.
            model.UniqueId = await AppHelper.CreateUniqueIdAsync();
        }

        if (input is ICanSetIdDto cloneModel)
        {
            // Resetting Id to Guid.Empty keeps the source key out of the create path.
            cloneModel.Id = Guid.Empty;
        }

        //使用CreateAsync方法，带权限验证,会自动初始化租户
        return await CreateAsync(input);
    }

    [HttpDelete]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<bool> HardDeleteAsync(TKey id)
    {
        // For value-type keys such as Guid or int this comparison is never true, so the check only
        // matters for reference-type keys such as string.
        if (id == null)
        {
            throw new ArgumentNullException(nameof(id));
        }

        try
        {
            var query = await Repository.GetQueryableAsync();
            // The repository receives a query narrowed to the id rather than a loaded entity; true
            // is returned whenever no exception is raised, including when no row matched.
            await Repository.HardDeleteAsync(query.Where(x => x.Id.Equals(id)));
            return true;
        }
        catch (Exception e)
        {
            // A repository failure is rethrown as a UserFriendlyException that carries only the
            // original message text.
            throw new UserFriendlyException($"删除记录失败: {e.Message}");
        }
    }

    [HttpDelete]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<bool> HardDeleteAsync(TGetOutputDto entityDto)
    {
        // The tenant data filter is off for this scope. The entity is rebuilt from the DTO rather
        // than loaded, so the delete works from the key and values the mapping copies.
        using (DataFilter.Disable<IMultiTenant>())
        {
            var entity = ObjectMapper.Map<TGetOutputDto, TEntity>(entityDto);
            await Repository.HardDeleteAsync(entity);
            return true;
        }
    }

    [HttpDelete]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<int> HardDeleteManyAsync(IEnumerable<TKey> ids)
    {
        ArgumentNullException.ThrowIfNull(ids, nameof(ids));
        // Duplicate ids are removed first so the same id is not counted twice; an empty list
        // returns 0 without touching the database.
        var dataList = ids.Distinct().ToList();
        if (dataList.Count == 0)
        {
            return 0;
        }

        var count = 0;
        // With no current tenant, the tenant filter is disabled so rows of any tenant can match.
        // Inside a tenant the using receives null, which C# allows, and the filter stays on.
        using (CurrentTenant.Id == null ? DataFilter.Disable<IMultiTenant>() : null)
        {
            var query = await Repository.GetQueryableAsync();
            foreach (var id in dataList)
            {
                var idQuery = query.Where(x => x.Id.Equals(id));
                // Rows are counted per id before deleting, so the result totals rows actually
                // matched; for example, ids {a, a, b} where only a exists yields 1.
                var num = await AsyncExecuter.CountAsync(idQuery);
                if (num > 0)
                {
                    //使用物理删除,注意数据权限验证
                    await Repository.HardDeleteAsync(idQuery);
                    count += num;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// 创建多个
    /// <para>返回添加成功的记录数量</para>
    /// </summary>
    /// <param name="createInputs"></param>
    /// <returns></returns>
    [HttpPost]
    [RemoteService(IsEnabled = true)]
    public virtual async Task<int> CreateManyDataAsync(IEnumerable<TGetOutputDto> createInputs)
    {
        IEnumerable<TEntity> list = ObjectMapper.Map<IEnumerable<TGetOutputDto>, IEnumerable<TEntity>>(createInputs);
        if (CurrentTenant?.Id != null)
        {
            foreach (TEntity item in list)
            {
                // TryToSetTenantId is the base service's hook for writing the current tenant onto
                // an entity; it runs only when a tenant is active.
                TryToSetTenantId(item);
            }
        }

        // The second argument asks the repository to save at once. The returned number is the
        // count of mapped entities, not a database-reported row count.
        await Repository.InsertManyAsync(list, true);
        return list.Count();
    }

    [HttpPost]
    [RemoteService(IsEnabled = true)]
    public virtual async Task<int> CreateManyItemAsync(IEnumerable<TCreateInput> createInputs)
    {
        // Follows the same flow as CreateManyDataAsync but starts from create inputs, so only the
        // fields that the create mapping fills reach the entities.
        IEnumerable<TEntity> list = ObjectMapper.Map<IEnumerable<TCreateInput>, IEnumerable<TEntity>>(createInputs);
        if (CurrentTenant?.Id != null)
        {
            foreach (TEntity item in list)
            {
                TryToSetTenantId(item);
            }
        }

        await Repository.InsertManyAsync(list, true);
        return list.Count();
    }
    

    [HttpPut]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<int> UpdateManyListAsync(IEnumerable<TGetListOutputDto> listOutputs)
    {
        // Entities are built from list DTOs and handed to UpdateManyAsync without loading the
        // stored rows first; the result is the count of mapped entities.
        IEnumerable<TEntity> list = ObjectMapper.Map<IEnumerable<TGetListOutputDto>, IEnumerable<TEntity>>(listOutputs);
        if (CurrentTenant?.Id != null)
        {
            foreach (TEntity entity in list)
            {
                TryToSetTenantId(entity);
            }
        }

        await Repository.UpdateManyAsync(list);
        return list.Count();
    }

    [HttpPut]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<int> UpdateManyOutputAsync(IEnumerable<TGetOutputDto> outputDtos)
    {
        // Follows the same update flow as UpdateManyListAsync, starting from detail DTOs.
        IEnumerable<TEntity> list = ObjectMapper.Map<IEnumerable<TGetOutputDto>, IEnumerable<TEntity>>(outputDtos);
        if (CurrentTenant?.Id != null)
        {
            foreach (TEntity item in list)
            {
                TryToSetTenantId(item);
            }
        }

        await Repository.UpdateManyAsync(list);
        return list.Count();
    }

    [HttpPut]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<int> DisableOrEnableAsync(Guid id, bool targetStatus = true)
    {
        await Task.CompletedTask;
        // Always throws; a derived service overrides this to toggle a record's status.
        throw new UserFriendlyException("禁用或启用记录没有实现");
    }

    /// <summary>
    /// 文件下載
    /// </summary>
    /// <returns></returns>
    /// <exception cref="UserFriendlyException"></exception>
    [HttpPost]
    [RemoteService(IsEnabled = false)]
    public virtual async Task<byte[]> DownloadExcelAsync(TGetListInput input, string fileName,
        bool isColumnWritten = true)
    {
        if (input == null)
        {
            throw new UserFriendlyException("输入参数不能为空");
        }

        // A blank file name becomes the DTO type name plus 导出_ plus a generated id plus .xlsx; for
        // example, a type named ProductDto gives ProductDto导出_ followed by the id.
        if (string.IsNullOrWhiteSpace(fileName))
        {
            var strUid = await AppHelper.CreateUniqueIdAsync();
            fileName = $"{typeof(TGetOutputDto).Name}导出_{strUid}.xlsx";
        }

        // The temporary path is built once here, so the finally block below deletes exactly the
        // file that was written.
        var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);

        try
        {
            // 从服务器获取列表数据
            var list = await GetListAsync(input);
            // Because the export reuses GetListAsync, it is bounded by the input's paging: only
            // the returned page of items becomes DataTable rows.
            var dataTable = XmlExcelHelper.Instance.ListToDataTable(list.Items);

            // 生成Excel文件
            await GenerateExcelFileAsync(filePath, dataTable, isColumnWritten);

            // 读取文件内容并返回
            return await ReadFileContentsAsync(filePath);
        }
        catch (Exception ex)
        {
            // Every failure, including the UserFriendlyExceptions raised while reading the file,
            // is rewrapped with a download-error prefix; the finally block still removes the
            // temporary file.
            throw new UserFriendlyException($"文件下载异常: {ex.Message}");
        }
        finally
        {
            // 无论成功还是失败，都确保临时文件被删除
            DeleteFileIfExists(filePath);
        }
    }

    /// <summary>
    /// 生成Excel文件
    /// </summary>
    private async Task GenerateExcelFileAsync(string filePath, DataTable dataTable, bool isColumnWritten)
    {
        // Writes a single styled sheet named Sheet1, passing isColumnWritten through unchanged.
        await XmlExcelHelper.Instance.DataTableToExcelAsync(
            physicsFileTemp: filePath,
            dt: dataTable,
            workSheetName: "Sheet1",
            isColumnWritten: isColumnWritten,
            isFileStyle: true
        );
    }

    /// <summary>
    /// 读取文件内容
    /// </summary>
    private async Task<byte[]> ReadFileContentsAsync(string filePath)
    {
        // A missing file and a zero-length file both raise UserFriendlyExceptions, so the method
        // never returns an empty byte array.
        if (!File.Exists(filePath))
        {
            throw new UserFriendlyException("Excel 文件未生成");
        }

        var content = await File.ReadAllBytesAsync(filePath);

        if (content == null || content.Length == 0)
        {
            throw new UserFriendlyException("文件内容为空");
        }

        return content;
    }

    /// <summary>
    /// 安全删除文件
    /// </summary>
    private void DeleteFileIfExists(string filePath)
    {
        // The existence check lets the cleanup run even when the file was never created.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    /// <summary>
    /// 生成 Excel 文件并返回文件流
    /// </summary>
    /// <param name="input">列表查询条件</param>
    /// <param name="fileName">文件名（如 "数据导出.xlsx"）</param>
    /// <returns>Excel 文件结果</returns>
    [RemoteService(IsEnabled = false)]
    public virtual async Task<IActionResult> DownloadExcel2022Async(TGetListInput input, string fileName,
        bool isColumnWritten = true)
    {
        // The name is settled here so the same value reaches both the temporary file in
        // DownloadExcelAsync and FileDownloadName; otherwise each would generate its own id.
        if (string.IsNullOrWhiteSpace(fileName))
        {
            fileName = $"{typeof(TGetOutputDto).Name}导出_{await AppHelper.CreateUniqueIdAsync()}.xlsx";
        }

        // The exported bytes are wrapped with the application/ms-excel content type and the chosen
        // download name.
        return new FileContentResult(
            await DownloadExcelAsync(input, fileName, isColumnWritten), "application/ms-excel")
        {
            FileDownloadName = fileName
        };
    }

    /// <summary>
    /// 文件上傳
    /// </summary>
    /// <returns></returns>
    /// <exception cref="UserFriendlyException"></exception>
    [RemoteService(IsEnabled = false)]
    public virtual async Task<bool> ImportExcelAsync(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new UserFriendlyException("文件路径不能为空");
        }

        try
        {
            // Reads Sheet1 of the given path into a DataTable. Rows are enriched before
            // conversion, so the DTO list already carries tenant and UniqueId values.
            var dataTable = await XmlExcelHelper.Instance.ExcelToDataTableAsync(
                physicalFileName: filePath, "Sheet1", true);

            // 添加多租户支持
            AddTenantIdToDataTable(dataTable);

            // 添加其他必要字段
            await AddAdditionalFieldsToDataTable(dataTable);

            // Rows become detail DTOs and go through CreateManyDataAsync, which maps them to
            // entities, stamps the tenant again and saves; the inserted count is discarded and
            // true is returned.
            var list = XmlExcelHelper.Instance.ConvertDataTableToDtoList<TGetOutputDto>(dataTable);
            await CreateManyDataAsync(list);
            return true;
        }
        catch (Exception ex)
        {
            // The original exception is kept as the inner exception while the message gets an
            // import-failure prefix.
            throw new UserFriendlyException($"导入 Excel 数据失败: {ex.Message}", innerException: ex);
        }
    }

    private void AddTenantIdToDataTable(DataTable dataTable)
    {
        // Without a current tenant the table is left untouched. Otherwise a TenantId column is
        // added when missing, and every row is overwritten with the current tenant id, even where
        // the sheet had its own value.
        if (CurrentTenant?.Id != null)
        {
            if (!dataTable.Columns.Contains("TenantId"))
            {
                dataTable.Columns.Add("TenantId");
            }

            foreach (DataRow dr in dataTable.Rows)
            {
                dr["TenantId"] = CurrentTenant.Id;
            }

            // AcceptChanges commits the edits, so the rows read as unchanged rather than modified.
            dataTable.AcceptChanges();
        }
    }

    private async Task AddAdditionalFieldsToDataTable(DataTable dataTable)
    {
        if (!dataTable.Columns.Contains("UniqueId"))
        {
            dataTable.Columns.Add("UniqueId");
        }

        foreach (DataRow dr in dataTable.Rows)
        {
            // A newly added column holds DBNull.Value, not null; its ToString() is an empty
            // string, so the whitespace test is what catches those rows. Non-blank existing values
            // are kept, and each blank row gets its own generated id.
            if (dr["UniqueId"] == null || dr["UniqueId"].ToString()!.IsNullOrWhiteSpace())
            {
                dr["UniqueId"] = await AppHelper.CreateUniqueIdAsync();
            }
        }

        dataTable.AcceptChanges();
    }

    /// <summary>
    /// 事务调用
    /// 支持isTransactional参数，当isTransactional为false时，不启用事务；默认启用事务
    /// timeout是超时时间+数据库类型（如sqlserver/mysql...）进行详细分析
    /// isolationLevel隔离级别，一般默认可以选 IsolationLevel.ReadCommitted。
    /// </summary>
    /// <param name="action"></param>
    /// <param name="isTransactional"></param>
    /// <returns></returns>
    /// <exception cref="UserFriendlyException"></exception>
    protected async Task TryTransactionAsync(Func<Task> action, bool isTransactional = true,
        IsolationLevel? isolationLevel = IsolationLevel.RepeatableRead, int? timeout = null)
    {
        // requiresNew starts an independent unit of work even inside an ambient one, so the action
        // commits or rolls back on its own; the default isolation level here is RepeatableRead.
        using (var uow = UnitOfWorkManager.Begin(new AbpUnitOfWorkOptions
             {
                 IsTransactional = isTransactional,
                 IsolationLevel = isolationLevel,
                 Timeout = timeout
             }, requiresNew: true))
        {
            try
            {
                await action();
                // Completion runs only after the action returns without throwing, so a failing
                // action never reaches the commit.
                await uow.CompleteAsync();
            }
            catch (Exception e)
            {
                await uow.RollbackAsync();
                // After the rollback, callers receive a UserFriendlyException carrying the
                // original message and the fixed code string instead of the original exception
                // type.
                throw new UserFriendlyException($"事务执行异常:{e.Message}", "50520008");
            }
        }
    }
}
