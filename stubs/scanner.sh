#!/bin/sh
# Stand-in for the clinic's serial QR scanner (a device): a pty pair made by socat, one end linked
# as the scanner's port ($1, e.g. /dev/ttyUSB9, the QR_COM setting), the other as $2. What is
# written to $2 is what the scanner sends; like the scanner it sends a line end when it connects.
# The program opens the port only with LD_PRELOAD of libttyioctl.so (stubs/ttyioctl.c).
socat "pty,link=$1,raw,echo=0" "pty,link=$2,raw,echo=0" &
trap 'kill $!' INT TERM
while [ ! -e "$1" ] || [ ! -e "$2" ]; do sleep 0.1; done
printf '\r\n' > "$2"
echo connected
wait
