// Stand-in for the Swrve SDK's IapRewards (global namespace, as the game names it): the currency and amount a purchase
// gave.
public class IapRewards
{
    readonly string currency;
    readonly long amount;

    public IapRewards(string currency, long amount)
    {
        this.currency = currency;
        this.amount = amount;
    }

    public override string ToString()
    {
        return amount + " " + currency;
    }
}
