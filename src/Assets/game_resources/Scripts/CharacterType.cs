/// <summary>
/// The two character kinds: Knubles and Queen.
/// </summary>
public enum CharacterType
{
    Knubles,
    Queen
}
