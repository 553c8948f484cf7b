#!/usr/bin/env bash
# Builds if needed, starts the SQL Server stand-in and the geo stand-in and serves the site on 127.0.0.1: fastcgi-mono-server4 behind nginx.
# Settings: SITE_PORT (default 8080), FASTCGI_PORT (default 9000), SQL_PORT (default 1433),
# SQL_USER and SQL_PASSWORD (the stand-in's one login, default reports / Rep0rts!). The geo stand-in listens on the
# port of the GeoLookup address in src/Web.config. Stop with Ctrl+C.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
SITE_PORT=${SITE_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SQL_PORT=${SQL_PORT:-1433}
SQL_USER=${SQL_USER:-reports}
SQL_PASSWORD=${SQL_PASSWORD:-Rep0rts!}
GEO_PORT=$(sed -n 's/.*key="GeoLookup" value="http:\/\/127\.0\.0\.1:\([0-9]*\).*/\1/p' "$root/src/Web.config")
run=$(mktemp -d /tmp/site-run.XXXXXX)
export MONO_IOMAP=all

[ -f "$root/src/bin/Site.dll" ] && [ -f "$root/stubs/SqlServer/bin/SqlServer.dll" ] && [ -f "$root/stubs/GeoLookup/bin/GeoLookup.dll" ] || dotnet build "$root/Site.slnx" -v q

pids=()
trap 'kill "${pids[@]}" 2>/dev/null; rm -rf "$run"' EXIT

dotnet "$root/stubs/SqlServer/bin/SqlServer.dll" --port "$SQL_PORT" --user "$SQL_USER" --password "$SQL_PASSWORD" --data "$run/sql" > "$run/sql.log" 2>&1 &
pids+=($!)

dotnet "$root/stubs/GeoLookup/bin/GeoLookup.dll" --port "$GEO_PORT" > "$run/geo.log" 2>&1 &
pids+=($!)

fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" > "$run/fastcgi.log" 2>&1 &
pids+=($!)

cat > "$run/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { }
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    include /etc/nginx/mime.types;
    server {
        listen 127.0.0.1:$SITE_PORT;
        root $root/src;
        location = / { return 302 /Default.aspx; }
        location /Images/ { }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF
nginx -c "$run/nginx.conf" &
pids+=($!)

echo "Site: http://127.0.0.1:$SITE_PORT/Default.aspx"
echo "Geo stand-in: http://127.0.0.1:$GEO_PORT/GetGEOFromNum.aspx?phone=..."
echo "SQL Server stand-in: server 127.0.0.1,$SQL_PORT  user $SQL_USER  password $SQL_PASSWORD (enter these on Settings.aspx)"
wait -n
