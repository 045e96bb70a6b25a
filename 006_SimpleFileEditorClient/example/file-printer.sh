#!/bin/bash
# A file printer for AnnoViewer.PrintFile: a CUPS server of our own on 127.0.0.1:6631 (state under
# .run/fileprinter) whose default printer "FilePrinter" writes each job (PostScript from Mono) to
# .run/fileprinter/out/printed.ps. Idempotent; clients reach it with CUPS_SERVER=127.0.0.1:6631.
set -e
R="$(cd "$(dirname "$0")/../.." && pwd)/.run/fileprinter"
(exec 3<>/dev/tcp/127.0.0.1/6631) 2>/dev/null && exit 0
mkdir -p "$R"/{spool,cache,state,log,out,ppd,bin/backend,bin/filter}
ln -sfn /usr/lib/cups/daemon "$R/bin/daemon"
ln -sfn /usr/lib/cups/notifier "$R/bin/notifier"
cat >"$R/bin/backend/tofile" <<'EOS'
#!/bin/sh
# CUPS backend: writes the job to the file the device URI names (tofile:/path).
[ $# -eq 0 ] && { echo 'direct tofile "Unknown" "File printer"'; exit 0; }
out="${DEVICE_URI#tofile:}"
if [ -n "$6" ]; then cat "$6" >"$out"; else cat >"$out"; fi
chmod 644 "$out"
EOS
chmod 755 "$R/bin/backend/tofile"
cat >"$R/cupsd.conf" <<EOS
Listen 127.0.0.1:6631
LogLevel warn
DefaultAuthType None
<Location />
  Order allow,deny
  Allow from 127.0.0.1
</Location>
<Policy default>
  <Limit All>
    Order deny,allow
  </Limit>
</Policy>
EOS
cat >"$R/cups-files.conf" <<EOS
ServerRoot $R
RequestRoot $R/spool
CacheDir $R/cache
StateDir $R/state
ErrorLog $R/log/error_log
AccessLog $R/log/access_log
PageLog $R/log/page_log
ServerBin $R/bin
DataDir /usr/share/cups
User lp
Group lp
EOS
chmod -R a+rwX "$R"
chmod -R go-w "$R/bin"
setsid /usr/sbin/cupsd -f -c "$R/cupsd.conf" -s "$R/cups-files.conf" </dev/null >"$R/log/run.log" 2>&1 &
for _ in 1 2 3 4 5 6 7 8 9 10; do (exec 3<>/dev/tcp/127.0.0.1/6631) 2>/dev/null && break; sleep 0.5; done
export CUPS_SERVER=127.0.0.1:6631
lpadmin -p FilePrinter -E -v "tofile:$R/out/printed.ps" -m raw 2>/dev/null
lpadmin -d FilePrinter
