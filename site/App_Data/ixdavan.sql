-- ixdavan 论坛主数据库（access_db_path）：表结构与启动所需的初始数据。
-- 原为 Access 数据库；此处为 SQLite 脚本，start.sh 用 sqlite3 生成 ixdavan.mdb。
-- 约定：文本列 COLLATE NOCASE（同 Jet 的不区分大小写比较）；自动编号用 INTEGER PRIMARY KEY AUTOINCREMENT；
-- 其余整数列声明为 INT（读出为 Int32）；日期列声明为 DATETIME，以 'yyyy-MM-dd HH:mm:ss' 文本存放。
-- 初始管理员：会员 admin / admin888（管理员组），后台帐号 admin / admin888。

PRAGMA encoding = 'UTF-8';

BEGIN TRANSACTION;

-- 论坛设置（仅一行）
CREATE TABLE torralin_Config (
	Forum_Info TEXT COLLATE NOCASE,
	Forum_Settings TEXT COLLATE NOCASE,
	Forum_Folders TEXT COLLATE NOCASE,
	Forum_Ad_1 TEXT COLLATE NOCASE,
	Forum_Ad_2 TEXT COLLATE NOCASE,
	Forum_Ad_3 TEXT COLLATE NOCASE,
	Forum_Ad_4 TEXT COLLATE NOCASE,
	Forum_Ad_5 TEXT COLLATE NOCASE,
	Maxpost_Date DATETIME DEFAULT (datetime('now','localtime')),
	Maxpost_Num INT DEFAULT 0,
	Maxonline_Date DATETIME DEFAULT (datetime('now','localtime')),
	Maxonline_Num INT DEFAULT 0,
	BadWords TEXT COLLATE NOCASE,
	BadWords_Replace TEXT COLLATE NOCASE,
	Install_Date DATETIME DEFAULT (datetime('now','localtime')),
	Forum_PostNum INT DEFAULT 0,
	Forum_ThreadNum INT DEFAULT 0,
	Forum_UserNum INT DEFAULT 0,
	Forum_UploadNum INT DEFAULT 0,
	Forum_TodayNum INT DEFAULT 0,
	Forum_YesterdayNum INT DEFAULT 0,
	Forum_NewUser TEXT COLLATE NOCASE,
	Forum_FavNum INT DEFAULT 0,
	Forum_TopNum INT DEFAULT 0
);

-- 用户组（UA 为 45 项逗号分隔的权限串）
CREATE TABLE torralin_UserGroup (
	UserGroupID INTEGER PRIMARY KEY AUTOINCREMENT,
	ParentGID INT DEFAULT 0,
	UserTitle TEXT COLLATE NOCASE,
	MinArticle INT DEFAULT 0,
	TitlePic TEXT COLLATE NOCASE,
	MiniPic TEXT COLLATE NOCASE,
	MiniTitle TEXT COLLATE NOCASE,
	MiniStyle TEXT COLLATE NOCASE,
	UA TEXT COLLATE NOCASE,
	[Order] INT DEFAULT 0
);

-- 会员
CREATE TABLE torralin_User (
	UserID INTEGER PRIMARY KEY AUTOINCREMENT,
	UserName TEXT COLLATE NOCASE,
	UserPassword TEXT COLLATE NOCASE,
	UserEmail TEXT COLLATE NOCASE,
	UserGroupID INT DEFAULT 0,
	UserTitle TEXT COLLATE NOCASE,
	TitlePic TEXT COLLATE NOCASE,
	Article INT DEFAULT 0,
	reann INT DEFAULT 0,
	Sex INT DEFAULT 0,
	homepage TEXT COLLATE NOCASE,
	face TEXT COLLATE NOCASE,
	face_Width INT DEFAULT 0,
	face_Height INT DEFAULT 0,
	addDate DATETIME DEFAULT (datetime('now','localtime')),
	logins INT DEFAULT 0,
	lastlogin DATETIME,
	thislogin DATETIME,
	birthday TEXT COLLATE NOCASE,
	Oicq TEXT COLLATE NOCASE,
	icq TEXT COLLATE NOCASE,
	msn TEXT COLLATE NOCASE,
	aim TEXT COLLATE NOCASE,
	yim TEXT COLLATE NOCASE,
	job TEXT COLLATE NOCASE,
	location TEXT COLLATE NOCASE,
	interest TEXT COLLATE NOCASE,
	underwrite TEXT COLLATE NOCASE,
	UserDel INT DEFAULT 0,
	UserFav INT DEFAULT 0,
	UserMP TEXT COLLATE NOCASE,
	TimeSpan INT DEFAULT 0,
	lockuser INT DEFAULT 0,
	NewSms INT DEFAULT 0,
	sms INT DEFAULT 0,
	TodaySms INT DEFAULT 0,
	TodayUpload INT DEFAULT 0,
	TodayPost INT DEFAULT 0,
	LastPost DATETIME,
	Question TEXT COLLATE NOCASE,
	Answer TEXT COLLATE NOCASE,
	UserLastIP TEXT COLLATE NOCASE,
	UserThisIP TEXT COLLATE NOCASE,
	UserWealth INT DEFAULT 0,
	UserEP INT DEFAULT 0,
	UserCP INT DEFAULT 0,
	ActiveExpires DATETIME,
	ActiveCode TEXT COLLATE NOCASE DEFAULT '',
	ActivePwd TEXT COLLATE NOCASE
);
CREATE INDEX IX_User_UserName ON torralin_User (UserName);

