// Stand-in for Unity's engine: Coroutine handles and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal int m_lastFrame = -1;
		internal double m_wakeTime = -1;
		internal Coroutine m_waitFor;

		internal void Stop()
		{
			m_done = true;
			m_stack.Clear();
		}

		// Runs until the next yield; false once finished.
		internal void Advance()
		{
			m_lastFrame = Time.frameCount;
			m_wakeTime = -1;
			m_waitFor = null;
			while (!m_done)
			{
				if (m_stack.Count == 0)
				{
					m_done = true;
					return;
				}
				IEnumerator top = m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_done)
					return;
				if (!moved)
				{
					m_stack.Pop();
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator inner)
				{
					m_stack.Push(inner);
					continue;
				}
				if (cur is Coroutine c)
				{
					m_waitFor = c;
					return;
				}
				if (cur is WaitForSeconds w)
				{
					m_wakeTime = Time.s_time + w.m_seconds;
					return;
				}
				// Every other yielded value resumes on the next frame here, whereas Unity times
				// instructions such as WaitForEndOfFrame or WaitForFixedUpdate in their own way.
				return;
			}
		}

		internal bool Ready
		{
			get
			{
				if (m_lastFrame == Time.frameCount)
					return false;
				if (m_waitFor != null)
					return m_waitFor.m_done;
				if (m_wakeTime >= 0)
					return Time.s_time >= m_wakeTime - 1e-5;
				return true;
			}
		}
	}
}
