/*
 * Keeps the first instance across scene loads; any later one destroys its object.
 */
using UnityEngine;

public class Singleton : MonoBehaviour {
	public static Singleton manager = null;
	
	void Awake () {
      DontDestroyOnLoad(gameObject);
		if (!manager) {
			manager = this;
		}
		else {
			Destroy(gameObject);
		}
	}
}
