// Stands in for the Google billing plugin's GoogleSkuInfo: one product of the store's catalogue.
public class GoogleSkuInfo
{
    public string productId;
    public string title;
    public string description;
    public string price;

    public override string ToString()
    {
        return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, price: {2}, description: {3}", productId, title, price, description);
    }
}
