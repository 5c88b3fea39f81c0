namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Bot opponents, one per entry of GlobalConst.BOT_SCORE and BOT_NAMES.
    /// </summary>
    public enum PlayersBot {
        player_1,
        player_2,
        player_3,
        player_4,
        player_5,
        player_6,
        player_7,
        player_8
    }
}
