// Part of the stand-in for the Unity engine: coroutines. A coroutine runs at once up to its first yield, then
// is resumed by the frame driver: `null` (or any other value) = next frame, WaitForSeconds = after that much
// game time, WaitForEndOfFrame = at the end of the frame, a nested IEnumerator runs inside it, and a
// Coroutine, WWW or AsyncOperation is waited for until done. It stops when its behaviour is destroyed or its
// GameObject is deactivated.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds)
		{
			m_fSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_bDone;

		// What it waits for.
		internal int m_iResumeFrame;
		internal float m_fResumeTime;
		internal bool m_bEndOfFrame;
		internal object m_waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}

		internal bool IsReady(bool bEndOfFrame)
		{
			if (m_bDone || m_bEndOfFrame != bEndOfFrame)
				return false;
			if (Time.frameCount < m_iResumeFrame || Time.time < m_fResumeTime)
				return false;
			if (m_waitFor is Coroutine)
				return ((Coroutine)m_waitFor).m_bDone;
			if (m_waitFor is WWW)
				return ((WWW)m_waitFor).isDone;
			if (m_waitFor is AsyncOperation)
				return ((AsyncOperation)m_waitFor).isDone;
			return true;
		}

		internal void WaitFor(object yielded)
		{
			m_iResumeFrame = Time.frameCount + 1;
			m_fResumeTime = 0f;
			m_bEndOfFrame = false;
			m_waitFor = null;
			if (yielded is WaitForSeconds)
				m_fResumeTime = Time.time + ((WaitForSeconds)yielded).m_fSeconds;
			else if (yielded is WaitForEndOfFrame)
			{
				m_bEndOfFrame = true;
				m_iResumeFrame = Time.frameCount;
			}
			else if (yielded is Coroutine || yielded is WWW || yielded is AsyncOperation)
				m_waitFor = yielded;
		}
	}

	internal static class CoroutineScheduler
	{
		static List<Coroutine> s_running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.m_bActive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			s_running.Add(co);
			Step(co);
			return co;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_running.ToArray())
			{
				if (co.m_owner == (object)owner)
					Finish(co);
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine co in s_running)
				co.m_bDone = true;
			s_running.Clear();
		}

		// Resumes the coroutines whose wait is over: the update phase (bEndOfFrame false) or the end of the frame.
		internal static void Resume(bool bEndOfFrame)
		{
			foreach (Coroutine co in s_running.ToArray())
			{
				if (co.IsReady(bEndOfFrame))
					Step(co);
			}
		}

		// Runs the coroutine to its next yield that waits.
		static void Step(Coroutine co)
		{
			while (true)
			{
				if (co.m_bDone)
					return;
				if (co.m_owner.m_bDestroyed)
				{
					Finish(co);
					return;
				}

				IEnumerator top = co.m_stack.Peek();
				bool bMore;
				try
				{
					bMore = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}

				if (!bMore)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0)
					{
						Finish(co);
						return;
					}
					continue;
				}

				object yielded = top.Current;
				if (yielded is IEnumerator && !(yielded is WWW))
				{
					co.m_stack.Push((IEnumerator)yielded);
					continue;
				}
				co.WaitFor(yielded);
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_bDone = true;
			s_running.Remove(co);
		}
	}
}
