/*
 * Keeps a static registry of navigatable items and moves a single selection between them with a
 * controller stick. The one scene object made by Create only supplies the per-frame Update. On
 * each enabled frame with the steering preference at 2, it rechecks controllers about once a
 * second, auto-selects when a controller is present and nothing is selected, runs the repeat
 * countdown, reads the stick, navigates and handles accept. Items register and deregister
 * themselves. Every selection change goes through SelectItem, which keeps the visualizer in step,
 * so Create must run first.
 */
using System.Collections.Generic;
using System.Linq;
using MIVEFEN.ExtendedInput.Extensions.Printables;
using UnityEngine;

namespace MIVEFEN.ExtendedInput.Navigation
{
    public class NavigationManager : MonoBehaviour
    {
        /// <summary>
        /// Set once by Create; it stops a second manager object from being made.
        /// </summary>
        private static NavigationManager instance;

        private static List<INavigatable> items = new List<INavigatable>();

        // How many prios can differ between the currently selected item and a new item
        // before the new item is automatically chosen
        private static int forceSelectionPriorityThreshold = 30;

        /// <summary>
        /// currentItem is the selection. lastItemPosition outlives it, so AutoSelectItem can pick
        /// the item nearest the last selection. nextItem is only non-null while SelectItem runs.
        /// </summary>
        private static INavigatable currentItem;
        private static Vector2 lastItemPosition;
        private static INavigatable nextItem;

        /// <summary>
        /// Holds the last stick direction read in Update, or the one passed to
        /// ForceNavigateInDirection; it reads zero while repeat is suppressed.
        /// </summary>
        private static Vector2 inputDirection;

        /// <summary>
        /// Real-time stamp of the last processed frame, so the delays below ignore Time.timeScale.
        /// It only advances inside the enabled branch of Update, so the first frame after a pause
        /// sees the whole gap.
        /// </summary>
        private static float lastFrameTime;

        // Time in seconds that has to pass before input is accepted after a full input separation is required
        private static float inputSeparationDelay = 0.5f; // half second
        // Time in seconds that has to pass before no input is expected any more. If after this time there is no input the flag is off.
        private static float inputSeparationTime;
        // Resets to true when joystick input returns to zero. Sets to false after a full input separation time.
        // When inputSuppressed is true, joystick direction is registered as zero.
        private static bool inputSuppressed = false;

        /// <summary>
        /// Counts down in real seconds and is reset to 1 each time it reaches zero.
        /// </summary>
        private static float controllerCheckTime = 1f; // check if controllers disconnected once every <controllerCheckTime>

        /// <summary>
        /// keys ends up holding every KeyCode held during the last call to
        /// DetectPressedKeyOrButton; newKeys is the scratch list it is built in.
        /// </summary>
        private static bool logKeys = true;
        List<KeyCode> keys = new List<KeyCode>();	// keep track of pressed keys
        List<KeyCode> newKeys = new List<KeyCode>();

        public static INavigatable CurrentItem
        {
            get
            {
                return currentItem;
            }
        }

        private static bool HasNextItem
        {
            get
            {
                return nextItem != null;
            }
        }

        public static Vector2 LastInputDirection
        {
            get { return inputDirection; }
        }

        /// <summary>
        /// Create switches Active on. Any one of the three suppression flags blocks navigation in
        /// Update without changing Active.
        /// </summary>
        public static bool Active { get; set; }
        public static bool SuppressedByRebind { get; set; }
        public static bool SuppressedByRaceLoader { get; set; }
        public static bool SuppressedByGame { get; set; }

        private static bool Suppressed
        {
            get
            {
                return SuppressedByRebind || SuppressedByRaceLoader || SuppressedByGame;
            }
        }
        private static bool Enabled
        {
            get
            {
                return Active && !Suppressed;
            }
        }

        /// <summary>
        /// SelectItem, DeselectCurrentItem and SetVisualizerActive use this without a null check.
        /// </summary>
        private static NavigationVisualizer visualizer;