-- 分类
CREATE TABLE torralin_Class (
	ClassID INTEGER PRIMARY KEY AUTOINCREMENT,
	ClassTitle TEXT COLLATE NOCASE,
	Child INT DEFAULT 0,
	ClassMode INT DEFAULT 0,
	[Order] INT DEFAULT 0
);

-- 版面（ClassID 小于 0 时为 -上级版面ID）
CREATE TABLE torralin_Board (
	BoardID INTEGER PRIMARY KEY AUTOINCREMENT,
	ClassID INT DEFAULT 0,
	RootCID INT DEFAULT 0,
	BoardTitle TEXT COLLATE NOCASE,
	BoardInfo TEXT COLLATE NOCASE,
	BoardMaster TEXT COLLATE NOCASE,
	BoardPic TEXT COLLATE NOCASE,
	[Order] INT DEFAULT 0,
	ClassMode INT DEFAULT 0,
	UA TEXT COLLATE NOCASE DEFAULT '0|24,1,1,1,1,gif|jpg|jpeg|png|bmp|zip|rar,,0,,0',
	LastPost TEXT COLLATE NOCASE DEFAULT '$$$',
	Child INT DEFAULT 0,
	TopicNum INT DEFAULT 0,
	ReNum INT DEFAULT 0,
	TodayNum INT DEFAULT 0,
	TopNum INT DEFAULT 0,
	Lock INT DEFAULT 0
);

-- 主题
CREATE TABLE torralin_Thread (
	ThreadID INTEGER PRIMARY KEY AUTOINCREMENT,
	BoardID INT DEFAULT 0,
	Topic TEXT COLLATE NOCASE,
	Reads INT DEFAULT 0,
	Recount INT DEFAULT 0,
	IsVote INT DEFAULT 0,
	IsFav INT DEFAULT 0,
	IsLock INT DEFAULT 0,
	PostTable TEXT COLLATE NOCASE,
	Flag TEXT COLLATE NOCASE,
	Author TEXT COLLATE NOCASE,
	AuthorID INT DEFAULT 0,
	AuthorIP TEXT COLLATE NOCASE,
	TopMode INT DEFAULT 0,
	LastPost TEXT COLLATE NOCASE,
	Score TEXT COLLATE NOCASE,
	Category INT DEFAULT 0,
	Adddate DATETIME DEFAULT (datetime('now','localtime')),
	LastreDate DATETIME DEFAULT (datetime('now','localtime')),
	VoteTotal INT DEFAULT 0,
	FilePic TEXT COLLATE NOCASE,
	Emot TEXT COLLATE NOCASE
);

-- 版面主题索引（分页键 ThreadIndexID）
CREATE TABLE torralin_ThreadIndex (
	ThreadIndexID INTEGER PRIMARY KEY AUTOINCREMENT,
	ThreadID INT DEFAULT 0,
	BoardID INT DEFAULT 0,
	Category INT DEFAULT 0,
	IsHide INT DEFAULT 0
);

-- 置顶（BoardID 0 为总置顶，Flag 为逗号分隔的主题ID）
CREATE TABLE torralin_ThreadTop (
	BoardID INT PRIMARY KEY,
	Flag TEXT COLLATE NOCASE
);

