using System.Text.RegularExpressions;
using NPOI.XSSF.Streaming;
using SpireDemo01.Utils;
using Xunit;

namespace SpireDemo01.Tests
{
    /// <summary>The four iXBRL generators, each run on a workspace laid out as the tagging application leaves it.</summary>
    public class GeneratorTests
    {
        const string Ird = "12345678", Period = "2024/04/01 - 2025/03/31";

        const string Essential = """
            {"tc_CompanyName":"ABC Limited","tc_IRDFileNumber":"12345678","tc_YearOfAssessment":"2024/25","tc_PrincipalBusinessActivity":"Manufacturing",
             "tc_PreferredLanguageForFutureCorrespondence":"Chinese","tc_AccountingDateDifferentFromThatOfLastYear":"0","tc_AccountingPeriodStartDate":"01/04/2024",
             "tc_AccountingPeriodEndDate":"31/03/2025","tc_CurrencyUsed":"HKD","tc_ConversionRate":"1","tc_GrossIncome":"2,000,000"}
            """;
        const string NewBasic = """{"essential":""" + Essential + ""","general":[{"taxonomyId":"tc_NameOfAuditor","show":true,"answer":"XYZ CPA Limited"}]}""";

        /// <summary>A new workspace with workspace.json, fslist.data (record f1) and the given files; T/ stands for templates/f1/.</summary>
        static string Workspace(params (string Path, string Text)[] files)
        {
            string root = TestHelpers.NewFolder();
            Write(root, "workspace.json", """{"Yearofassessment":"2024/25"}""");
            Write(root, "fslist.data", """[{"id":"f1","taxonomyType":"fs_full","scale":0,"templateId":"t1","taxonomy":"fs_full"}]""");
            Directory.CreateDirectory(Path.Combine(root, "templates", "f1", "htmls"));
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
            using var wb = new SXSSFWorkbook();
            var sh = wb.CreateSheet(sheet);
            for (int r = 0; r < rows.Length; r++)
            {
                var cells = rows[r].Split('|');
                var row = sh.CreateRow(r);
                for (int c = 0; c < cells.Length; c++)
                    row.CreateCell(c).SetCellValue(cells[c]);
            }
            using var fs = File.Create(Path.Combine(root, "templates", "f1", name + "_copy.xlsx"));
            wb.Write(fs);
        }

        /// <summary>Runs a generator as the application does and returns the xhtml it wrote.</summary>
        static string Generate(string command, string root, string tempName)
        {
            string outDir = Path.Combine(root, "out");
            Directory.CreateDirectory(outDir);
            string stdout = TestHelpers.Run(command, root, "f1", outDir, "user", tempName, "1.2.3", "out.xhtml", "T", "tpl1");
            string file = Path.Combine(outDir, "out.xhtml");
            Assert.True(File.Exists(file), "no output; the program wrote: " + stdout);
            return File.ReadAllText(file);
        }

        /// <summary>Asserts a fact of the concept with the value, in a context of the IRD number and period, and an HKD unit for amounts.</summary>
        static void AssertFact(string xhtml, string kind, string concept, string value, string period, string identifier = Ird)
        {
            var fact = Regex.Match(xhtml, $"<ix:{kind} ([^>]*name=[\"']{Regex.Escape(concept)}[\"'][^>]*)>(.*?)</ix:{kind}>", RegexOptions.Singleline);
            Assert.True(fact.Success, $"no ix:{kind} {concept}");
            Assert.Equal(value, Regex.Replace(fact.Groups[2].Value, "<[^>]+>", "").Trim());
            var context = Regex.Match(xhtml, $"<xbrli:context id=\"{Attr(fact, "contextRef")}\">(.*?)</xbrli:context>", RegexOptions.Singleline);
            Assert.True(context.Success, "no context for " + concept);
            Assert.Contains($">{identifier}</xbrli:identifier>", context.Value);
            Assert.Contains(period, context.Value);
            if (kind == "nonFraction")
                Assert.Contains($"<xbrli:unit id=\"{Attr(fact, "unitRef")}\"><xbrli:measure>iso4217:HKD</xbrli:measure>", xhtml);
        }

        static string Attr(Match fact, string name) => Regex.Match(fact.Groups[1].Value, name + "=\"([^\"]*)\"").Groups[1].Value;

        static string Hidden(string xhtml, string id) =>
            CalleniaSecurity.DecryptByAES(Regex.Match(xhtml, $"<div id='{id}' class='{id}' style='display:none'>([0-9A-F]+)</div>").Groups[1].Value);

        const string Duration = "<xbrli:startDate>2024-04-01</xbrli:startDate><xbrli:endDate>2025-03-31</xbrli:endDate>";
        const string Instant = "<xbrli:instant>2025-03-31</xbrli:instant>";

