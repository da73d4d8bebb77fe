// Stand-in for the Swrve SDK's SwrveSDK (global namespace, as the game names it): no Swrve service is here, so each
// call is only written to the log, and nothing is sent.
using System.Collections.Generic;
using System.Linq;

public class SwrveSDK
{
    internal void Record(string call)
    {
        UnityEngine.Debug.Log("Swrve: " + call);
    }

    public void NamedEvent(string name, Dictionary<string, string> payload = null)
    {
        Record("NamedEvent " + name + Text(payload));
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
        Record("UserUpdate" + Text(attributes));
    }

    public void Purchase(string item, string currency, int cost, int quantity)
    {
        Record("Purchase " + item + " " + currency + " " + cost + " " + quantity);
    }

    public void Iap(int quantity, string productId, double productPrice, string currency, IapRewards rewards)
    {
        Record("Iap " + quantity + " " + productId + " " + productPrice + " " + currency + " " + rewards);
    }

    static string Text(Dictionary<string, string> values)
    {
        if (values == null)
        {
            return string.Empty;
        }
        return " {" + string.Join(", ", values.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }
}