        /// <summary>
        /// Only the first call has any effect. The object survives scene loads and, if a parent is
        /// given, is placed under it. GameInput loading starts here, and its outcome ends up in
        /// loadError.
        /// </summary>
        public static void Create(Transform parent = null)
        {
            if (!instance)
            {

                GameObject go = new GameObject("NavigationManager");

                DontDestroyOnLoad(go);

                instance = go.AddComponent<NavigationManager>();

                if (parent)
                {
                    go.transform.parent = parent;
                }

                visualizer = NavigationVisualizer.Spawn(instance.transform);

                Active = true;

                GameInput.Load(GameInputLoadComplete);
            }
        }
        /// <summary>
        /// Holds GameInput's error message after a failed load; it stays null on success.
        /// </summary>
        public static string loadError;
        static void GameInputLoadComplete(bool success, string errorMessage)
        {
            if (!success)
            {
                loadError = errorMessage;
            }
        }

        public static void AcceptCurrentItem()
        {
            if (currentItem != null)
            {
                currentItem.NaviAccept();
            }
        }

        /// <summary>
        /// Duplicates are ignored. Example with threshold 30: a current priority of 10 and a new
        /// item at 41 differ by 31, so the new item is selected at once. At 40 the difference is 30
        /// and the selection stays. Nothing is taken over while no item is selected.
        /// </summary>
        public static void RegisterItem(INavigatable item)
        {
            if (!items.Contains(item))
            {
                items.Add(item);

                if (currentItem != null)
                {
                    if (item.GetNaviPriority() - currentItem.GetNaviPriority() > forceSelectionPriorityThreshold)
                    {
                        SelectItem(item);
                    }
                }

                RefreshDebugList();
            }
        }

        /// <summary>
        /// Deselects before removing, so the item receives NaviDeselect and the indicator is
        /// cleared. Items that were never registered still refresh the debug list.
        /// </summary>
        public static void DeregisterItem(INavigatable item)
        {
            if (item == currentItem)
            {
                DeselectCurrentItem();
            }

            if (items.Contains(item))
            {
                items.Remove(item);
            }
            RefreshDebugList();
        }

        /// <summary>
        /// While SelectItem is in progress, only the pending target is replaced. Otherwise, with
        /// onlyIfSelected true, the call does nothing unless an item is already selected, so it
        /// never starts a selection by itself.
        /// </summary>
        public static void ForceNavigateTo(INavigatable item, bool onlyIfSelected = true)
        {
            if (HasNextItem)
            {
                nextItem = item;
            }
            else if (!onlyIfSelected || currentItem != null)
            {
                SelectItem(item);
            }
        }

        /// <summary>
        /// Bypasses the stick and its repeat gate but still arms the delay, so stick input is held
        /// off until release or timeout.
        /// </summary>
        public static void ForceNavigateInDirection(Vector2 inputDir)
        {
            inputDirection = inputDir;
            NavigateInDirection(inputDirection);
        }

        private static void DeselectCurrentItem()
        {
            if (currentItem != null)
            {
                currentItem.NaviDeselect();
            }

            currentItem = null;

            visualizer.Set(currentItem);
        }

        /// <summary>
        /// Ties go to the earliest registered item because the comparison is strict. Non-selectable
        /// items are not excluded.
        /// </summary>
        private static void SelectHighestPriorityItem()
        {
            int highestPriority = int.MinValue;
            INavigatable highestPriorityItem = null;

            foreach (INavigatable item in items)
            {
                int itemPriority = item.GetNaviPriority();
                if (itemPriority > highestPriority)
                {
                    highestPriority = itemPriority;
                    highestPriorityItem = item;
                }
            }

            if (highestPriorityItem != null)
            {
                SelectItem(highestPriorityItem);
            }
        }

        /// <summary>
        /// Works in two passes: it finds the maximum priority, then collects every item that has
        /// it, so all ties come back. An empty registry yields an empty list.
        /// </summary>
        private static List<INavigatable> GetHighestPriorityItems()
        {
            var highestPriorityItems = new List<INavigatable>();

            if (items.Count < 1)
            {
                return highestPriorityItems;
            }

            int highestPriority = int.MinValue;

            foreach (INavigatable item in items)
            {
                int itemPriority = item.GetNaviPriority();
                if (itemPriority > highestPriority)
                {
                    highestPriority = itemPriority;
                }
            }

            foreach (INavigatable item in items)
            {
                if (item.GetNaviPriority() == highestPriority)
                {
                    highestPriorityItems.Add(item);
                }
            }

            return highestPriorityItems;
        }

        /// <summary>
        /// nextItem is set before deselecting, so a NaviDeselect handler that calls ForceNavigateTo
        /// only swaps the pending target, which then becomes the selection. The position is
        /// recorded for AutoSelectItem.
        /// </summary>
        private static void SelectItem(INavigatable item)
        {
            nextItem = item;

            DeselectCurrentItem();

            currentItem = nextItem;
            currentItem.NaviSelect();

            visualizer.Set(currentItem);

            lastItemPosition = currentItem.GetNaviPosition();
            nextItem = null;
        }

