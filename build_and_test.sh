#!/usr/bin/env bash
# Builds every project and runs every test: ./build_and_test.sh
set -euo pipefail
cd "$(dirname "$0")"
dotnet build GalvoTia.slnx
export PATH="$PWD/stubs/bin:$PATH"
cd build
nunit-console -nologo -noshadow GalvoTiaTests.dll
nunit-console -nologo -noshadow WSATests.dll -run:GalvoTia.WSA.WSATests.WSAUtilsTests
