/*
 * Serves a fixed set of eight top-level regions through lookups by code, by exact name and by name
 * fragment. RegionDataSource holds the region data twice, once as a JSON string and once as
 * ready-built collections. RegionFactory reads only the JSON string and deserializes it on first
 * use into two dictionaries and one list. Every public lookup first calls Preload, which loads
 * under a lock only while the code dictionary is still null, and then reads the static collections
 * without the lock. Errors are logged and swallowed, and the lookups then return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Editor.Domain.Common;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response;
using Pro.Common;

namespace Editor.BLL.Factory
{
    public class RegionDataSource
    {
        /// <summary>
        /// JSON array read by LoadByLocalFile, with eight objects at level 0, codes -1 to -8 and
        /// parent code -99.
        /// </summary>
        public static string Value = @"[{""arealevel"":0,""areaname"":""华北"",""areacode"":-1,""parentareacode"":-99},{""arealevel"":0,""areaname"":""华东"",""areacode"":-2,""parentareacode"":-99},{""arealevel"":0,""areaname"":""华南"",""areacode"":-3,""parentareacode"":-99},{""arealevel"":0,""areaname"":""华中"",""areacode"":-4,""parentareacode"":-99},{""arealevel"":0,""areaname"":""东北"",""areacode"":-5,""parentareacode"":-99},{""arealevel"":0,""areaname"":""西南"",""areacode"":-6,""parentareacode"":-99},{""arealevel"":0,""areaname"":""西北"",""areacode"":-7,""parentareacode"":-99},{""arealevel"":0,""areaname"":""港澳台"",""areacode"":-8,""parentareacode"":-99}]";

        /// <summary>
        /// The same eight regions as Value, built in code. RegionFactory loads from Value, not from
        /// this list, so edits here do not reach its lookups.
        /// </summary>
        public static readonly List<RegionItem> AreaList = new List<RegionItem>(){
                new RegionItem() { areaname = "华北", areacode = -1, arealevel = 0, parentareacode = -99 },
                new RegionItem() { areaname = "华东", areacode = -2, arealevel = 0, parentareacode = -99 },
                new RegionItem() { areaname = "华南", areacode = -3, arealevel = 0, parentareacode = -99 },
                new RegionItem() { areaname = "华中", areacode = -4, arealevel = 0, parentareacode = -99 },
                new RegionItem() { areaname = "东北", areacode = -5, arealevel = 0, parentareacode = -99 },
                new RegionItem() { areaname = "西南", areacode = -6, arealevel = 0, parentareacode = -99 },
                new RegionItem() { areaname = "西北", areacode = -7, arealevel = 0, parentareacode = -99 },
                new RegionItem() { areaname = "港澳台", areacode = -8, arealevel = 0, parentareacode = -99 },
    };

        /// <summary>
        /// Maps each region name to its province names, and the keys match the areaname values in
        /// Value.
        /// </summary>
        public static readonly Dictionary<string, List<string>> AreaProvinceDic = new Dictionary<string, List<string>>(){
            {"华北",new List<string>(){"北京","天津","河北","山西","内蒙古"} },
            {"华东",new List<string>(){"上海","浙江","江苏"} },
            {"华南",new List<string>(){"广东","海南","福建","广西","江西","安徽","湖南"} },
            {"华中",new List<string>(){"河南","湖北","香港"} },
            {"东北",new List<string>(){"辽宁","吉林","黑龙江"} },
            {"西南",new List<string>(){"重庆","四川","贵州","云南","西藏"} },
            {"西北",new List<string>(){"陕西","甘肃","青海","宁夏","新疆"} },
            {"港澳台",new List<string>(){"香港","澳门","台湾"} },
    };
    }
    public class RegionFactory
    {
        /// <summary>
        /// Lookup by areacode. It stays null until the first successful load, and Preload treats a
        /// non-null value as loaded.
        /// </summary>
        private static Dictionary<long, RegionItem> mRegionDicByAreaCode = null;
        private static Dictionary<string, RegionItem> mRegionDicByAreaName = null;
        /// <summary>
        /// Regions in JSON order. The substring searches use it, and that order decides which match
        /// Find returns.
        /// </summary>
        private static List<RegionItem> mRegionList = null;
        private static object mSyncObj = MyTools.NewGuid();
        /// <summary>
        /// The null check runs inside the lock, so concurrent first callers wait for one load and
        /// then skip Load.
        /// </summary>
        public static void Preload()
        {
            try
            {
                lock (mSyncObj)
                {
                    if (mRegionDicByAreaCode == null)
                    {
                        Load();
                    }
                }
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
            }
        }

        /// <summary>
        /// Public and unguarded: unlike Preload, it takes no lock and does not check whether data
        /// is already loaded.
        /// </summary>
        public static void Load()
        {
            try
            {
                LoadByLocalFile();
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
            }
        }

        /// <summary>
        /// A null deserialize result leaves all three collections null, so lookups return null and
        /// the next Preload tries again. A repeated call reuses the existing collections:
        /// dictionary entries are overwritten, but list entries are appended again.
        /// </summary>
        private static void LoadByLocalFile()
        {
            try
            {
                List<RegionItem> aList = JsonHelper.Deserialize<List<RegionItem>>(RegionDataSource.Value);
                if (aList != null)
                {
                    if (mRegionDicByAreaCode == null)
                    {
                        mRegionDicByAreaCode = new Dictionary<long, RegionItem>();
                        mRegionDicByAreaName = new Dictionary<string, RegionItem>();
                        mRegionList = new List<RegionItem>();
                    }
                    foreach (var o in aList)
                    {
                        mRegionDicByAreaCode[o.areacode] = o;
                        mRegionDicByAreaName[o.areaname] = o;
                        mRegionList.Add(o);
                    }
                }
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
            }
        }

        public static RegionItem GetRegionByAreaCode(long aCode)
        {
            try
            {
                Preload();
                // Covers a load that failed or produced a null list.
                if (mRegionDicByAreaCode == null) return null;

                RegionItem item = null;
                if (mRegionDicByAreaCode.TryGetValue(aCode, out item))
                {
                    return item;
                }
                return null;
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
                return null;
            }
        }

        public static RegionItem GetRegionByAreaName(string aName)
        {
            try
            {
                Preload();
                if (mRegionDicByAreaName == null) return null;

                RegionItem item = null;
                if (mRegionDicByAreaName.TryGetValue(aName, out item))
                {
                    return item;
                }
                return null;
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
                return null;
            }
        }
        public static RegionItem GetRegionContainAreaName(int arealevel, string aName)
        {
            try
            {
                Preload();

                if (mRegionList == null) return null;

                // Find returns the first match in list order. With level 0 and aName "华", four
                // names match and the region with code -1 is returned. An empty aName matches the
                // first region at that level. A null aName makes Contains throw, and the catch
                // logs it and returns null.
                return mRegionList.Find(o => o.arealevel == arealevel && o.areaname.Contains(aName));
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
                return null;
            }
        }
        public static RegionItem GetRegionContainAreaName(string aName)
        {
            try
            {
                Preload();

                if (mRegionList == null) return null;

                // Same search without the level filter.
                return mRegionList.Find(o => o.areaname.Contains(aName));
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
                return null;
            }
        }
        public static List<RegionItem> GetAllRegion()
        {
            try
            {
                Preload();
                if (mRegionDicByAreaCode == null) return null;

                // Builds a new list from the dictionary values, so callers may change the list but
                // share the RegionItem objects.
                return mRegionDicByAreaCode.Values.ToList();
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
                return null;
            }
        }
    }
}
