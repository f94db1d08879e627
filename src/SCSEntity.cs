/*
 * Fills a workbook-backed entity by reading configured sheet ranges, turning each named range
 * configuration into typed entity lists through the inherited cache lookups. ReadSheetInfo loads
 * the range configurations first, then reads titles, parameters, limitations and formulas. It then
 * appends property-derived formulas after the plain ones, collects the CAD command data, and links
 * each table's parts, drawings and attached configurable ranges by row range. The single-item CAD
 * properties expose the first entry of their lists. Serialize and Deserialize hand the whole
 * object to a helper so a read result can be stored and reloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntity.SCS;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;
using Jalnovik.EDS.ExcelAddIn.Commons;

namespace Jalnovik.EDS.ExcelAddIn.Business.SCS
{
    /// <summary>
    /// 项目
    /// </summary>
    [Serializable]
    public class SCSEntity : FileEntity, ICADEntity
    {
        /// <summary>
        /// First entity read from the "Title" range, or null when that range yields nothing.
        /// </summary>
        public TitleCAEntity Title { set; get; }

        /// <summary>
        /// Despite its name, this holds a whole TitleCAEntity: the first one read from the
        /// "TitleCA" range.
        /// </summary>
        public TitleCAEntity TitleId { set; get; }

        /// <summary>
        /// 输入参数信息
        /// </summary>
        public List<InputParameterEntity> InputParameters { set; get; }

        /// <summary>
        /// Set only when an "InputMainBranch" range is configured; otherwise it keeps whatever
        /// value it already had, which is null on a new object.
        /// </summary>
        public List<InputParameterEntity> InputParametersMainBranch { set; get; }

        /// <summary>
        /// Set only when an "InputBranch" range is configured; otherwise it keeps its earlier
        /// value.
        /// </summary>
        public List<InputParameterEntity> InputParametersBranch { set; get; }

        /// <summary>
        /// 内部参数列表
        /// </summary>
        public List<InternalParameterEntity> InternalParameters { set; get; }
        /// <summary>
        /// Not assigned by ReadSheetInfo, so it stays as set elsewhere.
        /// </summary>
        public List<InternalParameterEntity> InternalParametersMainBranch { set; get; }
        /// <summary>
        /// Never left null by ReadSheetInfo: it becomes an empty list when no "InternalBranch"
        /// range exists.
        /// </summary>
        public List<InternalParameterEntity> InternalParametersBranch { set; get; }

        /// <summary>
        /// 限制条件
        /// </summary>
        public List<LimitationEntity> LimitationList { set; get; }

        /// <summary>
        /// 计算公式
        /// </summary>
        public List<FormulaEntity> FormulaList { get; set; }

        /// <summary>
        /// ReadSheetInfo appends to this list rather than replacing it, so entries from an earlier
        /// call are kept and reused.
        /// </summary>
        public List<PropTitleRangeEntity> PropTitleRangeEntities { set; get; }

        /// <summary>
        /// Top-level tables read from the "Table" range; ReadSheetInfo fills each table's part and
        /// drawing links in place.
        /// </summary>
        public List<TableEntityBase> TableEntityList { set; get; }

        public List<CaluclationODSEntity> DocumentTableEntityList { set; get; }

        /// <summary>
        /// 2015-06-18 通过配置的Range范围读取Sheet中对应的数据
        /// </summary>
        public void ReadSheetInfo()
        {
            // ReadSheetInfo snapshots the shared range configuration values into ConfigList before
            // any lookup, and the attach-range filters further down read this list directly.
            this.ConfigList = FileData.Instance.RangeConfigInfoCollections.Select(o => o.Value).ToList();
            //常规数据
            var configList = GetRangeConfigByFindName("Title");
            // FirstOrDefault keeps only the first title row and gives null when the range produced
            // no rows.
            Title = GetEntityListFromCache<TitleCAEntity>(configList).FirstOrDefault();

            configList = GetRangeConfigByFindName("TitleCA");
            TitleId = GetEntityListFromCache<TitleCAEntity>(configList).FirstOrDefault();

            configList = GetRangeConfigByFindName("Input");
            // The plain "Input" range is read unconditionally and may be extended below by every
            // "PropInput" range.
            InputParameters = GetEntityListFromCache<InputParameterEntity>(configList);

            configList = GetRangeConfigByFindName("InputBranch");
            if (configList != null)
            {
                InputParametersBranch = GetEntityListFromCache<InputParameterEntity>(configList);
            }

            configList = GetRangeConfigByFindName("InputMainBranch");
            if(configList != null)
            {
                InputParametersMainBranch = GetEntityListFromCache<InputParameterEntity>(configList);
            }
            

            configList = GetRangeConfigByFindName("Internal");
            InternalParameters = GetEntityListFromCache<InternalParameterEntity>(configList);

            // Each "PropInternal" range is appended after the plain internal parameters; a null
            // result counts as an empty list, and the target list is created on first need.
            var configLists = GetRangeConfigListByFindName("PropInternal");
            if (configLists != null)
            {
                foreach (var item in configLists)
                {
                    if (InternalParameters == null)
                    {
                        InternalParameters = new List<InternalParameterEntity>();
                    }
                    InternalParameters.AddRange(GetEntityListFromCache<InternalParameterEntity>(item) ?? new List<InternalParameterEntity>());
                }
            }

            configLists = GetRangeConfigListByFindName("PropInput");
            if (configLists != null)
            {
                foreach (var item in configLists)
                {
                    // Null range entries are skipped here, unlike the "PropInternal" loop above,
                    // which passes every entry through.
                    if (item != null)
                    {
                        if (InputParameters == null)
                        {
                            InputParameters = new List<InputParameterEntity>();
                        }
                        InputParameters.AddRange(GetEntityListFromCache<InputParameterEntity>(item) ?? new List<InputParameterEntity>());
                    }
                }
            }

            configList = GetRangeConfigByFindName("InternalBranch");
            // A missing "InternalBranch" range gives an empty list rather than null.
            if (configList == null)
            {
                InternalParametersBranch = new List<InternalParameterEntity>();
            }
            else
            {
                InternalParametersBranch = GetEntityListFromCache<InternalParameterEntity>(configList);
            }
            
            configList = GetRangeConfigByFindName("Limitation");
            LimitationList = GetEntityListFromCache<LimitationEntity>(configList);

            configList = GetRangeConfigByFindName("Formula");
            FormulaList = GetEntityListFromCache<FormulaEntity>(configList);

            configLists = GetRangeConfigListByFindName("PropFormula");
            // Property formulas collect in a separate list so they can be sorted together and
            // placed after the plain formulas.
            List<FormulaEntity> propList = new List<FormulaEntity>();
            if (configLists != null)
            {
                foreach (var item in configLists)
                {
                    if (FormulaList == null)
                    {
                        FormulaList = new List<FormulaEntity>();
                    }
                    var list = GetEntityListFromCache<FormulaEntity>(item);
                    if (list != null)
                    {
                        // Rows are sorted within each range, marked as property formulas, then
                        // merged; the global sort below is stable, so equal row indexes keep their
                        // per-range order.
                        list = list.OrderBy(o => o.RowIndex).ToList();
                        list.ForEach(o => o.IsPropFormula = true);
                        propList.AddRange(list);
                    }
                }
            }

            // Example: one range gives rows 12 and 5, another gives row 8. Sorting each range
            // gives [5, 12] and [8], and this global sort gives [5, 8, 12].
            propList = propList.OrderBy(o => o.RowIndex).ToList();
            
            FormulaList.AddRange(propList);

            configLists = GetRangeConfigListByFindName("PropTitle");
            if (PropTitleRangeEntities == null)
            {
                PropTitleRangeEntities = new List<PropTitleRangeEntity>();
            }
            if (configLists != null)
            {
                foreach (var item in configLists)
                {
                    PropTitleRangeEntities.AddRange(GetEntityListFromCache<PropTitleRangeEntity>(item) ?? new List<PropTitleRangeEntity>());
                }
            }
            // Each property title with an internal parameter link becomes a synthetic formula.
            // Because these are added after the sorted property formulas, they stay in list order
            // and are not sorted by row.
            foreach (var item in PropTitleRangeEntities)
            {
                if (!string.IsNullOrEmpty(item.PropInternalPara))
                {
                    var f = new FormulaEntity();
                    // For PropId 7, this builds the property name "PartPropAssignDic(7)" and sets
                    // Data["ID"] to "7"; the string concatenation also turns a null PropId into an
                    // empty string.
                    f.PropertyName = "PartPropAssignDic(" + item.PropId + ")";
                    f.FormulaDetailLinkupValue = item.PropInternalPara;
                    f.Data["ID"] = item.PropId + "";
                    // The synthetic formula takes the title's row range as its position, and the
                    // linked internal parameter becomes its linkup value.
                    f.RowRange = item.RowRange;
                    f.IsPropFormula = true;
                    this.FormulaList.Add(f);
                }
            }
            configList = GetRangeConfigByFindName("CalculationODS");
            DocumentTableEntityList = GetEntityListFromCache<CaluclationODSEntity>(configList);

            var tableConfiglist = GetRangeConfigByFindName("Table");
            TableEntityList = GetEntityListFromCache<TableEntityBase>(tableConfiglist);

            // The part and drawing configs are not read whole; they are queried below per table,
            // sub-table and part row range.
            var partInfoConfiglist = GetRangeConfigByFindName("PartInfo");
            var drawingInfoConfiglist = GetRangeConfigByFindName("Drawing");


            //CAD插件抽取外文数据新增：根据配置的sheetname读取数据
            var cadPropertyConfig = GetRangeConfigByFindName("CADProperty");
            if (cadPropertyConfig != null)
            {
                // The non-generic read must return elements that are each an IList of
                // CADCommandInfo items; ToList enumerates at once, so any other element type
                // throws InvalidCastException here.
                this.CADPropertyInfos = GetEntityListFromCache(cadPropertyConfig).Cast<IList>().SelectMany(o => o.Cast<CADCommandInfo>()).ToList();
            }

            var cadChildStatusConfig = GetRangeConfigByFindName("CADChildStatus");
            if (cadChildStatusConfig != null)
            {
                this.CADChildStatusInfos = GetEntityListFromCache(cadChildStatusConfig).Cast<IList>().SelectMany(o => o.Cast<CADCommandInfo>()).ToList();
            }

            var cadDimensionsConfig = GetRangeConfigByFindName("CADDimensions");
            if (cadDimensionsConfig != null)
            {
                this.CADDimensionsInfos = GetEntityListFromCache(cadDimensionsConfig).Cast<IList>().SelectMany(o => o.Cast<CADCommandInfo>()).ToList();
            }

            var cadFeatureConfig = GetRangeConfigByFindName("CADFeature");
            if (cadFeatureConfig != null)
            {
                this.CADFeatureInfos = GetEntityListFromCache(cadFeatureConfig).Cast<IList>().SelectMany(o => o.Cast<CADCommandInfo>()).ToList();
            }

            var cadTitleConfig = GetRangeConfigByFindName("CADTitleInfo");
            if (cadTitleConfig != null)
            {
                // CAD title data comes back already typed, so it needs no flattening, unlike the
                // command lists above.
                this.CADTitleInfos = GetEntityListFromCache<CADTitleInfo>(cadTitleConfig);
            }

            // Attach ranges are configs tied to the part-info range with IsFix equal to 0; they
            // add extra per-part values keyed by config name.
            var configPartInfoAttachLists = this.ConfigList.Where(p => { return p.RangeFullInfo.AssociateRange == "PartInfo" && p.RangeFullInfo.IsFix == 0; }).ToList();
            // Works the same way as the part filter above, but for configs tied to the drawing
            // range, so their values attach to each drawing.
            var configDrawingAttachLists = this.ConfigList.Where(p => { return p.RangeFullInfo.AssociateRange == "Drawing" && p.RangeFullInfo.IsFix == 0; }).ToList();

            //处理子部件的关联配置表值
            foreach (var table in this.TableEntityList)
            {
                // Tables whose trimmed, upper-cased type equals the reader's delete marker are
                // skipped entirely, so their parts are never loaded.
                if (!string.IsNullOrWhiteSpace(table.TableType) && table.TableType.ToUpper().Trim() == SCSTableReader._DeleteId) continue;
                //子表
                if (table.SubEntityList == null || !table.SubEntityList.Any())
                {
                    //设置部件关联的值
                    table.PartInfoList = GetEntityListFromCache<PartInfoBase>(partInfoConfiglist, table.RowRange);
                    // Parts are limited to the table's row range, and each part's drawings to that
                    // part's row range, which nests the data as table, then part, then drawing.
                    foreach (var part in table.PartInfoList)
                    {
                        part.PartDrawingList = GetEntityListFromCache<DrawingInfoBase>(drawingInfoConfiglist, part.RowRange);

                        #region 处理表头附加配置
                        if (configPartInfoAttachLists != null && configPartInfoAttachLists.Count > 0)
                        {
                            foreach (var config in configPartInfoAttachLists)
                            {
                                //检查附加表是否为设置表，设置表则追加前缀组合表名作为Name
                                CheckAttachRangeConfig(config, partInfoConfiglist);
                                // Only the first configurable entity inside the part's row range
                                // is used, and CheckAttachRangeConfig runs first because it may
                                // change the config name used as the key.
                                var configable = GetEntityListFromCache<ConfigableEntity>(config, part.RowRange).FirstOrDefault();
                                if (configable != null)
                                {
                                    // When two attach configs share a name, the first one stored
                                    // wins and later values are dropped instead of throwing on a
                                    // duplicate key.
                                    if (!part.DataConfigableRang.Keys.Contains(config.RangeFullInfo.Name))
                                    {
                                        part.DataConfigableRang.Add(config.RangeFullInfo.Name, configable);
                                    }
                                }
                            }
                        }
                        #endregion

                        #region 处理零件号关联的附加序号表
                        foreach (var drawing in part.PartDrawingList)
                        {
                            if (configDrawingAttachLists != null && configDrawingAttachLists.Count > 0)
                            {
                                foreach (var config in configDrawingAttachLists)
                                {
                                    CheckAttachRangeConfig(config, drawingInfoConfiglist);
                                    // Works the same way as the part attach step, but looked up
                                    // within each drawing's own row range.
                                    var configable = GetEntityListFromCache<ConfigableEntity>(config, drawing.RowRange).FirstOrDefault();
                                    if (configable != null)
                                    {
                                        if (!drawing.DataConfigableRang.Keys.Contains(config.RangeFullInfo.Name))
                                        {
                                            drawing.DataConfigableRang.Add(config.RangeFullInfo.Name, configable);
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    // A table with no sub-tables is finished here; tables with sub-tables take
                    // their parts only from each sub-table below.
                    continue;
                }
                foreach (var subTable in table.SubEntityList)
                {
                    //设置子表部件关联的值
                    subTable.PartInfoList = GetEntityListFromCache<PartInfoBase>(partInfoConfiglist, subTable.RowRange);
                    //子表同样获取主表的关联数据。此过程不做关联配置表判断是否存在
                    if (!subTable.Data.ContainsKey("ID"))
                    {
                        // A sub-table inherits its parent's ID only when it has none of its own,
                        // and it inherits Remark only when the parent actually has one.
                        subTable.Data.Add("ID", table.Data["ID"]);
                    }
                    if (!subTable.Data.ContainsKey("Remark") && table.Data.ContainsKey("Remark"))
                    {
                        subTable.Data.Add("Remark", table.Data["Remark"]);
                    }

                    foreach (var part in subTable.PartInfoList)
                    {
                        // From here, sub-table parts go through the same drawing and attach-config
                        // linking as parts of a table without sub-tables.
                        part.PartDrawingList = GetEntityListFromCache<DrawingInfoBase>(drawingInfoConfiglist, part.RowRange);

                        #region 处理表头附加配置
                        if (configPartInfoAttachLists != null && configPartInfoAttachLists.Count > 0)
                        {
                            foreach (var config in configPartInfoAttachLists)
                            {
                                //检查附加表是否为设置表，设置表则追加前缀组合表名作为Name
                                CheckAttachRangeConfig(config, partInfoConfiglist);
                                var configable = GetEntityListFromCache<ConfigableEntity>(config, part.RowRange).FirstOrDefault();
                                if (configable != null)
                                {
                                    if (!part.DataConfigableRang.Keys.Contains(config.RangeFullInfo.Name))
                                    {
                                        part.DataConfigableRang.Add(config.RangeFullInfo.Name, configable);
                                    }
                                }
                            }
                        }
                        #endregion

                        #region 处理零件号关联的附加序号表
                        foreach (var drawing in part.PartDrawingList)
                        {
                            if (configDrawingAttachLists != null && configDrawingAttachLists.Count > 0)
                            {
                                foreach (var config in configDrawingAttachLists)
                                {
                                    CheckAttachRangeConfig(config, drawingInfoConfiglist);
                                    var configable = GetEntityListFromCache<ConfigableEntity>(config, drawing.RowRange).FirstOrDefault();
                                    if (configable != null)
                                    {
                                        if (!drawing.DataConfigableRang.Keys.Contains(config.RangeFullInfo.Name))
                                        {
                                            drawing.DataConfigableRang.Add(config.RangeFullInfo.Name, configable);
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                }
            }

            // Like "InternalBranch", a missing "XYTable" range gives an empty list rather than
            // null.
            var tableXYConfiglist = GetRangeConfigByFindName("XYTable");
            if (tableXYConfiglist != null)
            {
                XyTableEntities = GetEntityListFromCache<XYTableEntity>(tableXYConfiglist);
            }
            else
            {
                this.XyTableEntities = new List<XYTableEntity>();
            }
        }

        /// <summary>
        /// Not assigned anywhere in this class.
        /// </summary>
        public IDictionary<string, List<TableEntityBase>> TableEntitys { set; get; }

        public IList<CADTitleInfo> CADTitleInfos { set; get; }

        public IList<CADCommandInfo> CADPropertyInfos { set; get; }

        public IList<CADCommandInfo> CADFeatureInfos { set; get; }

        public IList<CADCommandInfo> CADDimensionsInfos { set; get; }

        public IList<CADCommandInfo> CADChildStatusInfos { set; get; }


        public CADTitleInfo CADTitleInfo
        {
            get
            {
                // This and the other single-item getters below return null both when the list was
                // never read and when it is empty.
                if (this.CADTitleInfos == null) return null;
                return this.CADTitleInfos.FirstOrDefault();
            }
        }


        public CADCommandInfo CADPropertyInfo
        {
            get
            {
                if (this.CADPropertyInfos == null) return null;
                return this.CADPropertyInfos.FirstOrDefault();
            }
        }

        public CADCommandInfo CADFeatureInfo
        {
            get
            {
                if (this.CADFeatureInfos == null) return null;
                return this.CADFeatureInfos.FirstOrDefault();
            }
        }

        public CADCommandInfo CADDimensionsInfo
        {
            get
            {
                if (this.CADDimensionsInfos == null) return null;
                return this.CADDimensionsInfos.FirstOrDefault();
            }
        }

        public CADCommandInfo CADChildStatusInfo
        {
            get
            {
                if (this.CADChildStatusInfos == null) return null;
                return this.CADChildStatusInfos.FirstOrDefault();
            }
        }

        public List<XYTableEntity> XyTableEntities { set; get; }

        /// <summary>
        /// 测试仅读信息，不写到工作簿Sheet中
        /// </summary>
        public void ReaderTest()
        {
            // Runs only the read step, so all entity properties are filled in memory for
            // inspection.
            ReadSheetInfo();
        }

        public void Serialize(string filename)
        {
            // The whole object graph, including every list filled by ReadSheetInfo, goes to the
            // helper; the class is marked Serializable for this.
            ReaderHelper.Serialize(filename, this);
        }


        public SCSEntity Deserialize(string filename)
        {
            // Returns a new instance read from the file and does not change the instance it is
            // called on.
            return ReaderHelper.Deserialize<SCSEntity>(filename);
        }
    }
}
