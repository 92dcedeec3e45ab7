/*
 * Drives a bill save from the console with the customer code given as the only argument. It saves
 * a new order head with two lines, updates only the head's customer, saves the same unchanged
 * object again, and then soft-deletes the order. Each step prints its DBResult. All calls go
 * through one ModelObjectDBBill, and that order of steps matters: the second update is expected to
 * be refused because the head's TimeMark is stale after the first update.
 */
using System;
using System.Collections.Generic;
using GarriFen.Comm;
using GarriFen.Core;

// One caller of the library: saves an order bill, updates it, is refused with a stale TimeMark,
// and soft-deletes it. Usage: Example.exe CUSTOMER
public class OrderHead : ModelObjectBillHead
{
    public OrderHead() { TableName = "SOrder"; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string BillNo { get; set; }

    [ModelDB]
    public string Customer { get; set; }

    public long TimeMark { get; set; }
}

public class OrderLine : ModelObjectBillBody
{
    public OrderLine() { TableName = "SOrderLine"; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public string BillNo { get; set; }

    [ModelDB(MDBType = ModelDBOprationType.All, IsPrimary = true)]
    public int LineNo { get; set; }

    [ModelDB]
    public string Item { get; set; }

    [ModelDB]
    public decimal Quantity { get; set; }
}

public static class Program
{
    public static int Main(string[] args)
    {
        // Exactly one argument is required; anything else prints the usage line and exits with
        // code 2.
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Example.exe CUSTOMER");
            return 2;
        }
        // A BillNo of "*" marks the head as new, and the save gives it a number. BillTests expect
        // that number to be the YwType followed by eight digits, for example "SO" plus eight
        // digits.
        var order = new OrderHead { BillNo = "*", Customer = args[0], YwType = "SO", LoginUserCode = "demo", LoginUserName = "Demo", DbOperationType = DbOperationType.DbotIns };
        // BodyList is a list of detail groups. This adds one group of two lines that carry no
        // BillNo of their own; BillTests expect inserted rows under a new bill to receive its
        // number.
        order.BodyList.Add(new List<ModelObjectBase> {
            new OrderLine { LineNo = 1, Item = "Bolt", Quantity = 10, DbOperationType = DbOperationType.DbotIns },
            new OrderLine { LineNo = 2, Item = "Nut", Quantity = 20, DbOperationType = DbOperationType.DbotIns } });
        var bills = new ModelObjectDBBill();
        Print("save new order", bills.Save(order));
        Console.WriteLine("bill number: " + order.BillNo);

        // The body list is cleared before the update, so only the head row is updated.
        order.BodyList.Clear();
        order.Customer = args[0] + " (changed)";
        order.DbOperationType = DbOperationType.DbotUpd;
        Print("save changed customer", bills.Save(order));
        // The object is the same one that was just saved. As in BillTests, the save is expected to
        // fail, and nothing is written.
        Print("save again with the old TimeMark", bills.Save(order));
        // The true flag makes this a soft delete, which marks ISDELETE, DELETETIME and DELETEUSER
        // on the row; "demo" is recorded as DELETEUSER.
        Print("soft delete", bills.Delete(order, "demo", true));
        return 0;
    }

    static void Print(string step, DBResult result)
    {
        Console.WriteLine(step + ": Success=" + result.Success + " Message=" + result.Message);
    }
}
