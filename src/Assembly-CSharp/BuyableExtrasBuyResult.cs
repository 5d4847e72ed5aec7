/// <summary>
/// Result of buying an extra: Ignore is zero, then Allow and Disallow.
/// </summary>
public enum BuyableExtrasBuyResult
{
    Ignore = 0,
    Allow,
    Disallow
}
