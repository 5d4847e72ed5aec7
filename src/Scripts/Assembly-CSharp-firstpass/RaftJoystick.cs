/*
 * Turns pointer presses and drags on a background image into a two-axis joystick value.
 * OnPointerDown and OnDrag map the pointer into the image's local space, scale it by a radius,
 * clamp it to the unit circle, push X and Y to System_InputAction under the configured codes, and
 * move the knob to match. OnPointerUp, OnDisable and OnDestroy all go through ResetJoystick, which
 * zeroes both axes and recenters the knob.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RaftJoystick : MonoBehaviour
{
	public virtual void OnBeginDrag(PointerEventData ped)
	{
	}

	public void OnDrag(BaseEventData basePed)
	{
		PointerEventData pointerEventData = basePed as PointerEventData;
		Vector2 localPoint = Vector2.zero;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this.imgBg.rectTransform, pointerEventData.position, pointerEventData.pressEventCamera, out localPoint))
		{
			// The radius is 90% of half the background width. A 200-unit-wide background gives 90,
			// so a touch at local x = 45 yields an axis value of 0.5.
			float radius = this.imgBg.rectTransform.sizeDelta.x / 2f * 0.9f;
			this.joystickVec.x = localPoint.x / radius;
			this.joystickVec.y = 0f;
			this.joystickVec.z = localPoint.y / radius;
			// Clamps to the unit circle. A drag at (90, 90) with radius 90 gives (1, 1), magnitude
			// about 1.41, which normalizes to about (0.71, 0.71).
			this.joystickVec = ((this.joystickVec.magnitude <= 1f) ? this.joystickVec : this.joystickVec.normalized);
			System_InputAction.UpdateCustomInput(this.AxisXCode, this.joystickVec.x);
			System_InputAction.UpdateCustomInput(this.AxisYCode, this.joystickVec.z);
			// The knob is placed from the clamped vector, so it stays on the rim when the finger
			// goes past the edge.
			this.joystickImg.rectTransform.anchoredPosition = new Vector3(this.joystickVec.x * radius, this.joystickVec.z * radius);
		}
	}

	private void OnDisable()
	{
		this.ResetJoystick();
	}

	private void OnDestroy()
	{
		this.ResetJoystick();
	}

	public void ResetJoystick()
	{
		System_InputAction.UpdateCustomInput(this.AxisXCode, 0f);
		System_InputAction.UpdateCustomInput(this.AxisYCode, 0f);
		this.joystickImg.rectTransform.anchoredPosition = Vector3.zero;
	}

	public virtual void OnPointerDown(BaseEventData ped)
	{
		this.OnDrag(ped);
	}

	public virtual void OnPointerUp(BaseEventData ped)
	{
		this.ResetJoystick();
	}

	public virtual void OnEndDrag(PointerEventData ped)
	{
	}

	public Image imgBg;

	public RawImage joystickImg;

	public CustomInputCode AxisXCode;

	public CustomInputCode AxisYCode;

	private Vector3 joystickVec = new Vector3(0f, 0f, 0f);
}
