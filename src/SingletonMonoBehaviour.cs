using UnityEngine;

/// <summary>
/// One component of type T per program. Instance finds the component in the loaded objects, or
/// creates a GameObject named after T holding it. Init runs once when the component wakes, so an
/// instance made by Instance and one placed under an object are set up alike.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	// A destroyed instance compares equal to null, so it no longer counts as alive.
	public static bool IsAlive()
	{
		return instance != null;
	}

	protected virtual void Awake()
	{
		if (instance == null)
		{
			instance = (T)this;
		}
		if (instance == this)
		{
			Init();
		}
	}

	protected virtual void Init()
	{
	}
}
