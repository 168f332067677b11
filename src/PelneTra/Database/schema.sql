-- The MySQL server's schema that PelneTra's SQL uses (Server -> DatabaseHandler).
-- Repeatable: scripts/setup.sh loads it into MariaDB with `mariadb < schema.sql`.

CREATE DATABASE IF NOT EXISTS compute1_Data;
USE compute1_Data;

-- CsqlClient.handleRcvdData reads a row's fields in this order: at Password it uses the Credit
-- and UD_updateCnt read before it.
CREATE TABLE IF NOT EXISTS userData (
    UD_Email     VARCHAR(255) NOT NULL,
    UD_Name      VARCHAR(255) NOT NULL,
    Credit       INT          NOT NULL DEFAULT 0,
    UD_updateCnt INT          NOT NULL DEFAULT 0,
    Password     VARCHAR(255) NOT NULL DEFAULT '',
    PRIMARY KEY (UD_Email, UD_Name)
);

CREATE TABLE IF NOT EXISTS usrlimits (
    DD_Email VARCHAR(255) NOT NULL,
    DD_Name  VARCHAR(255) NOT NULL,
    Day      INT          NOT NULL DEFAULT 0
);

-- A licence number (Serial) belongs to one account: a second account with the same number is a
-- duplicate, which DatabaseHandler.setData answers with "LicenseNumber=Invalid".
CREATE TABLE IF NOT EXISTS globalData (
    Email         VARCHAR(255) NOT NULL PRIMARY KEY,
    updateCunter  INT          NOT NULL DEFAULT 0,
    userSwVersion VARCHAR(64)  NOT NULL DEFAULT '',
    Serial        VARCHAR(255) NOT NULL,
    UNIQUE KEY (Serial)
);

-- The licence server. It holds no numbers, so every number is refused (SerType=0).
CREATE DATABASE IF NOT EXISTS compute1_Serials;
CREATE TABLE IF NOT EXISTS compute1_Serials.SerialData (
    Serial  VARCHAR(255) NOT NULL PRIMARY KEY,
    SerType INT          NOT NULL DEFAULT 0
);

CREATE USER IF NOT EXISTS 'DB_USER'@'127.0.0.1' IDENTIFIED BY 'DB_PASSWORD';
CREATE USER IF NOT EXISTS 'DB_USER'@'localhost' IDENTIFIED BY 'DB_PASSWORD';
GRANT SELECT, INSERT, UPDATE, DELETE ON compute1_Data.* TO 'DB_USER'@'127.0.0.1', 'DB_USER'@'localhost';
GRANT SELECT ON compute1_Serials.* TO 'DB_USER'@'127.0.0.1', 'DB_USER'@'localhost';
FLUSH PRIVILEGES;
