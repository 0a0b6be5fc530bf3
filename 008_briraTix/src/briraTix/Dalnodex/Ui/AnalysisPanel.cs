/*
 * Displays a song performance result in a pop-up panel. The static Show looks up the panel through
 * GuiManager, fills it with the message, one row per additional-data entry and one chart entry per
 * bar, then activates it. Closing first plays the close animation; when OnAnimationClosed runs, it
 * destroys the generated rows and deactivates the panel. The isHiding flag links these steps, so
 * repeated close requests play the animation once and the open-animation callback does not
 * re-enable the layout during a close. The confirm callback receives whether the recording should
 * be saved.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class AnalysisPanel : BasePanel, EscapePossibleInterface
    {
        /// <summary>
        /// Widgets created by the last fill, kept so ClearData can destroy them.
        /// </summary>
        private readonly List<AditionalDataDisplay> aditionalDataEntries = new List<AditionalDataDisplay>();
        private readonly List<BarPerformanceDisplay> barPerformancesEntries = new List<BarPerformanceDisplay>();

        [SerializeField]
        private Text messageText;
        [SerializeField]
        private RectTransform popUp;
        [SerializeField]
        private RectTransform informationArea;
        [SerializeField]
        private RectTransform additionalDataParent;
        [SerializeField]
        private RectTransform chartParent;
        [SerializeField]
        private GameObject additionalDataPrefab;
        [SerializeField]
        private GameObject chartEntryPrefab;
        [SerializeField]
        private VerticalLayoutGroup popupLayoutGroup;
        private Action<bool> confirmCallback;
        private SongPerformanceData performanceData;
        /// <summary>
        /// True from ClosePopup until OnAnimationClosed finishes the teardown.
        /// </summary>
        private bool isHiding;
        public static void Show(SongPerformanceData performanceData, Action<bool> confirmCallback)
        {
            // If GuiManager has no SongAnalysis panel, nothing is shown and the callback is never
            // stored or called.
            var panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<AnalysisPanel>(PanelType.SongAnalysis);
            if (panel != null)
            {
                panel.SetPerformanceData(performanceData);
                panel.confirmCallback = confirmCallback;
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.SongAnalysis);
            }
        }

        public void SetPerformanceData(SongPerformanceData performanceData)
        {
            this.performanceData = performanceData;
            messageText.text = performanceData.message;
            // Rows are appended; earlier ones are removed only by ClearData after a close
            // animation.
            FillAdditionalData(performanceData.additionalData);
            FillPerformanceChart(performanceData.barsData);
            // The layout group is switched on to size the children and rebuilt, then switched off
            // and rebuilt again. The computed sizes remain, but the group no longer controls them;
            // OnAnimationOpened later hands control back.
            EnablePopUpLayout(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(informationArea);
            LayoutRebuilder.ForceRebuildLayoutImmediate(popUp);
            Canvas.ForceUpdateCanvases();
            EnablePopUpLayout(false);
            LayoutRebuilder.ForceRebuildLayoutImmediate(informationArea);
            LayoutRebuilder.ForceRebuildLayoutImmediate(popUp);
            Canvas.ForceUpdateCanvases();
        }
        /// <summary>
        /// Toggles whether the pop-up's VerticalLayoutGroup controls and expands child sizes, then
        /// rebuilds at once.
        /// </summary>
        private void EnablePopUpLayout(bool enable)
        {
            popupLayoutGroup.childForceExpandWidth = enable;
            popupLayoutGroup.childForceExpandHeight = enable;
            popupLayoutGroup.childControlWidth = enable;
            popupLayoutGroup.childControlHeight = enable;
            LayoutRebuilder.ForceRebuildLayoutImmediate(popUp);
        }
        private void FillAdditionalData(Dictionary<string, string> additionalData)
        {
            // The additional-data section is hidden when the dictionary is empty.
            additionalDataParent.gameObject.SetActive(additionalData.Count > 0);
            foreach (var entry in additionalData)
            {
                var display = Instantiate(additionalDataPrefab, additionalDataParent).GetComponent<AditionalDataDisplay>();
                display.Setup(entry.Key, entry.Value);
                aditionalDataEntries.Add(display);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(additionalDataParent);
        }

        private void FillPerformanceChart(BarPerformance[] bars)
        {
            for (int i = 0; i < bars.Length; i++)
            {
                var display = Instantiate(chartEntryPrefab, chartParent).GetComponent<BarPerformanceDisplay>();
                // Each new entry goes last, so on-screen order matches array order; Setup gets the
                // zero-based index.
                display.transform.SetAsLastSibling();
                display.Setup(i, bars[i]);
                barPerformancesEntries.Add(display);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(chartParent);
        }

        public void ClosePerformance(bool saveRecording)
        {
            // The callback fires immediately, before the close animation finishes and before the
            // rows are cleared.
            ClosePopup();
            if (confirmCallback != null)
                confirmCallback(saveRecording);
        }
        public void Escape()
        {
            // Escape counts as closing without saving.
            ClosePerformance(false);
        }
        public override void Open()
        {
            base.Open();
            AudioManager.PlaySFX(Sounds.WindowOpen);
            GetComponent<Animator>().Play("Open");
        }

        private void ClearData()
        {
            for (int i = 0; i < aditionalDataEntries.Count; i++)
            {
                Destroy(aditionalDataEntries[i].gameObject);
            }
            aditionalDataEntries.Clear();

            for (int i = 0; i < barPerformancesEntries.Count; i++)
            {
                Destroy(barPerformancesEntries[i].gameObject);
            }
            barPerformancesEntries.Clear();
        }

        private void ClosePopup()
        {
            // A second close during the animation neither replays the sound nor restarts the
            // cross-fade.
            if (!isHiding) 
            {
                EnablePopUpLayout(false);
                isHiding = true;
                AudioManager.PlaySFX(Sounds.WindowClose);
                GetComponent<Animator>().CrossFade("Close", 0.1f);
            }
        }
        public void OnAnimationOpened()
        {
            // Skips re-enabling the layout if a close started before the open animation finished.
            if (!isHiding)
            {
                EnablePopUpLayout(true);
            }
        }
        public void OnAnimationClosed()
        {
            // Tears down only after a close has started; clearing isHiding last lets the panel be
            // shown again.
            if (isHiding)
            {
                ClearData();
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.SongAnalysis);
                isHiding = false;
            }
        }
    }
}
