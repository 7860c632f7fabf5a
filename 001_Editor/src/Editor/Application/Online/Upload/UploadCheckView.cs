using Editor.Domain.CommEnum;
using Editor.Domain.Common.Upload;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Editor.Application.Online.Upload
{
    /// <summary>
    /// 上传检查表格的一行：一种数据类型的通过、出错、忽略条数，有出错时显示"查看错误"
    /// </summary>
    public class UploadCheckView : INotifyPropertyChanged
    {
        private int mSuccessCount;

        private int mFailCount;

        private int mIgnoreCount;

        private Visibility mButtonVisibility = Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        public EUploadDataType DataType { get; set; }

        public string DataTypeName { get; set; }

        public List<UploadCheckErrorItem> Errors { get; set; }

        public int SuccessCount
        {
            get { return mSuccessCount; }
            set { mSuccessCount = value; NotifyPropertyChanged(nameof(SuccessCount)); }
        }

        public int FailCount
        {
            get { return mFailCount; }
            set { mFailCount = value; NotifyPropertyChanged(nameof(FailCount)); }
        }

        public int IgnoreCount
        {
            get { return mIgnoreCount; }
            set { mIgnoreCount = value; NotifyPropertyChanged(nameof(IgnoreCount)); }
        }

        public Visibility ButtonVisibility
        {
            get { return mButtonVisibility; }
            set { mButtonVisibility = value; NotifyPropertyChanged(nameof(ButtonVisibility)); }
        }

        private void NotifyPropertyChanged(string aName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aName));
        }
    }
}
