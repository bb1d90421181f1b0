/*
 * Builds an inline XBRL XHTML financial-statement package from a spreadsheet template and a set of
 * JSON side files in a workspace folder. ConvertToXHtml first loads the template record, the
 * taxonomy data, the tag analysis, manual tags and cell values, and then derives shared context
 * and unit ids for every tagged element. It writes the cell values from the sheet JSON back into
 * an Excel copy, exports each sheet to a numbered HTML file, and rewrites those pages table by
 * table into one XHTML document, where tagged cells become ix:nonFraction or ix:nonNumeric facts.
 * Hidden divs at the end carry encrypted JSON state, and the intermediate HTML files are deleted
 * afterwards. The private helpers strip dimension prefixes, merge cell content, detect default
 * axis members and render single hidden facts.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using SpireDemo01.Model;
using Newtonsoft.Json.Linq;
using HtmlAgilityPack;
using Spire.Xls;
using Spire.Xls.Collections;

namespace SpireDemo01.Utils
{
    /// <summary>
    /// Static class with no fields. All working data lives in locals of ConvertToXHtml, so separate
    /// calls share nothing except the files on disk.
    /// </summary>
    public static class GenerateFSTemplateTool
    {
        /// <summary>
        /// Runs the whole conversion in one pass, and the result is written to
        /// outputDir/packageName. dic maps the part of a taxonomy type after the colon to a fact
        /// kind: the value "nonNumeric" selects text facts and any other value selects numeric
        /// ones. The steps depend on their order. Context and unit ids must exist before the header
        /// is written, and the Excel copy must be filled and saved before it is exported to HTML
        /// and read back.
        /// </summary>
        public static void ConvertToXHtml(string[] args, Dictionary<string, string> dic, string fileId, string tType, string tempName, string packageName, string resourcePath, string templateID)
        {
            // args must hold at least five entries because index 4 is read. Each entry used here
            // is trimmed of surrounding whitespace, and the workspace and output folders come from
            // indexes 1 and 3.
            string workspaceDir = args[1].Trim();
            string base_path = args[1].Trim();
            string outputDir = args[3].Trim();
            string username = args[4].Trim();
            string fsListPath = Path.Join(workspaceDir, "fslist.data");
            string fsListStr = File.ReadAllText(fsListPath);
            // fslist.data is a JSON list of template records. The record whose id equals fileId
            // supplies taxonomyType, scale and taxonomy later on. When no record matches, the code
            // keeps the fs_full type, a scale of 0 and the tc entry of the taxonomy file.
            List<TemplateRecordEntity> tempList = JsonConvert.DeserializeObject<List<TemplateRecordEntity>>(fsListStr);
            TemplateRecordEntity curTemp = tempList.Where(a => a.id == fileId).FirstOrDefault();
            // Every per-template input lives under templates/<fileId>: the sheet JSON, the Excel
            // copy that is overwritten with values, the tag analysis, the duplicate tags, all
            // values and the mandatory fields. The htmls export folder also sits there.
            string jsonPath = Path.Join(workspaceDir, "templates", fileId, tempName + ".json");//记录你的第一个文件
            string excelPath = Path.Join(workspaceDir, "templates", fileId, tempName + "_copy.xlsx"); //记录新创建的文件
            string analysisPath = Path.Join(workspaceDir, "templates", fileId, "analysis.json");
            string duplicateTagPath = Path.Join(workspaceDir, "templates", fileId, "duplicatetag.json");
            string allTaxonomyValuePath = Path.Join(workspaceDir, "templates", fileId, "allTaxonomyValue.json");
            string workspace_path = Path.Join(workspaceDir, "workspace.json");
            string basicPath = Path.Join(workspaceDir, "new_basic.json");
            string manualTagFile = Path.Join(workspaceDir, "manualTag.json");
            string manualTagTempFile = Path.Join(workspaceDir, "templates", fileId, "manualTag.json");
            
            string workspaceStr = File.ReadAllText(workspace_path);
            WorkSpaceEntity ws_entity = JsonConvert.DeserializeObject<WorkSpaceEntity>(workspaceStr);
            // Only the part of Yearofassessment before the first slash selects the resource
            // folder, so a value "X/Y" reads from resources/X. The same year string is stored in
            // the template metadata at the end.
            var year = ws_entity.Yearofassessment.Split("/")[0];
            var taxonomyPath = Path.Join(resourcePath, @"resources/" + year,  "taxonomy_metadata.json");
            var allTaxonomyPath = Path.Join(resourcePath, @"resources/" + year, "full_taxonomy.json");
            // The template's taxonomyType chooses between the full taxonomy file and the SME
            // taxonomy file. Any value other than fs_full selects the SME file. Without a matching
            // record the full file is kept.
            if (curTemp != null)
            {
                if (curTemp.taxonomyType == "fs_full")
                {
                    allTaxonomyPath = Path.Join(resourcePath, @"resources/" + year, "full_taxonomy.json");
                }
                else
                {
                    allTaxonomyPath = Path.Join(resourcePath, @"resources/" + year, "smes_taxonomy.json");
                }
            }
            // The tc taxonomy is read from a fixed folder that does not depend on the assessment
            // year.
            var allTC_TaxonomyPath = Path.Join(resourcePath, @"resources/tc", "tc_taxonomy.json");
            string base_url = Path.Join(workspaceDir, "templates", fileId, "htmls");
            string mandtoryfieldPath = Path.Join(workspaceDir, "templates", fileId, "mandtoryfield.json");

            // Element ids listed here always have their raw cell value recorded into
            // total_excel_values. This is in addition to the closing and carried-forward elements,
            // which are picked by name in the Excel pass.
            List<string> doNotCalculationId = new List<string>()
            {
                "tc_TaxableIncomeManufactruingIncome",
            };
            List<TemplateDataEntity> total_excel_values = new List<TemplateDataEntity>();
            // 读取 basic.json
            string basicStr = File.ReadAllText(basicPath);
            // The template-level manualTag.json is read second, so when it exists it replaces the
            // workspace-level file. When neither file exists the string stays empty,
            // deserialization returns null, and the null check before the fileId filter leaves the
            // manual tag list empty.
            string manualTagStr = "";
            if(File.Exists(manualTagFile))
            {
                manualTagStr = File.ReadAllText(manualTagFile);
            }
            if (File.Exists(manualTagTempFile))
            {
                manualTagStr = File.ReadAllText(manualTagTempFile);
            }
            string duplicateTagStr = File.ReadAllText(duplicateTagPath);
            string allTaxonomyValueStr = File.ReadAllText(allTaxonomyValuePath);
            // TypeNameHandling.None keeps type names embedded in the JSON from choosing runtime
            // types, and MaxDepth 128 sets the nesting limit. These settings apply only to the
            // manual tags and the sheet JSON.
            JsonSerializerSettings setting = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None,
                MaxDepth = 128,
            };
            List<ManualTagEntity> manual_tags = JsonConvert.DeserializeObject<List<ManualTagEntity>>(manualTagStr, setting);

            BasicInfoNewEntity basicList = JsonConvert.DeserializeObject<BasicInfoNewEntity>(basicStr);
            List<DuplicateTagDto> duplicateTagList = JsonConvert.DeserializeObject<List<DuplicateTagDto>>(duplicateTagStr);

            List<AllTaxonomyValueDto> allTaxonomyValue_list = JsonConvert.DeserializeObject<List<AllTaxonomyValueDto>>(allTaxonomyValueStr);
            // Every later step works only on values not flagged setZero. This includes the
            // rollover pairs, the hidden duration facts and the duplicate-tag sums.
            allTaxonomyValue_list = allTaxonomyValue_list.Where(a => !a.setZero).ToList();//先 过滤掉zero的数据

            Essential essential = basicList.essential;
            List<BasicInfoDynamic> general = basicList.general;
            string mandatoryFieldStr = File.ReadAllText(mandtoryfieldPath);
            List<string> mandatoryfield = JsonConvert.DeserializeObject<List<string>>(mandatoryFieldStr);
            // defaultZeroList collects the element ids that need a unit entry. Tagged elements are
            // added without a duplicate check, and the type grouping below accepts repeats.
            List<string> defaultZeroList = new List<string>();
            //获取当前的 taxonomy包
            var allTaxonomyStr = File.ReadAllText(allTaxonomyPath);
            string json = File.ReadAllText(analysisPath);
            var allTaxonomy = JObject.Parse(allTaxonomyStr);
            var allTC_TaxonomyStr = File.ReadAllText(allTC_TaxonomyPath);
            var allTC_Taxonomy = JObject.Parse(allTC_TaxonomyStr);
            // Each entry of a taxonomy file holds a JSON string rather than nested JSON. The entry
            // is cast to JValue, turned back into text and then deserialized a second time into
            // TaxonomyEntity. The tc entry is the default until a matching template record
            // switches it to fs_full or fs_smes.
            string taxonomyJsonStr = ((JValue)allTaxonomy["tc"]).ToString();

            // scale is written into the scale attribute of every numeric fact and into the
            // template metadata. It stays 0 unless the template record carries a value.
            int scale = 0;
            var dimensionList = allTaxonomyValue_list.Where(item => item.isdimension).ToList();
            List<AllTaxonomyValueDto> total_filter_dimension_value_entities = new List<AllTaxonomyValueDto>();
            List<RollOverForFS> total_excel_rollOver = new List<RollOverForFS>();//excel里 的期初期末数
            // Pairs current values with opening values. A value with newPeriodType 0 is kept only
            // when a value with newPeriodType -1 exists for the same element and the same original
            // axis member, and only the current value is stored. The inner lookup scans the whole
            // list for each item. The result is written to the templateDataInfo_fs div.
            foreach (var item in allTaxonomyValue_list)
            {
                if (item.newPeriodType == 0)
                {
                    var opening_item = allTaxonomyValue_list.Where(a => a.newPeriodType == -1 && a.elementid == item.elementid && a.originalAxisMember == item.originalAxisMember).FirstOrDefault();
                    if (opening_item != null)
                        total_excel_rollOver.Add(new RollOverForFS()
                        {
                            axisMember = item.originalAxisMember,
                            elementid = item.elementid,
                            value = item.cellvalue
                        });
                }
            }
            
            // Keeps only the current-period gross carrying amount and accumulated depreciation
            // values of property, plant and equipment under heading 822100, with either the full
            // prefix or the SME prefix. All four branches add to the same list, which is
            // serialized into the newRollover div. Any other dimension value is ignored here.
            foreach (var each_dimension in dimensionList)
            {
                if (each_dimension.axis == "hkfrs-full_CarryingAmountAccumulatedDepreciationAmortisationAndImpairmentAndGrossCarryingAmountAxis"
                        && each_dimension.member == "hkfrs-full_GrossCarryingAmountMember"
                        && each_dimension.elementid == "hkfrs-full_PropertyPlantAndEquipment"
                        && each_dimension.heading == "822100" && each_dimension.newPeriodType == 0)
                {

                    total_filter_dimension_value_entities.Add(each_dimension);
                }
                else if (each_dimension.axis == "hkfrs-full_CarryingAmountAccumulatedDepreciationAmortisationAndImpairmentAndGrossCarryingAmountAxis"
                    && each_dimension.member == "hkfrs-full_AccumulatedDepreciationAmortisationAndImpairmentMember"
                    && each_dimension.elementid == "hkfrs-full_PropertyPlantAndEquipment"
                    && each_dimension.heading == "822100" && each_dimension.newPeriodType == 0)
                {
                    total_filter_dimension_value_entities.Add(each_dimension);
                }
                else if (each_dimension.axis == "hkfrs-smes_CarryingAmountAccumulatedDepreciationAmortisationAndImpairmentAndGrossCarryingAmountAxis"
                         && each_dimension.member == "hkfrs-smes_GrossCarryingAmountMember"
                         && each_dimension.elementid == "hkfrs-smes_PropertyPlantAndEquipment"
                         && each_dimension.heading == "822100" && each_dimension.newPeriodType == 0)
                {
                    total_filter_dimension_value_entities.Add(each_dimension);
                }
                else if (each_dimension.axis == "hkfrs-smes_CarryingAmountAccumulatedDepreciationAmortisationAndImpairmentAndGrossCarryingAmountAxis"
                       && each_dimension.member == "hkfrs-smes_AccumulatedDepreciationAmortisationAndImpairmentMember"
                       && each_dimension.elementid == "hkfrs-smes_PropertyPlantAndEquipment"
                       && each_dimension.heading == "822100" && each_dimension.newPeriodType == 0)
                {
                    total_filter_dimension_value_entities.Add(each_dimension);
                }
            }
            // A matching record overrides the defaults set above. Any taxonomyType other than
            // fs_full selects the fs_smes entry, which matches the file choice made earlier.
            string taxonomyType = "fs_full";
            if (curTemp != null)
            {
                scale = curTemp.scale ?? 0;
                taxonomyType = curTemp.taxonomyType;
                if (curTemp.taxonomyType == "fs_full")
                {
                    taxonomyJsonStr = ((JValue)allTaxonomy["fs_full"]).ToString();
                }
                else
                {
                    taxonomyJsonStr = ((JValue)allTaxonomy["fs_smes"]).ToString();
                }
            }
            
            string tcTaxonomyJsonStr = ((JValue)allTC_Taxonomy["tc"]).ToString();
            // original_taxonomyList is the statement taxonomy and is used for nearly every tag
            // lookup. tc_taxonomyList is consulted only for basic-info properties and as a
            // fallback when grouping types.
            TaxonomyEntity original_taxonomyList = JsonConvert.DeserializeObject<TaxonomyEntity>(taxonomyJsonStr);
            TaxonomyEntity tc_taxonomyList = JsonConvert.DeserializeObject<TaxonomyEntity>(tcTaxonomyJsonStr);//tc original taxonomy data
            List<AnalysisTaxonomy> analysisTaxonomy_list = JsonConvert.DeserializeObject<List<AnalysisTaxonomy>>(json);

            //set all manual tag
            List<ManualTagEntity> all_curret_exis_tags = new List<ManualTagEntity>();
            // Only manual tags whose cell itemId equals fileId apply to this template.
            if (manual_tags != null && manual_tags.Count > 0)
                all_curret_exis_tags = manual_tags.Where(a => a.cell.itemId == fileId).ToList();
            List<AnalysisTaxonomy> manual_tag_list = new List<AnalysisTaxonomy>();
            List<InsertRow> insertRows_list = new List<InsertRow>();
            List<AnalysisTaxonomy> allTaxonomyList = new List<AnalysisTaxonomy>();
            // Only analysis entries with colstatus 3 are tagged cells. They are copied field by
            // field into allTaxonomyList, which drives the cell lookup in both the Excel pass and
            // the HTML pass. Entries with colstatus 4 stay in analysisTaxonomy_list and are used
            // only for the basic-info overrides.
            foreach (var item in analysisTaxonomy_list)
            {
                if(item.colstatus == 3)
                {
                    var analysisSaveItem = new AnalysisTaxonomy();
                    analysisSaveItem.elementid = item.elementid;
                    analysisSaveItem.sheetindex = item.sheetindex;
                    analysisSaveItem.columnindex = item.columnindex;
                    analysisSaveItem.rowindex = item.rowindex;
                    analysisSaveItem.colstatus = 3;
                    analysisSaveItem.heading = item.heading;
                    analysisSaveItem.periodtype = item.periodtype;

                    analysisSaveItem.axis = item.axis;
                    analysisSaveItem.member = item.member;
                    analysisSaveItem.isdimension = item.isdimension;
                    analysisSaveItem.axisMember = item.axisMember;
                    allTaxonomyList.Add(analysisSaveItem);
                }
            }
            //-- add by manual tags
            foreach (var item in all_curret_exis_tags)
            {
                var analysisSaveItem = new AnalysisTaxonomy();
                analysisSaveItem.elementid = item.taxonomy.TagIdentifier;
                analysisSaveItem.sheetindex = item.cell.sheetOrder;
                analysisSaveItem.columnindex = item.cell.col;
                analysisSaveItem.rowindex = item.cell.row;
                analysisSaveItem.colstatus = 3;
                allTaxonomyList.Add(analysisSaveItem);
                manual_tag_list.Add(analysisSaveItem);
            }

            // Only entries with a non-empty axisMember can get a context of their own. Each
            // distinct combination of axis member string, element and period type becomes one
            // group. An axisMember string holds "axis,member" pairs separated by "|".
            var dimension_tags = allTaxonomyList.Where(a => !string.IsNullOrEmpty(a.axisMember)).ToList();
            List<PeriodTypeEntity> total_period_type_list = new List<PeriodTypeEntity>();
            var group_tags = dimension_tags.GroupBy(a => new { a.axisMember, a.elementid, a.periodtype }).ToList();
            List<AllDimension> dimensionInfoList = new List<AllDimension>();
            List<AllDimension> nonDimensionInfoList = new List<AllDimension>();
            foreach (var item in group_tags)
            {
                // Drops each pair whose member is the default of its axis. For "A,M1|B,M2|", where
                // M2 is the default of B, str becomes "A,M1|". If every pair is a default, str is
                // empty and the group is treated as non-dimensional. Each non-empty pair must
                // contain a comma, because index 1 is read.
                var split_axismenber = item.Key.axisMember.Split("|");
                var str = "";
                if (split_axismenber != null && split_axismenber.Length > 0)
                {
                    foreach (var member in split_axismenber)
                    {
                        if (!string.IsNullOrEmpty(member))
                        {
                            var curMenmer = member.Split(",");
                            if (!CheckIsDefaultMemberAxis(curMenmer, original_taxonomyList))
                            {
                                str += curMenmer[0] + "," + curMenmer[1] + "|";
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(str))
                {
                    // ContentID is a fresh GUID with an "ird" prefix and serves as the
                    // xbrli:context id. originalAxisMember keeps the unfiltered string, because
                    // the cells carry that form and must be able to find this context later.
                    dimensionInfoList.Add(new AllDimension()
                    {
                        elementid = item.Key.elementid,
                        periodtype = item.Key.periodtype,
                        ContentID = "ird" + Guid.NewGuid().ToString(),
                        axisMember = str,
                        originalAxisMember = item.Key.axisMember //搜集原始轴成员拿去 rollover
                    });
                }
                else
                {
                    // Groups whose members are all defaults also get an id here. Whether a context
                    // is actually written for them depends on the period checks in the resources
                    // section.
                    nonDimensionInfoList.Add(new AllDimension()
                    {
                        elementid = item.Key.elementid,
                        periodtype = item.Key.periodtype,
                        ContentID = "ird" + Guid.NewGuid().ToString(),
                        axisMember = str,
                        originalAxisMember = item.Key.axisMember //搜集原始轴成员拿去 rollover
                    });
                }

            }
            // Fills defaultZeroList and total_period_type_list. The period list holds one shared
            // context id per distinct PeriodType value, for example one for duration and one for
            // instant. A tagged element that is absent from the statement taxonomy contributes to
            // neither list.
            foreach (var item in allTaxonomyList)
            {
                TagEntity tempEntity = original_taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
                if (tempEntity != null)
                {
                    defaultZeroList.Add(item.elementid);
                    PeriodTypeEntity curPeriodType = total_period_type_list.Where(a => a.PeriodType == tempEntity.PeriodType).FirstOrDefault();
                    if (curPeriodType == null)
                    {
                        total_period_type_list.Add(new PeriodTypeEntity()
                        {
                            PeriodType = tempEntity.PeriodType,
                            ContentID = "ird" + Guid.NewGuid().ToString()
                        });
                    }
                }
            }
            // Mandatory fields are added to defaultZeroList without duplicates, and their period
            // types also get a shared context. They need both because they are rendered as zero
            // facts in the defaultZeroSet div.
            foreach (var item in mandatoryfield)
            {
                var defaultIdItem = defaultZeroList.Where(a => a == item).FirstOrDefault();
                if (defaultIdItem == null)
                {
                    defaultZeroList.Add(item);
                }
                TagEntity tempEntityNew = original_taxonomyList.Tags.Where(a => a.TagIdentifier == item).FirstOrDefault();
                if (tempEntityNew != null)
                {
                    PeriodTypeEntity curPeriodType = total_period_type_list.Where(a => a.PeriodType == tempEntityNew.PeriodType).FirstOrDefault();
                    if (curPeriodType == null)
                    {
                        total_period_type_list.Add(new PeriodTypeEntity()
                        {
                            PeriodType = tempEntityNew.PeriodType,
                            ContentID = "ird" + Guid.NewGuid().ToString()
                        });
                    }
                }
            }
            // Uses reflection over the top-level properties of the basic-info entity. A property
            // whose name equals a tc taxonomy tag id adds that id and its period type, so that a
            // unit and a context exist for it.
            var propertiesInfo = basicList.GetType().GetProperties();
            foreach (var item in propertiesInfo)
            {
                TagEntity tempEntity = tc_taxonomyList.Tags.Where(a => a.TagIdentifier == item.Name).FirstOrDefault();
                if (tempEntity != null)
                {
                    defaultZeroList.Add(item.Name);
                    PeriodTypeEntity curPeriodType = total_period_type_list.Where(a => a.PeriodType == tempEntity.PeriodType).FirstOrDefault();
                    if (curPeriodType == null)
                    {
                        total_period_type_list.Add(new PeriodTypeEntity()
                        {
                            PeriodType = tempEntity.PeriodType,
                            ContentID = "ird" + Guid.NewGuid().ToString()
                        });
                    }
                }
            }
            // Assigns unit ids per type, and types that share a unit share a ContentID. Percent,
            // pure and decimal form one group; shares, area and per-share each form their own
            // group; every remaining type shares one id. For example, if a percent element comes
            // first it gets a new id X, and a later pure element finds that entry and is added
            // with the same id X. Ids found in neither taxonomy are skipped.
            List<TypeEntity> type_list = new List<TypeEntity>();
            foreach (var item in defaultZeroList)
            {
                TagEntity tempEntity = original_taxonomyList.Tags.Where(a => a.TagIdentifier == item).FirstOrDefault();
                if (tempEntity == null)
                {
                    tempEntity = tc_taxonomyList.Tags.Where(a => a.TagIdentifier == item).FirstOrDefault();
                    if (tempEntity == null)
                        continue;
                }
                //group type
                if (tempEntity.Type == "num:percentItemType" || tempEntity.Type == "xbrli:pureItemType" || tempEntity.Type == "xbrli:decimalItemType")
                {
                    var curDecimalTypeItem = type_list.Where(a => a.Type == "num:percentItemType" || a.Type == "xbrli:pureItemType" || a.Type == "xbrli:decimalItemType").FirstOrDefault();
                    if (curDecimalTypeItem == null)
                    {
                        type_list.Add(new TypeEntity()
                        {
                            Type = tempEntity.Type,
                            ContentID = "ird" + Guid.NewGuid().ToString()
                        });
                    }
                    else
                    {
                        var lastItem = type_list.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                        if (lastItem == null)
                        {
                            type_list.Add(new TypeEntity()
                            {
                                Type = tempEntity.Type,
                                ContentID = curDecimalTypeItem.ContentID
                            });
                        }
                    }
                }
                else if (tempEntity.Type == "xbrli:sharesItemType")
                {
                    var curDecimalTypeItem = type_list.Where(a => a.Type == "xbrli:sharesItemType").FirstOrDefault();
                    if (curDecimalTypeItem == null)
                    {
                        type_list.Add(new TypeEntity()
                        {
                            Type = tempEntity.Type,
                            ContentID = "ird" + Guid.NewGuid().ToString()
                        });
                    }
                    else
                    {
                        var lastItem = type_list.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                        if (lastItem == null)
                        {
                            type_list.Add(new TypeEntity()
                            {
                                Type = tempEntity.Type,
                                ContentID = curDecimalTypeItem.ContentID
                            });
                        }
                    }
                }
                else if (tempEntity.Type == "num:areaItemType")
                {
                    var curDecimalTypeItem = type_list.Where(a => a.Type == "num:areaItemType").FirstOrDefault();
                    if (curDecimalTypeItem == null)
                    {
                        type_list.Add(new TypeEntity()
                        {
                            Type = tempEntity.Type,
                            ContentID = "ird" + Guid.NewGuid().ToString()
                        });
                    }
                    else
                    {
                        var lastItem = type_list.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                        if (lastItem == null)
                        {
                            type_list.Add(new TypeEntity()
                            {
                                Type = tempEntity.Type,
                                ContentID = curDecimalTypeItem.ContentID
                            });
                        }
                    }
                }
                else if (tempEntity.Type == "num:perShareItemType")
                {
                    var curDecimalTypeItem = type_list.Where(a => a.Type == "num:perShareItemType").FirstOrDefault();
                    if (curDecimalTypeItem == null)
                    {
                        type_list.Add(new TypeEntity()
                        {
                            Type = tempEntity.Type,
                            ContentID = "ird" + Guid.NewGuid().ToString()
                        });
                    }
                    else
                    {
                        var lastItem = type_list.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                        if (lastItem == null)
                        {
                            type_list.Add(new TypeEntity()
                            {
                                Type = tempEntity.Type,
                                ContentID = curDecimalTypeItem.ContentID
                            });
                        }
                    }
                }
                else
                {
                    // normalTypeItem is the first entry of the catch-all group. Every type outside
                    // the special set copies its id, so only one currency unit is written for all
                    // of them.
                    var normalTypeItem = type_list.Where(a =>
                        a.Type != "num:perShareItemType" && a.Type != "num:percentItemType" && a.Type != "xbrli:pureItemType" && a.Type != "xbrli:sharesItemType" && a.Type != "num:areaItemType" && a.Type != "xbrli:decimalItemType")
                        .FirstOrDefault();
                    if (normalTypeItem == null)
                    {
                        type_list.Add(new TypeEntity()
                        {
                            Type = tempEntity.Type,
                            ContentID = "ird" + Guid.NewGuid().ToString()
                        });
                    }
                    else
                    {
                        var lastItem = type_list.Where(a => a.Type == tempEntity.Type).FirstOrDefault();
                        if (lastItem == null)
                        {
                            type_list.Add(new TypeEntity()
                            {
                                Type = tempEntity.Type,
                                ContentID = normalTypeItem.ContentID
                            });
                        }
                    }
                }
            }

            // The sheet JSON holds a data list of sheets, and the Evaluation Warning sheet is
            // dropped from it. When the JSON has no sheets, the Excel copy is exported without
            // changes.
            string luckySheetStr = File.ReadAllText(jsonPath);
            LuckySheetContainer lsc = JsonConvert.DeserializeObject<LuckySheetContainer>(luckySheetStr, setting);
            if (lsc != null && lsc.data != null && lsc.data.Count > 0)
            {
                List<LuckySheetData> filter_data_list = new List<LuckySheetData>();
                foreach (var item in lsc.data)
                {
                    if (item.Name != "Evaluation Warning")
                        filter_data_list.Add(item);
                }
                // The Excel copy is filled in place, and its sheets are matched to JSON sheets by
                // name. sheetIndex counts only the workbook sheets that found a match. It must
                // line up with the sheetindex stored in the analysis entries.
                Workbook wb = new Workbook();
                wb.LoadFromFile(excelPath);
                WorksheetsCollection wss = wb.Worksheets;
                int sheetIndex = 0;
                foreach (Worksheet sheet in wss)
                {
                    var sheetItem = filter_data_list.Where(a => a.Name == sheet.Name).FirstOrDefault();
                    if (sheetItem != null)
                    {
                        for (int k = 0; k < sheetItem.Celldata.Count; k++)
                        {
                            LuckySheetCelData cell = sheetItem.Celldata[k];
                            if (cell.v != null)
                            {
                                // A cell is written only when it has a plain value, or rich text
                                // whose first run is non-empty. For rich text, GetCompleteValue
                                // joins the runs into a single string.
                                if (!string.IsNullOrEmpty(cell.v.v) || (cell.v.ct != null && cell.v.ct.s != null && cell.v.ct.s.Count > 0 && !string.IsNullOrEmpty(cell.v.ct.s[0].v)))
                                {
                                    var curValue = cell.v.v;
                                    if (string.IsNullOrEmpty(curValue))
                                    {
                                        curValue = CommonUtil.GetCompleteValue(cell.v.ct?.s);
                                    }
                                    // Cells whose row index is at or beyond the sheet's row count
                                    // are skipped. The column index is used directly as an index
                                    // into the row's cell list.
                                    if (cell.r < sheet.Rows.Length)
                                    {
                                        AnalysisTaxonomy itemValue = allTaxonomyList.Where(a => a.sheetindex == sheetIndex && a.rowindex == cell.r && a.columnindex == cell.c && a.colstatus == 3).FirstOrDefault();

                                        if (itemValue != null)
                                        {
                                            // For elements whose id contains CarriedForward, Close
                                            // or Closing, and for elements in doNotCalculationId,
                                            // the plain value cell.v.v is recorded for the
                                            // templateData div, not the merged rich-text value. An
                                            // element that matches both tests is recorded twice.
                                            if (itemValue != null && (itemValue.elementid.Contains("CarriedForward") || itemValue.elementid.Contains("Close") || itemValue.elementid.Contains("Closing")))
                                            {
                                                total_excel_values.Add(new TemplateDataEntity()
                                                {
                                                    elementid = itemValue.elementid,
                                                    value = cell.v.v
                                                });
                                            }
                                            if (itemValue != null && doNotCalculationId.Contains(itemValue.elementid))
                                            {
                                                total_excel_values.Add(new TemplateDataEntity()
                                                {
                                                    elementid = itemValue.elementid,
                                                    value = cell.v.v
                                                });
                                            }
                                        }
                                        //set basic
                                        AnalysisTaxonomy itemValueBasci = analysisTaxonomy_list.Where(a => a.sheetindex == sheetIndex && a.rowindex == cell.r && a.columnindex == cell.c && a.colstatus == 4).FirstOrDefault();
                                        if (itemValueBasci != null)
                                        {
                                            if (itemValueBasci.elementid == "tc_CompanyName")
                                            {
                                                curValue = essential.tc_CompanyName;
                                            }
                                            else if (itemValueBasci.elementid == "tc_ConversionRate")
                                            {
                                                curValue = essential.tc_ConversionRate;
                                            }
                                        }
                                        // The cell's number format decides how the value is
                                        // stored. A format containing "#,##" assigns Value, "@"
                                        // assigns Text with the 罐 marker appended, and any other
                                        // format assigns plain Text. The marker is removed from
                                        // every rendered cell just before that cell is written to
                                        // the XHTML.
                                        var curFa = "";
                                        if (cell.v != null && cell.v.ct != null && cell.v.ct.fa != null && cell.v.ct.fa != null)
                                        {
                                            curFa = cell.v.ct.fa;
                                        }
                                        if (curFa.Contains("#,##"))
                                        {
                                            sheet.Rows[cell.r].CellList[cell.c].Value = curValue;
                                        }
                                        else
                                        {
                                            if (curFa == "@"){
                                                sheet.Rows[cell.r].CellList[cell.c].Text=curValue+"罐";
                                            }
                                            else{
                                                sheet.Rows[cell.r].CellList[cell.c].Text = curValue;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        sheetIndex++;
                    }
                }
                // Saving persists the edits before the workbook is reloaded for export below.
                wb.Save();
            }

            // Each sheet is exported to htmls/<n>.html, where n is its 1-based position in the
            // workbook, with images embedded and styles linked. The later passes read these files
            // in numeric order and count them from 0 as the sheet index. Tag positions line up
            // only when that count matches the sheetIndex used in the Excel pass.
            Workbook workbook = new Workbook();
            workbook.LoadFromFile(excelPath);
            WorksheetsCollection worksheets = workbook.Worksheets;
            var converOptions = new Spire.Xls.Core.Spreadsheet.HTMLOptions();
            converOptions.ImageEmbedded = true;
            converOptions.StyleDefine = Spire.Xls.Core.Spreadsheet.HTMLOptions.StyleDefineType.Link;
            Worksheet sheet_item0 = workbook.Worksheets[0];
            for (int i = 0; i < worksheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];
                // The warning sheet is skipped but still uses up its position number, so the file
                // numbers can have a gap.
                if (sheet.Name == "Evaluation Warning")
                    continue;
                string htmlPath = Path.Join(base_url, (i + 1) + ".html");
                sheet.SaveToHtml(htmlPath, converOptions);
            }
            // target_path is opened with FileMode.CreateNew, so the call throws when a package
            // with that name already exists in outputDir. Every write below goes through sw, which
            // is flushed once at the end of the block.
            string target_path = Path.Join(outputDir, packageName);
            DirectoryInfo dir = new DirectoryInfo(base_url);


            string dome_begin = "ird" + Guid.NewGuid().ToString();
            string dome_end = "ird" + Guid.NewGuid().ToString();
            using (FileStream fs = new FileStream(target_path, FileMode.CreateNew, FileAccess.Write))
            {
                StreamWriter sw = new StreamWriter(fs);
                // The namespace declarations and the schema reference both use this publish date.
                // The root namespaces depend on the taxonomy type: fs_full declares ird_fs and
                // hkfrs-full, and any other type declares ird_fs_pe and ird_fs_pe_localised.
                var publishDate = CommonConstant.GetPublishDate(taxonomyPath);
                if (taxonomyType == "fs_full")
                {
                    sw.WriteLine($"<html xml:lang=\"zh\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:utr=\"http://www.xbrl.org/2009/utr\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:link=\"http://www.xbrl.org/2003/linkbase\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" xmlns:ixt=\"http://www.xbrl.org/inlineXBRL/transformation/2020-02-12\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\" xmlns:ird_fs=\"http://xbrl.ird.gov.hk/taxonomy/{publishDate}/ird_fs\" xmlns:hkfrs-full=\"http://xbrl.ird.gov.hk/taxonomy/{publishDate}/ird_fs/new\" xmlns:iso4217=\"http://www.xbrl.org/2003/iso4217\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xbrldi=\"http://xbrl.org/2006/xbrldi\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xl=\"http://www.xbrl.org/2003/XLink\" xmlns:nonnum=\"http://www.xbrl.org/dtr/type/non-numeric\" xmlns:num=\"http://www.xbrl.org/dtr/type/numeric\" xmlns:xbrldt=\"http://xbrl.org/2005/xbrldt\" xmlns:ref=\"http://www.xbrl.org/2006/ref\">");
                }
                else
                {
                    sw.WriteLine($"<html xml:lang=\"zh\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:utr=\"http://www.xbrl.org/2009/utr\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:link=\"http://www.xbrl.org/2003/linkbase\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" xmlns:ixt=\"http://www.xbrl.org/inlineXBRL/transformation/2020-02-12\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\" xmlns:ird_fs_pe=\"http://xbrl.ird.gov.hk/taxonomy/{publishDate}/ird_fs_pe\" xmlns:ird_fs_pe_localised=\"http://xbrl.ird.gov.hk/taxonomy/{publishDate}/ird_fs_pe/new\" xmlns:iso4217=\"http://www.xbrl.org/2003/iso4217\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xbrldi=\"http://xbrl.org/2006/xbrldi\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xl=\"http://www.xbrl.org/2003/XLink\" xmlns:nonnum=\"http://www.xbrl.org/dtr/type/non-numeric\" xmlns:num=\"http://www.xbrl.org/dtr/type/numeric\" xmlns:xbrldt=\"http://xbrl.org/2005/xbrldt\" xmlns:ref=\"http://www.xbrl.org/2006/ref\">");
                }

                sw.WriteLine("<head>");
                sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />");
                sw.WriteLine("<meta content=\"6M\" name=\"DocumentNature\" />");
                // DocumentTemplateType is E for the full taxonomy and F otherwise. DocumentNature
                // is always 6M.
                if (taxonomyType == "fs_full")
                {
                    sw.WriteLine("<meta content=\"E\" name=\"DocumentTemplateType\" />");
                }
                else
                {
                    sw.WriteLine("<meta content=\"F\" name=\"DocumentTemplateType\" />");
                }

                // The company name is escaped with & first, so the &lt; and &gt; produced next are
                // not escaped again. For "A&B<C>" the title text becomes "A&amp;B&lt;C&gt;".
                sw.WriteLine("<title>" + essential.tc_CompanyName.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + " - Financial Statements</title>");
                //css style begin
                var fileList = dir.GetFiles().OrderBy(x => Convert.ToInt16(x.Name.Replace(".html", ""))).ToList();
                foreach (var file in fileList)
                {
                    using (Stream stream = new FileStream(file.FullName, FileMode.Open))
                    {
                        var document = new HtmlDocument();
                        document.Load(stream);
                        var styleNode = document.DocumentNode.SelectSingleNode("//style");
                        sw.WriteLine("<style type=\"text/css\">");
                        sw.WriteLine(styleNode.InnerHtml);
                        sw.WriteLine("</style>");
                    }

                }
                //css style end
                var dateFormat = "yyyy-MM-dd";
                sw.WriteLine("</head><body>");
                sw.WriteLine("<div style='display:none'><ix:header>");
                var curUrlPath = CommonConstant.url;

                // Duration-typed values are written as hidden nonNumeric facts in ISO 8601 period
                // form. durationYear 1 and durationMonth 6 with no day give "P1Y6M". A period-type
                // entry must exist for the element's PeriodType, because curPriodType.ContentID is
                // read without a check.
                var durationItemList = allTaxonomyValue_list.Where(a => a.type == "xbrli:durationItemType").ToList();
                if (durationItemList.Count > 0)
                {
                    sw.WriteLine("<ix:hidden>");
                    foreach (var durationItem in durationItemList)
                    {
                        var taxonomyInfo = original_taxonomyList.Tags.Where(a => a.TagIdentifier == durationItem.elementid).FirstOrDefault();
                        if (taxonomyInfo != null)
                        {
                            var curPriodType = total_period_type_list.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
                            var id = "ird" + Guid.NewGuid().ToString();
                            var name = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;

                            var pre = "P";

                            if (!string.IsNullOrEmpty(durationItem.durationYear))
                            {
                                pre = pre + durationItem.durationYear + "Y";
                            }
                            if (!string.IsNullOrEmpty(durationItem.durationMonth))
                            {
                                pre = pre + durationItem.durationMonth + "M";
                            }
                            if (!string.IsNullOrEmpty(durationItem.durationDay))
                            {
                                pre = pre + durationItem.durationDay + "D";
                            }
                            sw.WriteLine($"<ix:nonNumeric contextRef=\"{curPriodType.ContentID}\" name=\"{name}\" id=\"{id}\">{pre}</ix:nonNumeric>");
                        }
                    }
                    sw.WriteLine("</ix:hidden>");
                }

                //resoure begin
                sw.WriteLine("<ix:references xml:lang=\"zh\">");
                // The schema reference points to the entry point of the chosen taxonomy, built
                // from the configured base URL and the publish date.
                if (taxonomyType == "fs_full")
                {
                    sw.WriteLine($"<link:schemaRef xlink:type=\"simple\" xlink:href=\"{curUrlPath}{publishDate}/ird_fs-zh-hk_entry_point_{publishDate}.xsd\"></link:schemaRef>");
                }
                else
                {
                    sw.WriteLine($"<link:schemaRef xlink:type=\"simple\" xlink:href=\"{curUrlPath}{publishDate}/ird_fs_pe-zh-hk_entry_point_{publishDate}.xsd\"></link:schemaRef>");
                }

                sw.WriteLine("</ix:references>");
                // Accounting period dates are stored as day/month/year separated by slashes. The
                // parts are passed to the DateTime constructor in reverse order and later written
                // as yyyy-MM-dd. A value with fewer than three parts, or with non-numeric parts,
                // throws here.
                var effectStartDateArray = essential.tc_AccountingPeriodStartDate.Split("/");
                var effectStartDate = new DateTime(Convert.ToInt32(effectStartDateArray[2].Trim()), Convert.ToInt32(effectStartDateArray[1].Trim()), Convert.ToInt32(effectStartDateArray[0].Trim()));
                var effectEndDateArray = essential.tc_AccountingPeriodEndDate.Split("/");
                var effectEndDate = new DateTime(Convert.ToInt32(effectEndDateArray[2].Trim()), Convert.ToInt32(effectEndDateArray[1].Trim()), Convert.ToInt32(effectEndDateArray[0].Trim()));
                sw.WriteLine("<ix:resources>");
                // Writes one shared context per period type. A duration context spans the
                // accounting period from start to end, and any other period type becomes an
                // instant at the end date. Facts without a dimensional context of their own refer
                // to these contexts.
                foreach (var curPeriodType in total_period_type_list)
                {
                    if (curPeriodType.PeriodType == "duration")
                    {
                        sw.WriteLine($"<xbrli:context id=\"{curPeriodType.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:startDate>{effectStartDate.ToString(dateFormat)}</xbrli:startDate><xbrli:endDate>{effectEndDate.ToString(dateFormat)}</xbrli:endDate></xbrli:period></xbrli:context>");
                    }
                    else
                    {
                        sw.WriteLine($"<xbrli:context id=\"{curPeriodType.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity><xbrli:period><xbrli:instant>{effectEndDate.ToString(dateFormat)}</xbrli:instant></xbrli:period></xbrli:context>");
                    }
                }
                //unit
                List<string> list = new List<string>();
                foreach (var curType in type_list)
                {
                    if (list.Contains(curType.ContentID))
                        continue;
                    list.Add(curType.ContentID);
                    if (curType.Type == "num:percentItemType" || curType.Type == "xbrli:pureItemType" || curType.Type == "xbrli:decimalItemType")
                    {
                        sw.WriteLine("<xbrli:unit id=\"" + curType.ContentID + "\"><xbrli:measure>xbrli:pure</xbrli:measure></xbrli:unit>");
                    }
                    else if (curType.Type == "num:perShareItemType")
                    {
                        sw.WriteLine($"<xbrli:unit id=\"{curType.ContentID}\"><xbrli:divide><xbrli:unitNumerator><xbrli:measure>iso4217:{essential.tc_CurrencyUsed}</xbrli:measure></xbrli:unitNumerator><xbrli:unitDenominator><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unitDenominator></xbrli:divide></xbrli:unit>");
                    }
                    else if (curType.Type == "num:areaItemType")
                    {
                        sw.WriteLine("<xbrli:unit id=\"" + curType.ContentID + "\"><xbrli:measure>utr:sqkm</xbrli:measure></xbrli:unit>");
                    }
                    else if (curType.Type == "xbrli:sharesItemType")
                    {
                        sw.WriteLine("<xbrli:unit id=\"" + curType.ContentID + "\"><xbrli:measure>xbrli:shares</xbrli:measure></xbrli:unit>");
                    }
                    else
                    {
                        sw.WriteLine($"<xbrli:unit id=\"{curType.ContentID}\"><xbrli:measure>iso4217:{essential.tc_CurrencyUsed}</xbrli:measure></xbrli:unit>");
                    }
                }

                // Writes one dimensional context per group. periodtype 0 means the current
                // accounting period, and any other value moves the same dates back one year with
                // AddYears(-1). The four branches differ only in the period element. axisMember
                // here is the filtered string ending in "|", so the trailing empty piece is
                // skipped. A group whose element is missing from the statement taxonomy gets no
                // context.
                foreach (var item in dimensionInfoList)
                {
                    var curTags = original_taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
                    var has_opening = false;
                    var splitStr = item.axisMember.Split("|");
                    if (curTags != null)
                    {
                        if (item.periodtype == 0)
                        {
                            if (curTags.PeriodType == "duration")
                            {
                                sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                sw.WriteLine($"<xbrli:period><xbrli:startDate>{effectStartDate.ToString(dateFormat)}</xbrli:startDate><xbrli:endDate>{effectEndDate.ToString(dateFormat)}</xbrli:endDate></xbrli:period>");

                                if (splitStr != null && splitStr.Length > 0)
                                {
                                    sw.WriteLine("<xbrli:scenario>");
                                    foreach (var str in splitStr)
                                    {
                                        if (!string.IsNullOrEmpty(str))
                                        {
                                            var sonStr = str.Split(",");
                                            // GetDimensionInfo removes the taxonomy prefix and the
                                            // element's Prefix is put in front. For example,
                                            // "hkfrs-full_XAxis" becomes "<Prefix>:XAxis" in the
                                            // dimension attribute, and the member is converted the
                                            // same way.
                                            sw.WriteLine($"<xbrldi:explicitMember dimension=\"{curTags.Prefix}:{GetDimensionInfo(sonStr[0])}\">{curTags.Prefix}:{GetDimensionInfo(sonStr[1])}</xbrldi:explicitMember>");
                                        }
                                    }
                                    sw.WriteLine("</xbrli:scenario>");
                                }

                                sw.WriteLine("</xbrli:context>");
                            }
                            else
                            {
                                sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                sw.WriteLine("<xbrli:period><xbrli:instant>" + effectEndDate.ToString(dateFormat) + "</xbrli:instant></xbrli:period>");

                                if (splitStr != null && splitStr.Length > 0)
                                {
                                    sw.WriteLine("<xbrli:scenario>");
                                    foreach (var str in splitStr)
                                    {
                                        if (!string.IsNullOrEmpty(str))
                                        {
                                            var sonStr = str.Split(",");
                                            sw.WriteLine($"<xbrldi:explicitMember dimension=\"{curTags.Prefix}:{GetDimensionInfo(sonStr[0])}\">{curTags.Prefix}:{GetDimensionInfo(sonStr[1])}</xbrldi:explicitMember>");
                                        }
                                    }
                                    sw.WriteLine("</xbrli:scenario>");
                                }

                                sw.WriteLine("</xbrli:context>");
                            }
                        }
                        else
                        {
                            if (curTags.PeriodType == "duration")
                            {
                                sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                // For a prior-period duration, both ends move back one year.
                                // AddYears turns the 29th of February into the 28th.
                                sw.WriteLine($"<xbrli:period><xbrli:startDate>{effectStartDate.AddYears(-1).ToString(dateFormat)}</xbrli:startDate><xbrli:endDate>{effectEndDate.AddYears(-1).ToString(dateFormat)}</xbrli:endDate></xbrli:period>");

                                if (splitStr != null && splitStr.Length > 0)
                                {
                                    sw.WriteLine("<xbrli:scenario>");
                                    foreach (var str in splitStr)
                                    {
                                        if (!string.IsNullOrEmpty(str))
                                        {
                                            var sonStr = str.Split(",");
                                            sw.WriteLine($"<xbrldi:explicitMember dimension=\"{curTags.Prefix}:{GetDimensionInfo(sonStr[0])}\">{curTags.Prefix}:{GetDimensionInfo(sonStr[1])}</xbrldi:explicitMember>");
                                        }
                                    }
                                    sw.WriteLine("</xbrli:scenario>");
                                }

                                sw.WriteLine("</xbrli:context>");
                            }
                            else
                            {
                                sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                sw.WriteLine("<xbrli:period><xbrli:instant>" + effectEndDate.AddYears(-1).ToString(dateFormat) + "</xbrli:instant></xbrli:period>");

                                if (splitStr != null && splitStr.Length > 0)
                                {
                                    sw.WriteLine("<xbrli:scenario>");
                                    foreach (var str in splitStr)
                                    {
                                        if (!string.IsNullOrEmpty(str))
                                        {
                                            var sonStr = str.Split(",");
                                            sw.WriteLine($"<xbrldi:explicitMember dimension=\"{curTags.Prefix}:{GetDimensionInfo(sonStr[0])}\">{curTags.Prefix}:{GetDimensionInfo(sonStr[1])}</xbrldi:explicitMember>");
                                        }
                                    }
                                    sw.WriteLine("</xbrli:scenario>");
                                }

                                sw.WriteLine("</xbrli:context>");
                            }

                        }
                    }
                }

                List<AllDimension> return_list = new List<AllDimension>();
                // Writes contexts for groups whose members were all defaults. A current-period
                // group gets its own context only when no period-type entry with the same
                // PeriodType and Year 0 is found; otherwise it is left out and its cells use the
                // shared context. Prior-period groups always get a context. Each group that gets
                // one is added to return_list, which the cell pass searches after
                // dimensionInfoList.
                foreach (var item in nonDimensionInfoList)
                {
                    var curTags = original_taxonomyList.Tags.Where(a => a.TagIdentifier == item.elementid).FirstOrDefault();
                    if (curTags != null)
                    {
                        if (item.periodtype == 0)
                        {
                            PeriodTypeEntity curPriodType = total_period_type_list.Where(a => a.PeriodType == curTags.PeriodType && a.Year == 0).FirstOrDefault();
                            if (curPriodType == null)
                            {
                                if (curTags.PeriodType == "duration")
                                {
                                    sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                    sw.WriteLine($"<xbrli:period><xbrli:startDate>{effectStartDate.ToString(dateFormat)}</xbrli:startDate><xbrli:endDate>{effectEndDate.ToString(dateFormat)}</xbrli:endDate></xbrli:period>");
                                    sw.WriteLine("</xbrli:context>");
                                }
                                else
                                {
                                    sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                    sw.WriteLine("<xbrli:period><xbrli:instant>" + effectEndDate.ToString(dateFormat) + "</xbrli:instant></xbrli:period>");
                                    sw.WriteLine("</xbrli:context>");
                                }

                                return_list.Add(item);
                            }
                        }
                        else
                        {
                            if (curTags.PeriodType == "duration")
                            {
                                sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                sw.WriteLine($"<xbrli:period><xbrli:startDate>{effectStartDate.AddYears(-1).ToString(dateFormat)}</xbrli:startDate><xbrli:endDate>{effectEndDate.AddYears(-1).ToString(dateFormat)}</xbrli:endDate></xbrli:period>");
                                sw.WriteLine("</xbrli:context>");
                            }
                            else
                            {
                                sw.WriteLine($"<xbrli:context id=\"{item.ContentID}\"><xbrli:entity><xbrli:identifier scheme=\"http://www.ird.gov.hk\">{essential.tc_IRDFileNumber}</xbrli:identifier></xbrli:entity>");
                                sw.WriteLine("<xbrli:period><xbrli:instant>" + effectEndDate.AddYears(-1).ToString(dateFormat) + "</xbrli:instant></xbrli:period>");
                                sw.WriteLine("</xbrli:context>");
                            }

                            return_list.Add(item);

                        }

                    }
                }
                sw.WriteLine("</ix:resources>");
                sw.WriteLine("</ix:header></div>");
                // This is the body pass. Each exported page is parsed again in the same numeric
                // order, and sheetindex counts pages from 0 to match the sheet indexes in the
                // analysis. col elements are removed, and the first image on the page, if there is
                // one, is written above its tables with its embedded src.
                int sheetindex = 0;
                var allFileList = dir.GetFiles().OrderBy(x => Convert.ToInt16(x.Name.Replace(".html", ""))).ToList();
                foreach (var file in allFileList)
                {
                    List<RowspanEntity> rowspan_list = new List<RowspanEntity>();
                    using (Stream stream = new FileStream(file.FullName, FileMode.Open))
                    {
                        var document = new HtmlDocument();
                        document.Load(stream);
                        var imageNodeColList = document.DocumentNode.SelectNodes("//col");
                        if (imageNodeColList != null)
                        {
                            foreach (var item in imageNodeColList)
                            {
                                item.Remove();
                            }
                        }
                        var imgeNodeList = document.DocumentNode.SelectSingleNode("//img");
                        if (imgeNodeList != null)
                        {
                            sw.WriteLine("<div>");
                            sw.WriteLine("<img class=\"ix0\" alt=\"Image\" src=\"" + imgeNodeList.Attributes["src"].Value + "\" />");
                            sw.WriteLine("</div>");
                        }
                        // Only tables directly under body are copied. Each one is wrapped in a div
                        // and keeps all its original attributes.
                        var tableStyleNodeList = document.DocumentNode.SelectNodes("//body/table");
                        if (tableStyleNodeList != null)
                        {
                            foreach (var item in tableStyleNodeList)
                            {
                                var curStyle = "";
                                if (item.HasAttributes)
                                {
                                    foreach (var att in item.Attributes)
                                    {
                                        curStyle += $" {att.Name}=\"{att.Value}\"";
                                    }

                                }

                                if (string.IsNullOrEmpty(curStyle))
                                {
                                    sw.WriteLine("<div><table>");
                                }
                                else
                                {
                                    sw.WriteLine("<div><table " + curStyle + ">");
                                }
                                // rownumber is the 0-based row and is matched against rowindex in
                                // the analysis. rowCount is the 1-based position used in the
                                // XPath, because the td cells are selected again through
                                // (.//tr)[rowCount] instead of from row. Both counters must
                                // advance together at the end of each row.
                                var tabChildNodeList = item.SelectNodes(".//tr");
                                if (tabChildNodeList != null)
                                {
                                    var rownumber = 0;
                                    int rowCount = 1;
                                    foreach (var row in tabChildNodeList)
                                    {
                                        sw.WriteLine("<tr>");
                                        var tdChildNodeList = item.SelectNodes($"(.//tr)[{rowCount}]/td");
                                        if (tdChildNodeList != null)
                                        {
                                            // tdRealPostion tracks the logical column of the
                                            // current cell. It starts at -1, so the first
                                            // increment gives 0. totalPostion adds up colspans,
                                            // and once it reaches 16 the remaining cells of the
                                            // row are not written.
                                            int tdRealPostion = -1;
                                            int totalPostion = 0;
                                            foreach (var td in tdChildNodeList)
                                            {
                                                var curColSpan = 0;
                                                var curValue = "";
                                                var isSingleSpan = true;
                                                if (totalPostion >= 16)
                                                    break;
                                                var tdStyles = "";
                                                if (td.HasAttributes)
                                                {
                                                    // Only the first style attribute is kept. Border
                                                    // widths of 1 or 2 after each border side get px
                                                    // appended, so "border-top-width:1" becomes
                                                    // "border-top-width:1px". Every other attribute is
                                                    // copied unchanged.
                                                    List<string> styleNameList = new List<string>();
                                                    foreach (var att in td.Attributes)
                                                    {
                                                        var curAttValue = att.Value;
                                                        if (att.Name == "style")
                                                        {
                                                            styleNameList.Add(att.Name);
                                                            curAttValue = curAttValue.Replace("border-bottom-width:1", "border-bottom-width:1px")
                                                                .Replace("border-right-width:1", "border-right-width:1px")
                                                                .Replace("border-top-width:1", "border-top-width:1px")
                                                                .Replace("border-left-width:1", "border-left-width:1px")
                                                                .Replace("border-bottom-width:2", "border-bottom-width:2px")
                                                                .Replace("border-right-width:2", "border-right-width:2px")
                                                                .Replace("border-top-width:2", "border-top-width:2px")
                                                                .Replace("border-left-width:2", "border-left-width:2px");
                                                        }
                                                        if (att.Name == "style")
                                                        {
                                                            if (styleNameList.Count == 1)
                                                            {
                                                                tdStyles += $" {att.Name}=\"{curAttValue}\"";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            tdStyles += $" {att.Name}=\"{curAttValue}\"";
                                                        }


                                                    }


                                                }
                                                if (string.IsNullOrEmpty(tdStyles))
                                                {
                                                    sw.WriteLine("<td>");
                                                }
                                                else
                                                {
                                                    sw.WriteLine("<td " + tdStyles + ">");
                                                }
                                                var domName = "ird" + Guid.NewGuid().ToString();
                                                var tdText = td.InnerHtml;

                                                // Escaped entities are protected before all
                                                // ampersands are escaped. &lt; first becomes 饼lt;,
                                                // the blanket replacement of & with &amp; leaves it
                                                // alone, and at the end of the cell 饼 is turned back
                                                // into &, which gives &lt; again. <br> becomes the
                                                // self-closed form required by XHTML.
                                                if (tdText.Contains("&lt;") || tdText.Contains("&amp;") || tdText.Contains("&gt;"))
                                                {
                                                    tdText = tdText.Replace("&lt;", "饼lt;").Replace("&amp;", "饼amp;").Replace("&gt;", "饼gt;");
                                                    tdText = tdText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                                                }
                                                else
                                                    tdText = tdText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                                                // At the first cell of a row, the column is shifted
                                                // right by the number of recorded rowspans that
                                                // cover this row. For example, a cell with rowspan 2
                                                // on row 0 records rows 0 to 1. On row 1 the first
                                                // cell starts at -1 + 1 and then increments to
                                                // column 1. The count includes every covering span,
                                                // whatever its column.
                                                if (tdRealPostion == -1)
                                                {
                                                    var rowSpanList = rowspan_list.Where(a => rownumber >= a.StartRow && rownumber <= a.EndRow).ToList();
                                                    if (rowSpanList != null)
                                                    {
                                                        tdRealPostion = tdRealPostion + rowSpanList.Count;
                                                    }
                                                }
                                                tdRealPostion = tdRealPostion + 1;

                                                // The lookup uses the column before this cell's
                                                // colspan is applied, so a merged cell matches the
                                                // tag on its leftmost column.
                                                var curTaxonomy = allTaxonomyList.Where(a => a.sheetindex == sheetindex && a.rowindex == rownumber && a.columnindex == tdRealPostion).FirstOrDefault();

                                                if (td.HasAttributes)
                                                {
                                                    var colSpanAttribute = td.Attributes["colspan"];
                                                    var rowSpanAttribute = td.Attributes["rowspan"];
                                                    // Records a rowspan for the later rows. rowspan_list
                                                    // is created once per page, not once per table.
                                                    if (rowSpanAttribute != null)
                                                    {
                                                        RowspanEntity rs = new RowspanEntity();
                                                        var rowSpanCount = Convert.ToInt32(rowSpanAttribute.Value);
                                                        rs.StartRow = rownumber;
                                                        rs.EndRow = rownumber + rowSpanCount - 1;
                                                        rowspan_list.Add(rs);
                                                    }
                                                    // A colspan widens the cell. With colspan 3 at
                                                    // column 0, tdRealPostion moves to 2 after this
                                                    // cell, so the next cell is column 3, and
                                                    // totalPostion grows by 3.
                                                    if (colSpanAttribute != null)
                                                    {
                                                        isSingleSpan = false;
                                                        curValue = colSpanAttribute.Value;
                                                        curColSpan += Convert.ToInt32(curValue);
                                                    }


                                                }

                                                if (!string.IsNullOrEmpty(curValue))
                                                {
                                                    totalPostion += Convert.ToInt32(curValue);
                                                }
                                                else
                                                {
                                                    totalPostion += 1;
                                                }

                                                if (!isSingleSpan)
                                                {
                                                    tdRealPostion = tdRealPostion + curColSpan - 1;
                                                }

                                                // font elements in untagged content become div
                                                // elements. Tagged cells rebuild their text from
                                                // InnerText below.
                                                tdText = tdText.Replace("<font ", "<div ").Replace("</font>", "</div>");
                                                var curXBRL = tdText ?? "";
                                                // A tagged cell becomes a fact only when its element
                                                // exists in the statement taxonomy; otherwise the
                                                // cell keeps its escaped HTML content. The fact text
                                                // is taken from InnerText, escaped in the same way,
                                                // trimmed, and stripped of line breaks, so "1,234\n"
                                                // becomes "1,234".
                                                if (curTaxonomy != null)
                                                {
                                                    var taxonomyInfo = original_taxonomyList.Tags.Where(a => a.TagIdentifier == curTaxonomy.elementid).FirstOrDefault();

                                                    if (taxonomyInfo != null)
                                                    {
                                                        tdText = td.InnerText;
                                                        if (tdText.Contains("&lt;") || tdText.Contains("&amp;") || tdText.Contains("&gt;"))
                                                        {
                                                            tdText = tdText.Replace("&lt;", "饼lt;").Replace("&amp;", "饼amp;").Replace("&gt;", "饼gt;");
                                                            tdText = tdText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                                                        }
                                                        else
                                                            tdText = td.InnerText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                                                        tdText = tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim();
                                                        // Empty tagged cells, and elements listed as
                                                        // duplicates with operationType 1, are written as
                                                        // plain text. The summed value of a duplicate is
                                                        // written once in the hidden duplicateTag div
                                                        // instead.
                                                        if (string.IsNullOrEmpty(tdText))
                                                        {
                                                            curXBRL = "<p><span>" + tdText + "</span></p>";
                                                        }
                                                        else
                                                        {

                                                            var curDuplicateTag = duplicateTagList.Where(a => a.tagname == curTaxonomy.elementid && a.operationType == 1).FirstOrDefault();

                                                            if (curDuplicateTag != null)
                                                            {
                                                                curXBRL = "<p><span>" + tdText + "</span></p>";
                                                            }
                                                            else
                                                            {
                                                                // The type suffix after the colon selects the fact
                                                                // kind through dic, and a missing key throws.
                                                                // contextRef defaults to the shared context for the
                                                                // element's period type. The unit entry is looked up
                                                                // by the full type name.
                                                                var curType = taxonomyInfo.Type?.Split(":")[1];
                                                                var curInfo = dic[curType];
                                                                var tagname = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
                                                                var curPriodType = total_period_type_list.Where(a => a.PeriodType == taxonomyInfo.PeriodType).FirstOrDefault();
                                                                var curContextRefId = curPriodType.ContentID;
                                                                var curUnitType = type_list.Where(a => a.Type == taxonomyInfo.Type).FirstOrDefault();



                                                                // A cell with an axis member first uses the
                                                                // dimensional context whose original axis string,
                                                                // element and period type all match. Failing that,
                                                                // it uses the matching non-dimensional context in
                                                                // return_list. If neither matches, the shared
                                                                // period-type context is kept.
                                                                if (!string.IsNullOrEmpty(curTaxonomy.axisMember))
                                                                {
                                                                    var result = dimensionInfoList.Where(a => a.originalAxisMember == curTaxonomy.axisMember && a.elementid == curTaxonomy.elementid && a.periodtype == curTaxonomy.periodtype).FirstOrDefault();
                                                                    if (result != null)
                                                                    {
                                                                        curContextRefId = result.ContentID;
                                                                    }
                                                                    else
                                                                    {
                                                                        var result2 = return_list.Where(a => a.originalAxisMember == curTaxonomy.axisMember && a.elementid == curTaxonomy.elementid && a.periodtype == curTaxonomy.periodtype).FirstOrDefault();
                                                                        if (result2 != null)
                                                                        {
                                                                            curContextRefId = result2.ContentID;
                                                                        }
                                                                    }

                                                                }

                                                                // Date cells are marked with the day-month-year
                                                                // transformation and keep the cell text as shown.
                                                                if (taxonomyInfo.Type == "xbrli:dateItemType")
                                                                {
                                                                    try
                                                                    {
                                                                        curXBRL = $"<span style='float:right;'><ix:nonNumeric contextRef=\"{curContextRefId}\"  name=\"{tagname}\" id=\"{domName}\" format=\"ixt:date-day-month-year\">{tdText}</ix:nonNumeric></span>";
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                    }


                                                                }
                                                                else if (taxonomyInfo.Type == "num:percentItemType")
                                                                {
                                                                    // Percent cells with a % sign are tagged at scale
                                                                    // -2, so "12.5%" is tagged as 12.5 with scale -2. A
                                                                    // minus sign gives sign="-" with the minus shown
                                                                    // outside the fact, and "(12.5%)" gives sign="-"
                                                                    // inside parentheses. Without a % sign the number is
                                                                    // tagged at scale 0 with the same sign handling.
                                                                    var replaceStr = tdText.Trim();
                                                                    tdText = tdText.Replace(" ", "").Replace("\r", "");
                                                                    replaceStr = replaceStr.Replace(" ", "");
                                                                    if (replaceStr.Contains("%"))
                                                                    {
                                                                        var curTd = tdText.Replace("%", "").Trim();
                                                                        if (replaceStr.Contains("-"))
                                                                        {
                                                                            curXBRL = $"<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='-2' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Replace("%", "").Replace("-", "").Trim()}</ix:nonFraction>%</span>";
                                                                        }
                                                                        else if (curTd.Contains("(") && curTd.Contains(")"))
                                                                        {

                                                                            curTd = curTd.Replace("(", "").Replace(")", "").Trim();
                                                                            curXBRL = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='-2' decimals='INF' format=\"ixt:num-dot-decimal\">{curTd}</ix:nonFraction>%)</span>";
                                                                        }
                                                                        else

                                                                            curXBRL = $"<span><ix:nonFraction contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='-2' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Replace("%", "").Trim()}</ix:nonFraction>%</span>";
                                                                    }
                                                                    else
                                                                    {
                                                                        try
                                                                        {
                                                                            if (replaceStr.Contains("-"))
                                                                            {
                                                                                replaceStr = replaceStr.Replace("-", "");
                                                                                curXBRL = $"<span>-<ix:nonFraction sign=\"-\" contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='0' decimals='INF' format=\"ixt:num-dot-decimal\">{replaceStr}</ix:nonFraction></span>";
                                                                            }
                                                                            else if (replaceStr.Contains("(") && replaceStr.Contains(")"))
                                                                            {
                                                                                replaceStr = replaceStr.Replace("(", "").Replace(")", "").Trim();
                                                                                curXBRL = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='0' decimals='INF' format=\"ixt:num-dot-decimal\">{replaceStr}</ix:nonFraction>)</span>";
                                                                            }
                                                                            else
                                                                            {
                                                                                curXBRL = $"<span><ix:nonFraction contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='0' decimals='INF' format=\"ixt:num-dot-decimal\">{replaceStr}</ix:nonFraction></span>";
                                                                            }
                                                                        }
                                                                        catch (Exception)
                                                                        {
                                                                        }

                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Text facts are mapped through GetEnumValue.
                                                                    // Booleans use the fixed-true or fixed-false
                                                                    // transformation, choosing true when the mapped
                                                                    // value is "Yes" or "是". Duration types are written
                                                                    // as plain text with no fact, since duration facts
                                                                    // are written in the hidden header. Other text types
                                                                    // merge the cell's child HTML through
                                                                    // getMergeContentXBRL.
                                                                    if (curInfo == "nonNumeric")
                                                                    {
                                                                        var enumValue = CommonUtil.GetEnumValue(curType, tdText.Trim());
                                                                        if (curType == "booleanItemType")
                                                                        {
                                                                            var tempStr = "";
                                                                            if (enumValue == "Yes" || enumValue == "是")
                                                                            {
                                                                                tempStr = "true";
                                                                            }
                                                                            else
                                                                            {
                                                                                tempStr = "false";
                                                                            }

                                                                            curXBRL = $"<span><ix:nonNumeric contextRef=\"{curContextRefId}\" name=\"{tagname}\" format=\"ixt:fixed-{tempStr}\" id=\"{domName}\">{enumValue}</ix:nonNumeric></span>";

                                                                        }
                                                                        else if (curType == "durationItemType")
                                                                        {
                                                                            curXBRL = enumValue ?? "";
                                                                        }
                                                                        else
                                                                        {
                                                                            enumValue = getMergeContentXBRL(td.ChildNodes);
                                                                            curXBRL = $"<span><ix:nonNumeric contextRef=\"{curContextRefId}\" name=\"{tagname}\" id=\"{domName}\">{enumValue}</ix:nonNumeric></span>";
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Numeric cells have all spaces and line breaks
                                                                        // removed. A lone "-" becomes a fixed-zero fact, and
                                                                        // text with both parentheses becomes a negative fact
                                                                        // shown in parentheses. Any other text containing
                                                                        // "-" is also tagged negative and shown in
                                                                        // parentheses with the minus removed, so "-1,234"
                                                                        // appears as "(1,234)". Every numeric fact carries
                                                                        // the template scale and decimals INF.
                                                                        tdText = tdText.Replace(" ", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                                                                        if (tdText.Contains("-") && tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                                                                        {
                                                                            curXBRL = $"<span style='float:right;'><ix:nonFraction contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='{scale}' decimals='INF' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>";
                                                                        }
                                                                        else if (tdText.Contains("(") && tdText.Contains(")"))
                                                                        {
                                                                            var replaceStr = tdText.Replace("(", "").Replace(")", "").Trim();
                                                                            curXBRL = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{replaceStr}</ix:nonFraction>)</span>";
                                                                        }
                                                                        else if (tdText.Contains("-"))
                                                                        {
                                                                            try
                                                                            {
                                                                                var replaceStr = tdText.Trim().Replace("-", "").Trim();
                                                                                curXBRL = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{replaceStr}</ix:nonFraction>)</span>";
                                                                            }
                                                                            catch (Exception)
                                                                            {
                                                                            }


                                                                        }
                                                                        else
                                                                        {
                                                                            curXBRL = $"<span><ix:nonFraction contextRef=\"{curContextRefId}\" unitRef=\"{curUnitType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";
                                                                        }
                                                                    }

                                                                }

                                                            }
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // An untagged cell that contains a div is rebuilt as
                                                    // a single div with the same attributes, joining the
                                                    // escaped text of its children with spaces. Other
                                                    // untagged cells keep their escaped HTML.
                                                    if (td.HasChildNodes)
                                                    {
                                                        var divStyleNode = td.ChildNodes["div"];
                                                        if (divStyleNode != null)
                                                        {
                                                            var divStyle = "";
                                                            var divStyleContent = "";
                                                            foreach (var att in divStyleNode.Attributes)
                                                            {
                                                                divStyle += $" {att.Name}=\"{att.Value}\"";
                                                            }
                                                            if (divStyleNode.HasChildNodes)
                                                            {
                                                                foreach (var son_table in divStyleNode.ChildNodes)
                                                                {
                                                                    divStyleContent = divStyleContent + " " + son_table.InnerText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                                                                }

                                                            }
                                                            else
                                                                divStyleContent = divStyleNode.InnerText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                                                            curXBRL = $"<div {divStyle}>{divStyleContent}</div>";
                                                        }


                                                    }
                                                }
                                                // Restores the protected entities and removes the 罐
                                                // marker that the Excel pass added to text-format
                                                // cells.
                                                curXBRL = curXBRL.Replace("饼", "&");
                                                curXBRL = curXBRL.Replace("罐", "");
                                                sw.WriteLine(curXBRL ?? "");
                                                sw.WriteLine("</td>");

                                            }
                                        }

                                        sw.WriteLine("</tr>");
                                        rowCount++;
                                        rownumber++;
                                    }
                                }
                                sw.WriteLine("</table></div>");
                            }
                        }
                    }
                    sheetindex++;
                }
                // Builds the template metadata for the filetype div. filetype is 1 when tType is
                // "T" and 2 otherwise. templateID fills both name and templateId, rounding is
                // fixed at 0, and language at zh.
                var lastModify = DateTime.Now;
                RolloverBasicInfo template = new RolloverBasicInfo();
                template.filetype = tType == "T" ? 1 : 2;
                template.year = year;
                template.lastModifyDate = lastModify;
                template.packageName = packageName;
                template.name = templateID;
                template.scale = scale;
                template.rounding = 0;
                template.templateId = templateID;
                template.language = "zh";
                template.irdnumber = essential.tc_IRDFileNumber;
                template.fsTaxonomyType = curTemp?.taxonomy;
                var resultList = JsonConvert.SerializeObject(template);
                var templateDataList = JsonConvert.SerializeObject(total_excel_values);

                // Each duplicate tag with operationType 1 is written once, holding the sum of all
                // its non-zero values, so cell values "100" and "250" give a single fact of 350.
                // Each cellvalue must convert to decimal. The fact uses the shared period-type
                // context, and a tag absent from the statement taxonomy is skipped.
                sw.WriteLine("<div id='duplicateTag' class='duplicateTag' style='display:none'>");
                foreach (var item in duplicateTagList)
                {
                    if (item.operationType == 1)
                    {
                        var tempDuplicateList = allTaxonomyValue_list.Where(a => a.elementid == item.tagname).ToList();
                        decimal total_sum;
                        total_sum = 0;
                        foreach (var item2 in tempDuplicateList)
                        {
                            total_sum = total_sum + Convert.ToDecimal(item2.cellvalue);
                        }
                        var curTag = original_taxonomyList.Tags.Where(a => a.TagIdentifier == item.tagname).FirstOrDefault();
                        if (curTag != null)
                        {
                            var curInfoType = curTag.Type?.Split(":")[1];
                            var curType = dic[curInfoType];
                            var curPriodType = total_period_type_list.Where(a => a.PeriodType == curTag.PeriodType).FirstOrDefault();
                            var curDynamicType = type_list.Where(a => a.Type == curTag.Type).FirstOrDefault();
                            var curXBRL = GetXBRLStr(curTag, curPriodType, curDynamicType, total_sum.ToString(), curType, scale);
                            sw.WriteLine("<div>" + curXBRL + "</div>");
                        }
                    }

                }
                sw.WriteLine("</div>");

                // Writes every mandatory field found in the statement taxonomy as a hidden fact
                // with the value "0", through GetXBRLStr. For numeric types this value goes
                // through the plain-number branch.
                sw.WriteLine("<div id='defaultZeroSet' class='defaultZeroSet' style='display:none'>");
                foreach (var item in mandatoryfield)
                {
                    var curTag = original_taxonomyList.Tags.Where(a => a.TagIdentifier == item).FirstOrDefault();
                    if (curTag != null)
                    {
                        var curInfoType = curTag.Type?.Split(":")[1];
                        var curType = dic[curInfoType];
                        var curPriodType = total_period_type_list.Where(a => a.PeriodType == curTag.PeriodType).FirstOrDefault();
                        var curDynamicType = type_list.Where(a => a.Type == curTag.Type).FirstOrDefault();
                        var curZero = GetXBRLStr(curTag, curPriodType, curDynamicType, "0", curType, scale);
                        sw.WriteLine("<div>" + curZero + "</div>");
                    }

                }
                sw.WriteLine("</div>");

                // The following hidden divs carry state as JSON passed through EncryptByAES: the
                // template metadata, the raw basic-info text, the filtered property, plant and
                // equipment values, the closing values and the rollover pairs.
                var rolloverData = JsonConvert.SerializeObject(total_filter_dimension_value_entities);
                sw.WriteLine("<div id='filetype' class='filetype' style='display:none'>" + CalleniaSecurity.EncryptByAES(resultList) + "</div>");
                sw.WriteLine("<div id='basicinfo' class='basicinfo' style='display:none'>" + CalleniaSecurity.EncryptByAES(basicStr) + "</div>");
                sw.WriteLine("<div id='newRollover' class='newRollover' style='display:none'>" + CalleniaSecurity.EncryptByAES(rolloverData) + "</div>");
                sw.WriteLine("<div id='templateData' class='templateData' style='display:none'>" + CalleniaSecurity.EncryptByAES(templateDataList) + "</div>");

                //FS rollover
                var rollOverFSData = JsonConvert.SerializeObject(total_excel_rollOver);
                sw.WriteLine("<div id='templateDataInfo_fs' class='templateDataInfo_fs' style='display:none'>" + CalleniaSecurity.EncryptByAES(rollOverFSData) + "</div>");


                var mannual_tag_str = JsonConvert.SerializeObject(all_curret_exis_tags);
                var mannual_tag_tempate_str = JsonConvert.SerializeObject(manual_tag_list);
                // manualTagList carries the manual tag text exactly as read from disk, not the
                // list filtered by fileId. manualTagAnalysisList carries the analysis entries
                // built from the filtered tags. insertRows_list is not filled in this method, so
                // it serializes as an empty array.
                sw.WriteLine("<div id='manualTagList' class='manualTagList' style='display:none'>" + CalleniaSecurity.EncryptByAES(manualTagStr) + "</div>");
                sw.WriteLine("<div id='manualTagAnalysisList' class='manualTagAnalysisList' style='display:none'>" + CalleniaSecurity.EncryptByAES(mannual_tag_tempate_str) + "</div>");
                var insertRowStr = JsonConvert.SerializeObject(insertRows_list);
                sw.WriteLine("<div id='insertRows' class='insertRows' style='display:none'>" + CalleniaSecurity.EncryptByAES(insertRowStr) + "</div>");

                sw.WriteLine("</body>");
                sw.WriteLine("</html>");
                // Flushing pushes the buffered text into the file stream before the using block
                // disposes it.
                sw.Flush();
            }
            // Deletes every file in the htmls folder once the package is written; the folder
            // itself stays. If an earlier step throws, the files remain in place.
            foreach (var file in dir.GetFiles())
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Strips the three taxonomy prefixes from an axis or member id, and returns an empty
        /// string for null or empty input. For example, "hkfrs-smes_GrossCarryingAmountMember"
        /// becomes "GrossCarryingAmountMember".
        /// </summary>
        private static string GetDimensionInfo(string axisMember)
        {
            if (string.IsNullOrEmpty(axisMember))
                return "";
            return axisMember.Replace("hkfrs-full_", "").Replace("hkfrs-smes_", "").Replace("hkfrs_pe_", "");
        }

        /// <summary>
        /// Concatenates the inner HTML of each child node, using the same entity protection and
        /// ampersand escaping as the cell pass. It removes line breaks and turns font elements into
        /// span elements. The 饼 placeholders are left for the caller to restore.
        /// </summary>
        private static string getMergeContentXBRL(HtmlNodeCollection list)
        {
            var xbrlStr = "";
            foreach (var curNode in list)
            {
                string tdText = curNode.InnerHtml.Trim();
                if (tdText.Contains("&lt;") || tdText.Contains("&amp;") || tdText.Contains("&gt;"))
                {
                    tdText = tdText.Replace("&lt;", "饼lt;").Replace("&amp;", "饼amp;").Replace("&gt;", "饼gt;");
                    tdText = tdText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                }
                else
                    tdText = tdText.Replace("&nbsp;", " ").Replace("<br>", "<br />").Replace("&", "&amp;");
                tdText = tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim();
                xbrlStr = xbrlStr + tdText;
            }
            xbrlStr = xbrlStr.Replace("<font", "<span").Replace("</font>", "</span>");

            return xbrlStr;
        }

        /// <summary>
        /// Returns true when the member at index 1 is listed under the default-axis definition
        /// label, and the axis at index 0 is listed under the same label with an Id equal to that
        /// member's ParentId. Pairs that return true are left out of dimensional contexts.
        /// axisMemberInfo must have at least two entries.
        /// </summary>
        private static bool CheckIsDefaultMemberAxis(string[] axisMemberInfo, TaxonomyEntity taxonomyList)
        {
            var defaultMember = taxonomyList.Definition.Where(a => a.Definition == "[990000] Axis - 預設" && a.TagIdentifier == axisMemberInfo[1]).FirstOrDefault();
            if (defaultMember != null)
            {
                var curAxixItem = taxonomyList.Definition.Where(a => a.Definition == "[990000] Axis - 預設" && a.TagIdentifier == axisMemberInfo[0] && a.Id == defaultMember.ParentId).FirstOrDefault();
                if (curAxixItem != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renders one hidden fact for the duplicate and zero sections. It returns an empty string
        /// when the tag, the period entry or the unit entry is missing, and the caller then writes
        /// an empty div.
        /// </summary>
        private  static string GetXBRLStr(TagEntity taxonomyInfo, PeriodTypeEntity curPriodType, TypeEntity curType, string tdText, string info, int scale)
        {
            var xbrlStr = "";
            if (taxonomyInfo == null || curPriodType == null || curType == null)
            {
                return xbrlStr;
            }
            string domName = "ird" + Guid.NewGuid().ToString();
            var curTypeName = taxonomyInfo.Type?.Split(":")[1];
            var tagname = taxonomyInfo.Prefix + ":" + taxonomyInfo.Name;
            if (taxonomyInfo.Type == "xbrli:dateItemType")
            {
                try
                {
                    var dateString = tdText;
                    // A value containing "T" is treated as a date-time string and reformatted to
                    // dd/MM/yyyy. If it fails to parse, the result stays an empty string.
                    if (dateString.Contains("T"))
                    {
                        dateString = Convert.ToDateTime(dateString).ToString("dd/MM/yyyy");
                    }
                    xbrlStr = $"<span style='float:right;'><ix:nonNumeric contextRef=\"{curPriodType.ContentID}\"  name=\"{tagname}\" id=\"{domName}\" format=\"ixt:date-day-month-year\">{dateString}</ix:nonNumeric></span>";
                }
                catch (Exception)
                {
                }


            }
            else
            {
                // Text values are mapped through GetEnumValue using the type suffix. The numeric
                // branches follow the same rules as the cell pass: a lone "-" becomes fixed-zero,
                // parentheses or a minus sign give a negative fact shown in parentheses, and any
                // other text is tagged as its trimmed value.
                if (info == "nonNumeric")
                {
                    var enumValue = CommonUtil.GetEnumValue(curTypeName, tdText.Trim());
                    xbrlStr = $"<span><ix:nonNumeric contextRef=\"{curPriodType.ContentID}\" name=\"{tagname}\" id=\"{domName}\">{enumValue}</ix:nonNumeric></span>";
                }
                else if (tdText.Contains("-") && tdText.Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Trim() == "-")
                {
                    xbrlStr = $"<span style='float:right;'><ix:nonFraction contextRef=\"{curPriodType.ContentID}\" unitRef=\"{curType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='{scale}' decimals='INF' format=\"ixt:fixed-zero\">-</ix:nonFraction></span>";
                }
                else if (tdText.Contains("(") && tdText.Contains(")"))
                {
                    var replaceStr = tdText.Replace("(", "").Replace(")", "").Trim();
                    xbrlStr = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodType.ContentID}\" unitRef=\"{curType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{replaceStr}</ix:nonFraction>)</span>";
                }
                else if (tdText.Contains("-"))
                {
                    try
                    {
                        var replaceStr = tdText.Trim().Replace("-", "").Trim();

                        xbrlStr = $"<span>(<ix:nonFraction sign=\"-\" contextRef=\"{curPriodType.ContentID}\" unitRef=\"{curType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{replaceStr}</ix:nonFraction>)</span>";
                    }
                    catch (Exception)
                    {
                    }


                }
                else
                {

                    xbrlStr = $"<span><ix:nonFraction contextRef=\"{curPriodType.ContentID}\" unitRef=\"{curType.ContentID}\" name=\"{tagname}\" id=\"{domName}\" scale='{scale}' decimals='INF' format=\"ixt:num-dot-decimal\">{tdText.Trim()}</ix:nonFraction></span>";

                }

            }


            return xbrlStr;
        }
    }
}
