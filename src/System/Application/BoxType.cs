namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Sorting box of an item, read by name from the level data; none stays last, since random
    /// picks skip the last value.
    /// </summary>
    public enum BoxType {
        box1,
        box2,
        box3,
        box4,
        none
    }
}
