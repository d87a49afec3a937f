#!/usr/bin/env bash
# Makes Resource.designer.cs from Resources/ with Debian's aapt, as the Android build does: R's ids under the resources' own names.
set -euo pipefail
out="$1"
rm -rf "$out" && mkdir -p "$out/res"
cp -r Resources/*/ "$out/res/"
args=(-e 's/^package \(.*\);/namespace \1 {/' -e 's/public final class R /public partial class Resource /' -e 's/public static final class \(.\)/public partial class \u\1/' -e 's/public static final int/public const int/')
for f in "$out"/res/*/*; do
    name=$(basename "${f%.*}")
    lower=$(echo "$name" | tr 'A-Z' 'a-z')
    if [ "$name" != "$lower" ]; then
        mv "$f" "$(dirname "$f")/$lower.${f##*.}"
        args+=(-e "s/int $lower=/int $name=/")
    fi
done
echo '<manifest package="ElsaVel.Droid" />' > "$out/AndroidManifest.xml"
aapt package -f -m -J "$out" -M "$out/AndroidManifest.xml" -S "$out/res"
{ sed "${args[@]}" "$out/ElsaVel/Droid/R.java"; echo "}"; } > "$out/Resource.designer.cs"
