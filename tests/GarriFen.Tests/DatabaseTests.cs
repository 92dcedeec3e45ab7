/*
 * Exercises ModelObjectDB and ModelObjectDB_Base directly against the default database and the one
 * named GarriFenB. The Scalar helper, also used by BillTests, reads results back over a separate
 * connection. The tests check that saves follow each row's DbOperationType at every depth, that
 * one failing row rolls back every bill in the call and logs why, and that a save can target a
 * named database. They also check deletes with extra statements, soft deletes, and building a bill
 * from JSON using the table's columns.
 */
using System.Collections.Generic;
using System.Data.Common;
using GarriFen.Comm;
using GarriFen.Core;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

// Against the SQL Server stand-in (stubs/sqlserver/start with tables.sql).
public class DatabaseTests
{
    public static object Scalar(string sql, params object[] values)
    {
        using (DbConnection connection = DatabaseFactory.CreateDatabase().CreateConnection())
        using (DbCommand command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
            return command.ExecuteScalar();
        }
    }

    static TestBill Bill(string no, DbOperationType type = DbOperationType.DbotIns)
    {
        return new TestBill { BillNo = no, Customer = "Acme", DbOperationType = type };
    }

    static TestBillLine Line(string no, string line, string item, DbOperationType type = DbOperationType.DbotIns)
    {
        return new TestBillLine { BillNo = no, LineNo = line, Item = item, DbOperationType = type };
    }

    // Head and every body list, at any depth, are written by each row's DbOperationType.
    [Fact]
    public void SaveWritesHeadAndNestedDetails()
    {
        // Bill and Line default to DbotIns, so this first save is all inserts.
        var bill = Bill("J2-1");
        var first = Line("J2-1", "1", "nut");
        // A null BodyList is a row with no details of its own.
        first.BodyList.Add(new List<ModelObjectBase> { new TestBillNote { BillNo = "J2-1", LineNo = "1", NoteNo = "1", Text = "n", DbOperationType = DbOperationType.DbotIns, BodyList = null } });
        bill.BodyList.Add(new List<ModelObjectBase> { first, Line("J2-1", "2", "bolt") });
        DBResult result = new ModelObjectDB().Save(bill);
        Assert.True(result.Success, result.Message);
        Assert.Equal("数据保存成功", result.Message);
        Assert.Equal("nut,bolt", Scalar("select group_concat(Item order by LineNo) from TBillLine where BillNo=@p0", "J2-1"));
        Assert.Equal("n", Scalar("select Text from TBillNote where BillNo=@p0 and LineNo='1'", "J2-1"));

        var again = Bill("J2-1", DbOperationType.DbotUpd);
        again.Customer = "Beta";
        var pin = Line("J2-1", "3", "pin");
        pin.BodyList = null;
        again.BodyList.Add(new List<ModelObjectBase> {
            Line("J2-1", "1", "washer", DbOperationType.DbotUpd), Line("J2-1", "2", null, DbOperationType.DbotDel), pin });
        // ModelObjectDB_Base is expected to give the same result as ModelObjectDB for the same
        // bill.
        result = new ModelObjectDB_Base().Save(again);
        Assert.True(result.Success, result.Message);
        Assert.Equal("Beta", Scalar("select Customer from TBill where BillNo=@p0", "J2-1"));
        Assert.Equal("washer,pin", Scalar("select group_concat(Item order by LineNo) from TBillLine where BillNo=@p0", "J2-1"));
    }

    [Fact]
    public void AFailingRowRollsTheWholeSaveBackAndLogsWhy()
    {
        var bill = Bill("J2-3");
        // Both lines have key J2-3-1, so the second insert is expected to hit a duplicate-key
        // error.
        bill.BodyList.Add(new List<ModelObjectBase> { Line("J2-3", "1", "a"), Line("J2-3", "1", "b") });
        DBResult result;
        using (var log = new LogCapture())
        {
            // J2-2 is valid and comes first, yet the assertion at the end expects it rolled back
            // too, because both bills share one transaction.
            result = new ModelObjectDB().Save(new List<ModelObjectBase> { Bill("J2-2"), bill });
            // The failure is expected to be logged as a ModelDbException in the General category
            // with priority 3, and read while LogCapture is still attached.
            Assert.Contains("[General] Information priority=3 event=100: GarriFen.Core.ModelDbException", log.Text);
        }
        Assert.False(result.Success);
        Assert.Contains("Duplicate entry 'J2-3-1'", result.Message);
        Assert.Equal(0L, Scalar("select count(*) from TBill where BillNo in (@p0, @p1)", "J2-2", "J2-3"));
    }

