namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Where a tutorial panel shows, or for whom.
    /// </summary>
    public enum ShowTutorialWindow {
        Top,
        Bottom,
        BuyWindow,
        RuslanBot,
        WhitchBot
    }
}
