/*
 * Exercises ModelObjectDBBill and the bill-level handlers against the configured databases,
 * checking results with the Scalar helper imported from DatabaseTests. The tests cover four
 * behaviours. New bills are numbered and that number reaches nested rows. A stale TimeMark leaves
 * the row untouched. The delete handlers pass bill number, business type and head user to
 * procedures that log into SysBillProcLog. The after-save step runs once per bill number, and a
 * failing after-save rolls the whole save back.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GarriFen.Comm;
using GarriFen.Core;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using static DatabaseTests;

// Bills through ModelObjectDBBill and the business procedures, against the stand-in.
public class BillTests
{
    /// <summary>
    /// Builds a three-level bill: a head, one line and one note. The note's BodyList is null
    /// because it has no details below it. Neither the line nor the note sets BillNo, so the
    /// assertions on TBillLine and TBillNote show that saving fills it in.
    /// </summary>
    static TestBill NewBill(string type, string no = "*")
    {
        var bill = new TestBill { BillNo = no, Customer = "Acme", YwType = type, LoginUserCode = "U1", DbOperationType = DbOperationType.DbotIns };
        var line = new TestBillLine { LineNo = "1", Item = "nut", DbOperationType = DbOperationType.DbotIns };
        line.BodyList.Add(new List<ModelObjectBase> { new TestBillNote { LineNo = "1", NoteNo = "1", DbOperationType = DbOperationType.DbotIns, BodyList = null } });
        bill.BodyList.Add(new List<ModelObjectBase> { line });
        return bill;
    }

    // New bills get the next number, which every inserted row under them carries; a stale
    // TimeMark is refused with nothing written.
    [Fact]
    public void SaveNumbersNewBillsAndRefusesStaleTimeMarks()
    {
        // The second bill passes null instead of "*" as its number and is still expected to be
        // numbered.
        TestBill first = NewBill("J5"), second = NewBill("J5", null);
        DBResult result = new ModelObjectDBBill().Save(first);
        Assert.True(result.Success, result.Message);
        Assert.True(new ModelObjectDBBill().Save(second).Success);
        Assert.Matches("^J5[0-9]{8}$", first.BillNo);
        // The two saves are expected to take consecutive numbers. Substring(2) strips the
        // two-character type "J5". For example, J500000041 followed by J500000042 gives 41 + 1 =
        // 42.
        Assert.Equal(long.Parse(first.BillNo.Substring(2)) + 1, long.Parse(second.BillNo.Substring(2)));
        Assert.Equal(1L, Scalar("select count(*) from TBillLine where BillNo=@p0", first.BillNo));
        Assert.Equal(1L, Scalar("select count(*) from TBillNote where BillNo=@p0", first.BillNo));

        // No TimeMark is set here. The first save of this object succeeds and the second, with the
        // same object, is refused.
        var update = new TestBill { BillNo = first.BillNo, Customer = "Beta", YwType = "J5", DbOperationType = DbOperationType.DbotUpd, BodyList = null };
        result = new ModelObjectDBBill().Save(update);
        Assert.True(result.Success, result.Message);
        update.Customer = "Gamma";
        result = new ModelObjectDBBill().Save(update);
        Assert.False(result.Success);
        Assert.Equal("数据已被其他人修改!请刷新后重试!", result.Message);
        // Customer is still Beta, so the refused save wrote nothing.
        Assert.Equal("Beta", Scalar("select Customer from TBill where BillNo=@p0", first.BillNo));
    }

    // The procedures get bill number, business type and the head's user; body rows need none;
    // a missing procedure or an answer other than 1 fails with a message.
    [Fact]
    public void DeleteProceduresGetTheBillAndTheHeadsUser()
    {
        // Calls the handlers directly inside the caller's own transaction rather than through a
        // save. The head's YwType, LoginUserCode and LoginUserName are the values expected in the
        // procedure log.
        var head = new TestBill { BillNo = "J6-1", YwType = "J6", LoginUserCode = "U6", LoginUserName = "Ann" };
        Database db = DatabaseFactory.CreateDatabase();
        using (DbConnection connection = db.CreateConnection())
        {
            connection.Open();
            DbTransaction transaction = connection.BeginTransaction();
            Assert.True(head.BeforeDeleteHandler(db, connection, transaction).Success);
            Assert.True(head.AfterDeleteHandler(db, connection, transaction).Success);
            // A body row's handler is expected to succeed at once with a fixed message, without
            // calling any procedure.
            DBResult body = new TestBillLine().BeforeDeleteHandler(db, connection, transaction);
            Assert.True(body.Success);
            Assert.Equal("不需要处理", body.Message);
            transaction.Commit();
        }
        // Each handler call is expected to leave one SysBillProcLog row. Ordering by ID shows the
        // before-delete call came first.
        Assert.Equal("sMsSysBeforeDelete J6 U6 Ann,sMsSysAfterDelete J6 U6 Ann",
            Scalar("select group_concat(concat_ws(' ', ProcName, YwType, UserCode, UserName) order by ID) from SysBillProcLog where BillNo=@p0", "J6-1"));

        // Against the GarriFenB database, the before-delete procedure is expected to be missing,
        // which gives a failure naming it. The after-delete procedure there is expected to answer
        // with something other than 1, and its message "refused" is passed through. The
        // transaction is never committed.
        Database other = DatabaseFactory.CreateDatabase("GarriFenB");
        using (DbConnection connection = other.CreateConnection())
        {
            connection.Open();
            DbTransaction transaction = connection.BeginTransaction();
            DBResult missing = head.BeforeDeleteHandler(other, connection, transaction);
            Assert.False(missing.Success);
            Assert.Contains("sMsSysBeforeDelete", missing.Message);
            DBResult refused = head.AfterDeleteHandler(other, connection, transaction);
            Assert.False(refused.Success);
            Assert.Equal("refused", refused.Message);
        }
    }

    // The after-save procedure runs once per bill number, with the head's business type and user.
    [Fact]
    public void AfterSaveRunsOncePerBillNumber()
    {
        TestBill first = NewBill("A4"), second = NewBill("A4");
        // Saves two bills in one call. Each must get its own number and its own single after-save
        // log entry.
        DBResult result = new ModelObjectDBBill().Save(new List<ModelObjectBase> { first, second });
        Assert.True(result.Success, result.Message);
        const string calls = "select group_concat(concat_ws(' ', YwType, UserCode)) from SysBillProcLog where ProcName='sMsSysAfterSave' and BillNo=@p0";
        Assert.Equal("A4 U1", Scalar(calls, first.BillNo));
        Assert.Equal("A4 U1", Scalar(calls, second.BillNo));

        var update = new TestBill { BillNo = first.BillNo, YwType = "A4", LoginUserCode = "U2", DbOperationType = DbOperationType.DbotUpd };
        // The same update object appears twice in the list. The after-save log for that number
        // grows by only one entry, "A4 U2", which shows one call per bill number.
        result = new ModelObjectDBBill().Save(new List<ModelObjectBase> { update, update });
        Assert.True(result.Success, result.Message);
        Assert.Equal("A4 U1,A4 U2", Scalar(calls, first.BillNo));
    }

    [Fact]
    public void AFailingAfterSaveRollsTheSaveBack()
    {
        // FailingBill keeps all of TestBill's save behaviour except its after-save handler, which
        // always fails.
        var bill = new FailingBill { BillNo = "F4-1", DbOperationType = DbOperationType.DbotIns };
        DBResult result = new ModelObjectDBBill().Save(bill);
        Assert.False(result.Success);
        Assert.Equal("after-save refused", result.Message);
        // A count of zero shows that the insert made before the failing after-save was rolled
        // back.
        Assert.Equal(0L, Scalar("select count(*) from TBill where BillNo=@p0", "F4-1"));
    }

    class FailingBill : TestBill
    {
        public override DBResult AfterSaveHandler(Database db, IDbConnection idbConn, IDbTransaction idbTran, ref List<DbCommand> listCmd)
        {
            return new DBResult(false, "after-save refused");
        }
    }
}
