-- Stand-in for what SQL Server has built in and the library's SQL reads (loaded by
-- stubs/sqlserver/start): getdate(), and the catalog views sysobjects, syscolumns and systypes
-- over information_schema, for ModelObjectBill.GetTableField. A table's id is its name.
CREATE FUNCTION getdate() RETURNS datetime NOT DETERMINISTIC RETURN now();

CREATE VIEW sysobjects AS
  SELECT table_name AS name, table_name AS id, 'U' AS xtype
  FROM information_schema.tables WHERE table_schema = database() AND table_type = 'BASE TABLE';

CREATE VIEW syscolumns AS
  SELECT column_name AS name, table_name AS id, data_type AS xtype
  FROM information_schema.columns WHERE table_schema = database();

CREATE VIEW systypes AS
  SELECT DISTINCT data_type AS name, data_type AS xtype
  FROM information_schema.columns WHERE table_schema = database();
