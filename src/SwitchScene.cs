/*
 * Debug scene menu, drawn only while the game step is run. A Scenes button toggles a list of fixed
 * level names, and picking one loads it. The button area is registered as an input ignore zone,
 * and input capture is off while the list is open.
 */
using UnityEngine;
using System.Collections.Generic;


public class SwitchScene : MonoBehaviour
{
	private bool isListOfSceneOpened = false;
	private List<string> sceneList = new List<string>(new string[]{"Level3C", "CoreGameplay", "TestGA", "WallJump", "Anchor", "Destroy", "ExoticGameplay", "HumanCanon", "GiantInteraction"});
	private float buttonSizeW = 200.0f;
	private float buttonSizeH = 20.0f;
	
	void Awake()
	{
		InputManager.RegisterIgnoreZone(new Rect(Screen.width / 2 - buttonSizeW / 2.0f, 20, buttonSizeW, buttonSizeH));
	}

	void OnGUI()
	{
		if (GameManager.manager.step == GameManager.STEP.run)
		{
			// Ouvre la liste des scènes disponibles
			if (GUI.Button(new Rect(Screen.width / 2 - buttonSizeW / 2.0f, 20, buttonSizeW, buttonSizeH), "Scenes"))
			{
				isListOfSceneOpened = !isListOfSceneOpened;
			}
			
			// Si elle est ouverte
			if (isListOfSceneOpened)
			{
				InputManager.capture = false;
				
				// On affiche la liste
				for (int index = 0; index < sceneList.Count; ++index)
				{
					// et les boutons de scènes
					if (GUI.Button(new Rect(Screen.width / 2 + buttonSizeW / 2.0f, index * (buttonSizeH + 10) + buttonSizeH + 30, buttonSizeW, buttonSizeH), sceneList[index]))
					{
						Application.LoadLevel(sceneList[index]);
					}
				}
			}
			else InputManager.capture = true;
		}
	}
}
