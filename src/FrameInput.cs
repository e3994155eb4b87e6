/*
 * Holds one frame's movement axes and button edges; Clear resets everything and ClearButtons keeps
 * the axes. Adding two inputs sums and clamps each axis to -1..1, e.g. 0.7 + 0.6 gives 1, while
 * the button flags combine with OR.
 */
using UnityEngine;

public struct FrameInput
{
    public float X;
    public float Y;
    public bool JumpButtonDown;
    public bool JumpButtonUp;
    public bool DropButtonDown;

    public void Clear()
    {
        X = 0f;
        Y = 0f;
        JumpButtonDown = false;
        JumpButtonUp = false;
        DropButtonDown = false;
    }

    public void ClearButtons()
    {
        JumpButtonDown = false;
        JumpButtonUp = false;
        DropButtonDown = false;
    }

    public static FrameInput operator +(FrameInput a, FrameInput b)
    {
        return new FrameInput
        {
            X = Mathf.Clamp(a.X + b.X, -1f, 1f),
            Y = Mathf.Clamp(a.Y + b.Y, -1f, 1f),
            JumpButtonDown = a.JumpButtonDown || b.JumpButtonDown,
            JumpButtonUp = a.JumpButtonUp || b.JumpButtonUp,
            DropButtonDown = a.DropButtonDown || b.DropButtonDown,
        };
    }
}
