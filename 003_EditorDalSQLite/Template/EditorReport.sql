-- EditorReport 数据库模板的表结构（Template/EditorReport.zip 由此生成）
-- 报告客户端的报告表（Report.Bll 的 BLLFactory；每账户一个文件）
CREATE TABLE "AccountRpt" (
    "AccountID" INTEGER,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("AccountID", "RDate", "RType")
);
CREATE TABLE "PlanRpt" (
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("PlanID", "RDate", "RType")
);
CREATE TABLE "GroupRpt" (
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("GroupID", "RDate", "RType")
);
CREATE TABLE "IdeaRpt" (
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "IdeaID" INTEGER,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("IdeaID", "RDate", "RType")
);
CREATE TABLE "KeywordRpt" (
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "KeywordID" INTEGER,
    "KeywordName" TEXT,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    "RAvgPosition" REAL,
    "RmAvgPosition" REAL,
    PRIMARY KEY ("KeywordID", "RDate", "RType")
);
CREATE TABLE "queryword" (
    "ID" INTEGER,
    "ReportUuid" TEXT,
    "AccountID" INTEGER,
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "IdeaID" INTEGER,
    "IdeaName" TEXT,
    "Keyword" TEXT,
    "Queryword" TEXT,
    "TriggerType" TEXT,
    "RStartDate" DATETIME,
    "REndDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("ID")
);
CREATE TABLE "SingleQueryword" (
    "ID" INTEGER,
    "ReportUuid" TEXT,
    "AccountID" INTEGER,
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "IdeaID" INTEGER,
    "IdeaName" TEXT,
    "Keyword" TEXT,
    "Queryword" TEXT,
    "TriggerType" TEXT,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("ID")
);
CREATE TABLE "AccountRegion" (
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "RegionID" INTEGER,
    "RegionName" TEXT,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("PlanID", "GroupID", "RegionID", "RDate", "RType")
);
CREATE TABLE "CityReport" (
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "CityID" INTEGER,
    "CityName" TEXT,
    "ProvinceName" TEXT,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("PlanID", "GroupID", "CityID", "RDate", "RType")
);
CREATE TABLE "SublinkRpt" (
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "SublinkID" INTEGER,
    "Description" TEXT,
    "RDate" DATETIME,
    "RType" INTEGER,
    "RCost" REAL,
    "RImpression" INTEGER,
    "RClick" INTEGER,
    "RCpc" REAL,
    "RCtr" INTEGER,
    PRIMARY KEY ("SublinkID", "RDate", "RType")
);
CREATE TABLE "InvalidClick" (
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "RDate" DATETIME,
    "RType" INTEGER,
    "Clicks" INTEGER,
    "InvalidClicks" INTEGER,
    "InvalidCost" REAL,
    "InvalidCtr" INTEGER,
    PRIMARY KEY ("PlanID", "GroupID", "RDate", "RType")
);
CREATE TABLE "ReportDay" (
    "RDateTime" DATETIME,
    "RType" INTEGER,
    PRIMARY KEY ("RDateTime", "RType")
);

-- 编辑器的账户报告（BAccountReport 写入），下载记录记于 JW_LogRpt
CREATE TABLE "JW_LogRpt" (
    "ReportDate" DATETIME PRIMARY KEY,
    "Status" INTEGER
);

CREATE TABLE "JW_AccountDailyRpt" (
    "ReportDate" DATETIME,
    "DeviceType" INTEGER,
    "Click" INTEGER,
    "Cost" REAL,
    "Impression" INTEGER,
    "Cpc" REAL,
    "Ctr" REAL,
    "LastUpdateTime" DATETIME,
    PRIMARY KEY ("ReportDate", "DeviceType")
);

CREATE TABLE "JW_KeywordRpt" (
    "ID" INTEGER,
    "ReportDate" DATETIME,
    "DeviceType" INTEGER,
    "Word" TEXT,
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "Click" INTEGER,
    "Cost" REAL,
    "Impression" INTEGER,
    "Cpc" REAL,
    "Ctr" REAL,
    "AvgPosition" INTEGER,
    "MobileAvgPosition" INTEGER,
    "LastUpdateTime" DATETIME,
    PRIMARY KEY ("ID", "ReportDate", "DeviceType")
);

CREATE TABLE "JW_QuerywordRpt" (
    "ReportDate" DATETIME,
    "DeviceType" INTEGER,
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "IdeaID" INTEGER,
    "IdeaTitle" TEXT,
    "Keyword" TEXT,
    "Queryword" TEXT,
    "TriggerType" INTEGER,
    "Click" INTEGER,
    "Cost" REAL,
    "Impression" INTEGER,
    "Cpc" REAL,
    "Ctr" REAL,
    "LastUpdateTime" DATETIME,
    PRIMARY KEY ("ReportDate", "DeviceType", "GroupID", "IdeaID", "Keyword", "Queryword", "TriggerType")
);

CREATE TABLE "JW_RegionRpt" (
    "ReportDate" DATETIME,
    "DeviceType" INTEGER,
    "RegionID" INTEGER,
    "PlanID" INTEGER,
    "PlanName" TEXT,
    "GroupID" INTEGER,
    "GroupName" TEXT,
    "Click" INTEGER,
    "Cost" REAL,
    "Impression" INTEGER,
    "Cpc" REAL,
    "Ctr" REAL,
    "LastUpdateTime" DATETIME,
    PRIMARY KEY ("ReportDate", "DeviceType", "RegionID", "GroupID")
);


-- 报告客户端：创建报告的任务与生成的报告文件（Report.Model.MReportClient）
CREATE TABLE "ReportTask" (
    "TaskUuid" TEXT PRIMARY KEY,
    "AccountID" INTEGER,
    "FileExtension" INTEGER,
    "FileName" TEXT,
    "Remark" TEXT,
    "ReportDetails" TEXT,
    "ReportStartDate" DATETIME,
    "ReportEndDate" DATETIME,
    "TaskCreateTime" DATETIME,
    "TaskStatus" INTEGER
);
CREATE TABLE "ReportFile" (
    "FileUuid" TEXT PRIMARY KEY,
    "AccountID" INTEGER,
    "AccountName" TEXT,
    "FileCreateTime" DATETIME,
    "FileExtension" INTEGER,
    "FileName" TEXT,
    "FilePath" TEXT,
    "FileStatus" INTEGER,
    "ReportStartDate" DATETIME,
    "ReportEndDate" DATETIME,
    "ReportDetails" TEXT,
    "ReportType" INTEGER
);
-- 库的版本（UpdateDBHelper 读 app_version，升级后存入新版本）
CREATE TABLE "t_basic_info" (
    "key" TEXT PRIMARY KEY,
    "content" TEXT
);
INSERT INTO "t_basic_info" ("key", "content") VALUES ('app_version', '30.10.09.701.20170831.0');
