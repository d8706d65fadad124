#!/bin/bash
# Builds the launcher and runs each job under Mono as a user does; needs a display (xvfb-run).
cd "$(dirname "$0")/.." && dotnet build -v q -nologo >&2 || exit 1
exe=$PWD/bin/Debug/net48/Valnolio.exe page=$PWD/src/Valnolio.html t=$(mktemp -d) pass=0 fail=0
trap 'rm -rf $t' EXIT
check() { if "${@:2}"; then ((pass++)); else ((fail++)); echo "FAIL: $1"; fi; }
# Runs the launcher with HOME at $1 and closes the VALNOLIO message it must show.
box() { HOME=$1 XDG_DATA_HOME=$1 timeout 30 mono "$exe" "${@:2}" & timeout 30 xdotool search --sync --onlyvisible --name VALNOLIO windowfocus --sync key --window %1 Return; wait $!; }
run() { HOME=$t XDG_DATA_HOME=$t timeout 30 mono "$exe" "$@"; }

run --export-html $t/export.html
check export cmp -s $t/export.html "$page"

mkdir -p $t/Microsoft/Edge/Application
printf '#!/bin/sh\nprintf "%%s\\n" "$@" > %s/args\n' $t > $t/Microsoft/Edge/Application/msedge.exe
chmod +x $t/Microsoft/Edge/Application/msedge.exe
app=$t/VALNOLIO/MemoCalculator/app.html
# Edge is started without waiting, so its recorded switches land a moment later.
run && sleep 1
check "start copies the page" cmp -s $app "$page"
printf -- '--app=file://%s\n--user-data-dir=%s\n--window-size=1360,940\n--no-first-run\n--no-default-browser-check\n' $app ${app%/*}/BrowserData > $t/expected
check "start opens Edge" cmp $t/args $t/expected
touch -d @0 $app
run
check "unchanged page keeps its timestamp" [ $(stat -c %Y $app) = 0 ]
echo stale > $app
run
check "stale page is replaced" cmp -s $app "$page"

check "no Edge shows a message" box $t/none
check "no Edge writes no page" [ ! -e $t/none/VALNOLIO ]
check "failed export shows an error" box $t/none --export-html $t/none/missing/app.html

sed 's|<textarea id="memo"[^>]*>|&점심 8,000+4,500\n(2+3)*4\n메모\n3*(|' "$page" > $t/memo.html
chromium --headless --no-sandbox --disable-gpu --disable-background-networking --user-data-dir=$t/chromium \
    --dump-dom file://$t/memo.html 2>/dev/null | tr '\n' ' ' > $t/dom
check "page computes each line and the total" grep -q 'results">12,500 20  </pre>.*total">12,520<' $t/dom

echo "$pass passed, $fail failed"
[ $fail = 0 ]
