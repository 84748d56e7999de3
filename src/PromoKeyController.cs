/*
 * Derives a five-character public key from the device identifier and checks promo keys that the
 * player types in. Each character maps to two decimal digits: 0-9 become 00-09, and letters,
 * case-insensitively, become 10-35. The five pairs joined together form one code, and a key is
 * valid when that code is a multiple of mainValue. GeneratePlayerKey bumps the identifier's last
 * five characters, with carry, until the code is valid. CheckNewKey rejects malformed, reused, own
 * or invalid keys and stores up to three accepted codes in PrefsManager. The third accepted key
 * grants the free car or its alternative prize.
 */
using UnityEngine;
using System; 

public class PromoKeyController : MonoBehaviour
{	
	public string playerPublicKey = string.Empty;
	
	
	private string individualKey;
	private string shortKey = string.Empty;
	private string shortKeyMod = string.Empty;

	/// <summary>
	/// Characters are held in reverse, so index 0 is the key's last character, whose pair is the
	/// code's lowest two decimal digits.
	/// </summary>
	private char[] keyChars = new char[5];
	private int usedKeys;
	/// <summary>
	/// Numeric codes of up to three accepted keys, compared against new input to reject repeats.
	/// </summary>
	private long[] usedKeysLong = new long[3];
	
	private long playerCodeLong;
	/// <summary>
	/// A key is valid only when its numeric code divides evenly by this value.
	/// </summary>
	private int mainValue = 1031;

	private CarInfo[] carsInfo;

    void Start () 
	{
		// A key generated here is not written to PlayerPrefs, so the load below skips it. It stays
		// in memory until SavePlayerKey stores it.
		if(PlayerPrefs.GetString("playerPublicKey",String.Empty) == String.Empty)
		{
			GeneratePlayerKey();
		}
		
		usedKeys = PrefsManager.prefsContainer.usedKeys;
		for(int i = 0 ; i < usedKeysLong.Length ; i++)
		{
			usedKeysLong[i] = Convert.ToInt64(PrefsManager.prefsContainer.usedKeysLong[i]);
		}
		
		
		if(PlayerPrefs.GetString("playerPublicKey",string.Empty) != string.Empty)
		{
			playerPublicKey = PlayerPrefs.GetString("playerPublicKey",string.Empty);
			playerCodeLong = Convert.ToInt64(PlayerPrefs.GetString("playerCodeLong",string.Empty));
		}

		// The length is one less than the car list, so the last car in CarsData gets no CarInfo
		// here.
		carsInfo = new CarInfo[CarsData.instance.cars.Length-1];
		for (int n=0; n<carsInfo.Length; n++)
			carsInfo[n] = CarInfo.Load(CarsData.instance.cars[n]);
		
	}
	
	
	public void GeneratePlayerKey()
	{
		individualKey = SystemInfo.deviceUniqueIdentifier;
		
		// Walks the identifier's last five characters from the end, prepending each one, so
		// shortKey and shortKeyMod keep the original order.
		for(int i = individualKey.Length-1 ; i > individualKey.Length-6 ; i--)
		{
			char r = individualKey[i];
			shortKey = r + shortKey;
			shortKeyMod = GetCharNumber(r) + shortKeyMod;  
		}
		
		for(int i = 0 ; i < keyChars.Length ; i++)
		{
			keyChars[i] = shortKey[keyChars.Length-1-i];
		}
		
		// For example, shortKey "3a0f9" maps to "03","10","00","15","09", which gives "0310001509"
		// and so 310001509. A character outside 0-9 and a-z maps to "cos", and this conversion
		// then throws.
		playerCodeLong = Convert.ToInt64(shortKeyMod);
		
		// Adding 1 to the code matches stepping keyChars[0] up one symbol, because its pair is the
		// lowest two digits. From "…f9": '9' becomes 'a' and 310001509 becomes 310001510, ending
		// in 10, the pair for 'a'.
		while(playerCodeLong % mainValue != 0)
		{
			if(Convert.ToInt32(GetCharNumber(keyChars[0])) < 35 )
			{
				playerCodeLong +=1;
				keyChars[0] = GetChar(Convert.ToInt32(GetCharNumber(keyChars[0]))+1);
				
			}
			else if(Convert.ToInt32(GetCharNumber(keyChars[1])) < 35)
			{
				// Carry: once the lower character is at 35 ('z'), it resets to '0'. The code has
				// 100 added and is then floored to a multiple of 100, which zeroes the lowest pair
				// and adds 1 to the next pair. The branches below repeat this for each higher
				// pair.
				keyChars[0] = '0';
				playerCodeLong += 100;
				playerCodeLong = (playerCodeLong / 100) * 100;
				keyChars[1] = GetChar(Convert.ToInt32(GetCharNumber(keyChars[1]))+1);
			}
			else if(Convert.ToInt32(GetCharNumber(keyChars[2])) < 35)
			{

				keyChars[0] = '0';
				keyChars[1] = '0';
				playerCodeLong += 10000;
				playerCodeLong = (playerCodeLong / 10000) * 10000;
				keyChars[2] = GetChar(Convert.ToInt32(GetCharNumber(keyChars[2]))+1);
			}
			else if(Convert.ToInt32(GetCharNumber(keyChars[3])) < 35)
			{
	
				keyChars[0] = '0';
				keyChars[1] = '0';
				keyChars[2] = '0';
				playerCodeLong += 1000000;
				playerCodeLong = (playerCodeLong / 1000000) * 1000000;
				keyChars[3] = GetChar(Convert.ToInt32(GetCharNumber(keyChars[3]))+1);
			}
			else if(Convert.ToInt32(GetCharNumber(keyChars[4])) < 35)
			{

				keyChars[0] = '0';
				keyChars[1] = '0';
				keyChars[2] = '0';
				keyChars[3] = '0';
				playerCodeLong += 100000000;
				playerCodeLong = (playerCodeLong / 100000000) * 100000000;
				keyChars[4] = GetChar(Convert.ToInt32(GetCharNumber(keyChars[4]))+1);
			}
		}
		
		// Rebuilds the key in reading order. GetChar emits lowercase letters only.
		playerPublicKey = keyChars[4].ToString() + keyChars[3].ToString() + keyChars[2].ToString()+ keyChars[1].ToString()+ keyChars[0].ToString();
	}
	
