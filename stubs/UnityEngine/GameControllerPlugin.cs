// Stand-in for the iOS/tvOS native plugin that AppleGameControllerKit links as "__Internal"
// (Apple's GameController framework: MFi pads). It answers "no controller" unless a test sets
// its state: the number of connected controllers and the values of the pad's inputs, in the
// plugin's order (left trigger, right trigger, left shoulder, right shoulder, A, B, X, Y, d-pad X,
// d-pad Y, left stick X, left stick Y, right stick X, right stick Y).
public static class GameControllerPlugin
{
    public static int connectedControllers;
    public static readonly float[] values = new float[14];
    public static int playerIndexLED = -1;

    public static int GetNumberConnectedGameControllers() { return connectedControllers; }

    // Copies the pad's values into the caller's array; with no controller every input reads 0.
    // The scripts do not use the returned value: it is 0.
    public static float UpdateInputValues(float[] inputs)
    {
        for (int i = 0; i < values.Length; i++) inputs[i] = connectedControllers > 0 ? values[i] : 0f;
        return 0f;
    }

    public static void SetPlayerIndexLED(int index) { playerIndexLED = index; }

    public static float GetInputValue(int code) { return connectedControllers > 0 ? values[code] : 0f; }

    internal static void Reset()
    {
        connectedControllers = 0;
        System.Array.Clear(values, 0, values.Length);
        playerIndexLED = -1;
    }
}
