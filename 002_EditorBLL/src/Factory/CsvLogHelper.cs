/*
 * Records editing operations as rows of a CSV file through a producer-consumer queue. The
 * constructor starts a background task that opens the log file for appending and then writes each
 * MDetailsLog it takes from a shared BlockingCollection until it takes a null entry, which Closure
 * pushes. The AddWriteTask overloads are the producers. The generic ones read a model's properties
 * by reflection, copy the ones chosen for the data type into MDetailsLog properties of the names
 * they map to, and add account names and a timestamp. They enqueue one log per changed column on
 * update, or one per model on add and delete. The list of MDetailsLog properties that producers
 * match against is filled by the consumer task when it starts, and isFirst, set when the file is
 * new, makes the first row written to that file a header.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Pro.Common;


namespace Editor.BLL.Factory
{
    /// <summary>
    /// Each instance owns one log file, named by mFileName under the directory EditorConfig gives
    /// for _DBKey, and starts its own consumer task. Closure is needed to end that task and flush
    /// its file.
    /// </summary>
    public class CsvLogHelper
    {
        /// <summary>
        /// Its Key is converted to Int64 to look up the current account, and the key itself selects
        /// the directory of the CSV file.
        /// </summary>
        private DBKey _DBKey;
        /// <summary>
        /// Base file name without the .csv extension; an empty value is replaced by EditorLog when
        /// the file path is built.
        /// </summary>
        public string mFileName;
        /// <summary>
        /// True only while the target file still needs a header: set when BuildNewFileName finds no
        /// file, cleared once WiteCsvModel has written the header row.
        /// </summary>
        private bool isFirst;
        /// <summary>
        /// Header labels keyed by MDetailsLog property name; a property with no entry here gets no
        /// header field.
        /// </summary>
        private Dictionary<string, string> CNDic;

        /// <summary>
        /// Public properties of MDetailsLog, searched by name when producers copy model values into
        /// a log; empty until the consumer task calls GenericityClassParameter.
        /// </summary>
        private List<PropertyInfo> propertyInfos;

        /// <summary>
        /// Unbounded FIFO queue between the producer methods and the single consumer in WriteCsv; a
        /// null entry is the stop marker.
        /// </summary>
        private BlockingCollection<MDetailsLog> consumingQueue;

        //是否记录日志
        private bool isRecordOperationLog;

        /// <summary>
        /// Account found for _DBKey; its AccName is copied into each log a producer enqueues. Stays
        /// null if the lookup throws in Initialize.
        /// </summary>
        private Privonex.MainSDK.Models.ResGetAccList AccountInfoModel;

        /// <summary>
        /// Signed-in user info; its UName becomes LandingAccount on each log. Stays null if
        /// Initialize throws before or during its lookup.
        /// </summary>
        private Privonex.MainSDK.Models.ResGetInfo LogingAccountModel;
        /// <summary>
        /// Fields are assigned before Initialize runs because the consumer task it starts reads
        /// mFileName and _DBKey, and the account lookup also needs _DBKey.
        /// </summary>
        public CsvLogHelper(DBKey adbkey,string aFileName,bool aIsRecordOperationLog, string aSavePath = "")
        {
            mFileName = string.Empty;
            // Only these names become header labels; other MDetailsLog properties still get a
            // value in every data row.
            CNDic = new Dictionary<string, string>
                        { { "ID", "ID" }
                        , { "ts_plan_id", "计划编号" }
                        , { "ts_adgroup_id", "单元编号" }
                        , { "ts_ad_id", "创意编号" }
                        , { "ts_ad_keyword_id", "关键词编号" }
                        , { "Name", "商品标题/组件标题" }
                        , { "Url", "跳转链接" }
                        , { "PC_Name", "pc落地页标题" }
                        , { "PC_Description", "pc落地页描述" }
                        , { "PC_Button_Text", "pc落地页按钮文字" }
                        , { "Phone_Name", "手机落地页标题" }
                        , { "Phone_Description", "手机落地页描述" }
                        };
            // Empty placeholder; the consumer task replaces it with MDetailsLog's properties
            // before it writes anything.
            propertyInfos = new List<PropertyInfo>();
            consumingQueue = new BlockingCollection<MDetailsLog>();
            this.mFileName = aFileName;
            this.isRecordOperationLog = aIsRecordOperationLog;
            _DBKey = adbkey;
            Initialize();
        }
        /// <summary>
        /// Starts the consumer first, then looks up both accounts. One try covers all three, so an
        /// exception in a lookup leaves the account models after it null while the consumer keeps
        /// running, and later producer calls then fail inside their own catch blocks.
        /// </summary>
        private void Initialize()
        {
            try
            {
                //启动消费者线程
                StarWriteWordk();

                //获取当前账户信息
                AccountInfoModel = AccountManager.GetAccountByID(Convert.ToInt64(this._DBKey.Key));

                //获取登陆账户信息
                LogingAccountModel = AccountManager.GetUserInfo();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so construction completes even when an
                // account lookup fails.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 添加写操作记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="SussID">Dictionary Key:可操作Id Value ：被删除Id （IsCascade 为True时，删除主体Id，为False时，删除删除附属Id）</param>
        /// <param name="modelList"></param>
        /// <param name="dataType"></param>
        /// <param name="eTag"></param>
        public void AddWriteTask<T>(Dictionary<long,long> SussID, List<T> modelList, EUploadDataType dataType, ETagType eTag)
        {
            // Logs only the models whose ID is a key of SussID. A failure at any step, such as an
            // unconvertible ID or a null value, is caught and logged at the end, which also stops
            // processing of the models left in the list.
            try
            {
                // Gate for both generic overloads; the MDetailsLog overload further down enqueues
                // whether or not this flag is set.
                if (!this.isRecordOperationLog)
                {
                    return;
                }

                // Maps model property names to MDetailsLog property names. It stays null for a
                // data type the switch does not list, which ends the call without a log.
                ConcurrentDictionary<string, string> columnName = null;
                // An empty SussID means no model can match, so nothing is built.
                if (modelList == null || SussID == null || SussID.Count < 1)
                {
                    return;
                }
                // Each case picks which model properties are copied; AdGroup and Keyword use the
                // same two names, and the last case shares one set among seven data types.
                switch (dataType)
                {
                    case EUploadDataType.AdGroup:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_adgroup_id", "单元编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.Keyword:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_adgroup_id", "单元编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.Ad:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_adgroup_id", "单元编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.AdPlan:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_ad_keyword_id", "单元编号");
                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("Name", "Name");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            break;
                        }
                    case EUploadDataType.Plan:
                        {

                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ID", "单元编号");
                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.AdKeyword:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_ad_keyword_id", "单元编号");
                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.AdCreative:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_creative_id", "单元编号");
                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.ProductionManagement:
                    case (EUploadDataType.Combination):
                    case (EUploadDataType.ComponentFont):
                    case (EUploadDataType.ElementTuple):
                    case (EUploadDataType.Image):
                    case (EUploadDataType.Promp):
                    case (EUploadDataType.Team):
                        {
                            columnName = new ConcurrentDictionary<string, string>();

                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            columnName.TryAdd("ID", "单元编号");
                            break;
                        }
                }
                if (columnName == null)
                {
                    return;
                }
                // Public properties of the model type, searched below by exact, case-sensitive
                // name.
                PropertyInfo[] properties = typeof(T).GetProperties();
                List<PropertyInfo> propertyInfolist = new List<PropertyInfo>();
                propertyInfolist.AddRange(properties.ToArray());

                // The model type must expose ID; without it no model can be matched against SussID
                // and nothing is logged.
                PropertyInfo idPropertyInfo = propertyInfolist.Find(P => P.Name.Equals("ID"));
                if (idPropertyInfo == null)
                {
                    return;
                }
                foreach (T model in modelList)
                {
                    object idvalueobject = new object();
                    // Convert.ToInt64 turns a null ID into 0 and a numeric string into its number;
                    // a non-numeric string throws and ends the call in the catch.
                    idvalueobject = idPropertyInfo.GetValue(model, null);
                    // Example: with SussID {5: 12}, a model whose ID is 5 is logged and one whose
                    // ID is 6 is skipped.
                    if (SussID.Keys.Contains(Convert.ToInt64(idvalueobject)))
                    {
                        // A missing OperateInfo returns from the whole method, so no later model
                        // in the list is logged.
                        PropertyInfo operateinfo_PropertyInfo = propertyInfolist.Find(P => P.Name.Equals("OperateInfo"));
                        if (operateinfo_PropertyInfo == null)
                        {
                            return;
                        }
                        // as yields null when the property holds anything but a List<ModfColumn>.
                        // That null also returns, even for Add and Delete, which do not read the
                        // entries.
                        List<ModfColumn> MC = operateinfo_PropertyInfo.GetValue(model, null) as List<ModfColumn>;
                        if (MC == null)
                        {
                            return;
                        }
                        // Update yields one log per ModfColumn: two changed columns give two logs
                        // that share the copied IDs and Name but carry their own before, after and
                        // column text. An empty list yields none, and tags other than Update, Add
                        // and Delete enqueue nothing.
                        if (eTag == ETagType.Update)
                        {
                            //判断操作类型
                            foreach (ModfColumn modfColumn in MC)
                            {
                                //生成单条日志记录
                                MDetailsLog log = new MDetailsLog();
                                // Each key is a property name on the model, and each value is the
                                // MDetailsLog property that receives it. Keys the model type does
                                // not have, and values that name no MDetailsLog property, are skipped.
                                foreach (var col in columnName)
                                {
                                    PropertyInfo propertyInfo = propertyInfolist.Find(P => P.Name.Equals(col.Key));
                                    if (propertyInfo != null)
                                    {
                                        object valObject = null;
                                        valObject = propertyInfo.GetValue(model, null);

                                        //赋值并给ID
                                        PropertyInfo logPropertyInfo = propertyInfos.Find(P => P.Name.Equals(col.Value));
                                        if (logPropertyInfo != null)
                                        {
                                            // The value is passed as a string, so the target
                                            // MDetailsLog property has to accept a string; a null
                                            // model value makes ToString throw and ends the call.
                                            logPropertyInfo.SetValue(log, valObject.ToString(), null);
                                        }

                                        // These shared fields are set inside the column loop, so
                                        // they are filled only when at least one mapped key exists
                                        // on the model; each pass writes the same values.
                                        log.DataType = dataType.GetAttachBinderData();
                                        log.OperationType = eTag.GetAttachBinderData();
                                        log.AccountName = AccountInfoModel.AccName;
                                        log.LandingAccount = LogingAccountModel.UName;
                                        // Local time as 24-hour text with seconds, taken per log,
                                        // so logs built in one call can differ in time.
                                        log.RecordTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                        log.OperationAfter = modfColumn.ColumnAfter;
                                        log.OperationBrfore = modfColumn.ColumnBefore;
                                        log.OperationContent = modfColumn.Column;



                                    }
                                }
                                // Enqueued even when no key matched, in which case the log carries
                                // none of the fields set above.
                                EnqueueLog(log);
                            }
                        }
                        else if (eTag == ETagType.Add || eTag == ETagType.Delete)
                        {
                            //生成单条日志记录
                            MDetailsLog log = new MDetailsLog();
                            // Add and Delete yield one log per matching model, with no per-column
                            // detail.
                            foreach (var col in columnName)
                            {
                                PropertyInfo propertyInfo = propertyInfolist.Find(P => P.Name.Equals(col.Key));
                                if (propertyInfo != null)
                                {
                                    object valObject = null;
                                    valObject = propertyInfo.GetValue(model, null);

                                    //赋值并给ID
                                    PropertyInfo logPropertyInfo = propertyInfos.Find(P => P.Name.Equals(col.Value));
                                    if (logPropertyInfo != null)
                                    {
                                        logPropertyInfo.SetValue(log, valObject.ToString(), null);
                                    }

                                    log.DataType = dataType.GetAttachBinderData();
                                    log.OperationType = eTag.GetAttachBinderData();
                                    log.AccountName = AccountInfoModel.AccName;
                                    log.LandingAccount = LogingAccountModel.UName;

                                    //这里添加能删除的Id (IsCascade 为True时，删除主体Id，为False时，删除删除附属Id）
                                    log.ID = SussID[Convert.ToInt64(idvalueobject)].ToString();
                                    log.RecordTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    // Add and Delete carry no column change, so before, after and
                                    // content all get the same placeholder text.
                                    log.OperationAfter = "无";
                                    log.OperationBrfore = "无";
                                    log.OperationContent = "无";
                                }
                            }
                            EnqueueLog(log);

                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; logs this call already enqueued stay
                // in the queue and are written.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }




        /// <summary>
        /// 添加写操作记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="dataType"></param>
        /// <param name="eTag"></param>
        public void AddWriteTask<T>(T model, EUploadDataType dataType, ETagType eTag)
        {
            // Same mapping as the list overload, applied to a single model without an ID check
            // against a SussID table.
            try
            {
                if (!this.isRecordOperationLog)
                {
                    return;
                }

                ConcurrentDictionary<string, string> columnName = null;
                // For a value-type T this check never returns, since a boxed struct is not null.
                if (model == null)
                {
                    return;
                }
                // Duplicates the table of the list overload; the two are kept apart, so a column
                // added to one does not reach the other.
                switch (dataType)
                {
                    case EUploadDataType.AdGroup:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_adgroup_id", "单元编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.Keyword:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_adgroup_id", "单元编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.Ad:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_adgroup_id", "单元编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.AdPlan:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_ad_keyword_id", "单元编号");
                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("Name", "Name");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            break;
                        }
                    case EUploadDataType.Plan:
                        {

                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ID", "单元编号");
                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.AdKeyword:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_ad_keyword_id", "单元编号");
                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.AdCreative:
                        {
                            columnName = new ConcurrentDictionary<string, string>();
                            columnName.TryAdd("ts_creative_id", "单元编号");
                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            break;
                        }
                    case EUploadDataType.ProductionManagement:
                    case (EUploadDataType.Combination):
                    case (EUploadDataType.ComponentFont):
                    case (EUploadDataType.ElementTuple):
                    case (EUploadDataType.Image):
                    case (EUploadDataType.Promp):
                    case (EUploadDataType.Team):
                        {
                            columnName = new ConcurrentDictionary<string, string>();

                            columnName.TryAdd("ts_plan_id", "计划编号");
                            columnName.TryAdd("ts_ad_id", "创意编号");
                            columnName.TryAdd("Name", "Name");
                            columnName.TryAdd("ID", "单元编号");
                            break;
                        }
                }
                // Data types the switch does not list end here with nothing enqueued.
                if (columnName == null)
                {
                    return;
                }
                PropertyInfo[] properties = typeof(T).GetProperties();
                List<PropertyInfo> propertyInfolist = new List<PropertyInfo>();
                propertyInfolist.AddRange(properties.ToArray());

                // OperateInfo is required for every tag, though only Update reads its entries.
                PropertyInfo operateInfoPropertyInfo = propertyInfolist.Find(P => P.Name.Equals("OperateInfo"));
                if (operateInfoPropertyInfo == null)
                {
                    return;
                }
                // A value of another type, or null, ends the call without a log.
                List<ModfColumn> MC = operateInfoPropertyInfo.GetValue(model, null) as List<ModfColumn>;
                if (MC == null)
                {
                    return;
                }
                // One log per ModfColumn, as in the list overload; an empty list enqueues nothing.
                if (eTag == ETagType.Update)
                {
                    //判断操作类型
                    foreach (ModfColumn modfColumn in MC)
                    {
                        //生成单条日志记录
                        MDetailsLog log = new MDetailsLog();
                        foreach (var col in columnName)
                        {
                            PropertyInfo propertyInfo = propertyInfolist.Find(P => P.Name.Equals(col.Key));
                            if (propertyInfo != null)
                            {
                                object valObject = null;
                                valObject = propertyInfo.GetValue(model, null);

                                //赋值并给ID
                                PropertyInfo logPropertyInfo = propertyInfos.Find(P => P.Name.Equals(col.Value));
                                if (logPropertyInfo != null)
                                {
                                    // Same string conversion as above: the target property has to
                                    // take a string, and a null model value throws into the catch
                                    // below.
                                    logPropertyInfo.SetValue(log, valObject.ToString(), null);
                                }

                                // Set on each matched key and left at their defaults if no key of
                                // columnName exists on T.
                                log.DataType = dataType.GetAttachBinderData();
                                log.OperationType = eTag.GetAttachBinderData();
                                log.AccountName = AccountInfoModel.AccName;
                                log.LandingAccount = LogingAccountModel.UName;
                                log.RecordTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                log.OperationAfter = modfColumn.ColumnAfter;
                                log.OperationBrfore = modfColumn.ColumnBefore;
                                log.OperationContent = modfColumn.Column;
                            }
                        }
                        // Each entry is queued separately, so its rows come out consecutive unless
                        // another thread adds logs between them.
                        EnqueueLog(log);
                    }
                }
                else if (eTag == ETagType.Add || eTag == ETagType.Delete)
                {
                    //生成单条日志记录
                    MDetailsLog log = new MDetailsLog();
                    // One log for the model, whatever the number of entries in OperateInfo.
                    foreach (var col in columnName)
                    {
                        PropertyInfo propertyInfo = propertyInfolist.Find(P => P.Name.Equals(col.Key));
                        if (propertyInfo != null)
                        {
                            object valObject = null;
                            valObject = propertyInfo.GetValue(model, null);
                            //赋值并给ID
                            PropertyInfo logPropertyInfo = propertyInfos.Find(P => P.Name.Equals(col.Value));
                            if (logPropertyInfo != null)
                            {
                                logPropertyInfo.SetValue(log, valObject.ToString(), null);
                            }

                            log.DataType = dataType.GetAttachBinderData();
                            log.OperationType = eTag.GetAttachBinderData();
                            log.AccountName = AccountInfoModel.AccName;
                            log.LandingAccount = LogingAccountModel.UName;
                            //推广创意暂时没有ID这里先留空
                            log.RecordTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            log.OperationAfter = "无";
                            log.OperationBrfore = "无";
                            log.OperationContent = "无";
                        }
                    }
                    EnqueueLog(log);

                }


            }
            catch (Exception ex)
            {
                //记录日志
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(" Editor.BLL.Factory.CsvLogHelper.AddWriteTask:", ex);
                
            }
        }
        /// <summary>
        /// 添加任务
        /// </summary>
        public void AddWriteTask(MDetailsLog log)
        {
            // Unlike the generic overloads, this one ignores isRecordOperationLog and keeps the
            // caller's DataType, OperationType and content as given, overwriting only the account
            // names and time.
            try
            {
                //日志记录赋值
                log.AccountName = AccountInfoModel.AccName;
                log.LandingAccount = LogingAccountModel.UName;
                // Overwrites any RecordTime the caller set with the time of enqueueing.
                log.RecordTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                //写入日志
                EnqueueLog(log);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("Editor.BLL.Factory.CsvLogHelper.AddWriteTask:", ex);
            }
        }



        /// <summary>
        /// Public, though the constructor already calls it once; the task it starts runs WriteCsv
        /// and stays blocked on the queue until the stop marker arrives.
        /// </summary>
        public void StarWriteWordk()
        {
            try
            {
                // WriteCsv catches its own exceptions, so the task finishes without a fault even
                // when writing fails.
                Task task = new Task(() => FromQueueGetName());
                task.Start();
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(" Editor.BLL.Factory.CsvLogHelper.StarWriteWordk:", ex);
            }

        }
        /// <summary>
        /// 关闭输入流
        /// </summary>
        public void Closure()
        {
            // Logs already in the queue ahead of the marker are written before the writer closes;
            // any log added after it stays in the queue and is not written.
            try
            {
                // Pushes the null stop marker that ends the consumer loop in WriteCsv. The
                // consumer runs even when logging is off, so the marker is pushed then too.
                consumingQueue.Add(null);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }
        /// <summary>
        /// 获取泛型类 传递值
        /// </summary>
        private void GenericityClassParameter()
        {
            // Runs on the consumer task as the first step of WriteCsv, filling the list that
            // producers search by MDetailsLog property name.
            propertyInfos = new List<PropertyInfo>();
            propertyInfos.AddRange(typeof(MDetailsLog).GetProperties().ToArray());
        }
        /// <summary>
        /// 获取文件名称
        /// </summary>
        /// <returns></returns>
        private string BuildNewFileName()
        {
            try
            {
                // Example: an empty name gives EditorLog.csv inside the directory EditorLogCsvPath
                // returns for _DBKey.
                if (mFileName == string.Empty)
                {
                    mFileName = "EditorLog";
                }
                string fileFullPath = Path.Combine(EditorConfig.EditorLogCsvPath(_DBKey), mFileName + ".csv");
                FileInfo oFileInfo = new FileInfo(fileFullPath);
                // The directory is created first because opening a StreamWriter in a missing
                // directory throws.
                if (!oFileInfo.Directory.Exists)
                {
                    oFileInfo.Directory.Create();
                }
                //判断文件是否存在
                if (!File.Exists(fileFullPath))
                {
                    isFirst = true;
                }
                return fileFullPath;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("Editor.BLL.Factory.CsvLogHelper.BuildNewFileName:", ex);
                // A null path makes WriteCsv return at once, so the queue is never consumed.
                return null;
            }
        }
        /// <summary>
        /// 用于添加一笔表格记录
        /// </summary>
        /// <param name="records">数据对象</param>
        /// <param name="oCsvWriter">csv写入对象</param>
        /// <returns></returns>
        private bool writerecord(List<string> records, CsvWriter oCsvWriter)
        {
            //是否成功
            bool isSuccessed = true;
            // Writes each string as one field of the current record without ending it, so the
            // caller must call NextRecord. A null list returns false, as does any exception from
            // the writer.
            try
            {
                List<string> listdatas = records;

                if (listdatas != null)
                {
                    for (int i = 0; i < listdatas.Count; i++)
                    {
                        oCsvWriter.WriteField(listdatas[i]);
                    }
                }
                else
                {
                    isSuccessed = false;
                    return isSuccessed;
                }
            }
            catch (Exception ex)
            {
                isSuccessed = false;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("Editor.BLL.Factory.CsvLogHelper.writerecord:", ex);
            }
            return isSuccessed;
        }

        /// <summary>
        /// 创建 IEnumerable<T> 对象的 DataTable 
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="varlist">要转换的集合变量</param>
        /// <returns>转换后的 DataTable 对象</returns>
        private DataTable CreateTable<T>(IEnumerable<T> varlist)
        {
            try
            {
                // One column per public property of T, typed as that property; each element
                // becomes a row holding its property values in the same order.
                PropertyInfo[] infos = typeof(T).GetProperties();
                DataTable dtReturn = new DataTable();
                dtReturn.Columns.AddRange(infos.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());
                if (varlist.Count() > 0)
                {
                    for (int i = 0; i < varlist.Count(); i++)
                    {
                        ArrayList tempList = new ArrayList();
                        foreach (PropertyInfo pi in infos)
                        {
                            tempList.Add(pi.GetValue(varlist.ElementAt(i), null));
                        }
                        // Passing true accepts changes, so each loaded row is left in the
                        // Unchanged state.
                        dtReturn.LoadDataRow(tempList.ToArray(), true);
                    }
                }
                return dtReturn;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("Editor.BLL.Factory.DataToDataTable.CreateData", ex);
                // Failures are logged and give null, not an empty table.
                return null;
            }
        }
        /// <summary>
        /// 写入日志
        /// </summary>
        private void WriteCsv()
        {
            try
            {

                //获取属性名称
                GenericityClassParameter();
                //获取日志文件位置
                string newFileName = BuildNewFileName();
                // Without a path there is nothing to open, so the method ends and nothing is
                // written.
                if (newFileName == null)
                {
                    return;
                }
                // Opened once in append mode, so rows from earlier runs are kept. StreamWriter
                // buffers, so rows may reach the disk only when its buffer fills or when the
                // writers are disposed at the stop marker.
                using (StreamWriter writer = new StreamWriter(newFileName, true, Encoding.Default))
                {
                    using (CsvWriter csvWriter = new CsvWriter(writer))
                    {
                        //消费文件写入
                        foreach (MDetailsLog logModel in consumingQueue.GetConsumingEnumerable())
                        {
                            //Add一个空的时候，结束写入
                            if (logModel == null)
                            {
                                // Returning here disposes the CsvWriter and then the StreamWriter,
                                // which flushes the buffered rows to the file.
                                return;
                            }
                            // Each log becomes one row in the same open writer.
                            WiteCsvModel<MDetailsLog>(csvWriter, logModel);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception ends consumption for good; later logs accumulate in the queue with
                // nothing reading them.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 添加日志记录
        /// </summary>
        /// <param name="log"></param>
        private void EnqueueLog(MDetailsLog log)
        {
            try
            {
                // Add does not wait here, because the collection was created with no capacity
                // limit.
                consumingQueue.Add(log);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 写入泛型类
        /// </summary>
        /// <typeparam name="MDetailsLog"></typeparam>
        /// <param name="log"></param>
        private void WiteCsvModel<MDetailsLog>(CsvWriter oCsvWriter, MDetailsLog log)
        {
            // The type parameter is named MDetailsLog, so inside this method that name means the
            // type argument; WriteCsv passes the MDetailsLog class itself.
            try
            {
                if (log == null)
                {
                    return;
                }
                List<string> propertyNames = new List<string>();
                // The order GetProperties returns sets both the order of header labels and the
                // order of values in each row.
                PropertyInfo[] properties = typeof(MDetailsLog).GetProperties();
                propertyNames.AddRange(properties.Select(p => p.Name).ToArray());
                //写入标题
                if (isFirst)
                {

                    // Example: if the properties are ID, Name and Extra and only ID and Name are
                    // in CNDic, the header holds the labels for ID and Name while each row holds
                    // three values.
                    for (int i = 0; i < propertyNames.Count; i++)
                    {
                        //判断是否用其他名字记录 是否需要翻译
                        if (CNDic.ContainsKey(propertyNames[i]))
                        {
                            oCsvWriter.WriteField(CNDic[propertyNames[i]]);
                        }
                    }
                    oCsvWriter.NextRecord();
                    // Cleared so later rows in this run skip the header; when an existing file is
                    // reopened, BuildNewFileName leaves it false and no header is added.
                    isFirst = false;
                }

                // The list is reused to hold this row's values in property order.
                propertyNames = new List<string>();
                List<string> valartValue = new List<string>();

                foreach (PropertyInfo p in properties)
                {
                    object valObject = p.GetValue(log, null);
                    // Null becomes an empty field; any other value is written as its ToString
                    // text.
                    if (valObject == null)
                    {
                        valartValue.Add(string.Empty);
                    }
                    else
                    {
                        valartValue.Add(valObject.ToString());
                    }
                }

                propertyNames.AddRange(valartValue.ToArray());

                for (int i = 0; i < propertyNames.Count; i++)
                {
                    oCsvWriter.WriteField(propertyNames[i]);
                }
                // Ends the row; the fields written since the last NextRecord make up one record.
                oCsvWriter.NextRecord();
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("Editor.BLL.Factory.CsvLogHelper.WiteCsvModel:", ex);
            }
        }


        /// <summary>
        /// 写入泛型类（标题使用属性名称）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="log"></param>
        private void WiteCsvModel2<T>(CsvWriter oCsvWriter, MDetailsLog log)
        {
            // Like WiteCsvModel, but the header is the raw property names of T with no CNDic
            // lookup. The properties come from T and are read from log, so T has to be MDetailsLog
            // or a type it derives from; any other T throws on GetValue into the catch.
            try
            {
                if (log == null)
                {
                    return;
                }
                List<string> propertyNames = new List<string>();
                PropertyInfo[] properties = typeof(T).GetProperties();
                propertyNames.AddRange(properties.Select(p => p.Name).ToArray());
                //写入标题
                if (isFirst)
                {
                    // Every property gets a header field here, so the header and the rows have the
                    // same number of fields.
                    for (int i = 0; i < propertyNames.Count; i++)
                    {
                        oCsvWriter.WriteField(propertyNames[i]);
                    }
                    oCsvWriter.NextRecord();
                    isFirst = false;
                }

                propertyNames = new List<string>();
                List<string> valartValue = new List<string>();

                foreach (PropertyInfo p in properties)
                {
                    object valObject = p.GetValue(log, null);
                    if (valObject == null)
                    {
                        valartValue.Add(string.Empty);
                    }
                    else
                    {
                        valartValue.Add(valObject.ToString());
                    }
                }

                // The values replace the names in the reused list before they are written as the
                // row's fields.
                propertyNames.AddRange(valartValue.ToArray());

                for (int i = 0; i < propertyNames.Count; i++)
                {
                    oCsvWriter.WriteField(propertyNames[i]);
                }
                oCsvWriter.NextRecord();
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("Editor.BLL.Factory.CsvLogHelper.WiteCsvModel:", ex);
            }
        }


        /// <summary>
        /// 任务中取得要写入的名称
        /// </summary>
        private void FromQueueGetName()
        {
            //写入日志
            WriteCsv();
        }
    }
}
