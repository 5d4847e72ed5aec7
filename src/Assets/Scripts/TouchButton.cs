/*
 * While a pointer holds the button, writes a value into its custom input slot every frame: either
 * 1, or the pressure of the touch whose fingerId matches the pointer. Release, disable and destroy
 * write 0. Re-enabling keeps the held state only if that finger is still touching.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public CustomInputCode keyInputCode;

	private bool isDown;

	private PointerEventData downEventData;

	private void UpdateDown()
	{
		float pressure = 1f;
		// && binds tighter than ||, so pressure is read on iPhone with pressure support, or on
		// Android.
		if (Input.touchPressureSupported && Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			// Touch is a struct, so when no touch matches, Array.Find returns a default Touch and
			// the pressure is 0.
			pressure = System.Array.Find(Input.touches, touch => touch.fingerId == downEventData.pointerId).pressure;
		}
		System_InputAction.UpdateCustomInput(keyInputCode, pressure);
	}

	private void Update()
	{
		if (isDown)
		{
			UpdateDown();
		}
	}

	private void OnEnable()
	{
		// The && short-circuit skips the lookup when the button is not held, which is when
		// downEventData can be null.
		isDown = isDown && System.Array.Exists(Input.touches, touch => touch.fingerId == downEventData.pointerId && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled);
	}

	private void OnDisable()
	{
		System_InputAction.UpdateCustomInput(keyInputCode, 0f);
	}

	private void OnDestroy()
	{
		System_InputAction.UpdateCustomInput(keyInputCode, 0f);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		isDown = true;
		downEventData = eventData;
		UpdateDown();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isDown = false;
		downEventData = null;
		System_InputAction.UpdateCustomInput(keyInputCode, 0f);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
	}

	public void OnPointerExit(PointerEventData eventData)
	{
	}
}
