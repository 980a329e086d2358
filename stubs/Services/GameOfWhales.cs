// Stand-in for the Game of Whales monetization service: nothing is sent; each call is logged with
// its arguments.
using System.Globalization;
using UnityEngine;

public static class GameOfWhales
{
    public static void Init(string store)
    {
        Debug.Log("GameOfWhales.Init " + store);
    }

    public static void InAppPurchased(string sku, float price, string currency, string transactionId, string receipt)
    {
        Debug.Log("GameOfWhales.InAppPurchased " + sku + " " + price.ToString(CultureInfo.InvariantCulture) + " "
            + currency + " " + transactionId + " " + receipt);
    }
}
