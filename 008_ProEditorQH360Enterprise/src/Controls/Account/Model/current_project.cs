/*
 * Plain data holders for account reports, account selection and payment tasks, plus a static
 * helper that resolves program folders and opens links or folders through the shell. The report
 * classes pair a selected date range with a compared one and keep a report list for each.
 * AccountSelectModel raises change notifications from three of its setters, so bound views refresh
 * when those values change. OpenFileHelper's static constructor fixes the base paths before any
 * other member of the class is used, and its path properties create their folders on demand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Report.Model.ReportDB;
using Pro.EditorQH360Enterprise.Manager;

namespace Pro.EditorQH360Enterprise.Controls.Account.Model
{
    /// <summary>
    /// Carries the selected and compared report sets together with the date range each set covers.
    /// </summary>
    public class AccountReportData
    {
        /// <summary>
        /// Null until assigned; nothing here checks that it matches the dates in SelectReport.
        /// </summary>
        private DateRange selectRange;

        private DateRange comparedRange;

        public List<MAccountRpt> SelectReport;

        public List<MAccountRpt> ComparedReport;

        public DateRange SelectRange
        {
            get
            {
                return selectRange;
            }
            set
            {
                selectRange = value;
            }
        }

        public DateRange ComparedRange
        {
            get
            {
                return comparedRange;
            }
            set
            {
                comparedRange = value;
            }
        }

        /// <summary>
        /// Both lists start empty rather than null, so callers can Add or enumerate at once, while
        /// the two ranges stay null until set.
        /// </summary>
        public AccountReportData()
        {
            SelectReport = new List<MAccountRpt>();
            ComparedReport = new List<MAccountRpt>();
        }
    }
    public class AccountSearchModel
    {
        private AccountSearchItemType itemType;

        private string itemText;

        private string text;

        public AccountSearchItemType ItemType
        {
            get
            {
                return itemType;
            }
            set
            {
                itemType = value;
            }
        }

        public string ItemText
        {
            get
            {
                return itemText;
            }
            set
            {
                itemText = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
    }
    /// <summary>
    /// Pairs one account with its report rows; unlike AccountReportData, the list starts null and
    /// is not created here.
    /// </summary>
    public class ComparedReportSource
    {
        private List<MAccountRpt> reportDataList;

        private Privonex.MainSDK.Models.ResGetAccList acc;

        public List<MAccountRpt> ReportDataList
        {
            get
            {
                return reportDataList;
            }
            set
            {
                reportDataList = value;
            }
        }

        public Privonex.MainSDK.Models.ResGetAccList Acc
        {
            get
            {
                return acc;
            }
            set
            {
                acc = value;
            }
        }
    }
    /// <summary>
    /// Holds the same two ranges as AccountReportData without any report rows.
    /// </summary>
    public class ReportDateRangeModel
    {
        private DateRange selectRange;

        private DateRange comparedRange;

        public DateRange SelectRange
        {
            get
            {
                return selectRange;
            }
            set
            {
                selectRange = value;
            }
        }

        public DateRange ComparedRange
        {
            get
            {
                return comparedRange;
            }
            set
            {
                comparedRange = value;
            }
        }
    }
    /// <summary>
    /// Nothing enforces StartDte &lt;= EndDte, so a reversed range is stored as given.
    /// </summary>
    public class DateRange
    {
        private DateTime startDte;

        private DateTime endDte;

        public DateTime StartDte
        {
            get
            {
                return startDte;
            }
            set
            {
                startDte = value;
            }
        }

        public DateTime EndDte
        {
            get
            {
                return endDte;
            }
            set
            {
                endDte = value;
            }
        }
    }
}

namespace Pro.EditorQH360Enterprise.Common
{
    /// <summary>
    /// Bindable selection row: Name, SelectStatus and ProSelected raise PropertyChanged when set,
    /// but ID does not.
    /// </summary>
    public class AccountSelectModel : INotifyPropertyChanged
    {
        private long id;

        private string name;

        private string selectStatus;

        private bool proSelected;

        public virtual long ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                // The property name passed to listeners comes from the string table, so it must
                // match the bound property's name for the view to update.
                NotifyPropertyChanged(StringTable.StringTable.Get(6492));
            }
        }

        public virtual string SelectStatus
        {
            get
            {
                return selectStatus;
            }
            set
            {
                selectStatus = value;
                NotifyPropertyChanged(StringTable.StringTable.Get(28476));
            }
        }

        public bool ProSelected
        {
            get
            {
                return proSelected;
            }
            set
            {
                proSelected = value;
                NotifyPropertyChanged(StringTable.StringTable.Get(27508));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies Name, ID and SelectStatus but leaves ProSelected as it was; a null source changes
        /// nothing. Name and SelectStatus go through their setters, so each raises its own
        /// notification.
        /// </summary>
        public void Copy(AccountSelectModel aSource)
        {
            if (aSource != null)
            {
                Name = aSource.Name;
                ID = aSource.ID;
                SelectStatus = aSource.SelectStatus;
            }
        }

        public void NotifyPropertyChanged(string info)
        {
            // Reading the event into a local first means a listener removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }
    }
    /// <summary>
    /// Outcome of deleting one account: the id it applies to, whether it succeeded, and a message.
    /// </summary>
    public class DeleteResult
    {
        private long accountId;

        private bool result;

        private string message;

        public long AccountID
        {
            get
            {
                return accountId;
            }
            set
            {
                accountId = value;
            }
        }

        public bool Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }
    }
    public class OpenFileHelper
    {
        /// <summary>
        /// Public and mutable, so any caller may repoint it after the static constructor has set
        /// it.
        /// </summary>
        public static string UserDataBasePath;

        public static string ProgramPath;

        /// <summary>
        /// Each read rebuilds the path under ProgramPath and creates the folder if it is missing,
        /// so callers can write into it straight away.
        /// </summary>
        public static string ProgramLogPath
        {
            get
            {
                return EnsureDirectory(Path.Combine(ProgramPath, StringTable.StringTable.Get(6540)));
            }
        }

        public static string UserDataTempPath
        {
            get
            {
                return EnsureDirectory(Path.Combine(UserDataBasePath, StringTable.StringTable.Get(6550)));
            }
        }

        /// <summary>
        /// Starts from a default address in the string table and replaces it with the first link of
        /// the SoftAboutUs entry whose lower-cased gname matches a table string, if that entry has
        /// at least one link.
        /// </summary>
        public static void OpenOfficerQQ()
        {
            try
            {
                string url = StringTable.StringTable.Get(25532);
                if (UserManager.SoftAboutUs != null)
                {
                    // Find returns null when no entry matches, and the check below keeps the
                    // default in that case.
                    Privonex.MainSDK.Models.Soft.AboutData aboutData = UserManager.SoftAboutUs.Find((Privonex.MainSDK.Models.Soft.AboutData c) => c.gname.ToLower() == StringTable.StringTable.Get(6018));
                    if (aboutData != null && aboutData.list != null && aboutData.list.Count > 0)
                    {
                        url = aboutData.list[0].link;
                    }
                }
                // UseShellExecute lets the system open the address with its registered handler; on
                // .NET Core the default is false, which would treat the address as a program to
                // run.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Log.Print.Error(StringTable.StringTable.Get(6672), ex);
            }
        }

        public static void OpenLegalQQ()
        {
            try
            {
                // Only an exactly empty value falls back to the default address from the string
                // table.
                string text = MianManager.LegalsAbout;
                if (text == string.Empty)
                {
                    text = StringTable.StringTable.Get(25532);
                }
                Process.Start(new ProcessStartInfo(text) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Log.Print.Error(StringTable.StringTable.Get(28504), ex);
            }
        }

        /// <summary>
        /// Does nothing for null or empty input, and otherwise opens the path only when it contains
        /// a given table string or names an existing directory; any other path is ignored silently.
        /// </summary>
        public static void OpenFilePath(string strpath)
        {
            try
            {
                if (string.IsNullOrEmpty(strpath))
                {
                    return;
                }
                if (strpath.IndexOf(StringTable.StringTable.Get(6006)) >= 0 || Directory.Exists(strpath))
                {
                    Process.Start(new ProcessStartInfo(strpath) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(StringTable.StringTable.Get(6702), ex);
            }
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders, so a deep path works in one
        /// call.
        /// </summary>
        private static string EnsureDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Runs once before the first use of any static member, so both paths are set before
        /// ProgramLogPath or UserDataTempPath is read. UserDataBasePath is a fixed subfolder of the
        /// application base directory.
        /// </summary>
        static OpenFileHelper()
        {
            UserDataBasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.StringTable.Get(1650));
            ProgramPath = AppDomain.CurrentDomain.BaseDirectory;
        }
    }
    /// <summary>
    /// Pairs a payment with an integer task state; the meaning of each state value is not defined
    /// here.
    /// </summary>
    public class PaymentTaskModel
    {
        private Privonex.MainSDK.Models.UserPayment payment;

        private int taskState;

        public Privonex.MainSDK.Models.UserPayment Payment
        {
            get
            {
                return payment;
            }
            set
            {
                payment = value;
            }
        }

        public int TaskState
        {
            get
            {
                return taskState;
            }
            set
            {
                taskState = value;
            }
        }
    }
    /// <summary>
    /// Same pairing as PaymentTaskModel, but it holds the payment response type instead of the
    /// payment itself.
    /// </summary>
    public class PaymentStateModel
    {
        private Privonex.MainSDK.Models.ResUserPayment payment;

        private int taskState;

        public Privonex.MainSDK.Models.ResUserPayment Payment
        {
            get
            {
                return payment;
            }
            set
            {
                payment = value;
            }
        }

        public int TaskState
        {
            get
            {
                return taskState;
            }
            set
            {
                taskState = value;
            }
        }
    }
}
