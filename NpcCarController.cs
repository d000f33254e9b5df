using UnityEngine;

/// <summary>
/// Car driven by the public npc fields instead of player axes; another script sets them.
/// </summary>
public class NpcCarController : CarController
{
    public float npcGas;
    public float npcBrake;
    public float npcSteer;
    public float npcHandbrake;

    /// <summary>
    /// Get input from axes.
    /// </summary>
    /// <param name="throttleInput"> -1 to 1 </param>
    /// <param name="brakeInput"></param>
    /// <param name="steerInput"> -1 to 1 </param>
    /// <param name="handbrakeInput"></param>
    /// <param name="clutchInput"></param>
    /// <param name="startEngineInput"></param>
    /// <param name="targetGear"></param>
    protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput,
        out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
    {
        clutchInput = 0;
        startEngineInput = false;

        // Values are passed through unchanged; callers keep throttle and steer within -1 to 1.
        throttleInput = npcGas;
        brakeInput = npcBrake;
        steerInput = npcSteer;
        handbrakeInput = npcHandbrake;

        // Shift up/down
        var shiftUp = false;
        // Both shift flags are always false, so targetGear stays the drivetrain's current gear.
        var shiftDown = false;
        targetGear = drivetrain.gear;

        if (shiftUp && (!shiftDown))
        {
            targetGear++;
        }
        else if (shiftDown && (!shiftUp))
        {
            targetGear--;
        }
    }
}
