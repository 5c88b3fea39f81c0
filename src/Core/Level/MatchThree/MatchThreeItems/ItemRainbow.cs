/*
 * Rainbow item that adds one inspector-assigned SpriteRenderer, which CircleIdleAnim exposes for
 * reading and replacing; initialization is inherited unchanged from MatchThreeItem.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeItems
{
    public class ItemRainbow : MatchThreeItem
    {
        [SerializeField] private SpriteRenderer m_circleIdleAnim;

        public SpriteRenderer CircleIdleAnim
        {
            get
            {
                return m_circleIdleAnim;
            }

            set
            {
                m_circleIdleAnim = value;
            }
        }
    }
}
