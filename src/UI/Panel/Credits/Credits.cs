using Assets.Scripts.System.Application;

namespace Assets.Scripts.UI.Panel.Credits
{
    /// <summary>
    /// Credits panel; Back closes it and the panel under it shows again.
    /// </summary>
    public class Credits : ObjectPanel
    {
        public void OnBackButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnClosePanel(this);
        }
    }
}
