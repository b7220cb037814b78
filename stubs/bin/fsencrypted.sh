#!/bin/bash
# Stand-in for the device's encryption check (installed as /usr/local/bin/fsencrypted.sh by
# stubs/install.sh when none is there): logs the call and prints 1 when the root file system is
# on a dm-crypt device, else 0.
echo "$(date '+%F %T') fsencrypted.sh $*" >> "${STUBS_LOG:-/tmp/stubs-bin.log}"
source=$(findmnt -no SOURCE / 2>/dev/null)
if [ -n "$source" ] && lsblk -no TYPE "$source" 2>/dev/null | grep -qx crypt; then
  echo 1
else
  echo 0
fi
