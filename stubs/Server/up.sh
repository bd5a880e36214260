#!/usr/bin/env bash
# Stands in for the lab's web server start: maps every host in hosts.txt to 127.0.0.1 in /etc/hosts (once), builds the
# server, starts it in the background (PID in .run/server.pid, log in .run/server.log) and waits until it answers.
set -euo pipefail
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
cd "$here"
mkdir -p .run
exec 9>.run/lock && flock 9   # one start or stop at a time
grep -vE '^\s*(#|$)' hosts.txt | while read -r h; do
  grep -qE "^127\.0\.0\.1[[:space:]]+$h([[:space:]]|\$)" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts
done
if [ -f .run/server.pid ] && kill -0 "$(cat .run/server.pid)" 2>/dev/null; then kill "$(cat .run/server.pid)"; while kill -0 "$(cat .run/server.pid)" 2>/dev/null; do sleep 0.3; done; fi
dotnet build -c Release -nologo -v q Server.csproj > .run/build.log 2>&1 || { tail -30 .run/build.log; exit 1; }
rm -f .run/cert.pem
nohup dotnet bin/Release/net10.0/Server.dll > .run/server.log 2>&1 9>&- &
echo $! > .run/server.pid
for _ in $(seq 60); do
  if [ -s .run/cert.pem ] && curl -sf --cacert .run/cert.pem -o /dev/null https://cms-api.example/api/polo/GetData_novar/Tb_City_Select_All_App; then
    echo "lab server up (pid $(cat .run/server.pid)); cert: $here/.run/cert.pem"; exit 0
  fi
  kill -0 "$(cat .run/server.pid)" 2>/dev/null || break
  sleep 1
done
echo "lab server did not come up; log tail:" >&2
tail -30 .run/server.log >&2
exit 1
