// Stands in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: the component side of
// the object model, `enabled` with OnEnable/OnDisable, Invoke/CancelInvoke by method name and
// coroutines (StartCoroutine by name or IEnumerator, StopCoroutine, the yield instructions).
// The frame loop that runs them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		/// <summary>
		/// A destroyed component keeps its go here, so gameObject, transform and the GetComponent
		/// calls still return values on it; Unity throws a MissingReferenceException when these are
		/// used on a destroyed component.
		/// </summary>
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return (object)go == null ? null : go.tr; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				var mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && !destroyed && go.activeInHierarchy)
					Engine.CallMessage(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal Action[] frameCalls;

		// ---- Invoke ----
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.InvokeEntry { owner = this, name = methodName, due = Engine.time + Math.Max(0f, time), seq = Engine.invokeSeq++ });
		}

		public void CancelInvoke()
		{
			foreach (var e in Engine.invokes) if (ReferenceEquals(e.owner, this)) e.cancelled = true;
		}

		public void CancelInvoke(string methodName)
		{
			foreach (var e in Engine.invokes) if (ReferenceEquals(e.owner, this) && e.name == methodName) e.cancelled = true;
		}

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMessage(GetType(), methodName, value, value == null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Engine.Log?.Invoke("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name);
				return null;
			}
			var ps = m.GetParameters();
			object[] args = ps.Length == 1 ? new[] { value } : null;
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, args); }
			catch (TargetInvocationException ex) { Engine.LogException(ex.InnerException, GetType().Name + "." + methodName); return null; }
			return StartRoutine(e, methodName);
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!go.activeInHierarchy)
			{
				Engine.Log?.Invoke("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, root = routine, methodName = methodName };
			co.stack.Push(routine);
			Engine.coroutines.Add(co);
			Engine.StepCoroutine(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine.owner, this)) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in Engine.coroutines) if (ReferenceEquals(co.owner, this) && co.root == routine) co.Stop();
		}
		public void StopCoroutine(string methodName)
		{
			foreach (var co in Engine.coroutines) if (ReferenceEquals(co.owner, this) && co.methodName == methodName) co.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (var co in Engine.coroutines) if (ReferenceEquals(co.owner, this)) co.Stop();
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal double resumeAt;
		internal int lastFrame = -1;
		internal bool done;

		internal Coroutine() { }
		internal void Stop() { done = true; stack.Clear(); waitFor = null; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
