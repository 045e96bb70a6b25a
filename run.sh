#!/usr/bin/env bash
# ./run.sh test               installs what is missing, builds, starts what the tests need and runs them
# ./run.sh start NAME [ARGS]  starts one program, host or example (names: see README.md)
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
cd "$ROOT"
RUN="$ROOT/.run"                      # state of the runs: registry folders, logs, databases (not tracked)
mkdir -p "$RUN"
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$RUN/registry}"
# Mono's local event log (Windows' event log, e.g. 002's service messages): one file per entry in .run/eventlog/<Log>/
export MONO_EVENTLOG_TYPE="${MONO_EVENTLOG_TYPE:-local:$RUN/eventlog}"
export TESSDATA_PREFIX="${TESSDATA_PREFIX:-}"
[ -n "$TESSDATA_PREFIX" ] || unset TESSDATA_PREFIX
OUT="$ROOT/bin"                       # where each project's build output lies: bin/<Project>/

APT_PACKAGES="mono-complete xvfb xauth matchbox-window-manager x11-utils imagemagick mariadb-server mariadb-client odbc-mariadb unixodbc tesseract-ocr tesseract-ocr-eng poppler-utils pandoc unzip fonts-dejavu-core python3-pyftpdlib cups-daemon cups-client apertium apertium-en-es qpdf"

install() {
  local missing=""
  for p in $APT_PACKAGES; do
    dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "ok installed" || missing="$missing $p"
  done
  if [ -n "$missing" ]; then
    echo "installing:$missing"
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -qq >/dev/null
    apt-get install -y -qq $missing >/dev/null
  fi
}

build() {
  dotnet build "$ROOT/FrontEnd.sln" -nologo -v q -clp:ErrorsOnly
}

# a display with a window manager for the WinForms programs; exported DISPLAY stays for the run
with_display() {
  if [ -z "${DISPLAY:-}" ]; then
    local n=$((90 + RANDOM % 100))
    Xvfb ":$n" -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
    XVFB_PID=$!
    export DISPLAY=":$n"
    sleep 1
    matchbox-window-manager -use_titlebar yes >/dev/null 2>&1 &
    trap 'kill $XVFB_PID 2>/dev/null || true' EXIT
  fi
}

# services the tests and starts need, each on 127.0.0.1
# MariaDB for the parts with a database: data under .run/mariadb, 127.0.0.1:3306, user frontend/frontend
# (the settings name it); each part creates its own database
MARIADB_DIR="$RUN/mariadb"
mariadb_start() {
  local me sock="$MARIADB_DIR/mysqld.sock"; me=$(id -un)
  mariadb-admin --protocol=tcp -h127.0.0.1 -P3306 ping >/dev/null 2>&1 && return 0
  mkdir -p "$MARIADB_DIR"
  [ -d "$MARIADB_DIR/data/mysql" ] || mariadb-install-db --no-defaults --datadir="$MARIADB_DIR/data" --user="$me" \
    --auth-root-authentication-method=socket --skip-test-db >"$MARIADB_DIR/install.log" 2>&1
  setsid mariadbd --no-defaults --datadir="$MARIADB_DIR/data" --socket="$sock" --pid-file="$MARIADB_DIR/mysqld.pid" \
    --bind-address=127.0.0.1 --port=3306 --user="$me" --skip-name-resolve --log-error="$MARIADB_DIR/error.log" \
    </dev/null >/dev/null 2>&1 &
  for _ in $(seq 60); do mariadb-admin --socket="$sock" -u"$me" ping >/dev/null 2>&1 && break; sleep 0.5; done
  mariadb --socket="$sock" -u"$me" -e "CREATE USER IF NOT EXISTS 'frontend'@'%' IDENTIFIED BY 'frontend';
    GRANT ALL ON *.* TO 'frontend'@'%';"
}

# 007's ODBC data source "coversheet": database coversheet with the example table, a DSN in .run/odbc.ini
export ODBCINI="$RUN/odbc.ini"
coversheet_db() {
  printf '[coversheet]\nDriver=MariaDB Unicode\nServer=127.0.0.1\nPort=3306\nDatabase=coversheet\nUser=frontend\nPassword=frontend\n' >"$ODBCINI"
  mariadb --protocol=tcp -h127.0.0.1 -P3306 -ufrontend -pfrontend -e "CREATE DATABASE IF NOT EXISTS coversheet"
  mariadb --protocol=tcp -h127.0.0.1 -P3306 -ufrontend -pfrontend coversheet <007_SimpleCoverSheet/example/coversheet.sql
}

