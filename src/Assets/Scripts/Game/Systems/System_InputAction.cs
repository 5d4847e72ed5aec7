/*
 * Turns raw input into named actions with press, hold and release events. Each InputBind reads one
 * source and scales it by its multipler: a Unity key, a Unity axis, or a slot in the static
 * customInputs array that touch buttons and the controller kit write through UpdateCustomInput.
 * System_InputAction.OnUpdate polls the binds of every active action, counts the held ones in
 * downCount, averages the held values and notifies registered listeners. Actions and binds are
 * looked up by name, so registering a name again returns the existing object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputBind
{
	public string bindName;

	public float multipler = 1f;

	public string defaultInputName;

	public InputType defaultInputType;

	private string inputName;

	public int fastInputCode;

	private InputType inputType;

	public float value;

	/// <summary>
	/// UnityKey names must parse as KeyCode, and names of any type other than UnityAxis must parse
	/// as CustomInputCode; axis names are accepted unchecked. Enum.Parse throws on an unknown name,
	/// which is logged and turned into false.
	/// </summary>
	public static bool IsInputOk(InputType newInputType, string newInputName)
	{
		if (newInputType == InputType.UnityKey)
		{
			try
			{
				Enum.Parse(typeof(KeyCode), newInputName);
			}
			catch (Exception)
			{
				Core.DebugLog("IsInputOk: Incorrect for: " + newInputName);
				return false;
			}
		}
		else if (newInputType != InputType.UnityAxis)
		{
			try
			{
				Enum.Parse(typeof(CustomInputCode), newInputName);
			}
			catch (Exception)
			{
				Core.DebugLog("IsInputOk: Incorrect for: " + newInputName);
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// An invalid name leaves the previous input in place. fastInputCode caches the parsed enum
	/// value so OnUpdate can index without parsing each frame; UnityAxis binds leave it unchanged
	/// because they are read by name.
	/// </summary>
	public void SetInput(InputType newInputType, string newInputName, bool save = false)
	{
		if (!IsInputOk(newInputType, newInputName))
		{
			Core.DebugLog("SetInput: Incorrect1 for: " + newInputName);
			return;
		}
		inputName = newInputName;
		inputType = newInputType;
		if (inputType == InputType.UnityKey)
		{
			fastInputCode = (int)Enum.Parse(typeof(KeyCode), inputName);
		}
		else if (inputType != InputType.UnityAxis)
		{
			try
			{
				fastInputCode = (int)Enum.Parse(typeof(CustomInputCode), inputName);
			}
			catch (Exception)
			{
				Core.DebugLog("SetInput: Incorrect2 for: " + newInputName);
			}
		}
	}

	public string GetInputName()
	{
		return inputName;
	}

	public InputType GetInputType()
	{
		return inputType;
	}
}

public class InputAction
{
	public string name;

	public float value;

	/// <summary>
	/// Number of binds currently outside the dead zone; OnUpdate keeps it between 0 and
	/// binds.Count.
	/// </summary>
	public int downCount;

	public List<InputBind> binds;

	private bool active;

	public void Reset()
	{
		downCount = 0;
		value = 0f;
	}

	public void SetActive(bool state)
	{
		active = state;
		// Changing state also clears value and downCount, so a reactivated action does not resume
		// with a stale held count.
		Reset();
	}

	public bool GetActive()
	{
		return active;
	}

	public InputBind GetBind(string bindName)
	{
		for (int i = 0; i < binds.Count; i++)
		{
			InputBind inputBind = binds[i];
			if (inputBind.bindName == bindName)
			{
				return inputBind;
			}
		}
		return null;
	}

	public void RemoveBind(string bindName)
	{
		for (int i = 0; i < binds.Count; i++)
		{
			InputBind inputBind = binds[i];
			if (inputBind.bindName == bindName)
			{
				// A bind removed while held is taken out of downCount, so the count still matches
				// the remaining binds.
				if (inputBind.value != 0f)
				{
					downCount--;
				}
				binds.Remove(inputBind);
				break;
			}
		}
	}
}

public class System_InputAction : ISystem
{
	public static SystemGroup __group = SystemGroup.Engine;

	public static int __executeOrder;

	public static System_InputAction singleton;

	private List<InputAction> actions = new List<InputAction>();

	private List<IActionInputListener> listeners = new List<IActionInputListener>();

	/// <summary>
	/// Holds one float per CustomInputCode, indexed by its integer value, so the codes must run
	/// from zero without gaps. Touch buttons and the controller kit write to it, and CustomInput
	/// binds read from it.
	/// </summary>
	public static float[] customInputs = new float[Enum.GetValues(typeof(CustomInputCode)).Length];

	/// <summary>
	/// A bind value whose absolute size is below this counts as released; for example, 0.005 from a
	/// resting stick counts as zero.
	/// </summary>
	private static float InputDeadZone = 0.01f;

	public void RegisterListener(IActionInputListener listener)
	{
		listeners.Add(listener);
	}

	public void UnregisterListener(IActionInputListener listener)
	{
		listeners.Remove(listener);
	}

	public static void UpdateCustomInput(CustomInputCode code, float value)
	{
		customInputs[(int)code] = value;
	}

	public override void Load()
	{
		singleton = this;
		Input.GetJoystickNames();
		// The array is static, so values written before this load are cleared.
		ResetInputs();
	}

	public void ResetInputs()
	{
		for (int i = 0; i < customInputs.Length; i++)
		{
			customInputs[i] = 0f;
		}
	}

	public override void Unload()
	{
		ResetInputs();
		Input.ResetInputAxes();
		singleton = null;
	}

	/// <summary>
	/// Returns the existing action if the name is taken; a new action starts active with an empty
	/// bind list.
	/// </summary>
	public InputAction RegisterAction(string name)
	{
		InputAction inputAction = GetAction(name);
		if (inputAction == null)
		{
			inputAction = new InputAction();
			inputAction.name = name;
			inputAction.binds = new List<InputBind>();
			inputAction.SetActive(true);
			actions.Add(inputAction);
		}
		return inputAction;
	}

	/// <summary>
	/// A new bind is returned without a name, and AddBind sets bindName right after.
	/// </summary>
	private InputBind RegisterActionBind(InputAction bindAction, string bindName)
	{
		for (int i = 0; i < bindAction.binds.Count; i++)
		{
			InputBind inputBind = bindAction.binds[i];
			if (inputBind.bindName == bindName)
			{
				return inputBind;
			}
		}
		InputBind inputBind2 = new InputBind();
		bindAction.binds.Add(inputBind2);
		return inputBind2;
	}

	/// <summary>
	/// GetActionBindFromFile returns null, so the first branch runs on every call. It reuses any
	/// bind of the same name through RegisterActionBind and overwrites its multipler and input, so
	/// calling again with a new sensitivity or source updates that bind in place.
	/// </summary>
	public InputBind AddBind(InputAction action, string bindName, string defaultInputName, InputType defaultInputType, float multipler = 1f)
	{
		if (action == null)
		{
			Core.DebugLog("AddBind(): action is null");
			return null;
		}
		InputBind inputBind = GetActionBindFromFile(action, bindName);
		if (inputBind == null)
		{
			inputBind = RegisterActionBind(action, bindName);
			inputBind.bindName = bindName;
			inputBind.multipler = multipler;
			inputBind.SetInput(defaultInputType, defaultInputName);
			inputBind.defaultInputName = defaultInputName;
			inputBind.defaultInputType = defaultInputType;
		}
		else
		{
			inputBind.multipler = multipler;
			if (inputBind.defaultInputName != defaultInputName || inputBind.defaultInputType != defaultInputType)
			{
				inputBind.defaultInputName = defaultInputName;
				inputBind.defaultInputType = defaultInputType;
				inputBind.SetInput(defaultInputType, defaultInputName);
			}
		}
		return inputBind;
	}

	public void ResetBind(InputAction action, InputBind bind)
	{
		bind.SetInput(bind.defaultInputType, bind.defaultInputName, save: true);
		action.Reset();
	}

	public InputAction GetAction(string name)
	{
		for (int i = 0; i < actions.Count; i++)
		{
			InputAction inputAction = actions[i];
			if (inputAction.name == name)
			{
				return inputAction;
			}
		}
		return null;
	}

	public InputBind GetActionBindFromFile(InputAction action, string bindName)
	{
		return null;
	}

	private void TriggerInputAction(TypeActionInput inputActionType, string actionName, float value)
	{
		for (int i = 0; i < listeners.Count; i++)
		{
			listeners[i].OnInputAction(inputActionType, actionName, value);
		}
	}

	public bool IsInput(InputType inputType, string inputName)
	{
		return false;
	}

	public override void OnUpdate()
	{
		for (int i = 0; i < actions.Count; i++)
		{
			InputAction inputAction = actions[i];
			if (!inputAction.GetActive())
			{
				continue;
			}
			float sum = 0f;
			int count = 0;
			// The previous frame's value and downCount are kept so the checks after the loop can
			// tell a new press from a release.
			float value = inputAction.value;
			int downCount = inputAction.downCount;
			for (int j = 0; j < inputAction.binds.Count; j++)
			{
				InputBind inputBind = inputAction.binds[j];
				string inputName = inputBind.GetInputName();
				InputType inputType = inputBind.GetInputType();
				// This is last frame's value, compared with exactly 0f below to detect a press or
				// release edge.
				float value2 = inputBind.value;
				if (inputType == InputType.UnityKey)
				{
					inputBind.value = (Input.GetKey((KeyCode)inputBind.fastInputCode) ? 1 : 0);
				}
				else if (inputType == InputType.UnityAxis)
				{
					inputBind.value = Input.GetAxisRaw(inputName);
				}
				else if (inputType == InputType.CustomInput)
				{
					inputBind.value = customInputs[inputBind.fastInputCode];
				}
				// For example, the A key held with multipler -1 yields -1.
				inputBind.value *= inputBind.multipler;
				if (!IsZero(inputBind.value))
				{
					if (value2 == 0f)
					{
						inputAction.downCount++;
						if (inputAction.downCount > inputAction.binds.Count)
						{
							inputAction.downCount = inputAction.binds.Count;
						}
					}
					sum += inputBind.value;
					count++;
				}
				else
				{
					if (value2 != 0f)
					{
						inputAction.downCount--;
						if (inputAction.downCount < 0)
						{
							inputAction.downCount = 0;
						}
					}
					// Clearing sub-dead-zone readings to exactly 0 lets next frame's value2 == 0f
					// test see the bind as released.
					inputBind.value = 0f;
				}
			}
			// Trace with one key bind: on the press, downCount goes from 0 to 1 and OnDown then
			// Hold fire with value 1. While the key is held, only Hold fires. On release,
			// downCount drops to 0 and OnUp fires with value 0.
			if (downCount > 0 && inputAction.downCount <= 0)
			{
				inputAction.downCount = 0;
				inputAction.value = 0f;
				TriggerInputAction(TypeActionInput.OnUp, inputAction.name, inputAction.value);
			}
			else if (inputAction.downCount > 0)
			{
				// The value is averaged over the held binds only; for example, MoveX with D (+1)
				// and A (-1) both held gives sum 0 and count 2, so the value is 0 while Hold still
				// fires.
				inputAction.value = sum / count;
				if (downCount <= 0)
				{
					TriggerInputAction(TypeActionInput.OnDown, inputAction.name, inputAction.value);
				}
				TriggerInputAction(TypeActionInput.Hold, inputAction.name, inputAction.value);
			}
		}
	}

	private bool IsZero(float val)
	{
		if (Mathf.Abs(val) < InputDeadZone)
		{
			return true;
		}
		return false;
	}
}
