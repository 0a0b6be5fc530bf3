/*
 * Makes a list of ToggleGroupButtons act as a single-choice group. InitializeGroupManager routes
 * each button's click to HandleButtonClicked and lights only startingButton; each later click
 * relights the group and forwards the name through OnPressedButton. currentButtonName is set only
 * by Clear and by clicks, so after InitializeGroupManager alone it is null and the first click
 * always goes through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalnodex.Stage.UI
{
    public class ToggleGroupManager : CustomDisplay
    {
        public Action<string> OnPressedButton;
        
        #region Form

        [Header("Settings")]
        [SerializeField] private ToggleGroupButton startingButton;
        
        [Header("Bindings")]        
        [SerializeField] private List<ToggleGroupButton> listToogleGroupButtons;
        
        #endregion
        
        private string currentButtonName;

        public void InitializeGroupManager()
        {
            foreach (var toogleGroupButton in listToogleGroupButtons)
            {
                toogleGroupButton.OnToggleButtonClicked = HandleButtonClicked;
                toogleGroupButton.Initialize();
                toogleGroupButton.ActivateDeactivate( toogleGroupButton == startingButton);
            }  
            
        }

        public void Clear()
        {
            this.InitializeGroupManager();
            currentButtonName = startingButton.ButtonName;
        }

        private void HandleButtonClicked(string clickedButtonName)
        {
            // A click on the name that is already current changes nothing and raises no
            // OnPressedButton.
            if (this.currentButtonName != clickedButtonName)
            {
                foreach (var toogleGroupButton in listToogleGroupButtons)
                {
                    // Buttons are matched by ButtonName, so two buttons with the same name would
                    // both light up.
                    toogleGroupButton.ActivateDeactivate(toogleGroupButton.ButtonName == clickedButtonName);
                    this.currentButtonName = clickedButtonName;
                }
                if(this.OnPressedButton != null)
                    this.OnPressedButton(clickedButtonName);
            }
           
        }
    }
}
