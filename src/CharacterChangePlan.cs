using UnityEngine;

/// <summary>
/// Holds no behaviour.
/// </summary>
public class CharacterChangePlan : MonoBehaviour
{
    public CharacterChangePlan()
    {
    }

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per fram
	void Update ()
	{
	
	}
}
