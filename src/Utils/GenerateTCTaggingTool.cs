/*
 * Builds one Inline XBRL (XHTML) tax computation file from a template workbook and a set of JSON
 * inputs in the working folder, and writes it to the package path under the zip folder.
 * ConvertToXHtml first collects every tag that will be reported and gives each period type and
 * unit group a shared id. It then renders each worksheet to temporary HTML through Spire.Xls and
 * streams into a single file the header contexts and units, the basic-info, additional-info,
 * optional partner and software tables, the rebuilt sheet tables and hidden data blocks. Tagged
 * sheet cells become ix:nonFraction or ix:nonNumeric markup through GetiXbrlResult and its
 * type-specific helpers. Form and basic-info answers go through GetXBRLStr, and partner rows
 * through GetPartnerInfoResult. The context and unit ids have to be written in the header before
 * any fact that refers to them, so the collection passes must run before the body is emitted.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spire.Xls;
using Spire.Xls.Collections;
using Spire.Xls.Core;
using Spire.Xls.Core.Spreadsheet;
using SpireDemo01.Model;
using System.Reflection;
using System.Text.Unicode;
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using System.Web;
using SpireDemo01.Utils;


namespace SpireDemo01.Utils
{
    /// <summary>
    /// Static helper with no fields. All working state lives in locals of ConvertToXHtml and
    /// reaches the private helpers only as arguments, so the helpers can be called in any order
    /// once their inputs exist.
    /// </summary>
    public static class GenerateTCTaggingTool
    {
        /// <summary>
        /// Entry point. It uses args[1] as the working folder for every input, args[3] as the
        /// folder that receives the package, args[4] as the client type and args[6] as the product
        /// version written into the software table. dic maps an item-type suffix such as
        /// monetaryItemType to a caption; the caption "nonNumeric" sends a value down the text-fact
        /// path. fileId picks the template subfolder, tempName is the base name of its JSON and
        /// workbook, tType "T" yields filetype 1 (anything else yields 2), and resourcePath holds
        /// the taxonomy resources.
        /// </summary>
        public static void ConvertToXHtml(string[] args, Dictionary<string, string> dic, string fileId,string tType,string tempName,string packageName,string resourcePath,string templateID)
        {
            // Both paths come from the same argument, so inputs, temporary sheet HTML and template
            // files all sit under the one working folder.
            string currentPath = args[1].Trim() + "";

            string outPath = args[1].Trim() + "";
            string zipfilePath = args[3].Trim();
            string clientType = args[4].Trim();

            // Files specific to one template sit under templates/{fileId}; workspace, basic info,
            // tax return form and the shared manual tag file sit directly under the working
            // folder. The _copy.xlsx workbook is the one rendered into the sheet tables.
            string jsonFileName = Path.Join(currentPath, "templates", fileId, tempName + ".json");
            string excelPath = Path.Join(currentPath, "templates", fileId, tempName + "_copy.xlsx");
            string workSpacePath = Path.Join(currentPath, "workspace.json");
            string basciPath = Path.Join(currentPath, "new_basic.json");
            string duplicateTagPath = Path.Join(currentPath, "templates", fileId, "duplicatetag.json");
            string allTaxonomyValuePath = Path.Join(currentPath, "templates", fileId, "allTaxonomyValue.json");
            string mandatoryFieldPath = Path.Join(currentPath, "templates", fileId, "mandtoryfield.json");
            string editTagAttributePath = Path.Join(currentPath, "templates", fileId, "editTagAttribute.json");
            string taxReturnFormPath = Path.Join(currentPath, "taxReturnForm.json");
            string manualTempteagPath_old = Path.Join(currentPath, "manualTag.json");
            string manualTempteagPath_new = Path.Join(currentPath, "templates", fileId, "manualTag.json");

            // Only the part of the year of assessment before the first slash is kept, so "2023/24"
            // becomes "2023" for the rollover info at the end.
            string workSpaceText = File.ReadAllText(workSpacePath);
            WorkSpaceEntity workSpaceEntity = JsonConvert.DeserializeObject<WorkSpaceEntity>(workSpaceText);
            string yearofassessment = workSpaceEntity.Yearofassessment.Split("/")[0];
            // The tag catalogue comes from resources/tc, while taxonomy_metadata.json comes from
            // the folder of the year returned by CommonConstant.GetCurrentYear; that metadata
            // supplies the publish date used in the namespace and schemaRef.
            string tcJsonPath = Path.Join(resourcePath, $"resources/tc", "tc_taxonomy.json");
            string htmlsPath = Path.Join(currentPath, "templates", fileId, "htmls");

            string productversion = args[6];
            int currentYear = CommonConstant.GetCurrentYear();
            string taxonomyMetaDatatPath = Path.Join(resourcePath, $"resources/{currentYear}", "taxonomy_metadata.json");


            List<TemplateDataEntity> templateDataList = new();
            var basciText = File.ReadAllText(basciPath);
            var taxReturnFormText = File.ReadAllText(taxReturnFormPath);
            var manualTagText = "";

            // The two manual tag locations are read in this order so that a template-level file
            // replaces the shared one when both exist. If neither exists the text stays empty,
            // Json.NET returns null for it, and the ?? below turns that into an empty list.
            if (File.Exists(manualTempteagPath_old))
            {
                manualTagText = File.ReadAllText(manualTempteagPath_old);
            }

            if (File.Exists(manualTempteagPath_new))
            {
                manualTagText = File.ReadAllText(manualTempteagPath_new);
            }

            var editTagAttributeText = File.ReadAllText(editTagAttributePath);

            // TypeNameHandling.None makes Json.NET ignore any $type metadata in the manual tag
            // file. MaxDepth stops reading with an exception once nesting goes past 128 levels.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None,

                MaxDepth = 128
            };
            List<ManualTagEntity> manualTagList = JsonConvert.DeserializeObject<List<ManualTagEntity>>(manualTagText, settings) ?? new List<ManualTagEntity>();


            var duplicateTagText = File.ReadAllText(duplicateTagPath);
            var allTaxonomyValueText = File.ReadAllText(allTaxonomyValuePath);

            BasicInfoNewEntity basicInfoEntity = JsonConvert.DeserializeObject<BasicInfoNewEntity>(basciText);
            var taxReturnFormList = JsonConvert.DeserializeObject<List<TaxReturnFormDto>>(taxReturnFormText);
            List<DuplicateTagDto> duplicateTagList = JsonConvert.DeserializeObject<List<DuplicateTagDto>>(duplicateTagText);
            var allTaxonomyValueList = JsonConvert.DeserializeObject<List<AllTaxonomyValueDto>>(allTaxonomyValueText);
            // Values flagged setZero are dropped here, so they can neither fill a cell's curValue
            // nor add to the duplicate-tag sums written near the end.
            allTaxonomyValueList = allTaxonomyValueList.Where(a => a.setZero == false).ToList();
            var essential = basicInfoEntity.essential;
            var dymanicBasic = basicInfoEntity.general;

            var mandatoryFieldText = File.ReadAllText(mandatoryFieldPath);
            // mandtoryfield.json is a plain list of tag identifiers. Each one both adds a period
            // type to the context list and later produces a hidden zero-valued fact in the
            // defaultZeroSet block.
            var mandatoryFieldList = JsonConvert.DeserializeObject<List<string>>(mandatoryFieldText);

            var editTagList = JsonConvert.DeserializeObject<List<EditTagAttributeEntity>>(editTagAttributeText);

            // The result is compared with "BIR52" twice: once to add the partner contexts in the
            // header and once to write the partner table.
            var additionInfo = CommonUtil.GetAdditionInfoIsBir52(essential.tc_IRDFileNumber);


            // The taxonomy file wraps the tag catalogue in a top-level "tc" property, so that
            // subtree is turned back into text and then deserialized as a TaxonomyEntity.
            string jsonText = File.ReadAllText(tcJsonPath);
            JObject jsonObject = JObject.Parse(jsonText);
            string tcJsonStr = jsonObject["tc"].ToString();
            // hkdUnitRef stays empty unless the reporting currency is not HKD. defaultScale is the
            // base scale handed to every renderer and stays 0.
            var hkdUnitRef = "";
            var defaultScale = 0;
            var taxonomyList = JsonConvert.DeserializeObject<TaxonomyEntity>(tcJsonStr);
            //处理manual
            List<ManualTagEntity> fileManualTagList = new List<ManualTagEntity>();

            // Only manual tags whose cell belongs to this template (cell.itemId equals fileId)
            // take part in tagging.
            if (manualTagList.Count > 0)
            {
                fileManualTagList = manualTagList.Where(a => a.cell.itemId == fileId).ToList();
            }



            //processing manualtag analysis

            List<AnalysisTaxonomy> manualAnalysisList = new List<AnalysisTaxonomy>();
            List<InsertRow> manualInsertRows = new List<InsertRow>();
            List<AnalysisTaxonomy> filterAnalysisList = new List<AnalysisTaxonomy>();

            // Each manual tag becomes an AnalysisTaxonomy cell record with colstatus 3.
            // manualAnalysisList keeps every record for the hidden analysis block.
            // filterAnalysisList keeps only the first record per element, sheet, row and column,
            // so a repeated tagging of one element on one cell collapses. Two different elements
            // on the same cell both stay, which the nested ukey/fkey rendering in the sheet pass
            // needs.
            foreach (var item in fileManualTagList)
            {
                var curTaxonomy = filterAnalysisList.Where(a => a.elementid == item.taxonomy.TagIdentifier && a.sheetindex == item.cell.sheetOrder && a.rowindex == item.cell.row && a.columnindex == item.cell.col).FirstOrDefault();
                var manualItemAnalysis = new AnalysisTaxonomy();
                manualItemAnalysis.elementid = item.taxonomy.TagIdentifier;
                manualItemAnalysis.sheetindex = item.cell.sheetOrder;
                manualItemAnalysis.columnindex = item.cell.col;
                manualItemAnalysis.rowindex = item.cell.row;
                manualItemAnalysis.colstatus = 3;
                manualItemAnalysis.ukey = item.ukey;
                manualItemAnalysis.fkey = item.fkey;

                if (curTaxonomy == null)
                {
                    filterAnalysisList.Add(manualItemAnalysis);
                }
                manualAnalysisList.Add(manualItemAnalysis);
            }

            // allTemplateTag will hold one context per distinct period type, each with a fresh
            // "ird"+GUID id. manTagList gathers every tag identifier that can appear in the
            // output; it may hold duplicates, which the unit grouping below tolerates.
            List<PeriodTypeEntity> allTemplateTag = new List<PeriodTypeEntity>();

            var manTagList = new List<string>();

            // Manual tags count only when the taxonomy knows the identifier. An unknown identifier
            // adds neither a tag nor a period type.
            foreach (var item in filterAnalysisList)
            {
                TagEntity tempEntity = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
                if (tempEntity != null)
                {
                    manTagList.Add(item.elementid);

                    var existEntity = allTemplateTag.Where(a => a.PeriodType == tempEntity.PeriodType).FirstOrDefault();
                    if (existEntity == null)
                    {

                        allTemplateTag.Add(new PeriodTypeEntity
                        {
                            PeriodType = tempEntity.PeriodType,
                            ContentID = "ird" + Guid.NewGuid().ToString(),
                        });

                    }
                }
            }

            // A mandatory field is appended only if no earlier pass added the same identifier. Its
            // period type is still registered when the taxonomy knows it, because the
            // defaultZeroSet block needs a context for it.
            foreach (var item in mandatoryFieldList)
            {
                var mandatoryTag = manTagList.Where(a => a == item).FirstOrDefault();
                if (mandatoryTag ==null)
                {
                    manTagList.Add(item);
                }

                TagEntity tempEntityNew = taxonomyList.Tags.Where(a => a.TagIdentifier == item).FirstOrDefault();
                if (tempEntityNew != null)
                {

                    var existEntityNew = allTemplateTag.Where(a => a.PeriodType == tempEntityNew.PeriodType).FirstOrDefault();
                    if (existEntityNew == null)
                    {

                        allTemplateTag.Add(new PeriodTypeEntity
                        {
                            PeriodType = tempEntityNew.PeriodType,
                            ContentID = "ird" + Guid.NewGuid().ToString(),
                        });

                    }
                }
            }

            // Tax return form entries take part only when they carry a taxonomy id and are shown.
            // Their identifiers are appended without a duplicate check.
            foreach (var item in taxReturnFormList)
            {
                if (string.IsNullOrEmpty(item.taxonomy) || item.show == false)
                {
                    continue;
                }
                manTagList.Add(item.taxonomy);

                TagEntity tempEntity = taxonomyList.Tags.Where(a => a.TagIdentifier == item.taxonomy).FirstOrDefault();
                if (tempEntity != null)
                {

                    var existEntity = allTemplateTag.Where(a => a.PeriodType == tempEntity.PeriodType).FirstOrDefault();
                    if (existEntity == null)
                    {

                        allTemplateTag.Add(new PeriodTypeEntity
                        {
                            PeriodType = tempEntity.PeriodType,
                            ContentID = "ird" + Guid.NewGuid().ToString(),
                        });

                    }
                }
            }

            // Dynamic (general) basic-info items follow the same rule: they need a taxonomy id and
            // show set to true.
            foreach (var item in dymanicBasic)
            {
                if (string.IsNullOrEmpty(item.taxonomyId))
                {
                    continue;
                }
                if (item.show == false)
                {
                    continue;
                }
                manTagList.Add(item.taxonomyId);

                TagEntity tempEntity = taxonomyList.Tags.Where(a => a.TagIdentifier == item.taxonomyId).FirstOrDefault();
                if (tempEntity != null)
                {

                    var existEntity = allTemplateTag.Where(a => a.PeriodType == tempEntity.PeriodType).FirstOrDefault();
                    if (existEntity == null)
                    {

                        allTemplateTag.Add(new PeriodTypeEntity
                        {
                            PeriodType = tempEntity.PeriodType,
                            ContentID = "ird" + Guid.NewGuid().ToString(),
                        });

                    }
                }
            }


            // Basic essential info is matched by reflection. Any property whose name equals a tag
            // identifier counts as a tag, whatever its value, so it registers its period type even
            // if the property is null.
            PropertyInfo[] essentialProperties = essential.GetType().GetProperties();
            foreach (var item in essentialProperties)
            {
                TagEntity tempEntity = taxonomyList.Tags.Where(a => a.TagIdentifier == item.Name).FirstOrDefault();
                if (tempEntity != null)
                {
                    manTagList.Add(item.Name);
                    var existEntity = allTemplateTag.Where(a => a.PeriodType == tempEntity.PeriodType).FirstOrDefault();
                    if (existEntity == null)
                    {

                        allTemplateTag.Add(new PeriodTypeEntity
                        {
                            PeriodType = tempEntity.PeriodType,
                            ContentID = "ird" + Guid.NewGuid().ToString(),
                        });

                    }
                }

            }

            // Assigns unit ids by group. Percent, pure and decimal types share one id, shares,
            // area and per-share types each have their own, and every other type (monetary
            // included) shares one currency id. For example, a monetaryItemType tag first creates
            // "irdA"; a later stringItemType tag finds that non-special entry and is added with
            // the same id "irdA".
            List<TypeEntity> usedTypes = new List<TypeEntity>();

            foreach (string tagName in manTagList)
            {
                TagEntity tempEntity = taxonomyList.Tags.Where(a => a.TagIdentifier == tagName).FirstOrDefault();

                if (tempEntity != null)
                {

                    // All three types are measured in xbrli:pure, so the first of them seen
                    // creates the id and the other two reuse it. The inner lookup then adds one
                    // entry per exact type, so later per-type lookups by Type succeed.
                    if (tempEntity.Type == "num:percentItemType" || tempEntity.Type == "xbrli:pureItemType" || tempEntity.Type == "xbrli:decimalItemType")
                    {
                        var existEntity = usedTypes.Where(a => a.Type == "num:percentItemType" || a.Type == "xbrli:pureItemType" || a.Type == "xbrli:decimalItemType").FirstOrDefault();
                        if (existEntity == null)
                        {
                            usedTypes.Add(new TypeEntity
                            {
                                Type = tempEntity.Type,
                                ContentID = "ird" + Guid.NewGuid().ToString(),
                            });
                        }
                        else
                        {
                            var existEntityTemp = usedTypes.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                            if (existEntityTemp == null)
                            {
                                usedTypes.Add(new TypeEntity
                                {
                                    Type = tempEntity.Type,
                                    ContentID = existEntity.ContentID,

                                });
                            }
                        }
                    }
                    else if (tempEntity.Type == "xbrli:sharesItemType")
                    {
                        var existEntity = usedTypes.Where(a => a.Type == "xbrli:sharesItemType").FirstOrDefault();
                        if (existEntity == null)
                        {
                            usedTypes.Add(new TypeEntity
                            {
                                Type = tempEntity.Type,
                                ContentID = "ird" + Guid.NewGuid().ToString(),
                            });
                        }
                        else
                        {
                            var existEntityTemp = usedTypes.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                            if (existEntityTemp == null)
                            {
                                usedTypes.Add(new TypeEntity
                                {
                                    Type = tempEntity.Type,
                                    ContentID = existEntity.ContentID,


                                });
                            }
                        }
                    }
                    else if (tempEntity.Type == "num:areaItemType")
                    {
                        var existEntity = usedTypes.Where(a => a.Type == "num:areaItemType").FirstOrDefault();
                        if (existEntity == null)
                        {
                            usedTypes.Add(new TypeEntity
                            {
                                Type = tempEntity.Type,
                                ContentID = "ird" + Guid.NewGuid().ToString(),
                            });
                        }
                        else
                        {
                            var existEntityTemp = usedTypes.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                            if (existEntityTemp == null)
                            {
                                usedTypes.Add(new TypeEntity
                                {
                                    Type = tempEntity.Type,
                                    ContentID = existEntity.ContentID,

                                });
                            }
                        }
                    }
                    else if (tempEntity.Type == "num:perShareItemType")
                    {
                        var existEntity = usedTypes.Where(a => a.Type == "num:perShareItemType").FirstOrDefault();
                        if (existEntity == null)
                        {
                            usedTypes.Add(new TypeEntity
                            {
                                Type = tempEntity.Type,
                                ContentID = "ird" + Guid.NewGuid().ToString(),
                            });
                        }
                        else
                        {
                            var existEntityTemp = usedTypes.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                            if (existEntityTemp == null)
                            {
                                usedTypes.Add(new TypeEntity
                                {
                                    Type = tempEntity.Type,
                                    ContentID = existEntity.ContentID,

                                });
                            }
                        }
                    }
                    else
                    {
                        // The catch-all group matches any existing entry outside the five special
                        // types. Monetary, string, date and other types therefore end up with the
                        // same ContentID, and the header writes a single currency unit for them.
                        var existEntity = usedTypes.Where(a => a.Type != "num:perShareItemType" && a.Type != "num:percentItemType" && a.Type != "xbrli:pureItemType" && a.Type != "xbrli:decimalItemType" && a.Type != "xbrli:sharesItemType" && a.Type != "num:areaItemType").FirstOrDefault();
                        if (existEntity == null)
                        {
                            usedTypes.Add(new TypeEntity
                            {
                                Type = tempEntity.Type,
                                ContentID = "ird" + Guid.NewGuid().ToString(),
                            });
                        }
                        else
                        {
                            var existEntityTemp = usedTypes.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                            if (existEntityTemp == null)
                            {
                                usedTypes.Add(new TypeEntity
                                {
                                    Type = tempEntity.Type,
                                    ContentID = existEntity.ContentID,

                                });
                            }
                        }
                    }

                }
            }


            // Spire.Xls loads the template copy. Each worksheet is exported with images embedded
            // and styles inlined, so the later HTML parsing finds cell styling in style attributes
            // and images as src data rather than separate files.
            Workbook wb = new Workbook();

            wb.LoadFromFile(excelPath);
            WorksheetsCollection wsc = wb.Worksheets;


            HTMLOptions options = new HTMLOptions();
            options.ImageEmbedded = true;
            options.StyleDefine = HTMLOptions.StyleDefineType.Inline;

            Worksheet first_sheet = wb.Worksheets[0];

            //获取excel sheet个数
            int filesCount = 0;
            // Each worksheet goes to htmls/{n}.html, where n is its workbook position plus one.
            // Sheets named "Evaluation Warning" are skipped and leave a gap in the numbering: if
            // the second sheet has that name, only 1.html and 3.html are written.
            while (filesCount < wsc.Count)
            {
                Worksheet sheet_ = wb.Worksheets[filesCount];
                if (sheet_.Name == "Evaluation Warning")
                {
                    filesCount += 1;
                    continue;
                }
                string htmlFilePath = Path.Join(htmlsPath, (filesCount + 1).ToString() + ".html");
                sheet_.SaveToHtml(htmlFilePath, options);
                filesCount += 1;
            }
            // FileMode.CreateNew throws an IOException if the package file already exists, so
            // every run needs a fresh packageName.
            var outputFilePath = Path.Join(zipfilePath, packageName);

            DirectoryInfo root = new DirectoryInfo(htmlsPath);

            string fullKey = "ird" + Guid.NewGuid().ToString();
            string entryKey = "ird" + Guid.NewGuid().ToString();
            using (FileStream fs = new FileStream(outputFilePath, FileMode.CreateNew, FileAccess.Write))
            {
                // The writer buffers its output; the Flush before the using block ends pushes the
                // remaining text into the file stream before the stream is closed.
                StreamWriter sw = new StreamWriter(fs);

                //开始写入
                var publicDate = CommonConstant.GetPublishDate(taxonomyMetaDatatPath);
                sw.WriteLine("<html xml:lang=\"zh\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:utr=\"http://www.xbrl.org/2009/utr\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:link=\"http://www.xbrl.org/2003/linkbase\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" xmlns:ixt=\"http://www.xbrl.org/inlineXBRL/transformation/2020-02-12\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\" xmlns:ird_tc=\"http://xbrl.ird.gov.hk/taxonomy/" + publicDate + "/ird_tc\" xmlns:iso4217=\"http://www.xbrl.org/2003/iso4217\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xbrldi=\"http://xbrl.org/2006/xbrldi\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xl=\"http://www.xbrl.org/2003/XLink\" xmlns:nonnum=\"http://www.xbrl.org/dtr/type/non-numeric\" xmlns:num=\"http://www.xbrl.org/dtr/type/numeric\" xmlns:xbrldt=\"http://xbrl.org/2005/xbrldt\" xmlns:ref=\"http://www.xbrl.org/2006/ref\">");
                sw.WriteLine("<head>");
                sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />");
                sw.WriteLine("<meta content=\"7M\" name=\"DocumentNature\" />");
                sw.WriteLine("<meta content=\"0\" name=\"DocumentTemplateType\" />");
                // The ampersand is escaped first so that the &lt; and &gt; entities produced
                // afterwards are not escaped again. The same order is used for every answer
                // escaped in this method.
                sw.WriteLine("<title>" + essential.tc_CompanyName.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + " - Tax Computation</title>");
                // The files are sorted by numeric name, so 10.html comes after 9.html instead of
                // after 1.html. Every file in the folder has to be a number followed by .html that
                // fits Convert.ToInt16, or the sort throws.
                var infoList = root.GetFiles().OrderBy(x => Convert.ToInt16(x.Name.Replace(".html", ""))).ToList();
                foreach (FileInfo info in infoList)
                {

                    // The style block of each sheet is copied into the shared head, so one
                    // document carries the CSS of all sheets. Each exported file has to contain a
                    // style element for InnerHtml to be read.
                    using (Stream stream = new FileStream(info.FullName, FileMode.Open))
                    {
                        HtmlDocument document = new HtmlDocument();
                        document.Load(stream);
                        HtmlNode styles = document.DocumentNode.SelectSingleNode("//style");
                        sw.WriteLine("<style type=\"text/css\">");
                        sw.WriteLine(styles.InnerHtml);
                        sw.WriteLine("</style>");
                    }
                }

                var format = "yyyy-MM-dd";

                sw.WriteLine("</head><body>");
                // The ix:header sits inside a hidden div so that its references and resources are
                // kept in the file but not displayed.
                sw.WriteLine("<div style='display:none'><ix:header>");
                sw.WriteLine($"<ix:references xml:lang=\"zh\"><link:schemaRef xlink:type=\"simple\" xlink:href=\"{CommonConstant.url}{publicDate}/ird_tc-zh-hk_entry_point_{publicDate}.xsd\" ></link:schemaRef></ix:references>");

                // The basis period dates come from the tax return form answers. Both
                // tc_BasisPeriodStartDate and tc_BasisPeriodEndDate entries must exist and parse
                // as dates; otherwise the conversion or member access throws before any context is
                // written.
                var startDate = taxReturnFormList.Where(a => a.taxonomy == "tc_BasisPeriodStartDate").FirstOrDefault();
                var start = Convert.ToDateTime(startDate.answer);
                var endDate = taxReturnFormList.Where(a => a.taxonomy == "tc_BasisPeriodEndDate").FirstOrDefault();
                var end = Convert.ToDateTime(endDate.answer);
                sw.WriteLine("<ix:resources>");

                // A duration period type gets a start and end date, while any other period type
                // gets an instant at the end date. periodInfo keeps the same period as text, for
                // example "2023/04/01 - 2024/03/31" or "2024/03/31", so edit attributes whose
                // period string is identical can reuse the main context.
                foreach (var item in allTemplateTag)
                {
                    if (item.PeriodType == "duration")
                    {
                        item.periodInfo = start.ToString("yyyy/MM/dd") + " - " + end.ToString("yyyy/MM/dd");
                        sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:startDate>{start.ToString(format)}</xbrli:startDate><xbrli:endDate>{end.ToString(format)}</xbrli:endDate></xbrli:period></xbrli:context>");
                    }
                    else
                    {
                        item.periodInfo = end.ToString("yyyy/MM/dd");
                        sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:instant>{end.ToString(format)}</xbrli:instant></xbrli:period></xbrli:context>");
                    }
                }

                // Gives edit attributes (per-cell overrides) a context id, but only those whose
                // tagKey matches a manual tag's ukey. The lookup order is: a period already
                // handled in this loop, then a main context with the same periodInfo, then a newly
                // written context.
                List<TaggingPeriodEntity> taggingPeriodEntityList = new List<TaggingPeriodEntity>();
                foreach (var item in editTagList)
                {
                    var matchedManualTag = manualTagList.Where(a => a.ukey == item.tagKey).FirstOrDefault();
                    if (matchedManualTag == null)
                    {
                        continue;
                    }
                    var curTaggingPeriod = taggingPeriodEntityList.Where(a => a.period == item.period).FirstOrDefault();
                    if (curTaggingPeriod != null)
                    {
                        item.tempContentID = curTaggingPeriod.ContentID;
                    }
                    else
                    {
                        var alreadyCreatedPeriod = allTemplateTag.Where(a => a.periodInfo == item.period).FirstOrDefault();
                        if (alreadyCreatedPeriod != null)
                        {
                            item.tempContentID = alreadyCreatedPeriod.ContentID;
                        }
                        else
                        {
                            var tempContentID = "ird" + Guid.NewGuid().ToString();
                            // The period text is split on hyphens. "2022/04/01 - 2023/03/31" gives
                            // two parts, which are trimmed and parsed as start and end. An instant
                            // period has no hyphen and gives one part, which is read as the date.
                            var dateStrArr = item.period.Split("-");

                            if (item.periodType == "duration")
                            {
                                var startDateTemp = Convert.ToDateTime(dateStrArr[0].Trim());
                                var endDateTemp = Convert.ToDateTime(dateStrArr[1].Trim());
                                // A context is written only when the dates differ from the main
                                // basis period. When they match, tempContentID is not set here,
                                // and GetiXbrlResult falls back to the period type's context
                                // whenever tempContentID is empty.
                                if (startDateTemp != start || endDateTemp != end)
                                {
                                    item.tempContentID = tempContentID;
                                    sw.WriteLine($"<xbrli:context id=\"{tempContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:startDate>{startDateTemp.ToString(format)}</xbrli:startDate><xbrli:endDate>{endDateTemp.ToString(format)}</xbrli:endDate></xbrli:period></xbrli:context>");
                                }
                            }
                            else
                            {
                                var startDateTemp = Convert.ToDateTime(dateStrArr[0].Trim());
                                if (startDateTemp != end)
                                {
                                    item.tempContentID = tempContentID;
                                    sw.WriteLine($"<xbrli:context id=\"{tempContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:instant>{startDateTemp.ToString(format)}</xbrli:instant></xbrli:period></xbrli:context>");
                                }

                            }

                            // The period is recorded together with the id that resulted, which may
                            // be empty. Later attributes with the same period text then take that
                            // id without writing another context.
                            taggingPeriodEntityList.Add(new TaggingPeriodEntity
                            {
                                ContentID = item.tempContentID,
                                period = item.period
                            });
                        }
                    }
                }
                // Writes one unit element per distinct ContentID, and the Type of the first entry
                // in each group picks the measure. The pure group gives xbrli:pure, per-share
                // gives the reporting currency divided by shares, area gives utr:sqkm, shares
                // gives xbrli:shares, and the catch-all group gives the reporting currency.
                List<string> typeResultList = new List<string>();
                foreach (var item in usedTypes)
                {
                    if (typeResultList.Contains(item.ContentID))
                    {
                        continue;
                    }
                    typeResultList.Add(item.ContentID);
                    if (item.Type == "num:percentItemType" || item.Type == "xbrli:pureItemType" || item.Type == "xbrli:decimalItemType")
                    {
                        sw.WriteLine("<xbrli:unit id=\"" + item.ContentID + "\"><xbrli:measure>xbrli:pure</xbrli:measure></xbrli:unit>");
                    }
                    else if (item.Type == "num:perShareItemType")
                    {
                        sw.WriteLine($"<xbrli:unit id=\"{item.ContentID}\"><xbrli:divide><xbrli:unitNumerator><xbrli:measure>iso4217:{essential.tc_CurrencyUsed}</xbrli:measure></xbrli:unitNumerator><xbrli:unitDenominator><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unitDenominator></xbrli:divide></xbrli:unit>");
                    }
                    else if (item.Type == "num:areaItemType")
                    {
                        sw.WriteLine("<xbrli:unit id=\"" + item.ContentID + "\"><xbrli:measure>utr:sqkm</xbrli:measure></xbrli:unit>");
                    }
                    else if (item.Type == "xbrli:sharesItemType")
                    {
                        sw.WriteLine("<xbrli:unit id=\"" + item.ContentID + "\"><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unit>");
                    }
                    else
                    {
                        sw.WriteLine($"<xbrli:unit id=\"{item.ContentID}\"><xbrli:measure>iso4217:{essential.tc_CurrencyUsed}</xbrli:measure></xbrli:unit>");
                    }
                }

                // Builds extra units for edit attributes whose currency differs from the reporting
                // currency. Each currency gets at most one unit id, cached in taggingUnitList and
                // copied onto later attributes with the same currency.
                List<TaggingUnitEntity> taggingUnitList = new List<TaggingUnitEntity>();
                foreach (var item in editTagList)
                {
                    // A currency of "-" means the attribute does not override the unit.
                    if (item.currency == "-")
                    {
                        continue;
                    }
                    var tempManualTag = manualTagList.Where(a => a.ukey == item.tagKey).FirstOrDefault();
                    if (tempManualTag == null)
                    {
                        continue;
                    }
                    var curTaggingUnit = taggingUnitList.Where(a => a.currency == item.currency).FirstOrDefault();
                    if (curTaggingUnit != null)
                    {
                        item.tempUnitID = curTaggingUnit.tempUnitID;
                    }
                    else
                    {
                        // The reporting currency is already covered by the default units, so only
                        // a different currency needs a new unit.
                        if (item.currency != essential.tc_CurrencyUsed)
                        {
                            var tempUnitID = "ird" + Guid.NewGuid().ToString();

                            // The unit shape depends on the tag analysed at the attribute's cell.
                            // With no analysis entry or an unknown tag, nothing is written and
                            // nothing is cached, so the next attribute with that currency tries
                            // again.
                            var curTaxonomy = filterAnalysisList.Where(a => a.sheetindex == item.sheetOrder && a.rowindex == item.row && a.columnindex == item.col).FirstOrDefault();
                            if (curTaxonomy != null)
                            {
                                var tagInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == curTaxonomy.elementid).FirstOrDefault();
                                if (tagInfo != null)
                                {
                                    // Per-share tags need a divide unit: the override currency
                                    // over shares.
                                    if (tagInfo.Type == "num:perShareItemType")
                                    {
                                        item.tempUnitID = tempUnitID;
                                        sw.WriteLine($"<xbrli:unit id=\"{tempUnitID}\"><xbrli:divide><xbrli:unitNumerator><xbrli:measure>iso4217:{item.currency}</xbrli:measure></xbrli:unitNumerator><xbrli:unitDenominator><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unitDenominator></xbrli:divide></xbrli:unit>");
                                        taggingUnitList.Add(new TaggingUnitEntity
                                        {
                                            currency = item.currency,
                                            tempUnitID = tempUnitID
                                        });
                                    }
                                    else
                                    {

                                        // Percent, pure, area, shares and decimal tags carry no
                                        // currency measure. The continue skips this attribute
                                        // entirely: its tempUnitID stays empty and the currency is
                                        // not cached.
                                        if (tagInfo.Type == "num:percentItemType" || tagInfo.Type == "xbrli:pureItemType" || tagInfo.Type == "num:areaItemType" || tagInfo.Type == "xbrli:sharesItemType" || tagInfo.Type == "xbrli:decimalItemType")
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            item.tempUnitID = tempUnitID;
                                            sw.WriteLine($"<xbrli:unit id=\"{tempUnitID}\"><xbrli:measure>iso4217:{item.currency}</xbrli:measure></xbrli:unit>");
                                            taggingUnitList.Add(new TaggingUnitEntity
                                            {
                                                currency = item.currency,
                                                tempUnitID = tempUnitID
                                            });
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                // When the reporting currency is not HKD, an extra HKD unit is written. Monetary
                // facts in the basic-info, additional-info and partner tables then use it instead
                // of the reporting-currency unit, and so does any zero default whose name contains
                // AssessableProfitsAdjustedLossOfThePeriodHKD.
                if (essential.tc_CurrencyUsed != "HKD")
                {
                    hkdUnitRef = "ird" + Guid.NewGuid().ToString();
                    sw.WriteLine("<xbrli:unit id=\"" + hkdUnitRef + "\"><xbrli:measure>iso4217:HKD</xbrli:measure></xbrli:unit>");
                }

                // For BIR52 returns, a percentItemType entry is made sure to exist, so the partner
                // ratio column finds a unit id in usedTypes. If a pure-group entry already exists,
                // the new entry reuses its ContentID. This step runs after the unit elements have
                // been written.
                if (additionInfo == "BIR52") {
                    var percentType = usedTypes.Where(a => a.Type == "num:percentItemType" || a.Type == "xbrli:pureItemType" || a.Type == "xbrli:decimalItemType").FirstOrDefault();
                    if (percentType == null)
                    {

                        usedTypes.Add(new TypeEntity
                        {
                            Type = "num:percentItemType",
                            ContentID = "ird" + Guid.NewGuid().ToString(),
                        });
                    }
                    else
                    {
                        if (percentType.Type != "num:percentItemType")
                        {
                            usedTypes.Add(new TypeEntity
                            {
                                Type = "num:percentItemType",
                                ContentID = percentType.ContentID,

                            });
                        }
                    }
                    
                    // Each partner except the "sum" row gets its own context, with id "ird"+key,
                    // the main basis period, and a typed PartnersDimension member whose value is
                    // the hash code of the key string. GetPartnerInfoResult rebuilds the same
                    // "ird"+key id, so both must keep this prefix.
                    var partnerInfoPath = Path.Join(currentPath, "partner.json");
                    string partNerInfoText = File.ReadAllText(partnerInfoPath);
                    var partnerInfoList = JsonConvert.DeserializeObject<List<PartnerInfoDto>>(partNerInfoText);
                    foreach (var item in partnerInfoList) {
                        if (item.key == "sum") {
                            continue;
                        }
                        sw.WriteLine($"<xbrli:context id=\"ird" + item.key + $"\">");
                        sw.WriteLine($"<xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">" + essential.tc_IRDFileNumber + $"</xbrli:identifier></xbrli:entity>");
                        sw.WriteLine($"<xbrli:period><xbrli:startDate>{start.ToString(format)}</xbrli:startDate><xbrli:endDate>{end.ToString(format)}</xbrli:endDate></xbrli:period>");
                        sw.WriteLine($"<xbrli:scenario>");

                        sw.WriteLine($"<xbrldi:typedMember dimension = \"ird_tc:PartnersDimension\">");

                        sw.WriteLine($"<ird_tc:FullNameDomain>{item.key.GetHashCode()}</ird_tc:FullNameDomain>");

                        sw.WriteLine($"</xbrldi:typedMember></xbrli:scenario>");

                        sw.WriteLine($"</xbrli:context>");

                    }
                }
              

                sw.WriteLine("</ix:resources>");

                sw.WriteLine("</ix:header></div>");

                // The basic information table has a header row of label and value, followed by one
                // row per reportable essential property and then one per dynamic item.
                sw.WriteLine("<div id='basicInfoSchema'>");

                sw.WriteLine("<p class='MsoNormal'><b><span>基本資料</span></b></p>");

                sw.WriteLine("<table border='1' cellspacing='0' cellpadding='0' width='0' style='width: 80%;'>");

                sw.WriteLine("<tr><td style='width:60%;'>標準標籤</td><td style='word-wrap: break-word;'>值</td></tr>");
                // Essential properties are listed again in reflection order. A property that is a
                // taxonomy tag but holds null produces no row at all, while a non-null value that
                // escapes to an empty string produces a row with an empty value cell.
                foreach (var item in essentialProperties)
                {
                    TagEntity taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.Name).FirstOrDefault();
                    if (taxonomyInfo != null)
                    {
                        var value = item.GetValue(essential, null);

                        // The suffix after the colon of the item type is the key into dic; for
                        // example "xbrli:monetaryItemType" gives "monetaryItemType". dic must
                        // contain every suffix that occurs, or the indexer throws
                        // KeyNotFoundException.
                        var info = taxonomyInfo.Type?.Split(":")[1];
                        var curTagCaption = dic[info];
                        var curPriodType = allTemplateTag.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
                        var curType = usedTypes.Where(a => a.Type == taxonomyInfo.Type).FirstOrDefault();
                        if (value != null)
                        {
                            // The value is escaped before it is compared with the audit opinion
                            // texts below. Those texts contain no &, < or >, so the escaping does
                            // not affect the match.
                            var tdText = value.ToString().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

                            // The audit opinion is written as a boolean-formatted fact under a
                            // fixed name. "Disclaimer of opinion" and "Adverse opinion" map to
                            // ixt:fixed-true, "Unqualified opinion" and "Qualified opinion" map to
                            // ixt:fixed-false, and each has its own display text. Any other value
                            // leaves the value cell empty.
                            if (item.Name == "tc_AuditAdverseOpinionDisclaimer")
                            {
                                var ContentID = "ird" + Guid.NewGuid().ToString();
                                var valueForSoft = "";
                                if (tdText == "Unqualified opinion")
                                {
                                    tdText = "否，無保留意見";
                                    valueForSoft = "false";
                                }
                                else if (tdText == "Qualified opinion")
                                {
                                    tdText = "否，保留意見";
                                    valueForSoft = "false";
                                }
                                else if (tdText == "Disclaimer of opinion")
                                {
                                    tdText = "是，無法表示意見";
                                    valueForSoft = "true";
                                }
                                else if (tdText == "Adverse opinion")
                                {
                                    tdText = "是，否定意見";
                                    valueForSoft = "true";
                                }
                                else
                                {
                                    tdText = "";
                                    valueForSoft = "";
                                }
                                if (!string.IsNullOrEmpty(tdText))
                                {
                                    sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td><span><ix:nonNumeric contextRef=\"{curPriodType.ContentID}\" name='ird_tc:AuditAdverseOpinionDisclaimer' format=\"ixt:fixed-{valueForSoft}\" id=\"{ContentID}\">{tdText}</ix:nonNumeric></span></td></tr>");
                                }
                                else
                                {
                                    sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td></td></tr>");
                                }
                                continue;
                            }
                            else if (item.Name == "tc_ReasonsForTheChangeOfAccountingDate")
                            {
                                // When the accounting-date-changed flag is "0", the reasons row is
                                // written with an empty value, so no fact is emitted for it.
                                if (essential.tc_AccountingDateDifferentFromThatOfLastYear == "0")
                                {
                                    sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td></td></tr>");
                                    continue;
                                }

                            }
                            // Monetary basic-info facts point at the HKD unit when one exists. The
                            // replacement TypeEntity carries only a ContentID, because that is the
                            // only property the renderers read from it.
                            if (!string.IsNullOrEmpty(hkdUnitRef) && info == "monetaryItemType")
                            {
                                curType = new Model.TypeEntity
                                {
                                    ContentID = hkdUnitRef,
                                };
                            }
                            if (string.IsNullOrEmpty(tdText))
                            {
                                sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td></td></tr>");
                            }
                            else
                            {
                                string curXbrlContentText = GetXBRLStr(taxonomyInfo, curPriodType, curType, tdText, curTagCaption, defaultScale);
                                if (item.Name == "tc_ReasonsForTheChangeOfAccountingDate")
                                {
                                    sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td style='word-wrap: break-word;'>{curXbrlContentText}</td></tr>");
                                }
                                else
                                {
                                    sw.WriteLine($"<tr><td style='word-wrap: break-word;'>{taxonomyInfo.LabelName}</td><td style='word-wrap: break-word;'>{curXbrlContentText}</td></tr>");
                                }
                            }
                        }
                    }
                }


                // Unlike essential properties, hidden dynamic items still get a row, with the
                // label and an empty value. Items whose taxonomy id the catalogue does not know
                // are skipped silently.
                foreach (var item in dymanicBasic)
                {
                    if (string.IsNullOrEmpty(item.taxonomyId))
                    {
                        continue;
                    }
                    TagEntity taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.taxonomyId).FirstOrDefault();
                    if (taxonomyInfo != null)
                    {
                        if (!item.show)
                        {
                            sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td></td></tr>");
                            continue;
                        }

                        var info = taxonomyInfo.Type?.Split(":")[1];
                        var curTagCaption = dic[info];
                        var curPriodType = allTemplateTag.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
                        var curType = usedTypes.Where(a => a.Type == taxonomyInfo.Type).FirstOrDefault();
                        if (!string.IsNullOrEmpty(hkdUnitRef) && info == "monetaryItemType")
                        {
                            curType = new Model.TypeEntity
                            {
                                ContentID = hkdUnitRef,
                            };
                        }
                        if (string.IsNullOrEmpty(item.answer))
                        {
                            sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td></td></tr>");
                        }
                        else
                        {
                            // The answer is escaped before it is rendered. GetXBRLStr uses the
                            // escaped text both for the fact content and for sign detection, which
                            // is unaffected because the escaping touches only &, < and >.
                            var curXbrlContentText = GetXBRLStr(taxonomyInfo, curPriodType, curType, item.answer.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), curTagCaption, defaultScale);
                            sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td style='word-wrap: break-word;'>{curXbrlContentText}</td></tr>");
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

                sw.WriteLine("</table>");
                sw.WriteLine("</div>");

                sw.WriteLine("<div id='additionalInfoSchema'>");

                sw.WriteLine("<p class='MsoNormal'><b><span>税項計算表附加資料</span></b></p>");

                sw.WriteLine("<table border='1' cellspacing='0' cellpadding='0' width='0' style='width: 80%;'>");

                sw.WriteLine("<tr><td style='width:60%;'>標準標籤</td><td style='word-wrap: break-word;'>值</td></tr>");

                // The additional-info table follows the same pattern for tax return form entries:
                // unknown or empty taxonomy ids are skipped, and hidden or unanswered entries
                // produce an empty value cell.
                foreach (var item in taxReturnFormList)
                {
                    if (string.IsNullOrEmpty(item.taxonomy))
                    {
                        continue;
                    }
                    TagEntity taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.taxonomy).FirstOrDefault();
                    if (taxonomyInfo != null)
                    {
                        if (!item.show)
                        {
                            sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td></td></tr>");
                            continue;
                        }

                        var info = taxonomyInfo.Type?.Split(":")[1];
                        var curTagCaption = dic[info];
                        var curPriodType = allTemplateTag.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
                        var curType = usedTypes.Where(a => a.Type == taxonomyInfo.Type).FirstOrDefault();
                        if (!string.IsNullOrEmpty(hkdUnitRef) && info == "monetaryItemType")
                        {
                            curType = new Model.TypeEntity
                            {
                                ContentID = hkdUnitRef,
                            };
                        }
                        if (string.IsNullOrEmpty(item.answer))
                        {
                            sw.WriteLine($"<tr><td>{taxonomyInfo.LabelName}</td><td></td></tr>");
                        }
                        else
                        {
                            var curXbrlContentText = GetXBRLStr(taxonomyInfo, curPriodType, curType, item.answer.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), curTagCaption, defaultScale);
                            sw.WriteLine($"<tr><td style='word-wrap: break-word;'>{taxonomyInfo.LabelName}</td><td style='word-wrap: break-word;'>{curXbrlContentText}</td></tr>");
                        }
                    }
                    else
                    {
                        continue;
                    }

                }
                sw.WriteLine("</table>");
                sw.WriteLine("</div>");


                // For BIR52 returns, partner.json is read again to build a nine-column table, one
                // row per partner except "sum". Each cell is a fact under a fixed partner tag,
                // bound to that partner's dimensional context "ird"+key written in the header.
                if (additionInfo == "BIR52")
                {
                    sw.WriteLine("<div id='partnerInfoSchema' class='partnerInfoSchema'>");
                    var partnerInfoPath = Path.Join(currentPath, "partner.json");
                    string partNerInfoText = File.ReadAllText(partnerInfoPath);
                    var partnerInfoList = JsonConvert.DeserializeObject<List<PartnerInfoDto>>(partNerInfoText);
                    sw.WriteLine("<table border='1' cellspacing='0' cellpadding='0' width='0' style='width: 80%;'>");
                    sw.WriteLine("<tr><td style='width:12.5%;'>首合夥人</td>");
                    sw.WriteLine("<td style='width:12.5%;'>東主或合夥人姓名</td>");
                    sw.WriteLine("<td style='width:12.5%;'>東主或合夥人加入日期</td>");
                    sw.WriteLine("<td style='width:12.5%;'>東主或合夥人退出日期</td>");
                    sw.WriteLine("<td style='width:12.5%;'>東主或合夥人的香港身份證號碼或非個別人士合夥人的商業登記號碼</td>");
                    sw.WriteLine("<td style='width:12.5%;'>東主或合夥人選擇個人入息課税</td>");
                    sw.WriteLine("<td style='width:12.5%;'>東主或合夥人盈虧分配比率</td>");
                    sw.WriteLine("<td style='width:12.5%;'>東主或合夥人所佔應評税利潤╱經調整的虧損</td>");
                    sw.WriteLine("<td style='width:12.5%;'>根據《強制性公積金計劃條例》而為東主╱合夥人作出的強制性供款</td>");
                    sw.WriteLine("</tr>");

                    foreach (var item in partnerInfoList)
                    {
                        if (item.key == "sum") {
                            continue;
                        }
                        sw.WriteLine("<tr>");
                        var precedentpartner = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerPrecedentPartner", item.key, item.precedentpartner, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + precedentpartner + "</td>");
                        var name = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerFullName", item.key, item.name, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + name + "</td>");
                        var dateentered = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerDateEntered", item.key, item.dateentered, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + dateentered + "</td>");
                        var dateleft = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerDateLeft", item.key, item.dateleft, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + dateleft + "</td>");
                        var hkidorno = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerHKIDOrBRNumber", item.key, item.hkidorno, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + hkidorno + "</td>");
                        var personal = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerPersonalAssessment", item.key, item.personal, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + personal + "</td>");
                        var ratio = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerProfitLossSharingRatio", item.key, item.ratio, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + ratio + "</td>");
                        var adjustedloss = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerAllocationOfAssessableProfitsAdjustedLoss", item.key, item.adjustedloss, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + adjustedloss + "</td>");
                        var mpfso = GetPartnerInfoResult(taxonomyList, dic, allTemplateTag, usedTypes, "tc_BIR52ProprietorPartnerMPF", item.key, item.mpfso, defaultScale, hkdUnitRef);
                        sw.WriteLine("<td style='word-wrap: break-word;'>" + mpfso + "</td>");
                        sw.WriteLine("</tr>");
                    }

                    sw.WriteLine("</table>");
                    // The raw partner JSON text is passed through CalleniaSecurity.EncryptByAES
                    // into a hidden div, alongside the visible table.
                    sw.WriteLine("<div id='partnerInfo' class='partnerInfo' style='display:none'>" + CalleniaSecurity.EncryptByAES(partNerInfoText) + "</div>");
                    sw.WriteLine("</div>");


                }



                // The software table looks up its two tags by Name, not by TagIdentifier. Both
                // facts use the first duration context, so a duration period type must have been
                // collected and both tags must exist in the catalogue; otherwise a null reference
                // is thrown.
                sw.WriteLine("<div id='softwareInfoSchema'>");

                sw.WriteLine("<p class='MsoNormal'><b><span>軟件資訊</span></b></p>");

                sw.WriteLine("<table border='1' cellspacing='0' cellpadding='0' width='0' style='width: 80%;'>");

                sw.WriteLine("<tr><td style='width:60%;'>標準標籤</td><td>值</td></tr>");
                var name1 = "ird" + Guid.NewGuid().ToString();
                var curPriodType1 = allTemplateTag.Where(a => a.PeriodType == "duration").FirstOrDefault();
                var curTagtax = taxonomyList.Tags.Where(a => a.Name == "NameOfProductionSoftware").FirstOrDefault();
                sw.WriteLine($"<tr><td>{curTagtax.LabelName}</td><td><span><ix:nonNumeric contextRef=\"{curPriodType1.ContentID}\" name='ird_tc:NameOfProductionSoftware' id=\"{name1}\">税務局iXBRL數據擬備工具</ix:nonNumeric></span></td></tr>");

                var verson1 = "ird" + Guid.NewGuid().ToString();
                var curPriodType2 = allTemplateTag.Where(a => a.PeriodType == "duration").FirstOrDefault();
                var curTagtax2 = taxonomyList.Tags.Where(a => a.Name == "VersionOfProductionSoftware").FirstOrDefault();
                sw.WriteLine($"<tr><td>{curTagtax2.LabelName}</td><td><span><ix:nonNumeric contextRef=\"{curPriodType2.ContentID}\" name='ird_tc:VersionOfProductionSoftware' id=\"{verson1}\">{productversion}</ix:nonNumeric></span></td></tr>");

                sw.WriteLine("</table>");
                sw.WriteLine("</div>");

                // Second pass over the sheet HTML files, in the same numeric order. sheetIndex is
                // the zero-based position in that sorted list, and it is compared with the
                // sheetindex stored in the analysis and value records.
                int sheetIndex = 0;
                var infoList1 = root.GetFiles().OrderBy(x => Convert.ToInt16(x.Name.Replace(".html", ""))).ToList();

                foreach (FileInfo info in infoList1)
                {
                    // Rowspan records are kept per sheet. They let later rows shift their column
                    // positions past cells merged down from earlier rows.
                    List<RowspanEntity> listOfRowSpan = new List<RowspanEntity>();
                    using (Stream stream = new FileStream(info.FullName, FileMode.Open))
                    {
                        HtmlDocument document = new HtmlDocument();
                        document.Load(stream);
                        // col elements are removed before the tables are copied, so column widths
                        // come only from the cell styles that are kept.
                        HtmlNodeCollection childNodes = document.DocumentNode.SelectNodes("//col");

                        if (childNodes != null)
                        {
                            foreach (HtmlNode node in childNodes)
                            {
                                node.Remove();
                            }
                        }
                        // Only the first img in a sheet is emitted, in its own div placed before
                        // the sheet's tables; the inline src data from the embedded export is
                        // copied as is.
                        HtmlNode imgNodes = document.DocumentNode.SelectSingleNode("//img");
                        if (imgNodes != null)
                        {
                            sw.WriteLine("<div>");
                            sw.WriteLine("<img class=\"ix0\" alt=\"Image\" src=\"" + imgNodes.Attributes["src"].Value + "\" />");
                            sw.WriteLine("</div>");
                        }
                        HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//body/table");

                        // Every element carrying a title attribute is replaced by a span holding
                        // the title text, appended at the end of the same parent.
                        HtmlNodeCollection titleNode = document.DocumentNode.SelectNodes("//*[@title]");
                        if (titleNode != null)
                        {
                            foreach (HtmlNode spanNode in titleNode)
                            {
                                HtmlAttribute attr = spanNode.Attributes["title"];
                                if (attr != null)
                                {
                                    HtmlNode parentNode = spanNode.ParentNode;
                                    HtmlNode newSpanNode = document.CreateElement("span");
                                    newSpanNode.InnerHtml = attr.Value;
                                    parentNode.AppendChild(newSpanNode);
                                    spanNode.Remove();
                                    // An XPath that begins with // searches the whole document
                                    // even when it is called on parentNode, so every element whose
                                    // style contains display:none is removed from the sheet, not
                                    // only those under this parent.
                                    HtmlNodeCollection titleOtherNode = parentNode.SelectNodes("//*[contains(@style, 'display:none')]");
                                    if (titleOtherNode != null)
                                    {
                                        foreach (HtmlNode titleOtherNodeTag in titleOtherNode)
                                        {
                                            titleOtherNodeTag.Remove();
                                        }
                                    }

                                }
                            }
                        }
                        // Only tables directly under body are rebuilt. Their attributes are copied
                        // verbatim into a new table wrapped in a div.
                        if (nodes != null)
                        {
                            foreach (HtmlNode node in nodes)
                            {
                                string tableTag = "";
                                if (node.HasAttributes)
                                {

                                    foreach (HtmlAttribute attribute in node.Attributes)
                                    {
                                        tableTag = tableTag + $" {attribute.Name}" + $"=\"{attribute.Value}\"";

                                    }
                                }
                                if (string.IsNullOrEmpty(tableTag))
                                {
                                    sw.WriteLine("<div><table>");
                                }
                                else
                                {
                                    sw.WriteLine("<div><table " + tableTag + ">");
                                }

                                // The .//tr query also returns rows of nested tables, in document
                                // order.
                                HtmlNodeCollection trNodes = node.SelectNodes(".//tr");
                                if (trNodes != null)
                                {
                                    int rowIndex = 0;
                                    int trIndex = 1;
                                    foreach (var trNode in trNodes)
                                    {
                                        sw.WriteLine("<tr>");
                                        // Cells are fetched through a positional XPath over the
                                        // same .//tr list. trIndex therefore has to advance in
                                        // step with the foreach, and it is one-based because XPath
                                        // positions start at 1.
                                        HtmlNodeCollection tdNodes = node.SelectNodes($"(.//tr)[{trIndex}]/td");
                                        if (tdNodes != null)
                                        {
                                            // tdRealPostion is the zero-based sheet column of the
                                            // current cell. It starts at -1 so that the first
                                            // increment lands on column 0.
                                            var tdRealPostion = -1;
                                            foreach (var tdNode in tdNodes)
                                            {
                                                var curCount = 0;
                                                var colSpanValue = "";
                                                bool needSpan = true;

                                                string tdTag = "";
                                                if (tdNode.HasAttributes)
                                                {
                                                    // Only the first style attribute is written. Its
                                                    // bare border widths get a px unit, so
                                                    // "border-top-width:1" becomes
                                                    // "border-top-width:1px", which XHTML renderers
                                                    // accept. Other attributes are copied unchanged.
                                                    List<string> styleAttrName = new List<string>();
                                                    foreach (HtmlAttribute attribute in tdNode.Attributes)
                                                    {
                                                        var styleValue = attribute.Value;
                                                        if (attribute.Name == "style")
                                                        {
                                                            styleAttrName.Add(attribute.Name);
                                                            styleValue = styleValue.Replace("border-bottom-width:1", "border-bottom-width:1px").Replace("border-right-width:1", "border-right-width:1px").Replace("border-top-width:1", "border-top-width:1px").Replace("border-left-width:1", "border-left-width:1px").Replace("border-bottom-width:2", "border-bottom-width:2px").Replace("border-right-width:2", "border-right-width:2px").Replace("border-top-width:2", "border-top-width:2px").Replace("border-left-width:2", "border-left-width:2px");
                                                        }
                                                        if (attribute.Name == "style")
                                                        {
                                                            if (styleAttrName.Count == 1)
                                                            {
                                                                tdTag = tdTag + $" {attribute.Name}" + $"=\"{styleValue}\"";
                                                            }

                                                        }
                                                        else
                                                        {
                                                            tdTag = tdTag + $" {attribute.Name}" + $"=\"{styleValue}\"";
                                                        }


                                                    }
                                                }
                                                if (string.IsNullOrEmpty(tdTag))
                                                {
                                                    sw.WriteLine("<td>");
                                                }
                                                else
                                                {
                                                    sw.WriteLine("<td " + tdTag + ">");
                                                }
                                                // Non-breaking space entities become plain spaces
                                                // and <br> becomes the self-closing <br /> that
                                                // XHTML needs.
                                                string tdInnerHtml = tdNode.InnerHtml.Replace("&nbsp;", " ").Replace("<br>", "<br />");
                                                // In cells containing bold text, font tags become
                                                // spans, so the bold stays inline. Any font tags
                                                // left are turned into divs a few lines below.
                                                if (tdInnerHtml.Contains("</b>"))
                                                {
                                                    tdInnerHtml = tdInnerHtml.Replace("<font ", "<span ").Replace("</font>", "</span>");
                                                }

                                                // At the first cell of a row, the column is moved
                                                // right by the number of rowspans from earlier rows
                                                // that cover this row. For example, a cell at row 0
                                                // with rowspan 3 is recorded as rows 0 to 2, so the
                                                // first cell written in row 1 maps to column 1, not
                                                // 0.
                                                if (tdRealPostion == -1)
                                                {
                                                    var findRowSpan = listOfRowSpan.Where(a => rowIndex >= a.StartRow && rowIndex <= a.EndRow).ToList();
                                                    if (findRowSpan != null)
                                                    {
                                                        tdRealPostion = tdRealPostion + findRowSpan.Count;
                                                    }
                                                }

                                                tdRealPostion = tdRealPostion + 1;
                                                // The tag and value lookups use the position before
                                                // the colspan adjustment, so a merged cell is
                                                // matched by its leftmost column.
                                                var curTaxonomy = filterAnalysisList.Where(a => a.sheetindex == sheetIndex && a.rowindex == rowIndex && a.columnindex == tdRealPostion).FirstOrDefault();
                                                var curValue = allTaxonomyValueList.Where(a => a.sheetindex == sheetIndex && a.rowindex == rowIndex && a.columnindex == tdRealPostion).FirstOrDefault();

                                                if (tdNode.HasAttributes)
                                                {
                                                    HtmlAttribute colSpan = tdNode.Attributes["colspan"];
                                                    HtmlAttribute rowSpan = tdNode.Attributes["rowspan"];

                                                    // A rowspan of n starting at rowIndex r is recorded
                                                    // as rows r to r+n-1. The value has to parse as an
                                                    // integer or Convert.ToInt32 throws.
                                                    if (rowSpan != null)
                                                    {
                                                        var rowSpanObj = new RowspanEntity();
                                                        string rowSpanStr = rowSpan.Value;

                                                        var rowSpanNum = Convert.ToInt32(rowSpanStr);

                                                        rowSpanObj.StartRow = rowIndex;
                                                        rowSpanObj.EndRow = rowIndex + rowSpanNum - 1;

                                                        listOfRowSpan.Add(rowSpanObj);
                                                    }
                                                    if (colSpan != null)
                                                    {
                                                        needSpan = false;
                                                        colSpanValue = colSpan.Value;

                                                        curCount += Convert.ToInt32(colSpanValue);
                                                    }
                                                }


                                                // A colspan of n advances the position by n-1 extra
                                                // columns. A cell at column 2 with colspan 3 covers
                                                // columns 2 to 4, so the next cell maps to column 5.
                                                if (!needSpan)
                                                {
                                                    tdRealPostion = tdRealPostion + curCount - 1;
                                                }
                                                tdInnerHtml = tdInnerHtml.Replace("<font ", "<div ").Replace("</font>", "</div>");

                                                // Untagged cells keep their cleaned HTML as output
                                                // unless the div branch below rebuilds it.
                                                var innerText = tdInnerHtml ?? "";

                                                // Tagged cells drop their markup and use the cell's
                                                // plain text as the fact value.
                                                if (curTaxonomy != null)
                                                {
                                                    

                                                    tdInnerHtml = tdNode.InnerText;
                                                    // Entities already present in the text are marked
                                                    // with a 饼 character in place of their ampersand, so
                                                    // the blanket & escape that follows cannot turn
                                                    // "&amp;" into "&amp;amp;". The final output pass
                                                    // turns the marker back into &.
                                                    if (tdInnerHtml.Contains("&lt;") || tdInnerHtml.Contains("&amp;") || tdInnerHtml.Contains("&gt;"))
                                                    {
                                                        tdInnerHtml = tdInnerHtml.Replace("&lt;", "饼lt;").Replace("&amp;", "饼amp;").Replace("&gt;", "饼gt;");
                                                        tdInnerHtml = tdInnerHtml.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                                                    }
                                                    else
                                                    {
                                                        tdInnerHtml = tdNode.InnerText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");

                                                    }

                                                    // Line breaks are removed and the text trimmed, so
                                                    // the helpers see a compact value such as "(1,234)"
                                                    // when they detect signs and dashes.
                                                    tdInnerHtml = tdInnerHtml.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim();

                                                    var relatedTaxonomy = new AnalysisTaxonomy();
                                                    // "[valueholder]" marks where a nested fact is
                                                    // inserted into an outer fact's content.
                                                    var placeHolder = "[valueholder]";
                                                    var tagEntity = taxonomyList.Tags.Where(a => a.TagIdentifier == curTaxonomy.elementid).FirstOrDefault();
                                                    if (tagEntity != null)
                                                    {
                                                        // This entry points, through fkey, at another entry
                                                        // whose ukey equals it. The current tag becomes the
                                                        // outer fact, rendered with a span and the
                                                        // placeholder as its content. The related tag is
                                                        // rendered without a span from the same text and put
                                                        // in place of the placeholder, so the inner fact
                                                        // sits inside the outer one.
                                                        if (!string.IsNullOrEmpty(curTaxonomy.fkey))
                                                        {
                                                            relatedTaxonomy = filterAnalysisList.Where(a => a.fkey != null && a.ukey == curTaxonomy.fkey).FirstOrDefault();
                                                            if (relatedTaxonomy != null && !string.IsNullOrEmpty(relatedTaxonomy.elementid))
                                                            {
                                                                innerText = GetiXbrlResult(tagEntity, dic, tdInnerHtml, innerText, sheetIndex, rowIndex, tdRealPostion, defaultScale, editTagList, allTemplateTag, usedTypes, curTaxonomy.ukey, true, placeHolder, curValue);
                                                                var relatedTagEntity = taxonomyList.Tags.Where(a => a.TagIdentifier == relatedTaxonomy.elementid).FirstOrDefault();
                                                                if (relatedTagEntity != null)
                                                                {
                                                                    var relatedText = GetiXbrlResult(relatedTagEntity, dic, tdInnerHtml, innerText, sheetIndex, rowIndex, tdRealPostion, defaultScale, editTagList, allTemplateTag, usedTypes, relatedTaxonomy.ukey, false, "", curValue);
                                                                    innerText = innerText.Replace("[valueholder]", relatedText);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // When the related entry is missing or has no
                                                                // element id, the cell gets a single spanned fact.
                                                                innerText = GetiXbrlResult(tagEntity, dic, tdInnerHtml, innerText, sheetIndex, rowIndex, tdRealPostion, defaultScale, editTagList, allTemplateTag, usedTypes, curTaxonomy.ukey, true, "", curValue);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            
                                                            // This entry has no fkey, so the code looks for an
                                                            // entry whose fkey points back at this ukey. The
                                                            // current tag is rendered as the plain inner fact.
                                                            // The entry at the same cell that has an fkey is
                                                            // rendered as the outer fact with the placeholder,
                                                            // and the inner markup is put in its place.
                                                            relatedTaxonomy = filterAnalysisList.Where(a => a.fkey != null && a.fkey == curTaxonomy.ukey).FirstOrDefault();
                                                            if (relatedTaxonomy != null && !string.IsNullOrEmpty(relatedTaxonomy.elementid))
                                                            {
                                                                innerText = GetiXbrlResult(tagEntity, dic, tdInnerHtml, innerText, sheetIndex, rowIndex, tdRealPostion, defaultScale, editTagList, allTemplateTag, usedTypes, curTaxonomy.ukey, false, "", curValue);

                                                                var relatedTagEntity = taxonomyList.Tags.Where(a => a.TagIdentifier == relatedTaxonomy.elementid).FirstOrDefault();
                                                                if (relatedTagEntity != null)
                                                                {
                                                                    var relatedCurTaxonomy = filterAnalysisList.Where(a => a.sheetindex == sheetIndex && a.rowindex == rowIndex && a.columnindex == tdRealPostion && a.fkey != null).FirstOrDefault();
                                                                    if (relatedCurTaxonomy != null)
                                                                    {
                                                                        var relatedText = GetiXbrlResult(relatedTagEntity, dic, tdInnerHtml, innerText, sheetIndex, rowIndex, tdRealPostion, defaultScale, editTagList, allTemplateTag, usedTypes, relatedCurTaxonomy.ukey, true, placeHolder, curValue);
                                                                        innerText = relatedText.Replace("[valueholder]", innerText);
                                                                    }

                                                                }
                                                            }
                                                            else
                                                            {
                                                                innerText = GetiXbrlResult(tagEntity, dic, tdInnerHtml, innerText, sheetIndex, rowIndex, tdRealPostion, defaultScale, editTagList, allTemplateTag, usedTypes, curTaxonomy.ukey, true, "", curValue);
                                                            }
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // An untagged cell whose direct children include a
                                                    // div is rebuilt from that first div's attributes
                                                    // and text. Any markup inside the div is dropped,
                                                    // and the text of its children is joined with
                                                    // leading spaces.
                                                    if (tdNode.HasChildNodes)
                                                    {
                                                        var innerDivNode = tdNode.ChildNodes["div"];
                                                        var innerANode = tdNode.ChildNodes["a"];

                                                        if (innerDivNode != null)
                                                        {
                                                            string divAttributes = "";
                                                            string divInnerModifyText = "";
                                                            foreach (HtmlAttribute attribute in innerDivNode.Attributes)
                                                            {
                                                                divAttributes = divAttributes + $" {attribute.Name}" + $"=\"{attribute.Value}\"";
                                                            }
                                                            if (innerDivNode.HasChildNodes)
                                                            {
                                                                foreach (var chlid in innerDivNode.ChildNodes)
                                                                {
                                                                    divInnerModifyText = divInnerModifyText + " " + chlid.InnerText.Replace("&nbsp;", " ").Replace("<br>", "<br />");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                divInnerModifyText = innerDivNode.InnerText.Replace("&nbsp;", " ").Replace("<br>", "<br />");
                                                            }
                                                            innerText = $"<div {divAttributes}>{divInnerModifyText}</div>";
                                                        }

                                                    }

                                                }
                                                // Final escaping for every cell. Entities are
                                                // protected, bare & is escaped, the marker is
                                                // restored, and 罐 characters are stripped. For
                                                // example, "Cost &lt; 5 & more" becomes "Cost 饼lt; 5
                                                // & more", then "Cost 饼lt; 5 &amp; more", and
                                                // finally "Cost &lt; 5 &amp; more".
                                                var tempInnerText = innerText;
                                                if (innerText.Contains("&lt;") || innerText.Contains("&amp;") || innerText.Contains("&gt;"))
                                                {
                                                    tempInnerText = innerText.Replace("&lt;", "饼lt;").Replace("&amp;", "饼amp;").Replace("&gt;", "饼gt;");
                                                }
                                                tempInnerText = tempInnerText.Replace("&", "&amp;");
                                                tempInnerText = tempInnerText.Replace("饼", "&");
                                                tempInnerText = tempInnerText.Replace("罐", "");
                                                sw.WriteLine(tempInnerText ?? "");
                                                sw.WriteLine("</td>");
                                            }
                                        }

                                        sw.WriteLine("</tr>");

                                        // rowIndex is the zero-based row used to match analysis
                                        // records, and trIndex is the one-based XPath position.
                                        // Both advance once per row.
                                        trIndex++;
                                        rowIndex++;
                                    }
                                }

                                sw.WriteLine("</table></div>");
                            }
                        }

                    }
                    sheetIndex++;
                }

                // Rollover info records the file type (1 for "T", otherwise 2), the year from the
                // workspace, the package name, the template id as both name and templateId, scale
                // and rounding of 0, language "zh" and the IRD file number. It is stored encrypted
                // in the filetype block.
                var rolloverBasic = new RolloverBasicInfo
                {
                    filetype = tType == "T" ? 1 : 2,
                    year = yearofassessment,
                    lastModifyDate = DateTime.Now,
                    packageName = packageName,
                    name = templateID,
                    scale = 0,
                    rounding = 0,
                    templateId = templateID,
                    language = "zh",
                    irdnumber = essential.tc_IRDFileNumber
                };
                var filetype = JsonConvert.SerializeObject(rolloverBasic);

                // templateDataList is not filled anywhere in this method, so it serializes to an
                // empty JSON array for the templateData block.
                var templateData = JsonConvert.SerializeObject(templateDataList);
                sw.WriteLine("<div id='duplicateTag' class='duplicateTag' style='display:none'>");
                // For duplicate tags with operationType 1, every remaining value of that element
                // is summed into one hidden fact. For example, cell values "100" and "250.5" give
                // 350.5. Each cellvalue must be convertible by Convert.ToDecimal, or the
                // conversion throws.
                foreach (var item in duplicateTagList)
                {
                    if (item.operationType == 1)
                    {
                        var tagValues = allTaxonomyValueList.Where(a => a.elementid == item.tagname).ToList();
                        decimal sum = 0;
                        foreach (var tagValue in tagValues)
                        {
                            sum = sum + Convert.ToDecimal(tagValue.cellvalue);
                        }
                        var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.tagname).FirstOrDefault();
                        if (taxonomyInfo != null)
                        {
                            var info = taxonomyInfo.Type?.Split(":")[1];
                            var curTagCaption = dic[info];
                            var curPriodType = allTemplateTag.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
                            var curType = usedTypes.Where(a => a.Type == taxonomyInfo.Type).FirstOrDefault();
                            var curXbrlContentText = GetXBRLStr(taxonomyInfo, curPriodType, curType, sum.ToString(), curTagCaption, defaultScale);
                            sw.WriteLine("<div>" + curXbrlContentText + "</div>");
                        }
                    }

                }

                sw.WriteLine("</div>");

                // Each mandatory field known to the taxonomy gets a hidden fact with value "0".
                // hkdUnitRef is passed only here, so a field whose name contains
                // AssessableProfitsAdjustedLossOfThePeriodHKD uses the HKD unit when one was
                // written.
                sw.WriteLine("<div id='defaultZeroSet' class='defaultZeroSet' style='display:none'>");
                foreach (var item in mandatoryFieldList)
                {
                    TagEntity taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item).FirstOrDefault();
                    if (taxonomyInfo != null)
                    {
                        var info = taxonomyInfo.Type?.Split(":")[1];
                        var curTagCaption = dic[info];
                        var curPriodType = allTemplateTag.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
                        var curType = usedTypes.Where(a => a.Type == taxonomyInfo.Type).FirstOrDefault();
                        
                        var curXbrlContentText = GetXBRLStr(taxonomyInfo, curPriodType, curType, "0", curTagCaption, defaultScale, hkdUnitRef);
                        sw.WriteLine("<div>" + curXbrlContentText + "</div>");
                    }
                }
                sw.WriteLine("</div>");
                // Hidden blocks carry the rollover info, the raw basic-info and tax return form
                // JSON and the template data, each passed through CalleniaSecurity.EncryptByAES
                // before being placed in a hidden div.
                sw.WriteLine("<div id='filetype' class='filetype' style='display:none'>" + CalleniaSecurity.EncryptByAES(filetype) + "</div>");
                sw.WriteLine("<div id='basicinfo' class='basicinfo' style='display:none'>" + CalleniaSecurity.EncryptByAES(basciText) + "</div>");
                sw.WriteLine("<div id='taxReturnform' class='taxReturnform' style='display:none'>" + CalleniaSecurity.EncryptByAES(taxReturnFormText) + "</div>");
                sw.WriteLine("<div id='templateData' class='templateData' style='display:none'>" + CalleniaSecurity.EncryptByAES(templateData) + "</div>");
                var taxAnalysisListStr = JsonConvert.SerializeObject(manualAnalysisList);

                // The manual tag block holds the raw text as it was read, including tags for other
                // templates. The analysis block holds only this template's records, before
                // duplicates were filtered out.
                sw.WriteLine("<div id='manualTagList' class='manualTagList' style='display:none'>" + CalleniaSecurity.EncryptByAES(manualTagText) + "</div>");
                sw.WriteLine("<div id='manualTagAnalysisList' class='manualTagAnalysisList' style='display:none'>" + CalleniaSecurity.EncryptByAES(taxAnalysisListStr) + "</div>");

                // manualInsertRows is not filled in this method, so the insertRows block carries
                // an empty serialized list.
                var taxInsertListStr = JsonConvert.SerializeObject(manualInsertRows);
                sw.WriteLine("<div id='insertRows' class='insertRows' style='display:none'>" + CalleniaSecurity.EncryptByAES(taxInsertListStr) + "</div>");

                sw.WriteLine("<div id='editAttribute' class='editAttribute' style='display:none'>" + CalleniaSecurity.EncryptByAES(editTagAttributeText) + "</div>");

                sw.WriteLine("</body>");
                sw.WriteLine("</html>");

                // Flush has to come before the using block ends. Otherwise text still held by the
                // StreamWriter would not reach the file stream before it closes.
                sw.Flush();
            }

            // Once the package is written, every file in the htmls folder is deleted, so the next
            // run starts with an empty folder and the numeric sort meets only its own files.
            foreach (FileInfo info in root.GetFiles())
            {
                info.Delete();
            }
        }


        /// <summary>
        /// 根据税项类型将原始数据转换为可视化数据
        /// </summary>
        /// <param name="taxonomyInfo">税项基本信息类型</param>
        /// <param name="tdText">td的文本数据</param>
        /// <returns>可视化结果数据</returns>
        public static string GetiXbrlResult(TagEntity taxonomyInfo, Dictionary<string, string> dic, string tdText, string ixbrNode, int sheetIndex, int rowIndex, int tdRealPostion, int scale, List<EditTagAttributeEntity> editTagList, List<PeriodTypeEntity> allTemplateTag, List<TypeEntity> typeEntities, string key,bool needSpan,string placeHolder,Model.AllTaxonomyValueDto curValue)
        {
            // Each call makes a new fact id. A nested pair rendered through two calls therefore
            // gets two distinct ids.
            var factId = "ird" + Guid.NewGuid().ToString();

            // The item type must have the prefix:name form, and dic must hold its suffix. The
            // caption decides whether the value is rendered as a text fact.
            var info = taxonomyInfo.Type?.Split(":")[1];
            var curTagCaption = dic[info];
            // The fact name is the catalogue prefix and name joined by a colon. The default
            // context and unit come from the period-type list and the type list built in
            // ConvertToXHtml.
            string tIdentifier = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
            var curPriodType = allTemplateTag.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
            var curType = typeEntities.Where(a => a.Type == taxonomyInfo.Type).FirstOrDefault();

            // An empty cell yields an empty paragraph, and no fact is written.
            if (string.IsNullOrEmpty(tdText))
            {
                ixbrNode = "<p><span></span></p>";
            }
            else
            {
                // The edit attribute is matched by the analysis entry's ukey. A null key finds
                // nothing, so that cell uses the defaults below.
                var editTagAttribute = editTagList.Where(a => key != null && a.tagKey == key).FirstOrDefault();
                var unitInfoId = "";
                var curId = "";
                // By default the decimals are INF (the value is exact) and the unit and context
                // come from the type and period groups.
                var decimalValue = "INF";


                if (curType != null)
                {
                    unitInfoId = curType.ContentID;
                }

                if (curPriodType != null)
                {
                    curId = curPriodType.ContentID;
                }

                // A matching edit attribute can replace the unit and context with the ids prepared
                // for it in ConvertToXHtml, and it supplies decimals, scale and the reverse-sign
                // flag.
                if (editTagAttribute != null)
                {

                    if (!string.IsNullOrEmpty(editTagAttribute.tempUnitID))
                    {
                        unitInfoId = editTagAttribute.tempUnitID;
                    }

                    if (!string.IsNullOrEmpty(editTagAttribute.tempContentID))
                    {
                        curId = editTagAttribute.tempContentID;
                    }

                    decimalValue = editTagAttribute.decimals;
                    // The attribute's scale string is parsed by getScaleValue, so "-" or text that
                    // is not a number gives 0.
                    scale = getScaleValue(editTagAttribute.scale);
                    if (taxonomyInfo.Type == "xbrli:dateItemType")
                    {
                        ixbrNode = GetDateXbrlTypeInfo(tdText, ixbrNode, curId, tIdentifier, factId, needSpan, placeHolder);
                    }
                    else
                    {
                        if (curTagCaption == "nonNumeric")
                        {
                            // The helper is called with the fact id and the context id in this
                            // order. Inside GetNoNumberXbrlTypeInfo they arrive as curId and
                            // contentID.
                            ixbrNode = GetNoNumberXbrlTypeInfo(info, tdText, ixbrNode, tIdentifier, factId, curId, needSpan, placeHolder);
                        }
                        else
                        {
                            string resultValue = tdText.Trim();

                            // Monetary, decimal, area, pure, per-share and shares values share the
                            // sign-aware number renderer. The percent type has its own renderer
                            // with a scale of -2.
                            if (taxonomyInfo.Type == "xbrli:monetaryItemType" || taxonomyInfo.Type == "xbrli:decimalItemType" || taxonomyInfo.Type == "num:areaItemType" || taxonomyInfo.Type == "xbrli:pureItemType" || taxonomyInfo.Type == "num:perShareItemType" || taxonomyInfo.Type == "xbrli:sharesItemType")
                            {
                                // Within the number and percent helpers, contentId receives the
                                // context id and curId receives the fact id. This differs from how
                                // the same names are used in this method.
                                ixbrNode = GetNumberXbrlTypeInfo(tdText, getReverseValue(editTagAttribute.reverse), ixbrNode, curId, unitInfoId, tIdentifier, factId, decimalValue, scale, needSpan, placeHolder, curValue);
                            }
                            else if (taxonomyInfo.Type == "num:percentItemType")
                            {
                                ixbrNode = GetPercentXbrlTypeInfo(resultValue, tdText, getReverseValue(editTagAttribute.reverse), ixbrNode, curId, unitInfoId, tIdentifier, factId, decimalValue, needSpan, placeHolder);
                            }
                            else
                            {
                                ixbrNode = GetOtherXbrlTypeInfo(tdText, ixbrNode, curId, unitInfoId, tIdentifier, factId, decimalValue, scale, needSpan, placeHolder);
                            }
                        }
                    }
                }
                else
                {
                    // Without an edit attribute the scale is forced to 0, reverse is false and
                    // decimals stays INF, so the value is reported as shown in the cell.
                    scale = 0;
                    if (taxonomyInfo.Type == "xbrli:dateItemType")
                    {
                        ixbrNode = GetDateXbrlTypeInfo(tdText, ixbrNode, curId, tIdentifier, factId, needSpan, placeHolder);
                    }
                    else
                    {
                        if (curTagCaption == "nonNumeric")
                        {
                            ixbrNode = GetNoNumberXbrlTypeInfo(info, tdText, ixbrNode, tIdentifier, factId, curId, needSpan, placeHolder);
                        }
                        else
                        {
                            string resultValue = tdText.Trim();

                            if (taxonomyInfo.Type == "xbrli:monetaryItemType" || taxonomyInfo.Type == "xbrli:decimalItemType" || taxonomyInfo.Type == "num:areaItemType" || taxonomyInfo.Type == "xbrli:pureItemType" || taxonomyInfo.Type == "num:perShareItemType" || taxonomyInfo.Type == "xbrli:sharesItemType")
                            {
                                ixbrNode = GetNumberXbrlTypeInfo(tdText, false, ixbrNode, curId, unitInfoId, tIdentifier, factId, decimalValue, scale, needSpan, placeHolder, curValue);
                            }
                            else if (taxonomyInfo.Type == "num:percentItemType")
                            {
                                ixbrNode = GetPercentXbrlTypeInfo(resultValue, tdText, false, ixbrNode, curId, unitInfoId, tIdentifier, factId, decimalValue, needSpan, placeHolder);
                            }
                            else
                            {
                                ixbrNode = GetOtherXbrlTypeInfo(tdText, ixbrNode, curId, unitInfoId, tIdentifier, factId, decimalValue, scale, needSpan, placeHolder);
                            }
                        }
                    }


                }
            }

            return ixbrNode;
        }

        /// <summary>
        /// Turns the attribute's reverse text into a flag: "-" gives false, "true" or "false" in
        /// any letter case parse, and anything unparseable gives false through the catch.
        /// </summary>
        private static bool getReverseValue(string reverseValue) {
            try
            {
                if (reverseValue == "-")
                {
                    return false;
                }
                return Convert.ToBoolean(reverseValue);

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns the attribute's scale text into an integer. "-" and unparseable text give 0; a
        /// value such as "3" means the shown figure is in thousands under iXBRL scaling.
        /// </summary>
        private static int getScaleValue(string scaleValue)
        {
            try
            {
                if (scaleValue == "-")
                {
                    return 0;
                }
                return Convert.ToInt32(scaleValue);
               
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Renders a percent fact. When the text has a % sign, scale -2 turns a displayed 5 into
        /// 0.05. Without a reverse flag, a minus or parentheses add sign="-"; with it, the sign is
        /// flipped. For example, "-5%" gives "-" shown outside the fact plus sign="-" (value
        /// -0.05), while reverse "-5%" keeps the visible "-" but omits sign, so the value is 0.05.
        /// </summary>
        private static string GetPercentXbrlTypeInfo(string resultValue, string tdText, bool reverse, string ixbrNode, string contentId, string unitInfoId, string tName, string curId, string decimalValue,bool needSpan,string placeHolder)
        {
            // The % test uses the trimmed value, while the number is taken from the raw text with
            // % removed and trimmed.
            if (resultValue.Contains("%"))
            {
                string result = tdText.Replace("%", "").Trim();
                // In reverse mode, a plain number with no minus or parentheses gets sign="-", so
                // reverse "5%" reports -0.05.
                if (reverse)
                {
                    if (result.Contains("-"))
                    {
                        result = result.Replace("-", "").Trim();
                        // With needSpan, the visible minus or parentheses and the % stay outside
                        // the fact inside a span. Without it, only the bare fact is returned and
                        // those characters are not shown. A non-empty placeHolder replaces the
                        // number as the content, to be filled in by the caller.
                        if (needSpan)
                        {
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                ixbrNode = $"<span>-<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>%</span>";
                            }
                            else
                            {
                                ixbrNode = $"<span>-<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>%</span>";
                            }
                        }
                        else
                        ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";
                    }
                    else if (result.Contains("(") && result.Contains(")"))
                    {
                        result = result.Replace("(", "").Replace(")", "").Trim();
                        if (needSpan)
                        {
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                ixbrNode = $"<span>(<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>%)</span>";
                            }
                            else
                            {
                                ixbrNode = $"<span>(<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>%)</span>";
                            }
                        }
                        else
                        ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";
                    }
                    else
                    {
                        if (needSpan)
                        {
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                ixbrNode = $"<span><ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>%</span>";
                            }
                            else
                            {
                                ixbrNode = $"<span><ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>%</span>";
                            }

                        }
                        else
                        ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";
                    }
                }
                else
                {
                    if (result.Contains("-"))
                    {
                        result = result.Replace("-", "").Trim();
                        if (needSpan)
                        {
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                ixbrNode = $"<span>-<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>%</span>";
                            }
                            else
                            {
                                ixbrNode = $"<span>-<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>%</span>";
                            }
                            
                        }
                        else
                        ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";
                    }
                    else if (result.Contains("(") && result.Contains(")"))
                    {
                        result = result.Replace("(", "").Replace(")", "").Trim();
                        if (needSpan)
                        {
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                ixbrNode = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>%)</span>";
                            }
                            else
                            {
                                ixbrNode = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>%)</span>";
                            }
                        }
                        else
                        ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";
                    }
                    else
                    {
                        if (needSpan)
                        {
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                ixbrNode = $"<span><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>%</span>";
                            }
                            else
                            {
                                ixbrNode = $"<span><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>%</span>";
                            }
                        }
                        else
                        ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='-2' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";
                    }
                }

            }
            else
            {
                // Without a % sign the value is reported with scale 0 and the same sign rules. The
                // try block leaves ixbrNode as passed in if anything inside throws.
                try
                {
                    if (reverse)
                    {
                        if (resultValue.Contains("-"))
                        {
                            resultValue = resultValue.Replace("-", "").Trim();
                            if (needSpan)
                            {
                                if (!string.IsNullOrEmpty(placeHolder))
                                {
                                    ixbrNode = $"<span>-<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                           
                                }
                                else
                                {
                                    ixbrNode = $"<span>-<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction></span>";
                           
                                }
                                
                            }
                            else
                            ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction>";
                        }
                        else if (resultValue.Contains("(") && resultValue.Contains(")"))
                        {
                            resultValue = resultValue.Replace("(", "").Replace(")", "").Trim();
                            if (needSpan)
                            {
                                if (!string.IsNullOrEmpty(placeHolder))
                                {
                                    ixbrNode = $"<span>(<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>)</span>";
                                }
                                else
                                {
                                    ixbrNode = $"<span>(<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction>)</span>";
                                }
                            }
                            else
                            ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction>";
                        }
                        else
                        {
                            if (needSpan)
                            {
                                if (!string.IsNullOrEmpty(placeHolder))
                                {
                                    ixbrNode = $"<span><ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                                }
                                else
                                {
                                    ixbrNode = $"<span><ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction></span>";
                                }
                                 
                            }
                            else
                            ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction>";
                        }
                    }
                    else
                    {
                        if (resultValue.Contains("-"))
                        {
                            resultValue = resultValue.Replace("-", "").Trim();
                            if (needSpan)
                            {
                                if (!string.IsNullOrEmpty(placeHolder))
                                {
                                    ixbrNode = $"<span>-<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                                }
                                else
                                {
                                    ixbrNode = $"<span>-<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction></span>";
                                }
                                 
                            }
                            else
                            ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction>";
                        }
                        else if (resultValue.Contains("(") && resultValue.Contains(")"))
                        {
                            resultValue = resultValue.Replace("(", "").Replace(")", "").Trim();
                            if (needSpan)
                            {
                                if (!string.IsNullOrEmpty(placeHolder))
                                {
                                    ixbrNode = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>)</span>";
                                }
                                else
                                {
                                    ixbrNode = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction>)</span>";
                                }
                            }
                            else
                            ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction>";
                        }
                        else
                        {
                            if (needSpan)
                            {
                                if (!string.IsNullOrEmpty(placeHolder))
                                {
                                    ixbrNode = $"<span><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                                }
                                else
                                {
                                    ixbrNode = $"<span><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction></span>";
                                }
                                
                            }
                            else
                            ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='0' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{resultValue}</ix:nonFraction>";
                        }
                    }
                }
                catch
                (Exception ex)
                {

                }


            }

            return ixbrNode;
        }

        /// <summary>
        /// Renders a numeric fact with num-dot-decimal format and the given scale and decimals. A
        /// lone dash becomes an ixt:fixed-zero fact (value 0). Parentheses or a minus give sign="-"
        /// unless reverse is set. A plain number gets sign="-" only when reverse is set. For
        /// example, "(1,234)" gives content 1,234 with sign="-", that is -1234 times 10 to the
        /// scale.
        /// </summary>
        private static string GetNumberXbrlTypeInfo(string tdText, bool reverse, string ixbrNode, string contentId, string unitInfoId, string tName, string curId, string decimalValue, int scale, bool needSpan, string placeHolder, Model.AllTaxonomyValueDto curValue)
        {
            // The dash test ignores line breaks and surrounding spaces, so a cell holding only a
            // dash on its own line still counts as zero. In the branch without a span the
            // placeholder is not used.
            if (tdText.Contains("-") && tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
            {
                if (needSpan)
                {
                    if (!string.IsNullOrEmpty(placeHolder))
                    {
                        ixbrNode = $"<span style='float:right;'><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:fixed-zero\">{placeHolder}</ix:nonFraction></span>";
                    }
                    else
                    {
                        ixbrNode = $"<span style='float:right;'><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>";
                    }
                }
                else
                ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:fixed-zero\">-</ix:nonFraction>";
            }
            else if (tdText.Contains("(") && tdText.Contains(")"))
            {
                if (reverse)
                {
                    // In reverse mode the parentheses are kept for display but the fact has no
                    // sign attribute, so the reported value is positive.
                    string result = tdText.Replace("(", "").Replace(")", "").Trim();
                    if (needSpan)
                    {
                        if (!string.IsNullOrEmpty(placeHolder))
                        {
                            ixbrNode = $"<span>(<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>)</span>";
                        }
                        else
                        {
                            ixbrNode = $"<span>(<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>)</span>";
                        }
                    }
                    else
                    ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";
                }
                else
                {
                    
                    string result = tdText.Replace("(", "").Replace(")", "").Trim();
                    if (needSpan)
                    {
                        if (!string.IsNullOrEmpty(placeHolder))
                        {
                            ixbrNode = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction>)</span>";
                        }
                        else
                        {
                            ixbrNode = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>)</span>";
                        }
                       
                    }
                    else
                    ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";
                }

            }
            else if (tdText.Contains("-"))
            {
                // Every minus character is removed from the content, not only a leading one. The
                // minus is shown again outside the fact only in the spanned forms.
                if (reverse)
                {
                    try
                    {
                        string result = tdText.Trim().Replace("-", "").Trim();
                        if (needSpan)
                        {
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                ixbrNode = $"<span>-<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                            }
                            else
                            {
                                ixbrNode = $"<span>-<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction></span>";
                            }
                        }
                        else
                        ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";

                    }
                    catch (Exception ex)
                    {

                    }
                }
                else
                {
                    try
                    {
                        string result = tdText.Trim().Replace("-", "").Trim();
                        if (needSpan)
                        {
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                ixbrNode = $"<span>-<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                            }
                            else
                            {
                                ixbrNode = $"<span>-<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction></span>";
                            }
                        }
                        else
                        ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{result}</ix:nonFraction>";

                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            else
            {
                // A plain figure in reverse mode is reported as negative while it is displayed
                // without any sign.
                if (reverse)
                {
                    if (needSpan)
                    {
                        if (!string.IsNullOrEmpty(placeHolder))
                        {
                            ixbrNode = $"<span><ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                        }
                        else
                        {
                            ixbrNode = $"<span><ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";
                        }
                    }
                    else
                    ixbrNode = $"<ix:nonFraction sign=\"-\" contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction>";
                }
                else
                {
                    if (needSpan)
                    {
                        if (!string.IsNullOrEmpty(placeHolder))
                        {
                            ixbrNode = $"<span><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                        }
                        else
                        {
                            ixbrNode = $"<span><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";
                        }
                    }
                    else
                    ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction>";
                }

            }

            return ixbrNode;
        }

        /// <summary>
        /// Renders a text-like fact. The raw text goes through CommonUtil.GetEnumValue with the
        /// type suffix, and font tags in the result become spans. Boolean types also get an
        /// ixt:fixed-true or ixt:fixed-false format. contentID is the context id and curId is the
        /// fact id.
        /// </summary>
        private static string GetNoNumberXbrlTypeInfo(string taxonomyType, string
            tdText, string ixbrNode, string tName, string curId, string contentID,bool needSpan,string placeHolder)
        {
            var keyValue = CommonUtil.GetEnumValue(taxonomyType, tdText.Trim());
            keyValue = keyValue.Replace("<font", "<span").Replace("</font>", "</span>");
            if (taxonomyType == "booleanItemType")
            {
                var booleanState = "";
                // Only the two affirmative strings give true; every other value, including an
                // empty one, gives ixt:fixed-false.
                if (keyValue == "是" || keyValue == "Yes")
                {
                    booleanState = "true";
                }
                else
                {
                    booleanState = "false";
                }
                if (needSpan)
                {
                    if (!string.IsNullOrEmpty(placeHolder))
                    {
                        ixbrNode = $"<span><ix:nonNumeric contextRef=\"{contentID}\" name=\"{tName}\" format=\"ixt:fixed-{booleanState}\" id=\"{curId}\">{placeHolder}</ix:nonNumeric></span>";
                    }
                    else
                    {
                        ixbrNode = $"<span><ix:nonNumeric contextRef=\"{contentID}\" name=\"{tName}\" format=\"ixt:fixed-{booleanState}\" id=\"{curId}\">{keyValue}</ix:nonNumeric></span>";
                    }
                }
                else
                {
                    ixbrNode = $"<ix:nonNumeric contextRef=\"{contentID}\" name=\"{tName}\" format=\"ixt:fixed-{booleanState}\" id=\"{curId}\">{keyValue}</ix:nonNumeric>";
                }
                    
            }
            else
            {
                if (needSpan)
                {
                    if (!string.IsNullOrEmpty(placeHolder))
                    {
                        ixbrNode = $"<span><ix:nonNumeric contextRef=\"{contentID}\" name=\"{tName}\" id=\"{curId}\">{placeHolder}</ix:nonNumeric></span>";
                    }
                    else
                    {
                        ixbrNode = $"<span><ix:nonNumeric contextRef=\"{contentID}\" name=\"{tName}\" id=\"{curId}\">{keyValue}</ix:nonNumeric></span>";
                    }
                }
                else
                {
                    ixbrNode = $"<ix:nonNumeric contextRef=\"{contentID}\" name=\"{tName}\" id=\"{curId}\">{keyValue}</ix:nonNumeric>";
                }
                    
            }

            return ixbrNode;
        }

        /// <summary>
        /// Renders a date fact with the date-day-month-year transform. The cell text is passed
        /// through unchanged, so it must already read as day, month, year for the transform to
        /// accept it.
        /// </summary>
        private static string GetDateXbrlTypeInfo(string tdText, string ixbrNode, string contentId, string tName, string curId,bool needSpan,string placeHolder)
        {

            try
            {
                string result = tdText;
                if (needSpan)
                {
                    if (!string.IsNullOrEmpty(placeHolder))
                    {
                        ixbrNode = $"<span style='float:right;'><ix:nonNumeric contextRef=\"{contentId}\"  name=\"{tName}\" id=\"{curId}\" format=\"ixt:date-day-month-year\">{placeHolder}</ix:nonNumeric></span>";
                    }
                    else
                    {
                        ixbrNode = $"<span style='float:right;'><ix:nonNumeric contextRef=\"{contentId}\"  name=\"{tName}\" id=\"{curId}\" format=\"ixt:date-day-month-year\">{result}</ix:nonNumeric></span>";
                    }
                }
                else
                {
                    ixbrNode = $"<ix:nonNumeric contextRef=\"{contentId}\"  name=\"{tName}\" id=\"{curId}\" format=\"ixt:date-day-month-year\">{result}</ix:nonNumeric>";

                }
            }
            catch (Exception ex)
            {

            }


            return ixbrNode;
        }

        /// <summary>
        /// Fallback for numeric types outside the known list. The trimmed text becomes the content
        /// of a num-dot-decimal fact, with no sign handling.
        /// </summary>
        private static string GetOtherXbrlTypeInfo(string tdText, string ixbrNode, string contentId, string unitInfoId, string tName, string curId, string decimalValue, int scale,bool needSpan,string placeHolder)
        {
            if (needSpan)
            {
                if (!string.IsNullOrEmpty(placeHolder))
                {
                    ixbrNode = $"<span><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{placeHolder}</ix:nonFraction></span>";
                }
                else
                {
                    ixbrNode = $"<span><ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";
                }
            }
            else
            ixbrNode = $"<ix:nonFraction contextRef=\"{contentId}\" unitRef=\"{unitInfoId}\" name=\"{tName}\" id=\"{curId}\" scale='{scale}' decimals='{decimalValue}' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction>";

            return ixbrNode;
        }

        /// <summary>
        /// Builds one partner table cell. The tag identifier must exist in the catalogue, since its
        /// Type is read without a null check. An empty value gives an empty cell. Monetary values
        /// switch to the HKD unit when one was written. The context id "ird"+key matches the
        /// partner context written in the header.
        /// </summary>
        private static string GetPartnerInfoResult(TaxonomyEntity taxonomyList, Dictionary<string, string> dic, List<PeriodTypeEntity> allTemplateTag, List<TypeEntity> typeEntities,string tagName,string key,
            string value, int scale, string hkdUnitRef) {

            var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == tagName).FirstOrDefault();
            var info = taxonomyInfo.Type?.Split(":")[1];
            var curTagCaption = dic[info];
            var curPriodType = allTemplateTag.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
            var curType = typeEntities.Where(a => a.Type == taxonomyInfo.Type).FirstOrDefault();

            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            else
            {
                if (!string.IsNullOrEmpty(hkdUnitRef) && info == "monetaryItemType")
                {
                    curType = new Model.TypeEntity
                    {
                        ContentID = hkdUnitRef,
                    };
                }
                // The value is escaped in the same order as elsewhere, with & first, before it is
                // rendered.
                return GetXBRLStrForPartner(taxonomyInfo, "ird"+key, curType, value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), curTagCaption, scale);
            }
        }
        /// <summary>
        /// Renders form, basic-info, duplicate-sum and zero-default facts. The context comes from
        /// the period-type entry and the unit from the type entry, so both must be non-null for the
        /// branches that read them. Decimals are fixed at INF. info is the dic caption, not the
        /// item type.
        /// </summary>
        private static string GetXBRLStr(TagEntity taxonomyInfo, PeriodTypeEntity curPriodType, TypeEntity curType, string tdText,
            string info,int scale,string hkdUnitRef="")
        {
            var factId = "ird" + Guid.NewGuid().ToString();
            var itemType = taxonomyInfo.Type?.Split(":")[1];
            var tIdentifier = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
            string result;

            if (taxonomyInfo.Type == "xbrli:dateItemType")
            {
                try
                {
                    string resultValue = tdText;
                    // Values with a T are read as date-time strings, so "2024-03-31T00:00:00"
                    // becomes "31/03/2024". If parsing fails, and for values without a T,
                    // CommonConstant.ConvertToDdMmYyyy does the conversion. An exception from
                    // either leaves the cell empty.
                    if (resultValue.Contains("T"))
                    {
                        try
                        {
                            resultValue = Convert.ToDateTime(resultValue).ToString("dd/MM/yyyy");
                        }
                        catch (Exception)
                        {

                            resultValue = CommonConstant.ConvertToDdMmYyyy(resultValue);
                        }
                    }
                    else
                    {
                        resultValue = CommonConstant.ConvertToDdMmYyyy(resultValue);
                    }
                   
                    result = $"<span><ix:nonNumeric contextRef=\"{curPriodType.ContentID}\"  name=\"{tIdentifier}\" id=\"{factId}\" format=\"ixt:date-day-month-year\">{resultValue}</ix:nonNumeric></span>";
                }
                catch (Exception ex)
                {
                    result = "";
                }
            }
            else
            {
                if (info == "nonNumeric")
                {
                    var keyValue = CommonUtil.GetEnumValue(itemType, tdText.Trim());
                    // For the principal business activity, the enum result is looked up again in
                    // CommonUtil.allKeys. A value missing from that dictionary throws
                    // KeyNotFoundException.
                    if (taxonomyInfo.TagIdentifier == "tc_PrincipalBusinessActivity")
                    {
                        keyValue = CommonUtil.allKeys[keyValue];
                    }
                    if (itemType == "booleanItemType")
                    {
                        var booleanState = "";
                        if (keyValue == "是" || keyValue == "Yes")
                        {
                            booleanState = "true";
                        }
                        else
                        {
                            booleanState = "false";
                        }
                        result = $"<span><ix:nonNumeric contextRef=\"{curPriodType.ContentID}\" name=\"{tIdentifier}\" id=\"{factId}\" format=\"ixt:fixed-{booleanState}\">{keyValue}</ix:nonNumeric></span>";
                    }
                    else
                    {
                        result = $"<span><ix:nonNumeric contextRef=\"{curPriodType.ContentID}\" name=\"{tIdentifier}\" id=\"{factId}\">{keyValue}</ix:nonNumeric></span>";
                    }
                }
                else
                {
                    var tempUnit = curType.ContentID;
                    // The HKD unit replaces the type's unit only when hkdUnitRef is passed in and
                    // the fact name contains AssessableProfitsAdjustedLossOfThePeriodHKD. Among
                    // the callers, only the zero-default pass passes hkdUnitRef.
                    if (!string.IsNullOrEmpty(hkdUnitRef) && tIdentifier.Contains("AssessableProfitsAdjustedLossOfThePeriodHKD"))
                    {
                        tempUnit = hkdUnitRef;
                    }
                    // A lone dash, ignoring line breaks and spaces, becomes an ixt:fixed-zero fact
                    // displayed right-aligned.
                    if (tdText.Contains("-") && tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                    {
                        result = $"<span style='float:right;'><ix:nonFraction contextRef=\"{curPriodType.ContentID}\" unitRef=\"{tempUnit}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>";
                    }
                    else if (tdText.Contains("(") && tdText.Contains(")"))
                    {
                        var temp = tdText.Replace("(", "").Replace(")", "").Trim();
                        result = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodType.ContentID}\" unitRef=\"{tempUnit}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{temp}</ix:nonFraction>)</span>";
                    }
                    else if (tdText.Contains("-"))
                    {
                        try
                        {
                            // A minus is shown as parentheses: "-500" is displayed as (500) with
                            // sign="-" on the fact, matching the way parenthesised input is
                            // rendered.
                            string temp = tdText.Trim().Replace("-", "").Trim();
                            result = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodType.ContentID}\" unitRef=\"{tempUnit}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{temp}</ix:nonFraction>)</span>";
                        }
                        catch (Exception ex)
                        {
                            result = "";
                        }

                    }
                    else
                    {
                        result = $"<span><ix:nonFraction contextRef=\"{curPriodType.ContentID}\" unitRef=\"{tempUnit}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";
                    }

                }
            }

            return result;
        }


        /// <summary>
        /// Partner variant of GetXBRLStr. It takes the context id directly, because each partner
        /// has its own dimensional context, and it handles percent values before the nonNumeric
        /// caption check.
        /// </summary>
        private static string GetXBRLStrForPartner(TagEntity taxonomyInfo,string contentID , TypeEntity curType, string tdText,
            string info, int scale)
        {
            var factId = "ird" + Guid.NewGuid().ToString();
            var itemType = taxonomyInfo.Type?.Split(":")[1];
            var tIdentifier = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
            string result;

            if (taxonomyInfo.Type == "xbrli:dateItemType")
            {
                try
                {
                    string resultValue = tdText;
                    // Only values containing a T are converted to day/month/year. Other dates pass
                    // through as typed, and a parse failure leaves the cell empty.
                    if (resultValue.Contains("T"))
                    {
                        resultValue = Convert.ToDateTime(resultValue).ToString("dd/MM/yyyy");
                    }
                    result = $"<span><ix:nonNumeric contextRef=\"{contentID}\"  name=\"{tIdentifier}\" id=\"{factId}\" format=\"ixt:date-day-month-year\">{resultValue}</ix:nonNumeric></span>";
                }
                catch (Exception ex)
                {
                    result = "";
                }
            }
            else
            {
                // Percent ratios use scale -2 with % shown after the fact. A minus is shown before
                // the fact but no sign attribute is written, so "-25%" is reported as 0.25 and
                // "25%" as 0.25 as well.
                if (taxonomyInfo.Type == "num:percentItemType") {
                    string result1 = tdText.Trim();
                    if(result1.Contains("-"))
                    { result = $"<span>-<ix:nonFraction contextRef=\"{contentID}\" unitRef=\"{curType.ContentID}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='-2' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Replace("%", "").Replace("-", "").Trim()}</ix:nonFraction>%</span>"; }
                    else
                    { result = $"<span><ix:nonFraction contextRef=\"{contentID}\" unitRef=\"{curType.ContentID}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='-2' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Replace("%", "").Trim()}</ix:nonFraction>%</span>"; }
                    
                }
                else if (info == "nonNumeric")
                {
                    var keyValue = CommonUtil.GetEnumValue(itemType, tdText.Trim());
                    if (itemType == "booleanItemType")
                    {
                        var booleanState = "";
                        if (keyValue == "是" || keyValue == "Yes")
                        {
                            booleanState = "true";
                        }
                        else
                        {
                            booleanState = "false";
                        }
                        result = $"<span><ix:nonNumeric contextRef=\"{contentID}\" name=\"{tIdentifier}\" id=\"{factId}\" format=\"ixt:fixed-{booleanState}\">{keyValue}</ix:nonNumeric></span>";
                    }
                    else
                    {
                        result = $"<span><ix:nonNumeric contextRef=\"{contentID}\" name=\"{tIdentifier}\" id=\"{factId}\">{keyValue}</ix:nonNumeric></span>";
                    }
                }
                else
                {
                    // Non-percent numbers follow the same dash, parentheses and minus rules as
                    // GetXBRLStr, with scale 0 from the caller and decimals INF.
                    if (tdText.Contains("-") && tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                    {
                        result = $"<span style='float:right;'><ix:nonFraction contextRef=\"{contentID}\" unitRef=\"{curType.ContentID}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>";
                    }
                    else if (tdText.Contains("(") && tdText.Contains(")"))
                    {
                        var temp = tdText.Replace("(", "").Replace(")", "").Trim();
                        result = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{contentID}\" unitRef=\"{curType.ContentID}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{temp}</ix:nonFraction>)</span>";
                    }
                    else if (tdText.Contains("-"))
                    {
                        try
                        {
                            string temp = tdText.Trim().Replace("-", "").Trim();
                            result = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{contentID}\" unitRef=\"{curType.ContentID}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{temp}</ix:nonFraction>)</span>";
                        }
                        catch (Exception ex)
                        {
                            result = "";
                        }

                    }
                    else
                    {
                        result = $"<span><ix:nonFraction contextRef=\"{contentID}\" unitRef=\"{curType.ContentID}\" name=\"{tIdentifier}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";
                    }

                }
            }

            return result;
        }

    }
}
