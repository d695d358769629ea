#!/usr/bin/env bash
# Installs and builds, starts what the tests need (PostgreSQL with the schema, the site and its mail receiver),
# runs the xunit tests under Mono and ends with a line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/install.sh
FRESH_DB=1 bash scripts/db.sh
SKIP_BUILD=1 SKIP_DB=1 bash scripts/start.sh
PORT=8081 SMTP_PORT=2525 SITE=site-maintenance MAINTENANCE=true SKIP_BUILD=1 SKIP_DB=1 bash scripts/start.sh
rm -f /tmp/lorvavex-tests.xml
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
mono "$runner" tests/LorvaVex.Tests/bin/Debug/LorvaVex.Tests.dll -noshadow -xml /tmp/lorvavex-tests.xml
code=$?
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('/tmp/lorvavex-tests.xml').getroot().find('assembly')
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
PY
exit $code
