namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Whether a match-three item moves freely or is held by a tile, shown or hidden.
    /// </summary>
    public enum ItemHoldType {
        Item_Can_Move_Diagonal,
        Item_Hold_Visible,
        Item_Hold_Not_Visible
    }
}
