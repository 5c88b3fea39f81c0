namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Kind of a level item; LevelAssociations reads 0 as the plain item.
    /// </summary>
    public enum ElementType {
        HoElement,
        Default,
        HoElementBig,
        HoElementSmol,
        Cristal,
        Bomb,
        List,
        MemoryItem
    }
}