	public void SavePlayerKey()
	{
		// The key and its numeric code are stored as strings so Start can reload them without
		// regenerating.
		PlayerPrefs.SetString("playerPublicKey",playerPublicKey);
		PlayerPrefs.SetString("playerCodeLong",playerCodeLong.ToString());
		
		PromoKeyPopup.instance.Refresh();
	}
	
	public void CheckNewKey(string checkNewKey)
	{

		char c;
		string checkNewKeyString=String.Empty;
		string checkNewKeyStringMod = String.Empty;
		
		// The checks run in order and only the first failing one shows its error: 4 for a wrong
		// length, 3 for all zeros.
		if(checkNewKey.Length != 5)
		{
			PromoKeyPopup.instance.showError(4);
		}
		else if(checkNewKey == "00000")
		{
			PromoKeyPopup.instance.showError(3);
		}
		else
		{
			// Maps the input exactly as GeneratePlayerKey maps the identifier, so "3A0F9" and
			// "3a0f9" give the same code.
			for(int i = checkNewKey.Length -1 ; i > checkNewKey.Length-6 ; i--)
			{
				c = checkNewKey[i];
				checkNewKeyString = c + checkNewKeyString;
				checkNewKeyStringMod = GetCharNumber(c) + checkNewKeyStringMod;  
			}
			
			long checkNewKeyLong;
			
			// Any unrecognised character contributes "cos", so parsing fails and the key is
			// reported with error 3.
			if(!long.TryParse(checkNewKeyStringMod, out checkNewKeyLong))
			{
				PromoKeyPopup.instance.showError(3);
			}
			else if(checkNewKeyLong == usedKeysLong[0] || checkNewKeyLong == usedKeysLong[1] || checkNewKeyLong == usedKeysLong[2] )
			{ 
				// Codes are compared numerically, so a key that differs only in letter case counts
				// as already used.
				PromoKeyPopup.instance.showError(1);
			}
			else if(checkNewKeyLong == playerCodeLong)
			{
				// The player cannot redeem their own public key.
				PromoKeyPopup.instance.showError(2);
			}
			else if(checkNewKeyLong % mainValue != 0)
			{
				PromoKeyPopup.instance.showError(3);
			}
			else if(usedKeys < 3)
			{
				// The count is incremented before it is used as an index, so the first accepted
				// key goes to slot 0. Once three keys are used, a valid key reaches no branch and
				// only the Refresh below runs.
				usedKeys ++; 
				PrefsManager.prefsContainer.usedKeys = usedKeys;
				PrefsManager.prefsContainer.usedKeysLong[usedKeys-1] = checkNewKeyLong.ToString();
				PrefsManager.instance.SavePrefs();
				usedKeysLong[usedKeys-1] = checkNewKeyLong;
				
				if(usedKeys == 3)
				{
					// Whether the prize was the car is recorded before ownership changes below.
					PrefsManager.prefsContainer.keysPrizeCar = !FreeCarPane.instance.carOwned;
					PrefsManager.instance.SavePrefs();
					
					
					MenuController2.instance.Back();
					
					if(!FreeCarPane.instance.carOwned)
					{
						PromoKeyPopup.instance.showError(6);
						SoundManager.instance.PlayFreeCarSound();
						// freeCarID is 1-based, while carsInfo and Save use 0-based indices.
						carsInfo[GameParameters.instance.freeCarID-1].available = true;
						carsInfo[GameParameters.instance.freeCarID-1].Save(GameParameters.instance.freeCarID-1);
					}
					else
					{
						ShopManager.instance.CreditBalance((decimal)GameParameters.instance.freeCarAlternativePrize);
						// Which pair of event names is sent depends on whether doubleMoney is
						// zero.
						if(PrefsManager.prefsContainer.doubleMoney == 0)
						{
							SwrveEvents.instance.SendCurrencyGiven("soft",GameParameters.instance.freeCarAlternativePrize);
							SwrveEvents.instance.SendCurrencyGiven("soft+Video",GameParameters.instance.freeCarAlternativePrize);
						}
						else
						{
							SwrveEvents.instance.SendCurrencyGiven("soft po x2",GameParameters.instance.freeCarAlternativePrize);
							SwrveEvents.instance.SendCurrencyGiven("soft+Video po x2",GameParameters.instance.freeCarAlternativePrize);
						}
						PromoKeyPopup.instance.showError(8);
						SoundManager.instance.PlayFreeCarSound();
						UserProperties.instance.SendUserProperties("monetization_soft_balance",PrefsManager.prefsContainer.moneyBalance,false);
						UserProperties.instance.SendUserProperties("monetization_hard_balance",PrefsManager.prefsContainer.premiumBalance,false);
						if(GaragePane.instance != null)
							GaragePane.instance.CanAffordNextCar();
					}
				}
				else
				{
					// The first and second accepted keys only close the menu and show message 5.
					MenuController2.instance.Back();
					PromoKeyPopup.instance.showError(5);
					SoundManager.instance.PlayFreeCarSound();
				}
			}
		}
		// Runs on every path, including every error, so the popup always reflects the latest
		// state.
		PromoKeyPopup.instance.Refresh();
	}
	
