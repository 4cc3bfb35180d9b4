-- The three databases ZalviVia reads, in their plainest working form (MariaDB / MySQL).
-- Loaded by sql/setup.sh, which also creates the account that SignageForm.SetIP names.

DROP DATABASE IF EXISTS SIGNAGE;
CREATE DATABASE SIGNAGE CHARACTER SET utf8mb4;
DROP DATABASE IF EXISTS MOTION;
CREATE DATABASE MOTION CHARACTER SET utf8mb4;
DROP DATABASE IF EXISTS QR;
CREATE DATABASE QR CHARACTER SET utf8mb4;

-- Signage database (SignageQuery, cMasterData). DEVICE_IDX holds the MAC as AA-BB-CC-DD-EE-FF.
CREATE TABLE SIGNAGE.DEVICE (
    DEVICE_IDX       VARCHAR(17) NOT NULL,
    YKIHO            VARCHAR(20) NOT NULL,
    DEVICE_GROUP_IDX INT         NOT NULL,
    USE_YN           TINYINT(1)  NOT NULL DEFAULT 1
);
CREATE TABLE SIGNAGE.DEVICE_GROUP (
    YKIHO            VARCHAR(20) NOT NULL,
    DEVICE_GROUP_IDX INT         NOT NULL,
    USE_YN           TINYINT(1)  NOT NULL DEFAULT 1
);
CREATE TABLE SIGNAGE.CONTENT (
    YKIHO            VARCHAR(20)  NOT NULL,
    DEVICE_GROUP_IDX INT          NOT NULL,
    CONTENT_IDX      INT          NOT NULL,
    CONTENT_NAME     VARCHAR(100) NOT NULL DEFAULT '',
    FILE_NAME        VARCHAR(255) NOT NULL,
    PLAY_TIME        INT          NOT NULL DEFAULT 10,
    MEMO             VARCHAR(500) NOT NULL DEFAULT '',
    SORT_ORDER       INT          NOT NULL DEFAULT 0,
    USE_YN           TINYINT(1)   NOT NULL DEFAULT 1
);
-- Connection rows of a clinic: ITEM 0 is its chart database, ITEM 2 its QR database.
CREATE TABLE SIGNAGE.MASTER_DB (
    YKIHO    VARCHAR(20)  NOT NULL,
    ITEM     INT          NOT NULL,
    IP       VARCHAR(100) NOT NULL,
    ID       VARCHAR(50)  NOT NULL,
    PASSWORD VARCHAR(100) NOT NULL,
    PORT     INT          NOT NULL DEFAULT 3306,
    NAME     VARCHAR(50)  NOT NULL,
    USE_E    INT          NOT NULL DEFAULT 0,
    USE_W    INT          NOT NULL DEFAULT 0
);

-- Chart database (SQL_CONN_MOTION). Dates are yyyyMMdd and times HHmm text; VIST_SN is "00001".
CREATE TABLE MOTION.PTNT_INFO (
    YKIHO     VARCHAR(20) NOT NULL,
    PAT_NO    VARCHAR(20) NOT NULL,
    PAT_NM    VARCHAR(50) NOT NULL,
    MOBILE_NO VARCHAR(20) NOT NULL,
    PAT_JNO2  VARCHAR(14) NOT NULL
);
CREATE TABLE MOTION.PTNT_DETL (
    YKIHO           VARCHAR(20) NOT NULL,
    PAT_NO          VARCHAR(20) NOT NULL,
    VIST_SN         CHAR(5)     NOT NULL,
    VIST_AGE        INT,
    PRGR_STAT_CD    CHAR(1),
    RSRV_DD         CHAR(8),
    RSRV_TM         CHAR(4),
    ACPT_DD         CHAR(8),
    ACPT_TM         CHAR(4),
    DIAG_TP_CD      CHAR(3),
    FRST_REG_ID     VARCHAR(20),
    FRST_REG_DT     DATETIME,
    LAST_MOD_ID     VARCHAR(20),
    LAST_MOD_DT     DATETIME,
    STATUS_BOARD_CD CHAR(1),
    STATUS_TIME     DATETIME
);
CREATE TABLE MOTION.QR_CATCH_LOG (
    PAT_NO      VARCHAR(20),
    METHOD_NAME VARCHAR(100),
    LINE_NUMBER INT,
    QUERY       TEXT,
    NOW_DATE    DATETIME
);
-- Age in full years from a resident number "YYMMDD-GNNNNNN" (the hyphen is optional); G gives the
-- century: 1, 2, 5, 6 born in the 1900s, 3, 4, 7, 8 in the 2000s, 9, 0 in the 1800s.
CREATE FUNCTION MOTION.GET_USERAGE(JNO VARCHAR(14)) RETURNS INT DETERMINISTIC
RETURN TIMESTAMPDIFF(YEAR,
    STR_TO_DATE(CONCAT(
        CASE SUBSTRING(REPLACE(JNO, '-', ''), 7, 1) WHEN '3' THEN '20' WHEN '4' THEN '20' WHEN '7' THEN '20' WHEN '8' THEN '20'
                                                      WHEN '9' THEN '18' WHEN '0' THEN '18' ELSE '19' END,
        LEFT(REPLACE(JNO, '-', ''), 6)), '%Y%m%d'),
    CURDATE());

-- QR database (SQL_CONN_QR): the serial printed in each patient's QR code, "motion_" + 18 characters.
CREATE TABLE QR.QR_INFO (
    YKIHO     VARCHAR(20) NOT NULL,
    SERIAL_NO VARCHAR(25) NOT NULL,
    PAT_NM    VARCHAR(50) NOT NULL,
    MOBILE_NO VARCHAR(20) NOT NULL
);
