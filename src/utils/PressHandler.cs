/*
 * Raises OnPress as soon as a pointer goes down on this UI element, before any release, so
 * listeners set in the inspector fire on press.
 */
using UnityEngine;
using UnityEngine.UI;

namespace meldenex.utils
{
	public class PressHandler : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
    {
		[System.Serializable]
		public class ButtonPressEvent : UnityEngine.Events.UnityEvent { }

		public ButtonPressEvent OnPress = new ButtonPressEvent();

		public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
			OnPress.Invoke();
		}
	}
}
