/*
 * Converts objects to and from Excel sheets in steps that can form a round trip. ListToDataTable
 * turns properties into typed columns, and DataTableToExcelAsync writes that table with NPOI.
 * ExcelToDataTableAsync reads a sheet back as text or DBNull, and ConvertDataTableToDtoList parses
 * that text into matching properties. The async-named methods do their work synchronously and
 * return finished tasks. The class keeps no fields, so the shared Instance serves every caller.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Oblalix.Net.Basic;

/// <summary>
/// Moves lists through DataTables to and from .xlsx files. Numbers and booleans are typed cells, other
/// values text; a DateTime is written in the round-trip format so that it reads back equal.
/// </summary>
public class XmlExcelHelper
{
    public static readonly XmlExcelHelper Instance = new();

    /// <summary>
    /// One column per public property of a simple type, named after the property.
    /// </summary>
    public DataTable ListToDataTable<T>(IEnumerable<T> items)
    {
        // Nullable types are unwrapped before the test, so an int? property counts as simple;
        // collections and nested objects get no column.
        var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && IsSimple(Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)).ToList();
        var dt = new DataTable(typeof(T).Name);
        foreach (var property in properties)
        {
            // A DataTable column cannot be typed Nullable<T>, so it takes the underlying type and
            // a null value is stored as DBNull.
            dt.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
        }
        foreach (var item in items)
        {
            dt.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
        }
        return dt;
    }

    public Task DataTableToExcelAsync(string physicsFileTemp, DataTable dt, string workSheetName, bool isColumnWritten, bool isFileStyle)
    {
        using var workbook = new XSSFWorkbook();
        var sheet = workbook.CreateSheet(workSheetName);
        var rowIndex = 0;
        if (isColumnWritten)
        {
            var style = workbook.CreateCellStyle();
            if (isFileStyle)
            {
                var font = workbook.CreateFont();
                font.IsBold = true;
                style.SetFont(font);
            }
            var headRow = sheet.CreateRow(rowIndex++);
            for (var i = 0; i < dt.Columns.Count; i++)
            {
                var cell = headRow.CreateCell(i);
                cell.SetCellValue(dt.Columns[i].ColumnName);
                cell.CellStyle = style;
            }
        }
        foreach (DataRow dr in dt.Rows)
        {
            var row = sheet.CreateRow(rowIndex++);
            for (var i = 0; i < dt.Columns.Count; i++)
            {
                // Case order matters here. An enum is IConvertible with its underlying integer's
                // TypeCode, so testing Enum first writes its name rather than its number. Boolean,
                // Char, DateTime and String fall outside the SByte to Decimal range, and a DBNull
                // leaves the cell absent.
                switch (dr[i])
                {
                    case DBNull:
                        break;
                    case bool b:
                        row.CreateCell(i).SetCellValue(b);
                        break;
                    case DateTime d:
                        row.CreateCell(i).SetCellValue(d.ToString("o"));
                        break;
                    case Enum e:
                        row.CreateCell(i).SetCellValue(e.ToString());
                        break;
                    case IConvertible n when n.GetTypeCode() is >= TypeCode.SByte and <= TypeCode.Decimal:
                        // Numbers are stored as double, so 12.5m becomes 12.5; values with more
                        // significant digits than a double holds are rounded.
                        row.CreateCell(i).SetCellValue(n.ToDouble(CultureInfo.InvariantCulture));
                        break;
                    case var value:
                        row.CreateCell(i).SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                        break;
                }
            }
        }
        // GetFullPath gives a bare name such as books.xlsx a directory, since the bare name's
        // directory would be empty and CreateDirectory throws on an empty path.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(physicsFileTemp))!);
        using var stream = File.Create(physicsFileTemp);
        workbook.Write(stream, false);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Reads a sheet into text columns; the first row names the columns when isFirstRowColumn, else
    /// they are Column1, Column2, ...
    /// </summary>
    public Task<DataTable> ExcelToDataTableAsync(string physicalFileName, string sheetName, bool isFirstRowColumn)
    {
        using var stream = File.OpenRead(physicalFileName);
        using var workbook = WorkbookFactory.Create(stream);
        var sheet = workbook.GetSheet(sheetName) ?? throw new ArgumentException($"No sheet {sheetName} in {physicalFileName}");
        var dt = new DataTable(sheetName);
        var firstRow = sheet.GetRow(sheet.FirstRowNum);
        // LastCellNum is one past the last cell's index, so the first row fixes the column count.
        // Cells further right in later rows are dropped, and an empty sheet gives no columns.
        var columnCount = firstRow?.LastCellNum ?? 0;
        for (var i = 0; i < columnCount; i++)
        {
            dt.Columns.Add(isFirstRowColumn ? CellText(firstRow.GetCell(i)) : $"Column{i + 1}");
        }
        for (var r = sheet.FirstRowNum + (isFirstRowColumn ? 1 : 0); r <= sheet.LastRowNum; r++)
        {
            // Rows never written come back null and are skipped rather than added empty.
            var row = sheet.GetRow(r);
            if (row == null)
            {
                continue;
            }
            var dr = dt.NewRow();
            for (var i = 0; i < columnCount; i++)
            {
                // A numeric cell holding 12.5 becomes the text "12.5"; blank cells become DBNull.
                dr[i] = (object)CellText(row.GetCell(i)) ?? DBNull.Value;
            }
            dt.Rows.Add(dr);
        }
        return Task.FromResult(dt);
    }

    /// <summary>
    /// A T per row; each property takes the column of its name, converted to its type. Blank cells leave
    /// the default.
    /// </summary>
    public List<T> ConvertDataTableToDtoList<T>(DataTable dt)
    {
        // DataColumnCollection.Contains ignores case, so a column named price still fills Price.
        var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite && dt.Columns.Contains(p.Name)).ToList();
        var list = new List<T>();
        foreach (DataRow dr in dt.Rows)
        {
            var item = Activator.CreateInstance<T>();
            foreach (var property in properties)
            {
                // DBNull converts to an empty string, so blank cells leave the property at its
                // default.
                var text = Convert.ToString(dr[property.Name], CultureInfo.InvariantCulture);
                if (!string.IsNullOrWhiteSpace(text))
                {
                    // Text the converter cannot parse, such as abc for an int, throws and stops
                    // the whole list.
                    property.SetValue(item, ConvertText(text, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
                }
            }
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// Types outside this list, such as DateTimeOffset or TimeSpan, get no column and are not
    /// exported.
    /// </summary>
    private static bool IsSimple(Type type)
        => type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid) || type == typeof(DateTime);

    /// <summary>
    /// RoundtripKind restores the DateTime's Kind from the "o" text written above. Other types go
    /// through their TypeConverter, so "8" becomes decimal 8 and an enum name becomes its value.
    /// </summary>
    private static object ConvertText(string text, Type type)
        => type == typeof(DateTime)
            ? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);

    private static string CellText(ICell cell)
    {
        // A formula cell is read by its cached result type; a null cell gives a null type and so
        // null text.
        var type = cell?.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell?.CellType;
        // Booleans come out as True or False, which the boolean converter parses back; blank and
        // error cells give null. A date-formatted cell is numeric and yields its serial number as
        // text.
        return type switch
        {
            CellType.Numeric => cell.NumericCellValue.ToString(CultureInfo.InvariantCulture),
            CellType.Boolean => cell.BooleanCellValue.ToString(),
            CellType.String => cell.StringCellValue,
            _ => null
        };
    }
}
