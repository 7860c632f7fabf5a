-- EditorLog 数据库模板的表结构（Template/EditorLog.zip 由此生成）
CREATE TABLE "JW_OperationLog" (
    "UUID" INTEGER PRIMARY KEY,
    "LogData" TEXT,
    "Function" INTEGER,
    "AccountName" TEXT
);
