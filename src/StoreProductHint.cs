using UnityEngine;

/// <summary>
/// One hint pack slot in the hint store; a tap asks the store to buy its product.
/// </summary>
public class StoreProductHint : MonoBehaviour
{
	public TMPro.TextMeshPro amountText;
	public TMPro.TextMeshPro priceText;

	string mProductId;

	void Awake()
	{
		GameUtils.Assert(amountText, "assert failed");
		GameUtils.Assert(priceText, "assert failed");
	}

	public void SetProduct(int amount, string price, string productId, IAPType iapType)
	{
		amountText.text = amount.ToString();
		priceText.text = price;
		mProductId = productId;
	}

	void OnClick()
	{
		MessageKit<string>.post(Events.IAPEvent.PurchaseItem, mProductId);
	}
}
