/*
 * Turns one tagged financial-statement template from a workspace folder into an Inline XBRL XHTML
 * file. ConvertTaggingToolFsToXHtml reads the workspace JSON and the taxonomy, then builds the
 * unit and context lists whose generated ids the facts cite. It writes the header with hidden
 * duration facts, contexts and units, then edits the parsed template so that buildIXbrlInfo,
 * buildIXbrlInfoMTag and buildIXbrlInfoNTag rewrite tagged nodes as ix:nonNumeric or
 * ix:nonFraction. buildIXbrlInfo records each data-id node's text for the later data-x-id pass, so
 * that pass must come after it. Hidden divs with zero-valued mandatory facts and encrypted
 * workspace JSON end the body, and on failure the partial output is deleted.
 */
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HtmlAgilityPack;
using System.Text.RegularExpressions;
using SpireDemo01.Model;

namespace SpireDemo01.Utils;

/// <summary>
/// Static helpers with no fields, so every piece of state lives in locals of
/// ConvertTaggingToolFsToXHtml and is passed explicitly to the builder methods.
/// </summary>
public static class GenerateFSTaggingTool
{
    /// <summary>
    /// args must hold at least five entries: args[1] is the workspace folder and args[3] the output
    /// folder. dic maps a taxonomy type suffix (the text after the colon) to "nonNumeric" or
    /// another fact kind, and every lookup into it throws if the suffix is missing. fileId selects
    /// the template folder, packageName becomes the output file name, resourcePath is the root of
    /// the taxonomy resources and templateID is copied into the embedded basic info.
    /// </summary>
    public static void ConvertTaggingToolFsToXHtml(string[] args, Dictionary<string, string> dic, string fileId, string tType, string tempName, string packageName, string resourcePath,string templateID)
    {
        // Stays null until the output stream has really been created, so the catch block deletes
        // only a file this call made. If CreateNew throws because the file already exists, the
        // existing file is left alone.
        string createdFile = null;
        try
        {
            // Trimmed because the arguments may carry surrounding whitespace; every workspace path
            // below is joined onto this folder.
            string safeDirectory = args[1].Trim();
            string packageDirectory = args[1].Trim();
            // The XHTML is written into this folder under packageName.
            string savePath = args[3].Trim();
            string savePath2 = args[4].Trim();
            string fileListJsonStr = System.IO.Path.Join(safeDirectory, "fslist.data");
            // fslist.data holds a JSON array of template records; the one whose id equals fileId
            // supplies the taxonomy type and scale.
            string curFileTiftList = System.IO.File.ReadAllText(fileListJsonStr);
            List<TemplateRecordEntity> curTempRecordList = JsonConvert.DeserializeObject<List<TemplateRecordEntity>>(curFileTiftList);
            // entity is null when fileId is not listed. The code then falls back to the "tc"
            // taxonomy section, scale 0 and full_taxonomy.json, and writes the non-full namespace
            // set.
            TemplateRecordEntity entity = curTempRecordList.Where(a => a.id == fileId).FirstOrDefault();
            // Each template folder under templates/<fileId> must contain template.html,
            // finalise.json, tag.json, editTagAttribute.json, allTaxonomyValue.json and
            // mandtoryList.json, since each is read unconditionally and a missing one aborts the
            // conversion.
            string filePath = System.IO.Path.Join(safeDirectory, "templates", fileId, "template.html");
            string workspaceJsonStr = System.IO.Path.Join(safeDirectory, "workspace.json");
            string basicJsonStr = System.IO.Path.Join(safeDirectory, "new_basic.json");
            string finalisedJsonStr = System.IO.Path.Join(safeDirectory, "templates", fileId, "finalise.json");
            string taggedJsonStr = System.IO.Path.Join(safeDirectory, "templates", fileId, "tag.json");
            string editTaggedJsonStr = System.IO.Path.Join(safeDirectory, "templates", fileId, "editTagAttribute.json");
            string curWorkspaceContent = System.IO.File.ReadAllText(workspaceJsonStr);
            // The workspace record is needed only for its year of assessment, which picks the
            // taxonomy resource folder.
            WorkSpaceEntity curWorkSpace = JsonConvert.DeserializeObject<WorkSpaceEntity>(curWorkspaceContent);
            // Only the text before the first slash is kept, so a value shaped like X/Y selects
            // resources/X. A value without a slash is used whole.
            string curYear = curWorkSpace.Yearofassessment.Split("/")[0];
            // The metadata file supplies the publish date that is embedded in the namespace URIs
            // and the schema reference.
            string taxomonyMetadata = System.IO.Path.Join(resourcePath, "resources/" + curYear, "taxonomy_metadata.json");
            string fullTaxonomyFilePath = System.IO.Path.Join(resourcePath, "resources/" + curYear, "full_taxonomy.json");
            // With a template record, fs_full keeps the full taxonomy file and every other type
            // switches to smes_taxonomy.json. Without one, the default full file stays.
            if(entity != null)
            {
                if(entity.taxonomyType == "fs_full")
                {
                    fullTaxonomyFilePath = System.IO.Path.Join(resourcePath, "resources/" + curYear, "full_taxonomy.json");
                }
                else
                {
                    fullTaxonomyFilePath = System.IO.Path.Join(resourcePath, "resources/" + curYear, "smes_taxonomy.json");
                }
            }
            // allTaxonomyValue.json lists every tagged value of the template: element id, period,
            // axis members, currency, type and the keys that link nodes and nested groups.
            string allTaxonomyStr = System.IO.Path.Join(safeDirectory, "templates", fileId, "allTaxonomyValue.json");
            // The mandatory list holds elements that get zero-valued hidden facts at the end of
            // the document, whether or not the template tags them.
            string mandatoryValueJsonStr = System.IO.Path.Join(safeDirectory, "templates", fileId, "mandtoryList.json");
            List<TemplateDataEntity> templateList = new List<TemplateDataEntity>();
            // The raw JSON texts of new_basic.json, finalise.json, tag.json and
            // editTagAttribute.json are kept as strings because they are embedded, encrypted, into
            // the output exactly as read.
            string curWorkspaceContentBasic = System.IO.File.ReadAllText(basicJsonStr);
            string curWorkspaceContentFinalised = System.IO.File.ReadAllText(finalisedJsonStr);
            string curWorkspaceContentTagged = System.IO.File.ReadAllText(taggedJsonStr);
            string curWorkspaceContenteditTagged = System.IO.File.ReadAllText(editTaggedJsonStr);
            // These settings are applied only to finalise.json. Type names in the JSON are not
            // used to choose .NET types, and nesting deeper than 128 levels makes deserialization
            // fail.
            JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None, MaxDepth = 128 };
            List<FsTagJsonEntity> curTagList = JsonConvert.DeserializeObject<List<FsTagJsonEntity>>(curWorkspaceContentFinalised, settings);
            BasicInfoNewEntity allBasicEntity = JsonConvert.DeserializeObject<BasicInfoNewEntity>(curWorkspaceContentBasic);
            // Per-tag overrides of scale, decimals, sign reversal and date format, matched to
            // value entries by id == key inside the builder methods.
            List<EditTagAttributeEntity> editTagEntity = JsonConvert.DeserializeObject<List<EditTagAttributeEntity>>(curWorkspaceContenteditTagged);
            var curWorkspaceContentAllTaxonomyStr = File.ReadAllText(allTaxonomyStr);
            List<AllTaxonomyValueDto> allTaxonomyValueDtos = JsonConvert.DeserializeObject<List<AllTaxonomyValueDto>>(curWorkspaceContentAllTaxonomyStr);
            // Entries flagged setZero are dropped here, before units, contexts and facts are
            // derived, so they contribute nothing to the output.
            allTaxonomyValueDtos = allTaxonomyValueDtos.Where(a => a.setZero == false).ToList();
            // essential supplies the company name for the title, the IRD file number used as the
            // context entity identifier, the accounting period dates and the currency field.
            Essential allEntity = allBasicEntity.essential;
            List<BasicInfoDynamic> allBasicGeneral = allBasicEntity.general;
            var curMandatoryValueStr = File.ReadAllText(mandatoryValueJsonStr);
            // Mandatory entries go through the same unit and context derivation as tagged values,
            // but without axis members.
            List<MandatoryInfo> allMandatoryValues = JsonConvert.DeserializeObject<List<MandatoryInfo>>(curMandatoryValueStr);

            string newPackageName = packageName;
            //根据taxonomyType来取对应的taxonomy
            string fullTaxonomyJson = System.IO.File.ReadAllText(fullTaxonomyFilePath);
            // The taxonomy file holds one JSON object per taxonomy section. The selected section
            // must exist, because ToString is called on its value without a null check.
            var fullTaxonomyObject = JObject.Parse(fullTaxonomyJson);
            // "tc" is the section used when no template record was found. A record always switches
            // to fs_full or fs_smes below.
            string allTaxonomyListStr = fullTaxonomyObject["tc"].ToString();
            string curTaxonomyType = "tc";
            // Default scale for numeric facts. Per-tag edits in editTagAttribute.json can replace
            // it in the builders.
            int curScale = 0;
            if(entity != null)
            {
                // A null scale in the record becomes 0.
                curScale = entity.scale.GetValueOrDefault();
                curTaxonomyType = entity.taxonomyType;
                // Only fs_full reads the fs_full section, and any other record type reads fs_smes.
                if(entity.taxonomyType == "fs_full")
                {
                    allTaxonomyListStr = fullTaxonomyObject["fs_full"].ToString();
                }
                else
                {
                    allTaxonomyListStr = fullTaxonomyObject["fs_smes"].ToString();
                }
            }
            // The deserialized section provides Tags, which is searched by TagIdentifier for facts
            // and by Name for dimension axes and members.
            var allTaxonomyList = JsonConvert.DeserializeObject<TaxonomyEntity>(allTaxonomyListStr);

            // Each UnitInfo pairs a currency text and a taxonomy type with a generated unitID.
            // Facts cite it through unitRef, and the header writes one xbrli:unit per entry.
            List<UnitInfo> unitList = new List<UnitInfo>();
            var curCurrencyUsed = allEntity.tc_CurrencyUsed;
            // Normalises the currency of non-currency numeric items using the type from the
            // taxonomy, so all area, share and pure-like values share one currency label each
            // instead of splitting by whatever currency the user picked. Mandatory entries are not
            // normalised.
            foreach (var item in allTaxonomyValueDtos)
            {
                // Entries whose element id is not in the taxonomy keep their currency unchanged.
                var curTaxonomyTag = allTaxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
                if(curTaxonomyTag != null)
                {
                    // The label is only a grouping key; the unit measure written later comes from
                    // the type stored with the unit, not from this text.
                    if(curTaxonomyTag.Type == "num:areaItemType")
                    {
                        item.currency = "Square Kilometre";
                    }
                    else if(curTaxonomyTag.Type == "xbrli:sharesItemType")
                    {
                        item.currency = "Share";
                    }
                    else if(curTaxonomyTag.Type == "xbrli:pureItemType" || curTaxonomyTag.Type == "num:percentItemType" || curTaxonomyTag.Type == "xbrli:decimalItemType")
                    {
                        item.currency = "Pure";
                    }
                }
            }
            // Builds units from the value entries. The first entry seen for a currency creates a
            // unit with its type. A second unit for the same currency is added only when a
            // per-share item meets a non-per-share unit or the reverse, or when a monetary-like
            // item meets a pure-like unit. Once a currency has two units, nothing more is added
            // for it.
            foreach (var item in allTaxonomyValueDtos)
            {
                // Dates, text blocks and strings carry no unit, so they never create one.
                if(item.type == "xbrli:dateItemType" || item.type == "nonnum:textBlockItemType" || item.type == "xbrli:stringItemType")
                {
                    continue;
                }
                // The query is lazy, so each Count() re-reads unitList, including units added for
                // earlier entries.
                var curTempUtilType = unitList.Where(a => a.currency == item.currency);
                // First entry for this currency. "-" marks an entry with no currency and never
                // creates a unit.
                if(curTempUtilType.Count() == 0)
                {
                    if(item.currency != "-")
                    {
                        addUnitInfo(item.currency, item.type, unitList);
                    }
                }
                else
                {
                    // Worked example: an HKD monetary item creates unit A. A later HKD per-share
                    // item finds one unit whose type is monetary, falls into the final else and
                    // adds unit B. A third HKD monetary item then finds two units and adds
                    // nothing.
                    if(curTempUtilType.Count() == 1)
                    {
                        UnitInfo firstINfo = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
                        if(firstINfo != null)
                        {
                            // The existing unit is pure-like, area or shares. A second unit is
                            // added only when the new item is none of those five types, for
                            // example a monetary or per-share item.
                            if(firstINfo.taxonomyType == "num:percentItemType" || firstINfo.taxonomyType == "xbrli:pureItemType" || firstINfo.taxonomyType == "num:areaItemType" || firstINfo.taxonomyType == "xbrli:sharesItemType" || firstINfo.taxonomyType == "xbrli:decimalItemType")
                            {
                                if (item.type != "num:percentItemType" && item.type != "xbrli:pureItemType" && item.type != "num:areaItemType" && item.type != "xbrli:sharesItemType" && item.type != "xbrli:decimalItemType")
                                {
                                    if(item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                            else if(firstINfo.taxonomyType == "num:perShareItemType")
                            {
                                // The existing unit is per-share. A second unit is added only for
                                // a type outside the pure-like, area, shares and per-share group,
                                // such as monetary.
                                if (item.type != "num:percentItemType" && item.type != "xbrli:pureItemType" && item.type != "num:areaItemType" && item.type != "xbrli:sharesItemType" && item.type != "num:perShareItemType" && item.type != "xbrli:decimalItemType")
                                {
                                    if(item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                            else
                            {
                                // The existing unit is monetary or another type outside the two
                                // groups above. Only a per-share item earns a second unit, because
                                // its measure divides currency by shares.
                                if (item.type == "num:perShareItemType")
                                {
                                    if(item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Repeats the unit derivation for mandatory entries, so their zero facts can find a
            // unit with the same currency.
            foreach (var item in allMandatoryValues)
            {
                // Cleared before the type check, so every mandatory entry, text types included,
                // later looks up and creates contexts without dimensions.
                item.axisMemberInfo = "";
                if(item.type == "xbrli:dateItemType" || item.type == "nonnum:textBlockItemType" || item.type == "xbrli:stringItemType")
                {
                    continue;
                }
                var curTempUtilType = unitList.Where(a => a.currency == item.currency);
                if (curTempUtilType.Count() == 0)
                {
                    if(item.currency != "-")
                    {
                        addUnitInfo(item.currency, item.type, unitList);
                    }
                }
                else
                {
                    if (curTempUtilType.Count() == 1)
                    {
                        UnitInfo firstINfo = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
                        if(firstINfo != null)
                        {
                            if (firstINfo.taxonomyType == "num:percentItemType" || firstINfo.taxonomyType == "xbrli:pureItemType" || firstINfo.taxonomyType == "num:areaItemType" || firstINfo.taxonomyType == "xbrli:sharesItemType" || firstINfo.taxonomyType == "xbrli:decimalItemType")
                            {
                                if (item.type != "num:percentItemType" && item.type != "xbrli:pureItemType" && item.type != "num:areaItemType" && item.type != "xbrli:sharesItemType" && item.type != "xbrli:decimalItemType")
                                {
                                    if(item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                            else if (firstINfo.taxonomyType == "num:perShareItemType")
                            {
                                if (item.type != "num:percentItemType" && item.type != "xbrli:pureItemType" && item.type != "num:areaItemType" && item.type != "xbrli:sharesItemType" && item.type != "num:perShareItemType" && item.type != "xbrli:decimalItemType")
                                {
                                    if(item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                            else
                            {

                                if (item.type == "num:perShareItemType")
                                {
                                    if(item.currency != "-")
                                    {
                                        addUnitInfo(item.currency, item.type, unitList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // One context per distinct pair of period text and axis-member text. The pair
            // (periodtype, axisMemberInfo) is the lookup key everywhere contexts are resolved.
            List<PeriodInfo> periodInfoList = new List<PeriodInfo>();
            foreach (var item in allTaxonomyValueDtos)
            {
                // Every value entry gets a matching context here, so later lookups for these
                // entries with the same key always find one.
                var curPeriodInfo = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();
                if(curPeriodInfo == null)
                {
                    PeriodInfo periodInfo = new PeriodInfo();
                    periodInfo.periodType = item.pType;
                    periodInfo.period = item.periodtype;
                    // The "ird" prefix gives a GUID an id form that starts with a letter; the
                    // value becomes both the xbrli:context id and each fact's contextRef.
                    periodInfo.contentID = "ird" + Guid.NewGuid().ToString();
                    periodInfo.axisMember = item.axisMemberInfo;
                    periodInfoList.Add(periodInfo);
                }
                else
                {
                    if(curPeriodInfo.axisMember != item.axisMemberInfo)
                    {
                        PeriodInfo periodInfo = new PeriodInfo();
                        periodInfo.periodType = item.pType;
                        periodInfo.period = item.periodtype;
                        periodInfo.contentID = "ird" + Guid.NewGuid().ToString();
                        periodInfo.axisMember = item.axisMemberInfo;
                        periodInfoList.Add(periodInfo);
                    }
                }
            }
            // Mandatory entries add a context only when no context with the same period and an
            // empty axis already exists, so they can reuse a non-dimensional context made for a
            // tagged value.
            foreach (var item in allMandatoryValues)
            {
                var curPeriodInfo = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();

                if (curPeriodInfo == null)
                {
                    PeriodInfo periodInfo = new PeriodInfo();
                    periodInfo.periodType = item.pType;
                    periodInfo.period = item.periodtype;
                    periodInfo.contentID = "ird" + Guid.NewGuid().ToString();
                    periodInfo.axisMember = "";
                    periodInfoList.Add(periodInfo);
                }
            }
            // Nothing in this method adds to rows, so the insertRows payload is the serialized
            // empty list.
            List<InsertRow> rows = new List<InsertRow>();

            string xhtmlName = System.IO.Path.Join(savePath, newPackageName);//xhtml的名称
            // CreateNew throws when the output already exists, which stops an existing file from
            // being overwritten.
            using (FileStream file = new FileStream(xhtmlName, FileMode.CreateNew, FileAccess.Write))
            {
                // Recorded as soon as the file exists, so any later exception removes the partial
                // output.
                createdFile = xhtmlName;
                // A StreamWriter built on a stream with no encoding argument writes UTF-8, which
                // matches the charset declared in the head.
                StreamWriter writer = new StreamWriter(file);
                // CommonConstant.GetPublishDate reads the date from the year's
                // taxonomy_metadata.json; it is placed in the namespace URIs and the schema
                // reference path.
                string publishDate = CommonConstant.GetPublishDate(taxomonyMetadata);

                // The fs_full output declares the ird_fs and hkfrs-full prefixes, and every other
                // type declares ird_fs_pe and ird_fs_pe_localised. The Prefix values of taxonomy
                // tags must match the declared set for names and dimensions to resolve.
                if(curTaxonomyType == "fs_full")
                {
                    writer.WriteLine($"<html xml:lang=\"zh\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:utr=\"http://www.xbrl.org/2009/utr\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:link=\"http://www.xbrl.org/2003/linkbase\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" xmlns:ixt=\"http://www.xbrl.org/inlineXBRL/transformation/2020-02-12\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\" xmlns:ird_fs=\"http://xbrl.ird.gov.hk/taxonomy/{publishDate}/ird_fs\" xmlns:hkfrs-full=\"http://xbrl.ird.gov.hk/taxonomy/{publishDate}/ird_fs/new\" xmlns:iso4217=\"http://www.xbrl.org/2003/iso4217\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xbrldi=\"http://xbrl.org/2006/xbrldi\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xl=\"http://www.xbrl.org/2003/XLink\" xmlns:nonnum=\"http://www.xbrl.org/dtr/type/non-numeric\" xmlns:num=\"http://www.xbrl.org/dtr/type/numeric\" xmlns:xbrldt=\"http://xbrl.org/2005/xbrldt\" xmlns:ref=\"http://www.xbrl.org/2006/ref\">");
                }
                else
                {
                    writer.WriteLine($"<html xml:lang=\"zh\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:utr=\"http://www.xbrl.org/2009/utr\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:link=\"http://www.xbrl.org/2003/linkbase\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" xmlns:ixt=\"http://www.xbrl.org/inlineXBRL/transformation/2020-02-12\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\" xmlns:ird_fs_pe=\"http://xbrl.ird.gov.hk/taxonomy/{publishDate}/ird_fs_pe\" xmlns:ird_fs_pe_localised=\"http://xbrl.ird.gov.hk/taxonomy/{publishDate}/ird_fs_pe/new\" xmlns:iso4217=\"http://www.xbrl.org/2003/iso4217\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xbrldi=\"http://xbrl.org/2006/xbrldi\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xl=\"http://www.xbrl.org/2003/XLink\" xmlns:nonnum=\"http://www.xbrl.org/dtr/type/non-numeric\" xmlns:num=\"http://www.xbrl.org/dtr/type/numeric\" xmlns:xbrldt=\"http://xbrl.org/2005/xbrldt\" xmlns:ref=\"http://www.xbrl.org/2006/ref\">");
                }
                // The head is written directly as text, not through HtmlAgilityPack, so the tag
                // case written here is kept as it is.
                writer.WriteLine("<head>");
                writer.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />");
                writer.WriteLine("<meta content=\"8M\" name=\"DocumentNature\" />");
                writer.WriteLine("<meta content=\"0\" name=\"DocumentTemplateType\" />");
                // The company name goes into markup, so &, < and > are escaped. & is replaced
                // first so the entities added next are not escaped again: "A & B <C>" becomes "A
                // &amp; B &lt;C&gt;".
                writer.WriteLine("<title>" + allEntity.tc_CompanyName.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + " - Financial Statements</title>");
                //root metapack
                #region root meta
                using (Stream stream = new FileStream(filePath, FileMode.Open))
                {
                    // The tagging editor's template is parsed into a DOM that the rest of this
                    // block edits in place; only its Section0 area is written out at the end.
                    HtmlDocument finalHtmlDoc = new HtmlDocument();
                    finalHtmlDoc.Load(stream);
                    // Only the first style element is carried over. Without one, the output has no
                    // style block.
                    HtmlNode nodeStyle = finalHtmlDoc.DocumentNode.SelectSingleNode("//style");
                    if(nodeStyle != null)
                    {
                        // Prefixing "//" makes every margin-top property name unrecognised in CSS,
                        // so browsers drop those declarations while the rest of the style stays.
                        string styleContent = nodeStyle.InnerHtml.Replace("margin-top", "//margin-top");
                        // Forces a uniform span line height over whatever the template set.
                        styleContent = styleContent + " span {line-height: 20px !important;}";
                        writer.WriteLine("<style type='text/css'>" + styleContent + "</style>");
                    }
                    // The head closes here, which is why the style element must be written before
                    // this line.
                    writer.WriteLine("</head><body>");
                    // The ix:header sits in a hidden div so its hidden facts, contexts and units
                    // do not show in the rendered page.
                    writer.WriteLine("<div style='display:none'><ix:header>");
                    //xhtml:header
                    string curUrl = CommonConstant.url;
                    // Duration entries with an fkey point at a parent entry; they are written
                    // first so that a child and its parent can be combined into one nested fact.
                    List<AllTaxonomyValueDto> durationItem = allTaxonomyValueDtos.Where(a => a.type == "xbrli:durationItemType" && !string.IsNullOrEmpty(a.fkey)).ToList();
                    // All duration entries, parents and children. Entries already written by the
                    // first loop are skipped through durationSign.
                    List<AllTaxonomyValueDto> durationContent = allTaxonomyValueDtos.Where(a => a.type == "xbrli:durationItemType").ToList();
                    // Collects the ukeys already written as hidden facts so the second loop does
                    // not write them again.
                    List<string> durationSign = new List<string>();
                    // ix:hidden is opened when any duration entry exists, even if every entry is
                    // later skipped for having no year, month or day.
                    if(durationItem.Count > 0 || durationContent.Count > 0)
                    {
                        writer.WriteLine("<ix:hidden>");
                        if (durationItem.Count > 0)
                        {
                            // Entries whose element id is not in the taxonomy are skipped and also
                            // never reach durationSign.
                            foreach (var durationItem1 in durationItem)
                            {
                                var curTag = allTaxonomyList.Tags.Where(a => a.TagIdentifier == durationItem1.elementid).FirstOrDefault();
                                if (curTag != null)
                                {
                                    // Always found, because every value entry got a context with
                                    // this same key when periodInfoList was built.
                                    var curInfo = periodInfoList.Where(a => a.period == durationItem1.periodtype && a.axisMember == durationItem1.axisMemberInfo).FirstOrDefault();
                                    // In the nested case this id goes to the inner element, and
                                    // the outer element gets innerContent.
                                    string durationContentID = "ird" + Guid.NewGuid().ToString();
                                    var innerValue = curTag.Prefix + ":" + curTag.Name;
                                    // Builds an ISO 8601 duration from the parts that are present:
                                    // year "2" and day "15" with no month give "P2Y15D".
                                    var curDurationValue = "P";
                                    // An entry with no year, month or day produces no fact, and
                                    // its ukey is not recorded.
                                    if(string.IsNullOrEmpty(durationItem1.durationYear) && string.IsNullOrEmpty(durationItem1.durationMonth) && string.IsNullOrEmpty(durationItem1.durationDay))
                                    {
                                        continue;
                                    }
                                    if (!string.IsNullOrEmpty(durationItem1.durationYear))
                                    {
                                        curDurationValue = curDurationValue + durationItem1.durationYear + "Y";
                                    }
                                    if (!string.IsNullOrEmpty(durationItem1.durationMonth))
                                    {
                                        curDurationValue = curDurationValue + durationItem1.durationMonth + "M";
                                    }
                                    if (!string.IsNullOrEmpty(durationItem1.durationDay))
                                    {
                                        curDurationValue = curDurationValue + durationItem1.durationDay + "D";
                                    }
                                    // The parent is the duration entry whose ukey equals this
                                    // entry's fkey.
                                    var innerTag = durationContent.Where(a => a.ukey == durationItem1.fkey).FirstOrDefault();
                                    // Recorded before the parent check so the second loop never
                                    // writes this child again on its own.
                                    durationSign.Add(durationItem1.ukey);
                                    if (innerTag != null)
                                    {
                                        var innerContent = "ird" + Guid.NewGuid().ToString();
                                        var curTaxomonyTag = allTaxonomyList.Tags.Where(a => a.TagIdentifier == innerTag.elementid).FirstOrDefault();
                                        var innerXbrl = curDurationValue;
                                        // The parent's ukey is recorded only when its element
                                        // exists in the taxonomy; otherwise the second loop may
                                        // still write the parent as a separate fact.
                                        if (curTaxomonyTag != null)
                                        {
                                            durationSign.Add(innerTag.ukey);
                                            var curOuterValue = curTaxomonyTag.Prefix + ":" + curTaxomonyTag.Name;
                                            var curInfoOuter = periodInfoList.Where(a => a.period == innerTag.periodtype && a.axisMember == innerTag.axisMemberInfo).FirstOrDefault();
                                            // The inner element carries the parent entry's concept
                                            // and context and the duration text. The outer element
                                            // written next carries this entry's concept and
                                            // context.
                                            innerXbrl = $"<ix:nonNumeric contextRef=\"{curInfoOuter.contentID}\" name=\"{curOuterValue}\" id=\"{durationContentID}\">{innerXbrl}</ix:nonNumeric>";

                                        }
                                        // Written as the outer fact wrapping innerXbrl. When the
                                        // parent's element was not found, innerXbrl is just the
                                        // duration text.
                                        writer.WriteLine($"<ix:nonNumeric contextRef=\"{curInfo.contentID}\" name=\"{innerValue}\" id=\"{innerContent}\">{innerXbrl}</ix:nonNumeric>");
                                    }
                                    else
                                    {
                                        // No parent entry exists, so a single fact carries the
                                        // duration value.
                                        writer.WriteLine($"<ix:nonNumeric contextRef=\"{curInfo.contentID}\" name=\"{innerValue}\" id=\"{durationContentID}\">{curDurationValue}</ix:nonNumeric>");

                                    }
                                }
                            }
                        }
                        if(durationContent.Count > 0)
                        {
                            // Writes the remaining duration entries, those without fkey and
                            // parents not nested above, as standalone hidden facts.
                            foreach (var durationItem1 in durationContent)
                            {
                                // Skips children and parents already written by the first loop.
                                if (durationSign.Contains(durationItem1.ukey))
                                {
                                    continue;
                                }
                                var curTag = allTaxonomyList.Tags.Where(a => a.TagIdentifier == durationItem1.elementid).FirstOrDefault();
                                if (curTag != null)
                                {
                                    var curInfo = periodInfoList.Where(a => a.period == durationItem1.periodtype && a.axisMember == durationItem1.axisMemberInfo).FirstOrDefault();
                                    string durationContentID = "ird" + Guid.NewGuid().ToString();
                                    var innerValue = curTag.Prefix + ":" + curTag.Name;
                                    var curDurationValue = "P";
                                    if (string.IsNullOrEmpty(durationItem1.durationYear) && string.IsNullOrEmpty(durationItem1.durationMonth) && string.IsNullOrEmpty(durationItem1.durationDay))
                                    {
                                        continue;
                                    }
                                    if (!string.IsNullOrEmpty(durationItem1.durationYear))
                                    {
                                        curDurationValue = curDurationValue + durationItem1.durationYear + "Y";
                                    }
                                    if (!string.IsNullOrEmpty(durationItem1.durationMonth))
                                    {
                                        curDurationValue = curDurationValue + durationItem1.durationMonth + "M";
                                    }
                                    if (!string.IsNullOrEmpty(durationItem1.durationDay))
                                    {
                                        curDurationValue = curDurationValue + durationItem1.durationDay + "D";
                                    }
                                    writer.WriteLine($"<ix:nonNumeric contextRef=\"{curInfo.contentID}\" name=\"{innerValue}\" id=\"{durationContentID}\">{curDurationValue}</ix:nonNumeric>");
                                }
                            }

                        }
                        writer.WriteLine("</ix:hidden>");

                    }
                    // The schema reference points at the entry-point schema of the chosen
                    // taxonomy: ird_fs for fs_full and ird_fs_pe otherwise, both versioned by the
                    // publish date.
                    if(curTaxonomyType == "fs_full")
                    {
                        writer.WriteLine($"<ix:references xml:lang=\"zh\"><link:schemaRef xlink:type=\"simple\" xlink:href=\"{curUrl}{publishDate}/ird_fs-zh-hk_entry_point_{publishDate}.xsd\"></link:schemaRef></ix:references>");
                    }
                    else
                    {
                        writer.WriteLine($"<ix:references xml:lang=\"zh\"><link:schemaRef xlink:type=\"simple\" xlink:href=\"{curUrl}{publishDate}/ird_fs_pe-zh-hk_entry_point_{publishDate}.xsd\"></link:schemaRef></ix:references>");
                    }

                    //prepare field data value begin



                    var curStartArray = allEntity.tc_AccountingPeriodStartDate.Split("/");
                    // The accounting period dates are parsed as day/month/year with three
                    // slash-separated parts; a value that is not in that shape throws and aborts
                    // the whole conversion.
                    var curStartValue = new DateTime(Convert.ToInt32(curStartArray[2].Trim()), Convert.ToInt32(curStartArray[1].Trim()), Convert.ToInt32(curStartArray[0].Trim()));
                    var curEndArray = allEntity.tc_AccountingPeriodEndDate.Split("/");
                    var curEndValue = new DateTime(Convert.ToInt32(curEndArray[2].Trim()), Convert.ToInt32(curEndArray[1].Trim()), Convert.ToInt32(curEndArray[0].Trim()));
                    // ix:resources holds the xbrli:context and xbrli:unit elements that facts cite
                    // through contextRef and unitRef.
                    writer.WriteLine("<ix:resources>");
                    


                    var groupedYearList = curTagList.GroupBy(a => a.year).Select(a => a.FirstOrDefault().year);
                    List<PeriodTypeEntity> allTypeEntityList = new List<PeriodTypeEntity>();
                    // XBRL period elements take xs:date values, hence the fixed yyyy-MM-dd
                    // pattern.
                    var periodFormat = "yyyy-MM-dd";
                    // Writes one xbrli:context per PeriodInfo, with the context id set to the
                    // contentID that facts use.
                    foreach (var item in periodInfoList)
                    {
                        // Period text is split on "-": a duration reads as "start-end" and an
                        // instant uses only the first part. The dates are parsed with the current
                        // culture, so they must not contain hyphens themselves.
                        var curPeriodts = item.period.Split("-");
                        if (item.periodType == "duration")
                        {
                           
                            // Durations need two parts, so a duration period without a hyphen
                            // throws.
                            var curStartDate = Convert.ToDateTime(curPeriodts[0].Trim());
                            var curEndDate = Convert.ToDateTime(curPeriodts[1].Trim());
                            // A non-empty axisMember adds a scenario with explicit dimension
                            // members. Empty axisMember gives the one-line context in the else
                            // branch.
                            if (!string.IsNullOrEmpty(item.axisMember))
                            {
                                // axisMember has the form "Axis,Member|Axis,Member"; each pair
                                // becomes one xbrldi:explicitMember.
                                var curAxisMemberList = item.axisMember.Split("|");
                                writer.WriteLine($"<xbrli:context id=\"{item.contentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{allEntity.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                writer.WriteLine($"<xbrli:period><xbrli:startDate>{curStartDate.ToString(periodFormat)}</xbrli:startDate><xbrli:endDate>{curEndDate.ToString(periodFormat)}</xbrli:endDate></xbrli:period>");
                                writer.WriteLine("<xbrli:scenario>");
                                // Empty segments, for example from a trailing "|", are skipped.
                                foreach (var itemJ in curAxisMemberList)
                                {
                                    if (string.IsNullOrEmpty(itemJ))
                                    {
                                        continue;
                                    }
                                    // Each segment must contain a comma, otherwise index 1 does
                                    // not exist and the conversion aborts.
                                    string temp_Axis = itemJ.Split(",")[0];
                                    string temp_Member = itemJ.Split(",")[1];
                                    // Axes and members are matched by element Name, not
                                    // TagIdentifier, and the first tag with that name supplies the
                                    // prefix. A name missing from the taxonomy makes the Prefix
                                    // access throw.
                                    var curTempAxis = allTaxonomyList.Tags.Where(a => a.Name == temp_Axis).FirstOrDefault();
                                    var curTempMember = allTaxonomyList.Tags.Where(a => a.Name == temp_Member).FirstOrDefault();
                                    // Example: segment "AxisA,MemberB", where both tags have
                                    // prefix p, writes dimension "p:AxisA" with content
                                    // "p:MemberB".
                                    writer.WriteLine($"<xbrldi:explicitMember dimension=\"{curTempAxis.Prefix}:{temp_Axis}\">{curTempMember.Prefix}:{temp_Member}</xbrldi:explicitMember>");
                                }
                                writer.WriteLine("</xbrli:scenario>");
                                writer.WriteLine("</xbrli:context>");
                            }
                            else
                            {
                                // Non-dimensional duration context written on one line, with the
                                // IRD file number as the entity identifier.
                                writer.WriteLine($"<xbrli:context id=\"{item.contentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{allEntity.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:startDate>{curStartDate.ToString(periodFormat)}</xbrli:startDate><xbrli:endDate>{curEndDate.ToString(periodFormat)}</xbrli:endDate></xbrli:period></xbrli:context>");
                            }
                        }
                        else
                        {
                            // Instants use only the first date of the period text.
                            var curInstantDate = Convert.ToDateTime(curPeriodts[0].Trim());
                            if (!string.IsNullOrEmpty(item.axisMember))
                            {
                                var curAxisMemberList = item.axisMember.Split("|");
                                writer.WriteLine($"<xbrli:context id=\"{item.contentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{allEntity.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                writer.WriteLine("<xbrli:period><xbrli:instant>" + curInstantDate.ToString(periodFormat) + "</xbrli:instant></xbrli:period>");
                                writer.WriteLine("<xbrli:scenario>");
                                foreach (var itemJ in curAxisMemberList)
                                {
                                    if (string.IsNullOrEmpty(itemJ))
                                    {
                                        continue;
                                    }
                                    string temp_Axis = itemJ.Split(",")[0];
                                    string temp_Member = itemJ.Split(",")[1];
                                    var curTempAxis = allTaxonomyList.Tags.Where(a => a.Name == temp_Axis).FirstOrDefault();
                                    var curTempMember = allTaxonomyList.Tags.Where(a => a.Name == temp_Member).FirstOrDefault();
                                    writer.WriteLine($"<xbrldi:explicitMember dimension=\"{curTempAxis.Prefix}:{temp_Axis}\">{curTempMember.Prefix}:{temp_Member}</xbrldi:explicitMember>");
                                }
                                writer.WriteLine("</xbrli:scenario>");
                                writer.WriteLine("</xbrli:context>");
                            }
                            else
                            {
                                writer.WriteLine($"<xbrli:context id=\"{item.contentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{allEntity.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:instant>{curInstantDate.ToString(periodFormat)}</xbrli:instant></xbrli:period></xbrli:context>");
                            }
                        }

                    }


                    // Guards against writing the same unitID twice.
                    List<string> haveWriteGroup = new List<string>();

                    foreach (var unitInfo in unitList)
                    {
                        if(haveWriteGroup.Contains(unitInfo.unitID))
                        {
                            continue;
                        }
                        haveWriteGroup.Add(unitInfo.unitID);
                        // The unit measure follows the type stored with the unit, not its currency
                        // text: percent, pure and decimal units all measure xbrli:pure.
                        if(unitInfo.taxonomyType == "num:percentItemType" || unitInfo.taxonomyType == "xbrli:pureItemType" || unitInfo.taxonomyType == "xbrli:decimalItemType")
                            {
                            writer.WriteLine("<xbrli:unit id=\"" + unitInfo.unitID + "\"><xbrli:measure>xbrli:pure</xbrli:measure></xbrli:unit>");
                        }
                        else if(unitInfo.taxonomyType == "num:perShareItemType")
                        {
                            // Per-share units divide the ISO 4217 currency by xbrli:shares, so the
                            // currency text must be a currency code.
                            writer.WriteLine($"<xbrli:unit id=\"{unitInfo.unitID}\"><xbrli:divide><xbrli:unitNumerator><xbrli:measure>iso4217:{unitInfo.currency}</xbrli:measure></xbrli:unitNumerator><xbrli:unitDenominator><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unitDenominator></xbrli:divide></xbrli:unit>");
                        }
                        else if(unitInfo.taxonomyType == "num:areaItemType")
                        {
                            // Area units use the unit-registry square-kilometre measure declared
                            // by the utr prefix.
                            writer.WriteLine("<xbrli:unit id=\"" + unitInfo.unitID + "\"><xbrli:measure>utr:sqkm</xbrli:measure></xbrli:unit>");
                        }
                        else if(unitInfo.taxonomyType == "xbrli:sharesItemType")
                        {
                            writer.WriteLine("<xbrli:unit id=\"" + unitInfo.unitID + "\"><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unit>");
                        }
                        else
                        {
                            // Monetary and any other remaining types use the currency text
                            // directly as an ISO 4217 code, for example iso4217:HKD.
                            writer.WriteLine($"<xbrli:unit id=\"{unitInfo.unitID}\"><xbrli:measure>iso4217:{unitInfo.currency}</xbrli:measure></xbrli:unit>");
                        }
                    }
                    // All contexts and units are complete at this point, so every contextRef and
                    // unitRef written into the body refers to something declared above.
                    writer.WriteLine("</ix:resources>");
                    
                    //resource end
                    writer.WriteLine("</ix:header></div>");
                    var curFirstBody = finalHtmlDoc.DocumentNode.SelectSingleNode("//body");
                    // The template must contain a div with class Section0; its parent's div
                    // children are the only body content copied to the output.
                    var section0Node = finalHtmlDoc.DocumentNode.SelectSingleNode("//div[@class='Section0']");
                    var sectionParent = section0Node.ParentNode;
                    // Images are collected before the edits below; their attribute lists are read
                    // later to rebuild the exact markup that is then made self-closing.
                    var imgArr = finalHtmlDoc.DocumentNode.SelectNodes("//img");
                    // Elements sharing the id OLE_LINK1 are collected now and given distinct ids
                    // further down.
                    var oleLink = finalHtmlDoc.DocumentNode.SelectNodes("//*[@id='OLE_LINK1']");




                    // Tooltip spans are editor-only additions; removing them first keeps their
                    // text out of the fact values and out of the InnerText comparisons used in
                    // getParentHtml.
                    var allToolTips = finalHtmlDoc.DocumentNode.SelectNodes("//span[@class='tooltiptext']");
                    if (allToolTips != null)
                    {
                        foreach (var node in allToolTips)
                        {
                            node.Remove();
                        }
                    }
                    // Marker spans whose class contains sanjiao_rightTop are likewise dropped so
                    // they do not end up inside facts.
                    var allFaBiao = finalHtmlDoc.DocumentNode.SelectNodes("//span[contains(@class,'sanjiao_rightTop')]");
                    if (allFaBiao != null)
                    {
                        foreach (var node in allFaBiao)
                        {
                            node.Remove();
                        }
                    }
                    // Only br elements that carry attributes are removed; plain br elements stay
                    // in the template.
                    var allBRArr = finalHtmlDoc.DocumentNode.SelectNodes("//br");
                    if(allBRArr != null)
                    {
                        foreach (var node in allBRArr)
                        {
                            if(node.HasAttributes)
                            {
                                node.Remove();
                            }
                        }
                    }
                    // First merge pass. When a data-id appears on several nodes and the first one
                    // has no data-x-id but contains an element that does, the first node loses its
                    // data-id, leaving the tag to the nodes inside it.
                    var curDataIdArr = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id]");
                    if(curDataIdArr != null)
                    {
                        //同一data-id有多個node情況
                        List<string> repeatValue = curDataIdArr.Select(a => a.Attributes["data-id"].Value).Distinct().ToList();
                        foreach (var dataID in repeatValue)
                        {
                            // The data-id is placed inside single quotes in the XPath, so ids must
                            // not contain an apostrophe.
                            var repeatDataNode = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id='" + dataID + "']");
                            // Ids used on a single node are left for the later passes.
                            if (repeatDataNode != null && repeatDataNode.Count>1)
                            {
                                HtmlNode firstChildHtml = repeatDataNode[0];
                                if (firstChildHtml.HasAttributes)
                                {
                                    // Only the first node's own data-id attribute is removed; the
                                    // other nodes with this id are untouched.
                                    if(firstChildHtml.Attributes["data-x-id"] == null && firstChildHtml.InnerHtml.Contains("data-x-id"))
                                    {
                                        foreach (var innerAttr in firstChildHtml.Attributes)
                                        {
                                            if(innerAttr.Name == "data-id")
                                            {
                                                innerAttr.Remove();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Second merge pass. For every data-id it either strips ids that match no
                    // value entry, or folds all fragments carrying one id into the wrapper of the
                    // first fragment, so one node remains to become a single fact.
                    var curDataIdArr2 = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id]");
                    if (curDataIdArr2 != null)
                    {
                        //同一data-id有多個node情況
                        List<string> repeatValue = curDataIdArr2.Select(a => a.Attributes["data-id"].Value).Distinct().ToList();
                        foreach (var dataID in repeatValue)
                        {
                            // Nodes are looked up again for every id because earlier iterations
                            // replace inner HTML and create or remove nodes.
                            var repeatDataNode = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id='" + dataID + "']");
                            // The entry whose key equals the data-id decides whether the id is a
                            // real tag or a leftover.
                            var curTagM = allTaxonomyValueDtos.Where(a => a.key == dataID).FirstOrDefault();
                            // No value entry has this key, which includes entries removed by the
                            // setZero filter, so the data-id is stripped from every node and the
                            // content stays as plain text.
                            if (repeatDataNode != null && curTagM == null)
                            {
                                foreach (var node in repeatDataNode)
                                {
                                    if(node.HasAttributes)
                                    {
                                        foreach (var attrObj in node.Attributes)
                                        {
                                            if(attrObj.Name == "data-id")
                                            {
                                                attrObj.Remove();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Records, per data-id, the wrapper node created for the first
                                // fragment; later fragments of the same id are appended into it.
                                List<TagDataInfo> haveRemoveList = new List<TagDataInfo>();
                                // Holds the container's inner HTML after its first fragment is
                                // wrapped, keyed by data-id.
                                Dictionary<string, string> dataNameVSValue = new Dictionary<string, string>();
                                // curForeachIndex counts nodes, and curNeedRemove is the index of
                                // the next node to handle. Nodes in between were already included
                                // in a container copied as a whole and are skipped.
                                var curForeachIndex = 0;
                                var curNeedRemove = 0;
                                foreach (var node in repeatDataNode)
                                {
                                    // Example: when the first container holds two spans with
                                    // data-id X, getMatchCount returns 2, curNeedRemove becomes 2,
                                    // node 1 is skipped and node 2 is the next one handled.
                                    if(curForeachIndex == curNeedRemove)
                                    {
                                        if (node.HasAttributes)
                                        {
                                            foreach (var attrObj in node.Attributes)
                                            {
                                                if (attrObj.Name == "data-id")
                                                {
                                                    // data-x-id and nested-group-id are remembered so
                                                    // their attribute text can be stripped from copied
                                                    // markup, or carried onto the new wrapper.
                                                    string nestedTagGroupID = "";
                                                    var dataXID = "";
                                                    if(node.Attributes["data-x-id"] != null)
                                                    {
                                                        dataXID = node.Attributes["data-x-id"].Value;
                                                    }
                                                    // A fragment whose id is a plain child of its nested
                                                    // group (matching ukey and fkey, no nestedType) is
                                                    // left for the nested-group pass. curNeedRemove is
                                                    // not advanced, so no later node of this data-id is
                                                    // handled in this loop.
                                                    if (node.Attributes["nested-group-id"] != null)
                                                    {
                                                        nestedTagGroupID = node.Attributes["nested-group-id"].Value;
                                                        var curTagMNest = allTaxonomyValueDtos.Where(a => a.ukey == attrObj.Value && a.fkey == nestedTagGroupID && string.IsNullOrEmpty(a.nestedType)).FirstOrDefault();
                                                        if (curTagMNest != null)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    // A record means this id already has a wrapper, so
                                                    // this fragment is a continuation that gets copied
                                                    // into it.
                                                    var curhaveRemoveInfo = haveRemoveList.Where(a => a.dataID == attrObj.Value).FirstOrDefault();
                                                    if (curhaveRemoveInfo != null)
                                                    {
                                                        // Continuations are appended only when the wrapper's
                                                        // parent is not a table cell, so fragments in other
                                                        // cells are not pulled into one cell.
                                                        if (curhaveRemoveInfo.hNode.ParentNode != null && curhaveRemoveInfo.hNode.ParentNode.Name != "td")
                                                        {
                                                            // getParentHtml climbs to the outermost ancestor
                                                            // whose text equals the fragment's, so the whole
                                                            // visual block is copied.
                                                            var curParent = getParentHtml(node);
                                                            // Every occurrence of the id inside this container
                                                            // is counted as consumed, so nodes nested within it
                                                            // are skipped by the index check.
                                                            var curMatchCount = getMatchCount(curParent.OuterHtml, attrObj.Value);
                                                            curNeedRemove = curNeedRemove + curMatchCount;
                                                            var curInner = "";
                                                            // Paragraph and div containers are copied with their
                                                            // structure. Other containers, such as spans or
                                                            // cells, are copied more directly in the else
                                                            // branch.
                                                            if (curParent.Name == "p" || curParent.Name == "div")
                                                            {
                                                                // A span wrapper can only hold inline content, so
                                                                // just the container's inner HTML is appended,
                                                                // wrapped in a span, with the tag attributes removed
                                                                // as text.
                                                                if (curhaveRemoveInfo.hNode.Name == "span")
                                                                {
                                                                    if (!string.IsNullOrEmpty(dataXID))
                                                                    {
                                                                        // Attributes are removed by exact text match on the
                                                                        // double-quoted form, for example data-id="X", which
                                                                        // is how HtmlAgilityPack writes them out.
                                                                        var curInner1 = HtmlNode.CreateNode("<span>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "</span>");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                    else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode("<span>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode("<span>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "") + "</span>");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // For a non-span wrapper, the whole paragraph is
                                                                    // appended inside a block span that keeps its class,
                                                                    // so it still renders as its own paragraph.
                                                                    curInner = "<span style='display: block;margin: 1em 0;' ";
                                                                    if (curParent.HasAttributes)
                                                                    {
                                                                        foreach (var attr in curParent.Attributes)
                                                                        {
                                                                            if (attr.Name == "class")
                                                                            {
                                                                                curInner = curInner + $" {attr.Name}='{attr.Value} '";
                                                                            }
                                                                        }
                                                                    }
                                                                    if (!string.IsNullOrEmpty(dataXID))
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode(curInner + ">" + curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "</span>");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                    else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode(curInner + ">" + curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode(curInner + ">" + curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "") + "</span>");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // For containers that are not p or div, the copied
                                                                // markup is appended without an extra span.
                                                                if (curhaveRemoveInfo.hNode.Name == "span")
                                                                {
                                                                    if (!string.IsNullOrEmpty(dataXID))
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode("" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                    else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode("" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode("" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "") + "");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (!string.IsNullOrEmpty(dataXID))
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode("" + curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                    else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode("" + curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        var curInner1 = HtmlNode.CreateNode("" + curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "") + "");
                                                                        if (curInner1 != null)
                                                                        {
                                                                            curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // First fragment of this id: the container gets a
                                                        // new wrapper that carries the tag, and later
                                                        // continuations are appended into that wrapper.
                                                        var curParent = getParentHtml(node);
                                                        //增加计算
                                                        var curMatchCount = getMatchCount(curParent.OuterHtml, attrObj.Value);
                                                        // The same consumption counting as for
                                                        // continuations, so inner duplicates of this id are
                                                        // not handled twice.
                                                        curNeedRemove = curNeedRemove + curMatchCount;
                                                        var curInner = "";
                                                        // Default block style for the wrapper; the
                                                        // container's own style is appended to it, so
                                                        // container rules that come later win where they
                                                        // overlap.
                                                        var curInnerStyle = "display: block;margin: 1em 0;";
                                                        // A p or div container keeps its element and
                                                        // receives a single span wrapper that carries
                                                        // data-id, plus data-x-id and nested-group-id when
                                                        // present.
                                                        if (curParent.Name == "p" || curParent.Name == "div")
                                                        {
                                                            // [stylecontent] is a placeholder that is filled
                                                            // after the container's attributes have been merged
                                                            // in.
                                                            curInner = "<span style='[stylecontent]' " + "data-id='" + attrObj.Value + "' ";
                                                            if(!string.IsNullOrEmpty(dataXID))
                                                            {
                                                                curInner = curInner + " data-x-id='" + dataXID + "' ";
                                                            }
                                                            if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                            {
                                                                curInner = curInner + " nested-group-id='" + nestedTagGroupID + "' ";
                                                            }
                                                            if (curParent.HasAttributes)
                                                            {
                                                                foreach (var attr in curParent.Attributes)
                                                                {
                                                                    // The container's style is merged into the wrapper's
                                                                    // placeholder instead of being emitted as a second
                                                                    // style attribute.
                                                                    if (attr.Name == "style")
                                                                    {
                                                                        curInnerStyle = curInnerStyle + attr.Value;
                                                                    }
                                                                    else if (attr.Name == "class")
                                                                    {
                                                                        // The wrapper adds "tagged tooltip" to the
                                                                        // container's classes. Other attributes are copied
                                                                        // unchanged.
                                                                        curInner = curInner + $" {attr.Name}='{attr.Value} tagged tooltip'";
                                                                    }
                                                                    else
                                                                    {
                                                                        curInner = curInner + $" {attr.Name}='{attr.Value}'";
                                                                    }
                                                                }
                                                            }
                                                            curInner = curInner.Replace("[stylecontent]", curInnerStyle);
                                                            // The container's content sits in an inner block
                                                            // span with its tag attributes removed, so only the
                                                            // outer wrapper carries the id.
                                                            if (!string.IsNullOrEmpty(dataXID))
                                                            {
                                                                curInner = curInner + " ><span style='display: block;margin: 1em 0;'>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "</span></span>";

                                                            }
                                                            else if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                            {
                                                                curInner = curInner + " ><span style='display: block;margin: 1em 0;'>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span></span>";

                                                            }
                                                            else
                                                            {
                                                                curInner = curInner + " ><span style='display: block;margin: 1em 0;'>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "") + "</span></span>";
                                                            }
                                                            // The container keeps its element; its content
                                                            // becomes the new wrapper, which later becomes the
                                                            // first child recorded as hNode.
                                                            curParent.InnerHtml = curInner;
                                                        }
                                                        else if(curParent.Name == "td" && curParent.Attributes["data-id"] != null)
                                                        {
                                                            // A table cell that already carries the data-id
                                                            // keeps it, and only the copies inside lose theirs,
                                                            // so the cell itself becomes the tagged node.
                                                            curParent.InnerHtml = curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "");
                                                        }
                                                        else
                                                        {
                                                            // Other containers get a span wrapper as their only
                                                            // child. When the container itself already carries
                                                            // this same data-id, the wrapper is a plain span so
                                                            // the id is not duplicated.
                                                            if(!string.IsNullOrEmpty(dataXID))
                                                            {
                                                                // checkHasDataID with an id is true only when the
                                                                // container's own data-id equals this id.
                                                                if(checkHasDataID(curParent, attrObj.Value))
                                                                {
                                                                    curParent.InnerHtml = "<span>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "") + "</span>";
                                                                }
                                                                else
                                                                {
                                                                    // Otherwise the new span carries the tag, together
                                                                    // with data-x-id, and the container's content with
                                                                    // those attributes removed.
                                                                    curParent.InnerHtml = $"<span class='tagged tooltip' data-id='{attrObj.Value}' data-x-id='{dataXID}'>{curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("data-x-id=\"" + dataXID + "\"", "")}</span>";

                                                                }
                                                            }
                                                            else if(!string.IsNullOrEmpty(nestedTagGroupID))
                                                            {
                                                                if(checkHasDataID(curParent, attrObj.Value))
                                                                {
                                                                    curParent.InnerHtml = "<span>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>";
                                                                }
                                                                else
                                                                {
                                                                    // When the container already carries some other
                                                                    // data-id, the new span takes this id but not the
                                                                    // group id.
                                                                    if(checkHasDataID(curParent))
                                                                    {
                                                                        curParent.InnerHtml = $"<span class='tagged tooltip' data-id='{attrObj.Value}'>{curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "")}</span>";

                                                                    }
                                                                    else
                                                                    {
                                                                        curParent.InnerHtml = $"<span class='tagged tooltip' data-id='{attrObj.Value}' nested-group-id='{nestedTagGroupID}'>{curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "")}</span>";
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Plain tags without data-x-id or a group follow the
                                                                // same rule: reuse the container's own id or add a
                                                                // tagged span.
                                                                if(checkHasDataID(curParent, attrObj.Value))
                                                                {
                                                                    curParent.InnerHtml = "<span>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "") + "</span>";
                                                                }
                                                                else
                                                                {
                                                                    curParent.InnerHtml = $"<span class='tagged tooltip' data-id='{attrObj.Value}'>{curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "")}</span>";
                                                                }
                                                            }
                                                        }
                                                        // Saved so the cleanup pass can restore the wrapped
                                                        // content by id; Add throws on a duplicate key, and
                                                        // it runs only once per id because the record below
                                                        // sends later fragments down the continuation
                                                        // branch.
                                                        dataNameVSValue.Add(attrObj.Value, curParent.InnerHtml);
                                                        // hNode is the container's first child, which is the
                                                        // new wrapper in the p, div and span-wrapping cases,
                                                        // and whatever child comes first in the table-cell
                                                        // case.
                                                        haveRemoveList.Add(new TagDataInfo() { dataID = attrObj.Value, hNode = curParent.FirstChild, attributeValue = curInner });
                                                    }
                                                    // When the fragment and its parent share the same
                                                    // nested group, the fragment's own nested-group-id
                                                    // is removed so that only the outer element keeps
                                                    // the group.
                                                    if (node != null && node.ParentNode != null)
                                                    {
                                                        foreach (var item in node.ParentNode.Attributes)
                                                        {
                                                            if (item.Name == "nested-group-id")
                                                            {
                                                                if (node.ParentNode.Attributes["nested-group-id"].Value == nestedTagGroupID)
                                                                {
                                                                    node.Attributes["nested-group-id"].Remove();
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Each node is handled through its first data-id
                                                    // attribute only.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Counts every node, handled or skipped, so it stays aligned
                                    // with curNeedRemove.
                                    curForeachIndex++;
                                }
                                // Records ids already cleaned in this pass: the first surviving
                                // node is finalised and any later ones are removed.
                                var curHaveRemove = new List<TagDataInfo>();
                                // The nodes still carrying this id are the wrapper and the
                                // original continuation fragments, whose content has already been
                                // copied into the wrapper.
                                var otherNestNode = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id='" + dataID + "']");
                                if(otherNestNode != null)
                                {
                                    foreach (var node in otherNestNode)
                                    {
                                        if (node.HasAttributes)
                                        {
                                            foreach (var attrObj in node.Attributes)
                                            {
                                                if (attrObj.Name == "data-id")
                                                {
                                                    string nestedTagGroupID = "";
                                                    if (node.Attributes["nested-group-id"] != null)
                                                    {
                                                        nestedTagGroupID = node.Attributes["nested-group-id"].Value;
                                                        // Plain group children are again left for the nested
                                                        // pass.
                                                        var curTagMNest = allTaxonomyValueDtos.Where(a => a.ukey == attrObj.Value && a.fkey == nestedTagGroupID && string.IsNullOrEmpty(a.nestedType)).FirstOrDefault();
                                                        if (curTagMNest != null)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    // A second node with this id is a continuation whose
                                                    // content now lives in the wrapper, so its whole
                                                    // container is removed.
                                                    var curRemovedInfo = curHaveRemove.Where(a => a.dataID == attrObj.Value).FirstOrDefault();
                                                    if (curRemovedInfo != null)
                                                    {
                                                        var curRemoveParent = getParentHtml(node);
                                                        curRemoveParent.Remove();
                                                        break;
                                                    }
                                                    var curParent = getParentHtml(node);
                                                    // The first node remaining is the wrapper; the
                                                    // copies appended inside it still contain the id as
                                                    // text and are cleaned here.
                                                    var curInfo = haveRemoveList.Where(a => a.dataID == attrObj.Value).FirstOrDefault();
                                                    if (curInfo != null)
                                                    {
                                                        curInfo.hNode.InnerHtml = curInfo.hNode.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "");
                                                    }
                                                    else
                                                    {
                                                        curParent.InnerHtml = dataNameVSValue[attrObj.Value];
                                                    }
                                                    curHaveRemove.Add(new TagDataInfo() { dataID = attrObj.Value });
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }



                            }

                        }

                    }
                    // Third merge pass: the same folding, keyed by nested-group-id, so that all
                    // fragments of a nested group end up in one wrapper.
                    var curNestTagGroup = finalHtmlDoc.DocumentNode.SelectNodes("//*[@nested-group-id]");
                    if (curNestTagGroup != null)
                    {
                        //同一data-id有多個node情況
                        List<string> repeatValue = curNestTagGroup.Select(a => a.Attributes["nested-group-id"].Value).Distinct().ToList();
                        foreach (var dataID in repeatValue)
                        {
                            var repeatDataNode = finalHtmlDoc.DocumentNode.SelectNodes("//*[@nested-group-id='" + dataID + "']");
                            // A group is real when some value entry names it as its fkey.
                            var curTagM = allTaxonomyValueDtos.Where(a => a.fkey == dataID ).FirstOrDefault();
                            // For an unknown group only data-id is stripped; the nested-group-id
                            // attributes stay until the final attribute cleanup.
                            if (repeatDataNode != null && curTagM == null)
                            {
                                foreach (var node in repeatDataNode)
                                {
                                    if (node.HasAttributes)
                                    {
                                        foreach (var attrObj in node.Attributes)
                                        {
                                            if (attrObj.Name == "data-id")
                                            {
                                                attrObj.Remove();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if(repeatDataNode != null && repeatDataNode.Count >1)
                            {
                                // beforeStr collects the inner HTML of fragments already handled,
                                // and a fragment whose content is already in it is not copied
                                // again.
                                var beforeStr = "";
                                List<TagDataInfo> haveRemoveList = new List<TagDataInfo>();
                                Dictionary<string, string> dataNameVSValue = new Dictionary<string, string>();
                                var curForeachIndex = 0;
                                List<string> repeatStrList = new List<string>();
                                foreach (var node in repeatDataNode)
                                {
                                    if (node.HasAttributes)
                                    {
                                        foreach (var attrObj in node.Attributes)
                                        {
                                            if (attrObj.Name == "data-id")
                                            {
                                                string nestedTagGroupID = "";
                                                var haveInner = false;
                                                if (node.Attributes["nested-group-id"] != null)
                                                {
                                                    nestedTagGroupID = node.Attributes["nested-group-id"].Value;
                                                    // An entry marked "inner" for this group and data-id
                                                    // means the fragment is itself a tagged fact inside
                                                    // the group and must keep its own markup.
                                                    var curTagMNest = allTaxonomyValueDtos.Where(a => a.fkey == dataID && a.ukey == attrObj.Value && a.nestedType == "inner").FirstOrDefault();
                                                    if (curTagMNest != null)
                                                    {
                                                        haveInner = true;
                                                    }
                                                }
                                                // Wrappers here are recorded under the group id, not
                                                // the data-id, so all fragments of a group gather in
                                                // one wrapper.
                                                var curhaveRemoveInfo = haveRemoveList.Where(a => a.dataID == nestedTagGroupID).FirstOrDefault();
                                                if (curhaveRemoveInfo != null)
                                                {
                                                    // As in the data-id pass, continuations are not
                                                    // appended when the wrapper sits directly in a table
                                                    // cell.
                                                    if (curhaveRemoveInfo.hNode.ParentNode != null && curhaveRemoveInfo.hNode.ParentNode.Name != "td")
                                                    {
                                                        var curParent = getParentHtml(node);
                                                        var curInner = "";
                                                        if(curParent.Name == "p" || curParent.Name == "div")
                                                        {
                                                            // Repeated content is skipped unless its text is the
                                                            // literal entity &nbsp;, which is treated as a
                                                            // deliberate blank line.
                                                            if (beforeStr.Contains(curParent.InnerHtml) && curParent.InnerText != "&nbsp;")
                                                            {
                                                                break;
                                                            }
                                                            beforeStr = beforeStr + " " + curParent.InnerHtml;
                                                            curForeachIndex++;
                                                            repeatStrList.Add(curParent.InnerHtml);
                                                            curInner = "<span style='display: block;margin: 1em 0;' ";
                                                            if (curParent.HasAttributes)
                                                            {
                                                                foreach (var attr in curParent.Attributes)
                                                                {
                                                                    if (attr.Name == "class")
                                                                    {
                                                                        curInner = curInner + $" {attr.Name}='{attr.Value} '";
                                                                    }
                                                                }
                                                            }
                                                            // Inner facts are copied whole and marked notRemove,
                                                            // so the cleanup loop below keeps their original
                                                            // node and the data-id pass can still tag them.
                                                            if(haveInner)
                                                            {
                                                                var curInnerNode = HtmlNode.CreateNode(curParent.OuterHtml);
                                                                // Setting class replaces the fragment's classes with
                                                                // the marker set, including nested-tagged and
                                                                // inner-tag.
                                                                curInnerNode.SetAttributeValue("class", "tagged tooltip nested-tagged inner-tag notRemove");
                                                                var curInner1 = HtmlNode.CreateNode(curInner + ">" + curInnerNode.OuterHtml + "</span>");
                                                                if (curInner1 != null)
                                                                {
                                                                    curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                var curInner1 = HtmlNode.CreateNode(curInner + ">" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                if (curInner1 != null)
                                                                {
                                                                    curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                }
                                                            }


                                                        }
                                                        else
                                                        {

                                                            // Applies when the fragment sits in a paragraph
                                                            // whose text occurs in the URL-decoded stored cell
                                                            // value of this data-id, meaning the paragraph
                                                            // belongs to the stored value.
                                                            if(curParent.ParentNode != null && curParent.ParentNode.Name == "p" && checkIsContains(allTaxonomyValueDtos, attrObj.Value, curParent.ParentNode.InnerText))
                                                            {
                                                                if (beforeStr.Contains(curParent.InnerHtml) && curParent.InnerText != "&nbsp;")
                                                                {
                                                                    break;
                                                                }
                                                                // HtmlNodeCollection indexed by a node returns its
                                                                // position. Fragments after the first child stay
                                                                // inline, and the first child starts a new block.
                                                                if(curParent.ParentNode.ChildNodes[curParent] > 0)
                                                                {
                                                                    beforeStr = beforeStr + " " + curParent.InnerHtml;
                                                                    var curInner1 = HtmlNode.CreateNode("<span style='margin: 1em 0;'>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                    if (curInner1 != null)
                                                                    {
                                                                        curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    beforeStr = beforeStr + " " + curParent.ParentNode.InnerHtml;
                                                                    var curInner1 = HtmlNode.CreateNode("<span style='display: block;margin: 1em 0;'>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>");
                                                                    if (curInner1 != null)
                                                                    {
                                                                        curhaveRemoveInfo.hNode.AppendChild(curInner1);
                                                                    }
                                                                }
                                                                curForeachIndex++;
                                                                repeatStrList.Add(curParent.InnerHtml);

                                                            }
                                                            else
                                                            {

                                                                // For other placements the whole container markup is
                                                                // appended; inner facts keep their attributes, and
                                                                // all other fragments have the id and group
                                                                // attributes stripped.
                                                                beforeStr = beforeStr + " " + curParent.InnerHtml;
                                                                if(haveInner)
                                                                {
                                                                    var curInnerNode = HtmlNode.CreateNode(curParent.OuterHtml);
                                                                    curInnerNode.SetAttributeValue("class", "tagged tooltip nested-tagged inner-tag notRemove");
                                                                    if (curInnerNode != null)
                                                                    {
                                                                        curhaveRemoveInfo.hNode.AppendChild(curInnerNode);
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    var curInnerNode = HtmlNode.CreateNode(curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", ""));
                                                                    if (curInnerNode != null)
                                                                    {
                                                                        curhaveRemoveInfo.hNode.AppendChild(curInnerNode);
                                                                    }
                                                                }
                                                                curForeachIndex++;
                                                                repeatStrList.Add(curParent.InnerHtml);

                                                            }
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // First fragment of the group: the container is
                                                    // wrapped much as in the data-id pass, with the
                                                    // group recorded as the key.
                                                    var curParent = getParentHtml(node);
                                                    beforeStr = beforeStr + curParent.InnerHtml;
                                                    var curInner = "";
                                                    var curInnerStyle = "display: block;margin: 1em 0;";
                                                    if (curParent.Name == "p" || curParent.Name == "div")
                                                    {
                                                        // A container that already carries a data-id gets a
                                                        // wrapper without one, so the id is not duplicated.
                                                        if(curParent.Attributes["data-id"] != null)
                                                        {
                                                            curInner = "<span style='[stylecontent]'";

                                                        }
                                                        else
                                                        {
                                                            curInner = "<span style='[stylecontent]' " + "data-id='" + attrObj.Value + "' ";
                                                            if (!string.IsNullOrEmpty(nestedTagGroupID))
                                                            {
                                                                curInner = curInner + " nested-group-id='" + nestedTagGroupID + "' ";
                                                            }

                                                        }
                                                        if (curParent.HasAttributes)
                                                        {
                                                            foreach (var attr in curParent.Attributes)
                                                            {
                                                                if (attr.Name == "style")
                                                                {
                                                                    curInnerStyle = curInnerStyle + attr.Value;
                                                                }
                                                                else if (attr.Name == "class")
                                                                {
                                                                    curInner = curInner + $" {attr.Name}='{attr.Value} tagged tooltip'";
                                                                }
                                                                else
                                                                {
                                                                    curInner = curInner + $" {attr.Name}='{attr.Value}'";
                                                                }
                                                            }
                                                        }
                                                        curInner = curInner.Replace("[stylecontent]", curInnerStyle);
                                                        // Unlike the data-id pass, the inner span has no
                                                        // block style; only the outer wrapper carries it.
                                                        curInner = curInner + " ><span>" + curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span></span>";
                                                        curParent.InnerHtml = curInner;
                                                    }
                                                    else if (curParent.Name == "td" && curParent.Attributes["data-id"] != null)
                                                    {
                                                        // A tagged table cell keeps its own attributes and
                                                        // only its inner copies are stripped.
                                                        curParent.InnerHtml = curParent.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "");
                                                    }
                                                    else
                                                    {
                                                        if (curParent.Attributes["data-id"] != null)
                                                        {
                                                            // The container's content is replaced by a span
                                                            // holding a stripped copy of the container's outer
                                                            // markup.
                                                            curParent.InnerHtml = "<span>" + curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "") + "</span>";
                                                        }
                                                        else
                                                        {
                                                            curParent.InnerHtml = $"<span class='tagged tooltip' data-id='{attrObj.Value}' nested-group-id='{nestedTagGroupID}'>{curParent.OuterHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + nestedTagGroupID + "\"", "")}</span>";

                                                        }
                                                    }
                                                    dataNameVSValue.Add(attrObj.Value, curParent.InnerHtml);
                                                    // Keyed by the group id so every later fragment of
                                                    // this group finds this wrapper.
                                                    haveRemoveList.Add(new TagDataInfo() { dataID = nestedTagGroupID, hNode = curParent.FirstChild, attributeValue = curInner });

                                                    curForeachIndex++;
                                                    repeatStrList.Add(curParent.InnerHtml);
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Cleanup for the group: the first node still carrying it has its
                                // wrapper cleaned of id text, and later nodes have their
                                // containers removed unless they are marked notRemove.
                                List<TagDataInfo> haveRemoveList1 = new List<TagDataInfo>();
                                var repeatDataNode1 = finalHtmlDoc.DocumentNode.SelectNodes("//*[@nested-group-id='" + dataID + "']");
                                if (repeatDataNode1 != null)
                                {
                                    foreach (var node in repeatDataNode1)
                                    {
                                        if (node.HasAttributes)
                                        {
                                            foreach (var attrObj in node.Attributes)
                                            {
                                                if (attrObj.Name == "data-id")
                                                {
                                                    string nestedTagGroupID = "";
                                                    if (node.Attributes["nested-group-id"] != null)
                                                    {
                                                        nestedTagGroupID = node.Attributes["nested-group-id"].Value;
                                                    }
                                                    // Once this group has been seen, every further node
                                                    // of it is a continuation already copied into the
                                                    // wrapper.
                                                    var curhaveRemoveInfo = haveRemoveList1.Where(a => a.dataID == nestedTagGroupID).FirstOrDefault();
                                                    if (curhaveRemoveInfo != null)
                                                    {
                                                        var curParent = getParentHtml(node);
                                                        if(curParent.Attributes["class"] != null)
                                                        {
                                                            // Inner facts marked notRemove keep their original
                                                            // container so they can still be tagged.
                                                            if(curParent.Attributes["class"].Value.Contains("notRemove"))
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        curParent.Remove();
                                                    }
                                                    else
                                                    {
                                                        var curParent = getParentHtml(node);
                                                        // The wrapper recorded for the group has the data-id
                                                        // and group attribute text stripped from its copied
                                                        // content.
                                                        var curInfo = haveRemoveList.Where(a => a.dataID == nestedTagGroupID).FirstOrDefault();
                                                        if(curInfo != null)
                                                        {
                                                            curInfo.hNode.InnerHtml = curInfo.hNode.InnerHtml.Replace("data-id=\"" + attrObj.Value + "\"", "").Replace("nested-group-id=\"" + dataID + "\"", "");
                                                        }
                                                        else
                                                        {
                                                            curParent.InnerHtml = dataNameVSValue[nestedTagGroupID];

                                                        }
                                                    }
                                                    haveRemoveList1.Add(new TagDataInfo() { dataID = nestedTagGroupID });
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    // Paragraph cleanup. Empty paragraphs without attributes are removed, and a
                    // paragraph whose only content is &nbsp; becomes a line break.
                    var fbH = finalHtmlDoc.DocumentNode.SelectNodes("//p");
                    if(fbH != null)
                    {
                        foreach (var node in fbH)
                        {
                            // Paragraphs with attributes are kept even when empty, since their
                            // style may still affect layout.
                            if(string.IsNullOrEmpty(node.InnerText) && !node.HasAttributes)
                            {
                                node.Remove();
                            }
                            else
                            {
                                // InnerText here is the literal "&nbsp;", because the entity is
                                // compared as written rather than decoded.
                                if(!string.IsNullOrEmpty(node.InnerText) && node.InnerText == "&nbsp;")
                                {
                                    if(node.HasChildNodes && node.ChildNodes.Count == 1)
                                    {
                                        node.InnerHtml = node.InnerHtml.Replace("&nbsp;", "<br />");
                                    }
                                }
                                // Checks the second attribute by position; when its value equals
                                // this exact margin rule, the top margin is replaced. Any other
                                // value is left as is.
                                if(node.HasAttributes && node.Attributes.Count >1)
                                {
                                    if(node.Attributes[1].Value == "margin-top:4.55pt;margin-left:53.15pt;")
                                    {
                                        node.Attributes[1].Value = "margin-top:18.55pt;margin-left:53.15pt;";

                                    }
                                }
                            }
                        }
                    }
                    // Elements sharing the id OLE_LINK1 each receive a distinct generated id, so
                    // the output has no repeated id values.
                    if (oleLink != null)
                    {
                        foreach (var node in oleLink)
                        {
                            if (node.HasAttributes)
                            {
                                foreach (var attrM in node.Attributes)
                                {
                                    if (attrM.Name == "id")
                                    {
                                        attrM.Value = "ird_" + Guid.NewGuid().ToString();
                                    }
                                }
                            }
                        }
                    }

                    // Rebuilds each image's start tag exactly as it will appear when serialised,
                    // with double-quoted attributes in document order, so a string replace can
                    // later make it self-closing.
                    List<string> haveRemoveImgList = new List<string>();
                    if (imgArr != null)
                    {
                        foreach (var item in imgArr)
                        {
                            var curParent = item.ParentNode;
                            if (item.HasAttributes)
                            {
                                var curInner = "<img";
                                foreach (var attrItem in item.Attributes)
                                {
                                    // Example: an img with src a.png and width 10 is recorded as
                                    // <img src="a.png" width="10">, which later becomes <img
                                    // src="a.png" width="10"/>.
                                    curInner = curInner + $" {attrItem.Name}=\"{attrItem.Value}\"";
                                }
                                curInner = curInner + ">";
                                haveRemoveImgList.Add(curInner);
                            }
                        }
                    }
                    // Keeps data-id only on the first node of each id in document order, so the
                    // dictionary built below gets at most one node per non-empty id.
                    var allTaggedObj = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id]");
                    if(allTaggedObj != null)
                    {
                        List<string> repeatValue = allTaggedObj.Select(a => a.Attributes["data-id"].Value).Distinct().ToList();
                        foreach (var dataID in repeatValue)
                        {
                            var repeatDataNode = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id='" + dataID + "']");
                            bool firstFlag = true;
                            if(repeatDataNode != null)
                            {
                                foreach (var node in repeatDataNode)
                                {
                                    if(firstFlag)
                                    {
                                        firstFlag = false;
                                    }
                                    else
                                    {
                                        if (node.HasAttributes)
                                        {
                                            foreach (var attrObj in node.Attributes)
                                            {
                                                if (attrObj.Name == "data-id")
                                                {
                                                    attrObj.Remove();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                    // The same de-duplication for nested-group-id: only the first node of each
                    // group keeps the attribute.
                    var nestedTagGroup = finalHtmlDoc.DocumentNode.SelectNodes("//*[@nested-group-id]");
                    if(nestedTagGroup != null)
                    {
                        List<string> repeatValue = nestedTagGroup.Select(a => a.Attributes["nested-group-id"].Value).Distinct().ToList();
                        foreach (var dataID in repeatValue)
                        {
                            var repeatDataNode = finalHtmlDoc.DocumentNode.SelectNodes("//*[@nested-group-id='" + dataID + "']");
                            bool firstFlag = true;
                            if(repeatDataNode != null)
                            {
                                foreach (var node in repeatDataNode)
                                {
                                    if(firstFlag)
                                    {
                                        firstFlag = false;
                                    }
                                    else
                                    {
                                        if (node.HasAttributes)
                                        {
                                            foreach (var attrObj in node.Attributes)
                                            {
                                                if (attrObj.Name == "nested-group-id")
                                                {
                                                    attrObj.Remove();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                    // After de-duplication, each remaining data-id node is the one that will
                    // become a fact.
                    var remindAllTagged = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id]");
                    Dictionary<string, HtmlNode> curDataIDs = new Dictionary<string, HtmlNode>();

                    if(remindAllTagged != null)
                    {
                        // Non-empty ids are unique after the pass above. Empty ids get a fresh
                        // GUID key, so ToDictionary cannot meet a duplicate key, and those nodes
                        // match no value entry.
                        curDataIDs = remindAllTagged.ToDictionary(x => x.Attributes["data-id"].Value == "" ? Guid.NewGuid().ToString() : x.Attributes["data-id"].Value, x => x);
                    }

                    // First node per non-empty group id. Duplicates and empty values are skipped,
                    // so later lookups by fkey find one node.
                    Dictionary<string, HtmlNode> curNestedIDs = new Dictionary<string, HtmlNode>();
                    var curNestedIDArr = finalHtmlDoc.DocumentNode.SelectNodes("//*[@nested-group-id]");
                    if (curNestedIDArr != null)
                    {
                        foreach (var item in curNestedIDArr)
                        {
                            if (item.Attributes["nested-group-id"].Value == "" || curNestedIDs.ContainsKey(item.Attributes["nested-group-id"].Value))
                            {
                                continue;
                            }
                            curNestedIDs.Add(item.Attributes["nested-group-id"].Value, item);
                        }
                    }
                    // Shared with the builders: buildIXbrlInfo stores each data-id node's plain
                    // text here under its key, and buildIXbrlInfoMTag and buildIXbrlInfoNTag read
                    // it by fkey.
                    List<OriginalValue> haveRemoveOriginValue = new List<OriginalValue>();
                    foreach (var item in allTaxonomyValueDtos)
                    {
                        // Only entries whose key is still on a node become facts; an entry whose
                        // node was merged away or never tagged is skipped.
                        if (!curDataIDs.ContainsKey(item.key))
                        {
                            continue;
                        }
                        var curHtmlNode = curDataIDs[item.key];
                        if (curHtmlNode == null)
                        {
                            continue;
                        }
                        // When some entry with this ukey is a non-inner child of a group, and the
                        // group node named by this entry's fkey still exists, the node is left for
                        // the nested pass.
                        var curCheckInner = allTaxonomyValueDtos.Where(a => a.ukey == item.key && !string.IsNullOrEmpty(a.fkey) && a.nestedType != "inner").FirstOrDefault();
                        if(curCheckInner != null)
                        {
                            if (curNestedIDs.ContainsKey(item.fkey))
                            {
                                continue;
                            }
                        }
                        // hasInner becomes false when some entry names this key as its fkey, so a
                        // parent is written without the extra span that wraps leaf facts.
                        var hasInner = true;
                        var curHasInnerIsEmpty = allTaxonomyValueDtos.Where(a => a.fkey == item.key).FirstOrDefault();
                        if(curHasInnerIsEmpty != null)
                        {
                            hasInner = false;
                        }
                        // Passes item.key as the key under which the node's plain text is stored
                        // for the data-x-id pass.
                        buildIXbrlInfo(curHtmlNode, item, allTaxonomyList, unitList, dic, curScale, periodInfoList, editTagEntity, hasInner, "data-id", haveRemoveOriginValue, item.key);
                    }
                    // Unlike data-id, data-x-id values are not de-duplicated, so two nodes with
                    // the same non-empty data-x-id make ToDictionary throw and abort the
                    // conversion.
                    Dictionary<string, HtmlNode> curDataXIDs = new Dictionary<string, HtmlNode>();
                    var curDataXIDArr = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-x-id]");
                    if (curDataXIDArr != null)
                    {
                        // Empty data-x-id values get GUID keys, so they never collide and never
                        // match an entry.
                        curDataXIDs = curDataXIDArr.ToDictionary(x => x.Attributes["data-x-id"].Value == "" ? Guid.NewGuid().ToString() : x.Attributes["data-x-id"].Value, x => x);
                    }
                    // Entries with an fkey are children: tagged through data-x-id by
                    // buildIXbrlInfoMTag, or through their group node by buildIXbrlInfoNTag.
                    var allMTags = allTaxonomyValueDtos.Where(a => !string.IsNullOrEmpty(a.fkey)).ToList();
                    foreach (var item in allMTags)
                    {
                        if (!curDataXIDs.ContainsKey(item.key))
                        {
                            continue;
                        }
                        var curHtmlNode = curDataXIDs[item.key];
                        if (curHtmlNode == null)
                        {
                            continue;
                        }
                        // fkey is passed as the key, so the child reads the plain text stored for
                        // its parent when the parent was built above.
                        buildIXbrlInfoMTag(curHtmlNode, item, allTaxonomyList, unitList, dic, curScale, periodInfoList, editTagEntity, true, "data-x-id", haveRemoveOriginValue, item.fkey);
                    }

                    // Wraps each non-inner group child around its group node. Several children
                    // sharing one group each wrap the node again, so the last call produces the
                    // outermost element.
                    foreach (var item in allMTags)
                    {
                        if (!curNestedIDs.ContainsKey(item.fkey))
                        {
                            continue;
                        }
                        // Inner entries were tagged through their own data-id nodes and kept with
                        // notRemove, so they are not wrapped again here.
                        if (item.nestedType == "inner")
                        {
                            continue;
                        }
                        var curHtmlNode = curNestedIDs[item.fkey];
                        if (curHtmlNode == null)
                        {
                            continue;
                        }
                        buildIXbrlInfoNTag(curHtmlNode, item, allTaxonomyList, unitList, dic, curScale, periodInfoList, editTagEntity, true, "nested-group-id", haveRemoveOriginValue, item.fkey);
                    }
                    // Removes every remaining data-id, including those of nodes that did not
                    // become facts, so no editor attributes reach the output.
                    var curDataIDs2 = finalHtmlDoc.DocumentNode.SelectNodes("//*[@data-id]");
                    if (curDataIDs2 != null)
                    {
                        foreach (var item in curDataIDs2)
                        {
                            var curClassO = item.Attributes["class"];
                            if(item.HasAttributes)
                            {
                                foreach (var attr in item.Attributes)
                                {
                                    if(attr.Name == "data-id")
                                    {
                                        attr.Remove();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // The same removal for nested-group-id.
                    var curNestedIDs2 = finalHtmlDoc.DocumentNode.SelectNodes("//*[@nested-group-id]");
                    if (curNestedIDs2 != null)
                    {
                        foreach (var item in curNestedIDs2)
                        {
                            var curClassO = item.Attributes["class"];
                            if(item.HasAttributes)
                            {
                                foreach (var attr in item.Attributes)
                                {
                                    if(attr.Name == "nested-group-id")
                                    {
                                        attr.Remove();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Removes paragraphs left with no child nodes after the merging and rewriting
                    // above.
                    var emptyWriteNodes = finalHtmlDoc.DocumentNode.SelectNodes("//p");
                    if (emptyWriteNodes != null)
                    {
                        foreach (var item in emptyWriteNodes)
                        {
                            if(!item.HasChildNodes)
                            {
                                item.Remove();
                            }
                        }
                    }
                    // The body is assembled as a string from the div children of Section0's
                    // parent. Text and non-div siblings are not written.
                    var finalHtmlStr = "";

                    foreach (var bodyChildNode in sectionParent.ChildNodes)
                    {
                        if (bodyChildNode.Name == "div")
                        {
                            var curHtmlItem = "<div ";
                            if (bodyChildNode.HasAttributes)
                            {
                                foreach (var attr in bodyChildNode.Attributes)
                                {
                                    // Opening tags are rebuilt with single-quoted attributes, and
                                    // the content is taken from InnerHtml as serialised by
                                    // HtmlAgilityPack.
                                    curHtmlItem = curHtmlItem + $" {attr.Name}='{attr.Value}'";
                                }
                            }
                            curHtmlItem = curHtmlItem + ">";
                            curHtmlItem = curHtmlItem + bodyChildNode.InnerHtml;
                            curHtmlItem = curHtmlItem + "</div>";
                            finalHtmlStr = finalHtmlStr + curHtmlItem;
                        }
                    }
                    // Makes each recorded image tag self-closing, as XHTML requires; only tags
                    // whose serialised text matches the recorded form exactly are changed.
                    foreach (var item in haveRemoveImgList)
                    {
                        finalHtmlStr = finalHtmlStr.Replace(item, item.Replace(">", "/>"));
                    }
                    // XML predefines only five entities, so &nbsp; would not parse in XHTML; it
                    // becomes a plain space.
                    var finalHtmlStr2 = finalHtmlStr.Replace("&nbsp;", " ");

                    // String fixes for XHTML output: bare br tags become self-closing, the numeric
                    // non-breaking-space entity and one page-break form become line breaks, border
                    // widths written as a bare 1 or 2 get px, and empty class attributes are
                    // dropped.
                    var finalHtmlStr3 = finalHtmlStr2.Replace("<br style='clear:both;page-break-before:always'>", "<br style='clear:both;page-break-before:always' />").Replace("<br>", "<br />").Replace("&#xa0;", "<br />").Replace("border-bottom-width:1", "border-bottom-width:1px").Replace("border-right-width:1", "border-right-width:1px").Replace("border-top-width:1", "border-top-width:1px").Replace("border-left-width:1", "border-left-width:1px").Replace("border-bottom-width:2", "border-bottom-width:2px").Replace("border-right-width:2", "border-right-width:2px").Replace("border-top-width:2", "border-top-width:2px").Replace("border-left-width:2", "border-left-width:2px").Replace("<br style=\"clear:both;page-break-before:always\">", "<br />").Replace("class=\"\"", "");
                    // HtmlAgilityPack writes element and attribute names in lower case, so the
                    // Inline XBRL names built earlier in camel case are restored here; the
                    // replacements apply to the whole body string.
                    finalHtmlStr3 = finalHtmlStr3.Replace("nonnumeric", "nonNumeric").Replace("nonfraction", "nonFraction").Replace("contextref", "contextRef").Replace("unitref", "unitRef");
                    // Written after the header so the facts follow the contexts and units they
                    // cite.
                    writer.WriteLine(finalHtmlStr3);
                }
                #endregion
                //root metapack end
                //3.填充info信息.start
                RolloverBasicInfo basicInfoObj = new RolloverBasicInfo();
                // File type 1 for tType "T", and 2 for any other value.
                basicInfoObj.filetype = tType == "T" ? 1 : 2;
                basicInfoObj.year = curYear;
                // Local time at the moment of conversion.
                basicInfoObj.lastModifyDate = DateTime.Now;
                basicInfoObj.packageName = newPackageName;
                basicInfoObj.name = templateID;
                basicInfoObj.scale = curScale;
                basicInfoObj.rounding = 0;
                basicInfoObj.templateId = templateID;
                basicInfoObj.language = "zh";
                basicInfoObj.irdnumber = allEntity.tc_IRDFileNumber;
                // Null when no template record was found.
                basicInfoObj.fsTaxonomyType = entity?.taxonomy;
                var basicInfoObjString = JsonConvert.SerializeObject(basicInfoObj);
                // Hidden zero-valued facts for mandatory elements, built by GetXBRLStr with the
                // text "0" and the default scale.
                writer.WriteLine("<div id='defaultZeroSet' class='defaultZeroSet' style='display:none'>");
                foreach (var item in allMandatoryValues)
                {
                    var curTag = allTaxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
                    if(curTag != null)
                    {
                        // The suffix after the colon is the dic key. A null type makes the dic
                        // lookup throw, and a type without a colon makes the index throw.
                        var curTypeStr = item.type?.Split(":")[1];
                        var curTypeStrValue = dic[curTypeStr];
                        // axisMemberInfo was cleared earlier, so this finds a non-dimensional
                        // context created or reused for mandatory entries.
                        var curPeriod = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();

                        // Per-share units are excluded, so a zero fact uses the plain unit of its
                        // currency; with none, GetXBRLStr returns an empty string and an empty div
                        // is written.
                        var curUtilType = unitList.Where(a => a.currency == item.currency && a.taxonomyType != "num:perShareItemType").FirstOrDefault();
                        // Example: a monetary mandatory item with an HKD unit and scale 3 gives a
                        // nonFraction with scale '3', decimals 'INF' and content 0.
                        var curXBRLStr = GetXBRLStr(curTag, curPeriod, curUtilType, "0", curTypeStrValue, curScale);
                        writer.WriteLine("<div>" + curXBRLStr + "</div>");
                    }
                }
                writer.WriteLine("</div>");
                //3.填充info信息.end

                //5.fill templatedata
                writer.WriteLine("<div id='filetype' class='filetype' style='display:none'>" + CalleniaSecurity.EncryptByAES(basicInfoObjString) + "</div>");
                // The raw file texts and serialized objects are embedded through the AES helper in
                // hidden divs, each with a fixed id and class so readers can find them.
                writer.WriteLine("<div id='basicinfo' class='basicinfo' style='display:none'>" + CalleniaSecurity.EncryptByAES(curWorkspaceContentBasic) + "</div>");
                // templateList is never filled here, so its serialized form is an empty JSON
                // array.
                var templateListString = JsonConvert.SerializeObject(templateList);
                writer.WriteLine("<div id='templateData' class='templateData' style='display:none'>" + CalleniaSecurity.EncryptByAES(templateListString) + "</div>");
                // finalise.json and tag.json are embedded exactly as read, not re-serialized, so
                // their original formatting is kept.
                writer.WriteLine("<div id='manualTagList' class='manualTagList' style='display:none'>" + CalleniaSecurity.EncryptByAES(curWorkspaceContentFinalised) + "</div>");
                writer.WriteLine("<div id='manualTagAnalysisList' class='manualTagAnalysisList' style='display:none'>" + CalleniaSecurity.EncryptByAES(curWorkspaceContentTagged) + "</div>");
                var rowString = JsonConvert.SerializeObject(rows);
                writer.WriteLine("<div id='insertRows' class='insertRows' style='display:none'>" + CalleniaSecurity.EncryptByAES(rowString) + "</div>");
                writer.WriteLine("<div id='editAttribute' class='editAttribute' style='display:none'>" + CalleniaSecurity.EncryptByAES(curWorkspaceContenteditTagged) + "</div>");

                writer.WriteLine("</body>");
                writer.WriteLine("</html>");
                // The writer is not in its own using block, so this Flush is what moves its
                // buffered text into the file before the FileStream is closed.
                writer.Flush();
            }
        }
        catch (Exception)
        {
            // The using block has already closed the stream when control reaches here, so the
            // partial file can be deleted.
            if (createdFile != null)
            {
                File.Delete(createdFile);
            }
            // A bare throw rethrows with the original stack trace after cleanup.
            throw;
        }
    }

    /// <summary>
    /// Returns the outermost ancestor whose inner text equals the node's. Starting at b in
    /// &lt;p&gt;&lt;span&gt;&lt;b&gt;12&lt;/b&gt;&lt;/span&gt; note&lt;/p&gt;, span also has text
    /// "12" and p has "12 note", so span is returned. A node without a parent returns itself.
    /// </summary>
    public static HtmlNode getParentHtml(HtmlNode sourceNode)
    {
        if (sourceNode.ParentNode == null)
        {
            return sourceNode;
        }
        else
        {
            // Climbing stops at the first ancestor that adds any text of its own.
            if(sourceNode.InnerText != sourceNode.ParentNode.InnerText)
            {
                return sourceNode;
            }
            return getParentHtml(sourceNode.ParentNode);
        }
    }

    /// <summary>
    /// True when the first entry with this ukey has a URL-decoded cell value containing curValue.
    /// Empty or null text and an unknown ukey both give false.
    /// </summary>
    public static bool checkIsContains(List<AllTaxonomyValueDto> dtos, string dataid, string curValue)
    {
        if(string.IsNullOrEmpty(curValue))
        {
            return false;
        }
        var curO = dtos.Where(a=>a.ukey == dataid).FirstOrDefault();
        if(curO != null)
        {
            // URL decoding turns %XX escapes and + back into characters, so the comparison runs on
            // the readable cell text.
            var haveDecode = HttpUtility.UrlDecode(curO.cellvalue);
            if(haveDecode.Contains(curValue))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Build Ixbrl Information
    /// </summary>
    /// <param name="tempNode"></param>
    /// <param name="item"></param>
    /// <param name="taxonomyList"></param>
    /// <param name="unitList"></param>
    /// <param name="dic"></param>
    /// <param name="scale"></param>
    /// <param name="periodInfoList"></param>
    /// <param name="editTagList"></param>
    /// <param name="needSpan"></param>
    public static void buildIXbrlInfoNTag(HtmlNode tempNode, AllTaxonomyValueDto item, TaxonomyEntity taxonomyList, List<UnitInfo> unitList, Dictionary<string, string> dic, int scale, List<PeriodInfo> periodInfoList, List<EditTagAttributeEntity> editTagList, bool needSpan, string atttName, List<OriginalValue> originalValues, string ukey)
    {
        // Wraps a nested group's node in one ix:nonNumeric fact for the group child entry; dfNum,
        // reverse and unit are resolved like the other builders, but only nonNumeric types are
        // written.
        var dfNum = "INF";
        var curReverse = false;
        var curContent = "ird" + Guid.NewGuid().ToString();
        // The parent must exist; its class is removed so editor styling classes do not stay around
        // the fact.
        var fNode = tempNode.ParentNode;
        if (fNode.HasAttributes)
        {
            foreach (var attrO in fNode.Attributes)
            {
                if (attrO.Name == "class")
                {
                    attrO.Remove();
                    break;
                }
            }
        }
        if (tempNode.HasAttributes)
        {
            // When merging has left two style attributes on the node, the second is removed so the
            // output element has only one.
            var remindStyle = tempNode.Attributes.Where(a => a.Name == "style").ToList();
            if (remindStyle != null && remindStyle.Count() > 1)
            {
                remindStyle[1].Remove();
            }
            // Removes the attribute named by atttName, nested-group-id here, so the attribute does
            // not stay on the fact's node.
            foreach (var attrObj in tempNode.Attributes)
            {
                if (attrObj.Name == atttName)
                {
                    attrObj.Remove();
                    break;
                }
            }
        }
        // The node's current markup becomes the fact content, including facts written into it by
        // earlier calls.
        var curInnerHtml = tempNode.InnerHtml;
        var firstTag = "";
        var lastTag = "</p>";
        // A classed p child with an alignment in its style sets firstTag, so the fact is wrapped
        // in a paragraph with the same text-align.
        if (tempNode.HasChildNodes)
        {
            StringBuilder innerS = new StringBuilder();
            foreach (var curChild in tempNode.ChildNodes)
            {
                var curClass = curChild.Attributes["class"];
                if (curClass == null)
                {
                    innerS.Append(curChild.InnerText);
                }
                else
                {
                    if (curChild.Name == "p")
                    {
                        var curStyle = curChild.Attributes["style"];
                        if (curStyle != null)
                        {
                            // The tests run in order right, left, center on the whole style
                            // string, so a style such as margin-left:5pt;text-align:center selects
                            // left.
                            if (curStyle.Value.Contains("right"))
                            {
                                firstTag = "<p style='text-align:right;'>";
                            }
                            else if (curStyle.Value.Contains("left"))
                            {
                                firstTag = "<p style='text-align:left;'>";
                            }
                            else if (curStyle.Value.Contains("center"))
                            {
                                firstTag = "<p style='text-align:center;'>";
                            }
                        }
                    }
                    if (curClass != null && curClass.Value != "tooltiptext" && curClass.Value != "sanjiao_rightTop")
                    {
                        innerS.Append(curChild.InnerText);
                    }
                }
            }
        }


        // Entries whose element is missing from the taxonomy leave the node with just the
        // attribute removals above.
        var curTagObject = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
        if (curTagObject != null)
        {
            var originalValue = originalValues.Where(a => a.key == ukey).FirstOrDefault();
            var curInnerValue = curInnerHtml;
            if (originalValue != null)
            {
                curInnerValue = originalValue.originalValue;
            }
            var curTypeStr = curTagObject.Type?.Split(":")[1];
            // The suffix after the colon picks the fact kind from dic; a missing key throws and
            // aborts the conversion.
            var curTypeStrValue = dic[curTypeStr];
            // Unit choice shared by all builders: an exact type and currency match first, then the
            // first non-per-share unit of the currency, then any unit of that currency; with no
            // unit for the currency, unitRef stays empty.
            var curUnitObject = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
            var curUnitObjectStrValue = "";
            if (curUnitObject != null)
            {
                var curUnitTypeObject = unitList.Where(a => a.taxonomyType == item.type && a.currency == item.currency).FirstOrDefault();
                if (curUnitTypeObject == null)
                {
                    var firstObject = unitList.Where(a => a.taxonomyType != "num:perShareItemType" && a.currency == item.currency).FirstOrDefault();
                    if (firstObject == null)
                    {
                        curUnitObjectStrValue = curUnitObject.unitID;
                    }
                    else
                    {
                        curUnitObjectStrValue = firstObject.unitID;
                    }
                }
                else
                {
                    curUnitObjectStrValue = curUnitTypeObject.unitID;
                }
            }
            // Resolves the context with the same (periodtype, axisMemberInfo) key used when the
            // contexts were built; no match leaves contextRef empty.
            var curPeriodInfo = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();
            var curPeriodInfoStrValue = "";
            if (curPeriodInfo != null)
            {
                curPeriodInfoStrValue = curPeriodInfo.contentID;
            }
            
            // Edit overrides are matched by entry key. Their scale replaces the default even when
            // it is "-" or unparsable, which both give 0.
            var curEditTagUtilValue = editTagList.Where(a => a.id == item.key).FirstOrDefault();
            var curScale = scale;
            if (curEditTagUtilValue != null)
            {
                curScale = getScaleValue(curEditTagUtilValue.scale);
                if (!string.IsNullOrEmpty(curEditTagUtilValue.decimals))
                {
                    dfNum = curEditTagUtilValue.decimals;
                }
                if (getReverseValue(curEditTagUtilValue.reverse))
                {
                    curReverse = true;
                }
            }

            //xbrl tag prefix:name
            var curXBRLValue = curTagObject.Prefix + ":" + curTagObject.Name;
            var openWrapTag = !string.IsNullOrEmpty(firstTag) ? firstTag : "";
            var closeWrapTag = !string.IsNullOrEmpty(firstTag) ? lastTag : "";
            // Only nonNumeric types are written here. For any other type the node keeps its
            // content, with only the removals above applied.
            if (curTypeStrValue == "nonNumeric")
            {
                var curNonNumeric = curTagObject.Prefix + ":" + curTagObject.Name;
                // When the content already holds a nonNumeric element, trailing whitespace is
                // trimmed before it is nested in the new one.
                if (curInnerHtml.Contains("nonnumeric") || curInnerHtml.Contains("nonNumeric"))
                {
                    curInnerHtml = curInnerHtml.TrimEnd();
                }
                // Facts from earlier calls on the same group node end up nested inside this
                // element.
                tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curNonNumeric}\" id=\"{curContent}\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";

            }
        }
    }
    /// <summary>
    /// "-" and unparsable text give false, "true" in any letter case gives true, and a null value
    /// converts to false.
    /// </summary>
    private static bool getReverseValue(string reverseValue)
    {
        try
        {
            if (reverseValue == "-")
            {
                return false;
            }
            // Convert.ToBoolean accepts only true or false text; other values throw, and the catch
            // turns that into false.
            return Convert.ToBoolean(reverseValue);
        }
        catch(Exception ex)
        {
            return false;
        }

    }
    /// <summary>
    /// Returns the edit's scale as an integer: "-", null and unparsable text all give 0, and "3"
    /// gives 3.
    /// </summary>
    private static int getScaleValue(string scaleValue)
    {
        try
        {
            if(scaleValue == "-")
            {
                return 0;
            }
            // Convert.ToInt32 on a null string returns 0; text that is not an integer throws and
            // is caught as 0.
            return Convert.ToInt32(scaleValue);
        }
        catch(Exception ex)
        {
            return 0;
        }

    }
    /// <summary>
    /// Rewrites a data-x-id node as a fact for a child entry. The value text is read from
    /// originalValues under the parent key passed as ukey, while the markup written is the node's
    /// current inner HTML.
    /// </summary>
    public static void buildIXbrlInfoMTag(HtmlNode tempNode, AllTaxonomyValueDto item, TaxonomyEntity taxonomyList, List<UnitInfo> unitList, Dictionary<string, string> dic, int scale, List<PeriodInfo> periodInfoList, List<EditTagAttributeEntity> editTagList, bool needSpan, string atttName, List<OriginalValue> originalValues, string ukey)
    {
        var dfNum = "INF";
        var curReverse = false;
        var curContent = "ird" + Guid.NewGuid().ToString();
        // As in the other builders, the parent's class is removed and the node must have a parent.
        var fNode = tempNode.ParentNode;
        if (fNode.HasAttributes)
        {
            foreach (var attrO in fNode.Attributes)
            {
                if (attrO.Name == "class")
                {
                    attrO.Remove();
                    break;
                }
            }
        }
        if (tempNode.HasAttributes)
        {

            foreach (var attrObj in tempNode.Attributes)
            {
                if (attrObj.Name == atttName)
                {
                    attrObj.Remove();
                    break;
                }
            }
        }
        // May already contain a fact written by buildIXbrlInfo for an outer data-id, in lower case
        // as serialised; several branches below check for "ix:nonfraction" to nest the new fact
        // around it.
        var curInnerHtml = tempNode.InnerHtml;
        var firstTag = "";
        var lastTag = "</p>";
        if (tempNode.HasChildNodes)
        {
            StringBuilder innerS = new StringBuilder();
            foreach (var curChild in tempNode.ChildNodes)
            {
                var curClass = curChild.Attributes["class"];
                if (curClass == null)
                {
                    innerS.Append(curChild.InnerText);
                }
                else
                {
                    if (curChild.Name == "p")
                    {
                        var curStyle = curChild.Attributes["style"];
                        if (curStyle != null)
                        {
                            if (curStyle.Value.Contains("right"))
                            {
                                firstTag = "<p style='text-align:right;'>";
                            }
                            else if (curStyle.Value.Contains("left"))
                            {
                                firstTag = "<p style='text-align:left;'>";
                            }
                            else if (curStyle.Value.Contains("center"))
                            {
                                firstTag = "<p style='text-align:center;'>";
                            }
                        }
                    }
                    if (curClass != null && curClass.Value != "tooltiptext" && curClass.Value != "sanjiao_rightTop")
                    {
                        innerS.Append(curChild.InnerText);
                    }
                }
            }
        }

        var curTagObject = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
        if (curTagObject != null)
        {
            // When the parent was tagged through data-id, its captured plain text decides signs
            // and brackets instead of the markup.
            var originalValue = originalValues.Where(a => a.key == ukey).FirstOrDefault();
            var curInnerValue = curInnerHtml;
            if(originalValue != null)
            {
                curInnerValue = originalValue.originalValue;
            }
            var curTypeStr = curTagObject.Type?.Split(":")[1];
            var curTypeStrValue = dic[curTypeStr];
            var curUnitObject = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
            var curUnitObjectStrValue = "";
            if(curUnitObject != null)
            {
                var curUnitTypeObject = unitList.Where(a => a.taxonomyType == item.type && a.currency == item.currency).FirstOrDefault();
                if(curUnitTypeObject == null)
                {
                    var firstObject = unitList.Where(a => a.taxonomyType != "num:perShareItemType" && a.currency == item.currency).FirstOrDefault();
                    if(firstObject == null)
                    {
                        curUnitObjectStrValue = curUnitObject.unitID;
                    }
                    else
                    {
                        curUnitObjectStrValue = firstObject.unitID;
                    }
                }
                else
                {
                    curUnitObjectStrValue = curUnitTypeObject.unitID;
                }
            }
            var curPeriodInfo = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();
            var curPeriodInfoStrValue = "";
            if(curPeriodInfo != null)
            {
                curPeriodInfoStrValue = curPeriodInfo.contentID;
            }
            // Overrides are looked up by this child's own key, not its parent's.
            var curEditTagUtilValue = editTagList.Where(a => a.id == item.key).FirstOrDefault();
            var curScale = scale;
            if (curEditTagUtilValue != null)
            {
                curScale = getScaleValue(curEditTagUtilValue.scale);
                if (!string.IsNullOrEmpty(curEditTagUtilValue.decimals))
                {
                    dfNum = curEditTagUtilValue.decimals;
                }
                if(getReverseValue(curEditTagUtilValue.reverse))
                {
                    curReverse = true;
                }
            }

            //xbrl tag prefix:name
            var curXBRLValue = curTagObject.Prefix + ":" + curTagObject.Name;
            var openWrapTag = !string.IsNullOrEmpty(firstTag) ? firstTag : "";
            var closeWrapTag = !string.IsNullOrEmpty(firstTag) ? lastTag : "";
            // Dates are written as nonNumeric with an Inline XBRL date transform chosen from the
            // edit's dateFormat; no edit, or an unknown format, gets date-year-month-day.
            if (curTagObject.Type == "xbrli:dateItemType")
            {
                try
                {
                    if(curEditTagUtilValue != null)
                    {
                        var curDateFormat = curEditTagUtilValue.dateFormat?.Trim();
                        // Example: dateFormat "dd/mm/(yy)yy" selects ixt:date-day-month-year.
                        if(curDateFormat == "mmmm dd, yyyy")
                        {
                            tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-monthname-day-year-en\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";
                        }
                        else if(curDateFormat == "dd-mm-(yy)yy" || curDateFormat == "dd/mm/(yy)yy" || curDateFormat == "dd.mm.yyyy")
                        {
                            tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-day-month-year\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";
                        }
                        else if(curDateFormat == "dd mmm yyyy" || curDateFormat == "dd mmmm yyyy" || curDateFormat == "dd mmmm, yyyy" || curDateFormat == "dd th mmmm yyyy")
                        {
                            tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-day-monthname-year-en\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";
                        }
                        else if(curDateFormat == "(yy)yy-mm-dd" || curDateFormat == "(yy)yy/mm/dd" || curDateFormat == "yyyy年mm月dd日")
                        {
                            tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";
                        }
                        else
                        {
                            // Any format not listed above falls back to year-month-day.
                            tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";
                        }
                    }
                    else
                    {
                        tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";
                    }

                }
                catch(Exception ex)
                {

                }
            }
            else if (curTypeStrValue == "nonNumeric")
            {
                var curNonNumeric = curTagObject.Prefix + ":" + curTagObject.Name;
                var curNonNumericValue = CommonUtil.GetEnumValue(curTypeStr, curInnerValue.Trim());
                curNonNumericValue = curNonNumericValue.Replace("<font", "<span").Replace("</font>", "</span>");

                // Booleans use the fixed-true or fixed-false transform: "是" or "Yes" in the
                // captured text gives fixed-true, and any other text gives fixed-false.
                if (curTypeStr == "booleanItemType")
                {
                    var curFormat = "";
                    if (curInnerValue == "是" || curInnerValue == "Yes")
                    {
                        curFormat = "true";
                    }
                    else
                    {
                        curFormat = "false";
                    }
                    tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curNonNumeric}\" format=\"ixt:fixed-{curFormat}\" id=\"{curContent}\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";
                }
                else if (curTypeStr == "durationItemType")
                {
                    // Duration facts were already written into ix:hidden, so the node just keeps
                    // its content.
                    tempNode.InnerHtml = curInnerHtml??"";
                }
                else
                {
                    // Other non-numeric types wrap the node's current markup in a nonNumeric fact.
                    tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curNonNumeric}\" id=\"{curContent}\">{curInnerHtml}</ix:nonNumeric></span>{closeWrapTag}";
                }
            }
            else
            {
                //nonFraction data info
                try
                {
                    // Money, decimal, area, pure, per-share and shares use the default or
                    // overridden scale. Percent has its own branch with scale -2.
                    if (curTagObject.Type == "xbrli:monetaryItemType" || curTagObject.Type == "xbrli:decimalItemType" || curTagObject.Type == "num:areaItemType" || curTagObject.Type == "xbrli:pureItemType" || curTagObject.Type == "num:perShareItemType" || curTagObject.Type == "xbrli:sharesItemType")
                    {
                        // A lone dash, after removing line breaks and spaces, is a nil-looking
                        // zero: it uses ixt:fixed-zero with content "-", and adds sign="-" only
                        // when reverse is set.
                        if (curInnerValue.Contains("-") && curInnerValue.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                        {
                            if(curReverse)
                            {
                                tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>{closeWrapTag}";
                            }
                            else
                            {
                                tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>{closeWrapTag}";
                            }

                        }
                        else if (curInnerValue.Contains("(") && curInnerValue.Contains(")"))
                        {
                            // Brackets mark a negative display. Without reverse the fact gets
                            // sign="-"; with reverse the sign is omitted, which flips the
                            // bracketed value to positive.
                            var curV = "";
                            // When the node already holds a fact, the brackets around it are
                            // removed and the existing element is nested inside the new one, with
                            // the brackets written outside both.
                            if(curInnerHtml.Contains("ix:nonfraction"))
                            {
                                curV = curInnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                var curChildP = tempNode.ChildNodes.Where(a=>a.Name == "p").FirstOrDefault();
                                // A single p child is unwrapped and re-emitted as p, so the
                                // paragraph layout survives the rewrite.
                                if(curChildP != null && tempNode.ChildNodes.Count == 1)
                                {
                                    curV = curChildP.InnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                    if (curReverse)
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<p>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</p>{closeWrapTag}";
                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<p>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</p>{closeWrapTag}";
                                    }
                                }
                                else
                                {
                                    if (curReverse)
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";
                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";

                                    }

                                }

                            }
                            else
                            {

                                // Example: "(1,200)" without reverse gives (<ix:nonFraction
                                // sign="-" ...>1,200</ix:nonFraction>), meaning minus 1,200 times
                                // ten to the scale.
                                curV = curInnerHtml.Replace("(", "").Replace(")", "").Trim();
                                if (curReverse)
                                {
                                    tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";
                                }
                                else
                                {
                                    tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";

                                }
                            }
                        }
                        else if (curInnerValue.Contains("-"))
                        {
                            try
                            {
                                var curV = "";
                                // A minus sign is handled like brackets: it is moved outside the
                                // element, and sign="-" is added unless reverse is set.
                                if(curInnerHtml.Contains("ix:nonfraction"))
                                {
                                    curV = curInnerHtml.Trim().Replace("-<ix", "<ix").Trim();
                                    var curChildP = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                    if (curChildP != null && tempNode.ChildNodes.Count == 1)
                                    {
                                        curV = curChildP.InnerHtml.Replace("-<ix", "<ix").Trim();
                                        if(curReverse)
                                        {
                                            tempNode.InnerHtml = $"{openWrapTag}<p>-<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></p>{closeWrapTag}";

                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{openWrapTag}<p>-<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></p>{closeWrapTag}";

                                        }
                                    }
                                    else
                                    {
                                        if(curReverse)
                                        {
                                            tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                        }
                                        else
                                        {
                                            tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                        }
                                    }
                                }
                                else
                                {
                                    // Every hyphen is removed from the content, so "-1,200"
                                    // becomes "1,200" with a literal minus written before the
                                    // element.
                                    curV = curInnerHtml.Trim().Replace("-", "").Trim();
                                    if(curReverse)
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                    }

                                }

                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        else
                        {
                            // Plain numbers are positive unless reverse is set, which adds
                            // sign="-" without changing the display.
                            var curV = curInnerHtml.Trim();
                            if(curReverse)
                            {
                                // When the content holds an alignment paragraph, the paragraph is
                                // lifted outside the span and its tags are removed from the fact
                                // content, so the fact contains only the number.
                                if(curV.Contains("<p style='text-align:right;'>") || curV.Contains("<p style='text-align:left;'>") || curV.Contains("<p style='text-align:center;'>"))
                                {
                                    var leftStr = "<p style='text-align:right;'>";
                                    if(curV.Contains("<p style='text-align:right;'>"))
                                    {
                                        leftStr = "<p style='text-align:right;'>";
                                    }
                                    else if(curV.Contains("<p style='text-align:left;'>"))
                                    {
                                        leftStr = "<p style='text-align:left;'>";
                                    }
                                    else
                                    {
                                        leftStr = "<p style='text-align:center;'>";
                                    }
                                    // The chosen paragraph is reopened as leftStr before the span
                                    // and closed after it.
                                    curV = curV.Replace("<p style='text-align:right;'>", "").Replace("<p style='text-align:left;'>", "").Replace("<p style='text-align:center;'>", "").Replace("</p>", "");
                                    tempNode.InnerHtml = $"{openWrapTag}{leftStr}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span></p>{closeWrapTag}";

                                }
                                else
                                {
                                    tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                }
                            }
                            else
                            {
                                if(curV.Contains("<p style='text-align:right;'>") || curV.Contains("<p style='text-align:left;'>") || curV.Contains("<p style='text-align:center;'>"))
                                {
                                    var leftStr = "<p style='text-align:right;'>";
                                    if(curV.Contains("<p style='text-align:right;'>"))
                                    {
                                        leftStr = "<p style='text-align:right;'>";
                                    }
                                    else if(curV.Contains("<p style='text-align:left;'>"))
                                    {
                                        leftStr = "<p style='text-align:left;'>";
                                    }
                                    else
                                    {
                                        leftStr = "<p style='text-align:center;'>";
                                    }
                                    curV = curV.Replace("<p style='text-align:right;'>", "").Replace("<p style='text-align:left;'>", "").Replace("<p style='text-align:center;'>", "").Replace("</p>", "");
                                    tempNode.InnerHtml = $"{openWrapTag}{leftStr}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span></p>{closeWrapTag}";
                                }
                                else
                                {
                                    tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                }
                            }
                        }
                        
                    }
                    else if (curTagObject.Type == "num:percentItemType")
                    {
                        // Percent facts always use scale -2, so a displayed 15 is read as 0.15;
                        // the edit's scale is not used.
                        var curV = curInnerValue.Trim();
                        // With reverse, "-" and bracketed values get no sign and plain values get
                        // sign="-"; without reverse the reverse applies.
                        if(curReverse)
                        {
                            if (curV.Contains("-"))
                            {
                                if(curInnerHtml.Contains("ix:nonfraction"))
                                {
                                    curV = curInnerHtml.Replace("-<ix", "<ix").Trim();
                                    var curChildP = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                    if (curChildP != null && tempNode.ChildNodes.Count == 1)
                                    {
                                        curV = curChildP.InnerHtml.Replace("-<ix", "<ix").Trim();
                                        // The existing fact's leading minus is moved outside the
                                        // new nested element.
                                        tempNode.InnerHtml = $"{openWrapTag}<p>-<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></p>{closeWrapTag}";

                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                    }
                                }
                                else
                                {
                                    curV = curV.Replace("-", "").Trim();
                                    tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                }

                            }
                            else if (curV.Contains("(") && curV.Contains(")"))
                            {
                                if(curInnerHtml.Contains("ix:nonfraction"))
                                {
                                    curV = curInnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                    var curChildP = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                    if (curChildP != null && tempNode.ChildNodes.Count == 1)
                                    {
                                        curV = curChildP.InnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                        tempNode.InnerHtml = $"{openWrapTag}<p>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</p>{closeWrapTag}";

                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";

                                    }
                                }
                                else
                                {
                                    curV = curInnerHtml.Replace("(", "").Replace(")", "").Trim();
                                    tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";

                                }

                            }
                            else
                            {
                                if(curInnerHtml.Contains("ix:nonfraction"))
                                {
                                    var curChildP = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                    if (curChildP != null && tempNode.ChildNodes.Count == 1)
                                    {
                                        curInnerHtml = curChildP.InnerHtml;
                                        // A plain value with reverse is marked negative while the
                                        // display stays unsigned.
                                        tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerHtml}</ix:nonFraction></span>{closeWrapTag}";

                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerHtml}</ix:nonFraction></span>{closeWrapTag}";

                                    }
                                }
                                else
                                {
                                    tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                }
                            }
                        }
                        else
                        {
                            // Without reverse, a minus or brackets in the value mean negative, so
                            // sign="-" is added.
                            if(curV.Contains("-"))
                            {
                                if(curInnerHtml.Contains("ix:nonfraction"))
                                {
                                    curV = curInnerHtml.Replace("-<ix", "<ix").Trim();
                                    var curChildP = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                    if (curChildP != null && tempNode.ChildNodes.Count == 1)
                                    {
                                        curV = curChildP.InnerHtml.Replace("-<ix", "<ix").Trim();
                                        tempNode.InnerHtml = $"{openWrapTag}<p>-<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></p>{closeWrapTag}";

                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                    }
                                }
                                else
                                {
                                    curV = curInnerHtml.Replace("-", "").Trim();
                                    tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                }
                            }
                            else if (curV.Contains("(") && curV.Contains(")"))
                            {
                                if(curInnerHtml.Contains("ix:nonfraction"))
                                {
                                    curV = curInnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                    var curChildP = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                    if (curChildP != null && tempNode.ChildNodes.Count == 1)
                                    {
                                        curV = curChildP.InnerHtml.Replace("(<ix", "<ix").Replace("nonfraction>)", "nonfraction>").Trim();
                                        tempNode.InnerHtml = $"{openWrapTag}<p>(<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</p>{closeWrapTag}";

                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";

                                    }
                                }
                                else
                                {
                                    curV = curInnerHtml.Replace("(", "").Replace(")", "").Trim();
                                    tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";

                                }
                            }
                            else
                            {
                                if(curInnerHtml.Contains("ix:nonfraction"))
                                {
                                    var curChildP = tempNode.ChildNodes.Where(a => a.Name == "p").FirstOrDefault();
                                    if (curChildP != null && tempNode.ChildNodes.Count == 1)
                                    {
                                        curV = curChildP.InnerHtml;
                                        tempNode.InnerHtml = $"{openWrapTag}<p><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></p>{closeWrapTag}";

                                    }
                                    else
                                    {
                                        tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerHtml}</ix:nonFraction></span>{closeWrapTag}";

                                    }
                                }
                                else
                                {
                                    tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";

                                }
                            }
                        }
                        
                    }
                    else
                    {
                        // Types outside both groups, for example integers, use the scale and
                        // trimmed markup directly, with sign="-" only under reverse.
                        if(curReverse)
                        {
                            tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerHtml.Trim()}</ix:nonFraction></span>{closeWrapTag}";

                        }
                        else
                        {
                            tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerHtml.Trim()}</ix:nonFraction></span>{closeWrapTag}";

                        }

                    }
                }
                catch (Exception ex)
                {
                    //nothing
                }
            }
        }
    }
    /// <summary>
    /// Rewrites a data-id node as a fact. Its plain text is stored in originalValues for the child
    /// passes, and needSpan chooses between a span-wrapped fact for leaves and a bare fact for
    /// parents that later hold nested facts.
    /// </summary>
    public static void buildIXbrlInfo(HtmlNode tempNode, AllTaxonomyValueDto item, TaxonomyEntity taxonomyList, 
        List<UnitInfo> unitList, Dictionary<string, string> dic, int scale, 
        List<PeriodInfo> periodInfoList, List<EditTagAttributeEntity> editTagList,
        bool needSpan, string atttName, List<OriginalValue> originalValues, string ukey)
    {
        var dfNum = "INF";
        var curReverse = false;
        var curContent = "ird" + Guid.NewGuid().ToString();
        // The node must have a parent; its class is removed as in the other builders.
        var fNode = tempNode.ParentNode;
        if(fNode.HasAttributes)
        {
            foreach (var attrO in fNode.Attributes)
            {
                if (attrO.Name == "class")
                {
                    attrO.Remove();
                    break;
                }
            }
        }
        if (tempNode.HasAttributes)
        {
            foreach (var attrObj in tempNode.Attributes)
            {
                if (attrObj.Name == atttName)
                {
                    attrObj.Remove();
                    break;
                }
            }
        }
        // Replaced below by plain text when the node has children and is tagged through data-id.
        var curInnerHtml = tempNode.InnerHtml;
        var firstTag = "";
        var lastTag = "</p>";
        if (tempNode.HasChildNodes)
        {
            StringBuilder innerS = new StringBuilder();
            foreach (var curChild in tempNode.ChildNodes)
            {
                var curClass = curChild.Attributes["class"];

                if (curClass == null)
                {
                    innerS.Append(curChild.InnerText);
                }
                else
                {
                    if (curChild.Name == "p")
                    {
                        var curStyle = curChild.Attributes["style"];
                        if (curStyle != null)
                        {
                            if (curStyle.Value.Contains("right"))
                            {
                                firstTag = "<p style='text-align:right;'>";
                            }
                            else if (curStyle.Value.Contains("left"))
                            {
                                firstTag = "<p style='text-align:left;'>";
                            }
                            else if (curStyle.Value.Contains("center"))
                            {
                                firstTag = "<p style='text-align:center;'>";
                            }
                        }
                    }
                    if (curClass != null && curClass.Value != "tooltiptext" && curClass.Value != "sanjiao_rightTop")
                    {
                        innerS.Append(curChild.InnerText);
                    }
                }
            }
            // Only data-id nodes record their text, under the key given as ukey. A childless node
            // keeps its raw inner HTML and records nothing.
            if(atttName == "data-id")
            {
                // The fact content becomes the concatenated text of the children, so inline markup
                // such as bold or font tags is dropped from numeric and other simple facts.
                curInnerHtml = innerS.ToString();
                originalValues.Add(new OriginalValue() { key = ukey, originalValue = curInnerHtml });
            }
        }
        var curTagObject = taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
        if (curTagObject != null)
        {
            var curInnerValue = curInnerHtml;

            // Strings and text blocks keep the node's markup, so formatting inside the text
            // survives into the fact.
            if (curTagObject.Type == "xbrli:stringItemType" || curTagObject.Type == "nonnum:textBlockItemType")
            {
                curInnerValue = tempNode.InnerHtml;
            }
            // A type without a colon throws on the index, and a null type makes the dic lookup
            // throw.
            var curTypeStr = curTagObject.Type?.Split(":")[1];
            var curTypeStrValue = dic[curTypeStr];
            var curUnitObject = unitList.Where(a => a.currency == item.currency).FirstOrDefault();
            var curUnitObjectStrValue = "";
            if (curUnitObject != null)
            {
                // Same unit fallback as the other builders: exact type match, then a non-per-share
                // unit, then any unit of the currency.
                var curUnitTypeObject = unitList.Where(a => a.taxonomyType == item.type && a.currency == item.currency).FirstOrDefault();
                if (curUnitTypeObject == null)
                {
                    var firstObject = unitList.Where(a => a.taxonomyType != "num:perShareItemType" && a.currency == item.currency).FirstOrDefault();
                    if(firstObject == null)
                    {
                        curUnitObjectStrValue = curUnitObject.unitID;
                    }
                    else
                    {
                        curUnitObjectStrValue = firstObject.unitID;
                    }
                }
                else
                {
                    curUnitObjectStrValue = curUnitTypeObject.unitID;
                }
            }
            var curPeriodInfo = periodInfoList.Where(a => a.period == item.periodtype && a.axisMember == item.axisMemberInfo).FirstOrDefault();
            var curPeriodInfoStrValue = "";
            if (curPeriodInfo != null)
            {
                curPeriodInfoStrValue = curPeriodInfo.contentID;
            }
            // Edit overrides by key supply scale, decimals, sign reversal and date format; without
            // one, decimals stays INF and scale stays the template default.
            var curEditTagUtilValue = editTagList.Where(a => a.id == item.key).FirstOrDefault();
            var curScale = scale;
            if (curEditTagUtilValue != null)
            {
                curScale = getScaleValue(curEditTagUtilValue.scale);
                if (!string.IsNullOrEmpty(curEditTagUtilValue.decimals))
                {
                    dfNum = curEditTagUtilValue.decimals;
                }
                if (getReverseValue(curEditTagUtilValue.reverse))
                {
                    curReverse = true;
                }
            }

            //xbrl tag prefix:name
            var curXBRLValue = curTagObject.Prefix + ":" + curTagObject.Name;
            var openWrapTag = !string.IsNullOrEmpty(firstTag) ? firstTag : "";
            var closeWrapTag = !string.IsNullOrEmpty(firstTag) ? lastTag : "";
            // Date facts pick their transform from the edit's dateFormat, and the value written is
            // the captured text.
            if (curTagObject.Type == "xbrli:dateItemType")
            {
                try
                {
                    if(curEditTagUtilValue != null)
                    {
                        var curDateFormat = curEditTagUtilValue.dateFormat?.Trim();
                        if(curDateFormat == "mmmm dd, yyyy")
                        {
                            // needSpan false writes the fact without the span, so the parent node
                            // holds the fact directly.
                            if(needSpan)tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-monthname-day-year-en\">{curInnerValue}</ix:nonNumeric></span>{closeWrapTag}";
                            else tempNode.InnerHtml = $"{openWrapTag}<ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-monthname-day-year-en\">{curInnerValue}</ix:nonNumeric>{closeWrapTag}";
                        }
                        else if(curDateFormat == "dd-mm-(yy)yy" || curDateFormat == "dd/mm/(yy)yy" || curDateFormat == "dd.mm.yyyy")
                        {
                            if(needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-day-month-year\">{curInnerValue}</ix:nonNumeric></span>{closeWrapTag}";
                            else tempNode.InnerHtml = $"{openWrapTag}<ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-day-month-year\">{curInnerValue}</ix:nonNumeric>{closeWrapTag}";

                        }
                        else if(curDateFormat == "dd mmm yyyy" || curDateFormat == "dd mmmm yyyy" || curDateFormat == "dd mmmm, yyyy" || curDateFormat == "dd th mmmm yyyy")
                        {
                            if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-day-monthname-year-en\">{curInnerValue}</ix:nonNumeric></span>{closeWrapTag}";
                            else tempNode.InnerHtml = $"{openWrapTag}<ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-day-monthname-year-en\">{curInnerValue}</ix:nonNumeric>{closeWrapTag}";
                        }
                        else if(curDateFormat == "(yy)yy-mm-dd" || curDateFormat == "(yy)yy/mm/dd" || curDateFormat == "yyyy年mm月dd日")
                        {
                            if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerValue}</ix:nonNumeric></span>{closeWrapTag}";
                            else tempNode.InnerHtml = $"{openWrapTag}<ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerValue}</ix:nonNumeric>{closeWrapTag}";

                        }
                        else
                        {
                            if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerValue}</ix:nonNumeric></span>{closeWrapTag}";
                            else tempNode.InnerHtml = $"{openWrapTag}<ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerValue}</ix:nonNumeric>{closeWrapTag}";

                        }
                    }
                    else
                    {
                        if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerValue}</ix:nonNumeric></span>{closeWrapTag}";
                        else tempNode.InnerHtml = $"{openWrapTag}<ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" format=\"ixt:date-year-month-day\">{curInnerValue}</ix:nonNumeric>{closeWrapTag}";

                    }
                }
                catch(Exception ex)
                {

                }
            }
            else if (curTypeStrValue == "nonNumeric")
            {
                var curNonNumeric = curTagObject.Prefix + ":" + curTagObject.Name;
                // CommonUtil.GetEnumValue maps the trimmed value by type suffix, and its result is
                // the fact content for non-numeric types here.
                var curNonNumericValue = CommonUtil.GetEnumValue(curTypeStr, curInnerValue.Trim());
                // font tags in the content are turned into span tags, keeping their attributes.
                curNonNumericValue = curNonNumericValue.Replace("<font", "<span").Replace("</font>", "</span>");

                if (curTypeStr == "booleanItemType")
                {
                    var curFormat = "";
                    // The boolean test uses the captured plain text, so formatting markup does not
                    // stop "是" or "Yes" from matching.
                    if (curInnerHtml == "是" || curInnerHtml == "Yes")
                    {
                        curFormat = "true";
                    }
                    else
                    {
                        curFormat = "false";
                    }
                    if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curNonNumeric}\" format=\"ixt:fixed-{curFormat}\" id=\"{curContent}\">{curNonNumericValue}</ix:nonNumeric></span>{closeWrapTag}";
                    else tempNode.InnerHtml = $"{openWrapTag}<ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curNonNumeric}\" format=\"ixt:fixed-{curFormat}\" id=\"{curContent}\">{curNonNumericValue}</ix:nonNumeric>{closeWrapTag}";
                }
                else if (curTypeStr == "durationItemType")
                {
                    // Duration facts were written in ix:hidden, so the node shows the mapped value
                    // with no fact around it.
                    tempNode.InnerHtml = curNonNumericValue ?? "";
                }
                else
                {
                    if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curNonNumeric}\" id=\"{curContent}\">{curNonNumericValue}</ix:nonNumeric></span>{closeWrapTag}";
                    else tempNode.InnerHtml = $"{openWrapTag}<ix:nonNumeric contextRef=\"{curPeriodInfoStrValue}\" name=\"{curNonNumeric}\" id=\"{curContent}\">{curNonNumericValue}</ix:nonNumeric>{closeWrapTag}";
                }
            }
            else
            {
                //nonFraction data info
                try
                {
                    // Numeric facts use the captured plain text, so the sign and bracket checks
                    // see the text without markup.
                    if (curTagObject.Type == "xbrli:monetaryItemType" || curTagObject.Type == "xbrli:decimalItemType" || curTagObject.Type == "num:areaItemType" || curTagObject.Type == "xbrli:pureItemType" || curTagObject.Type == "num:perShareItemType" || curTagObject.Type == "xbrli:sharesItemType")
                    {
                        // A lone dash becomes a fixed-zero fact showing "-"; reverse adds
                        // sign="-".
                        if (curInnerValue.Contains("-") && curInnerValue.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                        {
                            if(curReverse)
                            {
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:fixed-zero\">-</ix:nonFraction>{closeWrapTag}";
                            }
                            else
                            {
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:fixed-zero\">-</ix:nonFraction>{closeWrapTag}";
                            }

                        }
                        else if (curInnerValue.Contains("(") && curInnerValue.Contains(")"))
                        {
                            // Brackets are removed from the number: "(1,200)" becomes "1,200".
                            // With needSpan they are written back around the fact; without it they
                            // are not.
                            var curV = curInnerValue.Replace("(", "").Replace(")", "").Trim();
                            if (curReverse)
                            {
                                // Under reverse a bracketed value gets no sign attribute, so it is
                                // read as positive.
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                            else
                            {
                                // Without reverse, brackets mean negative, hence sign="-".
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                        }
                        else if (curInnerValue.Contains("-"))
                        {
                            try
                            {
                                // Every hyphen is removed, so "-1,200" becomes "1,200"; with
                                // needSpan a literal minus is written before the fact.
                                var curV = curInnerValue.Trim().Replace("-", "").Trim();
                                if (curReverse)
                                {
                                    if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";
                                    else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                                }
                                else
                                {
                                    if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";
                                    else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        else
                        {
                            // Plain values are positive unless reverse is set.
                            var curV = curInnerValue.Trim();
                            if (curReverse)
                            {
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" sign=\"-\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                            else
                            {
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                        }

                    }
                    else if (curTagObject.Type == "num:percentItemType")
                    {
                        // Percent facts use scale -2 regardless of overrides: a displayed 12.5 is
                        // read as 0.125.
                        var curV = curInnerValue.Trim();
                        if (curReverse)
                        {
                            // Under reverse, a minus or brackets mean positive and a plain value
                            // is negative.
                            if (curV.Contains("-"))
                            {
                                curV = curV.Replace("-", "").Trim();
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                            else if (curV.Contains("(") && curV.Contains(")"))
                            {
                                curV = curV.Replace("(", "").Replace(")", "").Trim();
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                            else
                            {
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";

                            }
                        }
                        else
                        {
                            // Without reverse, a minus or brackets mean negative and plain values
                            // stay positive.
                            if (curV.Contains("-"))
                            {
                                curV = curV.Replace("-", "").Trim();
                                if (needSpan)  tempNode.InnerHtml = $"{openWrapTag}<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                            else if (curV.Contains("(") && curV.Contains(")"))
                            {
                                curV = curV.Replace("(", "").Replace(")", "").Trim();
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>)</span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                            else
                            {
                                if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction></span>{closeWrapTag}";
                                else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='-2' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curV}</ix:nonFraction>{closeWrapTag}";
                            }
                        }

                    }
                    else
                    {
                        // Other numeric types use the trimmed text directly, with sign="-" only
                        // under reverse.
                        if (curReverse)
                        {
                            if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerValue.Trim()}</ix:nonFraction></span>{closeWrapTag}";
                            else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction sign=\"-\" contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerValue.Trim()}</ix:nonFraction>{closeWrapTag}";

                        }
                        else
                        {
                            if (needSpan) tempNode.InnerHtml = $"{openWrapTag}<span><ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerValue.Trim()}</ix:nonFraction></span>{closeWrapTag}";
                            else tempNode.InnerHtml = $"{openWrapTag}<ix:nonFraction contextRef=\"{curPeriodInfoStrValue}\" unitRef=\"{curUnitObjectStrValue}\" name=\"{curXBRLValue}\" id=\"{curContent}\" scale='{curScale}' decimals='{dfNum}' format=\"ixt:num-dot-decimal\">{curInnerValue.Trim()}</ix:nonFraction>{closeWrapTag}";

                        }

                    }
                }
                catch (Exception ex)
                {
                    //nothing
                }
            }
        }
    }
    /// <summary>
    /// Appends a new unit with a fresh id. Two calls with the same currency and type create two
    /// separate units, so callers check unitList first.
    /// </summary>
    private static void addUnitInfo(string currency, string taxonomyType, List<UnitInfo> unitList)
    {
        UnitInfo info = new UnitInfo();
        info.taxonomyType = taxonomyType;
        info.currency = currency;
        // The "ird" prefix makes the GUID a valid id starting with a letter for both xbrli:unit id
        // and unitRef.
        info.unitID = "ird" + Guid.NewGuid().ToString();
        unitList.Add(info);
    }

    /// <summary>
    /// 获取 ixbrl 时需要的字符串
    /// </summary>
    /// <param name="taxonomyInfo"></param>
    /// <param name="curPriodType"></param>
    /// <param name="curType"></param>
    /// <param name="tdText"></param>
    /// <param name="info"></param>
    /// <param name="scale"></param>
    /// <returns></returns>
    private static string GetXBRLStr(TagEntity taxonomyInfo, PeriodInfo curPriodType,
        UnitInfo curType, string tdText, string info, int scale)
    {
        // Builds one fact string for a mandatory entry, or an empty string when the tag, context
        // or unit is missing. The unit check applies even to non-numeric types, so a text entry
        // without a currency unit also yields nothing.
        string xhtmpInfo;
        if (taxonomyInfo == null || curPriodType == null || curType == null)
        {
            xhtmpInfo = "";
        }
        else
        {
            // Each fact gets its own id so repeated calls never clash.
            var factId = "ird" + Guid.NewGuid().ToString();
            var curTypeStr = taxonomyInfo.Type?.Split(":")[1];

            var curXBRLValue = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;

            // Dates use the day-month-year transform. Text containing "T" is treated as a
            // timestamp and reformatted as dd/MM/yyyy, and a parse failure returns an empty
            // string.
            if (taxonomyInfo.Type == "xbrli:dateItemType")
            {
                try
                {
                    string strDate = tdText;
                    if(strDate.Contains("T"))
                    {
                        strDate = Convert.ToDateTime(strDate).ToString("dd/MM/yyyy");
                    }
                    xhtmpInfo = $"<span style='float:right;'><ix:nonNumeric contextRef=\"{curPriodType.contentID}\"  name=\"{curXBRLValue}\" id=\"{factId}\" format=\"ixt:date-day-month-year\">{strDate}</ix:nonNumeric></span>";

                }
                catch (Exception ex)
                {
                    xhtmpInfo = "";
                }
            }
            else
            {
                // info is the dic value for the type suffix; nonNumeric facts carry the mapped
                // value with no unit or scale.
                if (info == "nonNumeric")
                {
                    var curNonNumericValue = CommonUtil.GetEnumValue(curTypeStr, tdText.Trim());
                    xhtmpInfo = $"<span><ix:nonNumeric contextRef=\"{curPriodType.contentID}\" name=\"{curXBRLValue}\" id=\"{factId}\">{curNonNumericValue}</ix:nonNumeric></span>";
                }
                else
                {
                    // Numeric cases mirror the builders without overrides: decimals is always INF
                    // and the scale comes from the caller.
                    if (tdText.Contains("-") && tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                    {
                        xhtmpInfo = $"<span style='float:right;'><ix:nonFraction contextRef=\"{curPriodType.contentID}\" unitRef=\"{curType.unitID}\" name=\"{curXBRLValue}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>";
                    }
                    else if (tdText.Contains("(") && tdText.Contains(")"))
                    {
                        // Bracketed text is negative: "(5)" becomes sign="-" with content 5, and
                        // the brackets are written outside the element.
                        string tempText= tdText.Replace("(", "").Replace(")", "").Trim();
                        xhtmpInfo = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodType.contentID}\" unitRef=\"{curType.unitID}\" name=\"{curXBRLValue}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{tempText}</ix:nonFraction>)</span>";
                    }
                    else if (tdText.Contains("-"))
                    {
                        try
                        {
                            // A minus is turned into the bracket form: "-5" is written as (5) with
                            // sign="-".
                            string valueText = tdText.Trim().Replace("-", "").Trim();
                            xhtmpInfo = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodType.contentID}\" unitRef=\"{curType.unitID}\" name=\"{curXBRLValue}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{valueText}</ix:nonFraction>)</span>";
                        }
                        catch (Exception ex)
                        {
                            xhtmpInfo = "";
                        }
                    }
                    else
                    {
                        // The call from ConvertTaggingToolFsToXHtml passes "0", which lands here
                        // as a plain zero fact.
                        xhtmpInfo = $"<span><ix:nonFraction contextRef=\"{curPriodType.contentID}\" unitRef=\"{curType.unitID}\" name=\"{curXBRLValue}\" id=\"{factId}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";
                    }
                }
            }
        }
        return xhtmpInfo;
    }
    /// <summary>
    /// True only when the node's own data-id equals cur_dataId; a node without attributes or
    /// without data-id gives false.
    /// </summary>
    public static bool checkHasDataID(HtmlNode sourceNode, string cur_dataId)
    {
        if(sourceNode.HasAttributes)
        {
            if(sourceNode.Attributes["data-id"] != null )
            {
                if(cur_dataId != sourceNode.Attributes["data-id"].Value)
                {
                    return false;
                }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True when the node has any data-id attribute, whatever its value.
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
    /// Counts non-overlapping matches of pattern in originalText. The id is used as a regular
    /// expression as given, so the count equals the literal occurrences only when it contains no
    /// regex metacharacters.
    /// </summary>
    public static int getMatchCount(string originalText, string pattern) {
        // 创建 Regex 实例
        Regex regex = new Regex(pattern);

        // 在原始文本中匹配模式
        MatchCollection matches = regex.Matches(originalText);

        // 返回匹配到的数量
        return matches.Count;
    }
}