        /// <summary>
        /// Scores each selectable candidate ahead of the current item as dot(dir, offset) /
        /// distance² × (1 + priority/100), which is cosine over distance weighted by priority, and
        /// returns the best or null. Without a selection it measures from the origin and considers
        /// only the top-priority items. Example with dir (1,0): an item at (2,0) with priority 0
        /// scores 2/4 = 0.5, one at (1,1) scores 1/2 = 0.5, and priority 50 would lift either to
        /// 0.75.
        /// </summary>
        private static INavigatable FindItemInDirection(Vector3 dir)
        {
            INavigatable item = null;

            dir = dir.normalized;

            Vector2 position = currentItem == null ? Vector2.zero : currentItem.GetNaviPosition();
            float highestScore = float.NegativeInfinity;

            var itemsSource = currentItem == null ? GetHighestPriorityItems() : items;

            for (int i = 0; i < itemsSource.Count; i++)
            {
                var curItem = itemsSource[i];

                // Skips the current item, and any item whose priority is more than 30 below the
                // current one.
                if (currentItem != null &&
                    (curItem == currentItem || curItem == null || currentItem.GetNaviPriority() - curItem.GetNaviPriority() > forceSelectionPriorityThreshold))
                {
                    continue;
                }

                if (!curItem.IsNaviSelectable())
                {
                    continue;
                }

                Vector3 toItem = curItem.GetNaviPosition() - position;

                float dot = Vector3.Dot(dir, toItem);

                // Items behind the direction are dropped. A perpendicular item scores 0 and can
                // still win if nothing else lies ahead.
                if (dot < 0)
                {
                    continue;
                }

                float lengthSqr = toItem.sqrMagnitude;

                if (Mathf.Approximately(lengthSqr, 0f))
                {
                    lengthSqr = float.Epsilon; // avoid division by zero
                }

                float score = (dot / lengthSqr) * (1f + curItem.GetNaviPriority() / 100f);

                if (score > highestScore)
                {
                    highestScore = score;
                    item = curItem;
                }
            }

            return item;
        }

        /// <summary>
        /// Zero input does nothing. Otherwise the repeat delay is armed before the search, so a
        /// direction with no item found still costs one delay period.
        /// </summary>
        private static void NavigateInDirection(Vector3 inputDir)
        {
            if (inputDir == Vector3.zero)
            {
                return;
            }

            inputSuppressed = true;
            inputSeparationTime = inputSeparationDelay;

            INavigatable searchItem = FindItemInDirection(inputDir);

            if (searchItem != null)
            {
                SelectItem(searchItem);
            }
        }

        /// <summary>
        /// Seeds the frame clock and controller state, so the first Update has a sensible delta and
        /// known controller presence.
        /// </summary>
        private void Start()
        {
            lastFrameTime = Time.realtimeSinceStartup;
            RefreshControllersConnected();
        }

        /// <summary>
        /// Previous and current results of the controller count check; together they let
        /// HandleAutoSelection notice a disconnect.
        /// </summary>
        static bool anyControllersWereConnected;
        static bool anyControllersConnected;

        /// <summary>
        /// Order matters here. The repeat countdown runs before the stick is read, so a held stick
        /// whose delay just expired navigates in the same frame. While a controller is connected,
        /// the accept key is required to come from a joystick device.
        /// </summary>
        void Update()
        {
            if (Enabled)
            {
                if (PrefsManager.prefsContainer != null && PrefsManager.prefsContainer.steering == 2) {
                    //  Get Frame Time
                    float frameTime = Time.realtimeSinceStartup - lastFrameTime;
                    lastFrameTime = Time.realtimeSinceStartup;

                    HandleConnectionStates(frameTime);

                    HandleAutoSelection(frameTime);

                    HandleInputSeparation(frameTime);

                    inputDirection = GetInputDirection();

                    NavigateInDirection(inputDirection);

                    InputDeviceCode requiredInputDevices = anyControllersConnected ? InputDeviceCode.Joystick : InputDeviceCode.None;
                    
                    if (GameInput.IsKeyDown(GameKey.Accept, requiredInputDevices))
                    {
                        AcceptCurrentItem();
                    }

                    // detect button / keycode presses (to bind keys)
                    if (logKeys)
                    {
                        DetectPressedKeyOrButton();
                    }
                }
            }
        }

