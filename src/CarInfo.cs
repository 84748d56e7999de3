/*
 * Holds one car's chosen paint, tires, decals and upgrade levels plus the flags for which options
 * are owned, stored as a dot-separated string in PrefsManager.prefsContainer.carsInfo at the car's
 * index. Load parses that string, or builds defaults when it is empty, and then applies the car's
 * special bonus to carData once all three upgrades reach carData.upgradeCounts. Save writes the
 * string back and persists the prefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarInfo {
	public string name;
	public int color;
	public int tire;
	public int speed;
	public int nitro;
	public int tankCapacity;
	public int decal;
	public int decalColor;
	public bool[] colors;
	public bool[] tires;
	public bool[] decals;
	public bool[] decalColors;
	public bool available;

	/// <summary>
	/// Set by each Load, so it holds the index of the most recently loaded car and is shared by all
	/// instances.
	/// </summary>
	public static int carNum;

	public void Save(){
		string result = GetText ();	
		// Writes to the garage's active car slot, not to carNum, so the active car must be the one
		// this instance describes.
		PrefsManager.prefsContainer.carsInfo [GaragePane.instance.activeCarNr] = result;
		PrefsManager.instance.SavePrefs ();
	}

	/// <summary>
	/// The parameter hides the static carNum, so the slot is exactly the index passed in.
	/// </summary>
	public void Save(int carNum){
		string result = GetText ();	
		PrefsManager.prefsContainer.carsInfo [carNum] = result;
		PrefsManager.instance.SavePrefs ();
	}

	/// <summary>
	/// Eight scalar fields come first, then one 0/1 digit per flag: color 2, tire 0, decal -1,
	/// decalColor 0, speed 1, nitro 0, tank 0, available gives "2.0.-1.0.1.0.0.1" followed by 41
	/// flag digits (8+13+12+8).
	/// </summary>
	public string GetText(){
		string result = color.ToString ();
		result += ".";
		result += tire.ToString ();
		result += ".";
		result += decal.ToString ();
		result += ".";
		result += decalColor.ToString ();
		result += ".";
		result += speed.ToString ();
		result += ".";
		result += nitro.ToString ();
		result += ".";
		result += tankCapacity.ToString ();
		result += ".";
		result += available?"1":"0";
		for (int i = 0; i < colors.Length; i++) {
			result += ".";
			result += colors [i]?"1":"0";
		}
		for (int i = 0; i < tires.Length; i++) {
			result += ".";
			result += tires [i]?"1":"0";
		}
		for (int i = 0; i < decals.Length; i++) {
			result += ".";
			result += decals [i]?"1":"0";
		}
		for (int i = 0; i < decalColors.Length; i++) {
			result += ".";
			result += decalColors [i]?"1":"0";
		}
		return result;
	}
	static Dictionary<string, int> jr;
	public static CarInfo Load(CarsData.CarData carData){
		CarInfo ci = new CarInfo ();
		carNum = carData.carNum;
		ci.name = carData. name;
		ci.colors = new bool[8];
		ci.tires = new bool[13];
		ci.decals = new bool[12];
		ci.decalColors = new bool[8];

		string text = PrefsManager.prefsContainer.carsInfo [carNum];
		// A null or empty slot means the car was never saved, so defaults are built below.
		if (text != string.Empty && text != null) {

			// Fields 0 to 7 are read by index, so a string with fewer than eight parts throws; a
			// field that fails to parse leaves 0.
			string[] structText = text.Split (new char[]{ '.' });
			int.TryParse (structText [0], out ci.color);
			int.TryParse (structText [1], out ci.tire);
			int.TryParse (structText [2], out ci.decal);
			int.TryParse (structText [3], out ci.decalColor);
			int.TryParse (structText [4], out ci.speed);
			int.TryParse (structText [5], out ci.nitro);
			int.TryParse (structText [6], out ci.tankCapacity);
			int result;
			int.TryParse (structText [7],	out result); ci.available = result == 1;
			// Flag offsets: colors start at part 8, tires at 16, decals at 29, decal colors at 41;
			// parts missing from a shorter string load as false.
			int colorsNum = 8;
			for (int i = 0; i < ci.colors.Length; i++) {
				if (i < colorsNum && 8 + i < structText.Length) {
					int.TryParse (structText [8 + i], out result);
					ci.colors [i] = result == 1;
				} else
					ci.colors [i] = false;
			}
			int tiresNum = 13;
			for (int i = 0; i < ci.tires.Length; i++) {
				if (i < tiresNum && 8 + colorsNum + i < structText.Length) {
					int.TryParse (structText [8 + colorsNum + i], out result);
					ci.tires [i] = result == 1;
				} else
					ci.tires [i] = false;
			}
			int decalsNum = 12;
			for (int i = 0; i < ci.decals.Length; i++) {
				if (i < decalsNum && 8 + colorsNum + tiresNum + i < structText.Length) {
					int.TryParse (structText [8 + colorsNum + tiresNum + i], out result);
					ci.decals [i] = result == 1;
				} else
					ci.decals [i] = false;
			}
			int decalColorsNum = 8;
			for (int i = 0; i < ci.decalColors.Length; i++) {
				if (i < decalColorsNum && 8 + colorsNum + tiresNum + decalsNum + i < structText.Length) {
					int.TryParse (structText [8 + colorsNum + tiresNum + decalsNum + i], out result);
					ci.decalColors [i] = result == 1;
				} else
					ci.decalColors [i] = false;
			}
		} else {
			// Default paint is the car's startColor minus one and decal -1; the car is owned only
			// when both price and premium are 0.
			ci.color = CarsData.instance.cars [carNum].startColor - 1;
			ci.tire = 0;
			ci.decal = -1;
			ci.decalColor = 0;
			ci.speed = 0;
			ci.nitro = 0;
			ci.tankCapacity = 0;
			if (carData.price == 0 && carData.premium == 0) {
				ci.available = true;
			} else {
				ci.available = false;
			}
			for (int i = 0; i < ci.colors.Length; i++) {
				ci.colors [i] = false;
			}
			for (int i = 0; i < ci.tires.Length; i++) {
				ci.tires [i] = false;
			}
			for (int i = 0; i < ci.decals.Length; i++) {
				ci.decals [i] = false;
			}
			for (int i = 0; i < ci.decalColors.Length; i++) {
				ci.decalColors [i] = false;
			}
		}
		// specialUnlocked is set before the bonus is added, so later Loads with the same carData
		// do not add it again; an unrecognized specialType is still marked unlocked but adds
		// nothing.
		if (!carData.specialUnlocked && carData.upgradeCounts == ci.speed && carData.upgradeCounts == ci.nitro
				&& carData.upgradeCounts == ci.tankCapacity) {

			carData.specialUnlocked = true;
			switch (carData.specialType) {
				case "Reduced_Slow_Down":
					carData.oilBraking += carData.specialValue;
					break;
				case "Cash_Multiplier":
					carData.cashModifier += carData.specialValue;
					break;
				case "Points_Multiplier":
					carData.pointsModifier += carData.specialValue;
					break;
				case "More_Coins":
					carData.moreCoins += carData.specialValue;
					break;
				case "More_Stars":
					carData.moreStars += carData.specialValue;
					break;
				case "Head_Start":
					carData.headStart += carData.specialValue;
					break;
				case "Easy_Near_Miss":
					carData.easyNearMiss += carData.specialValue;
					break;
				case "Easy_Combo":
					carData.easyCombo += carData.specialValue;
					break;
				case "Extra_Life":
					carData.bonusLife += System.Convert.ToInt32(carData.specialValue);
					break;
			}
		}
		return ci;
	}
}
