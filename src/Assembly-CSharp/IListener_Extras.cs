/// <summary>
/// Receives a bought extra and returns whether to allow it, disallow it or ignore it.
/// </summary>
public interface IListener_Extras
{
    BuyableExtrasBuyResult OnExtraBought(BuyableExtras extra);
}
