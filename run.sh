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
export TESSDATA_PREFIX="${TESSDATA_PREFIX:-}"
[ -n "$TESSDATA_PREFIX" ] || unset TESSDATA_PREFIX
OUT="$ROOT/bin"                       # where each project's build output lies: bin/<Project>/

APT_PACKAGES="mono-complete xvfb xauth matchbox-window-manager x11-utils imagemagick"

install() {
  local missing=""
  for p in $APT_PACKAGES; do
    dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "ok installed" || missing="$missing $p"
  done
  if [ -n "$missing" ]; then
    echo "installing:$missing"
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -qq >/dev/null
    apt-get install -y -qq --no-install-recommends $missing >/dev/null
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
services() {
  :
}

run_tests() {
  local runner
  runner=$(ls "$HOME"/.nuget/packages/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe)
  export MONO_REGISTRY_PATH="$RUN/test-registry"
  rm -rf "$MONO_REGISTRY_PATH"
  with_display
  local log="$RUN/tests.log" rc=0
  (cd "$OUT/FrontEnd.Tests" && mono "$runner" FrontEnd.Tests.dll -parallel none -noshadow) 2>&1 | tee "$log" || rc=$?
  [ "${PIPESTATUS[0]}" = 0 ] || rc=1
  local total failed skipped
  total=$(grep -oE 'Total: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' || echo 0)
  failed=$(grep -oE 'Failed: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' || echo 0)
  skipped=$(grep -oE 'Skipped: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+' || echo 0)
  grep -q 'Errors: 0' "$log" || rc=1
  [ "$failed" = 0 ] || rc=1
  [ "$total" != 0 ] || rc=1
  echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
  return $rc
}

start() {
  local name="${1:-}"; shift || true
  case "$name" in
    *)
      echo "unknown NAME '$name': see README.md for the names" >&2; exit 2 ;;
  esac
}

case "${1:-}" in
  test)  install; build; services; run_tests ;;
  start) shift; install; build; services; start "$@" ;;
  *) echo "usage: ./run.sh test | ./run.sh start NAME [ARGS]" >&2; exit 2 ;;
esac
