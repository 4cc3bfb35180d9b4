#!/bin/sh
# Creates (anew) the three databases of sql/schema.sql and the account SignageForm.SetIP uses.
# Run as a MariaDB administrator (root over the local socket).
set -e
mysql < "$(dirname "$0")/schema.sql"
mysql <<'SQL'
CREATE USER IF NOT EXISTS 'DB_USER_PLACEHOLDER'@'localhost' IDENTIFIED BY 'DB_PASSWORD_PLACEHOLDER';
CREATE USER IF NOT EXISTS 'DB_USER_PLACEHOLDER'@'%' IDENTIFIED BY 'DB_PASSWORD_PLACEHOLDER';
GRANT ALL ON SIGNAGE.* TO 'DB_USER_PLACEHOLDER'@'localhost', 'DB_USER_PLACEHOLDER'@'%';
GRANT ALL ON MOTION.* TO 'DB_USER_PLACEHOLDER'@'localhost', 'DB_USER_PLACEHOLDER'@'%';
GRANT ALL ON QR.* TO 'DB_USER_PLACEHOLDER'@'localhost', 'DB_USER_PLACEHOLDER'@'%';
SQL
