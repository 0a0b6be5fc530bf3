/*
 * Extends InputField with multi-click selection and Escape handling. A double click selects the
 * word at the caret, or the whole text in a password field, and a triple click selects everything.
 * Escape presses are consumed while the field is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomInputField : InputField
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (text.Length > 0)
        {
            if (eventData.clickCount == 2)
            {

                if (inputType == InputField.InputType.Password)
                {
                    SelectAll();
                    UpdateLabel();
                }
                else
                {
                    this.SelectWordAtPosition(this.caretPosition);
                    UpdateLabel();
                }
            }
            else if (eventData.clickCount >= 3)
            {
                SelectAll();
                UpdateLabel();
            }

        }
    }

    private void SelectWordAtPosition(int caretpos)
    {
        int wordStartPos;
        int wordEndPos;
        // Clamps the position to the last character so that a caret at the end still lands inside
        // the text.
        int charPos = Mathf.Min(caretpos, text.Length - 1);

        // The trailing space guarantees that IndexOf finds a word end. For "ab cd" with the caret
        // at 4, the word ends at 5 and starts at 3, which selects "cd".
        string textWithSpaceAtEnd = text.Insert(this.text.Length, " ");

        wordEndPos = textWithSpaceAtEnd.Substring(charPos).IndexOf(' ') + charPos;
        wordStartPos = textWithSpaceAtEnd.Substring(0, charPos).LastIndexOf(' ') + 1;

        selectionAnchorPosition = wordStartPos;
        selectionFocusPosition = wordEndPos;
    }

    //ButtonBack should disable the use of it
    public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (!Input.GetKeyDown(KeyCode.Escape)) 
        {
            base.OnUpdateSelected(eventData);
            return;
        }

        eventData.Use();
    }
}