        /// <summary>
        /// Runs RefreshControllersConnected at most about once per real second.
        /// </summary>
        private void HandleConnectionStates(float frameTime)
        {
            controllerCheckTime -= frameTime;
            if (controllerCheckTime <= 0f)
            {
                controllerCheckTime = 1f;
                RefreshControllersConnected();
            }
        }

        private void RefreshControllersConnected()
        {
            anyControllersWereConnected = anyControllersConnected;
            anyControllersConnected = GameInput.ConnectedControllerCount > 0;
        }

        /// <summary>
        /// If a controller is present and nothing is selected, an item is auto-selected. After a
        /// disconnect, the previous-state flag stays true until the next check, so deselection
        /// repeats every frame for up to a second.
        /// </summary>
        private void HandleAutoSelection(float frameTime)
        {
            if (anyControllersConnected)
            {
                if (currentItem == null && items.Count > 0)
                {
                    AutoSelectItem();
                }
            }
            else if (anyControllersWereConnected)
            {
                DeselectCurrentItem();
            }
        }

        /// <summary>
        /// Among the top-priority items, picks the one closest to lastItemPosition, which starts at
        /// the origin. The caller only runs this when items exist, so the list is not empty.
        /// </summary>
        private void AutoSelectItem()
        {
            var highestPriorityItems = GetHighestPriorityItems();

            float closestDistance = float.MaxValue;
            INavigatable closestItem = null;

            for (int i = 0; i < highestPriorityItems.Count; i++)
            {
                var item = highestPriorityItems[i];

                float distance = Vector2.Distance(item.GetNaviPosition(), lastItemPosition);

                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestItem = item;
                }
            }

            SelectItem(closestItem);
        }

        /// <summary>
        /// This drives held-stick repeat. NavigateInDirection sets the delay to 0.5 s; once frame
        /// times add up past it, suppression lifts and the still-held stick navigates again.
        /// Example: at 60 fps about 30 frames pass between repeats.
        /// </summary>
        private void HandleInputSeparation(float frameTime)
        {
            if (inputSuppressed && inputSeparationTime > 0f)
            {
                inputSeparationTime -= frameTime;

                // Full input separation required but has passed
                if (inputSeparationTime <= 0f)
                {
                    inputSuppressed = false;
                }
            }
        }

        /// <summary>
        /// Both axes under 0.1 count as released: the result is zero and suppression lifts at once,
        /// so the next tilt navigates without waiting. A tilt while suppressed reads as zero.
        /// </summary>
        private Vector3 GetInputDirection()
        {
            Vector2 inputDir = new Vector2(GameInput.GetAxis(GameAxis.Horizontal, true), GameInput.GetAxis(GameAxis.Vertical, true));

            // If no input detected, joystick input status = true (input released)
            if (Mathf.Abs(inputDir.x) < 0.1f && Mathf.Abs(inputDir.y) < 0.1f)
            {
                inputDir = Vector2.zero;
                inputSuppressed = false;
            }
            // If joystick input status = false (tilted joystick but required joystick input released after tilting), return zero input.
            else if (inputSuppressed)
            {
                return Vector2.zero;
            }

            return inputDir;
        }

        /// <summary>
        /// Requires Create to have spawned the visualizer.
        /// </summary>
        public static void SetVisualizerActive(bool active)
        {
            visualizer.gameObject.SetActive(active);
        }

        /// <summary>
        /// Scans every KeyCode value on each call. The Contains check keeps a code only once if the
        /// enum yields it more than once.
        /// </summary>
        public void DetectPressedKeyOrButton()
        {
            newKeys.Clear();

            // Fill keys with currently pressed key codes
            foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
                if (Input.GetKey(kcode))
                    if (!newKeys.Contains(kcode))
                        newKeys.Add(kcode);

            // copy keys to list to prepare for next iteration
            keys = new List<KeyCode>(newKeys);
        }

        /// <summary>
        /// Mirrors the registry into the visualizer's inspector array; this is skipped before the
        /// visualizer exists.
        /// </summary>
        private static void RefreshDebugList()
        {
            if (visualizer)
            {
                visualizer.itemNames = items.Select(ifi => ifi.ToString()).ToArray();
            }
        }
        private static string GetTag()
        {
            return "[FlowManager] ";
        }
    }
}
