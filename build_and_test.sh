#!/usr/bin/env bash
# Builds every project and runs every test: ./build_and_test.sh
# The WSA tests run against the server stand-in (stubs/server), which this starts on port 8443 and
# stops again; the settings are pointed at it.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build GalvoTia.slnx
export PATH="$PWD/stubs/bin:$PATH"

stubs/server/make_cert.sh >/dev/null
python3 stubs/server/server.py 8443 2>build/server.log & server=$!
trap 'kill $server' EXIT
sleep 1; kill -0 $server
csharp -e 'using (var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\GalvoTia\")) { k.SetValue("tb_server_url", "http://localhost:8443"); k.SetValue("ufb_server_url", "http://localhost:8443"); }'
csharp -e 'using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\GalvoTia\")) { k.SetValue("server_user_name", "test@sample.example"); k.SetValue("server_password", "test"); }'

cd build
nunit-console -nologo -noshadow GalvoTiaTests.dll WSATests.dll
