/*
 * Provides a public method that destroys the game object holding this component.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeAnimObjectDestroy : MonoBehaviour
    {
        public void DestoryGo()
        {
            Destroy(gameObject);
        }
    }
}