	/// <summary>
	/// Returns the character's two-digit code, treating upper and lower case letters the same. Any
	/// other character returns "cos", which is not a number.
	/// </summary>
	public string GetCharNumber (char c)
	{
		string s = "cos";
		if(c.Equals('1'))
		{
			s = "01";
		}
		else if(c.Equals('2'))
		{
			s = "02";
		}
		else if(c.Equals('3'))
		{
			s = "03";
		}
		else if(c.Equals('4'))
		{
			s = "04";
		}
		else if(c.Equals('5'))
		{
			s = "05";
		}
		else if(c.Equals('6'))
		{
			s = "06";
		}
		else if(c.Equals('7'))
		{
			s = "07";
		}
		else if(c.Equals('8'))
		{
			s = "08";
		}
		else if(c.Equals('9'))
		{
			s = "09";
		}
		else if(c.Equals('0'))
		{
			s = "00";
		}
		else if(c.Equals('a') || c.Equals('A'))
		{
			s = "10";
		}
		else if(c.Equals('b') || c.Equals('B'))
		{
			s = "11";
		}
		else if(c.Equals('c') || c.Equals('C'))
		{
			s = "12";
		}
		else if(c.Equals('d') || c.Equals('D'))
		{
			s = "13";
		}
		else if(c.Equals('e') || c.Equals('E'))
		{
			s = "14";
		}
		else if(c.Equals('f') || c.Equals('F'))
		{
			s = "15";
		}
		else if(c.Equals('g') || c.Equals('G'))
		{
			s = "16";
		}
		else if(c.Equals('h') || c.Equals('H'))
		{
			s = "17";
		}
		else if(c.Equals('i') || c.Equals('I'))
		{
			s = "18";
		}
		else if(c.Equals('j') || c.Equals('J'))
		{
			s = "19";
		}
		else if(c.Equals('k') || c.Equals('K'))
		{
			s = "20";
		}
		else if(c.Equals('l') || c.Equals('L'))
		{
			s = "21";
		}
		else if(c.Equals('m') || c.Equals('M'))
		{
			s = "22";
		}
		else if(c.Equals('n') || c.Equals('N'))
		{
			s = "23";
		}
		else if(c.Equals('o') || c.Equals('O'))
		{
			s = "24";
		}
		else if(c.Equals('p') || c.Equals('P'))
		{
			s = "25";
		}
		else if(c.Equals('q') || c.Equals('Q'))
		{
			s = "26";
		}
		else if(c.Equals('r') || c.Equals('R'))
		{
			s = "27";
		}
		else if(c.Equals('s') || c.Equals('S'))
		{
			s = "28";
		}
		else if(c.Equals('t') || c.Equals('T'))
		{
			s = "29";
		}
		else if(c.Equals('u') || c.Equals('U'))
		{
			s = "30";
		}
		else if(c.Equals('v') || c.Equals('V'))
		{
			s = "31";
		}
		else if(c.Equals('w') || c.Equals('W'))
		{
			s = "32";
		}
		else if(c.Equals('x') || c.Equals('X'))
		{
			s = "33";
		}
		else if(c.Equals('y') || c.Equals('Y'))
		{
			s = "34";
		}
		else if(c.Equals('z') || c.Equals('Z'))
		{
			s = "35";
		}
		
		return s;
	}
	
