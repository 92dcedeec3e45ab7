/*
 * Checks the model layer without a database. It covers the SQL text built from [ModelDB]
 * properties and extension fields, how extension names are sorted into key, savable and read-only,
 * copying between models, and filling values from names, readers, DataTables and dictionaries. It
 * also covers the fallback values the typed readers return and the states ModelUIStatus accepts.
 * The expected SQL strings are exact, including brackets, spacing and trailing blanks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GarriFen.Core;
using Xunit;

public class ModelTests
{
    // Statements list the [ModelDB] columns by their flags and names, then the extension fields.
    [Fact]
    public void GenSqlListsModelColumnsThenExtensionFields()
    {
        // ID is added as an extension field and ends up in the update and delete conditions, so it
        // is treated as a key.
        var bill = new TestBill();
        bill.AddExtendDate("ID", "7");
        // Remark is marked savable with "1" in SaveDic before its value is added, so it joins the
        // insert and update columns.
        bill.SaveDic.Add("Remark", "1");
        bill.AddExtendDate("Remark", "r");

        Assert.Equal("Insert Into TBill ([BillNo],[Customer],[Remark] )  Values (@BillNo,@Customer,@Remark ) ", bill.GenInsertSql());
        Assert.Equal("update TBill set [Customer]=@Customer,[Remark]=@Remark where [BillNo]=@BillNo and [ID]=@ID", bill.GenUpdateSql());
        // The delete text differs from insert and update: it has a leading space and no brackets
        // around column names.
        Assert.Equal(" delete from TBill where BillNo=@BillNo and ID=@ID", bill.GenDeleteSql());
        // A user name turns the delete into a soft-delete update, with getdate() for the time and
        // the name quoted inline.
        Assert.Equal(" update TBill set ISDELETE=1,DELETETIME=getdate(),DELETEUSER='u' where BillNo=@BillNo and ID=@ID", bill.GenDeleteSql("u"));

        var row = new PlainRow();
        // InsFieldName and InsParamName rename the column and parameter only in the insert; the
        // update still uses Name.
        Assert.Equal("Insert Into TPlain ([Code],[NAME_] )  Values (@Code,@pName ) ", row.GenInsertSql());
        Assert.Equal("update TPlain set [Name]=@Name where [Code]=@Code", row.GenUpdateSql());
        Assert.Equal(" delete from TPlain where Code=@Code", row.GenDeleteSql());
    }

    [Fact]
    public void DeleteWithoutConditionThrowsAndSoftDeleteDoublesQuotes()
    {
        var keyless = new ExtBill();
        // ExtBill declares BillNo as a key but no BillNo value has been added, so there is no
        // condition. Both hard and soft delete throw rather than build an unconditioned statement.
        Assert.Throws<NotSupportedException>(() => keyless.GenDeleteSql());
        Assert.Throws<NotSupportedException>(() => keyless.GenDeleteSql("u"));
        Assert.Throws<NotSupportedException>(() => new PlainRowWithoutKey().GenDeleteSql());

        // The quote in O'Neil is doubled inside the inline literal.
        Assert.EndsWith("DELETEUSER='O''Neil' where Code=@Code", new PlainRow().GenDeleteSql("O'Neil"));
        // A null user becomes an empty literal.
        Assert.Contains("DELETEUSER=''", new PlainRow().GenDeleteSql(null));
    }

    class PlainRowWithoutKey : ModelObjectBase_Base
    {
        [ModelDB]
        public string Name { get; set; }
    }

    // GetPKey keys become key fields, savable names insert/edit fields, the rest read-only.
    [Fact]
    public void AddExtendDateSortsKeysSavableAndReadOnlyNames()
    {
        // Remark is flagged "1" (savable) and Photo "0" before their values are added; the flags
        // decide the MDBType each field gets.
        var bill = new TestBill();
        bill.SaveDic.Add("Remark", "1");
        bill.SaveDic.Add("Photo", "0");
        // GID is expected to become a primary key field with MDBType All.
        bill.AddExtendDate("GID", "g");
        bill.AddExtendDate("Remark", "r");
        bill.AddExtendDate("Photo", "p");
        // A name that is neither key nor in SaveDic still keeps its value in ExtendDic, with
        // MDBType 0.
        bill.AddExtendDate("Unknown", "u");
        bill.AddExtendDate_Show("Shown", "s");

        ModelDBAttribute Mdb(string name) => bill.ExtendDataList.Find(x => x.Name == name).MDB;
        Assert.True(Mdb("GID").IsPrimary);
        Assert.Equal(ModelDBOprationType.All, Mdb("GID").MDBType);
        Assert.Equal(ModelDBOprationType.InsertEdit, Mdb("Remark").MDBType);
        Assert.Equal((ModelDBOprationType)0, Mdb("Photo").MDBType);
        Assert.Equal((ModelDBOprationType)0, Mdb("Unknown").MDBType);
        Assert.Equal((ModelDBOprationType)0, Mdb("Shown").MDBType);
        Assert.Equal("u", bill.ExtendDic["Unknown"]);
        Assert.True(bill.Have("Shown"));
        Assert.False(bill.Have("Other"));

        bill.NoSave("Remark");
        bill.LetSave("Photo");
        // LetSave on a name that was never added does not make CanSave true.
        bill.LetSave("NotThere");
        Assert.False(bill.CanSave("Remark"));
        Assert.True(bill.CanSave("Photo"));
        Assert.False(bill.CanSave("NotThere"));
    }

    [Fact]
    public void CopyCarriesColumnsExtensionsAndSaveFlags()
    {
        // TimeMark has no [ModelDB], so Copy leaves the target's TimeMark at 0, while BillNo,
        // Customer and the extension field carry over.
        var from = new TestBill { BillNo = "B1", Customer = "Acme", TimeMark = 4 };
        from.SaveDic.Add("Remark", "1");
        from.AddExtendDate("Remark", "r");
        var to = new TestBill();
        from.Copy(to);
        Assert.Equal("B1", to.BillNo);
        Assert.Equal("Acme", to.Customer);
        Assert.Equal(0, to.TimeMark);
        Assert.Equal("r", to.ExtendDic["Remark"]);
        Assert.True(to.CanSave("Remark"));

        var other = new TestBill();
        // SetSaveDic copies the save flags. A second call onto the same target throws
        // ArgumentException, since the names are already there.
        from.SetSaveDic(other);
        Assert.True(other.CanSave("Remark"));
        Assert.Throws<ArgumentException>(() => from.SetSaveDic(other));
    }

    // Values land on the typed property or else in the extension fields.
    [Fact]
    public void FillAndReadABill()
    {
        var bill = new TestBill();
        // A bill with no number counts as new, and so does one numbered "*".
        Assert.True(bill.isnew());
        bill.SetPropertyValue("BillNo", "*");
        Assert.True(bill.isnew());
        bill.SetPropertyValue("Customer", "Acme");
        // Qty is not a property, so the value lands in ExtendDic as the string "12".
        bill.SetPropertyValue("Qty", "12");
        Assert.Equal("Acme", bill.Customer);
        Assert.Equal("12", bill.ExtendDic["Qty"]);
        Assert.Equal(12, bill.GetInt32("Qty"));

        var table = new DataTable();
        table.Columns.Add("BillNo");
        table.Columns.Add("Price");
        table.Columns.Add("Flag");
        table.Rows.Add("B7", "2.50", "true");
        var reader = table.CreateDataReader();
        reader.Read();
        // The reader's BillNo fills the property, which makes the bill no longer new. Price and
        // Flag go to extension fields.
        bill.SetPropertyValue(reader);
        Assert.Equal("B7", bill.GetBillNoValue());
        Assert.False(bill.isnew());
        Assert.Equal(2.5m, bill.GetDecimal("Price"));
        Assert.Equal(2.5m, bill.GetMoney("Price"));
        Assert.True(bill.GetBoolen("Flag"));
        // Flag read from the reader as "true" becomes "1".
        bill.SetBoolToTinyint("Flag");
        Assert.Equal("1", bill.GetValue("Flag"));

        // The dictionary's null for Note is expected to read back as null, and STATE is what
        // GetStateValue returns.
        bill.SetValue(new Dictionary<string, string> { { "Note", null }, { "STATE", "A" } });
        Assert.True(bill.isNull("Note"));
        bill.setNoNullDef("Note");
        // After setNoNullDef, writing a blank " " through setValue_NoNull is expected to store
        // "0".
        bill.setValue_NoNull("Note", " ");
        Assert.Equal("0", bill.GetValue("Note"));
        Assert.Equal("A", bill.GetStateValue());

        var line = new TestBillLine();
        // From a DataRow the value is kept as text, "2.50".
        line.SetExtendValue(table, table.Rows[0]);
        Assert.Equal("2.50", line.ExtendDic["Price"]);
        reader = table.CreateDataReader();
        reader.Read();
        // With true as the second argument, the reader's "true" is stored as "TRUE".
        line.SetExtendValue(reader, true);
        Assert.Equal("TRUE", line.ExtendDic["Flag"]);
        Assert.Equal(new[] { "BillNo", "Price", "Flag" }, ModelObjectBill.GetColumnsByDataTable(table));
        Assert.Equal("TRUE", ModelObjectBill.getDicList(new List<ModelObjectBase> { line })[0]["Flag"]);

        var ext = new ExtBill();
        // TimeMarkNext turns the extension value "5" into "6".
        ext.SetValue("TimeMark", "5");
        ext.TimeMarkNext();
        Assert.Equal("6", ext.GetValue("TimeMark"));
        Assert.Equal("b", ModelObjectBill.Deserialize<Dictionary<string, string>>("{\"a\":\"b\"}")["a"]);
    }

    [Fact]
    public void ReadersFallBackOnBadOrMissingValues()
    {
        // Covers the fallbacks for text that does not parse or names that are absent.
        var bill = new TestBill();
        bill.SetValue("Bad", "x");
        Assert.Equal(0, bill.GetInt32("Bad"));
        Assert.Equal(0m, bill.GetDecimal("Bad"));
        // GetMoney falls back to -1, unlike GetDecimal's 0.
        Assert.Equal(-1m, bill.GetMoney("Bad"));
        Assert.Equal("", bill.GetPropertyValue("Customer"));
        Assert.False(bill.GetBoolen("Missing"));
        bill.SetValue("Flag", "True");
        // A Flag set to "True" with SetValue is expected to become "0" here.
        bill.SetBoolToTinyint("Flag");
        Assert.Equal("0", bill.GetValue("Flag"));
        // Setting the long TimeMark property from the string "3" is expected to throw
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => bill.SetPropertyValue("TimeMark", "3"));
        // Assert.Throws matches the exact type, so an unknown name with a null value must throw a
        // plain Exception.
        Assert.Throws<Exception>(() => bill.SetPropertyValue("Missing", null));
    }

    // A status other than 0/I/E/D is refused.
    [Fact]
    public void ModelUIStatusTakesOnlyKnownStates()
    {
        var bill = new TestBill { ModelUIStatus = "E" };
        Assert.Equal("E", bill.ModelUIStatus);
        // The refused value leaves the earlier "E" in place.
        var error = Assert.Throws<Exception>(() => bill.ModelUIStatus = "X");
        Assert.Equal("ModelUIStatus的值不合法!", error.Message);
        Assert.Equal("E", bill.ModelUIStatus);
    }
}
