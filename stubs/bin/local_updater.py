#!/usr/bin/python3
# Stand-in for the device's firmware updater (installed as /data/updater/store/pkg/local_updater.py
# by stubs/install.sh when none is there, which writes in the data-migration component that
# MgmtService names). Run as "local_updater.py [-nr] [--skip COMPONENT]": goes
# through the update components, writing /data/updater/state.json {Version, State, CompletionPct,
# CurrentComponent, NeedReboot} at each, and ends in State "Validate" (installed, to be validated
# on the next boot) or "Error" when the validated package is gone. Installs nothing, never
# reboots; STUB_UPDATER_STEP_SECONDS sets the time a component takes (default 2).
import argparse, datetime, json, os, sys, time

parser = argparse.ArgumentParser()
parser.add_argument("-nr", dest="no_reboot", action="store_true")
parser.add_argument("--skip", action="append", default=[])
args = parser.parse_args()
with open(os.environ.get("STUBS_LOG", "/tmp/stubs-bin.log"), "a") as log:
    log.write(f"{datetime.datetime.now():%Y-%m-%d %H:%M:%S} local_updater.py {' '.join(sys.argv[1:])}\n")

STATE_PATH = "/data/updater/state.json"
PACKAGE_PATH = "/data/updater/Sessions/Update.pkg"
COMPONENTS = [c for c in ["Prepare", "System", "@MIGRATION_COMPONENT@"] if c not in args.skip]
STEP_SECONDS = float(os.environ.get("STUB_UPDATER_STEP_SECONDS", "2"))


def write_state(state, percent, component):
    with open(STATE_PATH + ".tmp", "w") as file:
        json.dump({"Version": 1, "State": state, "CompletionPct": percent,
                   "CurrentComponent": component, "NeedReboot": not args.no_reboot}, file)
    os.replace(STATE_PATH + ".tmp", STATE_PATH)


for index, component in enumerate(COMPONENTS):
    write_state("Update", 100 * index // len(COMPONENTS), component)
    if not os.path.isfile(PACKAGE_PATH):
        print(f"Package {PACKAGE_PATH} not found.", file=sys.stderr)
        write_state("Error", 100 * index // len(COMPONENTS), component)
        sys.exit(1)
    time.sleep(STEP_SECONDS)

write_state("Validate", 100, COMPONENTS[-1])
