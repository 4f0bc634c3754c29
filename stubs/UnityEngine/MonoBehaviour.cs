// Stand-in for the Unity engine: MonoBehaviour, whose messages and coroutines the stand-in's frame loop (StandInLoop) drives.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Hands coroutines and Invoke calls to StandInLoop to run; ResetClone clears the lifecycle
	/// flags that a clone copies from its original.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool onEnableCalled;

		internal override void ResetClone()
		{
			base.ResetClone();
			awoken = false;
			started = false;
			onEnableCalled = false;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StandInLoop.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = StandInLoop.Call(this, methodName, value, true) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StandInLoop.StartCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			StandInLoop.StopCoroutines(this, c => c.Root == routine);
		}

		public void StopAllCoroutines()
		{
			StandInLoop.StopCoroutines(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			StandInLoop.AddInvoke(this, methodName, time);
		}

		public void CancelInvoke(string methodName)
		{
			StandInLoop.CancelInvokes(this, methodName);
		}
	}
}
