/*
 * Converts one tagged financial-statement HTML template into an Inline XBRL XHTML file.
 * ConvertTaggingToolFsToXHtml reads the project's JSON side files, derives units and periods,
 * writes them as xbrli:unit and xbrli:context elements in a hidden header, and merges nodes that
 * share a data-id or nested-group-id so each tag has one host. Three builders then rewrite those
 * hosts into facts in a fixed order, sharing the unit list, the period list and an originalValues
 * list that the first builder fills. Encrypted copies of the inputs are appended at the end, and
 * any failure after the output file is opened deletes it and rethrows.
 */
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using SpireDemo01.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Spire.Xls;

using System.Web;


using System.Xml.Linq;
using SpireDemo01.Utils;

namespace SpireDemo01.Utils
{
    /// <summary>
    /// The class holds no fields. Every piece of working state (unit list, period list, original
    /// values, the parsed template) is a local of ConvertTaggingToolFsToXHtml and is passed
    /// explicitly to the static helpers. Calls therefore share no state through this class, only
    /// the files they read and the output file they create.
    /// </summary>
    public static class GenerateFSExcelTaggingTool
    {
        /// <summary>
        /// FS TaggingTool file to xhtml
        /// </summary>
        /// <param name="args"></param>
        /// <param name="fileId"></param>
        public static void ConvertTaggingToolFsToXHtml(string[] args, Dictionary<string, string> dic, string fileId, string tType, string tempName, string packageName, string resourcePath, string templateID)
        {
            // This holds the output path only after the FileStream has opened it with
            // FileMode.CreateNew, and the catch block deletes that path on failure. When CreateNew
            // throws because the file already exists, the variable is still null, so a file that
            // was there before this run is never deleted.
            string createdFile = null;
            try
            {
                // args[1] is the project folder that holds fslist.data, workspace.json, basic.inf
                // and one templates/<fileId> subfolder per template. args[3] is the folder the
                // XHTML is written to. args must have at least five entries, because args[4] is
                // read too. A shorter array throws before any output exists, so there is nothing
                // to clean up.
                var folder = args[1].Trim();
                // This is the same folder as above. Nothing below writes to it; the output path is
                // built from htmlFolderPath instead.
                var outPutFilePath = args[1].Trim();
                var htmlFolderPath = args[3].Trim();
                var htmlFile = args[4].Trim();

                // fslist.data is a JSON array of template records. The record whose id equals
                // fileId supplies the taxonomy type and the default scale. When no record matches,
                // re stays null: the full taxonomy file and its "tc" section are used, and the
                // scale is 0.
                var file_FSList = Path.Join(folder, "fslist.data");
                var json = File.ReadAllText(file_FSList);
                var dataList = JsonConvert.DeserializeObject<List<TemplateRecordEntity>>(json);

                var re = dataList.Where(a =>  a.id == fileId).FirstOrDefault();
                // All per-template inputs sit under templates/<fileId>: template.html is the
                // tagged HTML, finalise.json and tag.json are embedded verbatim at the end, and
                // editTagAttribute.json holds per-tag overrides. Any missing file makes
                // File.ReadAllText throw, and that aborts the whole conversion.
                var templateFile = Path.Join(folder, "templates", fileId, "template.html");
                var WorkspaceFile = Path.Join(folder, "workspace.json");
                var BasicFile = Path.Join(folder, "basic.inf");
                var jsonTagFile = Path.Join(folder, "templates", fileId, "finalise.json");
                var jsonAnalysisTagFile = Path.Join(folder, "templates", fileId, "tag.json");
                var editTagAttributeFile = Path.Join(folder, "templates", fileId, "editTagAttribute.json");




                // workspace.json supplies the year of assessment. That year decides both the
                // taxonomy resource folder and the taxonomy version written into namespaces and
                // the schema reference.
                var json_workspace = File.ReadAllText(WorkspaceFile);
                var d_workspace = JsonConvert.DeserializeObject<WorkSpaceEntity>(json_workspace);
                // The year of assessment is cut at its first slash, so "2023/24" gives "2023".
                // That text builds the resources/<year> path and later keys
                // CommonConstant.taxonomyDic, which throws when the year has no entry.
                var year = d_workspace.Yearofassessment.Split("/")[0];

                //Read config

                var file_taxonomy = Path.Join(resourcePath, "resources/" + year, "full_taxonomy.json");
                // The taxonomy file depends on the template record: fs_full reads
                // full_taxonomy.json and any other taxonomy type reads smes_taxonomy.json. Without
                // a record, the full file assigned just above is kept.
                if (re != null)
                {
                    if (re.taxonomyType == "fs_full")
                    {
                        file_taxonomy = Path.Join(resourcePath, "resources/" + year, "full_taxonomy.json");
                    }
                    else
                    {
                        file_taxonomy = Path.Join(resourcePath, "resources/" + year, "smes_taxonomy.json");
                    }
                }

                // allTaxonomyValue.json lists every tagged value in the template, with element id,
                // period, axis member, currency and the keys that link it to HTML nodes.
                // mandtoryList.json lists the facts that get a default zero entry. Both lists feed
                // the unit and period derivation below.
                var file_allTaxonomyValue = Path.Join(folder, "templates", fileId, "allTaxonomyValue.json");
                var file_mandtoryList = Path.Join(folder, "templates", fileId, "mandtoryList.json");
                var templateValueList = new List<TemplateDataEntity>();
                // basic.inf is read as raw text here. It is parsed into BasicInfoEntity for the
                // company name, IRD file number and accounting dates, and the same raw text is
                // later encrypted into the basicinfo div unchanged.
                var json_basic_inf = File.ReadAllText(BasicFile);
                var json_jsonTagFile = File.ReadAllText(jsonTagFile);
                var json_jsonAnalysisTagFile = File.ReadAllText(jsonAnalysisTagFile);
                var json_editAttribute = File.ReadAllText(editTagAttributeFile);
              
                // TypeNameHandling.None stops $type hints in finalise.json from choosing runtime
                // types, and MaxDepth 128 bounds the nesting accepted. The parsed list feeds the
                // year grouping below. The raw JSON text, not a re-serialised copy, is what goes
                // into the manualTagList div.
                var finalTags = JsonConvert.DeserializeObject<List<FsTagJsonEntity>>(json_jsonTagFile, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.None,
                    MaxDepth = 128
                });
                var basicinfo = JsonConvert.DeserializeObject<BasicInfoEntity>(json_basic_inf);
                // Edit attributes are matched to values by id == value key. They override scale,
                // decimals, sign reversal and date format for individual facts in all three
                // builders.
                var editList = JsonConvert.DeserializeObject<List<EditTagAttributeEntity>>(json_editAttribute);
                var json_allTaxonomyValue = File.ReadAllText(file_allTaxonomyValue);
                var allTaxonomyValue = JsonConvert.DeserializeObject<List<AllTaxonomyValueDto>>(json_allTaxonomyValue);
                // Values flagged setZero are dropped here, before units, periods and facts are
                // derived. Their data-id nodes then match no key in the second data-id pass, lose
                // the attribute, and stay as plain text in the body.
                allTaxonomyValue = allTaxonomyValue.Where(a => a.setZero == false).ToList();
                
                var json_mandtoryList = File.ReadAllText(file_mandtoryList);
                // Mandatory entries have the same type, currency and period fields as the values.
                // Each one becomes a unit candidate, a period candidate, and one hidden
                // default-zero fact.
                var mandtoryList = JsonConvert.DeserializeObject<List<MandatoryInfo>>(json_mandtoryList);

                var customerNsp = packageName;

                // The taxonomy JSON holds one section per filing kind. The chosen section is
                // re-serialised to text and deserialised into TaxonomyEntity below.
                var json_full_taxonomy_json = File.ReadAllText(file_taxonomy);

                // JObject.Parse loads the whole taxonomy file. Indexing a section that does not
                // exist returns null, and the ToString call on it then throws.
                var document_object_full_taxonomy_json = JObject.Parse(json_full_taxonomy_json);

                // "tc" is read first as the default. It is replaced by "fs_full" or "fs_smes" when
                // a template record exists, so an SME record reads fs_smes from
                // smes_taxonomy.json.
                var full_taxonomy_list_json = document_object_full_taxonomy_json["tc"].ToString();
                // filterType keeps "tc" when no record exists. Every later branch compares it only
                // with "fs_full", so "tc" and SME templates both get the ird_fs_pe namespaces and
                // schema.
                string filterType = "tc";
                // curScale is the default scale attribute for monetary-like facts and the scale
                // stored in the rollover record. An edit attribute for a value replaces it for
                // that value.
                int curScale = 0;
                if (re != null)
                {
                    // A record without a scale gives 0 through GetValueOrDefault.
                    curScale = re.scale.GetValueOrDefault();
                    filterType = re.taxonomyType;
                    if (re.taxonomyType == "fs_full")
                    {
                        full_taxonomy_list_json = document_object_full_taxonomy_json["fs_full"].ToString();
                    }
                    else
                    {
                        full_taxonomy_list_json = document_object_full_taxonomy_json["fs_smes"].ToString();
                    }
                }
                // Tags is searched by TagIdentifier (element id) to resolve facts and by Name to
                // resolve dimension axes and members. Every lookup is a linear scan, and the first
                // match wins.
                var taxonomyList = JsonConvert.DeserializeObject<TaxonomyEntity>(full_taxonomy_list_json);
                var unitList = new List<UnitInfo>();

                var currency = basicinfo.tc_CurrencyUsed;



                // Before units are built, non-monetary numeric types get a synthetic currency
                // label. Area, shares and pure-like values therefore get their own unit keyed by
                // that label instead of sharing the money unit. A value whose element is missing
                // from the taxonomy keeps its original currency.
                foreach (var item in allTaxonomyValue)
                {
                    // The type is taken from the taxonomy here rather than from item.type. A value
                    // whose own type field disagrees with the taxonomy is still relabelled by the
                    // taxonomy type.
                    var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
                    if (taxonomyInfo == null)
                    {
                        continue;
                    }
                    if (taxonomyInfo.Type == "num:areaItemType")
                    {
                        item.currency = "Square Kilometre";
                    }
                    else if (taxonomyInfo.Type == "xbrli:sharesItemType")
                    {
                        item.currency = "Share";
                    }
                    else if (taxonomyInfo.Type == "xbrli:pureItemType" || taxonomyInfo.Type == "num:percentItemType" || taxonomyInfo.Type == "xbrli:decimalItemType")
                    {
                        // Percent, pure and decimal values all share the "Pure" label. The first
                        // of them to arrive decides the stored taxonomyType of that unit, and
                        // every one of these kinds is later written as xbrli:pure.
                        item.currency = "Pure";
                    }
                }
                // This builds unitList: one UnitInfo per distinct (currency label, measure kind),
                // each with a fresh "ird"+GUID id. Dates, strings and text blocks need no unit,
                // and currency "-" never creates one. A currency seen once gets a second unit only
                // when the new value needs a different measure. Once two units exist for a
                // currency, neither branch runs and no more are added.
                foreach (var item in allTaxonomyValue)
                {
                    if (item.type == "xbrli:dateItemType" || (item.type == "nonnum:textBlockItemType") || item.type == "xbrli:stringItemType")
                    {
                        continue;
                    }
                    // Trace for currency HKD: a monetary value creates unit #1 (monetary). A later
                    // perShare value finds one unit whose kind is neither pure-like nor perShare,
                    // so the final else adds unit #2 (perShare). A third value finds two units and
                    // adds nothing.
                    var sameUnit = unitList.Where(a => a.currency == item.currency);
                    // Count() enumerates the lazy Where each time it is called. The list is not
                    // modified between the two calls, so both calls see the same set.
                    if (sameUnit.Count() == 0)
                    {
                        // "-" marks a value without a currency. It gets no unit here, and the
                        // builders later leave its unitRef empty.
                        if (item.currency != "-")
                        {
                            addUnitInfo(item.currency, item.type, unitList);
                        }

                    }
                    else if (sameUnit.Count() == 1)
                    {
                        var default_Unit = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
                        if (default_Unit != null)
                        {
                            //当前币种unit 存在 num:pureItemType ，num:percentItemType，num:areaItemType，num:shareItemType，decimal
                            if (default_Unit.taxonomyType == "num:percentItemType" || default_Unit.taxonomyType == "xbrli:pureItemType" || default_Unit.taxonomyType == "num:areaItemType" || default_Unit.taxonomyType == "xbrli:sharesItemType" || default_Unit.taxonomyType == "xbrli:decimalItemType")
                            {
                                // The existing unit is pure-like (percent, pure, area, shares or
                                // decimal). Only a value of another kind, such as monetary or
                                // perShare, earns a second unit under the same label.
                                if (item.type != "num:percentItemType" && item.type != "xbrli:pureItemType" && item.type != "num:areaItemType" && item.type != "xbrli:sharesItemType" && item.type != "xbrli:decimalItemType")
                                {
                                    if (item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                            else if (default_Unit.taxonomyType == "num:perShareItemType")
                            {
                                // The existing unit is per-share. Any kind other than the
                                // pure-like set and per-share itself earns a second unit, so a
                                // monetary value gets a plain currency unit beside the per-share
                                // one.
                                if (item.type != "num:percentItemType" && item.type != "xbrli:pureItemType" && item.type != "num:areaItemType" && item.type != "xbrli:sharesItemType" && item.type != "num:perShareItemType" && item.type != "xbrli:decimalItemType")
                                {
                                    if (item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                            else
                            {
                                // The existing unit is some other kind, such as monetary. Only a
                                // per-share value needs a second unit, because a per-share measure
                                // is written as currency divided by shares.
                                if (item.type == "num:perShareItemType")
                                {
                                    if (item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }

                        }

                    }
                }
                // The same unit derivation runs for the mandatory facts. This way each
                // default-zero fact at the end finds a non-per-share unit for its currency when
                // one is possible.
                foreach (var item in mandtoryList)
                {
                    // axisMemberInfo is cleared before the mandatory period loop below. That loop
                    // looks periods up by (period, ""), so every default fact is tied to a context
                    // without dimensions. Moving this line after that loop would create
                    // dimensional contexts for them.
                    item.axisMemberInfo = "";
                    if (item.type == "xbrli:dateItemType" || (item.type == "nonnum:textBlockItemType") || item.type == "xbrli:stringItemType")
                    {
                        continue;
                    }
                    var sameUnit = unitList.Where(a => a.currency == item.currency);
                    if (sameUnit.Count() == 0)
                    {
                        if (item.currency != "-")
                        {
                            addUnitInfo(item.currency, item.type, unitList);
                        }
                    }
                    else if (sameUnit.Count() == 1)
                    {
                        var default_Unit = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
                        if (default_Unit != null)
                        {
                            //当前币种unit 存在 num:pureItemType ，num:percentItemType，num:areaItemType，num:shareItemType，decimal
                            if (default_Unit.taxonomyType == "num:percentItemType" || default_Unit.taxonomyType == "xbrli:pureItemType" || default_Unit.taxonomyType == "num:areaItemType" || default_Unit.taxonomyType == "xbrli:sharesItemType" || default_Unit.taxonomyType == "xbrli:decimalItemType")
                            {
                                if (item.type != "num:percentItemType" && item.type != "xbrli:pureItemType" && item.type != "num:areaItemType" && item.type != "xbrli:sharesItemType" && item.type != "xbrli:decimalItemType")
                                {
                                    if (item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                            else if (default_Unit.taxonomyType == "num:perShareItemType")
                            {
                                if (item.type != "num:percentItemType" && item.type != "xbrli:pureItemType" && item.type != "num:areaItemType" && item.type != "xbrli:sharesItemType" && item.type != "num:perShareItemType" && item.type != "xbrli:decimalItemType")
                                {
                                    if (item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }

                                }
                            }
                            else
                            {
                                if (item.type == "num:perShareItemType")
                                {
                                    if (item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }

                        }

                    }
                }


                // periodInfoList holds one entry per distinct (periodtype text, axisMemberInfo)
                // pair. Each entry becomes one xbrli:context, and its contentID is the value facts
                // put in contextRef.
                var periodInfoList = new List<PeriodInfo>();


                foreach (var item in allTaxonomyValue)
                {
                    var periodtype = item.periodtype;
                    // Example: two values share the same period text, one with no axis member and
                    // one with "Axis1,Member1". They produce two entries and therefore two
                    // contexts with different ids.
                    var currentPeriod = periodInfoList.Where(a => a.period == periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();
                    if (currentPeriod == null)
                    {
                        // pType decides whether the context is written as a duration or an
                        // instant; any value other than "duration" is treated as an instant.
                        var ckvalue = new PeriodInfo();
                        ckvalue.periodType = item.pType;
                        ckvalue.period = item.periodtype;
                        // The "ird" prefix plus a GUID keeps the id starting with a letter, so it
                        // is usable as an XML id and an IDREF.
                        ckvalue.contentID = "ird" + Guid.NewGuid();
                        ckvalue.axisMember = item.axisMemberInfo;
                        periodInfoList.Add(ckvalue);
                    }
                    else
                    {
                        // currentPeriod was found by matching axisMember, so this comparison sees
                        // equal values and adds nothing more for an existing pair.
                        if (currentPeriod.axisMember != item.axisMemberInfo)
                        {
                            var ckvalue = new PeriodInfo();
                            ckvalue.periodType = item.pType;
                            ckvalue.period = item.periodtype;
                            ckvalue.contentID = "ird" + Guid.NewGuid();
                            ckvalue.axisMember = item.axisMemberInfo;
                            periodInfoList.Add(ckvalue);
                        }
                    }
                }
                // Mandatory facts reuse an existing dimension-free context for their period or add
                // one. Their axis member was emptied above, so any new entry has an empty
                // axisMember.
                foreach (var item in mandtoryList)
                {
                    var periodtype = item.periodtype;
                    var currentPeriod = periodInfoList.Where(a => a.period == periodtype && a.axisMember==item.axisMemberInfo).FirstOrDefault();
                    if (currentPeriod == null)
                    {
                        var ckvalue = new PeriodInfo();
                        ckvalue.periodType = item.pType;
                        ckvalue.period = item.periodtype;
                        ckvalue.contentID = "ird" + Guid.NewGuid();
                        ckvalue.axisMember = "";
                        periodInfoList.Add(ckvalue);
                    }
                }
                
                // No rows are added to this list in this method; it is serialised as it stands
                // into the insertRows div.
                var inserRowList = new List<InsertRow>();
                // The output file is named after packageName inside the HTML folder.
                // FileMode.CreateNew makes the open throw when the file already exists, and that
                // happens before createdFile is set.
                var outputFilePath = Path.Join(htmlFolderPath, packageName);
                using (FileStream outputStream = new FileStream(outputFilePath, FileMode.CreateNew, FileAccess.Write))
                {
                    // Set immediately after the open succeeds, so any later exception anywhere in
                    // the body leads to deletion of this partial file.
                    createdFile = outputFilePath;
                    // The writer is flushed at the end, but it is the FileStream's using block
                    // that closes the file. If an exception escapes, the stream is closed before
                    // the catch block deletes the file.
                    StreamWriter sw = new StreamWriter(outputStream);

                    // taxonomyDic maps the assessment year to the taxonomy version segment. That
                    // segment is used in the namespace URIs and in the schema reference file name.
                    string meta_taxonomy = CommonConstant.taxonomyDic[year];

                    //首行
                    if (filterType == "fs_full")
                    {
                        // The root element declares every prefix that the facts, contexts and
                        // units use. The fs_full branch binds ird_fs and hkfrs-full; the other
                        // branch binds ird_fs_pe and ird_fs_pe_localised. These must agree with
                        // the Prefix values in the chosen taxonomy JSON, or names like prefix:Name
                        // will not resolve.
                        sw.WriteLine($"<html xml:lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:utr=\"http://www.xbrl.org/2009/utr\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:link=\"http://www.xbrl.org/2003/linkbase\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" xmlns:ixt=\"http://www.xbrl.org/inlineXBRL/transformation/2020-02-12\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\" xmlns:ird_fs=\"http://xbrl.ird.gov.hk/taxonomy/{meta_taxonomy}/ird_fs\" xmlns:hkfrs-full=\"http://xbrl.ird.gov.hk/taxonomy/{meta_taxonomy}/ird_fs/new\" xmlns:iso4217=\"http://www.xbrl.org/2003/iso4217\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xbrldi=\"http://xbrl.org/2006/xbrldi\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xl=\"http://www.xbrl.org/2003/XLink\" xmlns:nonnum=\"http://www.xbrl.org/dtr/type/non-numeric\" xmlns:num=\"http://www.xbrl.org/dtr/type/numeric\" xmlns:xbrldt=\"http://xbrl.org/2005/xbrldt\" xmlns:ref=\"http://www.xbrl.org/2006/ref\">");
                    }
                    else
                    {
                        sw.WriteLine($"<html xml:lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:utr=\"http://www.xbrl.org/2009/utr\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:link=\"http://www.xbrl.org/2003/linkbase\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" xmlns:ixt=\"http://www.xbrl.org/inlineXBRL/transformation/2020-02-12\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\" xmlns:ird_fs_pe=\"http://xbrl.ird.gov.hk/taxonomy/{meta_taxonomy}/ird_fs_pe\" xmlns:ird_fs_pe_localised=\"http://xbrl.ird.gov.hk/taxonomy/{meta_taxonomy}/ird_fs_pe/new\" xmlns:iso4217=\"http://www.xbrl.org/2003/iso4217\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xbrldi=\"http://xbrl.org/2006/xbrldi\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xl=\"http://www.xbrl.org/2003/XLink\" xmlns:nonnum=\"http://www.xbrl.org/dtr/type/non-numeric\" xmlns:num=\"http://www.xbrl.org/dtr/type/numeric\" xmlns:xbrldt=\"http://xbrl.org/2005/xbrldt\" xmlns:ref=\"http://www.xbrl.org/2006/ref\">");
                    }

                    // The head carries fixed document metadata. The body and the hidden ix:header
                    // follow after the template's stylesheet.
                    sw.WriteLine("<head>");
                    sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />");
                    sw.WriteLine("<meta content=\"A\" name=\"DocumentNature\" />");
                    sw.WriteLine("<meta content=\"0\" name=\"DocumentTemplateType\" />");
                    // The company name is escaped for &, < and >. The ampersand is replaced first
                    // so that the & inside the &lt; and &gt; added afterwards is not escaped
                    // again.
                    sw.WriteLine("<title>" + basicinfo.tc_CompanyName.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + " - Financial Statements" + "</title>");


                    //样式

                    HtmlDocument document = new HtmlDocument();
                    // The template DOM loaded here is reused for all body processing below.
                    // FileMode.Open throws if template.html is missing, and the output file is
                    // then deleted.
                    using (Stream stream = new FileStream(templateFile, FileMode.Open))
                    {
                        document.Load(stream);

                        // Only the first style element is copied into the head. A template without
                        // one gets no stylesheet.
                        HtmlNode styleNode = document.DocumentNode.SelectSingleNode("//style");
                        if (styleNode != null)
                        {
                            string cssContent = styleNode.InnerHtml;
                            // The appended rule forces every span to a 20px line height. Later
                            // rules in the same sheet win ties, and !important beats the
                            // template's own declarations.
                            cssContent = cssContent + " span {line-height: 20px !important;}";
                            sw.WriteLine("<style type='text/css'>" + cssContent + "</style>");
                        }
                    }
                    // body opens here, and ix:header is placed in a display:none div. The hidden
                    // facts, schema reference, contexts and units all come before the visible
                    // body, whose facts refer to their ids.
                    sw.WriteLine("</head><body>");
                    sw.WriteLine("<div style='display:none'><ix:header>");

                    // CommonConstant.url is the base of the schema reference; the version and
                    // entry-point file name are appended to it below.
                    var url = CommonConstant.url;
                    // allTaxonomyValue_D holds duration values that sit inside a parent (fkey
                    // set); allTaxonomyValue_Parent_D holds every duration value. Duration facts
                    // are written only here in ix:hidden, while the body builders leave duration
                    // cells as plain content.
                    var allTaxonomyValue_D = allTaxonomyValue.Where(a => a.type == "xbrli:durationItemType" && !string.IsNullOrEmpty(a.fkey)).ToList();
                    var allTaxonomyValue_Parent_D = allTaxonomyValue.Where(a => a.type == "xbrli:durationItemType").ToList();
                    var durationList = new List<string>();
                    // ix:hidden is written only when at least one duration value exists, so an
                    // empty hidden block never appears.
                    if (allTaxonomyValue_D.Count > 0 || allTaxonomyValue_Parent_D.Count > 0)
                    {
                        sw.WriteLine("<ix:hidden>");

                        if (allTaxonomyValue_D.Count > 0)
                        {
                            foreach (var durationItem in allTaxonomyValue_D)
                            {
                                // A duration whose element is not in the taxonomy is skipped and
                                // written nowhere.
                                var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == durationItem.elementid).FirstOrDefault();
                                if (taxonomyInfo != null)
                                {
                                    // The context is found by period text and axis member. A
                                    // duration value always has an entry, because the period loop
                                    // above covered every value.
                                    var curPeriod = periodInfoList.Where(a => a.period == durationItem.periodtype && a.axisMember == durationItem.axisMemberInfo).FirstOrDefault();
                                    var contentID = "ird" + Guid.NewGuid();
                                    var curProp = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
                                    var curValue = "P";
                                    // A duration with no year, month or day is skipped. Otherwise
                                    // the ISO 8601 duration text is built piece by piece: year
                                    // "1", month "6" and an empty day give "P1Y6M", and day "30"
                                    // alone gives "P30D".
                                    if (string.IsNullOrEmpty(durationItem.durationYear) && string.IsNullOrEmpty(durationItem.durationMonth) && string.IsNullOrEmpty(durationItem.durationDay))
                                    {
                                        continue;
                                    }
                                    if (!string.IsNullOrEmpty(durationItem.durationYear))
                                    {
                                        curValue = curValue + durationItem.durationYear + "Y";
                                    }
                                    if (!string.IsNullOrEmpty(durationItem.durationMonth))
                                    {
                                        curValue = curValue + durationItem.durationMonth + "M";
                                    }
                                    if (!string.IsNullOrEmpty(durationItem.durationDay))
                                    {
                                        curValue = curValue + durationItem.durationDay + "D";
                                    }
                                    // The value found by fkey is written inside this item's fact.
                                    // The outer ix:nonNumeric uses this item's context, name and
                                    // hiddenId. The inner one uses the fkey value's context and
                                    // name with contentID. Both carry the same duration text.
                                    var innerTag = allTaxonomyValue_Parent_D.Where(a => a.ukey == durationItem.fkey).FirstOrDefault();
                                    // Both ukeys go into durationList, so the second loop over all
                                    // durations does not write either of them again.
                                    durationList.Add(durationItem.ukey);
                                    if (innerTag != null)
                                    {
                                        var hiddenId = "ird" + Guid.NewGuid();
                                        // When the fkey value's element is not in the taxonomy,
                                        // the outer fact simply contains the plain duration text.
                                        var hidden_TaxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == innerTag.elementid).FirstOrDefault();
                                        var hidden_CurValue = curValue;
                                        if (hidden_TaxonomyInfo != null)
                                        {
                                            durationList.Add(innerTag.ukey);
                                            var hidden_CurProp = hidden_TaxonomyInfo.Prefix + ":" + hidden_TaxonomyInfo.Name;
                                            var hidden_curPeriod = periodInfoList.Where(a => a.period == innerTag.periodtype && a.axisMember == innerTag.axisMemberInfo).FirstOrDefault();
                                            hidden_CurValue = $"<ix:nonNumeric contextRef=\"{hidden_curPeriod.contentID}\" name=\"{hidden_CurProp}\" id=\"{contentID}\">{hidden_CurValue}</ix:nonNumeric>";
                                        }
                                        sw.WriteLine($"<ix:nonNumeric contextRef=\"{curPeriod.contentID}\" name=\"{curProp}\" id=\"{hiddenId}\">{hidden_CurValue}</ix:nonNumeric>");
                                    }
                                    else
                                    {
                                        sw.WriteLine($"<ix:nonNumeric contextRef=\"{curPeriod.contentID}\" name=\"{curProp}\" id=\"{contentID}\">{curValue}</ix:nonNumeric>");
                                    }

                                }
                            }
                        }
                        // Every duration value not written above gets a flat hidden fact: values
                        // without a parent, and parents that were not reached as an fkey target.
                        if (allTaxonomyValue_Parent_D.Count > 0)
                        {
                            foreach (var durationItem in allTaxonomyValue_Parent_D)
                            {
                                // durationList holds ukeys, so this check relies on each duration
                                // value having a ukey distinct from the others.
                                if (durationList.Contains(durationItem.ukey))
                                {
                                    continue;
                                }
                                var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == durationItem.elementid).FirstOrDefault();
                                if (taxonomyInfo != null)
                                {
                                    var curPeriod = periodInfoList.Where(a => a.period == durationItem.periodtype && a.axisMember == durationItem.axisMemberInfo).FirstOrDefault();
                                    var contentID = "ird" + Guid.NewGuid();
                                    var curProp = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
                                    var curValue = "P";
                                    if (string.IsNullOrEmpty(durationItem.durationYear) && string.IsNullOrEmpty(durationItem.durationMonth) && string.IsNullOrEmpty(durationItem.durationDay))
                                    {
                                        continue;
                                    }
                                    if (!string.IsNullOrEmpty(durationItem.durationYear))
                                    {
                                        curValue = curValue + durationItem.durationYear + "Y";
                                    }
                                    if (!string.IsNullOrEmpty(durationItem.durationMonth))
                                    {
                                        curValue = curValue + durationItem.durationMonth + "M";
                                    }
                                    if (!string.IsNullOrEmpty(durationItem.durationDay))
                                    {
                                        curValue = curValue + durationItem.durationDay + "D";
                                    }
                                    sw.WriteLine($"<ix:nonNumeric contextRef=\"{curPeriod.contentID}\" name=\"{curProp}\" id=\"{contentID}\">{curValue}</ix:nonNumeric>");
                                }
                            }
                        }

                        // ix:hidden must close before ix:references, because the Inline XBRL
                        // header expects hidden, references and resources in that order.
                        sw.WriteLine("</ix:hidden>");
                    }
                
                    if (filterType == "fs_full")
                    {
                        // The schema reference is url + version + "/" + entry-point file. The file
                        // name is ird_fs_entry_point_<version>.xsd for fs_full and
                        // ird_fs_pe_entry_point_<version>.xsd otherwise.
                        sw.WriteLine($"<ix:references xml:lang=\"en\"><link:schemaRef xlink:type=\"simple\" xlink:href=\"{url}{meta_taxonomy}/ird_fs_entry_point_{meta_taxonomy}.xsd\"></link:schemaRef></ix:references>");
                    }
                    else
                    {
                        sw.WriteLine($"<ix:references xml:lang=\"en\"><link:schemaRef xlink:type=\"simple\" xlink:href=\"{url}{meta_taxonomy}/ird_fs_pe_entry_point_{meta_taxonomy}.xsd\"></link:schemaRef></ix:references>");
                    }


                    var startDates = basicinfo.tc_AccountingPeriodStartDate.Split("/");
                    // The accounting period dates are parsed as day/month/year, so "01/04/2023"
                    // gives new DateTime(2023, 4, 1). Fewer than three parts, non-numeric parts or
                    // an impossible date throw, which aborts the run and deletes the output.
                    var startTime = new DateTime(Convert.ToInt32(startDates[2].Trim()), Convert.ToInt32(startDates[1].Trim()), Convert.ToInt32(startDates[0].Trim()));
                    var endDates = basicinfo.tc_AccountingPeriodEndDate.Split("/");
                    var endTime = new DateTime(Convert.ToInt32(endDates[2].Trim()), Convert.ToInt32(endDates[1].Trim()), Convert.ToInt32(endDates[0].Trim()));

                    // ix:resources holds every context followed by every unit. Facts written later
                    // in the body reference their ids.
                    sw.WriteLine("<ix:resources>");

                    //写context

                    var yearList = finalTags.GroupBy(a => a.year).Select(a => a.FirstOrDefault().year);

                    // Dates inside contexts are always written as yyyy-MM-dd, whatever format the
                    // period text uses.
                    var dateFormat = "yyyy-MM-dd";
                    var periodList = new List<PeriodTypeEntity>();
                    // Each period entry becomes exactly one context. The period text is split on
                    // "-": a duration uses the two halves as start and end, and an instant uses
                    // the first half. Dates are parsed with Convert.ToDateTime under the current
                    // culture.
                    foreach (var periodValue in periodInfoList)
                    {
                        var arr = periodValue.period.Split("-");
                        if (periodValue.periodType == "duration")
                        {
                            // Because the split is on every "-", the start and end dates must be
                            // written with another separator. A text such as "01/04/2023 -
                            // 31/03/2024" gives two halves that are trimmed and parsed.
                            var strStartdate = Convert.ToDateTime(arr[0].Trim());
                            var strEnddate = Convert.ToDateTime(arr[1].Trim());

                            if (!string.IsNullOrEmpty(periodValue.axisMember))
                            {
                                // axisMember holds "Axis,Member" pairs joined by "|". For example
                                // "AxisA,MemberA|AxisB,MemberB" gives two explicitMember lines
                                // inside xbrli:scenario.
                                var curAxisInfo = periodValue.axisMember.Split("|");
                                // The entity identifier is the file number from basic.inf under a
                                // fixed scheme URI. All contexts share it, so they differ only in
                                // period and dimensions.
                                sw.WriteLine($"<xbrli:context id=\"{periodValue.contentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{basicinfo.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                sw.WriteLine($"<xbrli:period><xbrli:startDate>{strStartdate.ToString(dateFormat)}</xbrli:startDate><xbrli:endDate>{strEnddate.ToString(dateFormat)}</xbrli:endDate></xbrli:period>");
                                sw.WriteLine("<xbrli:scenario>");
                                foreach (var axisInfo in curAxisInfo)
                                {
                                    // Empty segments, such as the one after a trailing "|", are
                                    // skipped rather than split.
                                    if (string.IsNullOrEmpty(axisInfo)) { continue; }
                                    var temp_Axis = axisInfo.Split(",")[0];
                                    var temp_Member = axisInfo.Split(",")[1];
                                    // Axis and member are looked up by Name, not TagIdentifier, to
                                    // get their prefixes. The first tag with that name wins.
                                    var taxonomyInfo_Axis = taxonomyList.Tags.Where(a => a.Name == temp_Axis).FirstOrDefault();
                                    var taxonomyInfo_Memeber = taxonomyList.Tags.Where(a => a.Name == temp_Member).FirstOrDefault();
                                    sw.WriteLine($"<xbrldi:explicitMember dimension=\"{taxonomyInfo_Axis.Prefix}:{temp_Axis}\">{ taxonomyInfo_Memeber.Prefix}:{temp_Member}</xbrldi:explicitMember>");

                                }
                                sw.WriteLine("</xbrli:scenario>");
                                sw.WriteLine("</xbrli:context>");
                            }
                            else
                            {
                                // A context without dimensions is written on one line with no
                                // scenario element.
                                sw.WriteLine($"<xbrli:context id=\"{periodValue.contentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{basicinfo.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:startDate>{strStartdate.ToString(dateFormat)}</xbrli:startDate><xbrli:endDate>{strEnddate.ToString(dateFormat)}</xbrli:endDate></xbrli:period></xbrli:context>");
                            }
                        }
                        else
                        {
                            var strInstant = Convert.ToDateTime(arr[0].Trim());

                            if (!string.IsNullOrEmpty(periodValue.axisMember))
                            {
                                var curAxisInfo = periodValue.axisMember.Split("|");
                                sw.WriteLine($"<xbrli:context id=\"{periodValue.contentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{basicinfo.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                // Instant contexts follow the same layout as durations, with a
                                // single xbrli:instant date instead of start and end.
                                sw.WriteLine($"<xbrli:period><xbrli:instant>" + strInstant.ToString(dateFormat) + "</xbrli:instant></xbrli:period>");

                                sw.WriteLine("<xbrli:scenario>");

                                foreach (var axisInfo in curAxisInfo)
                                {
                                    if (string.IsNullOrEmpty(axisInfo)) { continue; }
                                    var temp_Axis = axisInfo.Split(",")[0];
                                    var temp_Member = axisInfo.Split(",")[1];
                                    var taxonomyInfo_Axis = taxonomyList.Tags.Where(a => a.Name == temp_Axis).FirstOrDefault();
                                    var taxonomyInfo_Memeber = taxonomyList.Tags.Where(a => a.Name == temp_Member).FirstOrDefault();
                                    sw.WriteLine($"<xbrldi:explicitMember dimension=\"{taxonomyInfo_Axis.Prefix}:{temp_Axis}\">{ taxonomyInfo_Memeber.Prefix}:{temp_Member}</xbrldi:explicitMember>");

                                }
                                sw.WriteLine("</xbrli:scenario>");
                                sw.WriteLine("</xbrli:context>");
                            }
                            else
                            {
                                sw.WriteLine($"<xbrli:context id=\"{periodValue.contentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{basicinfo.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:instant>{strInstant.ToString(dateFormat)}</xbrli:instant></xbrli:period></xbrli:context>");

                            }

                        }
                    }
                    var curDisplayUnit = new List<string>();
                    //写unit
                    foreach (var unit in unitList)
                    {
                        // curDisplayUnit guards against writing the same unit id twice. Ids come
                        // from addUnitInfo as fresh GUIDs.
                        if (curDisplayUnit.Contains(unit.unitID))
                        {
                            continue;
                        }
                        else
                        {
                            curDisplayUnit.Add(unit.unitID);
                            // The measure depends only on taxonomyType. Percent, pure and decimal
                            // become xbrli:pure, per-share becomes currency divided by
                            // xbrli:shares, area becomes utr:sqkm, and shares become xbrli:shares.
                            if (unit.taxonomyType == "num:percentItemType" || unit.taxonomyType == "xbrli:pureItemType" || unit.taxonomyType == "xbrli:decimalItemType")
                            {
                                sw.WriteLine($"<xbrli:unit id=\"{unit.unitID}\"><xbrli:measure>xbrli:pure</xbrli:measure></xbrli:unit>");
                            }
                            else if (unit.taxonomyType == "num:perShareItemType")
                            {
                                // Per-share units divide the currency label by shares, so the
                                // label must be a valid ISO 4217 code here as well.
                                sw.WriteLine($"<xbrli:unit id=\"{unit.unitID}\"><xbrli:divide><xbrli:unitNumerator><xbrli:measure>iso4217:{unit.currency}</xbrli:measure></xbrli:unitNumerator><xbrli:unitDenominator><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unitDenominator></xbrli:divide></xbrli:unit>");
                            }
                            else if (unit.taxonomyType == "num:areaItemType")
                            {
                                sw.WriteLine($"<xbrli:unit id=\"{unit.unitID}\"><xbrli:measure>utr:sqkm</xbrli:measure></xbrli:unit>");
                            }
                            else if (unit.taxonomyType == "xbrli:sharesItemType")
                            {
                                sw.WriteLine($"<xbrli:unit id=\"{unit.unitID}\"><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unit>");
                            }
                            else
                            {
                                // For monetary and other units the currency label is written after
                                // iso4217: verbatim. It must already be a three-letter code such
                                // as HKD, so a synthetic label from the relabelling loop must
                                // never reach this branch.
                                sw.WriteLine($"<xbrli:unit id=\"{unit.unitID}\"><xbrli:measure>iso4217:{unit.currency}</xbrli:measure></xbrli:unit>");
                            }
                        }
                    }

                    sw.WriteLine("</ix:resources>");
                  
                    // The header div closes here. Everything written after this line is the
                    // visible document plus the trailing hidden data divs.
                    sw.WriteLine("</ix:header></div>");


                    //body内容读取
                    var div_Section1 = document.DocumentNode.SelectSingleNode("//div[@class='Section1']");
                    //再读取最外层，部分样式挂在了父级
                    var bodyParent = div_Section1.ParentNode;

                    // Image and OLE_LINK1 nodes are collected from the template before any
                    // rewriting. Image start tags are rebuilt from these nodes after the body
                    // passes, and the OLE_LINK1 ids are renumbered through these references.
                    HtmlNodeCollection imgNodes = document.DocumentNode.SelectNodes("//img");
                    HtmlNodeCollection olLinkNodes = document.DocumentNode.SelectNodes("//*[@id='OLE_LINK1']");

                    // Tooltip text spans are removed first, so their text takes no part in
                    // getParentHtml's InnerText comparisons or in the plain text read into facts.
                    var toolTips = document.DocumentNode.SelectNodes("//span[@class='tooltiptext']");
                    if (toolTips != null)
                    {
                        foreach (var toolTip in toolTips)
                        {
                            toolTip.Remove();
                        }
                    }

                    // Spans whose class contains sanjiao_rightTop are removed for the same reason.
                    // The test is a substring match on the class attribute, so additional classes
                    // do not stop it.
                    var sanjiao_rightTop = document.DocumentNode.SelectNodes("//span[contains(@class,'sanjiao_rightTop')]");
                    if (sanjiao_rightTop != null)
                    {
                        foreach (var sanjiao_rightTop__item in sanjiao_rightTop)
                        {
                            sanjiao_rightTop__item.Remove();
                        }
                    }

                    var brs = document.DocumentNode.SelectNodes("//br");
                    if (brs != null)
                    {
                        foreach (var br in brs)
                        {
                            // Only br elements that carry attributes are removed. A bare br is
                            // kept and is later written as <br /> by the text fix-ups.
                            if (br.HasAttributes)
                            {
                                br.Remove();
                            }
                        }
                    }
                    // First data-id pass: for each id used on more than one node, the first node
                    // may lose its data-id. That happens when it has no data-x-id attribute of its
                    // own but contains a descendant that does. The merge pass below then starts
                    // from the next node with the id.
                    var data_ids = document.DocumentNode.SelectNodes("//*[@data-id]");
                    if (data_ids != null)
                    {
                        // Distinct ids are collected up front because each iteration re-queries
                        // the live document, where earlier removals have already taken effect.
                        var arr = data_ids.Select(a => a.Attributes["data-id"].Value).Distinct().ToList();
                        foreach (var item in arr)
                        {
                            // The XPath is built by concatenation, so an id containing a single
                            // quote breaks the query. Ids must stay free of quotes.
                            var nodes = document.DocumentNode.SelectNodes("//*[@data-id='" + item + "']");
                            if (nodes != null && nodes.Count > 1)
                            {
                                var firstNode = nodes[0];
                                if (firstNode.HasAttributes)
                                {
                                    if (firstNode.Attributes["data-x-id"] == null)
                                    {
                                        if (firstNode.InnerHtml.Contains("data-x-id"))
                                        {
                                            foreach (var attrItem in firstNode.Attributes)
                                            {
                                                if (attrItem.Name == "data-id")
                                                {
                                                    attrItem.Remove();
                                                    break;
                                                }
                                            }
                                        }
                                       
                                    }

                                }

                            }
                        }
                    }
                    //二次处理data-id的值
                    var data_ids_2 = document.DocumentNode.SelectNodes("//*[@data-id]");
                    if (data_ids_2 != null)
                    {
                        var arr_2 = data_ids_2.Select(a => a.Attributes["data-id"].Value).Distinct().ToList();
                        foreach (var item in arr_2)
                        {
                            var nodes = document.DocumentNode.SelectNodes("//*[@data-id='" + item + "']");
                            var compareData = allTaxonomyValue.Where(a => a.key == item).FirstOrDefault();
                            if (nodes != null && compareData == null)
                            {
                                foreach (var noteItems in nodes)
                                {
                                    if (noteItems.HasAttributes)
                                    {
                                        foreach (var attrItem in noteItems.Attributes)
                                        {
                                            if (attrItem.Name == "data-id")
                                            {
                                                attrItem.Remove();
                                                break;
                                            }
                                        }
                                    }


                                }
                            }
                            else
                            {
                                var taggedInfoList = new List<TagDataInfo>();
                                var compareValueDic = new Dictionary<string, string>();
                                // taggedInfoList records, per data id, the wrapper created for its
                                // first occurrence. compareValueDic keeps that wrapper's row HTML.
                                // nodeIndex counts the nodes visited, and compareIndex marks the
                                // next node to process.
                                int nodeIndex = 0;
                                var compareIndex = 0;

                                // nodes is the list queried before this loop. Rewriting a row's
                                // InnerHtml replaces that row's descendants, so later entries in
                                // this list may already be detached copies whose changes never
                                // reach the document.
                                foreach (var curNode in nodes)
                                {
                                    
                                    if (nodeIndex == compareIndex)
                                    {
                                        // Nodes inside a row already handled are skipped. After a
                                        // row is processed, compareIndex jumps by the number of
                                        // times the id text appears in that row. Example: a row
                                        // containing the id twice moves compareIndex from 0 to 2,
                                        // so node 1 is skipped and node 2 is processed next.
                                        if (curNode.HasAttributes)
                                        {
                                            foreach (var attrItem in curNode.Attributes)
                                            {
                                                // Only the data-id attribute drives this block, and
                                                // the break at its end stops the attribute loop
                                                // after one handling per node.
                                                if (attrItem.Name == "data-id")
                                                {
                                                    // data-x-id and nested-group-id are either copied
                                                    // onto the new wrapper or stripped from the copied
                                                    // HTML, so each ends up on one element only.
                                                    var nestedTagGroupID = "";
                                                    var dataXID = "";
                                                    if (curNode.Attributes["data-x-id"] != null)
                                                    {
                                                        dataXID = curNode.Attributes["data-x-id"].Value;
                                                    }
                                                    if (curNode.Attributes["nested-group-id"] != null)
                                                    {
                                                        // A node whose data-id and nested-group-id match a
                                                        // value that has this group as its fkey and no
                                                        // nestedType is left untouched by this pass. The
                                                        // nested-group pass further down handles it.
                                                        nestedTagGroupID = curNode.Attributes["nested-group-id"].Value;
                                                        var nestTextData = allTaxonomyValue.Where(a => a.ukey == attrItem.Value && a.fkey== nestedTagGroupID && string.IsNullOrEmpty(a.nestedType)).FirstOrDefault();
                                                        if (nestTextData != null)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    var taggedInfo = taggedInfoList.Where(a => a.dataID == attrItem.Value).FirstOrDefault();
                                                    if (taggedInfo != null)
                                                    {
                                                        //将本节点替换成存在的节点
                                                        if (taggedInfo.hNode.ParentNode != null && taggedInfo.hNode.ParentNode.Name != "td")
                                                        {
                                                            //当前所处行
                                                            var curParentHtml = getParentHtml(curNode);
                                                            var curCount = getMatchCount(curParentHtml.OuterHtml, attrItem.Value);
                                                            // compareIndex advances by every match in the row's
                                                            // outer HTML. A row that mentions the id in text as
                                                            // well as in attributes therefore skips more nodes.
                                                            compareIndex = compareIndex + curCount;
                                                            var curPlace = "";
                                                            // For p or div rows the content is appended as a
                                                            // span. Into a span wrapper, the row's inner HTML
                                                            // goes inside a plain span. Into any other wrapper,
                                                            // the whole row goes inside a display:block span
                                                            // that copies the row's class. The id attributes are
                                                            // stripped from the copy.
                                                            if (curParentHtml.Name == "p" || curParentHtml.Name == "div")
                                                            {

                                                                if (taggedInfo.hNode.Name == "span")
                                                                {

                                                                    // Removing data-id="…" and data-x-id="…" by text
                                                                    // replacement matches only attributes serialised
                                                                    // with double quotes and exactly this spacing.
                                                                    // Attributes added elsewhere in this method with
                                                                    // single quotes are not matched by it.
                                                                    if (!string.IsNullOrEmpty(dataXID))
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode("<span>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "</span>");
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }
                                                                    else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode("<span>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode("<span>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "") + "</span>");
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }

                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    // The class copied into the block span ends with a
                                                                    // trailing space inside the quotes. Only class is
                                                                    // copied; style and other attributes of the row are
                                                                    // dropped.
                                                                    curPlace = "<span style='display: block;' ";
                                                                    if (curParentHtml.HasAttributes)
                                                                    {
                                                                        foreach (var curParentHtm_attrItem in curParentHtml.Attributes)
                                                                        {
                                                                            if (curParentHtm_attrItem.Name == "class")
                                                                            {
                                                                                curPlace = curPlace + $" {curParentHtm_attrItem.Name}='{curParentHtm_attrItem.Value} '";
                                                                            }

                                                                        }
                                                                    }
                                                                    if (!string.IsNullOrEmpty(dataXID))
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode(curPlace + ">" + curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "</span>");
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }
                                                                    else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode(curPlace + ">" + curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // When the row has neither data-x-id nor a group id,
                                                                        // only data-id is stripped. Any other attribute in
                                                                        // the copied outer HTML is kept on the appended
                                                                        // element.
                                                                        var childNode = HtmlNode.CreateNode(curPlace + ">" + curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", "") + "</span>");

                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }

                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Rows that are not p or div, such as td, are
                                                                // appended without an extra span. A span wrapper
                                                                // receives the row's inner HTML, and any other
                                                                // wrapper receives the row's whole outer HTML.
                                                                if (taggedInfo.hNode.Name == "span")
                                                                {
                                                                    if (!string.IsNullOrEmpty(dataXID))
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode(curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", ""));
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }
                                                                    else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode(curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", ""));
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode(curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", ""));
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }

                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    if (!string.IsNullOrEmpty(dataXID))
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode(curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", ""));
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }
                                                                    else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode(curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", ""));
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        var childNode = HtmlNode.CreateNode(curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", ""));
                                                                        if (childNode != null)
                                                                        {
                                                                            taggedInfo.hNode.AppendChild(childNode);
                                                                        }
                                                                    }

                                                                }
                                                            }
                                                        }


                                                    
                                                    }
                                                    else
                                                    {
                                                        //本行元素格式化
                                                        var curParentHtml = getParentHtml(curNode);
                                                        var curCount = getMatchCount(curParentHtml.OuterHtml, attrItem.Value);
                                                        compareIndex = compareIndex + curCount;
                                                        var curPlace = "";
                                                        // displayCss starts as display:block, and the row's
                                                        // own style text is appended directly after it. A
                                                        // style attribute on the row therefore keeps its
                                                        // declarations but is now forced to block display.
                                                        var displayCss = "display: block;";
                                                        if (curParentHtml.Name == "p" || curParentHtml.Name == "div")
                                                        {
                                                            // For p or div rows the wrapper span takes over the
                                                            // row's attributes. style is appended to
                                                            // display:block and substituted for the
                                                            // [stylecontent] placeholder, class gets " tagged
                                                            // tooltip" added, and other attributes are copied.
                                                            // Example: class "MsoNormal" and style "margin:0"
                                                            // give a span with style 'display: block;margin:0'
                                                            // and class 'MsoNormal tagged tooltip'.
                                                            curPlace = "<span style='[stylecontent]' data-id='" + attrItem.Value + "' ";
                                                            if (!string.IsNullOrEmpty(dataXID))
                                                            {
                                                                curPlace = curPlace + " data-x-id='" + dataXID + "' ";
                                                            }
                                                            if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                            {
                                                                curPlace = curPlace + " nested-group-id='" + nestedTagGroupID + "' ";
                                                            }
                                                            if (curParentHtml.HasAttributes)
                                                            {
                                                                foreach (var curParentHtm_attrItem in curParentHtml.Attributes)
                                                                {
                                                                    if (curParentHtm_attrItem.Name == "style")
                                                                    {
                                                                        displayCss = displayCss + curParentHtm_attrItem.Value;
                                                                    }
                                                                    else if (curParentHtm_attrItem.Name == "class")
                                                                    {
                                                                        curPlace = curPlace + $" {curParentHtm_attrItem.Name}='{curParentHtm_attrItem.Value} tagged tooltip'";
                                                                    }
                                                                    else
                                                                    {
                                                                        curPlace = curPlace + $" {curParentHtm_attrItem.Name}='{curParentHtm_attrItem.Value}'";
                                                                    }
                                                                }
                                                            }
                                                         
                                                            // The placeholder lets the style attribute be
                                                            // written first, even though its final value is
                                                            // known only after all of the row's attributes have
                                                            // been read.
                                                            curPlace = curPlace.Replace("[stylecontent]", displayCss);
                                                            if (!string.IsNullOrEmpty(dataXID))
                                                            {
                                                                // The row's content goes into an inner display:block
                                                                // span with this id's attributes removed. The row
                                                                // element itself keeps its own attributes, including
                                                                // data-id if it had one.
                                                                curPlace = curPlace + " ><span style='display: block;'>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "</span></span>";
                                                            }
                                                            else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                            {
                                                                curPlace = curPlace + " ><span style='display: block;'>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span></span>";
                                                            }
                                                            else
                                                            {
                                                                curPlace = curPlace + " ><span style='display: block;'>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "") + "</span></span>";
                                                            }
                                                          
                                                            // Assigning InnerHtml re-parses the markup into new
                                                            // nodes. FirstChild, read below, is the new outer
                                                            // wrapper span.
                                                            curParentHtml.InnerHtml = curPlace;

                                                        }
                                                        else
                                                        {
                                                            if (curParentHtml.Name == "td" && curParentHtml.Attributes["data-id"] != null)
                                                            {
                                                                // A td that itself carries data-id keeps that
                                                                // attribute, and only the copies inside its content
                                                                // are removed. Its first content node is then
                                                                // recorded as the wrapper.
                                                                curParentHtml.InnerHtml = curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "");
                                                            }
                                                            else
                                                            {
                                                                if (!string.IsNullOrEmpty(dataXID))
                                                                {
                                                                    // checkHasDataID(row, id) is true when the row
                                                                    // already carries this same data-id. The content is
                                                                    // then wrapped in a bare span; otherwise it is
                                                                    // wrapped in a span with class "tagged tooltip" and
                                                                    // the id attributes. Either way the id stays on
                                                                    // exactly one element.
                                                                    if (checkHasDataID(curParentHtml, attrItem.Value))
                                                                    {
                                                                        curParentHtml.InnerHtml = "<span>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "</span>";
                                                                    }
                                                                    else
                                                                    {
                                                                        curParentHtml.InnerHtml = $"<span class='tagged tooltip' data-id='{attrItem.Value}' data-x-id='{dataXID}'>{curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "")}</span>";
                                                                    }

                                                                }
                                                                else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                {
                                                                    if (checkHasDataID(curParentHtml, attrItem.Value))
                                                                    {
                                                                        curParentHtml.InnerHtml = "<span>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>";
                                                                    }
                                                                    else
                                                                    {
                                                                        if (checkHasDataID(curParentHtml))
                                                                        {
                                                                            // When the row carries some other data-id, the
                                                                            // wrapper gets data-id but not nested-group-id. When
                                                                            // it carries none, the wrapper gets both.
                                                                            curParentHtml.InnerHtml = $"<span class='tagged tooltip' data-id='{attrItem.Value}'>{curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "")}</span>";
                                                                        }
                                                                        else
                                                                        {
                                                                            curParentHtml.InnerHtml = $"<span class='tagged tooltip' data-id='{attrItem.Value}' nested-group-id='{nestedTagGroupID}'>{curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "")}</span>";

                                                                        }
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    if (checkHasDataID(curParentHtml, attrItem.Value))
                                                                    {
                                                                        curParentHtml.InnerHtml = "<span>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "") + "</span>";
                                                                    }
                                                                    else
                                                                    {
                                                                        curParentHtml.InnerHtml = $"<span class='tagged tooltip' data-id='{attrItem.Value}'>{curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "")}</span>";
                                                                    }
                                                                }
                                                            }
                                                           
                                                        }

                                                        // compareValueDic.Add throws on a duplicate key. The
                                                        // taggedInfoList lookup above sends a repeated id to
                                                        // the merge branch, so each id reaches this line
                                                        // only once per pass.
                                                        compareValueDic.Add(attrItem.Value, curParentHtml.InnerHtml);
                                                        // hNode is the row's first child after the rewrite:
                                                        // the new wrapper span, or for a td with its own
                                                        // data-id, the td's first content node.
                                                        // attributeValue keeps the opening-tag text that was
                                                        // built.
                                                        taggedInfoList.Add(new TagDataInfo
                                                        {
                                                            dataID = attrItem.Value,
                                                            hNode = curParentHtml.FirstChild,
                                                            attributeValue = curPlace
                                                        });


                                                    }
                                                    if (curNode != null && curNode.ParentNode != null)
                                                    {
                                                        // If the parent element carries the same
                                                        // nested-group-id, the attribute is removed from
                                                        // this node, so the group id stays on the outer
                                                        // element only.
                                                        foreach (HtmlAttribute parent_att_item in curNode.ParentNode.Attributes)
                                                        {
                                                            if (parent_att_item.Name == "nested-group-id")
                                                            {
                                                                if (curNode.ParentNode.Attributes["nested-group-id"].Value == nestedTagGroupID)
                                                                {
                                                                    curNode.Attributes["nested-group-id"].Remove();
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // This break ends the attribute loop after data-id
                                                    // is handled. Attribute collections must not be
                                                    // enumerated further after an attribute has been
                                                    // removed.
                                                    break;
                                                }
                                            }
                                        }

                                    }





                                    nodeIndex = nodeIndex + 1;
                                }

                                // Cleanup after merging: the first node still carrying the id
                                // keeps its wrapper, and the row of every later node with the id
                                // is removed, since its content now lives inside that wrapper.
                                var taggedInfoNestList = new List<TagDataInfo>();
                                var nestNodes = document.DocumentNode.SelectNodes("//*[@data-id='" + item + "']");
                                if (nestNodes != null)
                                {
                                    // nestNodes is re-queried after the merge, so it reflects the
                                    // rewritten rows and the copies appended into wrappers.
                                    foreach (var nestNode in nestNodes)
                                    {
                                        if (nestNode.HasAttributes)
                                        {
                                            foreach (var attrItem in nestNode.Attributes)
                                            {
                                                if (attrItem.Name == "data-id")
                                                {
                                                    var nestedTagGroupID = "";
                                                    if (nestNode.Attributes["nested-group-id"] != null)
                                                    {
                                                        nestedTagGroupID = nestNode.Attributes["nested-group-id"].Value;
                                                        // This uses the same skip test as the merge pass.
                                                        // Nodes that belong to a plain-text nested group are
                                                        // not removed or reset here.
                                                        var nestTextData = allTaxonomyValue.Where(a => a.ukey == attrItem.Value && a.fkey == nestedTagGroupID && string.IsNullOrEmpty(a.nestedType)).FirstOrDefault();
                                                        if (nestTextData != null)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    // The list is empty when the first node is met, so
                                                    // the first node falls through to the keep branch
                                                    // and every later one is removed.
                                                    var node_taggedInfo = taggedInfoNestList.Where(a => a.dataID == attrItem.Value).FirstOrDefault();
                                                    if (node_taggedInfo != null)
                                                    {
                                                        var removeParentHtml = getParentHtml(nestNode);
                                                        removeParentHtml.Remove();
                                                        break;
                                                    }
                                                    //当前所处行
                                                    var curParentHtml = getParentHtml(nestNode);
                                                    var taggedInfo = taggedInfoList.Where(a => a.dataID == attrItem.Value).FirstOrDefault();
                                                    if (taggedInfo != null)
                                                    {
                                                        // Stripping data-id="…" from the wrapper's InnerHtml
                                                        // removes the copies inside the merged content but
                                                        // keeps the attribute on the wrapper itself. The
                                                        // wrapper stays the single carrier of the id.
                                                        taggedInfo.hNode.InnerHtml = taggedInfo.hNode.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "");
                                                    }
                                                    else
                                                    {
                                                        curParentHtml.InnerHtml = compareValueDic[attrItem.Value];
                                                    }
                                                    taggedInfoNestList.Add(new TagDataInfo
                                                    {
                                                        dataID = attrItem.Value
                                                    });
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                            }


                        }

                    }
                    //第二次写顶级内嵌节点
                    var nested_ids = document.DocumentNode.SelectNodes("//*[@nested-group-id]");

                    if (nested_ids != null)
                    {
                        // Nested pass: each group id is handled once, so the group's nodes are
                        // merged the same way data ids were above.
                        var arr_2 = nested_ids.Select(a => a.Attributes["nested-group-id"].Value).Distinct().ToList();
                        foreach (var item in arr_2)
                        {
                            // As with data ids, the group id goes into the XPath between single
                            // quotes and must not contain one.
                            var nodes = document.DocumentNode.SelectNodes("//*[@nested-group-id='" + item + "']");
                            //当某个innerTag被删除后，整个节点取消内嵌关系，所以nested_tag无该值
                            //原则上该节点内是有data-id的属性，不能断开
                            var compareData = allTaxonomyValue.Where(a => a.fkey == item).FirstOrDefault();
                            // A group id with no taxonomy value whose fkey equals it is dissolved:
                            // data-id is stripped from its nodes. nested-group-id stays in place
                            // until the final attribute cleanup.
                            if (nodes != null && compareData == null)
                            {
                                foreach (var noteItems in nodes)
                                {
                                    if (noteItems.HasAttributes)
                                    {
                                        foreach (var attrItem in noteItems.Attributes)
                                        {
                                            if (attrItem.Name == "data-id")
                                            {
                                                attrItem.Remove();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (nodes != null && nodes.Count > 1)
                            {
                                //当存在多个considertion时处理将第一个作为外置容器，后续作为内部容器内嵌
                                var hTMLTxt = "";
                                // When the group spans several nodes, the first node's row becomes
                                // the outer wrapper, recorded in taggedInfoNestList under the
                                // group id. Each later node's row content is appended into it.
                                var taggedInfoNestList = new List<TagDataInfo>();
                                var compareValueDic = new Dictionary<string, string>();
                                // compareIndex and ukeyList are only accumulated here. Nothing in
                                // this method reads them to skip nodes, unlike nodeIndex and
                                // compareIndex in the data-id pass.
                                var compareIndex = 0;
                                var ukeyList = new List<string>();
                                foreach (var curNode in nodes)
                                {
                                    if (curNode.HasAttributes)
                                    {
                                        foreach (var attrItem in curNode.Attributes)
                                        {
                                            if (attrItem.Name == "data-id")
                                            {
                                                // Group members are recognised by their data-id
                                                // attribute. A node with only nested-group-id is
                                                // never merged here.
                                                var nestedTagGroupID = "";
                                                var isInnerTag = false;
                                                if (curNode.Attributes["nested-group-id"] != null)
                                                {
                                                    nestedTagGroupID = curNode.Attributes["nested-group-id"].Value;
                                                    // isInnerTag marks a member whose value has
                                                    // nestedType "inner". Such a row is copied whole
                                                    // with class "tagged tooltip nested-tagged inner-tag
                                                    // notRemove" and keeps its data-id. It stays a
                                                    // separate fact inside the outer one and survives
                                                    // the removal pass below.
                                                    var nestTextData = allTaxonomyValue.Where(a => a.fkey == item && a.ukey == attrItem.Value && a.nestedType=="inner").FirstOrDefault();
                                                    if (nestTextData != null)
                                                    {
                                                        isInnerTag = true;
                                                    }

                                                }
                                                

                                                // The lookup uses the node's own group id, which is
                                                // the id being processed because the nodes were
                                                // selected by it.
                                                var node_taggedInfo = taggedInfoNestList.Where(a => a.dataID == nestedTagGroupID).FirstOrDefault();
                                                if (node_taggedInfo != null)
                                                {
                                                    //当前所处行
                                                    if (node_taggedInfo.hNode.ParentNode != null && node_taggedInfo.hNode.ParentNode.Name != "td")
                                                    {

                                                        // getParentHtml gives the row for this member: the
                                                        // outermost ancestor whose text is exactly this
                                                        // node's text.
                                                        var curParentHtml = getParentHtml(curNode);
                                                        var curPlace = "";
                                                        if (curParentHtml.Name == "p" || curParentHtml.Name == "div")
                                                        {
                                                            if (hTMLTxt.Contains(curParentHtml.InnerHtml) && curParentHtml.InnerText != "&nbsp;")
                                                            {
                                                                break;
                                                            }
                                                            // hTMLTxt.Contains is a substring test. A row whose
                                                            // inner HTML already appears anywhere in the
                                                            // appended text is treated as merged, except rows
                                                            // whose text is "&nbsp;".
                                                            hTMLTxt = hTMLTxt + " " + curParentHtml.InnerHtml;
                                                            compareIndex = compareIndex + 1;
                                                            ukeyList.Add(curParentHtml.InnerHtml);

                                                            // Appended rows become block spans, so each merged p
                                                            // or div still starts on its own line inside the
                                                            // wrapper.
                                                            curPlace = "<span style='display: block;' ";
                                                            if (curParentHtml.HasAttributes)
                                                            {
                                                                foreach (var curParentHtm_attrItem in curParentHtml.Attributes)
                                                                {
                                                                    if (curParentHtm_attrItem.Name == "class")
                                                                    {
                                                                        curPlace = curPlace + $" {curParentHtm_attrItem.Name}='{curParentHtm_attrItem.Value} '";
                                                                    }

                                                                }
                                                            }
                                                            if (isInnerTag)
                                                            {

                                                                // The inner tag is copied with its full outer HTML,
                                                                // so it keeps data-id and nested-group-id for the
                                                                // later builders. SetAttributeValue replaces any
                                                                // existing class.
                                                                var childNode = HtmlNode.CreateNode(curParentHtml.OuterHtml);
                                                                childNode.SetAttributeValue("class", "tagged tooltip nested-tagged inner-tag notRemove");
                                                                var childNode2 = HtmlNode.CreateNode(curPlace + ">" + childNode.OuterHtml + "</span>");
                                                                if (childNode2 != null)
                                                                {
                                                                    node_taggedInfo.hNode.AppendChild(childNode2);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A non-inner member contributes only its content,
                                                                // with the id and group attributes stripped. Its
                                                                // text joins the outer fact instead of forming its
                                                                // own element.
                                                                var childNode = HtmlNode.CreateNode(curPlace + ">" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                if (childNode != null)
                                                                {
                                                                    node_taggedInfo.hNode.AppendChild(childNode);
                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // This branch applies when the row sits in a p whose
                                                            // text occurs in this tag's cell value, as tested by
                                                            // checkIsContains. Only the row's content is
                                                            // appended, not the whole p.
                                                            if (curParentHtml.ParentNode != null && curParentHtml.ParentNode.Name == "p" && checkIsContains(allTaxonomyValue, attrItem.Value, curParentHtml.ParentNode.InnerText))
                                                            {
                                                                if (hTMLTxt.Contains(curParentHtml.InnerHtml) && curParentHtml.InnerText != "&nbsp;")
                                                                {
                                                                    break;
                                                                }
                                                                //如果全部的内容就是该tag的，直接外包
                                                                if (curParentHtml.ParentNode.ChildNodes[curParentHtml] > 0)
                                                                {
                                                                    // ChildNodes[node] returns the row's index inside
                                                                    // its p. A row that is not the first child is
                                                                    // appended inline in a plain span, and the first
                                                                    // child is appended as a display:block span.
                                                                    hTMLTxt = hTMLTxt + " " + curParentHtml.InnerHtml;
                                                                    var childNode = HtmlNode.CreateNode("<span>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                    if (childNode != null)
                                                                    {
                                                                        node_taggedInfo.hNode.AppendChild(childNode);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    hTMLTxt = hTMLTxt + " " + curParentHtml.ParentNode.InnerHtml;
                                                                    var childNode = HtmlNode.CreateNode("<span style='display: block;'>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                    if (childNode != null)
                                                                    {
                                                                        node_taggedInfo.hNode.AppendChild(childNode);
                                                                    }
                                                                }
                                                                   

                                                                compareIndex = compareIndex + 1;
                                                                ukeyList.Add(curParentHtml.InnerHtml);

                                                            }
                                                            else
                                                            {
                                                                // In all other cases the whole row element is
                                                                // appended. An inner tag keeps its attributes under
                                                                // the fixed inner-tag class; any other member has
                                                                // its id attributes stripped.
                                                                hTMLTxt = hTMLTxt + " " + curParentHtml.InnerHtml;
                                                                if (isInnerTag)
                                                                {
                                                                    var childNode = HtmlNode.CreateNode(curParentHtml.OuterHtml);
                                                                    childNode.SetAttributeValue("class", "tagged tooltip nested-tagged inner-tag notRemove");

                                                                    if (childNode != null)
                                                                    {
                                                                        node_taggedInfo.hNode.AppendChild(childNode);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    var childNode = HtmlNode.CreateNode(curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", ""));

                                                                    if (childNode != null)
                                                                    {
                                                                        node_taggedInfo.hNode.AppendChild(childNode);
                                                                    }
                                                                }
                                                                compareIndex = compareIndex + 1;
                                                                ukeyList.Add(curParentHtml.InnerHtml);

                                                            }
                                                          
                                                        }
                                                    }


                                                }
                                                else
                                                {
                                                    //当前所处行
                                                    var curParentHtml = getParentHtml(curNode);
                                                    // First node of the group: its row is rewritten into
                                                    // a wrapper, as in the data-id pass, but recorded
                                                    // under the group id. Unlike there, hTMLTxt is
                                                    // extended without a separating space.
                                                    hTMLTxt = hTMLTxt + curParentHtml.InnerHtml;
                                                    var curPlace = "";
                                                    var displayCss = "display: block;";
                                                    if (curParentHtml.Name == "p" || curParentHtml.Name == "div")
                                                    {

                                                        if (curParentHtml.Attributes["data-id"] != null)
                                                        {
                                                            // A row that already carries data-id gets a wrapper
                                                            // without repeating the id, so the id stays on one
                                                            // element.
                                                            curPlace = "<span style='[stylecontent]'";
                                                        }
                                                        else
                                                        {
                                                            curPlace = "<span style='[stylecontent]' data-id='" + attrItem.Value + "' ";

                                                            if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                            {
                                                                curPlace = curPlace + " nested-group-id='" + nestedTagGroupID + "' ";
                                                            }
                                                        }
                                                       
                                                        if (curParentHtml.HasAttributes)
                                                        {
                                                            foreach (var curParentHtm_attrItem in curParentHtml.Attributes)
                                                            {
                                                                if (curParentHtm_attrItem.Name == "style")
                                                                {
                                                                    displayCss = displayCss + curParentHtm_attrItem.Value;
                                                                }
                                                                else if (curParentHtm_attrItem.Name == "class")
                                                                {
                                                                    curPlace = curPlace + $" {curParentHtm_attrItem.Name}='{curParentHtm_attrItem.Value} tagged tooltip'";
                                                                }
                                                                else
                                                                {
                                                                    curPlace = curPlace + $" {curParentHtm_attrItem.Name}='{curParentHtm_attrItem.Value}'";
                                                                }
                                                            }
                                                        }
                                                        // The row's style is appended to display:block and
                                                        // substituted for the placeholder, exactly as in the
                                                        // data-id pass.
                                                        curPlace = curPlace.Replace("[stylecontent]", displayCss);
                                                        // The inner span has no block style here, unlike the
                                                        // data-id pass, so the merged content keeps its
                                                        // inline flow inside the block wrapper.
                                                        curPlace = curPlace + " ><span>" + curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span></span>";
                                                        curParentHtml.InnerHtml = curPlace;

                                                    }
                                                    else
                                                    {
                                                        // A td carrying data-id keeps its attributes, and
                                                        // only the copies of the id and group attributes
                                                        // inside its content are removed.
                                                        if (curParentHtml.Name == "td" && curParentHtml.Attributes["data-id"] != null)
                                                        {
                                                            curParentHtml.InnerHtml = curParentHtml.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "");
                                                        }
                                                        else
                                                        {
                                                            if (curParentHtml.Attributes["data-id"] != null)
                                                            {
                                                                // Other rows get their own outer HTML wrapped inside
                                                                // themselves, so the row element appears twice: once
                                                                // as the container and once as the copied first
                                                                // child.
                                                                curParentHtml.InnerHtml = "<span>" + curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>";

                                                            }
                                                            else
                                                            {
                                                                // The wrapper here always carries both data-id and
                                                                // nested-group-id with class "tagged tooltip".
                                                                curParentHtml.InnerHtml = $"<span class='tagged tooltip' data-id='{attrItem.Value}' nested-group-id='{nestedTagGroupID}'>{curParentHtml.OuterHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "")}</span>";
                                                            }
                                                        }
                                                    }

                                                    compareValueDic.Add(attrItem.Value, curParentHtml.InnerHtml);
                                                    // compareValueDic is keyed by the data-id, while
                                                    // taggedInfoNestList is keyed by the group id that
                                                    // later members look up.
                                                    taggedInfoNestList.Add(new TagDataInfo
                                                    {
                                                        dataID = nestedTagGroupID,
                                                        hNode = curParentHtml.FirstChild,
                                                        attributeValue = curPlace
                                                    });
                                                    compareIndex = compareIndex + 1;
                                                    ukeyList.Add(curParentHtml.InnerHtml);
                                                }
                                                // One data-id per node is handled, and the break
                                                // leaves the attribute loop before the collection is
                                                // enumerated again.
                                                break;
                                            }
                                        }
                                    }
                                }


                                //本次替换里已有替换数据，第一个将放在第一个span中，后续将其插入span中，后续节点如需行换，处理彻底和后续逻辑分离
                                var taggedInfoNestList2 = new List<TagDataInfo>();
                                // Cleanup for the group: the first node keeps its wrapper, with
                                // the members' ids stripped from the wrapper's inner HTML. Each
                                // later node has its row removed unless the row's class contains
                                // notRemove, which protects the inner-tag copies appended above.
                                var nestNodes = document.DocumentNode.SelectNodes("//*[@nested-group-id='" + item + "']");
                                if (nestNodes != null)
                                {
                                    foreach (var nestNode in nestNodes)
                                    {
                                        if (nestNode.HasAttributes)
                                        {
                                            foreach (var attrItem in nestNode.Attributes)
                                            {
                                                if (attrItem.Name == "data-id")

                                                {
                                                    var nestedTagGroupID = "";
                                                    if (nestNode.Attributes["nested-group-id"] != null)
                                                    {
                                                        nestedTagGroupID = nestNode.Attributes["nested-group-id"].Value;
                                                    }


                                                    var node_taggedInfo = taggedInfoNestList2.Where(a => a.dataID == nestedTagGroupID).FirstOrDefault();
                                                    if (node_taggedInfo != null)
                                                    {
                                                        //当前所处行
                                                        var curParentHtml = getParentHtml(nestNode);
                                                        // The class test is a substring match, so any class
                                                        // value containing notRemove protects the row.
                                                        if (curParentHtml.Attributes["class"] != null)
                                                        {
                                                            if (curParentHtml.Attributes["class"].Value.Contains("notRemove"))
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        curParentHtml.Remove();
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        //当前所处行
                                                        var curParentHtml = getParentHtml(nestNode);
                                                        var taggedInfo = taggedInfoNestList.Where(a => a.dataID == nestedTagGroupID).FirstOrDefault();
                                                        if (taggedInfo != null)
                                                        {
                                                            // Stripping the data-id and nested-group-id text
                                                            // from the wrapper's InnerHtml removes the copies
                                                            // inside its content. The wrapper's own attributes
                                                            // are kept, because InnerHtml covers only the
                                                            // content.
                                                            taggedInfo.hNode.InnerHtml = taggedInfo.hNode.InnerHtml.Replace("data-id=\"" + attrItem.Value + "\"", "").Replace("nested-group-id=\"" + item + "\"", "");
                                                        }
                                                        else
                                                        {
                                                            curParentHtml.InnerHtml = compareValueDic[nestedTagGroupID];
                                                        }

                                                        // Only the group id is recorded, so every later node
                                                        // of the same group takes the removal branch.
                                                        taggedInfoNestList2.Add(new TagDataInfo
                                                        {
                                                            dataID = nestedTagGroupID
                                                        });
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }


                        }

                    }


                    var ps = document.DocumentNode.SelectNodes("//p");
                    if (ps != null)
                    {
                        foreach (var p_item in ps)
                        {
                            // Paragraph cleanup: a p that has no attributes and an empty InnerText
                            // is removed. A p with attributes is kept even when it is empty, so
                            // its spacing stays in the layout.
                            if (string.IsNullOrEmpty(p_item.InnerText) && !p_item.HasAttributes)
                            {
                                p_item.Remove();
                            }
                            else
                            {
                                //两者都有值的状态下
                                if (!string.IsNullOrEmpty(p_item.InnerText))
                                {
                                    // InnerText keeps entities undecoded, so a p whose whole text
                                    // is the entity "&nbsp;" is detected here. When that entity is
                                    // its only child, it becomes <br />, so the blank line
                                    // survives the later &nbsp;-to-space replacement.
                                    if (p_item.InnerText == "&nbsp;")
                                    {
                                        if (p_item.HasChildNodes && p_item.ChildNodes.Count == 1)
                                        {
                                            p_item.InnerHtml = p_item.InnerHtml.Replace("&nbsp;", "<br />");
                                        }
                                    }
                                }
                                // Only the second attribute in document order is inspected. When
                                // its value equals this exact margin text it is replaced by the
                                // fixed alternative value; any other value is left as it is.
                                if (p_item.HasAttributes && p_item.Attributes.Count > 1)
                                {
                                    if (p_item.Attributes[1].Value == "margin-top:4.55pt;margin-left:53.15pt;")
                                    {
                                        p_item.Attributes[1].Value = "margin-top:18.55pt;margin-left:53.15pt;";
                                    }
                                }



                            }
                        }
                    }

                    if (olLinkNodes != null)
                    {
                        foreach (var olLinkNode in olLinkNodes)
                        {
                            if (olLinkNode.HasAttributes)
                            {
                                foreach (var olLinkNode_att in olLinkNode.Attributes)
                                {
                                    if (olLinkNode_att.Name == "id")
                                    {
                                        // Every element whose id is OLE_LINK1 gets its own "ird_"
                                        // + GUID id, so the output carries no repeated id.
                                        olLinkNode_att.Value = "ird_" + Guid.NewGuid().ToString();
                                    }
                                }
                            }

                        }
                    }





                    var imgStrList = new List<string>();
                    if (imgNodes != null)
                    {
                        foreach (var imgNode in imgNodes)
                        {
                            // divNode is read here but plays no part in building the image tag
                            // string.
                            var divNode = imgNode.ParentNode;

                            // 获取 img 节点的所有属性
                            if (imgNode.HasAttributes)
                            {
                                // Each img start tag is rebuilt as a string with its attributes in
                                // double quotes. After serialisation, each such string in the body
                                // is replaced by the same text with ">" changed to "/>", which
                                // makes the tags self-closing.
                                var head = "<img";
                                foreach (HtmlAttribute attribute in imgNode.Attributes)
                                {
                                    // The rebuilt string must match the serialised body character
                                    // for character. Attribute values are inserted as stored, so a
                                    // tag with entities or with different quoting is not replaced,
                                    // and every ">" inside the string, including any in attribute
                                    // values, is changed.
                                    head = head + $" {attribute.Name}=\"{attribute.Value}\"";
                                }
                                head = head + $">";
                                imgStrList.Add(head);
                            }

                        }
                    }

                    // Only the first node per data-id keeps the attribute, and later ones lose it.
                    // This makes every data-id unique before the ToDictionary call below, which
                    // would throw on a duplicate key.
                    var data_ids_3 = document.DocumentNode.SelectNodes("//*[@data-id]");
                    if (data_ids_3 != null)
                    {
                        var arr_2 = data_ids_3.Select(a => a.Attributes["data-id"].Value).Distinct().ToList();
                        foreach (var item in arr_2)
                        {
                            var nodes = document.DocumentNode.SelectNodes("//*[@data-id='" + item + "']");
                            var settingNode = true;

                            if (nodes != null)
                            {
                                foreach (var noteItems in nodes)
                                {
                                    // settingNode is true only for the first node of each id in
                                    // document order. The continue keeps that node's attribute.
                                    if (settingNode)
                                    {
                                        settingNode = false;
                                        continue;
                                    }
                                    else
                                    {
                                        if (noteItems.HasAttributes)
                                        {
                                            foreach (var attrItem in noteItems.Attributes)
                                            {
                                                if (attrItem.Name == "data-id")
                                                {
                                                    attrItem.Remove();
                                                    break;
                                                }
                                            }
                                        }


                                    }

                                }
                            }
                        }
                    }

                    // The same rule applies to nested-group-id, so each group id survives on its
                    // first node only.
                    var nested_ids_2 = document.DocumentNode.SelectNodes("//*[@nested-group-id]");
                    if (nested_ids_2 != null)
                    {
                        var arr_2 = nested_ids_2.Select(a => a.Attributes["nested-group-id"].Value).Distinct().ToList();
                        foreach (var item in arr_2)
                        {
                            var nodes = document.DocumentNode.SelectNodes("//*[@nested-group-id='" + item + "']");
                            var settingNode = true;

                            if (nodes != null)
                            {
                                foreach (var noteItems in nodes)
                                {
                                    if (settingNode)
                                    {
                                        settingNode = false;
                                        continue;
                                    }
                                    else
                                    {

                                        if (noteItems.HasAttributes)
                                        {
                                            foreach (var attrItem in noteItems.Attributes)
                                            {
                                                if (attrItem.Name == "nested-group-id")
                                                {
                                                    attrItem.Remove();
                                                    break;
                                                }
                                            }
                                        }


                                    }



                                }
                            }
                        }
                    }

                    //原多次调用HTMLAppend会导致部分tag丢失，没啥必要，先将未插入的属性全部收集插入，后续再分开属性插入，单独处理样式
                    HtmlNodeCollection nodes_2 = document.DocumentNode.SelectNodes("//*[@data-id]");
                    var htmlList = new Dictionary<string, HtmlNode>();
                    if (nodes_2 != null)
                    {

                        // Empty data-id values get a random GUID key, so several empty ids cannot
                        // collide. Those nodes match no taxonomy key and are never built.
                        htmlList = nodes_2.ToDictionary(x => x.Attributes["data-id"].Value == "" ? Guid.NewGuid().ToString() : x.Attributes["data-id"].Value, x => x);
                    }

                    // nestedHtmlList maps each group id to its first node in document order, which
                    // is the container the nested builder writes into.
                    var nestedHtmlList = new Dictionary<string, HtmlNode>();
                    HtmlNodeCollection nestedNodes = document.DocumentNode.SelectNodes("//*[@nested-group-id]");
                    if (nestedNodes != null)
                    {
                        foreach (var nestNode in nestedNodes)
                        {

                            // Empty group ids and repeated ones are skipped, so the first node per
                            // group wins.
                            if (nestNode.Attributes["nested-group-id"].Value == "" || nestedHtmlList.ContainsKey(nestNode.Attributes["nested-group-id"].Value))
                            {
                                continue;
                            }
                            else
                            {
                                nestedHtmlList.Add(nestNode.Attributes["nested-group-id"].Value, nestNode);
                            }
                        }
                    }


                    // buildIXbrlInfo fills originalValues with the plain text of each data-id host
                    // under the value's key. The data-x-id and nested builders read it through
                    // their fkey, which is why phase 1 must run before phases 2 and 3.
                    var originalValues = new List<OriginalValue>();

                    //1.找到单纯的独立的HTML标准节点
                    foreach (var item in allTaxonomyValue)
                    {
                        // Phase 1: each value whose key names a surviving data-id node is built on
                        // that node. Values without a node, such as setZero ones or ids removed
                        // during merging, get no body fact.
                        if (!htmlList.ContainsKey(item.key))
                        {
                            continue;
                        }
                        var node = htmlList[item.key];
                        if (node == null)
                        {
                            continue;
                        }
                        // The value is skipped when some record has this key as its ukey, a
                        // non-empty fkey and a nestedType other than "inner", and this value's own
                        // fkey names a group container. The later passes then write it.
                        var nestedRecord = allTaxonomyValue.Where(a => a.ukey == item.key && !string.IsNullOrEmpty(a.fkey) && a.nestedType != "inner").FirstOrDefault();
                        if (nestedRecord != null)
                        {
                            if (nestedHtmlList.ContainsKey(item.fkey))
                            {
                                continue;
                            }
                        }
                        var addSpan = true;

                        // A value that is the parent (fkey) of another value is written with
                        // needSpan false. Its fact markup then goes straight into the host without
                        // a wrapping span.
                        var childRecord = allTaxonomyValue.Where(a => a.fkey == item.key).FirstOrDefault();
                        if (childRecord != null)
                        {
                            addSpan = false;
                        }
                        // The attribute name "data-id" tells the builder to replace the content
                        // with plain text and record it. ukey is the value's own key.
                        buildIXbrlInfo(node, item, taxonomyList, unitList, dic, curScale, periodInfoList, editList, addSpan, "data-id", originalValues, item.key);
                    }


                    var htmlList_D = new Dictionary<string, HtmlNode>();
                    HtmlNodeCollection data_x_ids = document.DocumentNode.SelectNodes("//*[@data-x-id]");
                    if (data_x_ids != null)
                    {

                        // data-x-id values are keyed the same way. ToDictionary throws when two
                        // nodes share a non-empty data-x-id, because no deduplication pass ran for
                        // this attribute.
                        htmlList_D = data_x_ids.ToDictionary(x => x.Attributes["data-x-id"].Value == "" ? Guid.NewGuid().ToString() : x.Attributes["data-x-id"].Value, x => x);
                    }

                    // Phase 2 covers values that have a parent (fkey). The ukey passed is the
                    // parent key, so buildIXbrlInfoMTag reads the parent's recorded plain text to
                    // decide sign and format.
                    var m_allTaxonomyValue = allTaxonomyValue.Where(a => !string.IsNullOrEmpty(a.fkey)).ToList();
                    //2.找到拥有innertext内联的tag节点，优先处理
                    foreach (var item in m_allTaxonomyValue)
                    {
                        if (!htmlList_D.ContainsKey(item.key))
                        {
                            continue;
                        }
                        var node = htmlList_D[item.key];
                        if (node == null)
                        {
                            continue;
                        }
                        // needSpan is passed as true, but buildIXbrlInfoMTag always wraps its
                        // facts in a span whatever this flag says.
                        buildIXbrlInfoMTag(node, item, taxonomyList, unitList, dic, curScale, periodInfoList, editList, true, "data-x-id", originalValues, item.fkey);
                    }

                    //3.找到拥有nested的内联tag节点
                    foreach (var taxonomyValue in m_allTaxonomyValue)
                    {
                        if (!nestedHtmlList.ContainsKey(taxonomyValue.fkey))
                        {
                            continue;
                        }
                        // Inner members are skipped here. They were copied as separate tagged
                        // elements during merging and are built by the earlier phases.
                        if (taxonomyValue.nestedType == "inner")
                        {
                            continue;
                        }
                        var node = nestedHtmlList[taxonomyValue.fkey];
                        if (node == null)
                        {
                            continue;
                        }
                        // Phase 3 runs after phase 2, so any facts already built inside the group
                        // container end up nested in the group's ix:nonNumeric.
                        buildIXbrlInfoNTag(node, taxonomyValue, taxonomyList, unitList, dic, curScale, periodInfoList, editList, true, "nested-group-id", originalValues, taxonomyValue.fkey);
                    }

                    var data_Nodes = document.DocumentNode.SelectNodes("//*[@data-id]");
                    if (data_Nodes != null)
                    {
                        foreach (var item in data_Nodes)
                        {
                            // After building, the marker attributes data-id and nested-group-id
                            // are removed from every remaining node, so neither reaches the
                            // output.
                            var curStyle = item.Attributes["class"];
                            if (item.HasAttributes)
                            {
                                foreach (var attrItem in item.Attributes)
                                {
                                    if (attrItem.Name == "data-id")
                                    {
                                        attrItem.Remove();
                                        break;
                                    }
                                }
                            }
                        }
                    }


                    var nested_Nodes = document.DocumentNode.SelectNodes("//*[@nested-group-id]");
                    if (nested_Nodes != null)
                    {
                        foreach (var item in nested_Nodes)
                        {
                            var curStyle = item.Attributes["class"];
                            if (item.HasAttributes)
                            {
                                foreach (var attrItem in item.Attributes)
                                {
                                    if (attrItem.Name == "nested-group-id")
                                    {
                                        attrItem.Remove();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    var cols_CH = document.DocumentNode.SelectNodes("//col");
                    if (cols_CH != null)
                    {
                        foreach (var col_CH in cols_CH)
                        {
                            // Each col element without child nodes is removed.
                            if (!col_CH.HasChildNodes)
                            {
                                col_CH.Remove();
                            }
                        }
                    }

                    var bodyNodes = "";
                    foreach (HtmlNode node in bodyParent.ChildNodes)
                    {

                        // Only div children of the Section1 parent are written. Each is rebuilt
                        // with its attributes in single quotes followed by its inner HTML, so text
                        // or other elements sitting directly under that parent are dropped.
                        if (node.Name == "div")
                        {
                            var tempNode = "<div ";
                            if (node.HasAttributes)
                            {
                                foreach (HtmlAttribute item in node.Attributes)
                                {
                                    // Attribute values are inserted unescaped between single
                                    // quotes, so a value containing a single quote would end the
                                    // attribute early.
                                    tempNode = tempNode + $" {item.Name}='{item.Value}'";
                                }
                            }
                            tempNode = tempNode + ">";
                            tempNode = tempNode + node.InnerHtml;
                            tempNode = tempNode + "</div>";
                            bodyNodes = bodyNodes + tempNode;
                        }
                    }
                    //替换图片字符
                    foreach (var img_Item in imgStrList)
                    {
                        // The replacement text is never null, so the null-coalescing fallback is
                        // not reached.
                        bodyNodes = bodyNodes.Replace(img_Item, img_Item.Replace(">", "/>") ?? "");
                    }
                    // Plain-text fix-ups for XHTML: &nbsp; becomes a space and &#xa0; becomes <br
                    // />, br tags become self-closing, border widths of 1 and 2 without units get
                    // px, and empty class attributes are removed. These replacements hit any
                    // matching text in the markup, including text inside fact values.
                    var bodyContent = bodyNodes.Replace("&nbsp;", " ").Replace("<br style='clear:both;page-break-before:always'>", "<br style='clear:both;page-break-before:always' />").Replace("<br>", "<br />").Replace("&#xa0;", "<br />").Replace("border-bottom-width:1", "border-bottom-width:1px").Replace("border-right-width:1", "border-right-width:1px").Replace("border-top-width:1", "border-top-width:1px").Replace("border-left-width:1", "border-left-width:1px").Replace("border-bottom-width:2", "border-bottom-width:2px").Replace("border-right-width:2", "border-right-width:2px").Replace("border-top-width:2", "border-top-width:2px").Replace("border-left-width:2", "border-left-width:2px").Replace("<br style=\"clear:both;page-break-before:always\">", "<br />").Replace("class=\"\"", "");
                    //替换节点大小写
                    bodyContent = bodyContent.Replace("nonnumeric", "nonNumeric").Replace("nonfraction", "nonFraction").Replace("contextref", "contextRef").Replace("unitref", "unitRef");
                    // The parser writes element and attribute names in lower case, which the
                    // lower-case ix:nonfraction checks elsewhere in this file rely on. The line
                    // above restores the camelCase Inline XBRL names before replaceTraceId strips
                    // data-trace-id attributes.
                    bodyContent = replaceTraceId(bodyContent);
                    sw.WriteLine(bodyContent);

                    RolloverBasicInfo rolloverBasic = new RolloverBasicInfo();
                    // filetype is 1 when tType is "T" and 2 otherwise. scale repeats the template
                    // scale, rounding is fixed at 0, and name and templateId both take templateID.
                    rolloverBasic.filetype = tType == "T" ? 1 : 2;
                    rolloverBasic.year = year;
                    rolloverBasic.lastModifyDate = DateTime.Now;
                    rolloverBasic.packageName = packageName;
                    rolloverBasic.name = templateID;
                    rolloverBasic.scale = curScale;
                    rolloverBasic.rounding = 0;
                    rolloverBasic.templateId = templateID;
                    rolloverBasic.language = "en";
                    rolloverBasic.irdnumber = basicinfo.tc_IRDFileNumber;
                    rolloverBasic.isFsExcel = "1";
                    // fsTaxonomyType is null when no template record matched, and the null is
                    // serialised into the rollover JSON.
                    rolloverBasic.fsTaxonomyType = re?.taxonomy;
                    var json_tempFileType = JsonConvert.SerializeObject(rolloverBasic);

                    //设置
                    sw.WriteLine("<div id='defaultZeroSet' class='defaultZeroSet' style='display:none'>");
                    // defaultZeroSet block: for each mandatory fact found in the taxonomy,
                    // GetXBRLStr writes a fact whose text is "0". "0" contains no "-" and no
                    // brackets, so numeric types get a plain nonFraction with value 0. Dates and
                    // nonNumeric types take their own branches.
                    foreach (var item in mandtoryList)
                    {
                        var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
                        if (taxonomyInfo != null)
                        {
                            // The type suffix after the colon keys dic. A missing type makes Split
                            // yield a single part, so [1] throws, and a suffix absent from dic
                            // throws KeyNotFoundException. Either way the run aborts and the
                            // output is deleted.
                            var type = item.type?.Split(":")[1];
                            var action = dic[type];
                            // The context uses the mandatory item's axisMemberInfo, which was
                            // cleared earlier, so it matches the dimension-free context added for
                            // that period.
                            var curPriodType = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember==item.axisMemberInfo).FirstOrDefault();
                            // The first unit for the currency that is not per-share is used. If
                            // there is none, GetXBRLStr returns "" and an empty div is written.
                            var curType = unitList.Where(a => a.currency == item.currency && a.taxonomyType != "num:perShareItemType").FirstOrDefault();
                            var xbrl = GetXBRLStr(taxonomyInfo, curPriodType, curType, "0", action, curScale);
                            sw.WriteLine("<div>" + xbrl + "</div>");
                        }
                    }
                    sw.WriteLine("</div>");
                    var json_templateValueList = JsonConvert.SerializeObject(templateValueList);



                    // Each data block is AES-encrypted by the security helper and placed in a
                    // hidden div with a fixed id. The order is file type, basic info, template
                    // data, manual tags, tag analysis, inserted rows, then edit attributes.
                    // basic.inf, finalise.json, tag.json and editTagAttribute.json are embedded as
                    // the raw text that was read.
                    sw.WriteLine($"<div id='filetype' class='filetype' style='display:none'>" + CalleniaSecurity.EncryptByAES(json_tempFileType) + "</div>");
                    sw.WriteLine($"<div id='basicinfo' class='basicinfo' style='display:none'>" + CalleniaSecurity.EncryptByAES(json_basic_inf) + "</div>");
                    sw.WriteLine($"<div id='templateData' class='templateData' style='display:none'>" + CalleniaSecurity.EncryptByAES(json_templateValueList) + "</div>");
                    sw.WriteLine($"<div id='manualTagList' class='manualTagList' style='display:none'>" + CalleniaSecurity.EncryptByAES(json_jsonTagFile) + "</div>");
                    sw.WriteLine($"<div id='manualTagAnalysisList' class='manualTagAnalysisList' style='display:none'>" + CalleniaSecurity.EncryptByAES(json_jsonAnalysisTagFile) + "</div>");
                    var json_inserRowList = JsonConvert.SerializeObject(inserRowList);
                    sw.WriteLine($"<div id='insertRows' class='insertRows' style='display:none'>" + CalleniaSecurity.EncryptByAES(json_inserRowList) + "</div>");
                    sw.WriteLine($"<div id='editAttribute' class='editAttribute' style='display:none'>" + CalleniaSecurity.EncryptByAES(json_editAttribute) + "</div>");
                    // The body and html close after the hidden data, so every hidden div sits
                    // inside body.
                    sw.WriteLine("</body>");
                    sw.WriteLine("</html>");
                    // The writer is flushed before the using block disposes the FileStream, so all
                    // buffered text reaches the file. Nothing is flushed on the exception path,
                    // where the file is deleted anyway.
                    sw.Flush();
                }
   
            }
            catch (Exception)
            {
                // By the time control gets here, the using block has already closed the stream, so
                // the partial file can be deleted. throw; rethrows with the original stack trace.
                if (createdFile != null)
                {
                    File.Delete(createdFile);
                }
                throw;
            }

        
        }
        /// <summary>
        /// Climbs from a node while its parent has exactly the same InnerText and returns the
        /// outermost element whose text is only this node's text. Example: a span "1,000" sits in a
        /// p, in a td whose only text is "1,000", in a tr with other cells. The p and td match, the
        /// tr differs, so the td is returned. A node without a parent is returned as is.
        /// </summary>
        public static HtmlNode getParentHtml(HtmlNode sourceNode)
        {
            if (sourceNode.ParentNode == null)
            {
                return sourceNode;
            }
            else
            {
                // The comparison is on the full text of the subtree. Whitespace text nodes in the
                // parent count as a difference and stop the climb.
                if (sourceNode.InnerText != sourceNode.ParentNode.InnerText)
                {
                    return sourceNode;
                }
                else
                {
                    return getParentHtml(sourceNode.ParentNode);
                }
            }
           
        }

        /// <summary>
        /// Finds the first value whose ukey is dataid, URL-decodes its cellvalue and tests whether
        /// it contains curValue. An empty curValue or no matching value gives false. Example:
        /// cellvalue "Revenue%20from%20sales" decodes to "Revenue from sales", which contains
        /// "from". UrlDecode also turns "+" into a space.
        /// </summary>
        public static bool checkIsContains(List<AllTaxonomyValueDto> dtos,string dataid, string curValue)
        {

            if (string.IsNullOrEmpty(curValue))
            {
                return false;
            }
            var taxonomyValue = dtos.Where(a => a.ukey == dataid).FirstOrDefault();
            if (taxonomyValue != null)
            {
                var cellActVal = HttpUtility.UrlDecode(taxonomyValue.cellvalue);
                if (cellActVal.Contains(curValue))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Wraps a nested group's container in one ix:nonNumeric fact for the value item. Only
        /// types that dic maps to nonNumeric are wrapped; for other types only the attribute
        /// clean-up below changes the node. Unit, period, scale and decimals are resolved the same
        /// way as in the other two builders.
        /// </summary>
        public static void buildIXbrlInfoNTag(HtmlNode tempNode, AllTaxonomyValueDto item, TaxonomyEntity taxonomyList, List<UnitInfo> unitList, Dictionary<string, string> dic, int scale, List<PeriodInfo> periodInfoList, List<EditTagAttributeEntity> editTagList, bool needSpan, string atttName, List<OriginalValue> originalValues, string ukey)
        {

            string formatDecimal = "INF";

            // reverse and formatDecimal start at their defaults and are replaced only when an edit
            // attribute for this value exists.
            var reverse = false;
            // Each call creates a fresh "ird"+GUID fact id, so repeated calls on the same
            // container give different ids.
            var hiddenId = "ird" + Guid.NewGuid();
            // The container must have a parent; a detached node makes the HasAttributes access
            // below throw outside any try, which aborts the run.
            var parentNode = tempNode.ParentNode;

            // The parent's class attribute, such as the "tagged tooltip" added during merging, is
            // removed. Only the first class attribute found is removed.
            if (parentNode.HasAttributes)
            {
                foreach (var innerItem in parentNode.Attributes)
                {
                    if (innerItem.Name == "class")
                    {
                        innerItem.Remove();
                        break;
                    }
                }
            }
            if (tempNode.HasAttributes)
            {
                // When the node carries two style attributes, the second is removed, so one style
                // reaches the output.
                var styleList = tempNode.Attributes.Where(a => a.Name == "style").ToList();
                if (styleList != null && styleList.Count() > 1)
                {
                    styleList[1].Remove();
                }
                foreach (var attrItem in tempNode.Attributes)
                {
                    if (attrItem.Name == atttName)
                    {
                        attrItem.Remove();
                        break;
                    }
                }
            }

            // HtmlText is the container's whole inner markup, which may already hold facts built
            // in phases 1 and 2. That markup becomes the content of the group fact.
            var HtmlText = tempNode.InnerHtml;
            var formatStr = "";
            var endFormatStr = "</p>";
            // The loop over child nodes picks an alignment. A class-bearing p child whose style
            // text contains right, left or center, tested in that order, sets formatStr to an
            // aligned p that wraps the whole fact; a later matching child overwrites an earlier
            // one.
            if (tempNode.HasChildNodes)
            {
                StringBuilder htmlTxt = new StringBuilder();
                foreach (var childNode in tempNode.ChildNodes)
                {
                    var childNodeAttr = childNode.Attributes["class"];
                    if (childNodeAttr == null)
                    {
                        htmlTxt.Append(childNode.InnerText);
                    }
                    else
                    {
                        if (childNode.Name == "p")
                        {
                            var style = childNode.Attributes["style"];
                            if (style != null)
                            {
                                if (style.Value.Contains("right"))
                                {
                                    formatStr = "<p style='text-align:right;'>";
                                }
                                else if (style.Value.Contains("left"))
                                {
                                    formatStr = "<p style='text-align:left;'>";
                                }
                                else if (style.Value.Contains("center"))
                                {
                                    formatStr = "<p style='text-align:center;'>";
                                }
                            }
                        }
                        if (childNodeAttr != null)
                        {
                            if (childNodeAttr.Value != "tooltiptext" && childNodeAttr.Value != "sanjiao_rightTop")
                            {
                                htmlTxt.Append(childNode.InnerText);
                            }
                        }
                    }

                }

            }
            var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
            if (taxonomyInfo != null)
            {

                var htmlValue = HtmlText;
                var cusValue = originalValues.Where(a => a.key == ukey).FirstOrDefault();
                var originalText = HtmlText;
                if (cusValue != null)
                {
                    originalText = cusValue.originalValue;
                }
                // The type suffix is taken from the taxonomy, so "nonnum:textBlockItemType" gives
                // "textBlockItemType" for the dic lookup below.
                var type = taxonomyInfo.Type?.Split(":")[1];

                // dic maps the suffix to the kind of fact. A suffix missing from dic throws
                // KeyNotFoundException, which is not caught here and aborts the whole conversion.
                var action = dic[type];

                var unitRef = "";
                // The unit choice is the same in all three builders. Among units with the value's
                // currency, one with the same taxonomyType wins, then the first that is not
                // per-share, then the first. Example: with HKD/monetary and HKD/perShare, a
                // perShare value takes the perShare unit and a decimal value takes the monetary
                // one.
                var curUnit = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
                if (curUnit != null)
                {
                    var defaultUnit = unitList.Where(a => a.taxonomyType == item.type && a.currency == item.currency).FirstOrDefault();
                    if (defaultUnit == null)
                    {
                        var firstUnit = unitList.Where(a => a.taxonomyType != "num:perShareItemType" && a.currency == item.currency).FirstOrDefault();
                        if (firstUnit == null)
                        {
                            unitRef = curUnit.unitID;
                        }
                        else
                        {
                            unitRef = firstUnit.unitID;
                        }
                    }
                    else
                    {
                        unitRef = defaultUnit.unitID;
                    }
                }


                var curPriodID = "";
                // contextRef comes from the period entry with the same period text and axis
                // member. With no match it is written as an empty string.
                var curPriodType = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();
                if (curPriodType != null)
                {
                    curPriodID = curPriodType.contentID;
                }

                // Edit attributes are matched by the value's key. When one is present, the scale
                // always comes from it, so "-" or unparsable text gives 0 and replaces the
                // template scale. decimals replaces "INF" when it is not empty, and reverse flips
                // the sign handling.
                var editAttribute = editTagList.Where(a => a.id == item.key).FirstOrDefault();
                var curScale = scale;
                if (editAttribute != null)
                {
                    curScale = getScaleValue(editAttribute.scale);
                    if (!string.IsNullOrEmpty(editAttribute.decimals))
                    {
                        formatDecimal = editAttribute.decimals;

                    }
                    if (getReverseValue(editAttribute.reverse))
                    {
                        reverse = true;
                    }

                }

                var propName = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;

                // The end tag is written only when an alignment paragraph was opened, so the
                // paragraph markup is always balanced.
                var curFormatStr = !string.IsNullOrEmpty(formatStr) ? formatStr : "";
                var curEndFormatStr = !string.IsNullOrEmpty(formatStr) ? endFormatStr : "";
                if (action == "nonNumeric")
                {
                    var contentName = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;

                    // When the container already holds nonNumeric facts from the earlier phases,
                    // trailing whitespace is trimmed before the markup is wrapped. Both lower case
                    // and camelCase spellings are tested.
                    if (htmlValue.Contains("nonnumeric") || htmlValue.Contains("nonNumeric"))
                    {
                        htmlValue = htmlValue.TrimEnd();
                    }

                    // The group fact wraps everything in a span, and the span sits inside the
                    // alignment paragraph when one was found.
                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{contentName}\" id=\"{hiddenId}\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                }

            }

        }
        /// <summary>
        /// "-" means false. Other text goes through Convert.ToBoolean, so "true" or "False" in any
        /// case parse and null gives false; any other text throws and is caught as false.
        /// </summary>
        static bool getReverseValue(string reverseValue)
        {
            try
            {
                if(reverseValue=="-")
                {
                    return false;
                }
                return Convert.ToBoolean(reverseValue);
            }
            catch(Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// "-" gives 0. Numeric text such as "3" or "-6" parses, and null gives 0 through
        /// Convert.ToInt32. Text that is not an integer, including "1.5", is caught and gives 0.
        /// </summary>
        static int getScaleValue(string scaleValue)
        {
            try
            {
                if (scaleValue == "-")
                {
                    return 0;
                }
                return Convert.ToInt32(scaleValue);
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// Builds the fact for a value that sits inside another tagged value (it has an fkey), on
        /// its data-x-id host. Unlike buildIXbrlInfo, it always wraps the fact in a span and reads
        /// the parent's plain text from originalValues to choose the sign handling. When the host
        /// already holds an ix:nonFraction from phase 1, it wraps that markup after moving the
        /// leading sign or brackets outside.
        /// </summary>
        public static void buildIXbrlInfoMTag(HtmlNode tempNode, AllTaxonomyValueDto item, TaxonomyEntity taxonomyList, List<UnitInfo> unitList, Dictionary<string, string> dic, int scale, List<PeriodInfo> periodInfoList, List<EditTagAttributeEntity> editTagList, bool needSpan, string atttName, List<OriginalValue> originalValues, string ukey)
        {

            // formatDecimal defaults to INF, meaning an exact value, unless the edit attribute
            // gives decimals.
            string formatDecimal = "INF";

            var reverse = false;
            var hiddenId = "ird" + Guid.NewGuid();
            var parentNode = tempNode.ParentNode;

            // As in the other builders, the first class attribute on the host's parent is removed
            // before the host is rewritten.
            if (parentNode.HasAttributes)
            {
                foreach (var innerItem in parentNode.Attributes)
                {
                    if (innerItem.Name == "class")
                    {
                        innerItem.Remove();
                        break;
                    }
                }
            }
            // data-x-id is removed from the host before its InnerHtml is read, so the marker does
            // not appear inside the fact.
            if (tempNode.HasAttributes)
            {
                foreach (var attrItem in tempNode.Attributes)
                {
                    if (attrItem.Name == atttName)
                    {
                        attrItem.Remove();
                        break;
                    }
                }
            }

            // HtmlText is the host's full inner markup, which may already contain facts. Unlike in
            // the data-id builder, it is never replaced by the collected plain text.
            var HtmlText = tempNode.InnerHtml;
            var formatStr = "";
            var endFormatStr = "</p>";
            if (tempNode.HasChildNodes)
            {
                StringBuilder htmlTxt = new StringBuilder();
                foreach (var childNode in tempNode.ChildNodes)
                {
                    var childNodeAttr = childNode.Attributes["class"];
                    if (childNodeAttr == null)
                    {
                        htmlTxt.Append(childNode.InnerText);
                    }
                    else
                    {
                        if (childNode.Name == "p")
                        {
                            var style = childNode.Attributes["style"];
                            if (style != null)
                            {
                                if (style.Value.Contains("right"))
                                {
                                    formatStr = "<p style='text-align:right;'>";
                                }
                                else if (style.Value.Contains("left"))
                                {
                                    formatStr = "<p style='text-align:left;'>";
                                }
                                else if (style.Value.Contains("center"))
                                {
                                    formatStr = "<p style='text-align:center;'>";
                                }
                            }
                        }
                        if (childNodeAttr != null)
                        {
                            if (childNodeAttr.Value != "tooltiptext" && childNodeAttr.Value != "sanjiao_rightTop")
                            {
                                htmlTxt.Append(childNode.InnerText);
                            }
                        }
                    }

                }

            }
            // The element is looked up by the value's own element id. When it is missing, the host
            // is left with only its attributes removed.
            var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
            if (taxonomyInfo != null)
            {

                var htmlValue = HtmlText;
                // originalText starts as the host markup and is replaced by the parent's plain
                // text, which buildIXbrlInfo recorded under ukey (the parent key). The sign and
                // bracket tests below look at originalText, while the fact content comes from
                // HtmlText.
                var cusValue = originalValues.Where(a => a.key == ukey).FirstOrDefault();
                var originalText = HtmlText;
                if (cusValue != null)
                {
                    originalText = cusValue.originalValue;
                }
                // The type suffix keys dic as in the other builders, and an unknown suffix throws
                // outside any try.
                var type = taxonomyInfo.Type?.Split(":")[1];

                var action = dic[type];

                var unitRef = "";
                var curUnit = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
                if (curUnit != null)
                {
                    var defaultUnit = unitList.Where(a => a.taxonomyType == item.type && a.currency == item.currency).FirstOrDefault();
                    if (defaultUnit == null)
                    {
                        var firstUnit = unitList.Where(a => a.taxonomyType != "num:perShareItemType" && a.currency == item.currency).FirstOrDefault();
                        if (firstUnit == null)
                        {
                            unitRef = curUnit.unitID;
                        }
                        else
                        {
                            unitRef = firstUnit.unitID;
                        }
                    }
                    else
                    {
                        unitRef = defaultUnit.unitID;
                    }
                }


                var curPriodID = "";
                var curPriodType = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();
                if (curPriodType != null)
                {
                    curPriodID = curPriodType.contentID;
                }

                var editAttribute = editTagList.Where(a => a.id == item.key).FirstOrDefault();
                var curScale = scale;
                if (editAttribute != null)
                {
                    curScale = getScaleValue(editAttribute.scale);
                    if (!string.IsNullOrEmpty(editAttribute.decimals))
                    {
                        formatDecimal = editAttribute.decimals;

                    }
                    if (getReverseValue(editAttribute.reverse))
                    {
                        reverse = true;
                    }
                }

                var propName = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;

                var curFormatStr = !string.IsNullOrEmpty(formatStr) ? formatStr : "";
                var curEndFormatStr = !string.IsNullOrEmpty(formatStr) ? endFormatStr : "";
                // Date facts pick an ixt transform from the edit attribute's dateFormat. "mmmm dd,
                // yyyy" gives date-monthname-day-year-en, day-first numeric formats give
                // date-day-month-year, and day-first formats with a month name give
                // date-day-monthname-year-en. Year-first formats, unknown formats or no edit
                // attribute give date-year-month-day.
                if (taxonomyInfo.Type == "xbrli:dateItemType")
                {
                    try
                    {
                        if (editAttribute != null)
                        {
                            // The format text is trimmed before the comparisons, and a null
                            // dateFormat falls through to the year-month-day default.
                            var selectDateFormat = editAttribute.dateFormat?.Trim();
                            if (selectDateFormat == "mmmm dd, yyyy")
                            {
                                tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-monthname-day-year-en\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                            }
                            else if (selectDateFormat == "dd-mm-(yy)yy" || selectDateFormat == "dd/mm/(yy)yy" || selectDateFormat == "dd.mm.yyyy")
                            {
                                tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-day-month-year\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                            }
                            else if (selectDateFormat == "dd mmm yyyy" || selectDateFormat == "dd mmmm yyyy" || selectDateFormat == "dd mmmm, yyyy" || selectDateFormat == "dd th mmmm yyyy")
                            {
                                tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-day-monthname-year-en\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                            }
                            else if (selectDateFormat == "(yy)yy-mm-dd" || selectDateFormat == "(yy)yy/mm/dd" || selectDateFormat == "yyyy年mm月dd日")
                            {
                                tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                            }
                            else
                            {
                                tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                            }
                        }
                        else
                        {
                            tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
                else if (action == "nonNumeric")
                {
                    var contentName = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
                    // The parent text is passed through CommonUtil.GetEnumValue, and font tags in
                    // the result become span tags. The resulting text is not placed in any fact
                    // written by this method; HtmlText is.
                    var enumValue = CommonUtil.GetEnumValue(type, originalText.Trim());
                    enumValue = enumValue.Replace("<font", "<span").Replace("</font>", "</span>");
                    // Booleans become ixt:fixed-true only when the parent text is exactly "Yes".
                    // Any other text, including "yes" or "Yes " with a trailing space, gives
                    // fixed-false.
                    if (type == "booleanItemType")
                    {

                        var curValue = "";
                        if (originalText == "Yes")
                        {
                            curValue = "true";
                        }
                        else
                        {
                            curValue = "false";
                        }
                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{contentName}\" format=\"ixt:fixed-{curValue}\" id=\"{hiddenId}\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                    }
                    else if (type == "durationItemType")
                    {
                        // Duration facts were written in the hidden header, so the host keeps its
                        // markup here.
                        tempNode.InnerHtml = htmlValue ?? "";
                    }
                    else
                    {
                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{contentName}\" id=\"{hiddenId}\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                    }
                    

                }
                else
                {
                    try
                    {
                        // These are the monetary-like types, which use the fact's scale. Percent
                        // is handled separately with a fixed scale, and any other numeric type
                        // falls to the last branch.
                        if (taxonomyInfo.Type == "xbrli:monetaryItemType" || taxonomyInfo.Type == "xbrli:decimalItemType" || taxonomyInfo.Type == "num:areaItemType" || taxonomyInfo.Type == "xbrli:pureItemType" || taxonomyInfo.Type == "num:perShareItemType" || taxonomyInfo.Type == "xbrli:sharesItemType")
                        {
                            // A lone "-", after line breaks are removed and the text is trimmed,
                            // is written as a zero with ixt:fixed-zero. reverse adds sign="-".
                            if (originalText.Contains("-") && originalText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                            {
                                if (reverse)
                                {
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>{curEndFormatStr}";
                                }
                                else
                                {
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>{curEndFormatStr}";
                                }

                            }
                            else if (originalText.Contains("(") && originalText.Contains(")"))
                            {
                                if (HtmlText.Contains("ix:nonfraction"))
                                {
                                    // When the host already holds an ix:nonfraction, the bracket
                                    // before it is moved out: "(<ix" becomes "<ix" and
                                    // "nonfraction>)" becomes "nonfraction>". The new fact is then
                                    // written around that markup with the brackets outside it.
                                    var c = HtmlText.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                    var pp_HTML = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                    // A host whose only child is a p has that p's inner markup
                                    // used as content, and is rewritten as a p instead of a span
                                    // so the paragraph stays a block.
                                    if (pp_HTML != null && tempNode.ChildNodes.Count == 1)
                                    {
                                        c = pp_HTML.InnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                        // Brackets normally mean a negative value, so sign="-" is
                                        // written unless reverse is set. With reverse set, the
                                        // bracketed value is reported as positive.
                                        if (reverse)
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<p>(<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</p>{curEndFormatStr}";
                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<p>(<ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</p>{curEndFormatStr}";
                                        }
                                    }
                                    else
                                    {
                                        if (reverse)
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                        }
                                    }

                                }
                                else
                                {
                                    // Plain bracketed text: "(1,234)" loses its brackets, and
                                    // "1,234" is written inside a fact shown as "(1,234)", with
                                    // sign="-" unless reverse is set.
                                    var c = htmlValue.Replace("(", "").Replace(")", "").Trim();
                                    if (reverse)
                                    {
                                        tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                    }
                                }
                            }
                            else if (originalText.Contains("-"))
                            {
                                try
                                {
                                    if (HtmlText.Contains("ix:nonfraction"))
                                    {
                                        // A leading minus before an existing ix element is moved
                                        // outside the new fact. The displayed text keeps "-" in
                                        // front of the value.
                                        var c = HtmlText.Trim().Replace("-<ix", "<ix").Trim();
                                        var pp_HTML = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                        if (pp_HTML != null && tempNode.ChildNodes.Count == 1)
                                        {
                                            c = pp_HTML.InnerHtml.Replace("-<ix", "<ix").Trim();
                                            if (reverse)
                                            {
                                                tempNode.InnerHtml = $"{curFormatStr}<p>-<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></p>{curEndFormatStr}";
                                            }
                                            else
                                            {
                                                tempNode.InnerHtml = $"{curFormatStr}<p>-<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></p>{curEndFormatStr}";
                                            }
                                        }
                                        else 
                                        {
                                            if (reverse)
                                            {
                                                tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                            }
                                            else
                                            {
                                                tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                            }
                                        }
                                             
                                    }
                                    else
                                    {
                                        // Every "-" is removed from the text. "-500" becomes
                                        // content "500" shown after a literal "-", with sign="-"
                                        // unless reverse is set.
                                        var c = htmlValue.Trim().Replace("-", "").Trim();
                                        if (reverse)
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                        }
                                    }
                                   

                                }
                                catch (Exception e)
                                {

                                }

                            }
                            else
                            {
                                var c = htmlValue.Trim();
                                if (reverse)
                                {
                                    // When the content holds one of the generated alignment
                                    // paragraphs, its tags are removed from the content and the
                                    // paragraph is reopened around the span instead. right, left
                                    // and center are checked in that order.
                                    if (c.Contains("<p style='text-align:right;'>") || c.Contains("<p style='text-align:left;'>") || c.Contains("<p style='text-align:center;'>"))
                                    {
                                        var tempformat = "<p style='text-align:right;'>";

                                        if (c.Contains("<p style='text-align:right;'>"))
                                        {
                                            tempformat = "<p style='text-align:right;'>";
                                        }
                                        else if (c.Contains("<p style='text-align:left;'>"))
                                        {
                                            tempformat = "<p style='text-align:left;'>";
                                        }
                                        else
                                        {
                                            tempformat = "<p style='text-align:center;'>";
                                        }
                                        c = c.Replace("<p style='text-align:right;'>", "").Replace("<p style='text-align:left;'>", "").Replace("<p style='text-align:center;'>", "").Replace("</p>", "");
                                        // The reopened paragraph is closed after the span, and
                                        // curFormatStr and curEndFormatStr still add the outer
                                        // alignment paragraph around it when one was found.
                                        tempNode.InnerHtml = $"{curFormatStr}{tempformat}<span><ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span></p>{curEndFormatStr}";
                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    }
                                }
                                else
                                {
                                    if (c.Contains("<p style='text-align:right;'>") || c.Contains("<p style='text-align:left;'>") || c.Contains("<p style='text-align:center;'>"))
                                    {
                                        var tempformat = "<p style='text-align:right;'>";

                                        if (c.Contains("<p style='text-align:right;'>"))
                                        {
                                            tempformat = "<p style='text-align:right;'>";
                                        }
                                        else if (c.Contains("<p style='text-align:left;'>"))
                                        {
                                            tempformat = "<p style='text-align:left;'>";
                                        }
                                        else
                                        {
                                            tempformat = "<p style='text-align:center;'>";
                                        }
                                        // This is the same lifting of the paragraph for values
                                        // that are not reversed; it differs only in the missing
                                        // sign attribute.
                                        c = c.Replace("<p style='text-align:right;'>", "").Replace("<p style='text-align:left;'>", "").Replace("<p style='text-align:center;'>", "").Replace("</p>", "");
                                        tempNode.InnerHtml = $"{curFormatStr}{tempformat}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span></p>{curEndFormatStr}";
                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    }
                                }
                            }
                        }
                        else if (taxonomyInfo.Type == "num:percentItemType")
                        {
                            var c = originalText.Trim();
                            if (reverse)
                            {
                                // Percentages are written with scale -2, so a displayed "12.5" is
                                // read as 0.125. With reverse set, a minus or brackets produce no
                                // sign attribute and a plain value gets sign="-", which is the
                                // opposite of the non-reversed rules.
                                if (c.Contains("-"))
                                {
                                    if (HtmlText.Contains("ix:nonfraction"))
                                    {
                                        // The minus in front of an already-built ix element is
                                        // moved outside, as in the monetary branch.
                                        c = HtmlText.Replace("-<ix", "<ix").Trim();
                                        var pp_HTML = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                        if (pp_HTML != null && tempNode.ChildNodes.Count == 1)
                                        {
                                            c = pp_HTML.InnerHtml.Replace("-<ix", "<ix").Trim();
                                            tempNode.InnerHtml = $"{curFormatStr}<p>-<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></p>{curEndFormatStr}";
                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                        }
                                    }
                                    else
                                    {
                                        // Every "-" in the parent text is removed, and the
                                        // remaining text becomes the content. Here the content
                                        // comes from originalText, not from HtmlText.
                                        c = c.Replace("-", "").Trim();
                                        tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    }

                                }
                                else if (c.Contains("(") && c.Contains(")"))
                                {
                                    // For reversed bracketed percentages, the brackets are kept
                                    // outside the fact and no sign is written.
                                    if (HtmlText.Contains("ix:nonfraction"))
                                    {
                                        c = HtmlText.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                        var pp_HTML = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                        if (pp_HTML != null && tempNode.ChildNodes.Count == 1)
                                        {
                                            c = pp_HTML.InnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                            tempNode.InnerHtml = $"{curFormatStr}<p>(<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</p>{curEndFormatStr}";
                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                        }
                                    }
                                    else
                                    {
                                        c = HtmlText.Replace("(", "").Replace(")", "").Trim();
                                        tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                    }
                                }
                                else
                                {
                                    if (HtmlText.Contains("ix:nonfraction"))
                                    {
                                        var pp_HTML = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                        if (pp_HTML != null && tempNode.ChildNodes.Count == 1)
                                        {
                                            HtmlText = pp_HTML.InnerHtml;
                                            // With reverse and no minus or brackets, a plain
                                            // percentage is reported as negative through sign="-",
                                            // while the display stays unsigned.
                                            tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{HtmlText}</ix:nonFraction></span>{curEndFormatStr}";
                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{HtmlText}</ix:nonFraction></span>{curEndFormatStr}";
                                        }
                                        
                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    }
                                  
                                }
                            }
                            else
                            {


                                // Without reverse, a minus before the value is shown and also
                                // recorded as sign="-".
                                if (c.Contains("-"))
                                {

                                    if (HtmlText.Contains("ix:nonfraction"))
                                    {
                                        c = HtmlText.Replace("-<ix", "<ix").Trim();
                                        var pp_HTML = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                        if (pp_HTML != null && tempNode.ChildNodes.Count == 1)
                                        {
                                            c = pp_HTML.InnerHtml.Replace("-<ix", "<ix").Trim();
                                            tempNode.InnerHtml = $"{curFormatStr}<p>-<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></p>{curEndFormatStr}";

                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                        }
                                    }
                                    else
                                    {
                                        // This path takes its content from HtmlText with all "-"
                                        // removed, whereas the reverse path above takes it from
                                        // originalText.
                                        c = HtmlText.Replace("-", "").Trim();
                                        tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    }
                                }
                                else if (c.Contains("(") && c.Contains(")"))
                                {
                                    // Without reverse, bracketed percentages get sign="-" and keep
                                    // their brackets outside the fact.
                                    if (HtmlText.Contains("ix:nonfraction"))
                                    {
                                        c = HtmlText.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                        var pp_HTML = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                        if (pp_HTML != null && tempNode.ChildNodes.Count == 1)
                                        {
                                            c = pp_HTML.InnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                            tempNode.InnerHtml = $"{curFormatStr}<p>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</p>{curEndFormatStr}";
                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";

                                        }
                                    }
                                    else
                                    {
                                        c = HtmlText.Replace("(", "").Replace(")", "").Trim();
                                        tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                    }
                                }
                                else
                                {
                                    // A plain non-reversed percentage keeps its displayed value
                                    // and has no sign attribute.
                                    if (HtmlText.Contains("ix:nonfraction"))
                                    {
                                        var pp_HTML = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                        if (pp_HTML != null && tempNode.ChildNodes.Count == 1)
                                        {
                                            HtmlText = pp_HTML.InnerHtml;
                                            tempNode.InnerHtml = $"{curFormatStr}<p><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{HtmlText}</ix:nonFraction></p>{curEndFormatStr}";
                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{HtmlText}</ix:nonFraction></span>{curEndFormatStr}";
                                        }
                                        
                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (reverse)
                            {
                                // Other numeric types, outside the monetary-like set and percent,
                                // write the trimmed markup with the resolved scale and decimals,
                                // and reverse alone decides the sign.
                                tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction></span>{curEndFormatStr}";
                            }
                            else
                            {
                                tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction></span>{curEndFormatStr}";
                            }
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
            }

        }

        /// <summary>
        /// Builds the fact for a plain data-id host. It removes the marker attribute and the
        /// parent's class, reduces the host's content to plain text while skipping tooltip and
        /// corner-marker children, and records that text in originalValues under ukey. It then
        /// rewrites the host as an ix:nonNumeric or ix:nonFraction with context, unit, scale,
        /// decimals and sign. With needSpan false, several numeric branches also drop the displayed
        /// brackets or minus.
        /// </summary>
        public static void buildIXbrlInfo(HtmlNode tempNode, AllTaxonomyValueDto item, TaxonomyEntity taxonomyList, List<UnitInfo> unitList, Dictionary<string, string> dic, int scale, List<PeriodInfo> periodInfoList, List<EditTagAttributeEntity> editTagList, bool needSpan, string atttName, List<OriginalValue> originalValues, string ukey)
        {

            // INF is the Inline XBRL value for exact decimals. It stays unless the edit attribute
            // provides decimals.
            string formatDecimal = "INF";

            var reverse = false;
            // Each fact gets a fresh "ird"+GUID id, so every id in the output is unique.
            var hiddenId = "ird" + Guid.NewGuid();
            var parentNode = tempNode.ParentNode;

            // Removing the parent's class drops the "tagged tooltip" classes added while merging,
            // so they do not reach the output.
            if (parentNode.HasAttributes)
            {
                foreach (var innerItem in parentNode.Attributes)
                {
                    if (innerItem.Name == "class")
                    {
                        innerItem.Remove();
                        break;
                    }
                }
            }
            // atttName names the marker attribute to remove. Here it is always "data-id", which
            // also switches on the plain-text recording below.
            if (tempNode.HasAttributes)
            {
                foreach (var attrItem in tempNode.Attributes)
                {
                    if (attrItem.Name == atttName)
                    {
                        attrItem.Remove();
                        break;
                    }
                }
            }

            // HtmlText starts as the host's inner markup. It is kept only when the host has no
            // child nodes; otherwise it is replaced by the collected text.
            var HtmlText = tempNode.InnerHtml;
            var formatStr = "";
            var endFormatStr = "</p>";
            if (tempNode.HasChildNodes)
            {
                StringBuilder htmlTxt = new StringBuilder();
                foreach (var childNode in tempNode.ChildNodes)
                {
                    // Children without a class contribute their InnerText directly. Children with
                    // a class contribute it unless the class is exactly tooltiptext or
                    // sanjiao_rightTop.
                    var childNodeAttr = childNode.Attributes["class"];
                    if (childNodeAttr == null)
                    {
                        htmlTxt.Append(childNode.InnerText);
                    }
                    else
                    {
                        if (childNode.Name == "p")
                        {
                            var style = childNode.Attributes["style"];
                            if (style != null)
                            {
                                // The alignment test checks the raw style text for right, then
                                // left, then center. The last class-bearing p child that matches
                                // decides formatStr.
                                if (style.Value.Contains("right"))
                                {
                                    formatStr = "<p style='text-align:right;'>";
                                }
                                else if (style.Value.Contains("left"))
                                {
                                    formatStr = "<p style='text-align:left;'>";
                                }
                                else if (style.Value.Contains("center"))
                                {
                                    formatStr = "<p style='text-align:center;'>";
                                }
                            }
                        }
                        if (childNodeAttr != null)
                        {
                            if (childNodeAttr.Value != "tooltiptext" && childNodeAttr.Value != "sanjiao_rightTop")
                            {
                                htmlTxt.Append(childNode.InnerText);
                            }
                        }
                    }
                }
                if (atttName == "data-id")
                {
                    // Only data-id hosts replace HtmlText by the plain text and record it. The key
                    // recorded is the value's key, and the later builders look it up through their
                    // fkey.
                    HtmlText = htmlTxt.ToString();
                    originalValues.Add(new OriginalValue
                    {
                        key = ukey,
                        originalValue = HtmlText
                    }); ;
                }
            }
            // When the element is not in the taxonomy, the host keeps its original content, with
            // only the marker and the parent's class removed.
            var taxonomyInfo = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
            if (taxonomyInfo != null)
            {
                var htmlValue = HtmlText;
                // Strings and text blocks keep the host's full markup, after the attribute
                // removals, as the fact content so their formatting survives. Other types use the
                // plain text.
                if (taxonomyInfo.Type == "xbrli:stringItemType" || taxonomyInfo.Type== "nonnum:textBlockItemType")
                {
                    htmlValue = tempNode.InnerHtml;
                }
                // The type is read from the taxonomy rather than from the value. A type without a
                // colon makes Split return one part, and [1] then throws outside any try.
                var type = taxonomyInfo.Type?.Split(":")[1];

                var action = dic[type];

                var unitRef = "";
                // A value whose currency has no unit, such as "-", gets an empty unitRef.
                var curUnit = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
                if (curUnit != null)
                {
                    var defaultUnit = unitList.Where(a => a.taxonomyType == item.type && a.currency == item.currency).FirstOrDefault();
                    if (defaultUnit == null)
                    {
                        var firstUnit = unitList.Where(a => a.taxonomyType != "num:perShareItemType" && a.currency == item.currency).FirstOrDefault();
                        if (firstUnit == null)
                        {
                            unitRef = curUnit.unitID;
                        }
                        else
                        {
                            unitRef = firstUnit.unitID;
                        }
                    }
                    else
                    {
                        unitRef = defaultUnit.unitID;
                    }
                }


                var curPriodID = "";
                // Facts are linked to contexts by the same (period text, axis member) pair that
                // created them, so a value always finds the context built for it.
                var curPriodType = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();
                if (curPriodType != null)
                {
                    curPriodID = curPriodType.contentID;
                }

                // When no edit attribute exists, the template's default scale and exact decimals
                // apply.
                var editAttribute = editTagList.Where(a => a.id == item.key).FirstOrDefault();
                var curScale = scale;
                if (editAttribute != null)
                {
                    // Whenever an edit attribute exists its scale wins, even when it is "-", which
                    // gives 0.
                    curScale = getScaleValue(editAttribute.scale);
                    if (!string.IsNullOrEmpty(editAttribute.decimals))
                    {
                        formatDecimal = editAttribute.decimals;

                    }
                    if (getReverseValue(editAttribute.reverse))
                    {
                        reverse = true;
                    }
                    
                }
               
                // The fact name is the taxonomy prefix and element name joined by a colon. The
                // prefix must be one declared on the root element.
                var propName = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;

                // The alignment paragraph opened by formatStr is closed by endFormatStr only when
                // it was opened.
                var curFormatStr = !string.IsNullOrEmpty(formatStr) ? formatStr : "";
                var curEndFormatStr = !string.IsNullOrEmpty(formatStr) ? endFormatStr : "";
                // Dates are checked by the full taxonomy type before the dic action, so a date is
                // never written through the generic nonNumeric branch.
                if (taxonomyInfo.Type == "xbrli:dateItemType")
                {
                    try
                    {
                        if (editAttribute != null)
                        {
                            // The dateFormat text is trimmed and compared exactly, so formats are
                            // case- and spacing-sensitive. Unknown values fall back to
                            // date-year-month-day.
                            var selectDateFormat = editAttribute.dateFormat?.Trim();
                            if (selectDateFormat == "mmmm dd, yyyy")
                            {
                                // needSpan false drops only the wrapping span. For dates the fact
                                // markup is otherwise identical.
                                if (needSpan)
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-monthname-day-year-en\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                                else
                                    tempNode.InnerHtml = $"{curFormatStr}<ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-monthname-day-year-en\">{htmlValue}</ix:nonNumeric>{curEndFormatStr}";
                            }
                            else if (selectDateFormat == "dd-mm-(yy)yy" || selectDateFormat == "dd/mm/(yy)yy" || selectDateFormat == "dd.mm.yyyy")
                            {
                                if (needSpan)
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-day-month-year\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                                else
                                    tempNode.InnerHtml = $"{curFormatStr}<ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-day-month-year\">{htmlValue}</ix:nonNumeric>{curEndFormatStr}";
                            }
                            else if (selectDateFormat == "dd mmm yyyy" || selectDateFormat == "dd mmmm yyyy" || selectDateFormat == "dd mmmm, yyyy" || selectDateFormat == "dd th mmmm yyyy")
                            {
                                if (needSpan)
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-day-monthname-year-en\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                                else
                                    tempNode.InnerHtml = $"{curFormatStr}<ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-day-monthname-year-en\">{htmlValue}</ix:nonNumeric>{curEndFormatStr}";
                            }
                            else if (selectDateFormat == "(yy)yy-mm-dd" || selectDateFormat == "(yy)yy/mm/dd" || selectDateFormat == "yyyy年mm月dd日")
                            {
                                if (needSpan)
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                                else
                                    tempNode.InnerHtml = $"{curFormatStr}<ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric>{curEndFormatStr}";
                            }
                            else
                            {
                                if (needSpan)
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                                else
                                    tempNode.InnerHtml = $"{curFormatStr}<ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric>{curEndFormatStr}";
                            }
                        }
                        else
                        {
                            if (needSpan)
                                tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric></span>{curEndFormatStr}";
                            else
                                tempNode.InnerHtml = $"{curFormatStr}<ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{propName}\" id=\"{hiddenId}\" format=\"ixt:date-year-month-day\">{htmlValue}</ix:nonNumeric>{curEndFormatStr}";
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
                else if (action == "nonNumeric")
                {
                    var contentName = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;

                    // The text is passed through CommonUtil.GetEnumValue with the type suffix, and
                    // any font tags in the result are rewritten as span tags before being placed
                    // in the fact.
                    var enumValue = CommonUtil.GetEnumValue(type,htmlValue.Trim());

                    enumValue = enumValue.Replace("<font", "<span").Replace("</font>", "</span>");

                    // Booleans use ixt:fixed-true when the host's plain text is exactly "Yes"; any
                    // other text gives fixed-false. The converted text is what is displayed.
                    if (type == "booleanItemType")
                    {
                        var curValue = "";
                        if (HtmlText == "Yes")
                        {
                            curValue = "true";
                        }
                        else
                        {
                            curValue = "false";
                        }
                        if (needSpan)
                            tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{contentName}\" format=\"ixt:fixed-{curValue}\" id=\"{hiddenId}\">{enumValue}</ix:nonNumeric></span>{curEndFormatStr}";
                        else
                            tempNode.InnerHtml = $"{curFormatStr}<ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{contentName}\" format=\"ixt:fixed-{curValue}\" id=\"{hiddenId}\">{enumValue}</ix:nonNumeric>{curEndFormatStr}";
                    }
                    else if (type == "durationItemType")
                    {
                        // Duration types get only the converted text, because their facts are the
                        // hidden ones written in the header.
                        tempNode.InnerHtml = enumValue ?? "";
                    }
                    else
                    {
                        // Every other nonNumeric type, including strings and text blocks that keep
                        // their markup, becomes a plain ix:nonNumeric with no format.
                        if (needSpan)
                            tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{contentName}\" id=\"{hiddenId}\">{enumValue}</ix:nonNumeric></span>{curEndFormatStr}";
                        else
                            tempNode.InnerHtml = $"{curFormatStr}<ix:nonNumeric contextRef=\"{curPriodID}\" name=\"{contentName}\" id=\"{hiddenId}\">{enumValue}</ix:nonNumeric>{curEndFormatStr}";
                    }


                }
                else
                {
                    try
                    {
                        // Sign rules, traced without reverse: a lone "-" gives fixed-zero,
                        // "(1,234)" gives content 1,234 with sign="-" shown in brackets, "-500"
                        // gives 500 with sign="-" after a shown minus, and "750" gives 750
                        // unsigned. reverse removes sign="-" from the bracket and minus cases and
                        // adds it to the plain case.
                        if (taxonomyInfo.Type == "xbrli:monetaryItemType" || taxonomyInfo.Type == "xbrli:decimalItemType" || taxonomyInfo.Type == "num:areaItemType" || taxonomyInfo.Type == "xbrli:pureItemType" || taxonomyInfo.Type == "num:perShareItemType" || taxonomyInfo.Type == "xbrli:sharesItemType")
                        {
                            if (htmlValue.Contains("-") && htmlValue.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                            {
                                if (reverse)
                                {
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:fixed-zero\">-</ix:nonFraction>{curEndFormatStr}";
                                }
                                else
                                {
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:fixed-zero\">-</ix:nonFraction>{curEndFormatStr}";
                                }

                            }
                            else if (htmlValue.Contains("(") && htmlValue.Contains(")"))
                            {
                                // Brackets are removed wherever they occur, and the remaining text
                                // is trimmed to form the fact content.
                                var c = htmlValue.Replace("(", "").Replace(")", "").Trim();
                                if (reverse)
                                {
                                    // With the span, the brackets are shown around the fact.
                                    // Without it, they are not written at all.
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                }
                                else
                                {
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                }
                            }
                            else if (htmlValue.Contains("-"))
                            {
                                try
                                {
                                    // Every "-" is removed, so the content holds digits and
                                    // separators only.
                                    var c = htmlValue.Trim().Replace("-", "").Trim();
                                    if (reverse)
                                    {
                                        // Without the span the displayed minus is omitted too. The
                                        // reversed case then shows an unsigned value with no sign
                                        // attribute.
                                        if (needSpan)
                                            tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                        else
                                            tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                    }
                                    else
                                    {
                                        if (needSpan)
                                            tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                        else
                                            tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                    }

                                }
                                catch (Exception e)
                                {

                                }

                            }
                            else
                            {
                                // Unsigned text is written as it is; sign="-" appears only when
                                // reverse is set.
                                if (reverse)
                                {
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction></span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" sign=\"-\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction>{curEndFormatStr}";
                                }
                                else
                                {
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction></span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction>{curEndFormatStr}";
                                }
                            }
                        }
                        else if (taxonomyInfo.Type == "num:percentItemType")
                        {
                            var c = htmlValue.Trim();
                            if (reverse)
                            {

                                // Percentages use scale -2, so "5" means 0.05. With reverse set, a
                                // minus or brackets give no sign and a plain value gets sign="-".
                                if (c.Contains("-"))
                                {
                                    c = c.Replace("-", "").Trim();
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                }
                                else if (c.Contains("(") && c.Contains(")"))
                                {
                                    // Reversed bracketed percentages keep the brackets shown only
                                    // when the span is used.
                                    c = c.Replace("(", "").Replace(")", "").Trim();
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                }
                                else
                                {
                                    // A plain reversed percentage is reported as negative while
                                    // the display shows no sign.
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                }
                            }
                            else
                            {
                                // Without reverse, a minus gives sign="-" and is shown before the
                                // fact when the span is used.
                                if (c.Contains("-"))
                                {
                                    c = c.Replace("-", "").Trim();
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                }
                                else if (c.Contains("(") && c.Contains(")"))
                                {
                                    // Without reverse, brackets give sign="-" and stay outside the
                                    // fact when the span is used.
                                    c = c.Replace("(", "").Replace(")", "").Trim();
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>)</span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                }
                                else
                                {
                                    // A plain non-reversed percentage is written unsigned.
                                    if (needSpan)
                                        tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction></span>{curEndFormatStr}";
                                    else
                                        tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='-2' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{c}</ix:nonFraction>{curEndFormatStr}";
                                }
                            }
                        }
                        else
                        {
                            // Other numeric types use the resolved scale and decimals, and the
                            // sign comes only from reverse.
                            if (reverse)
                            {
                                if (needSpan)
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction></span>{curEndFormatStr}";
                                else
                                    tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction sign=\"-\" contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction>{curEndFormatStr}";
                            }
                            else
                            {
                                if (needSpan)
                                    tempNode.InnerHtml = $"{curFormatStr}<span><ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction></span>{curEndFormatStr}";
                                else
                                    tempNode.InnerHtml = $"{curFormatStr}<ix:nonFraction contextRef=\"{curPriodID}\" unitRef=\"{unitRef}\" name=\"{propName}\" id=\"{hiddenId}\" scale='{curScale}' decimals='{formatDecimal}' format=\"ixt:num-dot-decimal\">{htmlValue.Trim()}</ix:nonFraction>{curEndFormatStr}";
                            }
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Appends a unit for the currency label and taxonomy type without checking for an existing
        /// one, so callers must do the deduplication.
        /// </summary>
        private static void addUnitInfo(string currency, string taxonomyType,List<UnitInfo> unitList)
        {
            var unitInfo = new UnitInfo();
            unitInfo.taxonomyType = taxonomyType;
            unitInfo.currency = currency;
            // The id is what xbrli:unit declares and what facts put in unitRef. The "ird" prefix
            // keeps it starting with a letter.
            unitInfo.unitID = "ird" + Guid.NewGuid();
            unitList.Add(unitInfo);
        }

        /// <summary>
        /// Builds one standalone fact from cell text for the default-zero block. A null taxonomy
        /// entry, period or unit gives "". Dates are reformatted, nonNumeric types go through
        /// CommonUtil.GetEnumValue, and numbers follow the builders' sign rules with decimals fixed
        /// at INF. Example: "0" gives a nonFraction with content 0 and the given scale.
        /// </summary>
        private static string GetXBRLStr(TagEntity taxonomyInfo, PeriodInfo curPriodType, UnitInfo curType, string tdText, string info, int scale)

        {

            // All three inputs are needed for any fact, so a missing context or unit yields an
            // empty string instead of partial markup.
            if (taxonomyInfo == null || curPriodType == null || curType == null)
            {
                return "";
            }

            // Each call makes a new fact id, so the default facts never clash with body facts.
            var contentId = "ird" + Guid.NewGuid();
            // The type suffix feeds GetEnumValue only. The branch decision uses the full taxonomy
            // type and the info argument.
            var type = taxonomyInfo.Type?.Split(":")[1];
            var name = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
            if (taxonomyInfo.Type == "xbrli:dateItemType")
            {
                try
                {
                    var date = tdText;
                    // Text containing "T", such as "2024-03-31T00:00:00", is parsed and written as
                    // "31/03/2024" to match ixt:date-day-month-year. A parse failure is caught,
                    // and the method returns "".
                    if (date.Contains("T"))
                    {
                        date = Convert.ToDateTime(date).ToString("dd/MM/yyyy");
                    }
                    return $"<span style='float:right;'><ix:nonNumeric contextRef=\"{curPriodType.contentID}\"  name=\"{name}\" id=\"{contentId}\" format=\"ixt:date-day-month-year\">{date}</ix:nonNumeric></span>";
                }
                catch (Exception e)
                {

                }
            }
            else if (info == "nonNumeric")
            {

                // GetEnumValue receives the trimmed cell text, and its result is placed in the
                // fact unchanged, without the font-to-span rewrite the builders apply.
                var enumValue = CommonUtil.GetEnumValue(type, tdText.Trim());

                return $"<span><ix:nonNumeric contextRef=\"{curPriodType.contentID}\" name=\"{name}\" id=\"{contentId}\">{enumValue}</ix:nonNumeric></span>";
            }
            else if (tdText.Contains("-") && tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
            {
                return $"<span style='float:right;'><ix:nonFraction contextRef=\"{curPriodType.contentID}\" unitRef=\"{curType.unitID}\" name=\"{name}\" id=\"{contentId}\" scale='{scale}' decimals='INF' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>";
            }
            else if (tdText.Contains("(") && tdText.Contains(")"))
            {
                // "(1,234)" gives content 1,234 with sign="-" and the brackets kept outside the
                // fact.
                var formatNumber = tdText.Replace("(", "").Replace(")", "").Trim();
                return $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodType.contentID}\" unitRef=\"{curType.unitID}\" name=\"{name}\" id=\"{contentId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{formatNumber}</ix:nonFraction>)</span>";
            }
            else if (tdText.Contains("-"))
            {

                try
                {
                    // A leading minus is shown as brackets: "-500" gives "(500)" with sign="-".
                    var formatNumber = tdText.Trim().Replace("-", "").Trim();
                    return $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodType.contentID}\" unitRef=\"{curType.unitID}\" name=\"{name}\" id=\"{contentId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{formatNumber}</ix:nonFraction>)</span>";
                }
                catch (Exception e)
                {

                }

            }
            else
            {
                // Plain numbers are written unsigned with the given scale. The "0" used by the
                // caller always ends here for numeric types.
                return $"<span><ix:nonFraction contextRef=\"{curPriodType.contentID}\" unitRef=\"{curType.unitID}\" name=\"{name}\" id=\"{contentId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";
            }




            // This line is reached only when an exception was caught in the date branch or the
            // minus branch.
            return "";
        }


        /// <summary>
        /// True only when the node carries a data-id attribute equal to cur_dataId. A different
        /// value or no attribute gives false.
        /// </summary>
        public static bool checkHasDataID(HtmlNode sourceNode, string cur_dataId)
        {
            if (sourceNode.HasAttributes)
            {
                if (sourceNode.Attributes["data-id"] != null)
                {
                    if(cur_dataId!= sourceNode.Attributes["data-id"].Value)
                    {
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when the node carries any data-id attribute, whatever its value.
        /// </summary>
        public static bool checkHasDataID(HtmlNode sourceNode)
        {
            if (sourceNode.HasAttributes)
            {
                if (sourceNode.Attributes["data-id"] != null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Counts the regex matches of pattern in originalText. pattern is a data id used as a
        /// regular expression, so it matches literally only when it holds no regex metacharacters.
        /// Example: markup with two spans data-id="k1" gives 2, and "k1" inside "k10" counts as
        /// well.
        /// </summary>
        public static int getMatchCount(string originalText, string pattern)
        {
            // 使用正则表达式创建 Regex 对象
            Regex regex = new Regex(pattern);
            // 使用 Matches() 方法进行匹配并获取匹配结果
            MatchCollection matches = regex.Matches(originalText);

            return matches.Count;
        }
        /// <summary>
        /// Removes every data-trace-id attribute whose value has the 8-4-4-4-12 hex-digit GUID
        /// shape, leaving the space before it. Values of any other shape stay. If the regex throws,
        /// the input comes back unchanged.
        /// </summary>
        private static string replaceTraceId(string originalData)
        {
            try
            {
                // The pattern requires double quotes around the value, so a single-quoted
                // data-trace-id is not removed.
                string pattern = @"data-trace-id=""[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}""";
                string replacement = "";
                return Regex.Replace(originalData, pattern, replacement);
            }
            catch(Exception e)
            {
                return originalData;
            }
        }
    }
    
}
