#!/bin/bash
# Runs Kluvan Desktop through ./run.sh as a user would and checks exit codes and the files left behind.
cd "$(dirname "$0")/.." || exit 1
t=$(mktemp -d); export XDG_DATA_HOME=$t/data; mkdir -p "$XDG_DATA_HOME"
pass=0 fail=0
check() { if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }
# A copy of the program without logo.png, for the self-test's failure branch and the startup failure.
mkdir "$t/nologo"; cp -r run.sh build "$t/nologo/"; rm "$t/nologo/build/logo.png"

./run.sh --selftest "$t/self.txt"; rc=$?
check "self-test passes" '[ $rc = 0 ] && [ "$(grep -c ^PASS "$t/self.txt")" = 4 ] &&
  [ "$(tail -n 1 "$t/self.txt")" = "SELFTEST OK (static; native UI testing still required)" ]'

"$t/nologo/run.sh" --selftest "$t/nologo.txt"; rc=$?
check "self-test without logo.png fails" '[ $rc = 1 ] && grep -qx "FAIL Brand assets present" "$t/nologo.txt" &&
  [ "$(tail -n 1 "$t/nologo.txt")" = "SELFTEST FAILED" ]'

codes=""; for a in x --probe "--selftest a b"; do ./run.sh $a; codes="$codes$?"; done
check "bad arguments exit 2 and make no profile" '[ $codes = 222 ] && [ ! -e "$XDG_DATA_HOME/ValnoLix" ]'

mkdir "$t/probe"; ./run.sh --probe "$t/probe/report.txt" >/dev/null; rc=$?
check "engine probe" '[ $rc = 0 ] && grep -qx "PASS native web engine rendered HTML and executed JavaScript" "$t/probe/report.txt" &&
  [ -d "$t/probe/probe-webview" ] && [ ! -e "$XDG_DATA_HOME/ValnoLix" ]'

mkdir "$t/fail"; "$t/nologo/run.sh" --probe "$t/fail/report.txt" >/dev/null; rc=$?
check "startup failure is reported" '[ $rc = 1 ] && [ ! -e "$t/fail/report.txt" ] && [ "$(cat "$t/fail/startup-error.txt")" = \
  "Kluvan Desktop failed to start: ArgumentException. Contact support@helpdesk.example." ]'

./run.sh >/dev/null & pid=$!
for _ in $(seq 30); do xwininfo -root -tree 2>/dev/null | grep -q '"Kluvan"' && break; sleep 1; done
check "window start" 'xwininfo -root -tree | grep -q "\"Kluvan\"" && [ -d "$XDG_DATA_HOME/ValnoLix/Kluvan/Desktop/webview" ] && kill -0 $pid'
kill $pid 2>/dev/null; wait $pid 2>/dev/null

rm -rf "$t"; echo "$pass passed, $fail failed"; [ $fail = 0 ]
