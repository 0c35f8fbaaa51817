#!/usr/bin/env bash
# Prepara esta maquina: instala y arranca MariaDB si hace falta, crea la base "talletia" y su
# usuario, y carga el esquema con el cliente local (siempre con --reiniciar, si no solo cuando
# la base esta vacia).
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
if ! command -v mariadbd >/dev/null 2>&1 || ! command -v openssl >/dev/null 2>&1; then
  apt-get update -qq
  apt-get install -y -qq mariadb-server mariadb-client openssl >/dev/null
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
