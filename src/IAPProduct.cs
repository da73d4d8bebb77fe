using System.Globalization;
using UnityEngine.Purchasing;

/// <summary>
/// A store product as the game shows it: the store's product and its price. The store gives no
/// price data here, so the price is the pack's default US dollar price from IAPModel.
/// </summary>
public class IAPProduct
{
	public Product unityIAPProduct { get; private set; }
	public decimal price { get; private set; }
	public string formattedPrice { get; private set; }

	public IAPProduct(Product product)
	{
		unityIAPProduct = product;
		// The product id ends with the IAPItem name, e.g. "com.x.game.diamonds3".
		price = (decimal)IAPModel.GetDefaultIAPPriceInUSD(IAPController.GetIAPItem(product.definition.id));
		formattedPrice = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
	}
}
