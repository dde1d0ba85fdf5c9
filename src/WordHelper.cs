/*
 * Generates one Word file per item from a template. Template.docx, in a Template folder on the
 * current user's desktop, is copied into a WordBatchOutput folder there. {PropertyName}
 * placeholders in the body are then replaced with the item's public property values. Placeholders
 * split across several text elements are handled by joining a paragraph's text, replacing it, and
 * spreading the result back over the same elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DistributedLocking;
using Microsoft.Extensions.Localization;
using Oblalix.Web.Common.Localization;
using System.Reflection;
using System.Linq;
using System.ComponentModel.DataAnnotations;


namespace Oblalix.Web.Common;

public class WordHelper : IWordHelper, ISingletonDependency
{

    private readonly IAbpDistributedLock _distributedLock;
    private readonly IStringLocalizerFactory _stringLocalizerFactory;

    public WordHelper(IAbpDistributedLock distributedLock, IStringLocalizerFactory stringLocalizerFactory)
    {
        _distributedLock = distributedLock;
        _stringLocalizerFactory = stringLocalizerFactory;
    }

    public async Task Batchgenerate<T>(IEnumerable<T> items)
    {
        var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        var templatePath = Path.Combine(desktopPath, "Template", "Template.docx");
        var outputDir = Path.Combine(desktopPath, "WordBatchOutput");

        if (!Directory.Exists(outputDir))
        {
            Directory.CreateDirectory(outputDir);
        }

        // The running number prefixes each file name, so items with equal or empty TableComment
        // values still get distinct files.
        int index = 1;
        foreach (var item in items)
        {
            // 获取块名（从TableComment属性）
            var tableCommentProp = typeof(T).GetProperty("TableComment", BindingFlags.Public | BindingFlags.Instance);
            string blockName = "";

            if (tableCommentProp != null)
            {
                blockName = tableCommentProp.GetValue(item)?.ToString() ?? "";

                // 清理块名，去除非法字符
                foreach (var c in Path.GetInvalidFileNameChars())
                {
                    // For example, a TableComment of "A/B" gives "A_B".
                    blockName = blockName.Replace(c, '_');
                }
            }

            var fileName = $"{index}_数据摸底调查表_{blockName}.docx";
            var outputPath = Path.Combine(outputDir, fileName);

            // Overwrites any existing output with the same name.
            File.Copy(templatePath, outputPath, true);
            // Every public instance property becomes a placeholder, and null values become empty
            // text.
            var replacements = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .ToDictionary(p => p.Name, p => p.GetValue(item)?.ToString() ?? string.Empty);

            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(outputPath, true))
            {
                // Descendants also reaches paragraphs inside tables; headers and footers are not
                // scanned.
                var paragraphs = wordDoc.MainDocumentPart.Document.Body.Descendants<Paragraph>();

                foreach (var para in paragraphs)
                {
                    var runs = para.Descendants<Text>().ToList();
                    if (runs.Count == 0) continue;

                    // 拼合段落所有文本
                    string originalText = string.Concat(runs.Select(r => r.Text));

                    // 替换占位符
                    foreach (var kv in replacements)
                    {
                        // Keys apply in property order, so a value that contains another {Name}
                        // can be replaced again by a later key.
                        originalText = originalText.Replace("{" + kv.Key + "}", kv.Value);
                    }

                    // 重新写回替换后的文本
                    int pos = 0;
                    int written = 0;
                    // Each element takes back as many characters as it held. For example, "{Na"
                    // and "me}" with the result "Alice" become "Ali" and "ce".
                    foreach (var r in runs)
                    {
                        int length = r.Text.Length;
                        if (pos + length > originalText.Length)
                            length = originalText.Length - pos;

                        r.Text = originalText.Substring(pos, length);
                        pos += length;
                        written++;

                        if (pos >= originalText.Length)
                            break;
                    }

                    // A longer result puts its overflow on the last element. For example, a single
                    // "{N}" replaced by "Alice" gets "Ali" in the loop and then "ce" appended.
                    if (pos < originalText.Length)
                        runs[runs.Count - 1].Text += originalText.Substring(pos);

                    // 清空多余的文本
                    for (int i = written; i < runs.Count; i++)
                    {
                        runs[i].Text = "";
                    }
                }

                wordDoc.MainDocumentPart.Document.Save();
            }

            index++;
        }

        // No awaited work happens above; this line only completes the async method.
        await Task.CompletedTask;
    }
}
