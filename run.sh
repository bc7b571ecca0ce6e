#!/usr/bin/env bash
# Installs what is missing, builds, then runs the tests (bash run.sh test) or starts the game on
# the display in DISPLAY (bash run.sh start).
set -euo pipefail
cd "$(dirname "$0")"
sudo=""
[ "$(id -u)" = 0 ] || sudo=sudo
missing=""
for package in xvfb xauth ffmpeg fontconfig fonts-dejavu-core libgl1-mesa-dri; do
    dpkg -s "$package" > /dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    $sudo apt-get update -q
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q $missing
fi
# The content builder runs ffmpeg and ffprobe under these names from PATH.
mkdir -p .tools
ln -sf "$(command -v ffmpeg)" .tools/mgcb-ffmpeg
ln -sf "$(command -v ffprobe)" .tools/mgcb-ffprobe
export PATH="$PWD/.tools:$PATH"
dotnet tool restore
case "${1:-}" in
    test)
        ALSOFT_DRIVERS=null xvfb-run -a -s "-screen 0 1280x720x24" dotnet test tests/CellularWarfare.Tests
        ;;
    start)
        dotnet run --project src/CellularWarfare.csproj
        ;;
    *)
        echo "usage: bash run.sh test|start" >&2
        exit 2
        ;;
esac
