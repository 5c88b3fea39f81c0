namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Kind of a level item. The plain item is 0: LevelAssociations reads it as 0 and HO_Element
    /// as Default.
    /// </summary>
    public enum ElementType {
        HoElement,
        Default = HoElement,
        HoElementBig,
        HoElementSmol,
        Cristal,
        Bomb,
        List,
        MemoryItem
    }
}
