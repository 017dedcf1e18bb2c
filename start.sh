#!/bin/bash
# 启动 ixdavan 论坛：./start.sh [端口]（默认 8080，也可用环境变量 PORT）。
# 需要时编译（dotnet build），缺少数据库时用 site/App_Data/*.sql 生成（不覆盖已有的 .mdb），
# 启动 fastcgi-mono-server4 与 nginx（均只监听 127.0.0.1），等站点可以访问后打印地址，
# 留在前台直到被结束；退出时停止两个服务。
# 环境变量：SITE_DIR 站点目录（默认 site/），RUN_DIR 运行目录（默认 run/<端口>/，放 nginx 配置、pid、日志与临时文件），
# FCGI_PORT fastcgi 端口（默认 端口+1000，被占用时向上找空闲端口）。
set -e

ROOT=$(cd "$(dirname "$0")" && pwd)
PORT=${1:-${PORT:-8080}}
SITE=$(cd "${SITE_DIR:-$ROOT/site}" && pwd)
RUN=${RUN_DIR:-$ROOT/run/$PORT}

port_busy() {
	(exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

if port_busy "$PORT"; then
	echo "start.sh: port $PORT is already in use" >&2
	exit 1
fi

# 编译：site/bin/ixdavan.dll 不存在或旧于任何 src/stubs 的 .cs 或项目文件时
DLL=$ROOT/site/bin/ixdavan.dll
if [ ! -f "$DLL" ] || [ -n "$(find "$ROOT/src" "$ROOT/stubs" -name '*.cs' -newer "$DLL" -print -quit 2>/dev/null)" ] || [ "$ROOT/ixdavan.csproj" -nt "$DLL" ]; then
	echo "start.sh: building ..."
	dotnet build "$ROOT/ixdavan.csproj" -nologo -v q
fi

# 数据库：缺少时由 SQL 脚本生成
make_db() {
	if [ ! -f "$SITE/App_Data/$1" ]; then
		rm -f "$SITE/App_Data/$1.tmp"
		sqlite3 "$SITE/App_Data/$1.tmp" < "$SITE/App_Data/$2"
		mv "$SITE/App_Data/$1.tmp" "$SITE/App_Data/$1"
		echo "start.sh: created App_Data/$1"
	fi
}
make_db ixdavan.mdb ixdavan.sql
make_db ipdb.mdb ipdb.sql

FCGI_PORT=${FCGI_PORT:-$((PORT + 1000))}
while port_busy "$FCGI_PORT"; do
	FCGI_PORT=$((FCGI_PORT + 1))
done

mkdir -p "$RUN/tmp" "$RUN/nginx"
RUN=$(cd "$RUN" && pwd)
NGINX_USER=
if [ "$(id -u)" = 0 ]; then
	NGINX_USER="user root;"
fi

cat > "$RUN/nginx.conf" <<EOF
$NGINX_USER
daemon off;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {
	worker_connections 256;
}
http {
	include /etc/nginx/mime.types;
	default_type application/octet-stream;
	access_log $RUN/nginx-access.log;
	client_body_temp_path $RUN/nginx/client_body;
	fastcgi_temp_path $RUN/nginx/fastcgi;
	proxy_temp_path $RUN/nginx/proxy;
	uwsgi_temp_path $RUN/nginx/uwsgi;
	scgi_temp_path $RUN/nginx/scgi;
	client_max_body_size 50m;

	server {
		listen 127.0.0.1:$PORT;
		server_name localhost;
		root $SITE;
		index Default.aspx;

		# 同 ASP.NET 的禁止访问项：App_Data、bin 及 .config/.ascx/.cs 等文件
		location ~* ^/(App_Data|bin)(/|\$) {
			return 404;
		}
		location ~* \.(config|ascx|cs|mdb|sql)\$ {
			return 404;
		}

		location ~* \.(aspx|asmx|ashx|axd)\$ {
			fastcgi_index Default.aspx;
			fastcgi_pass 127.0.0.1:$FCGI_PORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			# 请求的主机名 (Request.Url 与 UrlReferrer 同源才允许下载附件)
			fastcgi_param SERVER_NAME \$host;
		}

		# Web 服务的 HTTP POST/GET 调用：ForumServices.asmx/方法名
		location ~* ^(.+\.asmx)(/.*)\$ {
			fastcgi_split_path_info ^(.+\.asmx)(/.*)\$;
			fastcgi_pass 127.0.0.1:$FCGI_PORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO \$fastcgi_path_info;
		}
	}
}
EOF

FCGI_PID=
NGINX_PID=
stop() {
	trap - EXIT INT TERM
	[ -n "$NGINX_PID" ] && kill "$NGINX_PID" 2>/dev/null
	[ -n "$FCGI_PID" ] && kill "$FCGI_PID" 2>/dev/null
	wait 2>/dev/null
	exit "${1:-0}"
}
trap 'stop 1' INT TERM
trap 'stop $?' EXIT

# Mono 的 ASP.NET 临时与影子复制文件放在运行目录
export TMPDIR=$RUN/tmp
export HOME=${HOME:-$RUN}
[ -w "$HOME" ] || export HOME=$RUN
export XDG_CONFIG_HOME=$RUN/tmp
# Mono 的 FileSystemWatcher 每个监视占一个 inotify 实例（每用户默认最多 128 个），用完后不再发现
# web.config、Skins.config、Page.config、Language.config 的改动；改用 Mono 的托管（轮询）实现
export MONO_MANAGED_WATCHER=${MONO_MANAGED_WATCHER:-1}

fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
	/logfile="$RUN/fastcgi.log" /loglevels=Standard > "$RUN/fastcgi.out" 2>&1 &
FCGI_PID=$!
nginx -p "$RUN" -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf" &
NGINX_PID=$!

# 等待站点应答（首次请求时 Mono 编译页面，较慢）
URL=http://127.0.0.1:$PORT/
i=0
while :; do
	if ! kill -0 "$FCGI_PID" 2>/dev/null || ! kill -0 "$NGINX_PID" 2>/dev/null; then
		echo "start.sh: a server stopped; see $RUN/fastcgi.out and $RUN/nginx-error.log" >&2
		exit 1
	fi
	code=$(curl -s -o /dev/null -m 60 -w '%{http_code}' "$URL" || true)
	case "$code" in
		000|502|503|504) ;;
		*) break ;;
	esac
	i=$((i + 1))
	if [ $i -ge 180 ]; then
		echo "start.sh: the site did not answer at $URL" >&2
		exit 1
	fi
	sleep 1
done

echo "ixdavan forum: $URL"

# 留在前台，任一服务结束即退出
wait -n "$FCGI_PID" "$NGINX_PID" || true
