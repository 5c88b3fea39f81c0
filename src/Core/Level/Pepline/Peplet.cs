/*
 * Models one pipe segment of a field piece: it holds its connection points, its fluid colour and
 * whether it was reached in the current check. ChetTriger walks the contacts recorded by its
 * PepletElements, colouring neighbours and recursing into them. Mix pieces combine every distinct
 * colour that reaches them.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Pepline
{
	public class Peplet:MonoBehaviour
	{
		#region Members
		[SerializeField] private PeplineItem m_myItem;
		[SerializeField] public List<PepletElement> m_elements;
		[SerializeField] private SpriteRenderer m_fluid;
        /// <summary>
        /// Distinct colours that reached a mix piece in the current check; Initialize or
        /// StartRotate must run before InitDefaults or SetColor use it.
        /// </summary>
        private List<Color32> m_enteredColor;

		[SerializeField] private bool m_isActive;
		[SerializeField] private bool m_isCheck;
		[SerializeField] private Color32 m_currentColor;
		#endregion

		#region Properties
		public SpriteRenderer Fluid { get { return m_fluid; } }
		public List<PepletElement> Elements { get { return m_elements; } }
		public Color32 CurrentColor { get { return m_currentColor; } set { m_currentColor = value; } }
		public PeplineItem MyItem { get { return m_myItem; } }
		public bool isActive { get { return m_isActive; } set { m_isActive = value; } }
		#endregion

		#region Metods
		public void Initialize(Color32 color)
		{
			m_currentColor = color;
			m_fluid.color = m_currentColor;
            m_enteredColor = new List<Color32>();
		}
		public void SetRotate(bool flag)
		{
			foreach (PepletElement p in m_elements)
				p.IsRotate = flag;
		}
		/// <summary>
		/// Each element is shifted by one unit on every axis while its collider is toggled and then
		/// put back at its original position.
		/// </summary>
		public void ActiveColider(bool flag)
		{
			foreach (PepletElement p in m_elements)
			{
				p.transform.localPosition += Vector3.one;
				p.ActiveColoder(flag);
				p.transform.localPosition -= Vector3.one;
			}
		}
		public void InitDefaults()
		{
			m_isCheck = false;
			m_isActive = false;
			foreach (PepletElement p in m_elements)
			{
				p.triggerPeplet = null;
				p.usedColliders.Clear();
			}
            if (this.MyItem.IsMix)
            {
                m_enteredColor.Clear();
            }
		}
		public void StartRotate()
		{
            m_enteredColor = new List<Color32>();
		}
		/// <summary>
		/// Depth-first colour spread; prewItem is the segment the call came from, so the contact
		/// leading back to it is skipped. Non-mix segments are marked checked and visited once per
		/// check, while mix segments can be entered again to take in more colours.
		/// </summary>
		public void ChetTriger(Peplet prewItem)
		{
			if (m_isCheck && !MyItem.IsMix)
				return;

			if (!MyItem.IsMix)
				m_isCheck = true;

			bool flag = true;
			foreach (PepletElement elem in m_elements)
			{
				if (elem == null)
					continue;
				// Middle neighbours are recoloured only if not yet active, or if they are mix
				// pieces that keep collecting colours.
				if (elem.triggerPeplet != null && elem.triggerPeplet != prewItem)
				{
					if (!elem.triggerPeplet.MyItem.IsStart && !elem.triggerPeplet.MyItem.IsFinish)
					{
						if (!elem.triggerPeplet.isActive || elem.triggerPeplet.MyItem.IsMix)
						{
							elem.triggerPeplet.SetColor(m_currentColor);
							elem.triggerPeplet.isActive = true;
							flag = false;
						}
					}
					else if (elem.triggerPeplet.MyItem.IsFinish )
					{
						// Colours are compared channel by channel, and the result is sent to
						// CheckFinish; a later visit to the same finish piece overwrites the
						// earlier result.
						if (elem.triggerPeplet.CurrentColor.a == elem.MyPeplet.CurrentColor.a && elem.triggerPeplet.CurrentColor.r == elem.MyPeplet.CurrentColor.r && elem.triggerPeplet.CurrentColor.g == elem.MyPeplet.CurrentColor.g && elem.triggerPeplet.CurrentColor.b == elem.MyPeplet.CurrentColor.b)
							ApplicationContainer.Instance.EventHolder.OnCheckFinish(elem.triggerPeplet.m_myItem, true);
						else
							ApplicationContainer.Instance.EventHolder.OnCheckFinish(elem.triggerPeplet.m_myItem, false);
					}

                    PeplineItem temp = elem.MyPeplet.MyItem;

                    // Single-colour pieces recurse into any unchecked neighbour; other pieces do
                    // not recurse into mix neighbours.
                    if (m_myItem.ColorCount == 1)
                    {
                        if (!elem.triggerPeplet.m_isCheck)
                            elem.triggerPeplet.ChetTriger(elem.MyPeplet);
                    }
                    else
                    {
                        if (!elem.triggerPeplet.MyItem.IsMix && !elem.triggerPeplet.m_isCheck)
                            elem.triggerPeplet.ChetTriger(elem.MyPeplet);
                    }
				}

			}
		}

		/// <summary>
		/// Adds the other colour channel by channel, clamped to 255, e.g. (255,0,0,255) plus
		/// (0,0,255,255) gives (255,0,255,255).
		/// </summary>
		private void MixColor(Color32 otherColor)
		{
            Color32 temp = new Color32();
            if (otherColor.ToString() != m_currentColor.ToString())
			{
				int r = m_currentColor.r + otherColor.r;
				int g = m_currentColor.g + otherColor.g;
				int b = m_currentColor.b + otherColor.b;
				int a = m_currentColor.a + otherColor.a;
				r = r > 255 ? 255 : r;
				g = g > 255 ? 255 : g;
				b = b > 255 ? 255 : b;
				a = a > 255 ? 255 : a;
                
                temp = new Color32((byte)r, (byte)g, (byte)b, (byte)a);
			}
            m_currentColor = temp;
		}

		/// <summary>
		/// Mix pieces rebuild their colour from zero out of the distinct entered colours, so the
		/// same colour arriving twice does not brighten the result; other pieces simply take the
		/// incoming colour.
		/// </summary>
		public void SetColor(Color32 otherColor)
		{
			if (MyItem.IsMix)
			{
                if (!m_enteredColor.Contains(otherColor))
                {
                    m_enteredColor.Add(otherColor);
                }

                m_currentColor = new Color32();
                foreach (Color32 col in m_enteredColor)
                {
                    MixColor(col);
                }
            }
			else
			{
				m_currentColor = otherColor;
			}
			m_fluid.color = m_currentColor;
		}
		#endregion
	}
}
