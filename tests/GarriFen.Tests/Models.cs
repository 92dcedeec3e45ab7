using System.Collections.Generic;
using GarriFen.Core;

// The tests' own models, derived from the library's bases as a caller derives them.

// A bill head: its table, the bill number as key, a customer and a time mark.
public class TestBill : ModelObjectBillHead
{
    public TestBill() { TableName = "TBill"; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string BillNo { get; set; }

    [ModelDB]
    public string Customer { get; set; }

    public long TimeMark { get; set; }
}

public class TestBillLine : ModelObjectBillBody
{
    public TestBillLine() { TableName = "TBillLine"; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string BillNo { get; set; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string LineNo { get; set; }

    [ModelDB]
    public string Item { get; set; }
}

public class TestBillNote : ModelObjectBillBody
{
    public TestBillNote() { TableName = "TBillNote"; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string BillNo { get; set; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string LineNo { get; set; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string NoteNo { get; set; }

    [ModelDB]
    public string Text { get; set; }
}

// A bill held in extension fields only, keyed by its bill number.
public class ExtBill : ModelObjectBillHead
{
    public ExtBill() { TableName = "TBill"; }

    public override Dictionary<string, ModelDBOprationType> GetPKey()
    {
        return new Dictionary<string, ModelDBOprationType> { { "BillNo", ModelDBOprationType.All } };
    }
}

// A row on the first base class alone.
public class PlainRow : ModelObjectBase_Base
{
    public PlainRow() { TableName = "TPlain"; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string Code { get; set; }

    [ModelDB(InsFieldName = "NAME_", InsParamName = "pName")]
    public string Name { get; set; }
}
