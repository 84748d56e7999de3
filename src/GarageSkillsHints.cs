/*
 * Shows one skill hint at a time in the garage and fills its texts from the selected car and
 * decal. SetTexts reads the active car, its special and its decal from GaragePane, writes one line
 * for each bonus the car has into consecutive car hint slots, sets the matching haveSkill flags,
 * and fills the decal and upgrade texts. The Show methods toggle a hint: tapping an open hint
 * closes all hints, and tapping another closes all first and then opens it. Decal and car hints
 * open only when SetTexts set their flag. While GarageTutorial runs, decal and upgrade taps do
 * nothing, and a car hint opens only at tutorial step 1, which also moves the tutorial to step 2.
 */
using UnityEngine;

public class GarageSkillsHints : MonoBehaviour
{
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so it is null before this object's first frame and
	/// after it is destroyed.
	/// </summary>
	public static GarageSkillsHints instance;
	public GameObject decalHint;
	public GameObject[] carHint;
	public GameObject upgradeHint;
	public TextMesh decalHintText;
	public TextMesh[] carHintText;
	public TextMesh upgradeHintText;

	public bool haveDecalSkill;
	public bool haveUpgradeSkill;
	/// <summary>
	/// One flag per car hint slot, filled in order by SetTexts; index i says whether carHint[i] has
	/// text to show.
	/// </summary>
	public bool[] haveSkill = new bool[4];

	void Start()
	{
		instance = this;
	}	


