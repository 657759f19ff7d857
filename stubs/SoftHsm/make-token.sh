#!/usr/bin/env bash
# The smart card for the e-invoice code: a SoftHSM2 token (Debian's softhsm2; its PKCS#11 library
# libsofthsm2.so is the card's driver) holding a test RSA key pair and a self-signed signing
# certificate made by openssl. Idempotent: an existing token is kept. The token files live under
# out/softhsm/ (not committed); every program that loads libsofthsm2.so needs SOFTHSM2_CONF.
# Prints, one per line: SOFTHSM2_CONF=..., LIBRARY=..., SLOT=..., PIN=...
set -euo pipefail
root=$(cd "$(dirname "$0")/../.." && pwd)
dir=$root/out/softhsm
label="Dorlevel Test"
pin=1234
so_pin=12345678
library=/usr/lib/softhsm/libsofthsm2.so
[ -f "$library" ] || library=/usr/lib/x86_64-linux-gnu/softhsm/libsofthsm2.so

mkdir -p "$dir/tokens"
cat > "$dir/softhsm2.conf" <<CONF
directories.tokendir = $dir/tokens
objectstore.backend = file
log.level = ERROR
CONF
export SOFTHSM2_CONF=$dir/softhsm2.conf

slot_of() { softhsm2-util --show-slots | awk -v want="$label" '/^Slot [0-9]+/ {slot=$2} $1 == "Label:" {sub(/^ *Label: */, ""); sub(/ *$/, ""); if ($0 == want) {print slot; exit}}'; }

if [ -z "$(slot_of)" ]; then
  openssl genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out "$dir/key.pem" 2>/dev/null
  openssl req -new -x509 -key "$dir/key.pem" -days 3650 -set_serial 522277 -subj "/CN=Dorlevel Test Signer/O=Dorlevel/C=TR" \
    -addext "keyUsage=critical,digitalSignature,nonRepudiation" -outform DER -out "$dir/cert.der"
  softhsm2-util --init-token --free --label "$label" --so-pin "$so_pin" --pin "$pin" >/dev/null
  softhsm2-util --import "$dir/key.pem" --token "$label" --label "$label Key" --id 01 --pin "$pin" >/dev/null
  pkcs11-tool --module "$library" --slot "$(slot_of)" --login --pin "$pin" \
    --write-object "$dir/cert.der" --type cert --id 01 --label "$label Certificate" >/dev/null
  rm -f "$dir/key.pem"
fi

# The card's certificate is trusted as its issuer's root is on a signing machine (Mono's store of this user),
# so that the signers' X509Chain builds and puts the certificate into the signature.
cp "$dir/cert.der" "$dir/cert.cer" && certmgr -add -c Trust "$dir/cert.cer" >/dev/null

echo "SOFTHSM2_CONF=$SOFTHSM2_CONF"
echo "LIBRARY=$library"
echo "SLOT=$(slot_of)"
echo "PIN=$pin"
