/*
 * Moves value back and forth between from and to forever. Update advances Factor by amountPerDelta
 * per second, folds it back into 0..1 at either end and flips the direction there, and OnUpdate
 * blends from and to by the curve-eased factor.
 */
using UnityEngine;

public class TweenPingPong : MonoBehaviour 
{
    public Vector3 value 
    { 
        get 
        { 
            return vecPos;
        } 
        set { vecPos = value; } 
    }

    Vector3 vecPos = new Vector3();

    private float Factor = 1.0f;

    private bool Finished = true;

    public Vector3 from;

    public Vector3 to;

    public float duration = 1.0f;

    float mDuration = 0f;

    /// <summary>
    /// The size is 1/duration per second, or 1000 when duration ≤ 0, and the sign of
    /// mAmountPerDelta keeps the direction; it is recomputed only when duration changes, so
    /// duration 2 gives ±0.5.
    /// </summary>
    public float amountPerDelta
    {
        get
        {
            if (mDuration != duration) 
            { 
                mDuration = duration; 
                mAmountPerDelta =  Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign (mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }
   
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0, 0f, 1f), new Keyframe(1, 1, 1, 0f));

    void Start () 
    {
        GameObject missile = GameObject.FindGameObjectWithTag("Missile");
    }

    void Update () 
    {
        Factor += amountPerDelta * Time.deltaTime;
        
        // An overshoot is reflected back: 0.98 + 0.05 = 1.03 folds to 0.97 and the direction
        // reverses. Factor starts at 1, so the first frame bounces downward.
        if(Factor > 1)
        {
            Factor = 1 - (Factor - Mathf.Floor(Factor));
            mAmountPerDelta = -mAmountPerDelta;
        }
        else if(Factor < 0)
        {
            Factor = -Factor;
            Factor -= Mathf.Floor(Factor);
            mAmountPerDelta = -mAmountPerDelta;
        }
        
        float fFactor = Mathf.Clamp01(Factor);
        OnUpdate((animationCurve != null) ? animationCurve.Evaluate(fFactor) : Factor, Finished);
    }
    
    void OnUpdate (float fFactor, bool bIsFinished) 
    { 
        value = from * (1f - fFactor) + to * fFactor; 
    }

    /// <summary>
    /// Its sign records the current direction of travel.
    /// </summary>
    private float mAmountPerDelta = 1000f;
}
