#!/usr/bin/env bash
# Active Directory stand-in (see README): starts slapd on 127.0.0.1:<port> with the schema and the
# users of this folder, its database and pid file in <run dir> (made anew). Prints the pid.
# Usage: start.sh <port> <run dir>; stop with: kill $(cat <run dir>/slapd.pid)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="$1"
dir="$2"
rm -rf "$dir"
mkdir -p "$dir/db"
sed -e "s|@DIR@|$dir|g" -e "s|@SCHEMA@|$here|g" "$here/slapd.conf" > "$dir/slapd.conf"
slapadd -q -f "$dir/slapd.conf" -l "$here/users.ldif"
slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:$port/"
for _ in $(seq 50); do
    [ -s "$dir/slapd.pid" ] && break
    sleep 0.1
done
cat "$dir/slapd.pid"
