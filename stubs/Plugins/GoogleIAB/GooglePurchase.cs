// Stands in for the Google billing plugin's GooglePurchase: one purchase the player owns.
public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        Purchased
    }

    public string productId;
    public string purchaseToken;
    public GooglePurchaseState purchaseState;
}
