/*
 * Immutable record of one touch: its type, screen start and end points, and duration. A tap uses
 * the single-point constructor, where end equals origin.
 */
using UnityEngine;

public class TouchData {
	
	public readonly Vector3		origin;
	public readonly Vector3		end;
	public readonly TouchType	type;
	public readonly int			chained;
	public readonly float		duration;
	
	public TouchData(TouchType type, Vector3 origin, float duration) {
		Debug.LogError (origin);
		this.type = type;
		this.origin = this.end = origin;
		this.duration = duration;
	}
	
	public TouchData(TouchType type, Vector3 origin, Vector3 end, float	duration) {		
		this.type = type;
		this.origin = origin;
		this.end = end;
		this.duration = duration;
	}
	
	/// <summary>
	/// Samples 101 evenly spaced screen points from origin to end, both ends included, and casts a
	/// main-camera ray up to 1000 units through each. It returns true at the first ray that hits
	/// the collider.
	/// </summary>
	public virtual bool IsTouching (Collider other)
	{
		for(int i = 0; i <= 100; ++i) {
			Vector3 pos = Vector3.Lerp(origin, end, i / 100.0f);
			Ray ray = Camera.main.ScreenPointToRay(pos);
			RaycastHit hit;
			if(other.Raycast(ray, out hit, 1000)) {
				return true;
			}
		}
		
		return false;
	}
}
