/*
 * Steps through the stored user profiles, one per DisplayNext call, writing each one's text into
 * DisplayText and wrapping back to the first. Enabling the component restarts at the first
 * profile.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.DataAccess
{
    public class MenuDebugDisplay : MonoBehaviour
    {
        private int index;
        public Text DisplayText;

        private List<UserProfile> UsersOnDevice = new List<UserProfile>();

        private void OnEnable()
        {
            index = 0;
        }

        public void DisplayNext()
        {
            Debug.Log("DisplayNext " + index);
            DisplayText.text = UsersOnDevice[index].ToString();
            index = (index + 1) % UsersOnDevice.Count;
        }
    }
}
