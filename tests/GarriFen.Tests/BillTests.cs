using System.Collections.Generic;
using System.Data.Common;
using GarriFen.Comm;
using GarriFen.Core;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;
using static DatabaseTests;

// Bills through ModelObjectDBBill and the business procedures, against the stand-in.
public class BillTests
{
    static TestBill NewBill(string type, string no = "*")
    {
        var bill = new TestBill { BillNo = no, Customer = "Acme", YwType = type, LoginUserCode = "U1", DbOperationType = DbOperationType.DbotIns };
        var line = new TestBillLine { LineNo = "1", Item = "nut", DbOperationType = DbOperationType.DbotIns };
        line.BodyList.Add(new List<ModelObjectBase> { new TestBillNote { LineNo = "1", NoteNo = "1", DbOperationType = DbOperationType.DbotIns } });
        bill.BodyList.Add(new List<ModelObjectBase> { line });
        return bill;
    }

    // J5: new bills get the next number, which every inserted row under them carries; a stale
    // TimeMark is refused with nothing written.
    [Fact]
    public void SaveNumbersNewBillsAndRefusesStaleTimeMarks()
    {
        TestBill first = NewBill("J5"), second = NewBill("J5", null);
        DBResult result = new ModelObjectDBBill().Save(first);
        Assert.True(result.Success, result.Message);
        Assert.True(new ModelObjectDBBill().Save(second).Success);
        Assert.Matches("^J5[0-9]{8}$", first.BillNo);
        Assert.Equal(long.Parse(first.BillNo.Substring(2)) + 1, long.Parse(second.BillNo.Substring(2)));
        Assert.Equal(1L, Scalar("select count(*) from TBillLine where BillNo=@p0", first.BillNo));
        Assert.Equal(1L, Scalar("select count(*) from TBillNote where BillNo=@p0", first.BillNo));

        var update = new TestBill { BillNo = first.BillNo, Customer = "Beta", YwType = "J5", DbOperationType = DbOperationType.DbotUpd };
        result = new ModelObjectDBBill().Save(update);
        Assert.True(result.Success, result.Message);
        update.Customer = "Gamma";
        result = new ModelObjectDBBill().Save(update);
        Assert.False(result.Success);
        Assert.Equal("数据已被其他人修改!请刷新后重试!", result.Message);
        Assert.Equal("Beta", Scalar("select Customer from TBill where BillNo=@p0", first.BillNo));
    }

    // J6: the procedures get bill number, business type and the head's user; body rows need none;
    // a missing procedure or an answer other than 1 fails with a message.
    [Fact]
    public void DeleteProceduresGetTheBillAndTheHeadsUser()
    {
        var head = new TestBill { BillNo = "J6-1", YwType = "J6", LoginUserCode = "U6", LoginUserName = "Ann" };
        Database db = DatabaseFactory.CreateDatabase();
        using (DbConnection connection = db.CreateConnection())
        {
            connection.Open();
            DbTransaction transaction = connection.BeginTransaction();
            Assert.True(head.BeforeDeleteHandler(db, connection, transaction).Success);
            Assert.True(head.AfterDeleteHandler(db, connection, transaction).Success);
            DBResult body = new TestBillLine().BeforeDeleteHandler(db, connection, transaction);
            Assert.True(body.Success);
            Assert.Equal("不需要处理", body.Message);
            transaction.Commit();
        }
        Assert.Equal("sMsSysBeforeDelete J6 U6 Ann,sMsSysAfterDelete J6 U6 Ann",
            Scalar("select group_concat(concat_ws(' ', ProcName, YwType, UserCode, UserName) order by ID) from SysBillProcLog where BillNo=@p0", "J6-1"));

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
}
