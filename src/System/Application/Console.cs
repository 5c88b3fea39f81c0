namespace Assets.Scripts.System.Application {
    /// <summary>
    /// In-game debug console: it writes each line out as it is logged.
    /// </summary>
    public static class Console {
        public static void LOG(string message) {
            global::System.Console.WriteLine(message);
        }

        /// <summary>
        /// Lines are written as they come, so there is nothing more to open.
        /// </summary>
        public static void Show() {
        }
    }
}
