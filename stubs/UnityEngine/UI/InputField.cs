// Stand-in for Unity's UnityEngine.UI.InputField: text (a change raises onValueChanged), focus through selection, caret and selection positions.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler
	{
		public enum InputType
		{
			Standard,
			AutoCorrect,
			Password
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] string m_Text = "";
		[SerializeField] InputType m_InputType = InputType.Standard;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[NonSerialized] int m_AnchorPosition;
		[NonSerialized] int m_FocusPosition;

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_Text == value)
				{
					return;
				}
				m_Text = value;
				m_AnchorPosition = Math.Min(m_AnchorPosition, m_Text.Length);
				m_FocusPosition = Math.Min(m_FocusPosition, m_Text.Length);
				m_OnValueChanged.Invoke(m_Text);
				UpdateLabel();
			}
		}

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public InputType inputType { get { return m_InputType; } set { m_InputType = value; } }

		public bool isFocused { get; private set; }

		public int caretPosition { get { return m_FocusPosition; } }

		public int selectionAnchorPosition { get { return m_AnchorPosition; } set { m_AnchorPosition = Mathf.Clamp(value, 0, m_Text.Length); } }

		public int selectionFocusPosition { get { return m_FocusPosition; } set { m_FocusPosition = Mathf.Clamp(value, 0, m_Text.Length); } }

		/// <summary>
		/// Focus is set at once here; Unity's ActivateInputField only requests activation on the
		/// next update.
		/// </summary>
		public void ActivateInputField()
		{
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
			isFocused = true;
		}

		public void DeactivateInputField()
		{
			isFocused = false;
		}

		protected void SelectAll()
		{
			m_AnchorPosition = m_Text.Length;
			m_FocusPosition = 0;
		}

		/// <summary>
		/// Empty here; Unity's UpdateLabel copies the text, masked for passwords, into the text
		/// component.
		/// </summary>
		protected void UpdateLabel()
		{
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				ActivateInputField();
			}
		}

		public virtual void OnUpdateSelected(BaseEventData eventData)
		{
			if (isFocused)
			{
				eventData.Use();
			}
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			ActivateInputField();
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
		}
	}
}
