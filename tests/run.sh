#!/usr/bin/env bash
# 重新载入样例库，构建全部工程，用xunit控制台运行器在Mono上运行测试
set -euo pipefail
cd "$(dirname "$0")/.."
bash db/setup.sh
dotnet build GAPServer.sln -nologo -v q
PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/GAPServer.Tests/bin/Debug/net48/GAPServer.Tests.dll "$@"