        [Fact]
        public void TC_tags_cells_basic_information_software_and_partners()
        {
            const string manualTags = """
                [{"taxonomy":{"TagIdentifier":"tc_ProfitLossBeforeTaxation"},"cell":{"itemId":"f1","sheetOrder":0,"row":1,"col":1},"ukey":"m1"},
                 {"taxonomy":{"TagIdentifier":"tc_DescriptionOfAdjustment"},"cell":{"itemId":"f1","sheetOrder":0,"row":2,"col":1},"ukey":"m2"}]
                """;
            const string partners = """
                [{"key":"p1","precedentpartner":"1","name":"CHAN Tai Man","dateentered":"01/01/2020","hkidorno":"A1234567","ratio":"60%","adjustedloss":"60,000","mpfso":"18,000","personal":"0"},
                 {"key":"sum","ratio":"100%","adjustedloss":"100,000"}]
                """;
            string basic = NewBasic.Replace(Ird, "TP123456");
            string root = Workspace(
                ("new_basic.json", basic),
                ("taxReturnForm.json", """
                    [{"taxonomy":"tc_BasisPeriodStartDate","show":true,"answer":"2024-04-01"},{"taxonomy":"tc_BasisPeriodEndDate","show":true,"answer":"2025-03-31"},
                     {"taxonomy":"tc_AssessableProfitsAdjustedLossOfThePeriod","show":true,"answer":"100,000"}]
                    """),
                ("partner.json", partners),
                ("T/manualTag.json", manualTags),
                ("T/editTagAttribute.json", $$"""[{"tagKey":"m1","currency":"HKD","scale":"0","decimals":"0","periodType":"duration","period":"{{Period}}","reverse":"false"}]"""),
                ("T/duplicatetag.json", "[]"), ("T/allTaxonomyValue.json", "[]"),
                ("T/mandtoryfield.json", """["tc_DepreciationAndAmortisation"]"""));
            Workbook(root, "tc", "Tax computation", "Item|Amount", "Profit before taxation|1,234,567", "Adjustment|Depreciation added back");

            string x = Generate("TC", root, "tc");

            AssertFact(x, "nonFraction", "ird_tc:ProfitLossBeforeTaxation", "1,234,567", Duration, "TP123456");
            AssertFact(x, "nonNumeric", "ird_tc:DescriptionOfAdjustment", "Depreciation added back", Duration, "TP123456");
            AssertFact(x, "nonNumeric", "ird_tc:CompanyName", "ABC Limited", Duration, "TP123456");
            AssertFact(x, "nonNumeric", "ird_tc:NameOfAuditor", "XYZ CPA Limited", Duration, "TP123456");
            AssertFact(x, "nonFraction", "ird_tc:AssessableProfitsAdjustedLossOfThePeriod", "100,000", Duration, "TP123456");
            AssertFact(x, "nonNumeric", "ird_tc:VersionOfProductionSoftware", "1.2.3", Duration, "TP123456");
            AssertFact(x, "nonFraction", "ird_tc:DepreciationAndAmortisation", "0", Duration, "TP123456");
            Assert.Matches("<ix:nonNumeric contextRef=\"irdp1\" name=\"ird_tc:BIR52ProprietorPartnerFullName\"[^>]*>CHAN Tai Man<", x);
            Assert.Equal(basic, Hidden(x, "basicinfo"));
            Assert.Equal(manualTags, Hidden(x, "manualTagList"));
            Assert.Equal(partners, Hidden(x, "partnerInfo"));
        }

        [Fact]
        public void FSTemplate_writes_the_LuckySheet_values_and_tags_the_analysed_cells()
        {
            const string axis = "hkfrs-full_CarryingAmountAccumulatedDepreciationAmortisationAndImpairmentAndGrossCarryingAmountAxis";
            string root = Workspace(
                ("new_basic.json", NewBasic),
                ("T/analysis.json", $$"""
                    [{"sheetindex":0,"rowindex":0,"columnindex":1,"colstatus":4,"elementid":"tc_CompanyName"},
                     {"sheetindex":0,"rowindex":1,"columnindex":1,"colstatus":3,"elementid":"hkfrs-full_Revenue","periodtype":0},
                     {"sheetindex":0,"rowindex":2,"columnindex":1,"colstatus":3,"elementid":"hkfrs-full_NameOfReportingEntityOrOtherMeansOfIdentification","periodtype":0},
                     {"sheetindex":0,"rowindex":3,"columnindex":1,"colstatus":3,"elementid":"hkfrs-full_PropertyPlantAndEquipment","periodtype":0,"heading":"822100",
                      "isdimension":true,"axisMember":"{{axis}},hkfrs-full_GrossCarryingAmountMember|"}]
                    """),
                ("T/fs.json", """
                    {"data":[{"name":"Statements","celldata":[{"r":0,"c":1,"v":{"v":"[name]","ct":{"fa":"General"}}},
                     {"r":1,"c":1,"v":{"v":"1234567","ct":{"fa":"#,##0"}}},{"r":2,"c":1,"v":{"v":"ABC Limited","ct":{"fa":"@"}}},
                     {"r":3,"c":1,"v":{"v":"500000","ct":{"fa":"#,##0"}}}]}]}
                    """),
                ("T/duplicatetag.json", "[]"), ("T/allTaxonomyValue.json", "[]"),
                ("T/mandtoryfield.json", """["hkfrs-full_Equity"]"""));
            Workbook(root, "fs", "Statements", "Company|x", "Revenue|0", "Name of entity|x", "Property, plant and equipment at cost|0");

            string x = Generate("FSTemplate", root, "fs");

            AssertFact(x, "nonFraction", "hkfrs-full:Revenue", "1234567", Duration);
            AssertFact(x, "nonNumeric", "hkfrs-full:NameOfReportingEntityOrOtherMeansOfIdentification", "ABC Limited", Duration);
            AssertFact(x, "nonFraction", "hkfrs-full:PropertyPlantAndEquipment", "500000", Instant);
            Assert.Contains(">hkfrs-full:GrossCarryingAmountMember</xbrldi:explicitMember>", x);
            AssertFact(x, "nonFraction", "hkfrs-full:Equity", "0", Instant);
            Assert.Matches(@"<td[^>]*>\s*ABC Limited\s*</td>", x); // the colstatus-4 cell: the generator writes each td's content on a line of its own
            Assert.Equal(NewBasic, Hidden(x, "basicinfo"));
        }

