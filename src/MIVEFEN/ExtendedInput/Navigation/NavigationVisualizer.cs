/*
 * Shows which item the navigation manager has selected by moving an indicator transform onto it.
 * It can also print the item's priority and mirror input state into inspector fields for
 * debugging. NavigationManager spawns it from a Resources prefab and pushes each selection change
 * through Set. Update then keeps the indicator on the item while the game is paused or no
 * GameController exists.
 */
using UnityEngine;

namespace MIVEFEN.ExtendedInput.Navigation
{
    public class NavigationVisualizer : MonoBehaviour
    {
        public Transform indicator;

        private INavigatable currentItem;

        [Header("Debug")]
        public bool debugEnabled;
        public TextMesh priorityDisplay;

		[TextArea]
		[Space(20)]
		public string currentItemString;
		public string[] itemNames;
		public string[] joystickNames;
		public float axisVertical;
		public float axisHorizontal;
		[TextArea(3, 15)]
		public string debugBindString;
		public bool suppressedByRebind;

        /// <summary>
        /// The prefab must sit in a Resources folder and carry this component.
        /// </summary>
        public static NavigationVisualizer Spawn(Transform parent)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("NavigationVisualizer"));
            go.transform.parent = parent;
            return go.GetComponent< NavigationVisualizer >();
        }

        private void Start()
        {
            Set(null);
        }

		public void SetPos( Vector2 pos )
		{
			if( indicator )
			{
				indicator.transform.position = pos;
			}
		}

        /// <summary>
        /// A null item sends the indicator to (0, -1000) and shows priority 0. currentItemString
        /// only changes when an indicator is assigned.
        /// </summary>
        public void Set(INavigatable item)
        {
            currentItem = item;
            if (indicator)
            {
                Vector2 position = item != null ? item.GetNaviPosition() : new Vector2(0f, -1000f);
                string itemString = item != null ? item.ToString() : "null";

                indicator.transform.position = position;
				currentItemString = itemString;
            }

            if (priorityDisplay)
            {
                int priority = item != null ? item.GetNaviPriority() : 0;

                priorityDisplay.text = priority.ToString();
            }
        }

        private void Update()
		{
			//  don't work during gameplay
			if( GameController.instance != null && !GameController.instance.isPaused )
				return;

			if (currentItem != null)
			{
				SetPos( currentItem.GetNaviPosition() );
			}

			// These fields are refreshed every frame only so they can be inspected.
			if (debugEnabled)
			{
				joystickNames = Input.GetJoystickNames();

				axisVertical = GameInput.GetAxis(GameAxis.Vertical, true);
				axisHorizontal = GameInput.GetAxis(GameAxis.Horizontal, true);

				debugBindString = GameInput.GetDebugString();

				suppressedByRebind = NavigationManager.SuppressedByRebind;
			}
        }
    }
}
