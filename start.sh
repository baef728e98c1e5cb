#!/usr/bin/env bash
# 构建并启动管理站点：SQL Server 替身（stubs/，127.0.0.1:14330）、fastcgi-mono-server4（127.0.0.1:9000）
# 与 nginx（127.0.0.1:8080）。数据库文件在 data/。Ctrl+C 停止全部。
set -e
cd "$(dirname "$0")"
dotnet build src/EvreTix.csproj -nologo -v q
mkdir -p stubs/bin data
mcs -nologo -out:stubs/bin/TdsServer.exe -r:System.Data -r:Mono.Data.Sqlite stubs/TdsServer.cs
export TMPDIR=$(mktemp -d)
chmod 755 "$TMPDIR"
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$TMPDIR"' EXIT
trap 'exit 0' INT TERM
mono stubs/bin/TdsServer.exe 14330 data &
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
sed "s#@ROOT@#$PWD/src#" nginx.conf > "$TMPDIR/nginx.conf"
nginx -p "$TMPDIR/" -c "$TMPDIR/nginx.conf" &
echo "登录地址：http://127.0.0.1:8080/manage/Login.aspx"
wait -n