	/// <summary>
	/// Inverse of GetCharNumber for 0-35, giving lowercase letters. Any other value gives '*'.
	/// </summary>
	public char GetChar (int c)
	{
		char s = '*';
		if(c.Equals(1))
		{
			s = '1';
		}
		else if(c.Equals(2))
		{
			s = '2';
		}
		else if(c.Equals(3))
		{
			s = '3';
		}
		else if(c.Equals(4))
		{
			s = '4';
		}
		else if(c.Equals(5))
		{
			s = '5';
		}
		else if(c.Equals(6))
		{
			s = '6';
		}
		else if(c.Equals(7))
		{
			s = '7';
		}
		else if(c.Equals(8))
		{
			s = '8';
		}
		else if(c.Equals(9))
		{
			s = '9';
		}
		else if(c.Equals(0))
		{
			s = '0';
		}
		else if(c.Equals(10))
		{
			s = 'a';
		}
		else if(c.Equals(11))
		{
			s = 'b';
		}
		else if(c.Equals(12))
		{
			s = 'c';
		}
		else if(c.Equals(13))
		{
			s = 'd';
		}
		else if(c.Equals(14))
		{
			s = 'e';
		}
		else if(c.Equals(15))
		{
			s = 'f';
		}
		else if(c.Equals(16))
		{
			s = 'g';
		}
		else if(c.Equals(17))
		{
			s = 'h';
		}
		else if(c.Equals(18))
		{
			s = 'i';
		}
		else if(c.Equals(19))
		{
			s = 'j';
		}
		else if(c.Equals(20))
		{
			s = 'k';
		}
		else if(c.Equals(21))
		{
			s = 'l';
		}
		else if(c.Equals(22))
		{
			s = 'm';
		}
		else if(c.Equals(23))
		{
			s = 'n';
		}
		else if(c.Equals(24))
		{
			s = 'o';
		}
		else if(c.Equals(25))
		{
			s = 'p';
		}
		else if(c.Equals(26))
		{
			s = 'q';
		}
		else if(c.Equals(27))
		{
			s = 'r';
		}
		else if(c.Equals(28))
		{
			s = 's';
		}
		else if(c.Equals(29))
		{
			s = 't';
		}
		else if(c.Equals(30))
		{
			s = 'u';
		}
		else if(c.Equals(31))
		{
			s = 'v';
		}
		else if(c.Equals(32))
		{
			s = 'w';
		}
		else if(c.Equals(33))
		{
			s = 'x';
		}
		else if(c.Equals(34))
		{
			s = 'y';
		}
		else if(c.Equals(35))
		{
			s = 'z';
		}
		
		return s;
	}
}
