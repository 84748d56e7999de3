using UnityEngine;

namespace MIVEFEN.ExtendedInput.Navigation
{
    /// <summary>
    /// An item the NavigationManager can move the selection to with a pad or the keyboard.
    /// </summary>
    public interface INavigatable
    {
        void NaviSelect();

        void NaviDeselect();

        void NaviAccept();

        bool IsNaviSelectable();

        Vector2 GetNaviPosition();

        int GetNaviPriority();
    }
}
