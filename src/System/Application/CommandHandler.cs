namespace Assets.Scripts.System.Application {
    /// <summary>
    /// Runs a console command with its arguments.
    /// </summary>
    internal delegate void CommandHandler(string[] args);
}