services() {
  :
  "$ROOT/006_SimpleFileEditorClient/example/file-printer.sh" && export CUPS_SERVER=127.0.0.1:6631   # 006 AnnoViewer.PrintFile
  mariadb_start
  coversheet_db
}

run_tests() {
  local runner
  runner=$(ls "$HOME"/.nuget/packages/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe)
  export MONO_REGISTRY_PATH="$RUN/test-registry"
  rm -rf "$MONO_REGISTRY_PATH" "$RUN/test-home"
  # Mono keeps HKEY_CURRENT_USER under $HOME/.mono/registry: the tests get a home of their own
  mkdir -p "$RUN/test-home"
  export HOME="$RUN/test-home"
  with_display
  # one test process per part (test namespace), so that a part's windows, threads and native
  # state do not reach the next; a test that hangs (a modal box nobody closes) is ended in time
  local rc=0 total=0 failed=0 skipped=0 ns log t f k
  for ns in $(grep -rhoP '^namespace \K[\w.]+' tests/FrontEnd.Tests --include=*.cs | sort -u); do
    log="$RUN/tests-$ns.log"
    (cd "$OUT/FrontEnd.Tests" && timeout -k 10 900 mono --debug "$runner" FrontEnd.Tests.dll -parallel none -noshadow -verbose -namespace "$ns") >"$log" 2>&1 || rc=1
    grep -E '\[FAIL\]|^\s+(Assert|Expected|Actual|System\.)' "$log" | head -40 || true
    t=$(grep -oE 'Total: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' || echo 0)
    f=$(grep -oE 'Failed: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' || echo 0)
    k=$(grep -oE 'Skipped: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' || echo 0)
    grep -q 'Errors: 0' "$log" || { rc=1; echo "$ns: the run did not finish (see $log)"; tail -5 "$log"; }
    [ "$t" != 0 ] || rc=1
    echo "$ns: $t tests, $f failed"
    total=$((total + t)); failed=$((failed + f)); skipped=$((skipped + k))
  done
  [ "$failed" = 0 ] || rc=1
  [ "$total" != 0 ] || rc=1
  echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
  return $rc
}

