#!/usr/bin/env bash
# Serves the sample site (site/) with DevInfoModule on http://127.0.0.1:$DEVINFO_PORT/ (default 8080):
# fastcgi-mono-server4 runs the site, nginx passes the requests to it. Runs until stopped; stops both.
set -e
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
port="${DEVINFO_PORT:-8080}"
site="$here/site"
dll="$here/bin/Debug/net48/WebDevHelper.Server.dll"

[ -f "$dll" ] || dotnet build "$here/WebDevHelper.Server.csproj"
mkdir -p "$site/bin"
# Copied only when it differs: a changed bin/ restarts every copy of the site that is running.
cmp -s "$dll" "$site/bin/WebDevHelper.Server.dll" || cp "$dll" "$site/bin/"

temp="$(mktemp -d)"
pids=""
cleanup() {
	set +e
	kill $pids 2>/dev/null
	wait
	rm -rf "$temp"
}
trap cleanup EXIT
trap 'exit 130' INT
trap 'exit 143' TERM

cat > "$temp/nginx.conf" <<CONF
master_process off;
daemon off;
pid $temp/nginx.pid;
error_log $temp/error.log;
events {}
http {
	access_log off;
	client_body_temp_path $temp/body;
	fastcgi_temp_path $temp/fastcgi;
	proxy_temp_path $temp/proxy;
	uwsgi_temp_path $temp/uwsgi;
	scgi_temp_path $temp/scgi;
	server {
		listen 127.0.0.1:$port;
		root $site;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_index Default.aspx;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_pass unix:$temp/fastcgi.sock;
		}
	}
}
CONF

fastcgi-mono-server4 --applications=/:"$site" --socket=unix --filename="$temp/fastcgi.sock" --logfile="$temp/fastcgi.log" &
pids="$!"
nginx -p "$temp" -e "$temp/error.log" -c "$temp/nginx.conf" &
pids="$pids $!"

echo "DevInfo sample site: http://127.0.0.1:$port/Default.aspx (stop with Ctrl+C)"
wait -n
