/// <summary>
/// Clothing types with Bad at zero, then body parts, head, shirt, pants, legs and shoes.
/// </summary>
public enum ClothType
{
    Bad,
    BodyTorso,
    BodyLegs,
    BodyRest,

    Head,

    Shirt,
    Pants,

    Legs,
    Shoes
}
