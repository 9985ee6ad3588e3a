#!/bin/bash
# Stand-in for a SharePoint 2010 farm: lays a fresh copy of stubs/farm in a folder, puts the built
# filter in its site's bin, writes the two registry values SharePoint's setup writes (Mono's
# registry) and serves the site with Mono's ASP.NET (fastcgi-mono-server4 behind nginx) on
# 127.0.0.1:$PORT (default 8080; the FastCGI server takes PORT+1).
#   stubs/farm.sh [folder]         start a farm in folder (default: a new temporary folder)
#   stubs/farm.sh --stop folder    stop the farm started in folder
set -euo pipefail
repo=$(cd "$(dirname "$0")/.." && pwd)

if [ "${1:-}" = "--stop" ]; then
    for pidfile in "$2"/run/*.pid; do
        [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
    done
    exit 0
fi

port=${PORT:-8080}
farm=${1:-$(mktemp -d)}
mkdir -p "$farm"
farm=$(cd "$farm" && pwd)
site=$farm/VirtualDirectories/80
bin=Debug/net48

for project in 001_RegisterFilter/RegisterFilter 002_ConfigApp/ConfigApp 003_comcydalixSharepoint/PINsafeSharepointFilter; do
    ls "$repo/$(dirname $project)/bin/$bin/$(basename $project)".* > /dev/null 2>&1 || dotnet build -v q "$repo/$project.csproj" > /dev/null
done

rm -rf "$farm/VirtualDirectories" "$farm/WebServices" "$farm/run"
cp -r "$repo/stubs/farm/." "$farm/"
mkdir -p "$site/bin" "$farm/run"
cp "$repo/003_comcydalixSharepoint/bin/$bin/"{PINsafeClient,PINsafeSharepointFilter}.dll "$site/bin/"

registry="/etc/mono/registry/LocalMachine/software/microsoft/shared tools/web server extensions/14.0"
mkdir -p "$registry/wss"
echo '<values><value name="CentralAdministrationUrl" type="string">http://localhost:2010/</value></values>' > "$registry/wss/values.xml"
echo "<values><value name=\"Location\" type=\"string\">$farm\\</value></values>" > "$registry/values.xml"

cat > "$farm/run/nginx.conf" <<NGINX
pid $farm/run/nginx.pid;
error_log $farm/run/nginx.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_index default.aspx;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
NGINX
nohup fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) > "$farm/run/fastcgi.log" 2>&1 &
echo $! > "$farm/run/fastcgi.pid"
nginx -c "$farm/run/nginx.conf"

for i in $(seq 60); do
    curl -sf -o /dev/null "http://127.0.0.1:$port/" && break
    sleep 1
done

run="MONO_IOMAP=all PATH=\"$repo/stubs:\$PATH\" mono"
cat <<TEXT
Farm: $farm
Site: http://127.0.0.1:$port/
Register:  $run "$repo/001_RegisterFilter/bin/$bin/RegisterFilter.exe" '$farm/VirtualDirectories\\80'
Configure: $run "$repo/002_ConfigApp/bin/$bin/ConfigApp.exe" '$farm/VirtualDirectories\\80'
Uninstall: $run "$repo/001_RegisterFilter/bin/$bin/RegisterFilter.exe" -u '$farm/VirtualDirectories\\80'
Stop:      $0 --stop '$farm'
TEXT
