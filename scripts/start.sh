#!/usr/bin/env bash
# Starts the program: installs and builds, starts PostgreSQL with the schema, the mail receiver, and
# fastcgi-mono-server4 behind nginx on 127.0.0.1, and prints the address.
# Settings: PORT (8080), SMTP_PORT (2525), PGPORT (5432), DEBUG_USER (true), MAINTENANCE (false), SITE (site/).
set -euo pipefail
cd "$(dirname "$0")/.."
PORT=${PORT:-8080} SMTP_PORT=${SMTP_PORT:-2525} PGPORT=${PGPORT:-5432}
SITE=$(realpath -m "${SITE:-site}")
[ -n "${SKIP_BUILD:-}" ] || bash scripts/install.sh
[ -n "${SKIP_DB:-}" ] || bash scripts/db.sh

# Lay out the site: bin, views, Global.asax, Web.config, images.
rm -rf "$SITE" && mkdir -p "$SITE/bin" "$SITE/App_Data" "$SITE/Areas/Admin"
cp LorvaVex/bin/Debug/*.dll "$SITE/bin/"
cp -r LorvaVex/Views LorvaVex/images LorvaVex/Global.asax "$SITE/"
[ -d LorvaVex/Scripts ] && cp -r LorvaVex/Scripts "$SITE/"
cp -r LorvaVex/Areas/Admin/Views "$SITE/Areas/Admin/"
sed -e "s|key=\"EmailHostPort\" value=\"[^\"]*\"|key=\"EmailHostPort\" value=\"$SMTP_PORT\"|" \
    -e "s|key=\"DebugUser\" value=\"[^\"]*\"|key=\"DebugUser\" value=\"${DEBUG_USER:-true}\"|" \
    -e "s|key=\"Maintenance\" value=\"[^\"]*\"|key=\"Maintenance\" value=\"${MAINTENANCE:-false}\"|" \
    -e "s|Port=5432|Port=$PGPORT|g" LorvaVex/Web.config > "$SITE/Web.config"

# Stop an earlier run on the same port, then start the mail receiver, the FastCGI server and nginx.
run="/tmp/lorvavex-$PORT" && mkdir -p "$run"
for p in "$run"/*.pid; do [ -f "$p" ] && kill "$(cat "$p")" 2>/dev/null || true; rm -f "$p"; done
[ -f "$run/nginx.conf" ] && nginx -c "$run/nginx.conf" -s stop 2>/dev/null || true
sleep 1
if ! (exec 3<>/dev/tcp/127.0.0.1/$SMTP_PORT) 2>/dev/null; then
    nohup /usr/bin/python3 -u -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" > "/tmp/lorvavex-mail-$SMTP_PORT.log" 2>&1 &
    echo $! > "$run/mail.pid"
fi
fcgi=$((PORT + 1000))
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$fcgi /printlog=false > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fcgi;
        }
    }
}
CONF
nginx -c "$run/nginx.conf"
for i in $(seq 1 60); do
    case $(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/Home/Help") in 000|502) sleep 2;; *) break;; esac
done
echo "LorvaVex is running at http://127.0.0.1:$PORT/"
