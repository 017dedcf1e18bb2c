-- ixdavan 论坛 IP 来源数据库（access_ipdb_path）。
-- start.sh 用 sqlite3 生成 ipdb.mdb。Global.LookAddress 以 “IP数值-1” 查找 StartIP<=值<=EndIP，
-- 故 StartIP、EndIP 也按 “IP数值-1” 存放；127.0.0.1 在查找前被换成 192.168.0.1。

PRAGMA encoding = 'UTF-8';

BEGIN TRANSACTION;

CREATE TABLE torralin_IPData (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	StartIP BIGINT DEFAULT 0,
	EndIP BIGINT DEFAULT 0,
	Country TEXT COLLATE NOCASE,
	[Local] TEXT COLLATE NOCASE
);
CREATE INDEX IX_IPData_StartIP ON torralin_IPData (StartIP, EndIP);

-- 127.0.0.0 - 127.255.255.255
INSERT INTO torralin_IPData (StartIP, EndIP, Country, [Local]) VALUES (2130706431, 2147483646, '本机', '本机地址');
-- 192.168.0.0 - 192.168.255.255
INSERT INTO torralin_IPData (StartIP, EndIP, Country, [Local]) VALUES (3232235519, 3232301054, '局域网', '本机或内部网');
-- 10.0.0.0 - 10.255.255.255
INSERT INTO torralin_IPData (StartIP, EndIP, Country, [Local]) VALUES (167772159, 184549374, '局域网', '内部网');

COMMIT;
