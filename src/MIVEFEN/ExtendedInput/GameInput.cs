using System;
using System.Collections.Generic;
using MIVEFEN.ExtendedInput.Extensions.Printables;
using UnityEngine;

namespace MIVEFEN.ExtendedInput
{
    /// <summary>
    /// Static keys-and-axes layer over UnityEngine.Input. Each GameKey is bound to a list of key
    /// codes, keyboard keys and pad buttons side by side; a binding changed with Rebind is saved in
    /// PlayerPrefs and read back by Load.
    /// </summary>
    public static class GameInput
    {
        private const string PrefsKey = "GameInputBindings";

        private static Dictionary<GameKey, List<KeyCode>> bindings = GetDefaultBindings();

        /// <summary>
        /// Unity lists a disconnected pad as an empty name, so only non-empty names count.
        /// </summary>
        public static int ConnectedControllerCount
        {
            get
            {
                int count = 0;
                string[] names = Input.GetJoystickNames();

                if (names != null)
                {
                    foreach (string name in names)
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            count++;
                        }
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Escape is the Android back key; pad button 0 is A, 1 is B, 4 and 5 the shoulder buttons.
        /// </summary>
        private static Dictionary<GameKey, List<KeyCode>> GetDefaultBindings()
        {
            var result = new Dictionary<GameKey, List<KeyCode>>();

            result[GameKey.Accept] = new List<KeyCode> { KeyCode.Return, KeyCode.Space, KeyCode.JoystickButton0 };
            result[GameKey.Back] = new List<KeyCode> { KeyCode.Escape, KeyCode.JoystickButton1 };
            result[GameKey.MenuLeft] = new List<KeyCode> { KeyCode.LeftArrow, KeyCode.JoystickButton4 };
            result[GameKey.MenuRight] = new List<KeyCode> { KeyCode.RightArrow, KeyCode.JoystickButton5 };

            return result;
        }

        /// <summary>
        /// Starts from the defaults and applies the saved bindings. Saved text that cannot be read
        /// leaves the defaults in place and is reported through onComplete.
        /// </summary>
        public static void Load(Action<bool, string> onComplete)
        {
            bindings = GetDefaultBindings();

            bool success = true;
            string error = null;
            string saved = PlayerPrefs.GetString(PrefsKey, string.Empty);

            if (saved != string.Empty)
            {
                try
                {
                    foreach (KeyValuePair<GameKey, List<KeyCode>> pair in Parse(saved))
                    {
                        bindings[pair.Key] = pair.Value;
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    error = "Saved input bindings could not be read: " + e.Message;
                }
            }

            onComplete(success, error);
        }

        /// <summary>
        /// True on the frame a key bound to the GameKey went down. With requiredDevices set, only
        /// keys of those devices count.
        /// </summary>
        public static bool IsKeyDown(GameKey key, InputDeviceCode requiredDevices = InputDeviceCode.None)
        {
            foreach (KeyCode code in bindings[key])
            {
                if (requiredDevices != InputDeviceCode.None && (requiredDevices & GetDevice(code)) == 0)
                {
                    continue;
                }

                if (Input.GetKeyDown(code))
                {
                    return true;
                }
            }

            return false;
        }

        public static float GetAxis(GameAxis axis, bool raw)
        {
            string axisName = axis.ToString();

            return raw ? Input.GetAxisRaw(axisName) : Input.GetAxis(axisName);
        }

        /// <summary>
        /// Binds code to key in place of the key's binding of the same device (a pad button
        /// replaces the pad button, a keyboard key the keyboard keys), takes code away from every
        /// other key, and saves.
        /// </summary>
        public static void Rebind(GameKey key, KeyCode code)
        {
            InputDeviceCode device = GetDevice(code);

            foreach (List<KeyCode> codes in bindings.Values)
            {
                codes.Remove(code);
            }

            bindings[key].RemoveAll(bound => GetDevice(bound) == device);
            bindings[key].Add(code);

            Save();
        }

        public static string GetBindingString(GameKey key)
        {
            return bindings[key].ToPrintableString();
        }

        public static string GetDebugString()
        {
            string result = "Controllers: " + ConnectedControllerCount + "\n";

            foreach (GameKey key in Enum.GetValues(typeof(GameKey)))
            {
                result += key + ": " + GetBindingString(key) + "\n";
            }

            return result;
        }

        private static InputDeviceCode GetDevice(KeyCode code)
        {
            return code.ToString().StartsWith("Joystick") ? InputDeviceCode.Joystick : InputDeviceCode.Keyboard;
        }

        /// <summary>
        /// Saved as "Accept=Return,Space,JoystickButton0;Back=Escape,JoystickButton1;...".
        /// </summary>
        private static void Save()
        {
            var parts = new List<string>();

            foreach (KeyValuePair<GameKey, List<KeyCode>> pair in bindings)
            {
                var codes = new List<string>();

                foreach (KeyCode code in pair.Value)
                {
                    codes.Add(code.ToString());
                }

                parts.Add(pair.Key + "=" + string.Join(",", codes.ToArray()));
            }

            PlayerPrefs.SetString(PrefsKey, string.Join(";", parts.ToArray()));
            PlayerPrefs.Save();
        }

        private static Dictionary<GameKey, List<KeyCode>> Parse(string saved)
        {
            var result = new Dictionary<GameKey, List<KeyCode>>();

            foreach (string part in saved.Split(';'))
            {
                string[] keyAndCodes = part.Split('=');
                GameKey key = (GameKey)Enum.Parse(typeof(GameKey), keyAndCodes[0]);
                var codes = new List<KeyCode>();

                foreach (string code in keyAndCodes[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    codes.Add((KeyCode)Enum.Parse(typeof(KeyCode), code));
                }

                result[key] = codes;
            }

            return result;
        }
    }
}
