#!/usr/bin/env bash
# Starts one of the three programs on this machine, with the stand-ins of the device's host:
#   run/start.sh AuthService|MgmtService|AppService      (with --socket: only print its socket path)
# Builds it, installs the stand-ins at the absolute paths the code names (stubs/install.sh), creates the
# folder of the Unix socket that its Program.cs names, puts stubs/bin first on PATH and runs it from
# run/<Name>, whose windows-dev-config folder is its config directory.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
name=${1:?AuthService, MgmtService or AppService}
case $name in
  AppService) part=001_AppService ;;
  AuthService) part=003_Org ;;
  MgmtService) part=019_MgmtService ;;
  *) echo "unknown program $name" >&2; exit 2 ;;
esac
sock=$(grep -rhoP --include=Program.cs 'UnixDomainSocketPipePath\s*=\s*"\K[^"]+' "$root/$part/src")
if [ "${2:-}" = --socket ]; then echo "$sock"; exit 0; fi
mkdir -p "$(dirname "$sock")" "$root/run/$name/windows-dev-config"
if [ -x "$root/stubs/install.sh" ]; then "$root/stubs/install.sh"; fi
dotnet build "$root/$part/$name.csproj" -v q -nologo >/dev/null
export PATH="$root/stubs/bin:$PATH"
cd "$root/run/$name"
echo "$name listens on $sock"
exec dotnet "$root/$part/bin/Debug/net10.0/$name.dll"
