#!/usr/bin/env bash
# Démarre ici la fenêtre de diagnostic (VelroRen) avec ses stand-ins : la base faite du schéma si elle manque,
# un serveur de mise à jour stand-in (stubs/MiseAJour servi sur 127.0.0.1) que nomme URLServerUpdate,
# un dossier des projets sur cette machine, Xvfb s'il n'y a pas d'écran, puis le programme sous Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build VelroRen -nologo -v q
BIN=VelroRen/bin/Debug/net48
PORT=${VELMETRA_PORT_MAJ:-8765}
PROJETS=${VELMETRA_PROJETS:-/var/tmp/velmetra}
[ -f "$BIN/VELMETRA.db" ] || sqlite3 "$BIN/VELMETRA.db" < "$BIN/VELMETRA.sql"
mkdir -p "$PROJETS"
sqlite3 "$BIN/VELMETRA.db" "UPDATE Parametres SET paramValue='http://127.0.0.1:$PORT/' WHERE paramKey='URLServerUpdate'; UPDATE Parametres SET paramValue='$PROJETS' WHERE paramKey='ApplicationFilesPath';"
python3 -m http.server "$PORT" --bind 127.0.0.1 --directory stubs/MiseAJour > /dev/null 2>&1 &
SERVEUR=$!
trap 'kill $SERVEUR ${XVFB:-} 2> /dev/null' EXIT
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1024x768x24 > /dev/null 2>&1 &
  XVFB=$!
  export DISPLAY=:99
  sleep 1
fi
cd "$BIN" && LANG=fr_FR.UTF-8 mono VelroRen.exe
