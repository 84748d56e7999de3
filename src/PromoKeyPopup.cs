/*
 * Drives the promo-key popup. Refresh reads the player's stored public key and the used-key count,
 * then picks which item group is shown and how many lock objects are lit. EnterNewKey opens the
 * touch keyboard, and Update polls it each frame, copying its text into newKey and calling
 * SubmitNewKey when the player confirms. SubmitNewKey passes the key to
 * PromoKeyController.CheckNewKey. showError turns a result code into popup text and analytics
 * events, clears the entered key, and asks FreeCarPane to show the popup. Once usedKeys reaches 3,
 * both entering and submitting stop at error code 7.
 */
using UnityEngine;

public class PromoKeyPopup : MonoBehaviour
{
    public static PromoKeyPopup instance;

    public PromoKeyController promoKeyController;
    public TextMesh playerPublicKeyText;

    public GameObject[] noKeyItems;
    public GameObject[] keyItems;

    public TextMesh newKeyText;
    public string newKey = string.Empty;

    /// <summary>
    /// Holds one object per used key; Refresh activates the first usedKeys of them.
    /// </summary>
    public GameObject[] keyLock = new GameObject[3];

    string playerPublicKey;

    /// <summary>
    /// Copied from PrefsManager in Refresh; a value of 3 blocks any further key entry.
    /// </summary>
    int usedKeys;

    public TextMesh errorTitle;
    public TextMesh errorText;

    /// <summary>
    /// Set while the touch keyboard is open so that Update keeps mirroring its text; showError
    /// clears it.
    /// </summary>
    bool isKeyboard;
    TouchScreenKeyboard keyboard;
    bool keyboardDone = true;
    // Use this for initialization
    void Start()
    {
        instance = this;
        Refresh();
    }

    void OnDestroy()
    {
        instance = null;
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
        Destroy(gameObject);
        Destroy(this);
    }

