/*
 * A modal for choosing languages from a map of names to selected flags that includes a special
 * "All" entry. Show keeps the caller's dictionary itself rather than a copy, spawns one pooled
 * LanguageButton per key and routes clicks to HandleLanguageSelected, which edits both the
 * dictionary and the button looks in place. While "All" is on, every other entry is true and its
 * button is shown as forced-selected. Close passes the edited dictionary to the stored callback,
 * then clears the buttons and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public class LanguagePopup : ModalPanel
    {
        [SerializeField] private Transform languagesGroup;

        /// <summary>
        /// Replaced in Show by the caller's own dictionary, so every edit made here is visible to
        /// the caller even before Close.
        /// </summary>
        private Dictionary<string, bool> dictOfSelectedUserLanguages = new Dictionary<string, bool>();

        /// <summary>
        /// Filled in the dictionary's key order. HandleLanguageSelected treats index 1 as the first
        /// language after All, so All is expected at index 0.
        /// </summary>
        private List<LanguageButton> ListOfLanguageButtons = new List<LanguageButton>();

        private Action<Dictionary<string, bool>> ClosePopupCallback = null;
        private const string ALL = "All";

        public LanguagePopup()
        {
        }

        public void Show(Dictionary<string, bool> dictOfSelectedLanguages, Action<Dictionary<string, bool>> OnClosePopUpCallback)
        {
            this.dictOfSelectedUserLanguages =dictOfSelectedLanguages;
            // The dictionary must contain an "All" key, or this indexer throws
            // KeyNotFoundException. When All is set, all other entries are made true before the
            // buttons are built.
            if (this.dictOfSelectedUserLanguages[ALL])
            {
                MarkAllLanguages();
            }

            this.ClosePopupCallback = OnClosePopUpCallback;

            // ElementAt(i) walks the key collection on each pass, so the buttons are created in
            // the dictionary's enumeration order, matching the index use in
            // HandleLanguageSelected.
            for (int i = 0; i < this.dictOfSelectedUserLanguages.Keys.Count; i++)
            {
                string keyName = this.dictOfSelectedUserLanguages.Keys.ElementAt(i);

                LanguageButton.ButtonStateType buttonState = this.GetCurrentStateForButtonLanguage(keyName);

                var poolItem = PoolManager.instance.Spawn(PoolManager.PoolType.LANGUAGE_BUTTON);
                (poolItem.GetComponent<RectTransform>()).localScale = new Vector3(1f, 1f, 1f);
                (poolItem.GetComponent<RectTransform>()).localPosition = Vector3.zero;
                var languageButton = poolItem.GetComponent<LanguageButton>();

                // The button gets its name, its initial state, the shared click handler and
                // languagesGroup. Every button reports back through HandleLanguageSelected.
                languageButton.Setup(keyName, buttonState, HandleLanguageSelected, this.languagesGroup);

                this.ListOfLanguageButtons.Add(languageButton);
            }
        }

        /// <summary>
        /// Examples: with All true, "English" gives FORCED_SELECTED while All itself gives
        /// SELECTED. With All false, each entry gives SELECTED or UNSELECT from its own value.
        /// </summary>
        private LanguageButton.ButtonStateType GetCurrentStateForButtonLanguage(string languageName)
        {
            if (this.dictOfSelectedUserLanguages[languageName] && (languageName != ALL) && this.dictOfSelectedUserLanguages[ALL])
            {
                return LanguageButton.ButtonStateType.FORCED_SELECTED;
            }
            else
            {
                if (this.dictOfSelectedUserLanguages[languageName])
                {
                    return LanguageButton.ButtonStateType.SELECTED;
                }
                else
                {
                    return LanguageButton.ButtonStateType.UNSELECT;
                }
            }
        }

        private void MarkAllLanguages()
        {
            // The keys are copied first because writing through the indexer while enumerating Keys
            // would invalidate the enumerator and throw.
            List<string> ListOfKeysToModify = new List<string>(this.dictOfSelectedUserLanguages.Keys);
            foreach (string key in ListOfKeysToModify)
            {
                this.dictOfSelectedUserLanguages[key] = true;
            }
        }

        /// <summary>
        /// Chooses one branch from the reported state, the clicked name and the current value of
        /// All, and only the first matching branch runs. Every branch keeps the dictionary and the
        /// button looks in step.
        /// </summary>
        private void HandleLanguageSelected(string selectedLanguage, LanguageButton.ButtonStateType currentButtonState)
        {
            // All turned off: only the button at index 1 is left selected, so one language stays
            // chosen. Example: keys All, English, Spanish give English true and All and Spanish
            // false.
            if (currentButtonState == LanguageButton.ButtonStateType.UNSELECT && selectedLanguage == ALL)
            {
                this.dictOfSelectedUserLanguages[ALL] = false;

                // Unselect ALL button
                this.ListOfLanguageButtons.FirstOrDefault(s => s.SongLanguage == ALL).ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);

                // Active first language in dictionary different to ALL
                this.ListOfLanguageButtons[1].ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
                this.dictOfSelectedUserLanguages[this.ListOfLanguageButtons[1].SongLanguage] = true;

                //Change buttons reminder to unselected
                this.ListOfLanguageButtons.Skip(2).ToList().ForEach(language =>
                {
                    language.ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);
                    this.dictOfSelectedUserLanguages[language.SongLanguage] = false;
                });
            }
            else if (currentButtonState == LanguageButton.ButtonStateType.SELECTED && this.dictOfSelectedUserLanguages[ALL])
            {
                this.dictOfSelectedUserLanguages[ALL] = false;

                // Unselect ALL button
                this.ListOfLanguageButtons.FirstOrDefault(s => s.SongLanguage == ALL).ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);

                //Change buttons reminder to unselected
                this.ListOfLanguageButtons.ToList().ForEach(language =>
                {
                    language.ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);
                    this.dictOfSelectedUserLanguages[language.SongLanguage] = false;
                });

                //change clicked button to selected mode
                this.ListOfLanguageButtons.FirstOrDefault(s => s.SongLanguage == selectedLanguage).ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
                this.dictOfSelectedUserLanguages[selectedLanguage] = true;
            }
            else if (currentButtonState == LanguageButton.ButtonStateType.SELECTED && selectedLanguage == ALL) //toggle ALL selected
            {
                // Reached only while All is off, because the branch above takes every SELECTED
                // report while All is on. It sets every entry true and shows the others as forced.
                MarkAllLanguages();

                this.ListOfLanguageButtons.ForEach(
                    language =>
                    {
                        if (language.SongLanguage == ALL)
                        {
                            language.ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
                        }
                        else
                        {
                            language.ChangeButtonState(LanguageButton.ButtonStateType.FORCED_SELECTED);
                        }
                    }
                );
            }
            else if (currentButtonState == LanguageButton.ButtonStateType.UNSELECT && selectedLanguage != ALL)
            {
                // The clicked entry is the only true one, so rather than leave nothing chosen, the
                // whole set switches to All. Example: All off, English the only true entry,
                // English reports UNSELECT, and every entry becomes true.
                if ( this.dictOfSelectedUserLanguages.Count(s => s.Value == true) == 1 && this.dictOfSelectedUserLanguages[selectedLanguage]) //toggle ALL when only one language is selected
                {
                    MarkAllLanguages();

                    this.ListOfLanguageButtons.ForEach(
                        language =>
                        {
                            if (language.SongLanguage == ALL)
                            {
                                language.ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
                            }
                            else
                            {
                                language.ChangeButtonState(LanguageButton.ButtonStateType.FORCED_SELECTED);
                            }
                        }
                    );
                }
                else if (this.dictOfSelectedUserLanguages.Any(s => s.Value == true && s.Key != selectedLanguage))
                {
                    // Another entry is still true, so the clicked one can simply be cleared.
                    this.dictOfSelectedUserLanguages[selectedLanguage] = false;
                    this.ListOfLanguageButtons.FirstOrDefault(f => f.SongLanguage == selectedLanguage).ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);
                }
                else
                {
                    // Here the clicked entry was false and no entry is true, so it is set true and
                    // shown selected instead of being cleared.
                    this.dictOfSelectedUserLanguages[selectedLanguage] = true;
                    this.ListOfLanguageButtons.FirstOrDefault(f => f.SongLanguage == selectedLanguage).ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
                }

            }
            else if (currentButtonState == LanguageButton.ButtonStateType.SELECTED && selectedLanguage != ALL)
            {
                // All is off here, so a selected language is simply recorded as true.
                this.dictOfSelectedUserLanguages[selectedLanguage] = true;
                this.ListOfLanguageButtons.FirstOrDefault(f => f.SongLanguage == selectedLanguage).ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
            }
        }

        public override void Close()
        {
            if (this.ClosePopupCallback != null)
            {
                // The callback receives the same dictionary object that Show was given, still
                // before the buttons are cleared.
                this.ClosePopupCallback(this.dictOfSelectedUserLanguages);
            }
            this.ClearLanguageButtons();
            base.Close();
        }

        private void ClearLanguageButtons()
        {
            // ClearButton runs on each button before the list is emptied, so the next Show starts
            // from an empty list and index 1 again means the first language.
            this.ListOfLanguageButtons.ForEach(btn => btn.ClearButton());
            this.ListOfLanguageButtons.Clear();
        }
    }
}
