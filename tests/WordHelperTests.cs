/*
 * Tests that Batchgenerate writes one filled copy of a Word template for each item. The test
 * points the desktop folder at a temporary directory and writes a template there, with one
 * placeholder split across two runs. It then runs the helper from a started application and reads
 * each output file back paragraph by paragraph.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Oblalix.Web.Common.Tests;

public class WordHelperTests
{
    /// <summary>
    /// The property names match the placeholders {TableComment}, {Name} and {Count} in the
    /// template.
    /// </summary>
    public record Survey(string TableComment, string Name, int? Count);

    [Fact]
    public async Task Batchgenerate_writes_a_filled_copy_of_the_template_per_item()
    {
        // The desktop folder is pointed at a temporary directory through the XDG user-dirs file.
        var root = Directory.CreateTempSubdirectory().FullName;
        var desktop = Path.Combine(root, "Desktop");
        Directory.CreateDirectory(Path.Combine(desktop, "Template"));
        await File.WriteAllTextAsync(Path.Combine(root, "user-dirs.dirs"), $"XDG_DESKTOP_DIR=\"{desktop}\"\n");
        // The variable is process-wide, so it is cleared again at the end of the test.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
        using (var doc = WordprocessingDocument.Create(Path.Combine(desktop, "Template", "Template.docx"), DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            // {TableComment} is split between two runs, so the expected "Block A/1" shows that the
            // text is joined across runs before replacement.
            doc.AddMainDocumentPart().Document = new Document(new Body(
                new Paragraph(new Run(new Text("Block {Table")), new Run(new Text("Comment}: {Name}"))),
                new Paragraph(new Run(new Text("Count {Count}")))));
        }

        using var app = TestApp.Start();
        await app.ServiceProvider.GetRequiredService<IWordHelper>().Batchgenerate(new[] { new Survey("A/1", "Dune", 3), new Survey("B", "Emma", null) });

        string Text(string file)
        {
            // Outputs are expected in a WordBatchOutput folder on the desktop.
            using var doc = WordprocessingDocument.Open(Path.Combine(desktop, "WordBatchOutput", file), false);
            return string.Join("|", doc.MainDocumentPart!.Document.Body!.Elements<Paragraph>().Select(p => p.InnerText));
        }
        // File names are the 1-based item index, a fixed name and the TableComment, with "/"
        // written as "_": "A/1" becomes "A_1".
        Assert.Equal("Block A/1: Dune|Count 3", Text("1_数据摸底调查表_A_1.docx"));
        // A null Count is written as empty text, leaving "Count ".
        Assert.Equal("Block B: Emma|Count ", Text("2_数据摸底调查表_B.docx"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Directory.Delete(root, true);
    }
}
