namespace privitix.Enums
{
    /// <summary>
    /// Befehle an einen Tisch von einem mobilen Gerät (TableCommand.tableCommand), wie
    /// MobileOrder.ExecuteTableCommand sie ausführt.
    /// </summary>
    public enum TableCommands
    {
        CreateBill = 1,
        Split = 2,
        TransferTable = 3,
        Cancel = 4,
        Message = 5,
        NextCourse = 6,
        PaymentSignature = 7,
        CustomerView = 8
    }
}
