using UnityEngine;

/// <summary>
/// Base for the scene's one-of-a-kind scripts: instance is the scene's T, found again once the one
/// it held is destroyed, or made on a new GameObject when the scene has none.
/// </summary>
public class Singletone<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null)
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return _instance;
		}
	}
}
