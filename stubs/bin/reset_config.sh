#!/bin/bash
# Stand-in for the device's configuration reset script (installed as
# /usr/local/bin/reset_config.sh by stubs/install.sh when none is there): logs its arguments
# ("clear-keys" when the keys are cleared too) and records the request under $STUBS_STATE_DIR;
# it deletes nothing.
echo "$(date '+%F %T') reset_config.sh $*" >> "${STUBS_LOG:-/tmp/stubs-bin.log}"
state="${STUBS_STATE_DIR:-/tmp/stubs-bin-state}"
mkdir -p "$state"
echo "$(date '+%F %T') $*" > "$state/config-reset-requested"