	/// <summary>
	/// Clears the shared instance so later callers see null instead of a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		instance = null;
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
		Destroy(gameObject);
		Destroy(this);
	}

	/// <summary>
	/// A second tap on the same icon closes it. Any other tap closes all hints and opens the decal
	/// hint only when the current decal has a skill.
	/// </summary>
	public void ShowDecalHint()
	{
		if (!GarageTutorial.instance.isGarageTutorial) {
			if (decalHint.activeSelf) {
				CloseAllHints ();
			} else if (haveDecalSkill) {
				CloseAllHints ();
				decalHint.SetActive (true);
			}
		}
	}

	/// <summary>
	/// nr is a slot index from ShowCarHint1 to ShowCarHint4 (0 to 3). During the garage tutorial
	/// the open branch runs only at step 1 and calls AfterSkill first, moving the tutorial to step
	/// 2, so later taps cannot open another hint.
	/// </summary>
	public void ShowCarHint(int nr)
	{
		if (carHint[nr].activeSelf) {
			CloseAllHints ();
		} else if(haveSkill [nr]) {
			if ((!GarageTutorial.instance.isGarageTutorial)||(GarageTutorial.instance.step == 1)) {
				if (GarageTutorial.instance.isGarageTutorial)
					GarageTutorial.instance.AfterSkill();
				CloseAllHints ();
				carHint[nr].SetActive (true);
			}
		}
	}

	/// <summary>
	/// Opens regardless of haveUpgradeSkill; when the special is still locked, SetTexts has given
	/// it the unlock message instead of a skill description.
	/// </summary>
	public void ShowUpgradeHint()
	{
		if (!GarageTutorial.instance.isGarageTutorial) {
			if (upgradeHint.activeSelf) {
				CloseAllHints ();
			} else {
				CloseAllHints ();
				upgradeHint.SetActive (true);
			}
		}
	}

	public void ShowCarHint1()
	{
		ShowCarHint (0);
	}

	public void ShowCarHint2()
	{
		ShowCarHint (1);
	}

	public void ShowCarHint3()
	{
		ShowCarHint (2);
	}

	public void ShowCarHint4()
	{
		ShowCarHint (3);
	}

	/// <summary>
	/// The Show methods call this before opening a hint, so at most one hint is visible.
	/// </summary>
	public void CloseAllHints()
	{
		decalHint.SetActive (false);
		for(int i = 0; i < carHint.Length; i++)
		{
			carHint[i].SetActive (false);
		}
		upgradeHint.SetActive (false);
	}

	/// <summary>
	/// Must run after GaragePane has its active car, special and decal set, since every text comes
	/// from them. All flags are reset first so a previous car's skills do not carry over.
	/// </summary>
	public void SetTexts()
	{
		string carSpecial = GaragePane.instance.carSpecial;
		haveDecalSkill = false;
		for(int i = 0; i < 4; i++)
		{
			haveSkill[i] = false;
		}
		haveUpgradeSkill = false;

		
		int carIndex = GaragePane.instance.activeCarNr;
		float specialValue = CarsData.instance.cars[carIndex].specialValue;
		// j is the next free car hint slot. Each bonus found takes the next slot, so hints are
		// packed with no gaps in the order checked below. A bonus that matches the car's special
		// is skipped here because the upgrade hint describes it.
		int j = 0;

		if ((CarsData.instance.cars[carIndex].bonusLife > 0)&&(carSpecial != "Extra_Life")) {
			carHintText[j].text = "1 Extra Life - saves you from the crashes";
			haveSkill[j] = true;
			j++;
		}
		if ((CarsData.instance.cars[carIndex].cashModifier != 1)&&(carSpecial != "Cash_Multiplier")) {
			// Modifiers are multipliers shown as percent gain: 1.25 gives 1.25*100-100 = 25,
			// printed as +25%. A modifier of exactly 1 means no bonus and is skipped.
			carHintText[j].text = "+" + System.Convert.ToInt32(CarsData.instance.cars[carIndex].cashModifier*100-100) + "% cash in every race";
			haveSkill [j] = true;
			j++;
		}
		if ((CarsData.instance.cars[carIndex].easyCombo > 0)&&(carSpecial != "Easy_Combo")) {
			carHintText[j].text = "" + System.Convert.ToInt32(CarsData.instance.cars[carIndex].easyCombo*100-100) + "% More time to make combo";
			haveSkill [j] = true;
			j++;
		}
		if ((CarsData.instance.cars[carIndex].easyNearMiss != 1)&&(carSpecial != "Easy_Near_Miss")) {
			carHintText[j].text = "Near misses are easier to make by " + System.Convert.ToInt32(CarsData.instance.cars[carIndex].easyNearMiss*100-100) + "%";
			haveSkill [j] = true;
			j++;
		}
		if ((CarsData.instance.cars[carIndex].headStart > 0)&&(carSpecial != "Head_Start")) {
			carHintText[j].text = CarsData.instance.cars[carIndex].headStart + " distance added to your total\nin every race";
			haveSkill [j] = true;
			j++;
		}
		if ((CarsData.instance.cars[carIndex].moreCoins > 0)&&(carSpecial != "More_Coins")) {
			carHintText[j].text = "+" + System.Convert.ToInt32(CarsData.instance.cars[carIndex].moreCoins*100-100) + "% more coins on track in every race";
			haveSkill [j] = true;
			j++;
		}
		if ((CarsData.instance.cars[carIndex].moreStars > 0)&&(carSpecial != "More_Stars")) {
			carHintText[j].text = "+" + System.Convert.ToInt32(CarsData.instance.cars[carIndex].moreStars*100-100) + "% more special coins, letters,\ngears and logos on track in every race";
			haveSkill [j] = true;
			j++;
		}
		if ((CarsData.instance.cars[carIndex].oilBraking > 0)&&(carSpecial != "Reduced_Slow_Down")) {
			// oilBraking is taken as the fraction of slowdown removed, so 0.3 prints as 30% with
			// no 100 subtracted.
			carHintText[j].text = "Reduces slow downs on oil spills by " + System.Convert.ToInt32(CarsData.instance.cars[carIndex].oilBraking*100) + "%";
			haveSkill [j] = true;
			j++;
		}
		if ((CarsData.instance.cars[carIndex].pointsModifier != 1)&&(carSpecial != "Points_Multiplier")) {
			carHintText[j].text = "+" + System.Convert.ToInt32(CarsData.instance.cars[carIndex].pointsModifier*100-100) + "% points in every race";
			haveSkill [j] = true;
			j++;
		}

		int decalIndex = GaragePane.instance.carDecal;
		// A negative decal index means no decal, and haveDecalSkill stays false. Extra time wins
		// over the cash modifier when both are set. The cash value is printed as stored, with no
		// multiplier conversion.
		if (decalIndex >= 0)
		{
			if (DecalsData.instance.extraTime[decalIndex] > 0) {
				decalHintText.text = "Fuel for extra "+DecalsData.instance.extraTime[decalIndex] + " seconds!";
				haveDecalSkill = true;
			} else if (DecalsData.instance.cashModifier[decalIndex] > 0) {
				decalHintText.text = "+"+DecalsData.instance.cashModifier[decalIndex] +"% cash in every race";
				haveDecalSkill = true;
			}
		}

		// Once unlocked, the upgrade text describes the special from the car's specialValue in the
		// same formats as the car hints. A special name with no case here leaves the previous
		// text.
		if (CarsData.instance.cars[carIndex].specialUnlocked) {
			haveUpgradeSkill = true;
			switch (GaragePane.instance.carSpecial) {
			case "Reduced_Slow_Down":
				upgradeHintText.text = "Reduces slow downs on oil spills by " + System.Convert.ToInt32(specialValue*100) + "%";
				break;
			case "Cash_Multiplier":
				upgradeHintText.text = "+" + System.Convert.ToInt32(specialValue*100-100) + "% cash in every race";
				break;
			case "Points_Multiplier":
				upgradeHintText.text = "+" + System.Convert.ToInt32(specialValue*100-100) + "% points in every race";
				break;
			case "More_Coins":
				upgradeHintText.text = "+" + System.Convert.ToInt32(specialValue*100-100) + "% more coins on track\nin every race";
				break;
			case "More_Stars":
				upgradeHintText.text = "+" + System.Convert.ToInt32(specialValue*100-100) + "% more special coins, letters,\ngears and logos on track in every race";
				break;
			case "Head_Start":
				// Head start is a plain distance, so specialValue is only rounded, with no percent
				// math.
				upgradeHintText.text = "" + System.Convert.ToInt32(specialValue) + " distance added to your total\nin every race";
				break;
			case "Easy_Near_Miss":
				upgradeHintText.text = "Near misses are easier to make by " + System.Convert.ToInt32(specialValue*100-100) + "%";
				break;
			case "Easy_Combo":
				upgradeHintText.text = "" + System.Convert.ToInt32(specialValue*100-100) + "% More time to make combo";
				break;
			case "Extra_Life":
				upgradeHintText.text = "1 Extra Life - saves you from the crashes";
				break;
			}
		} else {
			upgradeHintText.text = "This skill unlocks when you upgrade\nyour car to maximum!";
		}
	}
}
