using System;
using MIVEFEN.ExtendedInput.Navigation;
using UnityEngine;

namespace MIVEFEN.ExtendedInput
{
    /// <summary>
    /// The options pane's binding window: lists each GameKey's bindings and rebinds one to the
    /// next key or pad button pressed. Its buttons call DetectAccept, DetectBack, DetectMenuLeft
    /// and DetectMenuRight by name.
    /// </summary>
    public class InputBindingWindow : MonoBehaviour
    {
        /// <summary>
        /// One label per GameKey, in the enum's order; any may be left empty.
        /// </summary>
        public TextMesh[] bindingLabels;

        private bool detecting;
        private bool skipFrame;
        private GameKey detectKey;

        public void Show()
        {
            gameObject.SetActive(true);
            RefreshLabels();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        public bool IsRebinding()
        {
            return detecting;
        }

        /// <summary>
        /// While detecting, navigation is suppressed so the pressed key does not also move or
        /// accept the selection.
        /// </summary>
        public void StartDetect(GameKey key)
        {
            detecting = true;
            // The press that started detection may still read as down this frame.
            skipFrame = true;
            detectKey = key;
            NavigationManager.SuppressedByRebind = true;

            TextMesh label = GetLabel(key);
            if (label)
            {
                label.text = "...";
            }
        }

        public void DetectAccept()
        {
            StartDetect(GameKey.Accept);
        }

        public void DetectBack()
        {
            StartDetect(GameKey.Back);
        }

        public void DetectMenuLeft()
        {
            StartDetect(GameKey.MenuLeft);
        }

        public void DetectMenuRight()
        {
            StartDetect(GameKey.MenuRight);
        }

        public void CancelDetect()
        {
            if (!detecting)
            {
                return;
            }

            detecting = false;
            NavigationManager.SuppressedByRebind = false;
            RefreshLabels();
        }

        /// <summary>
        /// Escape (the Android back key) cancels instead of being bound; mouse buttons are never
        /// bound, since touches arrive as Mouse0.
        /// </summary>
        void Update()
        {
            if (!detecting)
            {
                return;
            }

            if (skipFrame)
            {
                skipFrame = false;
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CancelDetect();
                return;
            }

            foreach (KeyCode code in Enum.GetValues(typeof(KeyCode)))
            {
                if (code == KeyCode.None || code.ToString().StartsWith("Mouse"))
                {
                    continue;
                }

                if (Input.GetKeyDown(code))
                {
                    GameInput.Rebind(detectKey, code);
                    CancelDetect();
                    return;
                }
            }
        }

        /// <summary>
        /// Closing the window while detecting ends the detection, so navigation is not left
        /// suppressed.
        /// </summary>
        void OnDisable()
        {
            CancelDetect();
        }

        private void RefreshLabels()
        {
            foreach (GameKey key in Enum.GetValues(typeof(GameKey)))
            {
                TextMesh label = GetLabel(key);
                if (label)
                {
                    label.text = GameInput.GetBindingString(key);
                }
            }
        }

        private TextMesh GetLabel(GameKey key)
        {
            if ((int)key >= bindingLabels.Length)
            {
                return null;
            }

            return bindingLabels[(int)key];
        }
    }
}
