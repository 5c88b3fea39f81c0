/*
 * Holds one text label, which Initialize sets to the given message.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
    public class ComboTips : MonoBehaviour
    {
        [SerializeField]
        private Text m_textValue;

        public void Initialize(string message)
        {
            m_textValue.text = message;
        }
    }
}
