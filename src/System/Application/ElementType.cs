namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Kind of a level item.
    /// </summary>
    public enum ElementType {
        Default,
        HoElement,
        HoElementBig,
        HoElementSmol,
        Cristal,
        Bomb,
        List,
        MemoryItem
    }
}
