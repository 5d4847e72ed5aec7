/*
 * Polls a game controller plugin on iPhone and tvOS players and copies its readings into the
 * shared custom input slots that System_InputAction reads each frame. OnUpdate passes a float
 * array to the plugin, then forwards positions 0 to 13 to the matching MFi_ codes, in the order
 * GameControllerInput lists them. On every other platform the methods do nothing, or report zero
 * controllers.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class AppleGameControllerKit : ISystem
{
	public enum GameControllerInput
	{
		leftTrigger,
		rightTrigger,
		leftShoulder,
		rightShoulder,
		buttonA,
		buttonB,
		buttonX,
		buttonY,
		dpadAxisX,
		dpadAxisY,
		leftThumbstickAxisX,
		leftThumbstickAxisY,
		rightThumbstickAxisX,
		rightThumbstickAxisY
	}

	/// <summary>
	/// Sized by the number of CustomInputCode values, not by GameControllerInput; OnUpdate reads
	/// only indices 0 to 13.
	/// </summary>
	private static float[] inputValues = new float[Enum.GetValues(typeof(CustomInputCode)).Length];

	private static int _GetNumberConnectedGameControllers() { return GameControllerPlugin.GetNumberConnectedGameControllers(); }

	private static float _UpdateInputValues(float[] inputs) { return GameControllerPlugin.UpdateInputValues(inputs); }

	private static void _SetPlayerIndexLED(int index) { GameControllerPlugin.SetPlayerIndexLED(index); }

	private static float _GetInputValue(int code) { return GameControllerPlugin.GetInputValue(code); }

	public override void OnUpdate()
	{
		// Each public entry repeats this platform test, so the plugin is called only on iPhone and
		// tvOS players.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS)
		{
			// The array goes to the plugin before the reads below, so they see this frame's
			// values.
			_UpdateInputValues(inputValues);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_leftTrigger, inputValues[0]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_rightTrigger, inputValues[1]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_leftShoulder, inputValues[2]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_rightShoulder, inputValues[3]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_buttonA, inputValues[4]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_buttonB, inputValues[5]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_buttonX, inputValues[6]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_buttonY, inputValues[7]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_dpadAxisX, inputValues[8]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_dpadAxisY, inputValues[9]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_leftThumbstickAxisX, inputValues[10]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_leftThumbstickAxisY, inputValues[11]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_rightThumbstickAxisX, inputValues[12]);
			System_InputAction.UpdateCustomInput(CustomInputCode.MFi_rightThumbstickAxisY, inputValues[13]);
		}
	}

	public static int GetConnectedGameControllerCount()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS)
		{
			return _GetNumberConnectedGameControllers();
		}
		// Other platforms report zero controllers without calling the plugin.
		return 0;
	}

	public static void SetPlayerIndexLED(int index)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS)
		{
			// Callers pass a one-based player index, and the plugin receives it shifted down by
			// one, so player 1 is sent as 0.
			_SetPlayerIndexLED(index - 1);
		}
	}
}
