/*
 * Tracks touches each frame and publishes them as custom input axes. The first touch that begins
 * while the full-screen slot is free becomes the full-screen finger, and every beginning touch
 * also claims the left or right slot, depending on which screen half it starts in. Moving touches
 * write their per-frame delta into their slots. The left finger also gets a stick value measured
 * from where it began. Touches are processed only while Input.GetMouseButton(0) is true and either
 * the OnDown/OnUp counter is positive or the static override is set; otherwise all slots and axes
 * are zeroed each frame.
 */
using UnityEngine;

public class Input_Screen : MonoBehaviour
{
	private void ResetFingerInputs()
	{
		// -1 marks an empty slot; Update compares finger IDs against it.
		this.lFingerID = -1;
		this.lFingerInput = Vector2.zero;
		this.lFingerCenter = Vector2.zero;
		this.lFingerFixedInput = Vector2.zero;
		this.rFingerID = -1;
		this.rFingerInput = Vector2.zero;
		this.fullScreenFingerID = -1;
		this.fullScreenFingerInput = Vector2.zero;
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_X, 0f);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_Y, 0f);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_X_fixed, 0f);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_Y_fixed, 0f);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_rightScreen_X, 0f);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_rightScreen_Y, 0f);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_fullScreen_X, 0f);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_fullScreen_Y, 0f);
	}

	public void OnDown()
	{
		// Counts OnDown calls not yet matched by OnUp.
		this.downCount++;
	}

	public void OnUp()
	{
		this.downCount--;
		// Clamped at zero so an extra OnUp cannot leave the counter negative.
		if (this.downCount < 0)
		{
			this.downCount = 0;
		}
	}

	private void OnEnable()
	{
		// Cleared on enable and disable so a press whose OnUp never arrived does not keep screen
		// input allowed.
		this.downCount = 0;
	}

	private void OnDisable()
	{
		this.downCount = 0;
	}

	public bool bAllowScreenInput()
	{
		// The static flag allows input for every instance regardless of its counter.
		return this.downCount > 0 || Input_Screen.bAllowHackedScreenInput;
	}

	private void Update()
	{
		if (Input.GetMouseButton(0) && this.bAllowScreenInput())
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.touches[i];
				if (touch.phase == TouchPhase.Began)
				{
					if (this.fullScreenFingerID == -1)
					{
						this.fullScreenFingerID = touch.fingerId;
					}
					// A later touch on the same half replaces the slot's previous owner and resets
					// the centre to the new touch. The half is integer division, so a width of
					// 1081 splits at 540.
					if (touch.position.x < Screen.width / 2)
					{
						this.lFingerID = touch.fingerId;
						this.lFingerCenter = touch.position;
					}
					else
					{
						this.rFingerID = touch.fingerId;
						this.rFingerCenter = touch.position;
					}
				}
				else if (touch.phase == TouchPhase.Moved)
				{
					if (this.fullScreenFingerID == touch.fingerId)
					{
						this.fullScreenFingerInput = touch.deltaPosition;
					}
					if (this.lFingerID == touch.fingerId)
					{
						this.mDiff = touch.position - this.lFingerCenter;
						// moveStickDiff is the distance in pixels for full deflection. With 100, a
						// finger 50 px right of its start gives 50% and a fixed input of (0.5, 0).
						// At 150 px the value is capped at 100% and gives (1, 0).
						float percent = this.mDiff.magnitude * 100f / this.moveStickDiff;
						if (percent > 100f)
						{
							percent = 100f;
						}
						this.lFingerFixedInput = this.mDiff.normalized * percent / 100f;
						// The raw left input is only this frame's movement, unlike the
						// position-based fixed input.
						this.lFingerInput = touch.deltaPosition;
					}
					if (this.rFingerID == touch.fingerId)
					{
						this.rFingerInput = touch.deltaPosition;
					}
				}
				else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					// An ended or cancelled touch frees every slot it held and zeroes that slot's
					// values.
					if (this.fullScreenFingerID == touch.fingerId)
					{
						this.fullScreenFingerID = -1;
						this.fullScreenFingerInput = Vector2.zero;
					}
					if (touch.fingerId == this.lFingerID)
					{
						this.lFingerID = -1;
						this.lFingerCenter = Vector2.zero;
						this.lFingerInput = Vector2.zero;
						this.lFingerFixedInput = Vector2.zero;
					}
					if (touch.fingerId == this.rFingerID)
					{
						this.rFingerID = -1;
						this.rFingerInput = Vector2.zero;
					}
				}
				else
				{
					// In other phases (stationary) the deltas drop to zero, but the IDs and the
					// left fixed input are kept, so a held stick keeps its deflection.
					if (this.fullScreenFingerID == touch.fingerId)
					{
						this.fullScreenFingerInput = Vector2.zero;
					}
					if (touch.fingerId == this.lFingerID)
					{
						this.lFingerInput = Vector2.zero;
					}
					if (touch.fingerId == this.rFingerID)
					{
						this.rFingerInput = Vector2.zero;
					}
				}
			}
			// Axes are published once, after all touches have been processed.
			this.UpdateInputs();
		}
		else
		{
			// Resetting the IDs here means touches that were already down must begin again to be
			// tracked.
			this.ResetFingerInputs();
		}
	}

	private void UpdateInputs()
	{
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_X, this.lFingerInput.x);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_Y, this.lFingerInput.y);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_X_fixed, this.lFingerFixedInput.x);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_leftScreen_Y_fixed, this.lFingerFixedInput.y);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_rightScreen_X, this.rFingerInput.x);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_rightScreen_Y, this.rFingerInput.y);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_fullScreen_X, this.fullScreenFingerInput.x);
		System_InputAction.UpdateCustomInput(CustomInputCode.Touch_fullScreen_Y, this.fullScreenFingerInput.y);
	}

	private int lFingerID;

	private int rFingerID;

	private int fullScreenFingerID;

	private Vector2 lFingerCenter;

	private Vector2 rFingerCenter;

	private Vector2 lFingerFixedInput;
	private Vector2 rFingerInput;

	private Vector2 lFingerInput;
	private Vector2 fullScreenFingerInput;

	private Vector2 mDiff;

	private int downCount;

	public static bool bAllowHackedScreenInput;

	private Vector2 fullScreenFingerLerp;

	private Vector2 fullScreenFingerVel;

	private float fullScreenTraveled;

	private float moveStickDiff = 100f;

	private int finger = -1;
}
