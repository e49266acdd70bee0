// Stand-in for UnityEngine.MonoBehaviour, coroutines and yield instructions (Unity engine), written for this project.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, isOn;

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { it = routine, owner = this };
			EngineHost.coroutines.Add(c);
			c.Resume();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.Kill();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.coroutines.ToArray())
				if (c.owner == this) c.Kill();
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator it;
		internal MonoBehaviour owner;
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal float until;
		internal Coroutine waiter;

		internal bool Ready => wait switch
		{
			WaitForSeconds _ => Time.time >= until,
			WaitForEndOfFrame _ => false,
			Coroutine n => n.done,
			AsyncOperation a => a.isDone,
			_ => EngineHost.frame > waitFrame
		};

		internal void Kill()
		{
			done = true;
			EngineHost.coroutines.Remove(this);
		}

		internal void Resume()
		{
			wait = null;
			bool more;
			try { more = it.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (done) return;
			if (!more)
			{
				Kill();
				if (waiter != null && !waiter.done && waiter.wait == this) waiter.Resume();
				return;
			}
			object y = it.Current;
			if (y is IEnumerator nested) y = owner.StartCoroutine(nested);
			if (done) return;
			if (y is Coroutine c && !c.done) c.waiter = this;
			wait = y;
			waitFrame = EngineHost.frame;
			if (y is WaitForSeconds w) until = Time.time + w.seconds;
		}
	}
}
