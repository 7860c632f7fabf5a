/*
 * A dialog window lets the user pick one region for a plan from two linked combo boxes and writes
 * the choice back into the plan object it was given. The constructor stores the plan, and then
 * InitControl builds _provinceItems through SortedRegionItem, binds the first list through
 * SetRegionInfo and selects the first entries. Choosing an entry in ComboBox_Region runs
 * ComboBox_Region_OnSelectionChanged, which swaps in the matching city list from _provinceItems.
 * The Finish button copies the chosen city's code and name into the plan and closes the dialog
 * with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Editor.Domain.Common;
using Editor.Application.Logging;

namespace Editor.Application.CheckRankWin
{
    public partial class ReviseDefRegion
    {
        #region Private Fields

        /// <summary>
        /// The caller's plan object: its AllareaCodes limit which regions are offered, and Finish
        /// overwrites its AreaCode and AreaName, so the caller sees the change without reading
        /// ResultRegion.
        /// </summary>
        private MPlanDefRegion _mPlanDefRegion;
        /// <summary>
        /// Null until Finish runs; after that it holds the item selected in the second combo box.
        /// </summary>
        public MRegionCodeItem ResultRegion;
        // 省市数据
        private Dictionary<string, MRegionProvinceItem> _provinceItems;
        #endregion

        #region constructed function

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReviseDefRegion(MPlanDefRegion mPlanDef)
        {
            this._provinceItems = new Dictionary<string, MRegionProvinceItem>();
            this._mPlanDefRegion = mPlanDef;
            this.InitializeComponent();
            this.InitControl();
        }

        #endregion constructed function

        #region Private Method

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitControl()
        {
            try
            {
                ComboBox_Region.SelectedValuePath = StringTable.StringTable.Get(62936);
                ComboBox_Region.DisplayMemberPath = StringTable.StringTable.Get(62956);
                ComboBox_RegionCity.SelectedValuePath = StringTable.StringTable.Get(62936);
                ComboBox_RegionCity.DisplayMemberPath = StringTable.StringTable.Get(62956);
                Button_Finish.Click += Button_Finish_OnClick;
                // The handler is attached before the lists are filled and indexed, so setting
                // SelectedIndex below already runs it and loads the city list for the first entry.
                ComboBox_Region.SelectionChanged += ComboBox_Region_OnSelectionChanged;

                this.SortedRegionItem();
                this.SetRegionInfo();
                ComboBox_Region.SelectedIndex = 0;
                ComboBox_RegionCity.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(StringTable.StringTable.Get(22578), ex);
            }
        }

        /// <summary>
        /// 排序获取数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SortedRegionItem()
        {
            try
            {
                // An empty code list, or the single code 0, means no restriction: every entry in
                // AllRegionList at the level given by string 13204 becomes a key, offering its
                // child regions, or only itself when it has no children.
                if (_mPlanDefRegion.AllareaCodes.Count == 0 || (_mPlanDefRegion.AllareaCodes.Count == 1 && _mPlanDefRegion.AllareaCodes[0] == 0))
                {
                    foreach (var OneRegion in RegionBiddingManager.AllRegionList)
                    {
                        if (OneRegion != RegionBiddingManager.AllRegionItem)
                        {
                            if (OneRegion.arealevel == StringTable.StringTable.Get(13204))
                            {
                                MRegionProvinceItem item = new MRegionProvinceItem();
                                item.ProvinceItem = OneRegion;
                                item.CityItems = new List<MRegionCodeItem>();
                                item.CityItems = RegionBiddingManager.GetCityRegions(OneRegion.areacode);
                                if (item.CityItems.Count == 0)
                                {
                                    item.CityItems.Add(OneRegion);
                                }
                                this._provinceItems[OneRegion.areacode] = item;
                            }
                        }
                    }
                }
                else
                {
                    // Otherwise each code is resolved. Items at the level given by string 63528
                    // are grouped under their parentareacode, so two such codes with the same
                    // parent give one entry that holds both. Items at the level given by 13204 get
                    // a new entry with all their child regions, and this replaces any entry
                    // already stored under that code.
                    foreach (int item in _mPlanDefRegion.AllareaCodes)
                    {
                        MRegionCodeItem mRegionCodeItem = new MRegionCodeItem();
                        mRegionCodeItem = RegionBiddingManager.GetRegionItemByCode(item.ToString());

                        if (mRegionCodeItem.arealevel == StringTable.StringTable.Get(63528))
                        {
                            if (!this._provinceItems.ContainsKey(mRegionCodeItem.parentareacode))
                            {
                                MRegionProvinceItem provinceItem = new MRegionProvinceItem();
                                provinceItem.ProvinceItem = RegionBiddingManager.GetRegionItemByCode(mRegionCodeItem.parentareacode);
                                provinceItem.CityItems = new List<MRegionCodeItem>();
                                provinceItem.CityItems.Add(mRegionCodeItem);
                                this._provinceItems[mRegionCodeItem.parentareacode] = provinceItem;
                            }
                            else
                            {
                                this._provinceItems[mRegionCodeItem.parentareacode].CityItems.Add(mRegionCodeItem);       
                            }
                        }

                        if (mRegionCodeItem.arealevel == StringTable.StringTable.Get(13204))
                        {
                            MRegionProvinceItem provinceItem = new MRegionProvinceItem();
                            provinceItem.ProvinceItem = mRegionCodeItem;
                            provinceItem.CityItems = RegionBiddingManager.GetCityRegions(provinceItem.ProvinceItem.areacode);
                            if (provinceItem.CityItems.Count == 0)
                            {
                                provinceItem.CityItems.Add(mRegionCodeItem);
                            }
                            this._provinceItems[mRegionCodeItem.areacode] = provinceItem;
                        }
                    }
                }
                // The deferred OrderBy keeps a reference to the old dictionary, so replacing the
                // field next does not empty the query. Entries are added back in ascending key
                // order using the default string comparer, and SetRegionInfo reads Values in that
                // insertion order.
                var objOrder = this._provinceItems.OrderBy(objDic => objDic.Key);

                this._provinceItems = new Dictionary<string, MRegionProvinceItem>();

                foreach (KeyValuePair<string, MRegionProvinceItem> item in objOrder)
                {
                   this._provinceItems[item.Key] = item.Value;
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRegionInfo()
        {
            try
            {
                List<MRegionCodeItem> datalist = new List<MRegionCodeItem>();
                // One first-list entry is added per key, in the order the dictionary was rebuilt.
                foreach (MRegionProvinceItem item in this._provinceItems.Values)
                {
                    datalist.Add(item.ProvinceItem);
                }
                this.ComboBox_Region.ItemsSource = datalist;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(StringTable.StringTable.Get(64642), ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComboBox_Region_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MRegionCodeItem item = ComboBox_Region.SelectedItem as MRegionCodeItem;
                if (item == null)
                {
                    return;
                }
                // The second box gets the city list stored under this areacode and moves to its
                // first choice, so it always shows a choice that belongs to the current first-list
                // entry.
                ComboBox_RegionCity.ItemsSource = this._provinceItems[item.areacode].CityItems;
                ComboBox_RegionCity.SelectedIndex = 0;
            }
            catch (Exception ex)
            {

                EditorLogger.Logger.Print.Error(StringTable.StringTable.Get(64672), ex);
            }
        }

        private void Button_Finish_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult to true closes the dialog and reports success to
                // ShowDialog. If an exception occurs, it is logged and the dialog stays open.
                this.ResultRegion = this.ComboBox_RegionCity.SelectedItem as MRegionCodeItem;
                _mPlanDefRegion.AreaCode = this.ResultRegion.areacode;
                _mPlanDefRegion.AreaName = this.ResultRegion.areaname;
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {

                EditorLogger.Logger.Print.Error(StringTable.StringTable.Get(64734),ex);
            }
        }
        #endregion

    }
}
