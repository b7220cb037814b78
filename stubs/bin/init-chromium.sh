#!/bin/sh
# Stand-in for the device's X session keyboard script (installed as
# /usr/local/bin/init-chromium.sh by stubs/install.sh when none is there): logs the call; there
# is no X session to set up.
echo "$(date '+%F %T') init-chromium.sh $*" >> "${STUBS_LOG:-/tmp/stubs-bin.log}"
