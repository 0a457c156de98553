/*
 * Polls mouse button 0 once per frame in a coroutine and turns presses into static gesture events:
 * down and up, short presses, long holds, drags and swipes, each with enter, stay or move, and end
 * stages. A press held past longTouchDelta without moving becomes a long hold; moving beyond
 * dragDistanceDelta turns a long hold into a drag and any other press into a swipe. The static
 * capture flag, set by the game-state overrides, gates all processing, and static screen
 * rectangles can mask presses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InputManager : BackBone
{
	public static event TouchEvent TouchEvent_Down;

	public static event TouchEvent TouchEvent_Pressed;

	public static event TouchEvent TouchEvent_Up;

	public static event TouchEvent TouchEvent_SingleTouch;

	public static event TouchEvent TouchEvent_DoubleTouch;

	public static event TouchEvent TouchEvent_ChainEnter;

	public static event TouchEvent TouchEvent_ChainStay;

	public static event TouchEvent TouchEvent_ChainEnd;

	public static event TouchEvent TouchEvent_LongEnter;

	public static event TouchEvent TouchEvent_LongStay;

	public static event TouchEvent TouchEvent_LongEnd;

	public static event TouchEvent TouchEvent_LongCancel;

	public static event TouchEvent TouchEvent_DragEnter;

	public static event TouchEvent TouchEvent_DragStay;

	public static event TouchEvent TouchEvent_DragEnd;

	public static event TouchEvent TouchEvent_SwypeEnter;

	public static event TouchEvent TouchEvent_SwypeStay;

	public static event TouchEvent TouchEvent_SwypeEnd;

	public static event TouchEvent TouchEvent_DragMove;

	public static event TouchEvent TouchEvent_SwypeMove;

	public static event TouchEvent TouchEvent_GenericMove;

	public bool started;

	public static bool capture = false;

	private bool IsDown;

	private bool justUp;

	private float TouchStartTimeStamp;

	private Vector3 TouchStartPosition;

	private Vector3 TouchEndPosition;

	private bool longEntered;

	private bool dragEntered;

	private bool swypeEntered;

	/// <summary>
	/// Seconds a press must last, measured in real time, before it counts as a long hold.
	/// </summary>
	public float longTouchDelta = 0.1f;

	/// <summary>
	/// Distance in screen pixels from the press position beyond which a press counts as moving.
	/// </summary>
	public float dragDistanceDelta = 20f;

	/// <summary>
	/// Static, so zones persist across instances and scene loads until unregistered or emptied;
	/// rectangles use top-left-origin screen coordinates.
	/// </summary>
	private static List<Rect> ignoredZone = new List<Rect>();

	// Use this for initialization
	protected override void myStart()
	{
		// Only a single contact is handled, and all gesture tracking reads mouse button 0.
		Input.multiTouchEnabled = false;
		StartCoroutine(TouchCoroutine());
	}
	
	IEnumerator TouchCoroutine()
	{
		started = true;
		// OnDestroy clears started, which ends this loop at its next check.
		while(started)
		{
			Vector3 l_mousePosition = Input.mousePosition;

			bool mouseButton = Input.GetMouseButton(0);
			bool mouseButtonUp = Input.GetMouseButtonUp(0);
			bool mouseButtonDown = Input.GetMouseButtonDown(0);
			// Real time keeps durations counting even when the game's time scale changes.
			float currentTime = Time.realtimeSinceStartup;

			if (capture)					
			{
				// Only frames with the button held are masked; GetMouseButton is false on the
				// release frame, so releases are not masked.
				if (mouseButton)	
				{
					Vector3 testPosition = l_mousePosition;
					// Input.mousePosition has a bottom-left origin while the zones use a top-left
					// one: on a 1080-pixel-high screen, y 100 is tested as 980.
					testPosition.y = Screen.height - testPosition.y;
					
					foreach (Rect zone in ignoredZone)
					{
						if (zone.Contains(testPosition))
						{
							// A press inside an ignore zone is skipped: none of this frame's input is processed.
							goto nextFrame;
						}
					}
				}
				
				if (mouseButtonDown)	//Touch
				{
					TouchStartTimeStamp = currentTime;
					TouchStartPosition = l_mousePosition;
					IsDown = true;
					if(TouchEvent_Down != null)
					{
						TouchEvent_Down (new TouchData(TouchType.TOUCH, TouchStartPosition, 0));
					}
				}
				else if (mouseButtonUp)	//Untouch
				{
					// TouchEvent_Up below fires on every release, but the end position and justUp
					// change only for a press that was tracked from its down frame.
					if (IsDown)
					{
						IsDown = false;
						justUp = true;
						TouchEndPosition = l_mousePosition;
					}

					if(TouchEvent_Up != null)
					{
						TouchEvent_Up (new TouchData(TouchType.TOUCH, TouchStartPosition, TouchEndPosition, currentTime - TouchStartTimeStamp));
					}
				}

				// Both are measured from the last press start, also on the release frame: pressed
				// at 0 s and 0 px, now at 0.3 s and 5 px gives a long hold with the defaults,
				// while 30 px gives a move.
				float duration = currentTime - TouchStartTimeStamp;
				float distance = Vector3.Distance(l_mousePosition, TouchStartPosition);
				if (IsDown)	//UpdateTouch
				{		
					//entering in long
					if(duration > longTouchDelta && distance < dragDistanceDelta && !dragEntered && !swypeEntered)
					{
						if(!longEntered)
						{
							if(TouchEvent_LongEnter != null)
							{
								TouchEvent_LongEnter (new TouchData(TouchType.LONG, l_mousePosition, 0));
							}
							longEntered = true;
						}
						else
						{
							if(TouchEvent_LongStay != null)
							{
								TouchEvent_LongStay (new TouchData(TouchType.LONG, TouchStartPosition, l_mousePosition, duration));
							}
						}
					}
					//Single touch
					else if (duration < longTouchDelta && distance < dragDistanceDelta && !swypeEntered)
					{
						// Raised on every frame of the press's first longTouchDelta while it stays
						// within dragDistanceDelta.
						if(TouchEvent_Pressed != null)
						{
							TouchEvent_Pressed (new TouchData(TouchType.TOUCH, l_mousePosition, 0));
						}
					}

					// Once a swipe starts it stays a swipe even back within the distance, while a
					// drag raises nothing on frames back within the distance.
					if(distance > dragDistanceDelta || swypeEntered)
					{
						//a long is entering or entered 
						if(longEntered || dragEntered)
						{
							// A press that was already a long hold becomes a drag; the move events
							// go out before DragEnter on that first frame.
							if(TouchEvent_DragMove != null)
							{
								TouchEvent_DragMove (new TouchData(TouchType.DRAG, TouchStartPosition, l_mousePosition, duration));
							}
							if(TouchEvent_GenericMove != null)
							{
								TouchEvent_GenericMove (new TouchData(TouchType.MOVE, TouchStartPosition, l_mousePosition, duration));
							}

							//has entered a drag
							if(!dragEntered)
							{
								if(TouchEvent_DragEnter != null)
								{
									TouchEvent_DragEnter (new TouchData(TouchType.DRAG, l_mousePosition, 0));
								}
								//cancel the long
								if(TouchEvent_LongCancel != null)
								{
									TouchEvent_LongCancel (new TouchData(TouchType.LONG, TouchStartPosition, l_mousePosition, duration));
								}
								// Clearing the long flag hands the press to the drag, so no
								// LongEnd follows on release.
								longEntered = false;
								dragEntered = true;
							}
							else
							{
								if(TouchEvent_DragStay != null)
								{
									TouchEvent_DragStay (new TouchData(TouchType.DRAG, TouchStartPosition, l_mousePosition, duration));
								}
							}
						}
						else
						{
							// A press that moved before becoming a long hold is a swipe and can no
							// longer become a long hold or a drag.
							if(TouchEvent_SwypeMove != null)
							{
								TouchEvent_SwypeMove (new TouchData(TouchType.SWYPE, TouchStartPosition, l_mousePosition, duration));
							}
							if(TouchEvent_GenericMove != null)
							{
								TouchEvent_GenericMove (new TouchData(TouchType.MOVE, TouchStartPosition, l_mousePosition, duration));
							}
							if(!swypeEntered)
							{
								if(TouchEvent_SwypeEnter != null)
								{
									TouchEvent_SwypeEnter (new TouchData(TouchType.SWYPE, l_mousePosition, 0));
								}
								swypeEntered = true;
							}
							else
							{
								if(TouchEvent_SwypeStay != null)
								{
									TouchEvent_SwypeStay (new TouchData(TouchType.SWYPE, TouchStartPosition, l_mousePosition, duration));
								}
							}
						}
					}
				}
				else if(justUp)
				{
					//long ended
					if(duration > longTouchDelta && longEntered)
					{
						if(TouchEvent_LongEnd != null)
						{
							TouchEvent_LongEnd (new TouchData(TouchType.LONG, TouchStartPosition, TouchEndPosition, duration));
						}
					}
					else if(distance < dragDistanceDelta && !dragEntered && !swypeEntered)
					{
						// Only a press that never became long, drag or swipe and ended within the
						// distance counts as a single touch.
						if(TouchEvent_SingleTouch != null)
						{
							TouchEvent_SingleTouch (new TouchData(TouchType.TOUCH, TouchStartPosition, TouchEndPosition, duration));
						}
					}


					// A drag or swipe ends on release, even where the finger came back within the
					// drag distance.
					if(dragEntered)
					{
						// DragEnd is raised before the last move events, which carry the
						// release-frame position.
						if(TouchEvent_DragEnd != null)
						{
							TouchEvent_DragEnd (new TouchData(TouchType.DRAG, TouchStartPosition, TouchEndPosition, duration));
						}
						if(TouchEvent_DragMove != null)
						{
							TouchEvent_DragMove (new TouchData(TouchType.DRAG, TouchStartPosition, l_mousePosition, duration));
						}
						if(TouchEvent_GenericMove != null)
						{
							TouchEvent_GenericMove (new TouchData(TouchType.MOVE, TouchStartPosition, l_mousePosition, duration));
						}
					}

					if(swypeEntered)
					{
						if(TouchEvent_SwypeEnd != null)
						{
							TouchEvent_SwypeEnd (new TouchData(TouchType.SWYPE, TouchStartPosition, TouchEndPosition, duration));
						}
						if(TouchEvent_SwypeMove != null)
						{
							TouchEvent_SwypeMove (new TouchData(TouchType.SWYPE, TouchStartPosition, l_mousePosition, duration));
						}
						if(TouchEvent_GenericMove != null)
						{
							TouchEvent_GenericMove (new TouchData(TouchType.MOVE, TouchStartPosition, l_mousePosition, duration));
						}
					}

					// All gesture flags reset here, so the next press starts as a plain touch.
					longEntered = false;
					dragEntered = false;
					swypeEntered = false;
					justUp = false;
				}
			}				
			nextFrame:
			yield return null;
		}
	}
		
	protected override void Play()
	{
		// Play and Resume only reopen capture and leave gesture state as it is.
		capture = true;
	}
	
	protected override void Resume()
	{
		capture = true;
	}
	
	protected override void Pause()
	{
		// Closing capture also drops any press in progress without raising end events, so a hold
		// or drag cut off here simply stops.
		capture = false;
		longEntered = false;
		dragEntered = false;
		swypeEntered = false;
		justUp = false;
		IsDown = false;
	}

	protected override void Cutscene()
	{
		capture = false;
		longEntered = false;
		dragEntered = false;
		swypeEntered = false;
		justUp = false;
		IsDown = false;
	}

	protected override void Menu()
	{
		capture = false;
		longEntered = false;
		dragEntered = false;
		swypeEntered = false;
		justUp = false;
		IsDown = false;
	}
	
	/// <summary>
	/// GameOver leaves capture as it was.
	/// </summary>
	protected override void GameOver()
	{
		
	}
	
	public delegate void TouchEvent(TouchData td);

	/// <summary>
	/// Static events outlive the objects that subscribe to them, so this drops every handler at
	/// once, including those of destroyed listeners.
	/// </summary>
	public static void ClearEvents()
	{
		TouchEvent_Down = null;
		TouchEvent_Pressed = null;
		TouchEvent_Up = null;
		TouchEvent_SingleTouch = null;
		TouchEvent_DoubleTouch = null;
		TouchEvent_ChainEnter = null;
		TouchEvent_ChainStay = null;
		TouchEvent_ChainEnd = null;
		TouchEvent_LongEnter = null;
		TouchEvent_LongStay = null;
		TouchEvent_LongEnd = null;
		TouchEvent_LongCancel = null;
		TouchEvent_DragEnter = null;
		TouchEvent_DragStay = null;
		TouchEvent_DragEnd = null;
		TouchEvent_SwypeEnter = null;
		TouchEvent_SwypeStay = null;
		TouchEvent_SwypeEnd = null;
		TouchEvent_DragMove = null;
		TouchEvent_SwypeMove = null;
		TouchEvent_GenericMove = null;
	}

	static public void RegisterIgnoreZone(Rect zone)
	{
		// Rect equality keeps an identical zone from being listed twice, so a zone registered
		// twice needs only one unregister.
		if (!ignoredZone.Contains(zone))
		{
			ignoredZone.Add(zone);
		}
	}
	
	static public void UnregisterIgnoreZone(Rect zone)
	{
		if (ignoredZone.Contains(zone))
		{
			ignoredZone.Remove(zone);
		}
	}
	
	static public void EmptyIgnoreZone()
	{
		ignoredZone.Clear();
	}

	protected override void OnDestroy()
	{
		// Ends the polling loop and drops all handlers, as ClearEvents does.
		started = false;
		TouchEvent_GenericMove = null;
		TouchEvent_SwypeMove = null;
		TouchEvent_DragMove = null;
		TouchEvent_SwypeEnd = null;
		TouchEvent_SwypeStay = null;
		TouchEvent_SwypeEnter = null;
		TouchEvent_DragEnd = null;
		TouchEvent_DragStay = null;
		TouchEvent_DragEnter = null;
		TouchEvent_LongCancel = null;
		TouchEvent_LongEnd = null;
		TouchEvent_LongStay = null;
		TouchEvent_LongEnter = null;
		TouchEvent_ChainEnd = null;
		TouchEvent_ChainStay = null;
		TouchEvent_ChainEnter = null;
		TouchEvent_DoubleTouch = null;
		TouchEvent_SingleTouch = null;
		TouchEvent_Up = null;
		TouchEvent_Pressed = null;
		TouchEvent_Down = null;
	}
}
