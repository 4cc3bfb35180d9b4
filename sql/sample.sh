#!/bin/sh
# A sample clinic for ./start.sh: this machine as its device, in an active group with one content
# entry, and its chart and QR databases on this machine. Run after sql/setup.sh: sql/sample.sh [MAC]
set -e
# The device's MAC (AA-BB-CC-DD-EE-FF): the argument, else that of the adapter of the default route.
mac=${1:-$(tr 'a-f:' 'A-F-' < "/sys/class/net/$(ip route show default | awk '{print $5; exit}')/address")}
mysql <<SQL
INSERT INTO SIGNAGE.DEVICE VALUES ('$mac', '11111111', 1, 1);
INSERT INTO SIGNAGE.DEVICE_GROUP VALUES ('11111111', 1, 1);
INSERT INTO SIGNAGE.CONTENT VALUES ('11111111', 1, 1, '안내', 'welcome.png', 10, '', 1, 1);
INSERT INTO SIGNAGE.MASTER_DB VALUES ('11111111', 0, '127.0.0.1', 'DB_USER_PLACEHOLDER', 'DB_PASSWORD_PLACEHOLDER', 3306, 'MOTION', 0, 0),
                                     ('11111111', 2, '127.0.0.1', 'DB_USER_PLACEHOLDER', 'DB_PASSWORD_PLACEHOLDER', 3306, 'QR', 0, 0);
SQL
echo "device $mac registered"
