using System;
using System.Collections.Generic;
using Bootstrap2;
using Editor.Domain.EditorDB;
using Pro.QH360API.Model.Request.FengWuRequest;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 列表：本地行与平台数据的转换（上传与 ListsValidate 调用）
    /// </summary>
    public partial class BLists
    {
        /// <summary>
        /// 列表的六项转为平台的列表项（标题、描述、文字、链接、点击标题）；末尾各字段都空的项去掉，中间的空项保留；出错时为 null
        /// </summary>
        public static List<ListsType> ConvertToAPIModel(MLists aValue)
        {
            try
            {
                List<ListsType> _Result = new List<ListsType>
                {
                    new ListsType { title = aValue.Title1, description = aValue.Description1, text = aValue.Text1, url = aValue.Url1, clicktitle = aValue.ClickTitle1 },
                    new ListsType { title = aValue.Title2, description = aValue.Description2, text = aValue.Text2, url = aValue.Url2, clicktitle = aValue.ClickTitle2 },
                    new ListsType { title = aValue.Title3, description = aValue.Description3, text = aValue.Text3, url = aValue.Url3, clicktitle = aValue.ClickTitle3 },
                    new ListsType { title = aValue.Title4, description = aValue.Description4, text = aValue.Text4, url = aValue.Url4, clicktitle = aValue.ClickTitle4 },
                    new ListsType { title = aValue.Title5, description = aValue.Description5, text = aValue.Text5, url = aValue.Url5, clicktitle = aValue.ClickTitle5 },
                    new ListsType { title = aValue.Title6, description = aValue.Description6, text = aValue.Text6, url = aValue.Url6, clicktitle = aValue.ClickTitle6 },
                };
                for (int i = _Result.Count - 1; i >= 0; i--)
                {
                    ListsType _Item = _Result[i];
                    if (!string.IsNullOrEmpty(_Item.title) || !string.IsNullOrEmpty(_Item.description) || !string.IsNullOrEmpty(_Item.text)
                        || !string.IsNullOrEmpty(_Item.url) || !string.IsNullOrEmpty(_Item.clicktitle))
                    {
                        break;
                    }
                    _Result.RemoveAt(i);
                }
                return _Result;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
