using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// A file whose configured ranges are each read once, through the reader that the range names, and kept.
    /// </summary>
    public class FileEntity
    {
        private readonly Dictionary<EpdRangeInfoDto, IList> _cache = new Dictionary<EpdRangeInfoDto, IList>();

        public List<EpdRangeInfoDto> ConfigList { get; set; }

        /// <summary>
        /// The first range of that kind, or null.
        /// </summary>
        public EpdRangeInfoDto GetRangeConfigByFindName(string findName)
        {
            return GetRangeConfigListByFindName(findName).FirstOrDefault();
        }

        public List<EpdRangeInfoDto> GetRangeConfigListByFindName(string findName)
        {
            return ConfigList.Where(p => p.RangeFullInfo.FindName == findName).ToList();
        }

        /// <summary>
        /// A range that is not configured reads as an empty list.
        /// </summary>
        public List<T> GetEntityListFromCache<T>(EpdRangeInfoDto config) where T : EntityBase, new()
        {
            if (config == null)
                return new List<T>();
            return ReadRange(config, typeof(DataReaderBase<T>)).Cast<T>().ToList();
        }

        /// <summary>
        /// The entities whose rows lie within rowRange.
        /// </summary>
        public List<T> GetEntityListFromCache<T>(EpdRangeInfoDto config, Point rowRange) where T : EntityBase, new()
        {
            return GetEntityListFromCache<T>(config).Where(p => p.RowRange.X >= rowRange.X && p.RowRange.Y <= rowRange.Y).ToList();
        }

        /// <summary>
        /// One list for each range of config's kind, each read through the reader it names.
        /// </summary>
        public List<IList> GetEntityListFromCache(EpdRangeInfoDto config)
        {
            return GetRangeConfigListByFindName(config.RangeFullInfo.FindName).Select(p => ReadRange(p, null)).ToList();
        }

        /// <summary>
        /// A setting table is named after its owner: the owner's Name and its own, joined once.
        /// </summary>
        public void CheckAttachRangeConfig(EpdRangeInfoDto attachConfig, EpdRangeInfoDto ownerConfig)
        {
            string prefix = ownerConfig.RangeFullInfo.Name + "_";
            if (attachConfig.RangeFullInfo.IsSetting && !attachConfig.RangeFullInfo.Name.StartsWith(prefix))
                attachConfig.RangeFullInfo.Name = prefix + attachConfig.RangeFullInfo.Name;
        }

        private IList ReadRange(EpdRangeInfoDto config, Type defaultReader)
        {
            IList list;
            if (!_cache.TryGetValue(config, out list))
            {
                Type readerType = string.IsNullOrEmpty(config.RangeFullInfo.ReaderType) ? defaultReader : typeof(FileEntity).Assembly.GetType(config.RangeFullInfo.ReaderType, true);
                object reader = Activator.CreateInstance(readerType, config);
                list = (IList)readerType.GetMethod("Read").Invoke(reader, null);
                _cache[config] = list;
            }
            return list;
        }
    }
}
