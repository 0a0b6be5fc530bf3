/*
 * Base for objects filled from and written to JSON with Unity's JsonUtility, which overwrites this
 * instance's serialized fields in place. Subclasses override Clear to reset their fields,
 * AfterLoad to react after a load and BeforeSave to prepare fields before writing.
 */
using System;
using UnityEngine;

namespace Ongaku.Data
{
    public class JsonData
    {
        #region Public Methods

        public virtual void Clear()
        {
        }

        public void FromJson(string json)
        {
            this.Clear();

            // Null or empty text leaves the cleared state and skips AfterLoad.
            if(string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                JsonUtility.FromJsonOverwrite(json,
                                              this);
            }
            catch(Exception e)
            {
                // After a parse failure Clear runs again before the error is logged, and AfterLoad
                // still runs.
                this.Clear();
                Debug.LogError("Error loading json file: " + e.Message);
            }

            this.AfterLoad();
        }

        public string ToJson()
        {
            this.BeforeSave();
            string result = JsonUtility.ToJson(this,
                                               true);

            return result;
        }

        #endregion


        #region Protected Methods

        protected virtual void AfterLoad()
        {
        }

        protected virtual void BeforeSave()
        {
        }

        #endregion
    }
}
