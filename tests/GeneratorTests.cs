using System.Text.RegularExpressions;
using System.Xml;
using NPOI.XWPF.UserModel;
using NPOI.XSSF.Streaming;
using SpireDemo01.Utils;
using Xunit;

namespace SpireDemo01.Tests
{
    /// <summary>The four iXBRL generators, each run on a workspace laid out as the tagging application leaves it.</summary>
    public class GeneratorTests
    {
        /// <summary>
        /// Ird is the context identifier AssertFact expects by default. Period is the slash form
        /// the tagging files store, and the output must turn it into the Duration dates below.
        /// </summary>
        const string Ird = "12345678", Period = "2024/04/01 - 2025/03/31";

        const string Essential = """
            {"tc_CompanyName":"ABC Limited","tc_IRDFileNumber":"12345678","tc_YearOfAssessment":"2024/25","tc_PrincipalBusinessActivity":"Manufacturing",
             "tc_PreferredLanguageForFutureCorrespondence":"Chinese","tc_AccountingDateDifferentFromThatOfLastYear":"0","tc_AccountingPeriodStartDate":"01/04/2024",
             "tc_AccountingPeriodEndDate":"31/03/2025","tc_CurrencyUsed":"HKD","tc_ConversionRate":"1","tc_GrossIncome":"2,000,000"}
            """;
        /// <summary>
        /// Tests compare the decrypted basicinfo block with this text character for character, so
        /// the generator has to embed the file as read, without reformatting.
        /// </summary>
        const string NewBasic = """{"essential":""" + Essential + ""","general":[{"taxonomyId":"tc_NameOfAuditor","show":true,"answer":"XYZ CPA Limited"}]}""";

        /// <summary>A new workspace with workspace.json, fslist.data (record f1) and the given files; T/ stands for templates/f1/.</summary>
        static string Workspace(params (string Path, string Text)[] files)
        {
            // Each workspace gets a fresh folder, so no test sees another test's output or tagging
            // files.
            string root = TestHelpers.NewFolder();
            Write(root, "workspace.json", """{"Yearofassessment":"2024/25"}""");
            // The record id f1 must match the "f1" that Generate passes and the templates/f1
            // folder.
            Write(root, "fslist.data", """[{"id":"f1","taxonomyType":"fs_full","scale":0,"templateId":"t1","taxonomy":"fs_full"}]""");
            Directory.CreateDirectory(Path.Combine(root, "templates", "f1", "htmls"));
            // The given files are written after the defaults, so passing fslist.data replaces the
            // default one. FsTemplate and AssertWrittenWithoutRecord rely on this.
            foreach (var (path, text) in files)
                Write(root, path.Replace("T/", "templates/f1/"), text);
            return root;
        }

