namespace CardDefense
{
    /// <summary>
    /// Message ids of the deposit dialogs, as PanelDeposit.ShowDialog takes them; Unknow (0) falls
    /// back to the service error message there.
    /// </summary>
    public static class EnumDepositDialog
    {
        public const int Unknow = 0;
        public const int deposit_purchase_fatal_error = PanelDeposit.ServiceErrorMessageId;
        public const int deposit_repair_purchase_no_history = PanelDeposit.NoReceiptFoundMessageId;
        public const int deposit_purchase_failed_consume_failed = PanelDeposit.AlreadyOwnedItemMessageId;
    }
}
