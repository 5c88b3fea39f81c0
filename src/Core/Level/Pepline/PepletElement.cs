/*
 * Marks one connection point of a segment: when its 2D trigger touches another connection point,
 * it records that point's segment as triggerPeplet. The contact is never cleared on exit;
 * Peplet.InitDefaults and LevelPepline.Check reset it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Pepline
{
	public class PepletElement : MonoBehaviour
	{
		#region Members
		[SerializeField] private BoxCollider2D m_colider;
		[SerializeField] private bool m_isRotate;
		[SerializeField] private Peplet m_myPeplet;
		private PeplineItem m_temp;

		private Peplet m_triggerPeplet;
		public List<Collider2D> usedColliders = new List<Collider2D>();
		#endregion

		#region Properties
		public bool IsRotate { get { return m_isRotate; } set { m_isRotate = value; } }
		public Peplet MyPeplet { get { return m_myPeplet; } }
		public Peplet triggerPeplet { get { return m_triggerPeplet; } set { m_triggerPeplet = value; } }
		#endregion
		#region Metods

		void OnTriggerEnter2D(Collider2D coll)
		{
			// Only colliders carrying a PepletElement count; a later contact overwrites the
			// earlier one.
			if (coll.GetComponent<PepletElement>() != null)
				m_triggerPeplet = coll.GetComponent<PepletElement>().MyPeplet;
		}
		public void ActiveColoder(bool flag)
		{
			m_colider.enabled = flag;
		}
		#endregion
	}
}
