using UnityEngine;
using System;
using System.Collections;
using MIVEFEN.ExtendedInput;

/// <summary>
/// The race HUD and the race's way out. It holds the on-screen controls and turns them, tilt or the
/// pad into the player car's inputs every frame, shows the race's indicators, pauses and resumes,
/// opens the options, the shop and the result window, and leaves the race for the menu (through
/// loader_scene) or for the same stage again (Global.StartGame).
/// </summary>
public class GameInterface : MonoBehaviour {

	public static GameInterface instance;

	// controls
	/// <summary>
	/// Parent of the on-screen controls; hidden by DisableInterface while a popup or panel is up.
	/// </summary>
	public GameObject controls;
	public TurnButton leftTurnBtn;
	public TurnButton rightTurnBtn;
	/// <summary>
	/// Accelerator, shown for manual acceleration (PrefsContainer.acceleration 1) without the pad.
	/// </summary>
	public GameBoolButton gasBtn;
	public GameBoolButton brakeBtn;
	public GameObject leftArrowSprite;
	public GameObject rightArrowSprite;
	public GameObject rightArrowAutoAccSprite;
	public GameObject cameraButton;
	/// <summary>
	/// One icon per camera view, in CamTest's order 1, 2, 3.
	/// </summary>
	public GameObject[] camIcon;

	// indicators
	public Transform fuelBar;
	public TextMesh speedText;
	public Material nitroMat;
	public GameObject nitroParticle;
	public GameObject combo;
	public TextMesh bestComboText;
	public GameObject downBelt;
	public GameObject highSpeed;
	public GameObject oppositeDirection;
	public GameObject radarWarning;
	public GameObject brokenGlass;
	public GameObject[] oil;
	public Material oilMat;
	public TextMesh countingText;
	public FloatingText floatingCombo;
	public FloatingText floatingFuel;
	public GameObject guiBlend;

	// goals
	public GameObject objectives;
	public TextMesh[] objectivesText;
	public GameObject bossObjectives;
	public TextMesh bossObjectivesText;
	public TextMesh bossCondition;
	public GameObject[] star;
	public GameObject objectiveCompleted;

	// windows
	public PauseWindow pauseWindow;
	public OptionsPane optionsPane;
	public GameObject resultWindow;
	public GameObject shop;

	/// <summary>
	/// The fuel of a full tank, set by GameController when the car is set up; the fuel bar is
	/// gameTime over this.
	/// </summary>
	[NonSerialized]
	public float startTime;
	[NonSerialized]
	public int boostsUsed;
	/// <summary>
	/// True during the count before the race goes on after a continue.
	/// </summary>
	[NonSerialized]
	public bool counting;

	private const float objectivesTime = 3f;
	private const float objectiveCompletedTime = 2f;
	private const float countStepTime = 0.6f;
	// How far a pad stick must be pushed to press a button.
	private const float padThreshold = 0.5f;

	private bool padLeft;
	private bool padRight;
	private bool padGas;
	private bool padBrake;
	private bool padNitro;

	private int controllerCount;
	private bool controllerFound;
	private bool controllerLost;
	private bool twoButtonsOpen;

	void Awake () {
		instance = this;
	}

	void Start () {
		bestComboText.text = "0";
		countingText.gameObject.SetActive(false);
		nitroParticle.SetActive(false);
		brokenGlass.SetActive(false);
		radarWarning.SetActive(false);
		objectiveCompleted.SetActive(false);
		// The tutorial shows these itself when it gets to the fuel step.
		if (Global.tutorial) {
			combo.SetActive(false);
			downBelt.SetActive(false);
			cameraButton.SetActive(false);
		}
		// A pad chosen with none connected counts as lost, so the player is told once the race runs.
		controllerCount = GameInput.ConnectedControllerCount;
		controllerLost = controllerCount == 0;
	}

	void OnDestroy () {
		instance = null;
	}

	void Update () {
		// ResultWindow2 reads the best combo back from this text.
		bestComboText.text = ((int)OverTake.instance.maxCombo).ToString();

		GameController gc = GameController.instance;
		if (gc.playerObj == null) {
			return;
		}
		PlayerCarControl car = gc.playerObj;
		int steering = PrefsManager.prefsContainer.steering;

		CheckControllers(gc, steering);

		car.tiltSteering = steering == 0;
		car.padSteering = steering == 2;
		ReadPad(steering == 2, car, gc);
		car.isBrakesOn = brakeBtn.IsPressed;
		car.isThrottleOn = PrefsManager.prefsContainer.acceleration == 0 || gasBtn.IsPressed;

		fuelBar.localScale = new Vector3(Mathf.Clamp01(gc.gameTime / startTime), fuelBar.localScale.y, fuelBar.localScale.z);
		speedText.text = ((int)car.currentSpeed).ToString();
		highSpeed.SetActive(car.currentSpeed > 100f && !gc.policeMode && !gc.gameOver);
		oppositeDirection.SetActive(gc.oppositeDirection && !gc.policeMode && !gc.gameOver);
	}

