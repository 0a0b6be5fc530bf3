/*
 * A shared, reference-counted overlay that covers the screen with a label and an optional cancel
 * button. Each Show raises a counter and each Hide lowers it, so nested callers can stack the
 * overlay and it disappears only after the last matching Hide. Listeners on onChangedBlocker hear
 * true on every Show, and false only when the count returns to zero.
 */
using System;
using JetBrains.Annotations;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class Blocker : MonoBehaviourSingleton<Blocker>
{
    [NonSerialized]
    private string mostRecentLabel = string.Empty;

    [SerializeField]
    private Text label;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private Button cancelButton;

    public Action<bool> onChangedBlocker;

    public Action onPressedCancelButtonCallback;

    /// <summary>
    /// Number of outstanding Show calls; Hide never takes it below zero.
    /// </summary>
    private int count;

    [UsedImplicitly]
    protected override void Awake()
    {
        base.Awake();
        // The count is still zero here, so it stays zero and the content and cancel button start
        // hidden.
        Hide();
        cancelButton.onClick.AddListener(HandleCancelButton);
    }

    public void Hide()
    {
        // Extra Hide calls are absorbed: Show, Hide, Hide leaves the count at 0, not -1.
        if (0 < this.count) this.count--;
        if (this.count == 0)
        {
            this.content.SetActive(false);
            this.cancelButton.gameObject.SetActive(false);
            if (this.onChangedBlocker != null) this.onChangedBlocker(false);
        }
    }

    public bool IsActive()
    {
        return this.content.activeSelf;
    }

    public void Show(string text = null, Action cancelButtonCallback = null)
    {
        // A null label reuses the last one, so a nested Show without text keeps the message
        // already on screen.
        if (text == null)
        {
            text = this.mostRecentLabel;
        }

        this.mostRecentLabel = text;
        this.count++;
        this.label.text = text;
        this.content.SetActive(true);
        // Each Show replaces the cancel callback; passing none hides the button even if an earlier
        // Show enabled it.
        EnableCancelButton(cancelButtonCallback);

        if (this.onChangedBlocker != null) this.onChangedBlocker(true);
    }

    public void EnableCancelButton(Action cancelButtonCallback = null)
    {
        onPressedCancelButtonCallback = cancelButtonCallback;
        cancelButton.gameObject.SetActive(cancelButtonCallback != null);
    }

    private void HandleCancelButton()
    {
        if (onPressedCancelButtonCallback != null) onPressedCancelButtonCallback();
    }

    public void SetSyncBlocker(bool p_flag)
    {
        // Goes through the same counter, so each true must be matched by one false.
        if (p_flag == true)
            Show("Syncing");
        else
            Hide();
    }
}
