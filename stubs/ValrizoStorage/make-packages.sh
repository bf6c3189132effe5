#!/usr/bin/env bash
# Part of the Valrizo storage stand-in: rebuilds the package of every version in catalogue.json from
# package.wxs, as files/<file name of its DownloadUrl>, with that version's UpgradeCode and VersionId.
# Needs wixl (Debian package wixl). Run: bash stubs/ValrizoStorage/make-packages.sh
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
python3 -c 'import json, sys
for product, versions in json.load(open(sys.argv[1]))["versions"].items():
    for v in versions:
        print(product, v["VersionId"], v["UpgradeCode"], v["DownloadUrl"].rsplit("/", 1)[1])' \
  "$here/catalogue.json" > "$work/versions"
cd "$work"  # wixl looks for the installed file's Source in the current folder
while read -r product version upgradeCode file; do
  printf '%s %s\r\n' "$product" "$version" > readme.txt
  wixl -a x64 -D "Product=$product" -D "Version=$version" -D "UpgradeCode=$upgradeCode" -D ReadMe=readme.txt \
    -o "$here/files/$file" "$here/package.wxs"
  echo "files/$file"
done < versions
