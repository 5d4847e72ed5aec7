/// <summary>
/// Numbers eight gold packs, from GOLD_PACK_1 at zero to GOLD_PACK_8 at seven.
/// </summary>
public enum GoldPack
{
    GOLD_PACK_1,
    GOLD_PACK_2,
    GOLD_PACK_3,
    GOLD_PACK_4,
    GOLD_PACK_5,
    GOLD_PACK_6,
    GOLD_PACK_7,
    GOLD_PACK_8
}
