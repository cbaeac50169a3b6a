/*
 * Implements each AbstractIABService operation as an empty method, so no call changes any state or
 * invokes any callback.
 */
namespace CardDefense
{
    public class UnityEditorIABService : AbstractIABService
    {
        #region Properties

        protected IABSQLService SQLService { get; set; }
        
        #endregion
        
        #region AbstractIABService overrides

        public override void Initial()
        {
        }
        
        public override void QueryInventory()
        {
        }

        public override void PurchaseItem(IABItemData itemData)
        {
        }

        public override void QueryReceipt()
        {
        }

        public override void ReceiptExchangeItem(IABItemReceipt receipt)
        {
        }

        #endregion
    }
}
