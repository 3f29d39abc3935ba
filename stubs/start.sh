#!/usr/bin/env bash
# Starts the gadget in the sidebar stand-in on the current DISPLAY, with CardServer as the card
# feed and details servers (reached as the HTTP proxy) and stubs/bin as the browser.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${CARD_SERVER_PORT:-8642}
dotnet build "$here/GoogleDesktopHost/GoogleDesktopHost.csproj" -nologo -v q >/dev/null
dotnet build "$here/CardServer/CardServer.csproj" -nologo -v q >/dev/null
mono "$here/CardServer/bin/Debug/net48/CardServer.exe" "$port" &
server=$!
trap 'kill $server' EXIT
sleep 1
export http_proxy=http://127.0.0.1:$port
export PATH="$here/bin:$PATH"
export BROWSER_LOG=${BROWSER_LOG:-/tmp/gdSollaRio2-browser.log}
mono "$here/GoogleDesktopHost/bin/Debug/net48/GoogleDesktopHost.exe"