-- 帖子数据表列表
CREATE TABLE torralin_TableList (
	Table_Name TEXT COLLATE NOCASE,
	Table_String TEXT COLLATE NOCASE
);

-- 帖子数据表（结构同 A_TableList 的建表语句）
CREATE TABLE torralin_bbs1 (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	BoardID INT DEFAULT 0,
	ParentID INT DEFAULT 0,
	RootID INT DEFAULT 0,
	Topic TEXT COLLATE NOCASE,
	Body TEXT COLLATE NOCASE,
	Author TEXT COLLATE NOCASE,
	AuthorID INT DEFAULT 0,
	AuthorIP TEXT COLLATE NOCASE,
	Adddate DATETIME DEFAULT (datetime('now','localtime')),
	EmailFlag INT DEFAULT 0,
	SmsFlag INT DEFAULT 0,
	SignFlag INT DEFAULT 0,
	Emot TEXT COLLATE NOCASE,
	PostBuyUser TEXT COLLATE NOCASE,
	Length INT DEFAULT 0,
	Flag INT DEFAULT 0,
	AuditFlag INT DEFAULT 0,
	Score TEXT COLLATE NOCASE
);
CREATE INDEX IX_bbs1_RootID ON torralin_bbs1 (RootID);

-- 附件（File_bbsID：0 未使用，-1 头像，大于 0 为帖子ID）
CREATE TABLE torralin_UpFile (
	File_ID INTEGER PRIMARY KEY AUTOINCREMENT,
	File_BoardID INT DEFAULT 0,
	File_Name TEXT COLLATE NOCASE,
	File_Ext TEXT COLLATE NOCASE,
	File_Uploader TEXT COLLATE NOCASE,
	File_UploaderID INT DEFAULT 0,
	File_Size INT DEFAULT 0,
	File_bbsID INT DEFAULT 0,
	Real_Name TEXT COLLATE NOCASE,
	File_Type TEXT COLLATE NOCASE,
	File_Info TEXT COLLATE NOCASE,
	File_ViewCount INT DEFAULT 0,
	File_Adddate DATETIME DEFAULT (datetime('now','localtime'))
);

-- 短消息
CREATE TABLE torralin_Message (
	MessageID INTEGER PRIMARY KEY AUTOINCREMENT,
	Sender TEXT COLLATE NOCASE,
	Incept TEXT COLLATE NOCASE,
	Topic TEXT COLLATE NOCASE,
	Body TEXT COLLATE NOCASE,
	Adddate DATETIME DEFAULT (datetime('now','localtime')),
	IsRead INT DEFAULT 0,
	IsOutBox INT DEFAULT 0,
	IsSendBox INT DEFAULT 0,
	IsSaveBox INT DEFAULT 0
);

-- 好友
CREATE TABLE torralin_Friend (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	UserID INT DEFAULT 0,
	FriendID INT DEFAULT 0
);

-- 投票（id 为主题ID；vote 为选项 "a|b"，votedata 为各项票数 "0|0"）
CREATE TABLE torralin_Vote (
	voteid INTEGER PRIMARY KEY AUTOINCREMENT,
	id INT DEFAULT 0,
	vote TEXT COLLATE NOCASE,
	votedata TEXT COLLATE NOCASE,
	votetype INT DEFAULT 0,
	voters INT DEFAULT 0,
	timeout DATETIME,
	votetitle TEXT COLLATE NOCASE,
	lockvote INT DEFAULT 0
);

-- 投票记录
CREATE TABLE torralin_VoteUser (
	VoteID INT DEFAULT 0,
	UserID INT DEFAULT 0,
	VoteOption TEXT COLLATE NOCASE,
	VoteDate DATETIME DEFAULT (datetime('now','localtime'))
);

-- 公告（BoardID 0 为全站，小于 0 为 -分类ID）
CREATE TABLE torralin_Affiche (
	AfficheID INTEGER PRIMARY KEY AUTOINCREMENT,
	BoardID INT DEFAULT 0,
	Topic TEXT COLLATE NOCASE,
	Body TEXT COLLATE NOCASE,
	UserName TEXT COLLATE NOCASE,
	Adddate DATETIME DEFAULT (datetime('now','localtime'))
);

-- 后台管理员
CREATE TABLE torralin_Admin (
	AdminID INTEGER PRIMARY KEY AUTOINCREMENT,
	AdminUser TEXT COLLATE NOCASE,
	AdminPass TEXT COLLATE NOCASE,
	UserName TEXT COLLATE NOCASE,
	LastLogin DATETIME,
	LastLoginIP TEXT COLLATE NOCASE
);

