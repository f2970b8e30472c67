/*
 * Runs EvoHtmlToPdfHelper end to end: templates with bracket tokens are merged with small model
 * classes into PDF files in a per-test temp folder, and each file is read back as Latin-1 text.
 * Because the converter writes uncompressed content streams, merged text can be searched in the
 * raw bytes and pages can be counted by their page dictionaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EvoHtmlToPdfExtension;
using Xunit;

namespace EasyScan.Tests
{
    public class EvoHtmlToPdfHelperTests : IDisposable
    {
        /// <summary>
        /// [Results] to [/Results] repeats its body for each list element, and [Results.Items]
        /// repeats inside it for each item. Dotted tokens read from the current element, as the
        /// expected Result and Item lines show.
        /// </summary>
        private const string MainTemplate =
            "<h1>[Title]</h1>[Results]<p>Result [Results.Name]</p>"
            + "<ul>[Results.Items]<li>Item [Results.Items.Value]</li>[/Results.Items]</ul>[/Results]";
        private const string HeaderTemplate = "<div>[Company]</div>";
        private const string FooterTemplate = "<div>[Note]</div>";

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets
        /// its own folder, which is deleted with its PDFs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EvoHtmlToPdfHelperTests-" + Guid.NewGuid());
        private readonly EvoHtmlToPdfHelper helper = new EvoHtmlToPdfHelper("any-key");
        private readonly HeaderModel header = new HeaderModel { Company = "Mivetia SA" };
        private readonly FooterModel footer = new FooterModel { Note = "Confidential" };

        public EvoHtmlToPdfHelperTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MergesEncodedTokensNestedListsHeaderAndFooter()
        {
            // The title holds &, < and >. The converter drops anything between < and > as a tag,
            // so finding A & B <C> in the PDF shows the value was encoded before it entered the
            // HTML.
            var report = new ReportModel
            {
                Title = "A & B <C>",
                Results = new List<ResultModel>
                {
                    new ResultModel { Name = "first", Items = new List<ItemModel> { new ItemModel { Value = "1a" }, new ItemModel { Value = "1b" } } },
                    new ResultModel { Name = "second", Items = new List<ItemModel> { new ItemModel { Value = "2a" } } }
                }
            };
            string path = Path.Combine(folder, "merged.pdf");

            helper.GeneratePdfFromHtmlTemplate(path, MainTemplate, HeaderTemplate, FooterTemplate, report, header, footer, false);

            string pdf = ReadLatin1(path);
            foreach (string text in new[] { "A & B <C>", "Result first", "Item 1a", "Item 1b", "Result second", "Item 2a", "Mivetia SA", "Confidential", "Page : 1 / 1" })
                Assert.Contains(text, pdf);
            Assert.DoesNotContain("[Results", pdf);
            Assert.Equal(1, PageCount(pdf));
        }

        [Fact]
        public void LongListFlowsOntoASecondLandscapePage()
        {
            // The body is 81 lines: the title, plus a result line and an item line for each of the
            // 40 results. At 12 points a line that is 972 points, more than the 595-point height
            // of a landscape A4 page.
            var report = new ReportModel { Title = "Long", Results = Results(40) };
            string path = Path.Combine(folder, "long.pdf");

            helper.GeneratePdfFromHtmlTemplate(path, MainTemplate, HeaderTemplate, FooterTemplate, report, header, footer, true);

            string pdf = ReadLatin1(path);
            Assert.Equal(2, PageCount(pdf));
            Assert.Contains("Result 40", pdf);
            Assert.Contains("Page : 1 / 2", pdf);
            Assert.Contains("Page : 2 / 2", pdf);
        }

        [Theory]
        [InlineData(3, 1)]   // room left on the page: the closing block goes on it
        [InlineData(30, 2)]  // page nearly full: the closing block goes on a new page
        public void ClosingBlockIsAddedAfterTheContent(int results, int expectedPages)
        {
            var report = new ReportModel { Title = "Closing", Results = Results(results) };
            var closing = new ClosingModel { Signature = "Signed & sealed" };
            string path = Path.Combine(folder, "closing.pdf");

            // The closing template follows the footer template and its model follows the footer
            // model. For 3 results the body is 7 lines (84 points); for 30 results it is 61 lines
            // (732 points) of the 842-point portrait page.
            helper.GeneratePdfFromHtmlTemplate(path, MainTemplate, HeaderTemplate, FooterTemplate,
                "<div>End of report: [Signature]</div>", report, header, footer, closing, false);

            string pdf = ReadLatin1(path);
            Assert.Contains("End of report: Signed & sealed", pdf);
            Assert.Equal(expectedPages, PageCount(pdf));
            Assert.Contains($"Page : {expectedPages} / {expectedPages}", pdf);
        }

        [Fact]
        public void IndexedTokensReadListsAndDictionariesAndANullListEmptiesItsSection()
        {
            var report = new ReportModel
            {
                Title = "Indexed",
                Tags = new List<string> { "zero", "one" },
                Labels = new Dictionary<string, string> { { "city", "Lyon" } }
            };
            string path = Path.Combine(folder, "indexed.pdf");

            // [Tags[1]] reads the list at zero-based index 1, giving one, and [Labels[city]] reads
            // the dictionary by key.
            helper.GeneratePdfFromHtmlTemplate(path, "<p>Tag [Tags[1]] in [Labels[city]]</p>" + MainTemplate,
                HeaderTemplate, FooterTemplate, report, header, footer, false);

            string pdf = ReadLatin1(path);
            Assert.Contains("Tag one in Lyon", pdf);
            // Results is null here, so the repeated section leaves nothing behind, not even its
            // Result text.
            Assert.DoesNotContain("Result", pdf);
        }

        /// <summary>
        /// Results named 1 to count, each with one item valued as its number plus a, such as Result
        /// 40 and Item 40a.
        /// </summary>
        private static List<ResultModel> Results(int count)
        {
            return Enumerable.Range(1, count)
                .Select(i => new ResultModel { Name = i.ToString(), Items = new List<ItemModel> { new ItemModel { Value = i + "a" } } })
                .ToList();
        }

        /// <summary>
        /// Latin-1 maps every byte to one character, so the binary header bytes and the WinAnsi
        /// text read back without decoding errors.
        /// </summary>
        private static string ReadLatin1(string path)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(path));
        }

        private static int PageCount(string pdf)
        {
            // The lookahead skips /Type /Pages, the page tree, so only page dictionaries are
            // counted.
            return Regex.Matches(pdf, @"/Type\s*/Page(?!s)").Count;
        }

        public class ReportModel
        {
            public string Title { get; set; }
            public List<ResultModel> Results { get; set; }
            public List<string> Tags { get; set; }
            public Dictionary<string, string> Labels { get; set; }
        }

        public class ResultModel
        {
            public string Name { get; set; }
            public List<ItemModel> Items { get; set; }
        }

        public class ItemModel
        {
            public string Value { get; set; }
        }

        public class HeaderModel
        {
            public string Company { get; set; }
        }

        public class FooterModel
        {
            public string Note { get; set; }
        }

        public class ClosingModel
        {
            public string Signature { get; set; }
        }
    }
}
