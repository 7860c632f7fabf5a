/*
 * Process-wide editor settings and file-location builders. The numeric and pattern fields are
 * public, static and writable defaults that any code can overwrite at run time. Most paths follow
 * one layout: SysBaseFilePath, then a per-user folder taken from DBKey.UserIndex when it is
 * non-empty, then the ProductPathIndex folder, then a fixed file or folder name. The paths are
 * recomputed on every read, so they follow later changes to UserIndex, ProductPathIndex or
 * SysBaseFilePath. Only DownLoadAppFilePath creates a directory; the other members just build
 * strings.
 */
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Privonex.MainSDK;
using System;
using System.IO;

namespace Editor.Domain.Config
{
    public class EditorConfig
    {       
        public static int DBLockTimeout = 10000;        // 锁定时间
        public static int ProgressBarShowDelay = 100;   // 进度条显示延时
        public static int ProgressBarReportDelay = 100; // 进度条进度更新延时   
        public static int LIFODelay = 100;              // 搜索定时器时间间隔
        public static int TextSearchDelay = 200;        // 单行文本框 - 搜索推荐
        public static int TextPreviewDelay = 20;        // 单行文本框 - 批量预览
        public static int BusySignDelay = 50;           // busy
        public static int DataGridPerReadCount = 50;    // 树形列表 - 每次读取行数
        public static int DataGridMaxReadCount = 5000;  // 树形列表 - 最大可读取行数
        public static int TreeSelectModel = 1;          // 树形选择模式：1-单选；2-多选
        public static int TaskCount = 20000;	         // 单次最大编辑数量		
        public static int ImageCount = 200;	             // 单次上传图片数量	
        public static int PerRefreshCount = 50000;	     // 单次刷新数量	
        public static int IgnoreValidate = 0;           // 忽略实体校验：单次任务只执行一次
        public static int IgnoreTagCheck = 0;           // 忽略关键词下划线校验：单次任务只执行一次
        public static int IgnoreRepeatCheck = 0;        // 忽略关键词重复性校验：单次任务只执行一次
        public static string IPRegex = @"^((25[0-5]|2[0-4]\d|1?\d?\d)\.){3}(25[0-5]|2[0-4]\d|1?\d?\d)$";  // 排除IP的格式：IPv4 地址
        /// <summary>
        /// A match flags an error. Only the first alternative is anchored and means a "}" before
        /// any "{" (for example "a}b{"); the second means "{" opened again before closing (for
        /// example "{a{b}}"); the third means empty braces (for example "x{}"). "{a}{b}" matches
        /// none of them.
        /// </summary>
        public static string PhraseRegex = @"^[^{]*\}|\{[^}]*\{|\{\}";  // 标题通配符写法错误：先闭后开、未闭又开、空通配符
        public static System.Collections.Generic.List<Editor.Domain.Error.EValidError> UseErrorCodeList = new System.Collections.Generic.List<Editor.Domain.Error.EValidError> { Editor.Domain.Error.EValidError.Balance100001, Editor.Domain.Error.EValidError.Balance100002, Editor.Domain.Error.EValidError.Balance100003, Editor.Domain.Error.EValidError.Balance100004 };  // 创意均衡校验所用的错误码
        public static int IgnoreTreeStatusUpdate = 0;        // 忽略左侧树形状态更新:: 0-正常显示左侧树形 1-忽略左侧树形
        public static int BackTaskMaxShow = 3;              // 后台任务显示数量
        public static int BackTaskMaxLive = 10;             // 后台任务缓存数量
        public static int BackTaskWidth = 200;              // 后台任务框显示宽度
        public static int ReportAnimationsSpeed = 100;           // 统计动画速度
        public static double ReportZoomingSpeed = 0.2;           // 统计缩放速度
        public static int BatchGridRowCount = 200000;        // 单次容量限制
        public static int QueueMaxCount = 20000;            // 队列最大数量：查询最大容量
        public static int ChosedAccountCount = 3;           // 报告界面可选择账户限制
        /// <summary>
        /// The enum member's name is used as a folder segment (by default "Product"), so renaming
        /// that member moves every product-scoped path on disk.
        /// </summary>
        public static string ProductPathIndex = Privonex.MainSDK.Enums.EProductPathType.Product.ToString();
        public static Privonex.MainSDK.Enums.ELogonWayType LogonWayType = Privonex.MainSDK.Enums.ELogonWayType.UserPassword;
        public static EProductUserType ProductUserType = EProductUserType.EditorNormal;           // 编辑器普通用户
        public static EProduct ProductType = EProduct.Editor;                  // 搜索推广工作台
        public static EProduct EditType = EProduct.WSEditor;               // 编辑器类型
        public static Privonex.MainSDK.Models.ResPermissions ProductPermission = new Privonex.MainSDK.Models.ResPermissions();// 搜索推广工作台权限集合
        /// <summary>
        /// Not readonly, unlike the template paths below, so reassigning it redirects every derived
        /// path on its next read.
        /// </summary>
        public static string SysBaseFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BaseFilePath");       // 系统固定文件夹：BaseDirectory/BaseFilePath
        public static readonly string EditorDBTemplatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "EditorDB.zip");       // 编辑器DB模板文件：BaseDirectory/Template/EditorDB.zip
        public static readonly string EditorReportTemplatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "EditorReport.zip"); // 编辑器DB模板文件：BaseDirectory/Template/EditorReport.zip
        public static readonly string EditorUserTemplatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "EditorUser.zip");       // 编辑器DB模板文件：BaseDirectory/Template/EditorUser.zip
        public static readonly string EditorLogTemplatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "EditorLog.zip");       // 编辑器DB模板文件：BaseDirectory/Template/EditorLog.zip
        public static int AccountReport_QuerywordCount = 10;   // 曾经推广词
        public static int AccountReport_KeywordCount = 50;   // 未消费关键词
        public static int AccountReport_RegionCount = 5;   // 推广地域

        /// <summary>
        /// 下载文件路径
        /// </summary>
        public static string DownLoadAppFilePath(EProduct FileName)
        {
            // Layout is SysBaseFilePath[/UserIndex]/AppDown/<FileName>.license, with no
            // ProductPathIndex segment; for example, UserIndex "u1" and EProduct.Editor give
            // BaseFilePath/u1/AppDown/Editor.license.
            string DownloadPath = SysBaseFilePath;
            // A null or empty UserIndex drops the user segment, so the file lands in the shared
            // base folder.
            if (!string.IsNullOrEmpty(DBKey.UserIndex))
            {
                DownloadPath = Path.Combine(DownloadPath, DBKey.UserIndex);
            }
            DownloadPath = Path.Combine(DownloadPath, "AppDown");
            if (!Directory.Exists(DownloadPath))
            {
                // Only the AppDown folder is created; the .license file itself is not.
                Directory.CreateDirectory(DownloadPath);
            }
            DownloadPath = Path.Combine(DownloadPath, FileName.ToString() + ".license");
            return DownloadPath;
        }

        // 下载文件夹
        public static string DownloadFilePath
        {
            get
            {
                // Combining with "" returns SysBaseFilePath unchanged, so this line only copies
                // the base path.
                string DownloadPath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    DownloadPath = Path.Combine(DownloadPath, DBKey.UserIndex);
                }
                // With defaults this gives BaseFilePath/u1/Product/DownFile. The getter does not
                // create the folder, so callers must create it before writing.
                DownloadPath = Path.Combine(DownloadPath, ProductPathIndex);
                DownloadPath = Path.Combine(DownloadPath, "DownFile");
                return DownloadPath;
            }
        }

        // 蜂巢图片文件夹
        public static string FengWuImageFilePath
        {
            get
            {
                string ImagePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    ImagePath = Path.Combine(ImagePath, DBKey.UserIndex);
                }
                ImagePath = Path.Combine(ImagePath, ProductPathIndex);
                // Same user and product layout as DownloadFilePath, ending in the FengWuDB folder.
                ImagePath = Path.Combine(ImagePath, "FengWuDB");
                return ImagePath;
            }
        }

        // 创意图片文件夹
        public static string PictureHouseFilePath
        {
            get
            {
                string ImagePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    ImagePath = Path.Combine(ImagePath, DBKey.UserIndex);
                }
                ImagePath = Path.Combine(ImagePath, ProductPathIndex);
                // Same layout again, ending in PictureHouse; this folder is also not created here.
                ImagePath = Path.Combine(ImagePath, "PictureHouse");
                return ImagePath;
            }
        }

        // log csv文件路径
        public static string EditorLogCsvPath(DBKey dkey)
        {
            // Appends dkey.Key beneath the full log DB path, which already ends in "EditorLog.db",
            // giving …/EditorLog.db/<Key>; a null dkey throws here.
            return Path.Combine(EditorLogDataPath, dkey.Key);
        }

        // 编辑器系统配置文件路径
        public static string EditorSettingFilePath
        {
            get
            {
                string DBFilePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    DBFilePath = Path.Combine(DBFilePath, DBKey.UserIndex);
                }
                // Setting and AppSetting skip ProductPathIndex, so one user's settings folders are
                // shared by all product paths.
                DBFilePath = Path.Combine(DBFilePath, "Setting");
                return DBFilePath;
            }
        }

        // 编辑器系统配置文件路径
        public static string AppSettingFilePath
        {
            get
            {
                string DBFilePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    DBFilePath = Path.Combine(DBFilePath, DBKey.UserIndex);
                }
                DBFilePath = Path.Combine(DBFilePath, "AppSetting");
                return DBFilePath;
            }
        }

        // 编辑器DB文件路径
        public static string EditorDBDataPath
        {
            get
            {
                string DBFilePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    DBFilePath = Path.Combine(DBFilePath, DBKey.UserIndex);
                }
                DBFilePath = Path.Combine(DBFilePath, ProductPathIndex);
                // The file name is the EDBType member name plus ".db", for example
                // BaseFilePath/u1/Product/EditorDB.db.
                DBFilePath = Path.Combine(DBFilePath, EDBType.EditorDB.ToString() + ".db");
                return DBFilePath;
            }
        }
        // 编辑器DB文件路径
        public static string EditorReportDataPath
        {
            get
            {
                string DBFilePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    DBFilePath = Path.Combine(DBFilePath, DBKey.UserIndex);
                }
                DBFilePath = Path.Combine(DBFilePath, ProductPathIndex);
                // Sits in the same folder as EditorDB.db, with EditorReport.db as the file name.
                DBFilePath = Path.Combine(DBFilePath, EDBType.EditorReport.ToString() + ".db");
                return DBFilePath;
            }
        }
        // 编辑器User文件路径
        public static string EditorUserDataPath
        {
            get
            {
                string DBFilePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    DBFilePath = Path.Combine(DBFilePath, DBKey.UserIndex);
                }
                DBFilePath = Path.Combine(DBFilePath, ProductPathIndex);
                // Same folder again, with EditorUser.db as the file name.
                DBFilePath = Path.Combine(DBFilePath, EDBType.EditorUser.ToString() + ".db");
                return DBFilePath;
            }
        }

        // 待删除编辑器DB文件路径
        public static string DelEditorDBDataPath
        {
            get
            {
                string DBFilePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    DBFilePath = Path.Combine(DBFilePath, DBKey.UserIndex);
                }
                DBFilePath = Path.Combine(DBFilePath, ProductPathIndex);
                // Uses the same folder as EditorDBDataPath with a "_Del" suffix, so
                // EditorDB_Del.db sits next to EditorDB.db.
                DBFilePath = Path.Combine(DBFilePath, EDBType.EditorDB.ToString() + "_Del.db");
                return DBFilePath;
            }
        }

        // 编辑器Log文件路径
        public static string EditorLogDataPath
        {
            get
            {
                string DBFilePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    DBFilePath = Path.Combine(DBFilePath, DBKey.UserIndex);
                }
                DBFilePath = Path.Combine(DBFilePath, ProductPathIndex);
                // EditorLogCsvPath builds its paths beneath this value.
                DBFilePath = Path.Combine(DBFilePath, EDBType.EditorLog.ToString() + ".db");
                return DBFilePath;
            }
        }

        // 编辑器导入文件使用的模板文件
        public static string EditorImportTemplate
        {
            get
            {
                // Rooted directly in the application base directory, outside SysBaseFilePath and
                // any user or product folder.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JMT_ImportTemplate.zip");
            }
        }

        // 模板图片文件夹：离线
        public static string TemplateImagePath
        {
            get
            {
                string ImagePath = Path.Combine(SysBaseFilePath, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    ImagePath = Path.Combine(ImagePath, DBKey.UserIndex);
                }
                ImagePath = Path.Combine(ImagePath, ProductPathIndex);
                // Same user and product layout, ending in the TpImage folder.
                ImagePath = Path.Combine(ImagePath, "TpImage");
                return ImagePath;
            }
        }
    }
}