start() {
  local name="${1:-}"; shift || true
  case "$name" in
    IxviZo)   # 012's WebJob.asmx on http://127.0.0.1:PORT/WebJob.asmx (PORT 8085), site folder .run/ixvizo-site-PORT
      exec mono "$OUT/IxviZo.Host/IxviZo.Host.exe" "${1:-8085}" "$RUN/ixvizo-site-${1:-8085}" ;;
    ColumnsToRows)   # 009 on database columnstorows: loads the schema, then the SQL files given (default: the example)
      local db=(mariadb --protocol=tcp -h127.0.0.1 -P3306 -ufrontend -pfrontend)
      "${db[@]}" -e "CREATE DATABASE IF NOT EXISTS columnstorows"
      for f in 009_ColumnsToRows/sql/schema.sql "${@:-009_ColumnsToRows/sql/example.sql}"; do "${db[@]}" columnstorows <"$f"; done
      (cd "$OUT/ColumnsToRows" && mono ColumnsToRows.exe)
      # the tables its settings name (ColumnTable, RowTable), whole
      "${db[@]}" -t columnstorows -e "$(sed -n '/name="\(ColumnTable\|RowTable\)"/{n;s/.*<value>\(.*\)<\/value>.*/SELECT * FROM `\1`;/p}' "$OUT/ColumnsToRows/ColumnsToRows.exe.config")" ;;
    CoverSheetExample)   # 007's controls on a form: [mm|inch|pixel] [paper] [DSN] [table] [xml] [/filter:..] [/param:..]
      with_display
      (cd "$OUT/CoverSheetExample" && mono CoverSheetExample.exe "$@") ;;
    ScanProcess)   # 008: pipe "saveFile" "configFile" -flags (default: a batch into .run/scan); licence-gated, then ScanError
      with_display
      [ $# -ge 4 ] || set -- SimpleScan "$RUN/scan/batch.tif" "" -b
      (cd "$OUT/ScanProcess" && mono ScanProcess.exe "$@") || true
      local f="$HOME/.mono/registry/CurrentUser/software/vb and vba program settings/jalnonix/values.xml"
      echo; echo "ScanError: '$(tr -d '\n' <"$f" 2>/dev/null | sed -n 's/.*<value name="ScanError"[^>]*\/>.*//p; s/.*<value name="ScanError"[^>]*>\([^<]*\)<.*/\1/p')'" ;;
    LanleTorExample)   # 011: polls a hot folder for SECONDS (default .run/lanletor/hot, 10) and names new files into OUT
      with_display      # args: [hot folder] [out folder] [template] [seconds] [mask;mask]
      mono "$OUT/LanleTorExample/LanleTorExample.exe" "${1:-$RUN/lanletor/hot}" "${@:2}" ;;
    ImportContentverse)   # 005's plug-in as its host uses it: SERVER ROOM USER PASSWORD [INDEX-OF-TYPE]
      # the client's install folder as an installed client writes it (HKLM ...\Contentverse\GENERAL AppPath)
      local key="$MONO_REGISTRY_PATH/LocalMachine/software/computhink/contentverse/general"
      mkdir -p "$key"
      printf '<values>\n<value name="AppPath"\ntype="string">%s</value>\n</values>\n' \
        "$ROOT/005_ImportContentverse/example/Contentverse" >"$key/values.xml"
      [ $# -gt 0 ] || set -- 127.0.0.1 Sales anna secret
      exec mono "$OUT/ImportContentverseExample/ImportContentverseExample.exe" "$@" ;;
    OCRFineReader)   # 004: "Languages" writes the engine's language list; other args (pipe in out -flags) meet the licence check
      (cd "$OUT/OCRFineReader" && mono OCRFineReader.exe "$@")
      if [ $# -eq 0 ] || [[ "$1" == *Languages* ]]; then cat "${TMPDIR:-/tmp}/Brightwater Labs/FRLanguages.txt"; fi ;;
    SimpleSendService)   # 014 under mono-service on [PROJECT.xml[;PROJECT.xml]] (default: the sample, runs every minute) for [SECONDS] (default: until Ctrl-C);
      local s="$RUN/simplesend" v p="$ROOT/014_SimpleSendService/sample/project.xml"   # drop files into .run/simplesend/input/scans (*.pdf) and input/reports
      if [[ "${1:-}" == *[!0-9]* ]]; then p=$(IFS=';'; for f in $1; do realpath -m "$f"; done | paste -sd';'); shift; fi
      export MONO_REGISTRY_PATH="$s/registry"
      mkdir -p "$s/input/scans" "$s/input/reports" "$s/output" "$s/log" "$s/ftp"
      for v in "software/jalnonix/misc|SendServiceProject|$p" \
               "software/jalnonix/defaultfolders|Input|$s/input|Output|$s/output|Log|$s/log" \
               "software/simplesend/debug|LogFile|$s/log/debug.log"; do
        IFS='|' read -r -a kv <<<"$v"; mkdir -p "$MONO_REGISTRY_PATH/LocalMachine/${kv[0]}"
        { echo "<values>"; for ((i = 1; i < ${#kv[@]}; i += 2)); do echo "<value name=\"${kv[i]}\" type=\"string\">${kv[i+1]}</value>"; done
          echo "</values>"; } >"$MONO_REGISTRY_PATH/LocalMachine/${kv[0]}/values.xml"
      done
      (exec 3<>/dev/tcp/127.0.0.1/2121) 2>/dev/null || setsid /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -w \
        -u frontend -P frontend -d "$s/ftp" </dev/null >"$s/ftp.log" 2>&1 &
      (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null || setsid /usr/bin/python3 -W ignore -u -m smtpd -n -c DebuggingServer \
        127.0.0.1:2525 </dev/null >>"$s/mail.log" 2>&1 &
      sleep 1
      ${1:+timeout -s TERM "$1"} mono-service --no-daemon -l:"$s/service.lock" -d:"$OUT/SimpleSendService" SimpleSendService.exe || true
      echo "logs: $s/log, sent: $s/output, FTP: $s/ftp, mail: $s/mail.log" ;;
    FileEditorClient)   # 006 as its host uses it: activate [hide] | JOB get NAME | JOB set NAME VALUE [SAVEAS] | JOB log LOGFILE | new | view FILE [SECONDS] [PAGE] [ZOOM] | print FILE | JOB pages|split|merge|insert|replace|delete|savepage|convert|export|formget|formset|print|list|copy|datasplit|rotate|crop|imprint|burn ... (example/FileOps.cs)
      export MONO_REGISTRY_PATH="$RUN/fileeditorclient/registry"
      "$ROOT/006_SimpleFileEditorClient/example/file-printer.sh" && export CUPS_SERVER=127.0.0.1:6631   # print: .run/fileprinter/out/printed.ps
      with_display
      # FileClient starts ScanProcess.exe beside it and ABBYY/OCRFineReader.exe (OCRProcess.exe for the other engines): 008's and 004's builds, laid out there
      ln -sfn ../OCRFineReader "$OUT/FileEditorClientExample/ABBYY"
      ln -sfn ABBYY/OCRFineReader.exe "$OUT/FileEditorClientExample/OCRProcess.exe"
      for f in "$OUT"/ScanProcess/*; do [ -e "$OUT/FileEditorClientExample/${f##*/}" ] || ln -s "../ScanProcess/${f##*/}" "$OUT/FileEditorClientExample/"; done
      mono "$OUT/FileEditorClientExample/FileEditorClientExample.exe" "${@:-activate}" ;;
    JalnoNixService)   # 002 under mono-service (foreground; lock file in the registry folder), installed first as 010 would
      mkdir -p "$MONO_REGISTRY_PATH"
      local lock="$MONO_REGISTRY_PATH/JalnoNixService.lock"
      if [ -f "$lock" ] && kill -0 "$(cat "$lock")" 2>/dev/null; then echo "JalnoNixService runs already (pid $(cat "$lock"))" >&2; exit 1; fi
      rm -f "$lock"   # left by a service that was killed
      grep -qs ImagePath "$MONO_REGISTRY_PATH/LocalMachine/system/currentcontrolset/services/jalnonixservice/values.xml" \
        || mono "$OUT/InstallUtil/installutil.exe" "$OUT/JalnoNixService/JalnoNixService.exe"
      mkdir -p "$MONO_REGISTRY_PATH/LocalMachine/system/currentcontrolset/services/jalnonixservice/jobs"   # 010's Install makes the Jobs key
      exec mono /usr/lib/mono/4.5/mono-service.exe -l:"$lock" -d:"$OUT/JalnoNixService" "$OUT/JalnoNixService/JalnoNixService.exe" ;;
    JalnoNixServiceConfig)   # 010's main window under Xvfb (or $DISPLAY), on the same registry folder as JalnoNixService
      with_display
      (cd "$OUT/JalnoNixServiceConfig" && mono JalnoNixServiceConfig.exe "$@") ;;
    BarcodeConfigurator)   # 003's dialog on a barcode, then prints its settings: [symbology] [code]
      with_display
      (cd "$OUT/BarcodeConfiguratorExample" && mono BarcodeConfiguratorExample.exe "$@") ;;
    FileEditorExports)   # 006's exports on database fileclient (example/export/exports.sql): JOB xslt|report|datopt|tablerows|fulltext|upload|download|... (see example/Exports.cs)
      mariadb --protocol=tcp -h127.0.0.1 -P3306 -ufrontend -pfrontend -e "CREATE DATABASE IF NOT EXISTS fileclient"
      mariadb --protocol=tcp -h127.0.0.1 -P3306 -ufrontend -pfrontend fileclient <006_SimpleFileEditorClient/example/export/exports.sql
      export MONO_REGISTRY_PATH="$RUN/fileeditorclient/registry"
      with_display
      mono "$OUT/FileEditorClientExample/FileEditorClientExample.exe" "${@:-006_SimpleFileEditorClient/example/export/export-db-job.xml}" ;;
    *)
      echo "unknown NAME '$name': see README.md for the names" >&2; exit 2 ;;
  esac
}

case "${1:-}" in
  test)  install; build; services; run_tests ;;
  start) shift; install; build; services; start "$@" ;;
  *) echo "usage: ./run.sh test | ./run.sh start NAME [ARGS]" >&2; exit 2 ;;
esac