-- 锁定IP段（ip1、ip2 为 IP 数值减 1）
CREATE TABLE torralin_LockIP (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	ip1 BIGINT DEFAULT 0,
	ip2 BIGINT DEFAULT 0,
	sip1 TEXT COLLATE NOCASE,
	sip2 TEXT COLLATE NOCASE
);

-- 友情链接
CREATE TABLE torralin_bbsLink (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Type INT DEFAULT 0,
	[Object] TEXT COLLATE NOCASE,
	Link TEXT COLLATE NOCASE,
	LinkWord TEXT COLLATE NOCASE
);

-- ===================== 初始数据 =====================

-- Forum_Info：Logo|||Logo链接|||论坛名称|||管理员邮箱
-- Forum_Settings（29 项）：0 Session超时(分) 1 在线过期(分) 2 头像上传(KB) 3 每页主题 4 每页用户 5 投票项数
--   6 每页搜索结果 7 每页帖子 8 SMTP服务器(主机:端口) 9 注册时段(开始|结束) 10 关闭论坛 11 当前帖子表
--   12 服务器时区 13 热门回复数 14 水印(开启|图片|位置) 15 显示IP来源 16 注册邮件激活 17 找回密码邮件验证
--   18 下载远程图片(开启|排除域名) 19 SQL调试 20 积分规则 21 主题分类 22 附件下载限速(KB)
--   23 注册邮件 24 注册短信 25 修改资料邮件 26 修改资料短信 27 回复邮件 28 回复短信
-- 积分规则：注册/登录/发帖/回帖/精华/删除 各三项（金钱$经验$魅力 按 Wealth 6 项、EP 6 项、CP 6 项排列）$版面ID(0 为默认)
-- Forum_Folders：附件|||上传头像|||表情|||文件类型图标|||头像库|||脚本|||图片与样式
INSERT INTO torralin_Config (
	Forum_Info, Forum_Settings, Forum_Folders,
	Forum_Ad_1, Forum_Ad_2, Forum_Ad_3, Forum_Ad_4, Forum_Ad_5,
	Maxpost_Date, Maxpost_Num, Maxonline_Date, Maxonline_Num,
	BadWords, BadWords_Replace, Install_Date,
	Forum_PostNum, Forum_ThreadNum, Forum_UserNum, Forum_UploadNum, Forum_TodayNum, Forum_YesterdayNum,
	Forum_NewUser, Forum_FavNum, Forum_TopNum
) VALUES (
	'images/logo.gif|||Default.aspx|||ixdavan论坛|||admin@localhost',
	'20|||20|||100|||20|||20|||10|||20|||10|||127.0.0.1:2525|||0|24|||0|||torralin_bbs1|||8|||10|||0||0|||1|||0|||1|||0|127.0.0.1|||0|||100$2$5$3$20$10$10$1$2$1$10$5$10$1$2$1$10$5$0||||||100|||1|||0|||0|||0|||1|||1',
	'UploadFile|||UploadFace|||images/emot|||images/ext|||images/face|||inc|||images',
	'', '', '', '', '',
	datetime('now','localtime'), 0, datetime('now','localtime'), 0,
	'他妈的|操你妈', '***|***', datetime('now','localtime'),
	0, 0, 1, 0, 0, 0,
	'admin', 0, 0
);

