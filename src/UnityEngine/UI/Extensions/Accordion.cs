using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Holds only the transition settings for collapsible panels. The required vertical layout,
    /// size fitter and toggle group must sit on the same object.
    /// </summary>
    [AddComponentMenu("UI/Extensions/Accordion/Accordion Group"), RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter))]
    [RequireComponent(typeof(ToggleGroup))]
    public class Accordion : MonoBehaviour
    {
        [SerializeField] private Transition m_Transition = Transition.Instant;

        [SerializeField] private float m_TransitionDuration = 0.3f;

        public enum Transition
        {
            Instant,
            Tween
        }

        /// <summary>
        /// Transition mode for the accordion group then the collapsible panels will collpase/expand
        /// </summary>
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }

        /// <summary>
        /// The duration, in seconds, for the collapse to complete
        /// </summary>
        public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
    }
}
