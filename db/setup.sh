#!/usr/bin/env bash
# 启动本机PostgreSQL，建立gap角色和gap库，重新载入样例矿井（db/gap_sample.sql）
set -euo pipefail
cd "$(dirname "$0")"
# 无服务器应答时，机器镜像留下的套接字锁文件是旧的，其中的PID可能已属别的进程，会挡住启动
su postgres -c "pg_isready -q" || [ $? -ne 2 ] || rm -f /var/run/postgresql/.s.PGSQL.5432.lock
pg_ctlcluster 15 main start 2>/dev/null || pg_ctlcluster 15 main status >/dev/null
until su postgres -c "pg_isready -q"; do sleep 0.5; done
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname='gap'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"CREATE ROLE gap LOGIN PASSWORD 'gap'\""
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname='gap'\"" | grep -q 1 \
  || su postgres -c "createdb -O gap gap"
PGPASSWORD=gap psql -q -h localhost -U gap -d gap -v ON_ERROR_STOP=1 -f gap_sample.sql
echo "sample mine loaded into database gap on localhost:5432"
