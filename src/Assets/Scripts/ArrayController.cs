/*
 * Turns on-screen arrow button presses into values on two custom input axes. Each Down handler
 * sends -1 or 1 to its axis through System_InputAction.UpdateCustomInput, and each Up handler sets
 * that axis back to 0. Up and Bottom drive AxisYCode with 1 and -1, while Left and Right drive
 * AxisXCode with -1 and 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class ArrayController : MonoBehaviour
{
    public CustomInputCode AxisXCode;
    public CustomInputCode AxisYCode;

    public void Array_Up_Down()
    {
        System_InputAction.UpdateCustomInput(AxisYCode, 1.0f);
    }
    public void Array_Up_Up()
    {
        System_InputAction.UpdateCustomInput(AxisYCode, 0.0f);
    }
    public void Array_Bottom_Down()
    {
        System_InputAction.UpdateCustomInput(AxisYCode, -1.0f);
    }
    public void Array_Bottom_Up()
    {
        System_InputAction.UpdateCustomInput(AxisYCode, 0.0f);
    }
    /// <summary>
    /// Both axes are set to zero when the control is enabled or disabled, so a direction cannot
    /// stay held if its release event never arrived.
    /// </summary>
    private void OnDisable()
    {
        System_InputAction.UpdateCustomInput(AxisYCode, 0.0f);
        System_InputAction.UpdateCustomInput(AxisXCode, 0.0f);
    }
    private void OnEnable()
    {
        System_InputAction.UpdateCustomInput(AxisYCode, 0.0f);
        System_InputAction.UpdateCustomInput(AxisXCode, 0.0f);
    }
    public void Array_Left_Down()
    {
        System_InputAction.UpdateCustomInput(AxisXCode, -1.0f);
    }
    public void Array_Left_Up()
    {
        System_InputAction.UpdateCustomInput(AxisXCode, 0.0f);
    }
    public void Array_Right_Down()
    {
        System_InputAction.UpdateCustomInput(AxisXCode, 1.0f);
    }
    public void Array_Right_Up()
    {
        System_InputAction.UpdateCustomInput(AxisXCode, 0.0f);
    }
}