    public void Refresh()
    {
        // An empty stored string means no key has been generated yet, so the no-key items are
        // shown instead of the key items.
        playerPublicKey = PlayerPrefs.GetString("playerPublicKey", string.Empty);

        if (playerPublicKey == string.Empty)
        {
            for (int i = 0; i < noKeyItems.Length; i++)
            {
                noKeyItems[i].SetActive(true);
            }
            for (int i = 0; i < keyItems.Length; i++)
            {
                keyItems[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < noKeyItems.Length; i++)
            {
                noKeyItems[i].SetActive(false);
            }
            for (int i = 0; i < keyItems.Length; i++)
            {
                keyItems[i].SetActive(true);
            }
            playerPublicKeyText.text = playerPublicKey;
        }

        usedKeys = PrefsManager.prefsContainer.usedKeys;


        // This only switches locks on; locks that are already active stay on, and none are
        // switched off here.
        for (int i = 0; i < usedKeys; i++)
        {
            keyLock[i].SetActive(true);
        }
    }

    public void GeneratePlayerKey()
    {
        SwrveEvents.instance.SendEvent("navigation.freecar.generate_key");
        // The controller does the saving; this method only adds the analytics event before it.
        promoKeyController.SavePlayerKey();
    }

    public void EnterNewKey()
    {
        if (usedKeys == 3)
        {
            showError(7);
            return;
        }
        isKeyboard = true;
        keyboardDone = false;
        // The keyboard opens with the current newKey as its starting text, with autocorrection,
        // multiline and secure input all off.
        keyboard = TouchScreenKeyboard.Open(newKey, TouchScreenKeyboardType.Default, false, false, false);
    }

    public void SubmitNewKey()
    {
        if (usedKeys == 3)
        {
            showError(7);
            return;
        }

        // Marks on the pane that this check came from the new-key button, before the controller
        // validates the key.
        FreeCarPane.instance.btnNewKeyPressed = true;
        promoKeyController.CheckNewKey(newKey);
    }

    void Update()
    {
        if (isKeyboard)
        {
            if (keyboard != null)
            {
                newKey = keyboard.text;
                newKeyText.text = newKey;
            }
            else
            {
                // A null keyboard ends polling without submitting anything.
                isKeyboard = false;
                return;
            }
            // Confirming submits the key; cancelling submits nothing.
            if (keyboard.done && !keyboard.wasCanceled)
            {
                SubmitNewKey();
            }
        }
    }

    public void WrongKey()
    {
        // The counter is stored in PlayerPrefs, so it persists across sessions. At a count of 5
        // the tooMany parameter is ok, and from 6 on it is tooMany. The other WrongKey methods
        // follow the same pattern with their own counters.
        PlayerPrefs.SetInt("freeCarWrongKeys", PlayerPrefs.GetInt("freeCarWrongKeys", 0) + 1);

        if (PlayerPrefs.GetInt("freeCarWrongKeys", 0) > 5)
        {
            SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.wrong_key", "tooMany", "tooMany");
        }
        else
        {
            SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.wrong_key", "tooMany", "ok");
        }
    }

    public void WrongKeyDoubled()
    {
        PlayerPrefs.SetInt("freeCarWrongKeyDoubled", PlayerPrefs.GetInt("freeCarWrongKeyDoubled", 0) + 1);

        if (PlayerPrefs.GetInt("freeCarWrongKeyDoubled", 0) > 5)
        {
            SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.doubled_key", "tooMany", "tooMany");
        }
        else
        {
            SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.doubled_key", "tooMany", "ok");
        }
    }

    public void WrongKeyValidation()
    {
        PlayerPrefs.SetInt("freeCarWrongKeyValidation", PlayerPrefs.GetInt("freeCarWrongKeyValidation", 0) + 1);

        if (PlayerPrefs.GetInt("freeCarWrongKeyValidation", 0) > 5)
        {
            SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.invalid_key", "tooMany", "tooMany");
        }
        else
        {
            SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.invalid_key", "tooMany", "ok");
        }
    }

    public void WrongKeyPlayers()
    {
        PlayerPrefs.SetInt("freeCarWrongKeyPlayers", PlayerPrefs.GetInt("freeCarWrongKeyPlayers", 0) + 1);

        if (PlayerPrefs.GetInt("freeCarWrongKeyPlayers", 0) > 5)
        {
            SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.players_key", "tooMany", "tooMany");
        }
        else
        {
            SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.players_key", "tooMany", "ok");
        }
    }

    public void CorrectKey()
    {
        SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.correct_key");
        // The second event appends the count, for example correct_key2 when usedKeys is 2. This is
        // the value read by the last Refresh.
        SwrveEvents.instance.SendEvent("navigation.freecar.enter_key.correct_key" + usedKeys);
    }

    /// <summary>
    /// Codes 1 to 4 are rejections: each one bumps the general wrong-key counter plus a specific
    /// counter, and codes 3 and 4 behave the same. Codes 5, 6 and 8 are accepted keys, and code 7
    /// means the prize is already unlocked. Any other code only resets the input and shows the
    /// popup.
    /// </summary>
    public void showError(int errorCode)
    {
        if (errorCode == 1)
        {
            errorTitle.text = "ERROR";
            errorText.text = "Key already used. Please use another one.";
            WrongKey();
            WrongKeyDoubled();
        }
        else if (errorCode == 2)
        {
            errorTitle.text = "ERROR";
            errorText.text = "You cannot use your own key. Please use another one.";
            WrongKey();
            WrongKeyPlayers();
        }
        else if (errorCode == 3)
        {
            errorTitle.text = "ERROR";
            errorText.text = "Wrong key. Please check the key or use another one.";
            WrongKey();
            WrongKeyValidation();
        }
        else if (errorCode == 4)
        {
            errorTitle.text = "ERROR";
            errorText.text = "Wrong key. Please check the key or use another one.";
            WrongKey();
            WrongKeyValidation();
        }
        else if (errorCode == 5)
        {
            CorrectKey();
            errorTitle.text = "Thanks for entering the key.";
            if (FreeCarPane.instance.carOwned)
            {
                // For example, 1 used key gives "2 more". The owned-car flag decides whether the
                // message promises cash or a car.
                errorText.text = (3 - usedKeys) + " more and you will receive cash.";
            }
            else
            {
                errorText.text = (3 - usedKeys) + " more and you will receive free car.";
            }
        }
        else if (errorCode == 6)
        {
            CorrectKey();
            errorTitle.text = "Congratulations";
            errorText.text = "You received free car.";
        }
        else if (errorCode == 7)
        {
            errorTitle.text = "ERROR";
            errorText.text = "Prize alredy unlocked.";
        }
        else if (errorCode == 8)
        {
            CorrectKey();
            errorTitle.text = "Congratulations";
            errorText.text = "You received additional cash.";
        }
        // Every code, including unknown ones, ends keyboard polling and resets the entry field
        // before the popup is shown.
        isKeyboard = false;
        newKey = string.Empty;
        newKeyText.text = "TAP TO ENTER";
        FreeCarPane.instance.ShowErrorPopup();
    }
}
