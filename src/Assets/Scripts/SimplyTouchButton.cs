/*
 * Holds a custom input slot at 1 while the UI element is pressed and at 0 otherwise, including on
 * disable or destroy, so a press cannot stay stuck. With supportMouseLook set, it also turns
 * Input_Screen.bAllowHackedScreenInput on for the length of the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimplyTouchButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public CustomInputCode keyInputCode;

	public bool supportMouseLook;

	private void OnDisable()
	{
		System_InputAction.UpdateCustomInput(keyInputCode, 0f);
		if (supportMouseLook)
		{
			Input_Screen.bAllowHackedScreenInput = false;
		}
	}

	private void OnDestroy()
	{
		System_InputAction.UpdateCustomInput(keyInputCode, 0f);
		if (supportMouseLook)
		{
			Input_Screen.bAllowHackedScreenInput = false;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		System_InputAction.UpdateCustomInput(keyInputCode, 1f);
		if (supportMouseLook)
		{
			Input_Screen.bAllowHackedScreenInput = true;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		System_InputAction.UpdateCustomInput(keyInputCode, 0f);
		if (supportMouseLook)
		{
			Input_Screen.bAllowHackedScreenInput = false;
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
	}

	public void OnPointerExit(PointerEventData eventData)
	{
	}
}
