-- The tests' own tables, loaded by stubs/sqlserver/start after the library's SQL.
CREATE TABLE TBill (
  BillNo varchar(20) NOT NULL PRIMARY KEY,
  Customer varchar(50),
  TimeMark bigint NOT NULL DEFAULT 0,
  Stamp timestamp NULL,
  ISDELETE int NOT NULL DEFAULT 0,
  DELETETIME datetime NULL,
  DELETEUSER varchar(50) NULL
);

-- Stands in for SQL Server's rowversion: each update raises the mark.
CREATE TRIGGER TBillTimeMark BEFORE UPDATE ON TBill FOR EACH ROW SET NEW.TimeMark = OLD.TimeMark + 1;

CREATE TABLE TBillLine (
  BillNo varchar(20) NOT NULL,
  LineNo varchar(10) NOT NULL,
  Item varchar(50),
  PRIMARY KEY (BillNo, LineNo)
);

CREATE TABLE TBillNote (
  BillNo varchar(20) NOT NULL,
  LineNo varchar(10) NOT NULL,
  NoteNo varchar(10) NOT NULL,
  Text varchar(50),
  PRIMARY KEY (BillNo, LineNo, NoteNo)
);

-- A second database, named GarriFenB in App.config: a bill table, no sMsSysBeforeDelete, and an
-- sMsSysAfterDelete that refuses.
DROP DATABASE IF EXISTS GarriFenB;
CREATE DATABASE GarriFenB CHARACTER SET utf8mb4;
GRANT ALL ON GarriFenB.* TO 'garrifen'@'127.0.0.1';
CREATE TABLE GarriFenB.TBill (BillNo varchar(20) NOT NULL PRIMARY KEY, Customer varchar(50));
CREATE PROCEDURE GarriFenB.sMsSysAfterDelete(IN ps_BillNo varchar(50), IN ps_YwType varchar(50), IN ps_UserCode varchar(50),
  IN ps_UserName varchar(100), OUT pi_Result int, OUT ps_Message varchar(2000))
  SET pi_Result = 0, ps_Message = 'refused';
