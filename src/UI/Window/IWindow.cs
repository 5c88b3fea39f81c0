namespace Assets.Scripts.UI.Window
{
    /// <summary>
    /// A dialog window that the UI controller closes.
    /// </summary>
    public interface IWindow
    {
        void Close();
    }
}
