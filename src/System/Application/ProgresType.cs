namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Game progress line; its int indexes avatars and backgrounds, so HiddenObject is 0. All and
    /// None are only level filters.
    /// </summary>
    public enum ProgresType {
        HiddenObject = 0,
        All = 1,
        None = 2
    }
}
