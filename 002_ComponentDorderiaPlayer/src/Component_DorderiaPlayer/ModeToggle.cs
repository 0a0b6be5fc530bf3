/*
 * Keeps a row of toggle buttons so only the one at the current index shows as on, and tells
 * subscribers which index was pressed.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
    public class ModeToggle : MonoBehaviour
    {
        [SerializeField] private ToggleButton[] buttons;

        /// <summary>
        /// -1 matches no button position, so no button is on.
        /// </summary>
        private int index = -1;
        public event Action<int> Pressed;

        public int Index
        {
            get => index;
            set
            {
                index = value;
                RefreshButtons();
            }
        }

        [UsedImplicitly]
        public void ButtonPressed(int value)
        {
            // Set before raising Pressed, so handlers reading Index see the new value.
            Index = value;
            Pressed?.Invoke(value);
        }

        private void RefreshButtons()
        {
            for (int n = 0; n < this.buttons.Length; n++)
            {
                buttons[n].SetToggle(index == n);
            }
        }
    }
}
