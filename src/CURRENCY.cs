/// <summary>
/// Lists four currency kinds; FREE is first, so it is the default value.
/// </summary>
public enum CURRENCY {
    FREE,
    BONES,
    SKULLS,
    MONEY,
}
