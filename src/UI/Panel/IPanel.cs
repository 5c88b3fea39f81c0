namespace Assets.Scripts.UI.Panel
{
    /// <summary>
    /// A full-screen panel that the UI controller shows and closes.
    /// </summary>
    public interface IPanel
    {
        void Show();

        void Close();
    }
}
