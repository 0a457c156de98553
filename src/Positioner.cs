/*
 * Debug helper that puts the character at a named child on start. It draws a text field and GoTo
 * button to move it to any child by name. The field is drawn in red while the typed name matches
 * no child.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Positioner : MonoBehaviour
{
	private GameObject character;
	private	List<Transform> listOfPos = new List<Transform>();
	private string currentPos = "Pos1";
	private string wantedPos = "Pos1";

	private GUIStyle wrong = new GUIStyle();

	void Start ()
	{
		character = GameObject.Find("Character");
		int count = transform.childCount;

		// Names run from Pos1 to Pos(childCount - 1), and each one must exist as a child.
		for (int index = 1; index < count; ++index)
		{
			listOfPos.Add(transform.FindChild("Pos" + index).transform);
		}

		character.transform.position = transform.FindChild(wantedPos).position;

		wrong.normal.textColor = Color.red;
	}
	
	private void OnGUI()
	{
		GUIStyle  temp;
		if (transform.FindChild(wantedPos) == null)
		{
			temp = wrong;
		}
		else 
		{
			temp = GUIStyle.none;
		}

		GUI.Box(new Rect(160, 20, 40, 20), String.Empty);
		wantedPos = GUI.TextField( new Rect(160, 20, 50, 20), wantedPos, temp);
		if (GUI.Button(new Rect(200, 20, 40, 40), "GoTo"))
		{
			GoToPosition(wantedPos);
		}

		GUI.TextArea(new Rect(Screen.width - 50, 20, 40, 20), currentPos);

	}

	private void GoToPosition(string positionName)
	{
		if (transform.FindChild(wantedPos) != null)
		{
			character.transform.position = transform.FindChild(wantedPos).position;
			currentPos = positionName;
		}
	}
	

}
