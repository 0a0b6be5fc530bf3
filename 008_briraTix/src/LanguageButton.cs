/*
 * Toggle button for one song language, reused through the pool. Setup fills in the label, parents
 * the button, draws its state and adds a click handler that flips between SELECTED and UNSELECT
 * and reports the result through the callback. ChangeButtonState sets a state from outside without
 * calling that callback. ClearButton has to run before the object goes back to the pool, because
 * it removes the listener that a later Setup would otherwise stack on top of.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using briraTix.Dalnodex.Ui;

public class LanguageButton : MonoBehaviour
{
    public enum ButtonStateType
    {
        SELECTED,
        UNSELECT,
        FORCED_SELECTED
    }
    [SerializeField]
    private Image LanguageSelected;
    [SerializeField]
    private Text LanguageNameText;

    public ButtonStateType ButtonState;
    public string SongLanguage;

    public void Setup(
                string languageName, 
                ButtonStateType buttonState, 
                Action<string, ButtonStateType> onSelected,
                Transform parent)
    {
        ButtonState = buttonState;
        SongLanguage = languageName;
        LanguageNameText.text = SongLanguage;
        this.transform.SetParent(parent, false);

        UpdateGraphicsForState();

        this.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Any state other than SELECTED becomes SELECTED, so a FORCED_SELECTED button also
            // turns into a plain SELECTED one on its first click.
            if (ButtonState == ButtonStateType.SELECTED)
                ButtonState = ButtonStateType.UNSELECT;
            else
                ButtonState = ButtonStateType.SELECTED;

            // Only the active flag changes here, so the image keeps whatever alpha
            // UpdateGraphicsForState last set.
            LanguageSelected.gameObject.SetActive(ButtonState == ButtonStateType.SELECTED);

            if (onSelected != null)
                onSelected(SongLanguage, ButtonState);
        });
    }

    void RemoveListener()
    {
        this.GetComponent<Button>().onClick.RemoveAllListeners();
    }

    public void ChangeButtonState(ButtonStateType newState)
    {
        this.ButtonState = newState;
        UpdateGraphicsForState();
    }

    private void UpdateGraphicsForState()
    {
        var color = LanguageSelected.color;

        if (ButtonState == ButtonStateType.SELECTED)
        {
            color.a = 1.0f;
        }
        else if (ButtonState == ButtonStateType.FORCED_SELECTED)
        {
            // 60/255 is about 0.235, which shows a forced selection as a faint mark. UNSELECT
            // keeps the old alpha but hides the image.
            color.a = 60.0f / 255.0f;
        }

        LanguageSelected.color = color;
        LanguageSelected.gameObject.SetActive(ButtonState == ButtonStateType.SELECTED || ButtonState == ButtonStateType.FORCED_SELECTED);
    }

    public void ClearButton()
    {
        RemoveListener();
        PoolManager.instance.Recycle(PoolManager.PoolType.LANGUAGE_BUTTON, this.gameObject);
    }
}
