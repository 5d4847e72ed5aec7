/// <summary>
/// Two character detail levels: Low is zero and High is one.
/// </summary>
enum CharDetailLevel
{
    Low,
    High
}
