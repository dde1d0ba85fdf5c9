/*
 * Appends an error-reason column to the first sheet of a workbook supplied as bytes, and returns
 * the rewritten workbook as new bytes. Null input throws a user-facing exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Volo.Abp;

namespace Oblalix.Web.Common;

public class MyExcelHelper
{
    public virtual byte[] AddErrorMessage(byte[] workbookBytes, IEnumerable<string> errorMessages, int headRowIndex = 0, int startRowIndex = 1)
    {
        if (workbookBytes == null) throw new UserFriendlyException(message: "导入原数据不能为空!");
        if (errorMessages == null) throw new UserFriendlyException(message: "错误提示不能为空!");

        using var ms = new MemoryStream(workbookBytes); 
        var workbook = WorkbookFactory.Create(ms);
        var sheet = workbook.GetSheetAt(0);
        if (sheet == null) throw new UserFriendlyException(message: "Excel工作表不存在。");

        var headRow = sheet.GetRow(headRowIndex);
        if (headRow == null) throw new UserFriendlyException(message: $"Excel表头行(headRowIndex={headRowIndex})不存在。");

        // LastCellNum is one past the last cell index, so the new header lands in the first free
        // column; headers in columns 0–4 put it at 5.
        var columnIndex = headRow.LastCellNum;
        headRow.CreateCell(columnIndex, CellType.String).SetCellValue("错误原因");

        var errList = errorMessages.ToList();
        // Message i goes to row startRowIndex + i, and any missing row is created. Messages are
        // matched to rows purely by position, and a null message becomes an empty cell.
        for (var i = 0; i < errList.Count; i++)
        {
            var rowNumber = startRowIndex + i;
            var row = sheet.GetRow(rowNumber) ?? sheet.CreateRow(rowNumber);
            row.CreateCell(columnIndex, CellType.String).SetCellValue(errList[i] ?? string.Empty);
        }

        using var outMs = new MemoryStream();
        // leaveOpen keeps outMs readable after NPOI writes, so ToArray can copy it.
        workbook.Write(outMs, leaveOpen: true);
        return outMs.ToArray();
    }
    
    /// <summary>
    /// One shared instance is enough because the class holds no state.
    /// </summary>
    public static readonly MyExcelHelper Instance = new();
}
