using UnityEngine;

/// <summary>
/// Holds inspector settings only; this class defines no behaviour of its own.
/// </summary>
public class GiantTrigger : MonoBehaviour {
	public string action;
	
	public Transform targetTransform;
	public Transform hitObjectTransform;
	
	public float waitTime = 0;
	public float hitTime;
	public float betweenTime = 0;
	public float returnTime;
	
	public bool once = false;
}
