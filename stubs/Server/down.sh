#!/usr/bin/env bash
# Stands in for the lab's web server stop: ends the server that up.sh started, by its PID.
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
pid_file="$here/.run/server.pid"
[ -f "$pid_file" ] || exit 0
exec 9>"$here/.run/lock" && flock 9
pid="$(cat "$pid_file")"
if kill -0 "$pid" 2>/dev/null; then
  kill "$pid"
  for _ in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
fi
rm -f "$pid_file"