        static void Write(string root, string path, string text)
        {
            string file = Path.Combine(root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        /// <summary>Writes templates/f1/&lt;name&gt;_copy.xlsx with one sheet; each row is "cell|cell|...". Texts are inline strings, as some writers store them.</summary>
        static void Workbook(string root, string name, string sheet, params string[] rows)
        {
            // Every cell is written as a string, amounts included, so the generators must read
            // amounts from text cells. A leading "|" gives an empty first cell: "|1,234,567" puts
            // the amount in column B.
            using var wb = new SXSSFWorkbook();
            var sh = wb.CreateSheet(sheet);
            // Rows and columns are zero-based, as in the tagging files. In the TC test, row 1, col
            // 1 is "1,234,567".
            for (int r = 0; r < rows.Length; r++)
            {
                var cells = rows[r].Split('|');
                var row = sh.CreateRow(r);
                for (int c = 0; c < cells.Length; c++)
                    row.CreateCell(c).SetCellValue(cells[c]);
            }
            // The file is named after the template name, so the tempName given to Generate must be
            // the same name.
            using var fs = File.Create(Path.Combine(root, "templates", "f1", name + "_copy.xlsx"));
            wb.Write(fs);
        }

        /// <summary>Runs a generator as the application does and returns the xhtml it wrote, which must be XML.</summary>
        static string Generate(string command, string root, string tempName)
        {
            string outDir = Path.Combine(root, "out");
            Directory.CreateDirectory(outDir);
            // "f1" selects the record and the templates folder, and outDir and "out.xhtml" say
            // where the output lands. "1.2.3" comes back as ird_tc:VersionOfProductionSoftware.
            string stdout = TestHelpers.Run(command, root, "f1", outDir, "user", tempName, "1.2.3", "out.xhtml", "T", "tpl1");
            string file = Path.Combine(outDir, "out.xhtml");
            // The program reports refusals on standard output rather than by throwing, as the Word
            // tests show. That text is the only clue when nothing was written.
            Assert.True(File.Exists(file), "no output; the program wrote: " + stdout);
            string xhtml = File.ReadAllText(file);
            // LoadXml throws on markup that isn't well formed, which fails the test before any
            // fact is looked at.
            new XmlDocument().LoadXml(xhtml); // iXBRL is XML
            return xhtml;
        }

        /// <summary>Asserts a fact of the concept with the value, in a context of the IRD number and period, and an HKD unit for amounts.</summary>
        static void AssertFact(string xhtml, string kind, string concept, string value, string period, string identifier = Ird)
        {
            // Only the first fact of the concept is checked. Its name may use either quote. The
            // lazy body stops at the first closing tag of the same kind, so a nested fact of that
            // kind would cut it short.
            var fact = Regex.Match(xhtml, $"<ix:{kind} ([^>]*name=[\"']{Regex.Escape(concept)}[\"'][^>]*)>(.*?)</ix:{kind}>", RegexOptions.Singleline);
            Assert.True(fact.Success, $"no ix:{kind} {concept}");
            // A fact that wraps table cells fails here even if its text matches.
            Assert.DoesNotContain("<td", fact.Groups[2].Value);
            // Tags inside the fact are stripped and the text trimmed, so formatting spans inside a
            // fact are allowed.
            Assert.Equal(value, Regex.Replace(fact.Groups[2].Value, "<[^>]+>", "").Trim());
            // Unlike name, contextRef and unitRef are read only in double quotes. A missing
            // attribute reads as an empty id and fails on "no context".
            var context = Regex.Match(xhtml, $"<xbrli:context id=\"{Attr(fact, "contextRef")}\">(.*?)</xbrli:context>", RegexOptions.Singleline);
            Assert.True(context.Success, "no context for " + concept);
            Assert.Contains($">{identifier}</xbrli:identifier>", context.Value);
            // This is a substring test, so the period elements must be written adjacent, with no
            // whitespace between them.
            Assert.Contains(period, context.Value);
            if (kind == "nonFraction")
                Assert.Contains($"<xbrli:unit id=\"{Attr(fact, "unitRef")}\"><xbrli:measure>iso4217:HKD</xbrli:measure>", xhtml);
        }

        static string Attr(Match fact, string name) => Regex.Match(fact.Groups[1].Value, name + "=\"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// The hidden blocks must use single quotes, the same id and class, and uppercase hex text.
        /// The matched text goes to CalleniaSecurity.DecryptByAES.
        /// </summary>
        static string Hidden(string xhtml, string id) =>
            CalleniaSecurity.DecryptByAES(Regex.Match(xhtml, $"<div id='{id}' class='{id}' style='display:none'>([0-9A-F]+)</div>").Groups[1].Value);

        /// <summary>
        /// Duration is Period in XBRL date form, and Instant is its last day.
        /// </summary>
        const string Duration = "<xbrli:startDate>2024-04-01</xbrli:startDate><xbrli:endDate>2025-03-31</xbrli:endDate>";
        const string Instant = "<xbrli:instant>2025-03-31</xbrli:instant>";

        /// <summary>A TC workspace: the basic information, the tax return form and the given files.</summary>
        static string TcWorkspace(string basic, params (string Path, string Text)[] files) => Workspace(new[]
        {
            ("new_basic.json", basic),
            ("taxReturnForm.json", """
                [{"taxonomy":"tc_BasisPeriodStartDate","show":true,"answer":"2024-04-01"},{"taxonomy":"tc_BasisPeriodEndDate","show":true,"answer":"2025-03-31"},
                 {"taxonomy":"tc_AssessableProfitsAdjustedLossOfThePeriod","show":true,"answer":"100,000"}]
                """),
            ("T/duplicatetag.json", "[]"), ("T/allTaxonomyValue.json", "[]"),
            ("T/mandtoryfield.json", """["tc_DepreciationAndAmortisation"]"""),
        }.Concat(files).ToArray());

        [Fact]
        public void TC_tags_cells_basic_information_software_and_partners()
        {
            // Cells are addressed by item, sheet, and zero-based row and column. Row 1, col 1 is
            // "1,234,567" in the workbook written below. Each ukey is what a tagKey in
            // editTagAttribute.json refers to.
            const string manualTags = """
                [{"taxonomy":{"TagIdentifier":"tc_ProfitLossBeforeTaxation"},"cell":{"itemId":"f1","sheetOrder":0,"row":1,"col":1},"ukey":"m1"},
                 {"taxonomy":{"TagIdentifier":"tc_DescriptionOfAdjustment"},"cell":{"itemId":"f1","sheetOrder":0,"row":2,"col":1},"ukey":"m2"},
                 {"taxonomy":{"TagIdentifier":"tc_AssessableProfitsAdjustedLossOfThePeriodHKD"},"cell":{"itemId":"f1","sheetOrder":0,"row":3,"col":1},"ukey":"m3"}]
                """;
            const string partners = """
                [{"key":"p1","precedentpartner":"1","name":"CHAN Tai Man","dateentered":"01/01/2020","hkidorno":"A1234567","ratio":"60%","adjustedloss":"60,000","mpfso":"18,000","personal":"0"},
                 {"key":"sum","ratio":"100%","adjustedloss":"100,000"}]
                """;
            // A different IRD number shows that the context identifier comes from new_basic.json.
            // The Replace appends a general answer and relies on "}]}" occurring only at the end
            // of NewBasic.
            string basic = NewBasic.Replace(Ird, "TP123456").Replace("}]}", """},{"taxonomyId":"tc_PrivateCompany","show":true,"answer":"Yes"}]}""");
            string root = TcWorkspace(basic,
                ("partner.json", partners),
                ("T/manualTag.json", manualTags),
                ("T/editTagAttribute.json", $$"""
                    [{"tagKey":"m1","currency":"HKD","scale":"0","decimals":"0","periodType":"duration","period":"{{Period}}","reverse":"false"},
                     {"tagKey":"m3","currency":"HKD","scale":"0","decimals":"0","periodType":"duration","period":"2024/04/01 - 2024/12/31","reverse":"false"}]
                    """));
            Workbook(root, "tc", "Tax computation", "Item|Amount", "Profit before taxation|1,234,567", "Adjustment|Depreciation added back", "Profits to 31 December|900,000");

            string x = Generate("TC", root, "tc");

            AssertFact(x, "nonFraction", "ird_tc:ProfitLossBeforeTaxation", "1,234,567", Duration, "TP123456");
            // m2 has no editTagAttribute entry, yet it still lands in the full-period context.
            AssertFact(x, "nonNumeric", "ird_tc:DescriptionOfAdjustment", "Depreciation added back", Duration, "TP123456");
            AssertFact(x, "nonFraction", "ird_tc:AssessableProfitsAdjustedLossOfThePeriodHKD", "900,000",
                "<xbrli:startDate>2024-04-01</xbrli:startDate><xbrli:endDate>2024-12-31</xbrli:endDate>", "TP123456"); // its edited period ends early
            AssertFact(x, "nonNumeric", "ird_tc:CompanyName", "ABC Limited", Duration, "TP123456");
            AssertFact(x, "nonNumeric", "ird_tc:NameOfAuditor", "XYZ CPA Limited", Duration, "TP123456");
            AssertFact(x, "nonNumeric", "ird_tc:PrivateCompany", "是", Duration, "TP123456");
            AssertFact(x, "nonFraction", "ird_tc:AssessableProfitsAdjustedLossOfThePeriod", "100,000", Duration, "TP123456");
            AssertFact(x, "nonNumeric", "ird_tc:VersionOfProductionSoftware", "1.2.3", Duration, "TP123456");
            AssertFact(x, "nonFraction", "ird_tc:DepreciationAndAmortisation", "0", Duration, "TP123456");
            // The partner with key p1 is expected under context irdp1.
            Assert.Matches("<ix:nonNumeric contextRef=\"irdp1\" name=\"ird_tc:BIR52ProprietorPartnerFullName\"[^>]*>CHAN Tai Man<", x);
            // The three hidden blocks carry the input files unchanged, each compared whole.
            Assert.Equal(basic, Hidden(x, "basicinfo"));
            Assert.Equal(manualTags, Hidden(x, "manualTagList"));
            Assert.Equal(partners, Hidden(x, "partnerInfo"));
        }

        [Fact]
        public void TC_runs_without_manual_tags()
        {
            // There is no manualTag.json at all, and the workbook has only a header row; TC must
            // still run.
            string root = TcWorkspace(NewBasic, ("T/editTagAttribute.json", "[]"));
            Workbook(root, "tc", "Tax computation", "Item|Amount");

            AssertFact(Generate("TC", root, "tc"), "nonNumeric", "ird_tc:CompanyName", "ABC Limited", Duration);
        }

        [Fact]
        public void FSTemplate_writes_the_LuckySheet_values_and_tags_the_analysed_cells()
        {
            const string axis = "hkfrs-full_CarryingAmountAccumulatedDepreciationAmortisationAndImpairmentAndGrossCarryingAmountAxis";
            const string Note = "hkfrs-full_DisclosureOfGeneralInformationAboutFinancialStatementsExplanatory";
            // Where fs.json holds a cell, its value wins: Revenue is expected as 1234567,
            // unformatted, not the workbook's 0. Row 4 is absent from fs.json and takes the
            // workbook's text, and sheet 1 exists only in the workbook.
            string root = Workspace(
                ("new_basic.json", NewBasic),
                ("T/analysis.json", $$"""
                    [{"sheetindex":0,"rowindex":0,"columnindex":1,"colstatus":4,"elementid":"tc_CompanyName"},
                     {"sheetindex":0,"rowindex":1,"columnindex":1,"colstatus":3,"elementid":"hkfrs-full_Revenue","periodtype":0},
                     {"sheetindex":0,"rowindex":2,"columnindex":1,"colstatus":3,"elementid":"hkfrs-full_NameOfReportingEntityOrOtherMeansOfIdentification","periodtype":0},
                     {"sheetindex":0,"rowindex":3,"columnindex":1,"colstatus":3,"elementid":"hkfrs-full_PropertyPlantAndEquipment","periodtype":0,"heading":"822100",
                      "isdimension":true,"axisMember":"{{axis}},hkfrs-full_GrossCarryingAmountMember|"},
                     {"sheetindex":0,"rowindex":4,"columnindex":1,"colstatus":3,"elementid":"{{Note}}","periodtype":-1,"axisMember":"{{axis}},hkfrs-full_CarryingAmountMember|"},
                     {"sheetindex":1,"rowindex":0,"columnindex":0,"colstatus":3,"elementid":"hkfrs-full_ProfitLoss","periodtype":0}]
                    """),
                ("T/fs.json", """
                    {"data":[{"name":"Statements","celldata":[{"r":0,"c":1,"v":{"v":"[name]","ct":{"fa":"General"}}},
                     {"r":1,"c":1,"v":{"v":"1234567","ct":{"fa":"#,##0"}}},{"r":2,"c":1,"v":{"v":"ABC Limited","ct":{"fa":"@"}}},
                     {"r":3,"c":1,"v":{"v":"500000","ct":{"fa":"#,##0"}}}]}]}
                    """),
                ("T/duplicatetag.json", "[]"), ("T/allTaxonomyValue.json", "[]"),
                ("T/mandtoryfield.json", """["hkfrs-full_Equity"]"""));
            Workbook(root, "fs", "Statements", "Company|x", "Revenue|0", "Name of entity|x", "Property, plant and equipment at cost|0", "Last year|Incorporated in Hong Kong");
            string book = Path.Combine(root, "templates", "f1", "fs_copy.xlsx");
            // A written SXSSF book can't be added to, so it is reloaded as XSSF from bytes in
            // memory. That leaves the file free to be overwritten by Save.
            var wb = new NPOI.XSSF.UserModel.XSSFWorkbook(new MemoryStream(File.ReadAllBytes(book)));
            for (int page = 2; page <= 11; page++) // eleven pages: their html files are 1 to 11
                wb.CreateSheet("Page " + page).CreateRow(0).CreateCell(0).SetCellValue(page + ",000");
            TestHelpers.Save(wb, Path.GetDirectoryName(book), "fs_copy.xlsx");

            string x = Generate("FSTemplate", root, "fs");

            AssertFact(x, "nonFraction", "hkfrs-full:Revenue", "1234567", Duration);
            AssertFact(x, "nonNumeric", "hkfrs-full:NameOfReportingEntityOrOtherMeansOfIdentification", "ABC Limited", Duration);
            // It has the same periodtype 0 as Revenue, yet gets an instant context, so the period
            // type follows the concept.
            AssertFact(x, "nonFraction", "hkfrs-full:PropertyPlantAndEquipment", "500000", Instant);
            Assert.Contains(">hkfrs-full:GrossCarryingAmountMember</xbrldi:explicitMember>", x);
            AssertFact(x, "nonFraction", "hkfrs-full:Equity", "0", Instant);
            // periodtype -1 gives a context one year before Duration.
            AssertFact(x, "nonNumeric", "hkfrs-full:DisclosureOfGeneralInformationAboutFinancialStatementsExplanatory", "Incorporated in Hong Kong",
                "<xbrli:startDate>2023-04-01</xbrli:startDate><xbrli:endDate>2024-03-31</xbrli:endDate>");
            AssertFact(x, "nonFraction", "hkfrs-full:ProfitLoss", "2,000", Duration); // the second page, not the tenth
            Assert.Matches(@"<td[^>]*>\s*ABC Limited\s*</td>", x); // the colstatus-4 cell: the generator writes each td's content on a line of its own
            Assert.Equal(NewBasic, Hidden(x, "basicinfo"));
        }

        /// <summary>FSTemplate on a workspace with the given fslist.data and analysis.json and one sheet holding 500000 in B1.</summary>
        static string FsTemplate(string fslist, string analysis)
        {
            // fs.json holds no sheets, so the value can only come from the workbook's B1.
            string root = Workspace(("fslist.data", fslist), ("new_basic.json", NewBasic), ("T/analysis.json", analysis), ("T/fs.json", """{"data":[]}"""),
                ("T/duplicatetag.json", "[]"), ("T/allTaxonomyValue.json", "[]"), ("T/mandtoryfield.json", "[]"));
            Workbook(root, "fs", "Statements", "Property, plant and equipment|500000");
            return Generate("FSTemplate", root, "fs");
        }

        [Fact]
        public void FSTemplate_names_SMEs_dimensions_and_runs_for_a_file_missing_from_the_list()
        {
            const string axis = "CarryingAmountAccumulatedDepreciationAmortisationAndImpairmentAndGrossCarryingAmountAxis";
            // hkfrs-smes_ names come out under ird_fs_pe, for the concept, axis and member alike.
            string x = FsTemplate("""[{"id":"f1","taxonomyType":"fs_smes","scale":0,"templateId":"t1","taxonomy":"fs_smes"}]""", $$"""
                [{"sheetindex":0,"rowindex":0,"columnindex":1,"colstatus":3,"elementid":"hkfrs-smes_PropertyPlantAndEquipment","periodtype":0,"heading":"822100",
                  "isdimension":true,"axisMember":"hkfrs-smes_{{axis}},hkfrs-smes_GrossCarryingAmountMember|"}]
                """);
            AssertFact(x, "nonFraction", "ird_fs_pe:PropertyPlantAndEquipment", "500000", Instant);
            Assert.Contains($"<xbrldi:explicitMember dimension=\"ird_fs_pe:{axis}\">ird_fs_pe:GrossCarryingAmountMember</xbrldi:explicitMember>", x);

            // With an empty fslist.data, the filetype block is still written, with a null taxonomy
            // type.
            Assert.Contains("\"fsTaxonomyType\":null", Hidden(FsTemplate("[]", "[]"), "filetype"));
        }

        /// <summary>The tagging files FSExcelTagging and FSTagging read, for an amount (k1), a text (k2) and a mandatory item.</summary>
        static (string, string)[] FsTaggingFiles(string basicFile, string basic) => new[]
        {
            (basicFile, basic),
            ("T/allTaxonomyValue.json", $$"""
                [{"key":"k1","ukey":"k1","elementid":"hkfrs-full_Revenue","cellvalue":"1,234,567","type":"xbrli:monetaryItemType","pType":"duration","periodtype":"{{Period}}","currency":"HKD"},
                 {"key":"k2","ukey":"k2","elementid":"hkfrs-full_NameOfReportingEntityOrOtherMeansOfIdentification","cellvalue":"ABC Limited","type":"xbrli:stringItemType","pType":"duration","periodtype":"{{Period}}","currency":"-"}]
                """),
            ("T/mandtoryList.json", """[{"elementid":"hkfrs-full_Equity","currency":"HKD","periodtype":"2025/03/31","type":"xbrli:monetaryItemType","pType":"instant"}]"""),
            ("T/editTagAttribute.json", $$"""[{"id":"k1","currency":"HKD","scale":"0","decimals":"0","periodType":"duration","period":"{{Period}}","reverse":"false"}]"""),
            ("T/finalise.json", $$"""[{"id":"k1","elementID":"hkfrs-full_Revenue","currency":"HKD","periodType":"duration","period":"{{Period}}","year":"2025"}]"""),
            ("T/tag.json", "[]"),
        };

        /// <summary>Tags T/template.html as the application does: the amount and the text each wrapped in a span with its data-id.</summary>
        static void TagTemplate(string root)
        {
            string file = Path.Combine(root, "templates", "f1", "template.html"), html = File.ReadAllText(file);
            foreach (var (text, id) in new[] { ("1,234,567", "k1"), ("ABC Limited", "k2") })
            {
                // The converter must leave each text as the whole content of one element. Replace
                // then wraps every such occurrence.
                Assert.Contains($">{text}<", html);
                html = html.Replace($">{text}<", $"><span class=\"tagged tooltip\" data-id=\"{id}\">{text}</span><");
            }
            File.WriteAllText(file, html);
        }

        static void AssertFsTagging(string x, string basic)
        {
            AssertFact(x, "nonFraction", "hkfrs-full:Revenue", "1,234,567", Duration);
            AssertFact(x, "nonNumeric", "hkfrs-full:NameOfReportingEntityOrOtherMeansOfIdentification", "ABC Limited", Duration);
            AssertFact(x, "nonFraction", "hkfrs-full:Equity", "0", Instant);
            Assert.Equal(basic, Hidden(x, "basicinfo"));
            // AssertWrittenWithoutRecord still finds this number after fslist.data is emptied, so
            // it comes from the basic information.
            Assert.Contains("\"irdnumber\":\"12345678\"", Hidden(x, "filetype"));
        }

        /// <summary>Runs the generator again with no fslist.data record for the file: the output is still written whole, filetype block last.</summary>
        static void AssertWrittenWithoutRecord(string root, string command)
        {
            Write(root, "fslist.data", "[]");
            // Removing the previous output makes Generate's existence check prove that this run
            // wrote the file.
            File.Delete(Path.Combine(root, "out", "out.xhtml"));
            Assert.Contains("\"irdnumber\":\"12345678\"", Hidden(Generate(command, root, "fs"), "filetype"));
        }

        [Fact]
        public void FSExcelTagging_turns_the_tagged_Excel_template_into_the_English_FS_document()
        {
            // The Excel route reads Essential alone as basic.inf, while the Word route uses
            // new_basic.json.
            string root = Workspace(FsTaggingFiles("basic.inf", Essential)), T = Path.Combine(root, "templates", "f1");
            Workbook(root, "fs", "Statements", "ABC Limited", "|1,234,567"); // a title merged across its row, an amount alone in its row
            // The book is opened from its path, so it is saved as fs.xlsx rather than over the
            // open fs_copy.xlsx.
            var book = new NPOI.XSSF.UserModel.XSSFWorkbook(Path.Combine(T, "fs_copy.xlsx"));
            // This merges A1:B1.
            book.GetSheetAt(0).AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, 1));
            TestHelpers.Save(book, T, "fs.xlsx");
            // Empty standard output means the conversion succeeded. It writes template.html into T
            // for TagTemplate.
            Assert.Equal("", TestHelpers.Run("ExcelToHtml", Path.Combine(T, "fs.xlsx"), T));
            TagTemplate(root);

            AssertFsTagging(Generate("FSExcelTagging", root, "fs"), Essential);
            AssertWrittenWithoutRecord(root, "FSExcelTagging");
        }

        [Fact]
        public void FSTagging_turns_the_tagged_Word_template_into_the_Chinese_FS_document()
        {
            string root = Workspace(FsTaggingFiles("new_basic.json", NewBasic)), T = Path.Combine(root, "templates", "f1");
            // The one picture is checked for in the output as a data URI.
            var doc = WordToHtmlTests.WithPictures(1, PictureType.PNG, WordToHtmlTests.Png);
            var p = doc.CreateParagraph();
            p.CreateRun().SetText("公司名稱：\t");
            // The name gets a run of its own, because TagTemplate needs ">ABC Limited<" in the
            // html.
            p.CreateRun().SetText("ABC Limited");
            doc.CreateTable(1, 2).GetRow(0).GetCell(0).SetText("收入");
            doc.GetTableArray(0).GetRow(0).GetCell(1).SetText("1,234,567");
            string docx = Path.Combine(root, "fs.docx");
            using (var fs = File.Create(docx))
                doc.Write(fs);
            Assert.Equal("", TestHelpers.Run("WordToHtml", docx, T));
            TagTemplate(root);

            string x = Generate("FSTagging", root, "fs");
            AssertFsTagging(x, NewBasic);
            Assert.Contains("<img src=\"data:image/png;base64,", x);
            AssertWrittenWithoutRecord(root, "FSTagging");
        }
    }
}
