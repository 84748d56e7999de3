/*
 * Drives the player car's steering from an on-screen left or right turn button, or from a
 * controller. A press from either source sets the shared Global flags. Each Update then shrinks
 * this side's arrow sprite and moves the player's `turnValue` toward this side's limit. On release
 * it grows the arrow back. While `Global.turnToZero` is set, it eases `turnValue` back to 0, and
 * in one steering mode it waits until the car reaches a target z position first. Turn tuning
 * values are reloaded from GameController every frame according to the camera mode.
 */
using UnityEngine;

public class TurnButton : Multitouchable {
//Definice stran zataceni
	public enum TurnSide {
		left = 0,
		right = 1
	};
//Cas pro odpocitavani
	private const float maxTime = 0.75f;

	/// <summary>
	/// Sets which arrow sprite animates and which way `turnValue` moves: left lowers it toward
	/// -maxTurn, right raises it toward +maxTurn.
	/// </summary>
	public TurnSide turnSide;

	private bool turnedRight;
	/// <summary>
	/// Touch and controller presses are tracked separately, and IsPressed ORs them. Releasing one
	/// source therefore leaves the turn active while the other still holds it.
	/// </summary>
	private bool buttonPressedByTouch = false;
	private bool buttonPressedByController = false;

	/// <summary>
	/// These three are overwritten at the start of every Update, so changing them anywhere else has
	/// no lasting effect.
	/// </summary>
	private float maxTurn = 0;
	private float turnSpeed2;
	/// <summary>
	/// Latches the z target for straightening once per straightening episode. The latch resets
	/// whenever `Global.turnToZero` is false.
	/// </summary>
	private bool turnToZeroPosChecked = false;
	private float turnToZeroDestination;
	private float turnToZeroSpeed;

//Byl stisknut aktivni prvek
	public bool IsPressed {
		get {
			return buttonPressedByTouch || buttonPressedByController;
		}
	}
//Pri stisknuti prvku
	public override void OnTouchDown(Vector3 touchPos) {
		buttonPressedByTouch = true;
		RefreshTurn();
	}
//Pri uvolneni prvku
	public override void OnTouchUp() {
		buttonPressedByTouch = false;
		RefreshTurn();
	}
//Ovladani stisku prvku
	public void SetControllerPressed(bool pressed) { 
		buttonPressedByController = pressed;
		RefreshTurn();
	}
//Priznak pro zatoceni na nulu
	private void RefreshTurn() {
		// The Global flags are static. If any other TurnButton exists, whichever instance calls
		// this last decides their value.
		if (IsPressed) {
			Global.turnToZero = false;
			Global.turning = true;
		} else {
			Global.turnToZero = true;
			Global.turning = false;
		}
	}
//Proces stisknuti prvku
	void Update () {
		//Nastaveni rychlosti zatacek
		if (!CamTest.instance.cam3) {
			// CamTest's `cam3` selects between GameController's two tuning sets for the turn
			// limit, the turn speed and the straightening speed.
			maxTurn = GameController.instance.maxTurn1_GUI;
			turnSpeed2 = GameController.instance.turnSpeed2_1GUI;		
			turnToZeroSpeed =  GameController.instance.turnToZeroSpeed1_GUI;
		} else {
			maxTurn = GameController.instance.maxTurn2_GUI;
			turnSpeed2 = GameController.instance.turnSpeed2_2GUI;
			turnToZeroSpeed = GameController.instance.turnToZeroSpeed2_GUI;
		}

		//Pokud byl prvek stisknut
	    if (IsPressed) {
			//Zataceni doleva - 1. rozmer
			if (turnSide == TurnSide.left) {
				//Vykracek text prvku doleva
				if (GameInterface.instance.leftArrowSprite.transform.localScale.x > 0.7f) {
					// The arrow shrinks at 2 scale units per second, so going from 1 to 0.7 takes
					// 0.15 s. At a frame time of 0.02 s that is 0.04 per frame.
					GameInterface.instance.leftArrowSprite.transform.localScale = new Vector3(
						GameInterface.instance.leftArrowSprite.transform.localScale.x-Time.deltaTime*2f,
						GameInterface.instance.leftArrowSprite.transform.localScale.y-Time.deltaTime*2f,
						GameInterface.instance.leftArrowSprite.transform.localScale.z);
					// This clamps the last step's overshoot. For example, 0.72 - 0.04 = 0.68 is
					// set back to 0.7.
					if (GameInterface.instance.leftArrowSprite.transform.localScale.x < 0.7f) {
						GameInterface.instance.leftArrowSprite.transform.localScale = new Vector3(0.7f, 0.7f, GameInterface.instance.leftArrowSprite.transform.localScale.z);
					}
				}
				//Sila zataceni/vybocovani pri zataceni doleva
				if (GameController.instance.playerObj.turnValue > -maxTurn) {
					// Unless steeringType is 4, turnValue ramps toward the limit. With maxTurn 1,
					// turnSpeed2 5 and a 0.02 s frame, it moves 0.1 per frame and reaches -1 from
					// 0 in 10 frames. With steeringType 4 it jumps straight to the limit.
					if (GameController.instance.steeringType != 4) {
						GameController.instance.playerObj.turnValue -= turnSpeed2*Time.deltaTime;
						// Clearing the flag on every held frame stops the straightening block
						// further down from pulling the value back in the same frame.
						Global.turnToZero = false;
						if (GameController.instance.playerObj.turnValue < -maxTurn) GameController.instance.playerObj.turnValue = -maxTurn;
					} else {
						Global.turnToZero = false;
						GameController.instance.playerObj.turnValue = -maxTurn;
					}
				}
			//Zataceni doprava - 2. rozmer
			} else if (turnSide == TurnSide.right) {
				//Vykracek text prvku doprava
				if (GameInterface.instance.rightArrowSprite.transform.localScale.x > 0.7f) {
					GameInterface.instance.rightArrowSprite.transform.localScale = new Vector3(
						GameInterface.instance.rightArrowSprite.transform.localScale.x-Time.deltaTime*2f,
						GameInterface.instance.rightArrowSprite.transform.localScale.y-Time.deltaTime*2f,
						GameInterface.instance.rightArrowSprite.transform.localScale.z);
					if (GameInterface.instance.rightArrowSprite.transform.localScale.x < 0.7f) {
						GameInterface.instance.rightArrowSprite.transform.localScale = new Vector3(0.7f, 0.7f, GameInterface.instance.rightArrowSprite.transform.localScale.z);
					}
					// The auto-acceleration right arrow copies the right arrow's scale, so the two
					// animate together. The left side has no such counterpart.
					GameInterface.instance.rightArrowAutoAccSprite.transform.localScale = GameInterface.instance.rightArrowSprite.transform.localScale;
				}
				//Sila zataceni/vybocovani pri zataceni doprava
				if (GameController.instance.playerObj.turnValue < maxTurn) {
					if (GameController.instance.steeringType != 4) {
						GameController.instance.playerObj.turnValue += turnSpeed2*Time.deltaTime;
						Global.turnToZero = false;
						if (GameController.instance.playerObj.turnValue > maxTurn) GameController.instance.playerObj.turnValue = maxTurn;
					} else {
						Global.turnToZero = false;
						GameController.instance.playerObj.turnValue = maxTurn;
					}
				}
			}
		//Prvek nebyl stisknut
		} else {
			//Vracej text do puvodni velikosti od leva
			if (turnSide == TurnSide.left) {
				// On release the arrow grows back at the same 2 units per second and is capped at
				// 1. From 0.7 that takes 0.15 s.
				if (GameInterface.instance.leftArrowSprite.transform.localScale.x < 1f) {
					GameInterface.instance.leftArrowSprite.transform.localScale = new Vector3(
						GameInterface.instance.leftArrowSprite.transform.localScale.x+Time.deltaTime*2f,
						GameInterface.instance.leftArrowSprite.transform.localScale.y+Time.deltaTime*2f,
						GameInterface.instance.leftArrowSprite.transform.localScale.z);
					if (GameInterface.instance.leftArrowSprite.transform.localScale.x > 1f) {
						GameInterface.instance.leftArrowSprite.transform.localScale = new Vector3(1f, 1f, GameInterface.instance.leftArrowSprite.transform.localScale.z);
					}
				}
			//Vracej text do puvodni velikosti od prava
			} else if (turnSide == TurnSide.right) {
				if (GameInterface.instance.rightArrowSprite.transform.localScale.x < 1f) {
					GameInterface.instance.rightArrowSprite.transform.localScale = new Vector3(
						GameInterface.instance.rightArrowSprite.transform.localScale.x+Time.deltaTime*2f,
						GameInterface.instance.rightArrowSprite.transform.localScale.y+Time.deltaTime*2f,
						GameInterface.instance.rightArrowSprite.transform.localScale.z);
					if (GameInterface.instance.rightArrowSprite.transform.localScale.x > 1f) {
						GameInterface.instance.rightArrowSprite.transform.localScale = new Vector3(1f, 1f, GameInterface.instance.rightArrowSprite.transform.localScale.z);
					}
					GameInterface.instance.rightArrowAutoAccSprite.transform.localScale = GameInterface.instance.rightArrowSprite.transform.localScale;
				}
			}
		}

		//Zataceni automobilu na nulu		
		if (Global.turnToZero) {
			//Rozlisuji leve a prave zatoceni
			turnedRight = GameController.instance.playerObj.turnValue > 0;
			//Narovnavani kol v pripade ovladani zataceni tiltem/2 tlacitky
			if (GameController.instance.steeringMod != 2){
				//Rovnani pri zataceni doprava
				if (turnedRight) {
					// Eases the value to 0 at a constant rate. With turnValue 0.5, a
					// turnToZeroSpeed of 2 and a 0.02 s frame, it drops 0.04 per frame. The 13th
					// step clamps it to 0 and clears the flag, which ends straightening.
					GameController.instance.playerObj.turnValue -= Time.deltaTime*turnToZeroSpeed;
					if (GameController.instance.playerObj.turnValue <= 0) {
						GameController.instance.playerObj.turnValue = 0;
						Global.turnToZero = false;
					}
				//Rovnani pri zataceni doleva
				} else {
					// `turnedRight` is false when turnValue is exactly 0. A value already at 0
					// therefore takes this branch, clamps at once and clears the flag.
					GameController.instance.playerObj.turnValue += Time.deltaTime*turnToZeroSpeed;
					if (GameController.instance.playerObj.turnValue >= 0) {
						GameController.instance.playerObj.turnValue = 0;
						Global.turnToZero = false;
					}
				}
			//Narovnavani kol v pripade ovladani zataceni tocenim prstu
			} else {
				if (!turnToZeroPosChecked) {
					turnToZeroPosChecked = true;
					// The target z comes from GetSteerPos at the car's current z. It is captured
					// only once per episode, so it stays fixed while the car moves.
					turnToZeroDestination = GameController.instance.playerObj.GetSteerPos(GameController.instance.playerObj.gameObject.transform.position.z);
				}
				//Rovnani pri zataceni doprava
				if (turnedRight) {
					// No straightening happens until the car's z has passed the target. From then
					// on `turnLock` is held true, and it is released only when the else branch
					// below runs.
					if (GameController.instance.playerObj.gameObject.transform.position.z < turnToZeroDestination) {
						GameController.instance.playerObj.turnLock = true;
						GameController.instance.playerObj.turnValue -= Time.deltaTime*turnToZeroSpeed;
						if (GameController.instance.playerObj.turnValue <= 0) {
							GameController.instance.playerObj.turnValue = 0;
							Global.turnToZero = false;
						}
					}
				}
				//Rovnani pri zataceni doleva
				if (!turnedRight) {
					if (GameController.instance.playerObj.gameObject.transform.position.z > turnToZeroDestination) {
						GameController.instance.playerObj.turnLock = true;
						GameController.instance.playerObj.turnValue += Time.deltaTime*turnToZeroSpeed;
						if (GameController.instance.playerObj.turnValue >= 0) {
							GameController.instance.playerObj.turnValue = 0;
							Global.turnToZero = false;
						}
					}
				}
			}
		//V ostatnich pripadech
		} else {
			// Resetting the latch makes the next straightening episode compute a fresh target.
			// `turnLock` is released only when a player object exists.
			turnToZeroPosChecked = false;
			if (GameController.instance.playerObj!=null) {
				GameController.instance.playerObj.turnLock = false;
			}
		}
	}	
}