	/// <summary>
	/// Back is taken after GamePopupsController's Update, which closes its open two-button popup on
	/// the same key: one press closes that popup or does what Back does here, never both.
	/// </summary>
	void LateUpdate () {
		if (GameInput.IsKeyDown(GameKey.Back) && ButtonController.instance.btnEnabled && !twoButtonsOpen) {
			Back();
		}
		twoButtonsOpen = GamePopupsController.instance.popupTwoButtons.gameObject.activeSelf;
	}

	/// <summary>
	/// With the pad setting the stick steers (padSteeringValue) and, like Vertical, presses the
	/// on-screen buttons for the controller: left/right the turn buttons, up the accelerator, down
	/// the brake; Accept presses nitro for one frame, which switches it on or off. A button is told
	/// only when its state changes, so the pad never releases a hold made by touch.
	/// </summary>
	private void ReadPad (bool pad, PlayerCarControl car, GameController gc) {
		float horizontal = 0f;
		float vertical = 0f;
		bool nitro = false;
		if (pad) {
			horizontal = GameInput.GetAxis(GameAxis.Horizontal, false);
			vertical = GameInput.GetAxis(GameAxis.Vertical, false);
			nitro = GameInput.IsKeyDown(GameKey.Accept);
			car.padSteeringValue = horizontal;
		}

		if ((horizontal < -padThreshold) != padLeft) {
			padLeft = !padLeft;
			leftTurnBtn.SetControllerPressed(padLeft);
		}
		if ((horizontal > padThreshold) != padRight) {
			padRight = !padRight;
			rightTurnBtn.SetControllerPressed(padRight);
		}
		if ((vertical > padThreshold) != padGas) {
			padGas = !padGas;
			gasBtn.SetControllerPressed(padGas);
		}
		if ((vertical < -padThreshold) != padBrake) {
			padBrake = !padBrake;
			brakeBtn.SetControllerPressed(padBrake);
		}
		if (nitro != padNitro) {
			padNitro = nitro;
			gc.nitroBtn.SetControllerPressed(padNitro);
		}
	}

	/// <summary>
	/// While the race runs: a controller plugged in asks, once, whether to steer with it (unless
	/// the pad is already chosen); losing the controller with the pad chosen pauses and says so.
	/// Both show in the pause window.
	/// </summary>
	private void CheckControllers (GameController gc, int steering) {
		int count = GameInput.ConnectedControllerCount;
		if (count > 0 && controllerCount == 0) {
			controllerFound = true;
			controllerLost = false;
		} else if (count == 0 && controllerCount > 0) {
			controllerLost = true;
			controllerFound = false;
		}
		controllerCount = count;

		if (!IsRacing(gc)) {
			return;
		}
		if (controllerLost) {
			controllerLost = false;
			if (steering == 2) {
				Pause();
				pauseWindow.ShowControllerDisconnectedPopup();
			}
		} else if (controllerFound) {
			controllerFound = false;
			if (steering != 2 && Global.canAskAboutController) {
				Global.canAskAboutController = false;
				Pause();
				pauseWindow.ShowControllerConnectedPopup();
			}
		}
	}

	private bool IsRacing (GameController gc) {
		return gc.gameReady && !gc.starting && !gc.isPaused && !gc.gameOver && controls.activeSelf;
	}

	/// <summary>
	/// The back key: closes the options if they are open, lets the tutorial take it, or pauses a
	/// running race.
	/// </summary>
	private void Back () {
		if (optionsPane.pane.activeSelf) {
			if (optionsPane.Back()) {
				optionsPane.Close();
			}
		} else if (TutorialController.instance.Back()) {
			return;
		} else if (IsRacing(GameController.instance)) {
			Pause();
		}
	}

	/// <summary>
	/// Shows the controls the steering and acceleration settings use: the turn buttons for button
	/// steering, the accelerator for manual acceleration without the pad.
	/// </summary>
	public void EnableInterface () {
		int steering = PrefsManager.prefsContainer.steering;
		controls.SetActive(true);
		leftTurnBtn.gameObject.SetActive(steering == 1);
		rightTurnBtn.gameObject.SetActive(steering == 1);
		gasBtn.gameObject.SetActive(steering != 2 && PrefsManager.prefsContainer.acceleration == 1);
	}

	public void DisableInterface () {
		controls.SetActive(false);
	}

	/// <summary>
	/// Counts the boosts bought for this race; ResultWindow2 adds them to the session's count.
	/// </summary>
	public void SetBoosts () {
		GameController gc = GameController.instance;
		boostsUsed = 0;
		if (gc.coinMagnetBoost) {
			boostsUsed++;
		}
		if (gc.cashMultiplier) {
			boostsUsed++;
		}
		if (gc.turbo) {
			boostsUsed++;
		}
		if (gc.fasterNitroRefill) {
			boostsUsed++;
		}
	}

	/// <summary>
	/// The count before the race goes on after a continue: 3, 2, 1, then GameController is unpaused.
	/// The caller has paused it and restarts the car meanwhile (LateContinue after 1.5 s).
	/// </summary>
	public void ShowCounting () {
		StopCoroutine("Counting");
		StartCoroutine("Counting");
	}

