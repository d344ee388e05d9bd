#!/usr/bin/env bash
# 启动站点: SQL Server 替身 (stubs/sqlserver, 127.0.0.1:14331)、fastcgi-mono-server4 (127.0.0.1:9000)
# 和 nginx (127.0.0.1:8080); Ctrl-C 或 TERM 时全部停止。
set -eu
site=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$site/../.." && pwd)
dotnet build "$root/drarara/drarara.csproj" -o "$site/bin" -nologo -v q
dotnet build "$root/stubs/sqlserver/sqlserver.csproj" -nologo -v q
mkdir -p "$site/App_Data/tmp"
pids=()
stop() { kill "${pids[@]}" 2>/dev/null || true; wait 2>/dev/null || true; }
trap stop EXIT
trap 'exit 0' INT TERM
dotnet "$root/stubs/sqlserver/bin/Debug/net10.0/SqlServerStandIn.dll" 14331 "$site/App_Data/site.db" & pids+=($!)
fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:9000 & pids+=($!)
nginx -p "$site/" -c nginx.conf & pids+=($!)
echo "site: http://127.0.0.1:8080/app/example.ashx and /app/run.axd"
wait -n
