/*
 * Reads a scene's bounds from up to four child transforms once, in Awake. It also holds six speed
 * values and a flag as plain public fields. Its other Unity callbacks are empty.
 */
using UnityEngine;

public class Bundle_Scene : MonoBehaviour
{
    public float boundleft;
    public float boundright;
    public float boundfront;
    public float boundback;

    private Transform left;
    private Transform right;
    private Transform front;
    private Transform back;

    public float backSpeed = 0f;
    public float backSpeed2 = 0f;
    public float backSpeed3 = 0f;

    public float medSpeed = 0f;
    public float medSpeed2 = 0f;
    public float medSpeed3 = 0f;

    public bool bUseMine = false;

    // Use this for initialization
    void Awake()
    {
        // A bound keeps its Inspector value when its child is missing. back is read from the child
        // named down and front from up. Left and right take local x; front and back take local z.
        left = transform.Find("left");
        right = transform.Find("right");
        back = transform.Find("down");
        front = transform.Find("up");
        if (left != null)
            boundleft = left.localPosition.x;
        if (right != null)
            boundright = right.localPosition.x;
        if (front != null)
            boundfront = front.localPosition.z;
        if (back != null)
            boundback = back.localPosition.z;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void LateUpdate()
    {

    }
}
