// Stand-in for the Tenjin attribution SDK: prints "[analytics] tenjin ..." for what it would send.
using System.Globalization;
using UnityEngine;

public static class Tenjin
{
    public static BaseTenjin getInstance(string apiKey) => new BaseTenjin();
}

public class BaseTenjin
{
    public void Connect() => Engine.Print("[analytics] tenjin connect");

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        Engine.Print(string.Format(CultureInfo.InvariantCulture, "[analytics] tenjin transaction {0} {1} x {2} {3}", productId, quantity, unitPrice, currencyCode));
    }
}
