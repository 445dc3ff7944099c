using UnityEngine.Purchasing;

/// <summary>
/// One store product: StoreManager fills id, type, amount and kind; the store adds the price.
/// </summary>
public class IAPProduct
{
	public string productId;
	public ProductType productType;
	public int itemAmount;
	public IAPType iapType;
	public string localizedPrice;
	public float itemPrice;
}
