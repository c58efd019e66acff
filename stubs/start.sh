#!/usr/bin/env bash
# Stand-in start: runs the stand-in servers, then the app in the stand-in phone through them.
# Arguments and standard input go to the phone host; the server's log goes to $SERVER_LOG.
root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
cd "$root" || exit 1
server=stubs/Server/bin/Debug/net10.0/SeldaDex.Server.dll
phone=stubs/PhoneHost/bin/Debug/net10.0/PhoneHost.dll
port=8642
log="${SERVER_LOG:-${TMPDIR:-/tmp}/standin-server.log}"
# What the server was given (uids, device ids, tokens, posts) stays beside the phone's data for the next start.
data="${PHONE_DATA:-phone-data}"
state="${data%/}.server-state.json"

# Build when an output is missing or a source is newer than it.
if [ ! -f "$server" ] || [ ! -f "$phone" ] || [ -n "$(find src stubs -newer "$phone" -type f \
    \( -name '*.cs' -o -name '*.xaml' -o -name '*.csproj' -o -name '*.resx' -o -path 'stubs/Server/data/*' \) -not -path '*/bin/*' -not -path '*/obj/*' -print -quit)" ]; then
  dotnet build SeldaDex.sln -v q >&2 || exit 1
fi

dotnet "$server" --urls "http://127.0.0.1:$port" --state "$state" </dev/null >"$log" 2>&1 &
server_pid=$!
trap 'kill "$server_pid" 2>/dev/null; wait "$server_pid" 2>/dev/null' EXIT
trap 'exit 130' INT TERM

# Wait until the server answers HTTP.
for _ in $(seq 150); do
  if ( exec 3<>"/dev/tcp/127.0.0.1/$port" && printf 'GET /analytics/check_update?version=0.0 HTTP/1.0\r\n\r\n' >&3 &&
       read -r -t 2 line <&3 && [[ $line == HTTP/* ]] ) 2>/dev/null; then
    ready=1; break
  fi
  kill -0 "$server_pid" 2>/dev/null || break
  sleep 0.1
done
if [ -z "$ready" ]; then echo "stand-in server did not start (see $log)" >&2; exit 1; fi

http_proxy="http://127.0.0.1:$port" WEIBO_API="http://api.weibo.com/" dotnet "$phone" "$@"