-- 用户组：前两个顶层组（按 Order）依次为游客组与注册会员组；会员等级为会员组的下级组；管理员组为另一顶层组。
-- UA 各项：0 受版面设置限制 1 浏览论坛 2 浏览版面 3 浏览主题 4 浏览精华 5 发主题 6 回复 7 发投票 8 标题颜色
--   9 图片标签 10 HTML 11 单次上传数 12 每日上传数 13 上传类型 14 上传大小(KB) 15 搜索 16 快速回复 17 在线列表
--   18 查看IP 19 管理员 20 超级版主 21 版主 22 发邮件 23 发短信 24 发帖间隔(秒) 25 每日发帖数 26 下载附件
--   27 查看资料 28 编辑自己帖子 29 删除自己帖子 30 参与投票 31 每日短信数 32 短信箱容量
--   33 UBB 34 Flash 35 QuickTime 36 WMV 37 Real 38 金钱帖 39 经验帖 40 魅力帖 41 文章数帖 42 回复可见帖 43 购买帖 44 引用附件
INSERT INTO torralin_UserGroup (UserGroupID, ParentGID, UserTitle, MinArticle, TitlePic, MiniPic, MiniTitle, MiniStyle, UA, [Order]) VALUES
	(1, 0, '游客', 0, '', '', '游客', '{0}',
	 '1,1,1,1,1,0,0,0,0,0,0,0,0,,0,1,0,1,0,0,0,0,0,0,0,0,0,1,0,0,0,0,0,1,0,0,0,0,0,0,0,0,0,0,0', 1),
	(2, 0, '注册会员', 0, '', '', '会员', '{0}',
	 '1,1,1,1,1,1,1,1,0,1,0,5,20,gif|jpg|jpeg|png|bmp|zip|rar|txt,500,1,1,1,0,0,0,0,1,1,0,100,1,1,1,0,1,20,50,1,0,0,0,0,1,1,1,1,1,1,1', 2),
	(3, 0, '管理员', 0, '', '', '管理员', '<b>{0}</b>',
	 '0,1,1,1,1,1,1,1,1,1,1,20,200,gif|jpg|jpeg|png|bmp|zip|rar|txt|doc|pdf,2048,1,1,1,1,1,1,1,1,1,0,0,1,1,1,1,1,200,500,1,1,1,1,1,1,1,1,1,1,1,1', 3),
	(4, 2, '新手上路', 0, '', '', '新手', '{0}',
	 '1,1,1,1,1,1,1,1,0,1,0,5,20,gif|jpg|jpeg|png|bmp|zip|rar|txt,500,1,1,1,0,0,0,0,1,1,0,100,1,1,1,0,1,20,50,1,0,0,0,0,1,1,1,1,1,1,1', 4),
	(5, 2, '中级会员', 100, '', '', '中级会员', '{0}',
	 '1,1,1,1,1,1,1,1,1,1,0,10,50,gif|jpg|jpeg|png|bmp|zip|rar|txt,1024,1,1,1,0,0,0,0,1,1,0,200,1,1,1,1,1,50,100,1,1,0,0,0,1,1,1,1,1,1,1', 5);

-- 管理员会员：admin / admin888（UserPassword 为 32 位大写 MD5，同 HashPasswordForStoringInConfigFile）
INSERT INTO torralin_User (UserName, UserPassword, UserEmail, UserGroupID, UserTitle, TitlePic, Sex, homepage, face, face_Width, face_Height,
	addDate, birthday, TimeSpan, lockuser, Question, Answer, UserLastIP, UserThisIP, ActiveCode)
VALUES ('admin', '7FEF6171469E80D32C0559F88B377245', 'admin@localhost', 3, '管理员', '', 1, '', '', 64, 64,
	datetime('now','localtime'), '', 8, 0, '', '', '127.0.0.1', '127.0.0.1', '');

-- 后台帐号：admin / admin888
INSERT INTO torralin_Admin (AdminUser, AdminPass, UserName) VALUES ('admin', '7FEF6171469E80D32C0559F88B377245', 'admin');

-- 当前帖子表
INSERT INTO torralin_TableList (Table_Name, Table_String) VALUES ('torralin_bbs1', '帖子数据表1');

-- 一个分类和其中一个版面（发帖、投票、附件的测试用）
INSERT INTO torralin_Class (ClassID, ClassTitle, Child, ClassMode, [Order]) VALUES (1, '默认分类', 1, 0, 1);
INSERT INTO torralin_Board (BoardID, ClassID, RootCID, BoardTitle, BoardInfo, BoardMaster, BoardPic, [Order]) VALUES (1, 1, 1, '默认版面', '', '', '', 1);

-- 有发帖间隔（60 秒）的会员组（顶层组，不参与按文章数升级）
INSERT INTO torralin_UserGroup (UserGroupID, ParentGID, UserTitle, MinArticle, TitlePic, MiniPic, MiniTitle, MiniStyle, UA, [Order]) VALUES
	(6, 0, '限时会员', 0, '', '', '限时会员', '{0}',
	 '1,1,1,1,1,1,1,1,0,1,0,5,20,gif|jpg|jpeg|png|bmp|zip|rar|txt,500,1,1,1,0,0,0,0,1,1,60,100,1,1,1,0,1,20,50,1,0,0,0,0,1,1,1,1,1,1,1', 6);

COMMIT;
