#!/bin/bash
# Compila src/ y arranca el sitio: fastcgi-mono-server4 (127.0.0.1:9000, raíz src/) detrás de nginx
# en http://127.0.0.1:8080/, y el SMTP de pruebas (127.0.0.1:2525, correos en /tmp/grsalas-correo).
# "bash scripts/sitio.sh stop" los para. Arranca PostgreSQL y crea la base de datos si aún no existe (scripts/db.sh).
set -e
cd "$(dirname "$0")/.."
RAIZ="$(pwd)"
RUN=/tmp/grsalas-sitio
mkdir -p "$RUN" /tmp/grsalas-correo/cur /tmp/grsalas-correo/new /tmp/grsalas-correo/tmp

# Sin los descriptores heredados (p. ej. el de flock): los servidores los guardarían abiertos.
for fd in $(ls /proc/$$/fd); do
    if [ "$fd" -gt 2 ] && [ "$fd" -lt 255 ]; then
        eval "exec $fd>&-"
    fi
done

parar() {
    for p in nginx fastcgi correo; do
        if [ -f "$RUN/$p.pid" ]; then
            pid=$(cat "$RUN/$p.pid")
            kill "$pid" 2>/dev/null || true
            for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
            kill -9 "$pid" 2>/dev/null || true
            rm -f "$RUN/$p.pid"
        fi
    done
}

if [ "$1" = "stop" ]; then
    parar
    exit 0
fi

faltan=""
command -v mono >/dev/null || faltan="$faltan mono-complete"
command -v fastcgi-mono-server4 >/dev/null || faltan="$faltan mono-fastcgi-server4"
command -v nginx >/dev/null || faltan="$faltan nginx-light"
/usr/bin/python3 -c "import aiosmtpd" 2>/dev/null || faltan="$faltan python3-aiosmtpd"
[ -f /usr/share/javascript/jquery/jquery.min.js ] || faltan="$faltan libjs-jquery"
if [ -n "$faltan" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $faltan
fi

bash scripts/db.sh --conservar
dotnet build src/GRSalas.csproj
parar

cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
    include /etc/nginx/mime.types;
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/cuerpo;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:8080;
        root $RAIZ/src;
        index Default.aspx;
        location ~ \.(aspx|axd)\$ {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
        # jQuery de Debian (libjs-jquery) y el sustituto de SimpleModal de stubs/, que carga Sala.aspx.
        location /javascript/ { alias /usr/share/javascript/; }
        location = /Includes/jquery.simplemodal.js { alias $RAIZ/stubs/jquery.simplemodal.js; }
        location ~ \.(cs|config|master|ascx|asax|resx|csproj|pdb|dll|txt|xml)\$ { return 404; }
    }
}
CONF

setsid /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox /tmp/grsalas-correo </dev/null >"$RUN/correo.log" 2>&1 &
echo $! > "$RUN/correo.pid"
setsid fastcgi-mono-server4 /applications=/:"$RAIZ/src" /socket=tcp:127.0.0.1:9000 \
    </dev/null >"$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf" </dev/null >"$RUN/nginx.log" 2>&1

for _ in $(seq 1 40); do
    if [ "$(curl -s --max-time 30 -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/Login.aspx)" = "200" ]; then
        echo "Sitio en http://127.0.0.1:8080/"
        exit 0
    fi
    sleep 3
done
echo "El sitio no responde en http://127.0.0.1:8080/Login.aspx" >&2
tail -n 50 "$RUN/fastcgi.log" "$RUN/nginx-error.log" >&2
exit 1
