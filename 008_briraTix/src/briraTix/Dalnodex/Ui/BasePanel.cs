/*
 * Base for UI panels. Setting IsActive activates or deactivates the GameObject and cascades to
 * nested BasePanel components: inactive ones are opened on activation and active ones closed on
 * deactivation. Setup starts a panel hidden. Helpers post events, instantiate widgets under a
 * parent and set the alpha of every image and text.
 */
using System.Linq;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class BasePanel : MonoBehaviour
    {
        public PanelType Type;
        public PanelExibitionType exibitionType;
        private bool isActive;
        public bool IsActive
        {
            get { return isActive; }
            // Every assignment runs ActivateGameObject, even when the value does not change.
            private set
            {
                ActivateGameObject(value);
                isActive = value;
            }
        }

        public virtual void Awake()
        {
        }
        public virtual void Open()
        {
            IsActive = true;
        }
        public virtual void Close()
        {
            IsActive = false;
        }
        public virtual void Setup()
        {
            IsActive = false;
        }
        private void ActivateGameObject(bool active)
        {
            gameObject.SetActive(active);
            // The search includes inactive children and returns this object's own component first,
            // which the loop skips by starting at 1.
            BasePanel[] basePanel = gameObject.GetComponentsInChildren<BasePanel>(true);
            for (int i = 1; i < basePanel.Length; i++)
            {
                if (active)
                {
                    // Children go through their own Open and Close, so overrides such as
                    // animations run; the activeSelf checks skip children already in the target
                    // state.
                    if (!basePanel[i].gameObject.activeSelf)
                    {
                        basePanel[i].Open();
                    }
                }
                else
                {
                    if (basePanel[i].gameObject.activeSelf)
                    {
                        basePanel[i].Close();
                    }
                }
            }
        }
        protected void PostEvent<TEvent>(TEvent message) where TEvent : class
        {
            EventBus.Instance.PostEvent<TEvent>(message);
        }

        public T AddWidget<T>(T prefab, Transform parent) where T : MonoBehaviour
        {
            var instance = UnityEngine.Object.Instantiate(prefab.gameObject);
            // SetParent with one argument keeps the world position.
            instance.transform.SetParent(parent);
            return instance.GetComponent<T>();
        }

        public void SetAlpha(float alpha)
        {
            // Alpha is set on every Image and Text, inactive ones included, with RGB kept.
            GetComponentsInChildren<Image>(true).ToList().ForEach(img =>
            {
                var color = img.color;
                img.color = new Color(color.r, color.g, color.b, alpha);
            });
            GetComponentsInChildren<Text>(true).ToList().ForEach(txt =>
            {
                var color = txt.color;
                txt.color = new Color(color.r, color.g, color.b, alpha);
            });
        }
    }
}
