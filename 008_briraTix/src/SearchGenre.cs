/*
 * Pairs a search input field with a clear button: the button empties the field, SetText shows the
 * button only when there is text, and OnInputChanged passes the current text to onChangedInput.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SearchGenre : MonoBehaviour {

    [SerializeField] private InputField searchInputField;
    [SerializeField] Button cancelSearchButton;

    public Action<string> onChangedInput;

    // Use this for initialization
    void Start () 
	{
		cancelSearchButton.onClick.AddListener(CleanSearchInputField);

		cancelSearchButton.gameObject.SetActive(false);
    }

	void CleanSearchInputField()
	{
		searchInputField.text = string.Empty;
	}

    public void SetText(string currentText)
    {
        searchInputField.text = currentText;
        // Hidden for null or empty text, so it appears only when there is something to clear.
        cancelSearchButton.gameObject.SetActive(!string.IsNullOrEmpty(currentText));
    }
    public void OnInputChanged()
    {
        if (onChangedInput != null)
        {
            onChangedInput(searchInputField.text);
        }
    }
}
