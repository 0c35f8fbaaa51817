#!/usr/bin/env bash
# Arranque: prepara la maquina (MariaDB, esquema y cliente local la primera vez) y ejecuta un ciclo de Servicio.
set -euo pipefail
cd "$(dirname "$0")"
./preparar.sh
dotnet run --project Servicio/Servicio.csproj
