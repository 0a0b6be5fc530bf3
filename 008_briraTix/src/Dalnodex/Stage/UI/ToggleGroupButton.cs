/*
 * A clickable UI element that reports its configured name through OnToggleButtonClicked and swaps
 * its sprite and text color between an active and an inactive look when asked. It keeps no
 * selection state of its own, so whatever owns it decides which button looks active and calls
 * ActivateDeactivate.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Dalnodex.Stage.UI
{
   public class ToggleGroupButton : MonoBehaviour
   {
       public Action<string> OnToggleButtonClicked;
       
       #region FORM
       
       [Header("Settings")]       
       [SerializeField] private string buttonName;
       [SerializeField] private Color activatedTextColor;
       [SerializeField] private Color deactivatedTextColor;
       [SerializeField] private Sprite activatedImage;
       [SerializeField] private Sprite deactivatedImage;
       
       [Header("Bindings")]
       [SerializeField] private Image Image;
       [SerializeField] private Text Text;
       
       #endregion

       public string ButtonName
       {
           get { return buttonName; }
       }

       public void Initialize()
       {
       }

       [UsedImplicitly]
       public void OnClick()
       {
           // While no handler is assigned, a click does nothing, so clicks that come before an
           // owner wires the button are lost.
           if (this.OnToggleButtonClicked != null)
               this.OnToggleButtonClicked(buttonName);
       }

       public void ActivateDeactivate(bool enable)
       {
          Image.sprite = enable ? activatedImage : deactivatedImage;
          Text.color = enable ? activatedTextColor : deactivatedTextColor;
       }       
   }
}
