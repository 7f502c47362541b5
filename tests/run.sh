#!/usr/bin/env bash
# The project's test command: installs what it needs from Debian, builds every project, starts a
# ZooKeeper server on the address in ZK_TEST_SERVER (127.0.0.1:2181 by default), seeds the nodes
# the tests use, runs the tests and stops the server whatever the result.
set -euo pipefail
cd "$(dirname "$0")/.."
export ZK_TEST_SERVER="${ZK_TEST_SERVER:-127.0.0.1:2181}"
host="${ZK_TEST_SERVER%:*}"
port="${ZK_TEST_SERVER##*:}"

apt-get update -qq
apt-get install -y -qq mono-devel zookeeper libzookeeper-mt2 >/dev/null
dotnet build

dir=$(mktemp -d)
cat >"$dir/zoo.cfg" <<CFG
tickTime=2000
dataDir=$dir/data
clientPort=$port
clientPortAddress=$host
4lw.commands.whitelist=*
admin.enableServer=false
CFG
java -cp "/etc/zookeeper/conf:/usr/share/java/*" org.apache.zookeeper.server.ZooKeeperServerMain "$dir/zoo.cfg" >"$dir/server.log" 2>&1 &
server=$!
trap 'kill $server; wait $server 2>/dev/null || true; rm -rf "$dir"' EXIT

for i in $(seq 60); do
  (exec 3<>"/dev/tcp/$host/$port" && printf ruok >&3 && grep -q imok <&3) 2>/dev/null && break
  [ "$i" -lt 60 ] || { cat "$dir/server.log"; exit 1; }
  sleep 1
done

digest=$(printf amy:secret | openssl sha1 -binary | base64)
/usr/share/zookeeper/bin/zkCli.sh -server "$ZK_TEST_SERVER" >/dev/null 2>&1 <<SEED
create /ls
create /ls/b
create /ls/a
create /ls/a/x
create /get hello
create /empty
create /set old
create /acl x
create /acl/c y
create /q x
setquota -n 5 /q
create /s x digest:amy:$digest:cdrwa
SEED

dotnet test --no-build