    [Fact]
    public void SaveToANamedDatabase()
    {
        // The second argument names a connection string. The row must appear only in GarriFenB's
        // TBill, not in the default database.
        DBResult result = new ModelObjectDB().Save(Bill("J2-4"), "GarriFenB");
        Assert.True(result.Success, result.Message);
        Assert.Equal(1L, Scalar("select count(*) from GarriFenB.TBill where BillNo=@p0", "J2-4"));
        Assert.Equal(0L, Scalar("select count(*) from TBill where BillNo=@p0", "J2-4"));
    }

    // The extra statements run, then the row is deleted by its keys, in one transaction.
    [Fact]
    public void DeleteRunsTheStatementsThenDeletesByKeys()
    {
        var bill = Bill("J3-1");
        bill.BodyList.Add(new List<ModelObjectBase> { Line("J3-1", "1", "a") });
        Assert.True(new ModelObjectDB().Save(new List<ModelObjectBase> { bill, Bill("J3-2") }).Success);

        // The extra statement runs first, removing the line rows, and then the head is deleted by
        // its key in the same transaction.
        DBResult result = new ModelObjectDB().Delete(Bill("J3-1"), "delete from TBillLine where BillNo='J3-1'");
        Assert.True(result.Success, result.Message);
        Assert.Equal(0L, Scalar("select count(*) from TBill where BillNo=@p0", "J3-1"));
        Assert.Equal(0L, Scalar("select count(*) from TBillLine where BillNo=@p0", "J3-1"));

        // The extra statement fails, so the key delete that follows is rolled back with it and
        // J3-2 survives. The provider's error text becomes the message.
        result = new ModelObjectDB().Delete(Bill("J3-2"), "delete from NoSuchTable");
        Assert.False(result.Success);
        Assert.Contains("NoSuchTable", result.Message);
        Assert.Equal(1L, Scalar("select count(*) from TBill where BillNo=@p0", "J3-2"));
    }

    // ISDELETE=1, DELETETIME and DELETEUSER are set on the row.
    [Fact]
    public void SoftDeleteMarksTheRow()
    {
        Assert.True(new ModelObjectDB().Save(Bill("J4-1")).Success);
        // The user name contains a quote. ModelTests show the soft-delete SQL doubles it, so it is
        // stored intact as O'Neil.
        DBResult result = new ModelObjectDB().Delete(Bill("J4-1"), "O'Neil", true);
        Assert.True(result.Success, result.Message);
        // DELETETIME is only checked for being set; "is not null" yields 1.
        Assert.Equal("1 O'Neil 1", Scalar("select concat_ws(' ', ISDELETE, DELETEUSER, DELETETIME is not null) from TBill where BillNo=@p0", "J4-1"));
    }

    // SetValue(db, json) reads the table's columns; savable ones are saved, a timestamp is not.
    [Fact]
    public void SetValueFromJsonFollowsTheTableColumns()
    {
        // ExtBill has no [ModelDB] properties; all of its values live in extension fields.
        var bill = new ExtBill { DbOperationType = DbOperationType.DbotIns };
        // The database argument lets SetValue read TBill's columns. The test expects SaveDic to
        // hold seven entries afterwards.
        bill.SetValue(DatabaseFactory.CreateDatabase(), "{\"BillNo\":\"J7-1\",\"Customer\":\"Acme\",\"Stamp\":\"2020-01-01\",\"Note\":\"x\"}");
        Assert.Equal(7, bill.SaveDic.Count);
        Assert.False(bill.CanSave("Stamp"));
        Assert.True(bill.CanSave("Customer"));
        // Stamp and Note were in the JSON but are left out of the insert; only the savable BillNo
        // and Customer are listed.
        Assert.Equal("Insert Into TBill ([BillNo],[Customer] )  Values (@BillNo,@Customer ) ", bill.GenInsertSql());
        DBResult result = new ModelObjectDB().Save(bill);
        Assert.True(result.Success, result.Message);
        Assert.Equal("Acme", Scalar("select Customer from TBill where BillNo=@p0", "J7-1"));
    }
}
