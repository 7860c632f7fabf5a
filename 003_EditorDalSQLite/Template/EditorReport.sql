-- EditorReport 数据库模板的表结构（Template/EditorReport.zip 由此生成）
CREATE TABLE "JW_PlanRpt" (
    "ID" INTEGER,
    "ReportDate" DATETIME,
    "DeviceType" INTEGER,
    "Click" INTEGER,
    "Cost" REAL,
    "Impression" INTEGER,
    "Cpc" REAL,
    "Ctr" REAL,
    "LastUpdateTime" DATETIME,
    PRIMARY KEY ("ID", "ReportDate", "DeviceType")
);
