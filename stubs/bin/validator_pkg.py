#!/usr/bin/python3
# Stand-in for the device's firmware package validator (installed by stubs/install.sh at the
# validator path that MgmtService names, when none is there). Run as
# "validator_pkg.py -p <package>": the package is valid when it is a tar or zip archive that holds
# a serviceapp.version file ("VERSION=x.y.z"). Writes /data/updater/validate.json
# {PackageVersion, Version, IsValid}; exits 2 when the package cannot be read.
import argparse, datetime, json, os, sys, tarfile, zipfile

parser = argparse.ArgumentParser()
parser.add_argument("-p", dest="package", required=True)
args = parser.parse_args()
with open(os.environ.get("STUBS_LOG", "/tmp/stubs-bin.log"), "a") as log:
    log.write(f"{datetime.datetime.now():%Y-%m-%d %H:%M:%S} validator_pkg.py {' '.join(sys.argv[1:])}\n")


def read_version_file(package):
    if tarfile.is_tarfile(package):
        with tarfile.open(package) as archive:
            for member in archive.getmembers():
                if member.isfile() and os.path.basename(member.name) == "serviceapp.version":
                    return archive.extractfile(member).read().decode()
    elif zipfile.is_zipfile(package):
        with zipfile.ZipFile(package) as archive:
            for name in archive.namelist():
                if os.path.basename(name) == "serviceapp.version":
                    return archive.read(name).decode()
    return None


try:
    content = read_version_file(args.package)
except OSError as error:
    print(f"Cannot read package {args.package}: {error}", file=sys.stderr)
    sys.exit(2)

version = ""
for line in (content or "").splitlines():
    key, _, value = line.partition("=")
    if key.strip() == "VERSION" and value.strip():
        version = value.strip()
if not version:
    print("The package holds no serviceapp.version with a VERSION line.", file=sys.stderr)

state_path = "/data/updater/validate.json"
with open(state_path + ".tmp", "w") as state:
    json.dump({"PackageVersion": version, "Version": 1, "IsValid": bool(version)}, state)
os.replace(state_path + ".tmp", state_path)
