/*
 * Exercises the Excel helpers with NPOI workbooks built in memory. One test exports books and
 * imports the export into a fresh app under a tenant. Others read typed rows by display names,
 * append an error column, and fill a template. Workbook, Bytes and Read turn row arrays into file
 * bytes and back, so each test builds its input and inspects the output without disk. The only
 * exception is the temp file that ImportExcelAsync reads from a path.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Oblalix.Web.Common.HelperTelvarel;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using Xunit;

namespace Oblalix.Web.Common.Tests;

public class ExcelTests
{
    /// <summary>
    /// Only the properties with a Display name are matched to header cells. Note has none, so it
    /// never receives a value.
    /// </summary>
    public class Goods
    {
        [Display(Name = "名称")] public string Name { get; set; }
        [Display(Name = "数量")] public int Count { get; set; }
        [Display(Name = "价格")] public decimal? Price { get; set; }
        [Display(Name = "日期")] public DateTime? Date { get; set; }
        public string Note { get; set; }
    }

    private static IWorkbook Workbook(params object[][] rows)
    {
        var workbook = new XSSFWorkbook();
        var sheet = workbook.CreateSheet("Sheet1");
        for (var r = 0; r < rows.Length; r++)
        {
            var row = sheet.CreateRow(r);
            for (var c = 0; c < rows[r].Length; c++)
            {
                // Doubles become numeric cells and strings become text cells. Any other value,
                // null included, leaves the cell absent, which is how the tests make gaps.
                if (rows[r][c] is double d) row.CreateCell(c).SetCellValue(d);
                else if (rows[r][c] is string s) row.CreateCell(c).SetCellValue(s);
            }
        }
        return workbook;
    }

    private static byte[] Bytes(IWorkbook workbook)
    {
        using var ms = new MemoryStream();
        // The true argument keeps the MemoryStream open after NPOI writes, so ToArray can still
        // read it.
        workbook.Write(ms, true);
        return ms.ToArray();
    }

    private static ISheet Read(byte[] bytes) => WorkbookFactory.Create(new MemoryStream(bytes)).GetSheetAt(0);

    [Fact]
    public async Task DownloadExcel_exports_the_listed_rows_and_the_export_imports_again()
    {
        List<BookDto> exported;
        byte[] bytes;
        using (var app = TestApp.Start())
        {
            var repository = app.ServiceProvider.GetRequiredService<IRepository<Book, Guid>>();
            await repository.InsertManyAsync(new[] { new Book { Name = "Dune", Price = 12.5m, UniqueId = "u1" }, new Book { Name = "Emma", Price = 8 } });
            var service = app.ServiceProvider.GetRequiredService<BookAppService>();
            // The exported list keeps the service's default order, newest creation time first. The
            // import check compares against it in that order.
            exported = (await service.GetListAsync(new KeywordLookupInput())).Items.ToList();

            bytes = await service.DownloadExcelAsync(new KeywordLookupInput(), "books.xlsx");
            var result = (FileContentResult)await service.DownloadExcel2022Async(new KeywordLookupInput(), "books.xlsx", false);

            // After the 2022 download with false, no file of that name exists in the local
            // application data folder.
            Assert.False(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "books.xlsx")));
            Assert.Equal("books.xlsx", result.FileDownloadName);
            // The 2022 export holds two physical rows. The plain export holds three: a header row,
            // which includes a "Name" cell, and one row per book.
            Assert.Equal(2, Read(result.FileContents).PhysicalNumberOfRows);
            Assert.Equal(3, Read(bytes).PhysicalNumberOfRows);
            Assert.Contains("Name", Read(bytes).GetRow(0).Cells.Select(c => c.StringCellValue));
            // A blank file name still yields bytes, while a null input is turned into a
            // UserFriendlyException.
            Assert.NotEmpty(await service.DownloadExcelAsync(new KeywordLookupInput(), " "));
            await Assert.ThrowsAsync<UserFriendlyException>(() => service.DownloadExcelAsync(null, "x.xlsx"));
        }

        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        await File.WriteAllBytesAsync(path, bytes);
        // A second app starts with an empty store, so every row found after the import came from
        // the file.
        using (var app = TestApp.Start())
        {
            var service = app.ServiceProvider.GetRequiredService<BookAppService>();
            var tenant = Guid.NewGuid();
            using (app.ServiceProvider.GetRequiredService<ICurrentTenant>().Change(tenant))
            {
                Assert.True(await service.ImportExcelAsync(path));
                var imported = await service.GetListNopagedAsync();

                // Imported rows keep the exported ids, names, prices and creation times. Sorting
                // them newest first reproduces the export order.
                Assert.Equal(exported.Select(x => (x.Id, x.Name, x.Price, x.CreationTime)),
                    imported.OrderByDescending(x => x.CreationTime).Select(x => (x.Id, x.Name, x.Price, x.CreationTime)));
                // Every imported row takes the tenant current during the import.
                Assert.All(imported, x => Assert.Equal(tenant, x.TenantId));
                Assert.Equal("u1", imported.Single(x => x.Name == "Dune").UniqueId);
                // Dune keeps the unique id it was exported with. Emma was exported without one and
                // gets a non-empty id on import.
                Assert.False(string.IsNullOrEmpty(imported.Single(x => x.Name == "Emma").UniqueId));
            }
            await Assert.ThrowsAsync<UserFriendlyException>(() => service.ImportExcelAsync(" "));
        }
        File.Delete(path);
    }

    [Fact]
    public void GetItems_maps_rows_by_display_names_with_conversions()
    {
        // The header's fifth cell is numeric, so that column is skipped. 45000 in the date column
        // is an Excel serial day number, which GetItems turns into 15 March 2023. The second row
        // has a padded name, an empty price cell and no date cell.
        var bytes = Bytes(Workbook(new object[] { "名称", "数量", "价格", "Note", 2024.0, "日期" }, new object[] { "Pen", 3.0, 1.5, null, 1.0, 45000.0 }, new object[] { " Ink ", 2.0, "" }));

        var items = TelvarelExcelHelper<Goods>.Instance.GetItems(bytes);

        // " Ink " comes back trimmed, and the empty price and the absent date both become null.
        Assert.Equal(new[] { ("Pen", 3, (decimal?)1.5m, (DateTime?)new DateTime(2023, 3, 15)), ("Ink", 2, null, null) }, items.Select(x => (x.Name, x.Count, x.Price, x.Date)));
        Assert.All(items, x => Assert.Null(x.Note));
        // Empty bytes are not a workbook, so GetItems throws ArgumentException.
        Assert.Throws<ArgumentException>(() => TelvarelExcelHelper<Goods>.Instance.GetItems(Array.Empty<byte>()));
    }

    [Fact]
    public void AddErrorMessage_adds_an_error_column_with_a_message_a_row()
    {
        var bytes = Bytes(Workbook(new object[] { "名称", "数量" }, new object[] { "Pen", 3.0 }));

        // Two messages are passed for a sheet with one data row, to see where the extra message
        // goes.
        var sheet = Read(MyExcelHelper.Instance.AddErrorMessage(bytes, new[] { "数量错误", "缺少名称" }));

        Assert.Equal("错误原因", sheet.GetRow(0).GetCell(2).StringCellValue);
        Assert.Equal("数量错误", sheet.GetRow(1).GetCell(2).StringCellValue);
        // The error column is added right after the last header cell, with one message per row
        // from row 1 down. A message with no matching data row gets a new row.
        Assert.Equal("缺少名称", sheet.GetRow(2).GetCell(2).StringCellValue);
    }

    [Fact]
    public async Task FillAsync_fills_template_rows_below_the_header_by_display_names()
    {
        // The first header cell holds a space inside the display name, the third matches no
        // property, and row 1 holds a line that must stay below the data.
        var template = new MemoryStream(Bytes(Workbook(new object[] { "名 称", "价格", "其他" }, new object[] { "合计" })));

        var result = await FillDataToExcelHelper.FillAsync(template, new object[] { new Goods { Name = "Pen", Price = 1.5m }, new Goods { Name = "Ink" } });
        var copy = new MemoryStream();
        await result.CopyToAsync(copy);
        var sheet = Read(copy.ToArray());
        var headerOnly = new MemoryStream(Bytes(Workbook(new object[] { "名称" })));
        var appended = WorkbookFactory.Create(await FillDataToExcelHelper.FillAsync(headerOnly, new object[] { new Goods { Name = "Pen" } })).GetSheetAt(0);

        // Each object fills one row below the header, written as text, so 1.5 reads back as "1.5".
        // Null values and the unmatched third column become empty strings.
        Assert.Equal(new[] { "Pen", "1.5", "" }, sheet.GetRow(1).Cells.Select(c => c.StringCellValue));
        Assert.Equal(new[] { "Ink", "", "" }, sheet.GetRow(2).Cells.Select(c => c.StringCellValue));
        // The existing row 1 is pushed down past the two filled rows.
        Assert.Equal("合计", sheet.GetRow(3).GetCell(0).StringCellValue);
        // A template with only a header gets the data appended as new rows.
        Assert.Equal("Pen", appended.GetRow(1).GetCell(0).StringCellValue);
    }
}
