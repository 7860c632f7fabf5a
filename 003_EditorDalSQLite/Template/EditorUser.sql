-- EditorUser 数据库模板的表结构（Template/EditorUser.zip 由此生成）
CREATE TABLE "JW_User" (
    "ID" INTEGER PRIMARY KEY,
    "AccessToken" TEXT,
    "AccountName" TEXT,
    "LoginName" TEXT,
    "AgentName" TEXT
);