        /// <summary>The tagging files FSExcelTagging and FSTagging read, for an amount (k1), a text (k2) and a mandatory item.</summary>
        static (string, string)[] FsTaggingFiles(string basicFile, string basic, string template) => new[]
        {
            (basicFile, basic), ("T/template.html", template),
            ("T/allTaxonomyValue.json", $$"""
                [{"key":"k1","ukey":"k1","elementid":"hkfrs-full_Revenue","cellvalue":"1,234,567","type":"xbrli:monetaryItemType","pType":"duration","periodtype":"{{Period}}","currency":"HKD"},
                 {"key":"k2","ukey":"k2","elementid":"hkfrs-full_NameOfReportingEntityOrOtherMeansOfIdentification","cellvalue":"ABC Limited","type":"xbrli:stringItemType","pType":"duration","periodtype":"{{Period}}","currency":"-"}]
                """),
            ("T/mandtoryList.json", """[{"elementid":"hkfrs-full_Equity","currency":"HKD","periodtype":"2025/03/31","type":"xbrli:monetaryItemType","pType":"instant"}]"""),
            ("T/editTagAttribute.json", $$"""[{"id":"k1","currency":"HKD","scale":"0","decimals":"0","periodType":"duration","period":"{{Period}}","reverse":"false"}]"""),
            ("T/finalise.json", $$"""[{"id":"k1","elementID":"hkfrs-full_Revenue","currency":"HKD","periodType":"duration","period":"{{Period}}","year":"2025"}]"""),
            ("T/tag.json", "[]"),
        };

        static void AssertFsTagging(string x, string basic)
        {
            AssertFact(x, "nonFraction", "hkfrs-full:Revenue", "1,234,567", Duration);
            AssertFact(x, "nonNumeric", "hkfrs-full:NameOfReportingEntityOrOtherMeansOfIdentification", "ABC Limited", Duration);
            AssertFact(x, "nonFraction", "hkfrs-full:Equity", "0", Instant);
            Assert.Equal(basic, Hidden(x, "basicinfo"));
            Assert.Contains("\"irdnumber\":\"12345678\"", Hidden(x, "filetype"));
        }

        [Fact]
        public void FSExcelTagging_turns_the_tagged_Excel_template_into_the_English_FS_document()
        {
            const string template = """
                <html lang="en" xmlns="http://www.w3.org/1999/xhtml" xmlns:ix="http://www.xbrl.org/2013/inlineXBRL"><head><title></title><style type='text/css'>td {font-size:10pt;}</style></head>
                <body><div style='height:50px;'></div><div class='Section1' style='line-height:1.25;'><table cellspacing='0'>
                <tr><td style="height:20px"><span>Name of company</span></td><td><span class="tagged tooltip" data-id="k2">ABC Limited</span></td></tr>
                <tr><td style="height:20px"><span>Revenue</span></td><td><span class="tagged tooltip" data-id="k1">1,234,567</span></td></tr>
                </table></div></body></html>
                """;
            string basic = Essential;
            string x = Generate("FSExcelTagging", Workspace(FsTaggingFiles("basic.inf", basic, template)), "fs");
            AssertFsTagging(x, basic);
        }

        [Fact]
        public void FSTagging_turns_the_tagged_Word_template_into_the_Chinese_FS_document()
        {
            const string template = """
                <html lang="en" xmlns="http://www.w3.org/1999/xhtml" xmlns:ix="http://www.xbrl.org/2013/inlineXBRL"><head><title></title><style type="text/css">p {margin-top:0pt;}</style></head>
                <body><div class="Section0">
                <p class="MsoNormal"><span>公司名稱：</span><span class="tagged tooltip" data-id="k2">ABC Limited</span></p>
                <table><tr><td><p><span>收入</span></p></td><td><p><span class="tagged tooltip" data-id="k1">1,234,567</span></p></td></tr></table>
                </div></body></html>
                """;
            string x = Generate("FSTagging", Workspace(FsTaggingFiles("new_basic.json", NewBasic, template)), "fs");
            AssertFsTagging(x, NewBasic);
        }
    }
}
