/*
 * Maps each hint id to its text and input icon, and shows it in the tooltip under UI/HUD/Hints.
 * The tap and swipe sprites beside the label are enabled to match the icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class HintManager {
	public enum Texts {
		NONE, TUTO_SWYPE, TUTO_WALLGRIP_HANG, TUTO_WALLGRIP_GROUNDED, TUTO_WALLGRIP_JUMP, TUTO_CHECKPOINT, TUTO_WOHOO, TUTO_WALLJUMP_TAP, TUTO_WALLJUMP_SWYPE, TUTO_ANCHOR_0,TUTO_ANCHOR_1, TUTO_FALL, TUTO_COLLECTIBLES, TUTO_ENDOFLEVEL,
		
		L2_THROWME, L2_PUNCHONE, L2_PUNCHTWO, L2_PUNCHTHREE, L2_WEDIDIT, L2_LETSFLEE
	}
	
	public enum Icons {
		NONE, TAP, SWYPE, BOTH
	}
	
	private class Hint {
		public string m_text;
		public Icons m_icon;
		public Hint(string text, Icons icon) {
			m_text = text;
			m_icon = icon;
		}
	}
	
	/// <summary>
	/// Every Texts value has an entry. NONE carries a null text, which clears the tooltip the same
	/// way HUDManager does when loading.
	/// </summary>
	private static readonly Dictionary<Texts, Hint> m_texts = new Dictionary<Texts, Hint>{
		{ Texts.NONE, new Hint(null, Icons.NONE) },
		{ Texts.TUTO_SWYPE, new Hint("Hey! My name is Ezira. Slide your finger on the screen to make me jump and let's go for an adventure!", Icons.SWYPE)},
		{ Texts.TUTO_WALLGRIP_GROUNDED, new Hint("See this glowing wall in the background? Tap your screen to grab it while I'm in the air", Icons.TAP)},
		{ Texts.TUTO_WALLGRIP_HANG, new Hint("Great! Now you can throw me again. Make me reach that platform on your right!", Icons.SWYPE)},
		{ Texts.TUTO_WALLGRIP_JUMP, new Hint("Keep on making me jump on this kind of wall!", Icons.BOTH)},
		{ Texts.TUTO_CHECKPOINT, new Hint("Great, a checkpoint!", Icons.NONE)},
		{ Texts.TUTO_WOHOO, new Hint("Geronimooooo!", Icons.NONE)},
		{ Texts.TUTO_WALLJUMP_TAP, new Hint("When you're sliding on a wall with this effect, tap to make make me jump in the other direction.", Icons.TAP)},
		{ Texts.TUTO_WALLJUMP_SWYPE, new Hint("You can also use the swipe and make me jump along the wall !", Icons.SWYPE)},
		{ Texts.TUTO_ANCHOR_0, new Hint("Hey, when you see this kind of circle, it means that I can grab this branch with my grapnel. Make me go closer!", Icons.NONE)},
		{ Texts.TUTO_ANCHOR_1, new Hint("Wohoo, now you're talking!Tap on your screen and I will release it!", Icons.TAP)},
		{ Texts.TUTO_FALL, new Hint("Oh no, we've missed it! Come on, let's go back to the platform on your left and let's try again.", Icons.NONE)},
		{ Texts.TUTO_COLLECTIBLES, new Hint("Hey you see thoses stones, they're weird but I like them. Please make me happy and help me catch them all!", Icons.NONE)},
		{ Texts.TUTO_ENDOFLEVEL, new Hint("Yey, we did it! You see this portal on your right? That's odd ... But I want to go there! Come on let's go!", Icons.NONE)},
		{ Texts.L2_THROWME, new Hint("QUICK, THROW ME TOWARD THOSE ROCKS SO I CAN OPEN THE WAY", Icons.NONE)},
		{ Texts.L2_PUNCHONE, new Hint("TAP ON YOUR SCREEN!", Icons.TAP)},
		{ Texts.L2_PUNCHTWO, new Hint("AGAIN!", Icons.TAP)},
		{ Texts.L2_PUNCHTHREE, new Hint("ONE LAST TIME", Icons.TAP)},
		{ Texts.L2_WEDIDIT, new Hint("Yeees we did it!", Icons.NONE)},
		{ Texts.L2_LETSFLEE, new Hint("The Giant is pretty mad, hurry up, we've got to leave!", Icons.NONE)},
	};

	
	/// <summary>
	/// Looks up the UI hierarchy on every call, so it works after scene loads but throws if UI or
	/// any of the named children is missing.
	/// </summary>
	public static void SetActiveHint(Texts hint) {
		GameObject UIGO = GameObject.Find("UI");
		
		UITooltip tooltip = UIGO.transform.Find("HUD/Hints").GetComponent<UITooltip>();
		
		UILabel label = tooltip.transform.Find("Label").GetComponent<UILabel>();
			
		UISprite tapSprite = label.transform.Find("Sprite/Tap_Sprite").GetComponent<UISprite>();
		UISprite swypeSprite = label.transform.Find("Sprite/Swype_Sprite").GetComponent<UISprite>();
		Hint text;
		
		// A Texts value without an entry leaves both the tooltip and the sprites unchanged.
		if(m_texts.TryGetValue(hint, out text)) {
			UITooltip.ShowText(text.m_text);
			
			switch(text.m_icon) {
			case Icons.NONE:
				tapSprite.enabled = false;
				swypeSprite.enabled = false;
				break;
			case Icons.TAP:
				tapSprite.enabled = true;
				swypeSprite.enabled = false;
				break;
			case Icons.SWYPE:
				tapSprite.enabled = false;
				swypeSprite.enabled = true;
				break;
			case Icons.BOTH:
				tapSprite.enabled = true;
				swypeSprite.enabled = true;
				break;
			default:
				break;
			}
		}
	}
}