	private IEnumerator Counting () {
		counting = true;
		countingText.gameObject.SetActive(true);
		for (int i = 3; i > 0; i--) {
			countingText.text = i.ToString();
			yield return new WaitForSeconds(countStepTime);
		}
		countingText.gameObject.SetActive(false);
		counting = false;
		GameController.instance.isPaused = false;
	}

	/// <summary>
	/// Shows the goals for a few seconds when the race starts (the boss's goal in a boss race).
	/// </summary>
	public void ShowObjectives () {
		StopCoroutine("HideObjectives");
		if (Global.isBoss) {
			bossObjectives.SetActive(true);
		} else {
			objectives.SetActive(true);
		}
		StartCoroutine("HideObjectives");
	}

	private IEnumerator HideObjectives () {
		yield return new WaitForSeconds(objectivesTime);
		objectives.SetActive(false);
		bossObjectives.SetActive(false);
	}

	/// <summary>
	/// ConditionsChecker has just lit a goal's star.
	/// </summary>
	public void ShowObjectiveCompleted () {
		StopCoroutine("HideObjectiveCompleted");
		objectiveCompleted.SetActive(true);
		SoundManager.instance.PlayAchievementSound();
		StartCoroutine("HideObjectiveCompleted");
	}

	private IEnumerator HideObjectiveCompleted () {
		yield return new WaitForSeconds(objectiveCompletedTime);
		objectiveCompleted.SetActive(false);
	}

	/// <summary>
	/// Called when a speed radar is set on the road ahead and again when the player has passed it,
	/// so the warning goes on and off in turn.
	/// </summary>
	public void PoliceRadar () {
		radarWarning.SetActive(!radarWarning.activeSelf);
	}

	public void showFloatingCombo (int combo) {
		FloatingText text = ShowFloating(floatingCombo);
		text.textMesh.text = "+" + Global.NumbersDivider(combo);
	}

	public void showFloatingFuel () {
		ShowFloating(floatingFuel);
	}

	/// <summary>
	/// A copy of the (inactive) template floats up from its place and removes itself.
	/// </summary>
	private FloatingText ShowFloating (FloatingText template) {
		FloatingText text = Instantiate(template) as FloatingText;
		text.transform.parent = template.transform.parent;
		text.transform.position = template.transform.position;
		text.gameObject.SetActive(true);
		return text;
	}

	/// <summary>
	/// The camera button shows the view that is on.
	/// </summary>
	public void setCam (int cam) {
		for (int i = 0; i < camIcon.Length; i++) {
			camIcon[i].SetActive(i == cam - 1);
		}
	}

	/// <summary>
	/// Stops the race and shows the pause window. Also used to return to the pause window from its
	/// controller popups, and to leave the tutorial's own pauses.
	/// </summary>
	public void Pause () {
		GameController.instance.isPaused = true;
		Time.timeScale = 0f;
		DisableInterface();
		pauseWindow.gameObject.SetActive(true);
	}

	public void EndPause () {
		if (optionsPane.pane.activeSelf) {
			optionsPane.Close();
		}
		pauseWindow.gameObject.SetActive(false);
		Time.timeScale = 1f;
		// A count still running ends the pause itself.
		GameController.instance.isPaused = counting;
		EnableInterface();
	}

	/// <summary>
	/// Hides the blend laid over the interface.
	/// </summary>
	public void HideGuiBlend () {
		guiBlend.SetActive(false);
	}

	/// <summary>
	/// Opens the options over the pause window, which stays below for when they are closed.
	/// </summary>
	public void OpenOptions () {
		if (!pauseWindow.gameObject.activeSelf) {
			Pause();
		}
		optionsPane.Open();
	}

	public void OpenResultShop () {
		shop.SetActive(true);
	}

	public void OpenResultWindow () {
		DisableInterface();
		resultWindow.SetActive(true);
	}

	/// <summary>
	/// Back to the menu with the garage to open.
	/// </summary>
	public void OpenGarage () {
		Global.garageFirst = true;
		BackToMenu();
	}

	/// <summary>
	/// Back to the menu's map.
	/// </summary>
	public void OpenModeSelect () {
		Global.garageFirst = false;
		BackToMenu();
	}

	/// <summary>
	/// The same stage again: Global still holds it.
	/// </summary>
	public void Restart () {
		Time.timeScale = 1f;
		Global.StartGame();
	}

	/// <summary>
	/// Leaves through loader_scene, as the intro does. An in-game interstitial may show on the way;
	/// the blend covers the interface until it is dismissed (AdManager calls HideGuiBlend).
	/// </summary>
	private void BackToMenu () {
		Time.timeScale = 1f;
		if (AdManager.Instance.CameBackFromGame()) {
			guiBlend.SetActive(true);
		}
		Global.sceneToLoad = "NewMainMenu";
		Global.loadingOperation = Application.LoadLevelAsync("loader_scene");
	}
}
