-- The example's tables, loaded by: stubs/sqlserver/start example/tables.sql
CREATE TABLE SOrder (
  BillNo varchar(20) NOT NULL PRIMARY KEY,
  Customer varchar(50),
  TimeMark bigint NOT NULL DEFAULT 0,
  ISDELETE int NOT NULL DEFAULT 0,
  DELETETIME datetime NULL,
  DELETEUSER varchar(50) NULL
);

-- Stands in for SQL Server's rowversion: each update raises the mark.
CREATE TRIGGER SOrderTimeMark BEFORE UPDATE ON SOrder FOR EACH ROW SET NEW.TimeMark = OLD.TimeMark + 1;

CREATE TABLE SOrderLine (
  BillNo varchar(20) NOT NULL,
  LineNo int NOT NULL,
  Item varchar(50),
  Quantity decimal(18, 4),
  PRIMARY KEY (BillNo, LineNo)
);
