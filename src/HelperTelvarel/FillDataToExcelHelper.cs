/*
 * Fills an Excel template with rows of objects by matching each header cell's text to a property's
 * Display name. The source is buffered into memory and opened with NPOI. Each sheet named by a
 * fill info, or the active sheet when one unnamed info is given, gets rows inserted below its
 * header. The workbook is then written to a new, rewound MemoryStream. The static FillAsync
 * overloads forward to the shared Instance, and the protected virtual stages can be overridden one
 * at a time.
 */
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Oblalix.Web.Common.HelperTelvarel
{
    public class FillDataToExcelHelper
    {
        /// <summary>
        /// Shared instance for the static overloads; the class keeps no instance state between
        /// calls.
        /// </summary>
        public static readonly FillDataToExcelHelper Instance = new FillDataToExcelHelper();
        /// <summary>
        /// Static public properties are included too, and GetValue ignores the target object for
        /// them.
        /// </summary>
        protected static readonly BindingFlags PropertyBindFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | System.Reflection.BindingFlags.GetProperty;

        /// <summary>
        /// 往excel里填写数据
        /// </summary>
        /// <param name="srcStream">excel模板数据流</param>
        /// <param name="fillDatas">填写的数据源集合</param>
        /// <param name="headRowIndex">标题行索引</param>
        /// <param name="propertyFilter">填写数据时的属性过滤</param>
        /// <returns></returns>
        public static Task<Stream> FillAsync(Stream srcStream, object[] fillDatas, short headRowIndex = 0, Func<PropertyInfo, bool> propertyFilter = null)
        {
            return Instance.FillDataAsync(srcStream, fillDatas, headRowIndex, propertyFilter);
        }

        /// <summary>
        /// 往excel里填写数据
        /// </summary>
        /// <param name="srcStream">excel模板数据流</param>
        /// <param name="sheetFillDataInfos">填充的数据源信息集合</param>
        /// <returns></returns>
        public static Task<Stream> FillAsync(Stream srcStream, params SheetFillDataInfo[] sheetFillDataInfos)
        {
            return Instance.FillDataAsync(srcStream, sheetFillDataInfos);
        }

        /// <summary>
        /// 往excel里填写数据
        /// </summary>
        /// <param name="srcStream">excel模板数据流</param>
        /// <param name="fillDatas">填写的数据源集合</param>
        /// <param name="headRowIndex">标题行索引</param>
        /// <param name="propertyFilter">填写数据时的属性过滤</param>
        /// <returns></returns>
        public Task<Stream> FillDataAsync(Stream srcStream, object[] fillDatas, short headRowIndex = 0, Func<PropertyInfo, bool> propertyFilter = null)
        {
            // One unnamed info means the active sheet, with data starting right under the header
            // and no style row. For example, headRowIndex 2 gives StartRowIndex 3.
            return FillDataAsync(srcStream, new SheetFillDataInfo[]
            {
                new SheetFillDataInfo(){ HeadRowIndex=headRowIndex,StartRowIndex=(short)(headRowIndex+1),FillDatas=fillDatas,PropertyFilter=propertyFilter}
            });
        }

        /// <summary>
        /// 往excel里填写数据
        /// </summary>
        /// <param name="srcStream">excel模板数据流</param>
        /// <param name="sheetFillDataInfos">填充的数据源信息集合</param>
        /// <returns></returns>
        public async Task<Stream> FillDataAsync(Stream srcStream, params SheetFillDataInfo[] sheetFillDataInfos)
        {
            var srcMemoryStream = new MemoryStream();
            // Reads from srcStream's current position to its end with a 1 MiB buffer.
            await srcStream.CopyToAsync(srcMemoryStream, 1048576);

            // 这里强制NPOI读取的数据都在内存中做了缓冲，不再进行磁盘上的读写操作，由用户来负责释放对应的srcStream
            srcMemoryStream.Seek(0, SeekOrigin.Begin);
            // WorkbookFactory detects the format, so both .xls and .xlsx templates open.
            var workbook = WorkbookFactory.Create(srcMemoryStream);

            FillDataToWorkbook(workbook, sheetFillDataInfos);

            var targetStream = new MemoryStream();
            // The stream is left open and rewound, so the caller can read targetStream from the
            // start.
            workbook.Write(targetStream, true);
            targetStream.Seek(0, SeekOrigin.Begin);
            return targetStream;
        }
        protected virtual void FillDataToWorkbook(IWorkbook workbook, SheetFillDataInfo[] sheetFillDataInfos)
        {
            // With no fill infos, the workbook is still written back unchanged.
            if (sheetFillDataInfos == null || !sheetFillDataInfos.Any())
            {
                return;
            }

            Dictionary<string, SheetFillDataInfo> sheetName2FillInfoDict;
            // A single info without a sheet name targets whichever sheet the template saved as
            // active.
            if (sheetFillDataInfos.Length == 1 && string.IsNullOrWhiteSpace(sheetFillDataInfos[0].SheetName))
            {
                var activeSheetName = workbook.GetSheetName(workbook.ActiveSheetIndex);
                sheetName2FillInfoDict = new Dictionary<string, SheetFillDataInfo>()
                {
                    [activeSheetName] = sheetFillDataInfos[0]
                };
            }
            else
            {
                // ToDictionary throws on duplicate sheet names, and on a null name when several
                // infos are given.
                sheetName2FillInfoDict = sheetFillDataInfos.ToDictionary(x => x.SheetName);
            }

            // Sheets without an info stay as they are, and infos that name no existing sheet are
            // ignored.
            for (var i = 0; i < workbook.NumberOfSheets; i++)
            {
                var sheet = workbook.GetSheetAt(i);
                if (sheetName2FillInfoDict.TryGetValue(sheet.SheetName, out var fillInfo))
                {
                    FillDataToSheet(sheet, fillInfo);
                }
            }
        }

        protected virtual void FillDataToSheet(ISheet targetSheet, SheetFillDataInfo sheetFillDataInfo)
        {
            // LastRowNum is the zero-based index of the last row, so the header must be an
            // existing row. These checks run before the empty-data test, so bad indexes throw even
            // when there is no data.
            if (sheetFillDataInfo.HeadRowIndex < 0 || sheetFillDataInfo.HeadRowIndex > targetSheet.LastRowNum)
            {
                throw new ArgumentOutOfRangeException(nameof(SheetFillDataInfo.HeadRowIndex));
            }
            // A style row, when given, must lie between row 1 and the last row.
            if (sheetFillDataInfo.SrcRowIndex.HasValue && (sheetFillDataInfo.SrcRowIndex.Value <= 0 || sheetFillDataInfo.SrcRowIndex.Value > targetSheet.LastRowNum))
            {
                throw new ArgumentOutOfRangeException(nameof(SheetFillDataInfo.SrcRowIndex));
            }
            // The start row must be below the header and at most one past the existing rows, so a
            // template with only a header row gets its rows appended.
            if (sheetFillDataInfo.StartRowIndex <= 0 || sheetFillDataInfo.StartRowIndex <= sheetFillDataInfo.HeadRowIndex || sheetFillDataInfo.StartRowIndex > targetSheet.LastRowNum + 1)
            {
                throw new ArgumentOutOfRangeException(nameof(SheetFillDataInfo.StartRowIndex));
            }
            // Nothing is shifted or written when there is no data.
            if (sheetFillDataInfo.FillDatas == null || !sheetFillDataInfo.FillDatas.Any())
            {
                return;
            }

            // The header-to-property map comes from the first item's runtime type, and those
            // PropertyInfos are then read from every item.
            var firstRowFillData = sheetFillDataInfo.FillDatas[0];
            var propertyInfos = firstRowFillData.GetType().GetProperties(PropertyBindFlags);
            var headName2Pro = new Dictionary<string, PropertyInfo>();
            foreach (var property in propertyInfos)
            {
                // Only properties with a DisplayAttribute can be filled. When two properties give
                // the same whitespace-stripped name, the first one listed keeps it.
                if (property.GetCustomAttribute(typeof(DisplayAttribute)) is DisplayAttribute displayAttribute && displayAttribute != null)
                {
                    var name = GetStandardHeadName(displayAttribute.Name);
                    if (!string.IsNullOrEmpty(name) && !headName2Pro.ContainsKey(name))
                    {
                        headName2Pro.Add(name, property);
                    }
                }
            }

            var headRow = targetSheet.GetRow(sheetFillDataInfo.HeadRowIndex);
            var srcRow = sheetFillDataInfo.SrcRowIndex == null ? null : targetSheet.GetRow(sheetFillDataInfo.SrcRowIndex.Value);
            var colFillInfos = new List<ColFillDataInfo>(headRow.LastCellNum - headRow.FirstCellNum);
            // LastCellNum is one past the last cell, hence the strict bound. Missing header cells
            // are skipped. Headers with no matching property stay in the list, so their cells are
            // still created and styled in each new row, just left empty.
            for (short i = headRow.FirstCellNum; i < headRow.LastCellNum; i++)
            {
                var headCell = headRow.GetCell(i);
                if (headCell == null)
                {
                    continue;
                }

                var info = new ColFillDataInfo()
                {
                    Index = i,
                    Head = headCell
                };
                if (srcRow != null)
                {
                    info.Src = srcRow.GetCell(i);
                }
                // A header cell that does not hold text is matched by its displayed value.
                var headName = GetStandardHeadName(headCell.ToString());
                // Both sides are whitespace-stripped. A header typed as "Order" and "No" on two
                // lines matches the Display name "Order No", since both become "OrderNo".
                if (headName2Pro.TryGetValue(headName, out var pro))
                {
                    // A filter returning true excludes the property, which leaves the column
                    // blank.
                    if (sheetFillDataInfo.PropertyFilter == null || !sheetFillDataInfo.PropertyFilter(pro))
                    {
                        info.PropertyInfo = pro;
                    }
                }

                colFillInfos.Add(info);
            }
            // Rows from StartRowIndex to the end move down by the item count, keeping row heights,
            // so template content below the data is kept. Example: StartRowIndex 1, LastRowNum 3
            // and 5 items move rows 1 to 3 into rows 6 to 8. Appending at LastRowNum + 1 shifts
            // nothing.
            if (sheetFillDataInfo.FillDatas.Length > 0 && sheetFillDataInfo.StartRowIndex <= targetSheet.LastRowNum)
            {
                targetSheet.ShiftRows(sheetFillDataInfo.StartRowIndex, targetSheet.LastRowNum, sheetFillDataInfo.FillDatas.Length, true, false);
            }
            var colFills = colFillInfos.ToArray();
            var rowIndex = sheetFillDataInfo.StartRowIndex;
            foreach (var fillData in sheetFillDataInfo.FillDatas)
            {
                // Each item gets a new row at the freed index. It takes the style row's height and
                // row style when a style row was given.
                var row = targetSheet.CreateRow(rowIndex);
                if (srcRow != null)
                {
                    row.Height = srcRow.Height;
                    row.RowStyle = srcRow.RowStyle;
                }
                FillDataToRow(row, colFills, fillData);
                rowIndex++;
            }
        }

        protected virtual void FillDataToRow(IRow targetRow, ColFillDataInfo[] colFillDataInfos, object fillData)
        {
            foreach (var info in colFillDataInfos)
            {
                var cell = targetRow.CreateCell(info.Index);
                if (info.Src != null)
                {
                    cell.CellStyle = info.Src.CellStyle;
                    // Style and type come from the template cell before any value is set.
                    cell.SetCellType(info.Src.CellType);
                }

                if (info.PropertyInfo != null)
                {
                    // Values are written as text via ToString, so numbers and dates end up as
                    // string cells; null becomes an empty string.
                    cell.SetCellValue(info.PropertyInfo.GetValue(fillData)?.ToString() ?? string.Empty);
                }
            }
        }
        protected string GetStandardHeadName(string name)
        {
            // Removes every whitespace character and passes null through. For example, "
            // User\tName " becomes "UserName".
            return name == null ? name : Regex.Replace(name, @"[\r\n\t\s]", string.Empty);
        }
        /// <summary>
        /// Per-sheet fill settings; all row indexes are zero-based NPOI row numbers, checked in
        /// FillDataToSheet.
        /// </summary>
        public class SheetFillDataInfo
        {
            /// <summary>标题行索引下标</summary>
            /// <remarks>从0开始</remarks>
            public short HeadRowIndex { get; set; }

            /// <summary>Sheet名字</summary>
            public string SheetName { get; set; }
            /// <summary>原始数据行下标，作为样式来源</summary>
            public short? SrcRowIndex { get; set; }
            /// <summary>开始行索引下标</summary>
            public short StartRowIndex { get; set; }
            /// <summary>要填充的数据集合</summary>
            public object[] FillDatas { get; set; }
            /// <summary>属性过滤，符合匹配的属性在填充excel时会被忽略</summary>
            public Func<PropertyInfo, bool> PropertyFilter { get; set; }
        }
        /// <summary>
        /// Per-column plan built from the header row: the column index, the header cell, an
        /// optional style cell from the source row, and the property to write, which is null for
        /// columns left blank.
        /// </summary>
        protected class ColFillDataInfo
        {
            public short Index { get; set; }
            public ICell Head { get; set; }
            public ICell Src { get; set; }
            public PropertyInfo PropertyInfo { get; set; }
        }
    }
}
