// Stand-in for UnityEngine.Events.UnityEvent and UnityAction (Unity engine), written for this project.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();

		/// <summary>
		/// Only listeners added at runtime are called; Unity also calls persistent ones set in the
		/// inspector.
		/// </summary>
		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray()) call();
		}
	}
}
