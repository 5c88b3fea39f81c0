namespace Assets.Scripts.UI
{
    /// <summary>
    /// Marks a UI element: a panel or a window.
    /// </summary>
    public interface IUIElement
    {
    }
}
