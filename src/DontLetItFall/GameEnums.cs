namespace DorreMex.DontLetItFall
{
    /// <summary>
    /// The two sides balls are sorted to; the values index GameRules.ZoneTags and the skins.
    /// </summary>
    public enum Sides
    {
        Left = 0,
        Right = 1
    }

    /// <summary>
    /// How an object skin is unlocked in the shop.
    /// </summary>
    public enum UnlockType
    {
        Stars,
        Facebook,
        Wheel
    }

    /// <summary>
    /// The level design rules SpawnZone.AddGameAlterer applies.
    /// </summary>
    public enum LevelDesignElementType
    {
        SpawnDelay,
        Skip,
        PatternAdd,
        PatternChangeSpeed,
        ChangeX,
        Gravity
    }
}
