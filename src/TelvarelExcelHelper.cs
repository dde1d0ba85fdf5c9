/*
 * Reads the first sheet of an Excel workbook into TItem objects by matching header cell text
 * against the [Display(Name)] of TItem's public properties. The header row is mapped once into
 * setter delegates keyed by column index. Each existing row from startRowIndex through LastRowNum
 * then yields a new TItem, filled cell by cell. The protected virtual stages can each be
 * overridden by a subclass: name map, column map, per-property setter and cell reading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using Volo.Abp;

namespace Oblalix.Web.Common;
using NPOI.SS.UserModel;

/// <summary>
/// 京字Excel助手
/// </summary>
/// <typeparam name="TItem"></typeparam>
public class TelvarelExcelHelper<TItem> where TItem:class,new()
{
    private static readonly BindingFlags PropertyBindFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.SetProperty;

    /// <summary>
    /// 获取数据集
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="headRowIndex">表头所在行索引</param>
    /// <param name="startRowIndex">数据开始行索引</param>
    /// <returns>返回泛型集合Tiem</returns>
    public virtual List<TItem> GetItems(byte[] bytes,int headRowIndex = 0, int startRowIndex = 1)
    {
        if (bytes == null || bytes.Length == 0)
        {
            throw new ArgumentException("输入的字节数组不能为空或空值。", nameof(bytes));
        }

        using var ms = new MemoryStream(bytes);
        IWorkbook workbook = WorkbookFactory.Create(ms);
        ISheet sheet = workbook.GetSheetAt(0);
        if (sheet == null)
        {
            throw new UserFriendlyException("Excel 文件中未找到有效的工作表。");
        }

        var headRow = sheet.GetRow(headRowIndex);
        if (headRow == null)
        {
            throw new UserFriendlyException($"未找到表头行，索引: {headRowIndex}。");
        }

        var propertySetterDict = InitPropertySetterBasedOnColIndexDict(headRow);
        // maxColIndex bounds the column loop. With no matched headers it is -1, so each row still
        // produces a TItem with default values.
        var maxColIndex = propertySetterDict.Keys.DefaultIfEmpty(-1).Max();
        var resultList = new List<TItem>();

        // LastRowNum is inclusive. Rows NPOI reports as missing are skipped, but an existing row
        // whose cells are all blank still adds an item.
        for (var rowIndex = startRowIndex; rowIndex <= sheet.LastRowNum; rowIndex++)
        {
            var row = sheet.GetRow(rowIndex);
            if (row == null) continue;

            var item = new TItem();
            for (var colIndex = 0; colIndex <= maxColIndex; colIndex++)
            {
                if (propertySetterDict.TryGetValue(colIndex, out var setFunc))
                {
                    var cell = row.GetCell(colIndex);
                    if (cell != null)
                    {
                        try
                        {
                            // 设置属性值
                            setFunc(item, cell);
                        }
                        catch (Exception ex)
                        {
                            // Setter failures are rethrown with the zero-based row and column
                            // indexes added.
                            throw new UserFriendlyException($"处理单元格时发生错误。行索引: {rowIndex}, 列索引: {colIndex}, 错误信息: {ex.Message}");
                        }
                    }
                }
            }

            resultList.Add(item);
        }

        return resultList;
    }
        
    // 根据列索引获取带映射的属性名
    protected virtual Dictionary<int, Action<TItem, ICell>> InitPropertySetterBasedOnColIndexDict(IRow headRow)
    {
        if (headRow == null) throw new ArgumentNullException(nameof(headRow), "表头行不能为空。");

        var propertySetterDict = InitPropertySetterBasedOnNameDict();
        var dictColIndexPropertySetter = new Dictionary<int, Action<TItem, ICell>>();

        // Header text is trimmed and matched case-sensitively. If two columns carry the same
        // header, both map to one property, and the later column's value wins when both cells are
        // present.
        for (var i = 0; i < headRow.LastCellNum; i++)
        {
            var cell = headRow.GetCell(i);
            // A numeric header cell is matched by its displayed value.
            if (cell == null || string.IsNullOrWhiteSpace(cell.ToString())) continue;

            var cellStr = cell.ToString().Trim();
            if (propertySetterDict.TryGetValue(cellStr, out var setFunc))
            {
                dictColIndexPropertySetter[i] = setFunc;
            }
        }

        return dictColIndexPropertySetter;
    }

    protected virtual Dictionary<string, Action<TItem, ICell>> InitPropertySetterBasedOnNameDict()
    {
        var dictDisplayNamePropertySetter = new Dictionary<string, Action<TItem, ICell>>();
        PropertyInfo[] propertys = typeof(TItem).GetProperties(PropertyBindFlags);
        for (int i = 0; i < propertys.Length; i++)
        {
            PropertyInfo propertyInfo = propertys[i];
            var displayAttr = propertyInfo.GetCustomAttribute<DisplayAttribute>(false);
            // Only properties with a non-blank Display Name are mapped, and a DisplayAttribute is
            // read from the property itself only, not inherited. When two properties share a name,
            // the later one replaces the earlier.
            if (!string.IsNullOrWhiteSpace(displayAttr?.Name))
                dictDisplayNamePropertySetter[displayAttr.Name] = this.GetPropertySetterBasedOnCell(propertyInfo);
        }
        return dictDisplayNamePropertySetter;
    }
        
    protected virtual Action<TItem, ICell> GetPropertySetterBasedOnCell(PropertyInfo propertyInfo)
    {
        if (propertyInfo == null)
        {
            throw new ArgumentNullException(nameof(propertyInfo), "属性信息不能为空。");
        }

        // For int? the target type becomes int. Only Nullable<T> counts as nullable here; a string
        // property does not.
        bool isNullable = propertyInfo.PropertyType.IsGenericType &&
                          propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>);

        var targetType = isNullable ? Nullable.GetUnderlyingType(propertyInfo.PropertyType) : propertyInfo.PropertyType;

        if (targetType == null)
        {
            throw new InvalidOperationException($"无法确定属性 {propertyInfo.Name} 的目标类型。");
        }

        return (item, cell) =>
        {
            try
            {
                var cellValue = this.GetCellValue(cell);

                // A null cell value (blank, error or whitespace-only text) sets null on a
                // Nullable<T> property and leaves any other property unchanged.
                if (cellValue == null)
                {
                    // 处理可空类型
                    if (isNullable)
                    {
                        propertyInfo.SetValue(item, null);
                        return;
                    }
                    return;
                }

                // Numeric cells arrive as double. 3.0 to int gives 3, and 2.5 gives 2 by
                // round-to-even. A double to DateTime is read as an Excel date serial.
                var convertedValue = targetType == typeof(DateTime) && cellValue is double serial ? DateTime.FromOADate(serial) : Convert.ChangeType(cellValue, targetType);
                // Anything Convert.ChangeType cannot convert, such as non-numeric text for an int
                // property, throws and is wrapped below. String conversions use the current
                // culture.
                propertyInfo.SetValue(item, convertedValue);
            }
            catch (Exception ex)
            {
                // The wrapped message names the property and the cell text. GetItems then wraps it
                // again with the row and column.
                throw new InvalidOperationException($"设置属性 {propertyInfo.Name} 时发生错误。单元格值: {cell}, 错误信息: {ex.Message}", ex);
            }
        };
    }


    /// <summary>
    /// 获取单元格的值
    /// </summary>
    /// <param name="cell"></param>
    /// <returns></returns>
    protected virtual object GetCellValue(ICell cell, CellType? cellType = null)
    {
        // A formula cell recurses once using its cached result type. Non-blank text is trimmed,
        // whitespace-only text becomes null, and numbers, including dates, arrive as double.
        return (cellType ?? cell.CellType) switch
        {
            CellType.Boolean => cell.BooleanCellValue,
            CellType.Numeric => cell.NumericCellValue,
            CellType.String => string.IsNullOrWhiteSpace(cell.StringCellValue) ? null : cell.StringCellValue.Trim(),
            CellType.Formula => GetCellValue(cell, cell.CachedFormulaResultType),
            _ => null //CellType.Blank or CellType.Error
        };
    }
    
    /// <summary>
    /// One shared instance per TItem type.
    /// </summary>
    public static readonly TelvarelExcelHelper<TItem> Instance = new();
}
