// Stand-in for the maker's store agent. No store can be reached here, so every purchase answers as cancelled (unpaid);
// only test code may set paidForTests. Answers come on the next frame, as the store's do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public enum IAPResult { SUCCESS, CANCELLED, FAILED }

public class IAPAgent : NativeAgent<IAPAgent>
{
	/// <summary>Set only by test code: purchases then succeed with a receipt.</summary>
	public static bool paidForTests;

	readonly List<string> owned = new List<string>();

	/// <summary>Answers each product with the listed USD price, formatted as the store shows it.</summary>
	public void requestProducts(IDictionary<string, double> listedPrices, Action<List<IAPProduct>> callback)
	{
		var products = listedPrices.Select(p => new IAPProduct { m_productId = p.Key, m_currencyCode = "USD", m_currencyAmount = p.Value, m_formattedPrice = p.Value.ToString("$0.00", CultureInfo.InvariantCulture) }).ToList();
		Later(() => callback(products));
	}

	/// <summary>Answers the result and, when paid, the receipt data: {receipt, signature}.</summary>
	public void purchase(string productId, Action<IAPResult, string[]> callback)
	{
		if (!paidForTests)
		{
			Later(() => callback(IAPResult.CANCELLED, null));
			return;
		}
		owned.Add(productId);
		string receipt = "{\"productId\":\"" + productId + "\",\"orderId\":\"" + Guid.NewGuid().ToString("N") + "\"}";
		Later(() => callback(IAPResult.SUCCESS, new[] { receipt, Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(receipt))) }));
	}

	/// <summary>Answers the products bought in this session.</summary>
	public void restorePurchases(Action<List<string>> callback)
	{
		var products = owned.ToList();
		Later(() => callback(products));
	}
}
