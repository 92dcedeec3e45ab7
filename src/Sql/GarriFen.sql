-- Database objects that GarriFen calls by name (ModelObjectBill.GetNewBillNo and
-- ProcedureHandlerComm). Load it into the program's database.

-- The last number given for each bill type.
CREATE TABLE SysBillNo (
  BillType varchar(12) NOT NULL PRIMARY KEY,
  LastNo bigint NOT NULL
);

-- One row for each call of a business procedure.
CREATE TABLE SysBillProcLog (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProcName varchar(50) NOT NULL,
  BillNo varchar(50),
  YwType varchar(50),
  UserCode varchar(50),
  UserName varchar(100),
  CallTime datetime NOT NULL
);

DELIMITER //

-- The next bill number of a type: the type followed by its count, at least 8 digits.
-- LAST_INSERT_ID(x) keeps the count of this very call, so two callers never get the same one.
CREATE PROCEDURE sSysGetBillNo(IN ps_BillType varchar(12), OUT ps_BillNo varchar(20))
BEGIN
  INSERT INTO SysBillNo (BillType, LastNo) VALUES (ps_BillType, LAST_INSERT_ID(1))
    ON DUPLICATE KEY UPDATE LastNo = LAST_INSERT_ID(LastNo + 1);
  SET ps_BillNo = concat(ps_BillType, lpad(LAST_INSERT_ID(), greatest(8, char_length(LAST_INSERT_ID())), '0'));
END //

CREATE PROCEDURE sMsSysLogCall(IN ps_ProcName varchar(50), IN ps_BillNo varchar(50), IN ps_YwType varchar(50),
  IN ps_UserCode varchar(50), IN ps_UserName varchar(100))
BEGIN
  INSERT INTO SysBillProcLog (ProcName, BillNo, YwType, UserCode, UserName, CallTime)
    VALUES (ps_ProcName, ps_BillNo, ps_YwType, ps_UserCode, ps_UserName, now());
END //

-- The business procedures: each records its call and answers success.
CREATE PROCEDURE sMsSysAfterSave(IN ps_BillNo varchar(50), IN ps_YwType varchar(50), IN ps_UserCode varchar(50),
  IN ps_UserName varchar(100), OUT pi_Result int, OUT ps_Message varchar(2000))
BEGIN
  CALL sMsSysLogCall('sMsSysAfterSave', ps_BillNo, ps_YwType, ps_UserCode, ps_UserName);
  SET pi_Result = 1, ps_Message = '';
END //

CREATE PROCEDURE sMsSysBeforeDelete(IN ps_BillNo varchar(50), IN ps_YwType varchar(50), IN ps_UserCode varchar(50),
  IN ps_UserName varchar(100), OUT pi_Result int, OUT ps_Message varchar(2000))
BEGIN
  CALL sMsSysLogCall('sMsSysBeforeDelete', ps_BillNo, ps_YwType, ps_UserCode, ps_UserName);
  SET pi_Result = 1, ps_Message = '';
END //

CREATE PROCEDURE sMsSysAfterDelete(IN ps_BillNo varchar(50), IN ps_YwType varchar(50), IN ps_UserCode varchar(50),
  IN ps_UserName varchar(100), OUT pi_Result int, OUT ps_Message varchar(2000))
BEGIN
  CALL sMsSysLogCall('sMsSysAfterDelete', ps_BillNo, ps_YwType, ps_UserCode, ps_UserName);
  SET pi_Result = 1, ps_Message = '';
END //

DELIMITER ;
