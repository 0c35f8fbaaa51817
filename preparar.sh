#!/usr/bin/env bash
# Prepara esta maquina: instala y arranca MariaDB si hace falta, crea la base "talletia" y su
# usuario, carga el esquema con el cliente local (siempre con --reiniciar, si no solo cuando
# la base esta vacia), copia plantillas/ a /var/tmp/talletia/plantillas, y arranca el servidor
# SMTP local (2525) y los stand-ins de stubs/ (5080).
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
if ! command -v mariadbd >/dev/null 2>&1 || ! command -v openssl >/dev/null 2>&1 || ! /usr/bin/python3 -c "import aiosmtpd" 2>/dev/null; then
  apt-get update -qq
  apt-get install -y -qq mariadb-server mariadb-client openssl python3-aiosmtpd curl >/dev/null
fi
if ! mysqladmin --protocol=socket ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mariadbd-safe --user=mysql >/dev/null 2>&1 &)
  for _ in $(seq 1 60); do mysqladmin --protocol=socket ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql --protocol=socket -e "CREATE DATABASE IF NOT EXISTS talletia CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'talletia'@'localhost' IDENTIFIED BY 'talletia';
  CREATE USER IF NOT EXISTS 'talletia'@'127.0.0.1' IDENTIFIED BY 'talletia';
  GRANT ALL ON talletia.* TO 'talletia'@'localhost';
  GRANT ALL ON talletia.* TO 'talletia'@'127.0.0.1';"
if [ "${1:-}" = "--reiniciar" ] || ! mysql --protocol=socket talletia -e "SELECT 1 FROM tbl_cliente LIMIT 1" >/dev/null 2>&1; then
  cat db/schema.sql db/cliente_local.sql | mysql --protocol=socket talletia
fi

mkdir -p /var/tmp/talletia/plantillas
cp plantillas/* /var/tmp/talletia/plantillas/
mkdir -p /var/tmp/talletia/certificado
# Certificado de firma del cliente local (parametros 012, 014, 015): autofirmado, solo si falta.
if [ ! -f /var/tmp/talletia/certificado/certificado.pfx ]; then
  tmp=$(mktemp -d)
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=EMPRESA LOCAL S.A.C./serialNumber=20100000001" \
    -keyout "$tmp/clave.pem" -out "$tmp/cert.pem" 2>/dev/null
  openssl pkcs12 -export -inkey "$tmp/clave.pem" -in "$tmp/cert.pem" -passout pass:talletia -out /var/tmp/talletia/certificado/certificado.pfx
  rm -rf "$tmp"
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null; then
  (nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox /var/tmp/talletia/buzon >/var/tmp/talletia/smtp.log 2>&1 &)
fi
if ! curl -fs http://127.0.0.1:5080/ >/dev/null; then
  dotnet build -v q stubs/Stubs.csproj -o /var/tmp/talletia/stubs >/dev/null
  (nohup dotnet /var/tmp/talletia/stubs/Stubs.dll --urls http://127.0.0.1:5080 >/var/tmp/talletia/stubs.log 2>&1 &)
  for _ in $(seq 1 60); do curl -fs http://127.0.0.1:5080/ >/dev/null && break; sleep 1; done
fi
