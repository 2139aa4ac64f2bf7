/*
 * Plays an AnimationCurve over a set duration. InitCurve resets the clock and builds the curve.
 * Each Update then advances normalised time by frame time over maxTime and samples the curve. Once
 * time reaches 1, Update reports finished and leaves val at its last sample.
 */
using UnityEngine;

public class CameraCurveStrategy
{
    AnimationCurve animationCurve;
    float maxTime;
    float curTime;

    public void InitCurve(float maxTime, Keyframe[] keyframe)
    {
        this.maxTime = maxTime;
        this.curTime = 0;
        animationCurve = new AnimationCurve(keyframe);
    }

    public void Update(ref float val, ref bool isFinish)
    {
        curTime += Time.deltaTime / maxTime;
        if (curTime >= 1)
        {
            isFinish = true;
        }
        else
        {
            val = animationCurve.Evaluate(curTime);
            isFinish = false;
        }
    }
}
