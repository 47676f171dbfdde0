/*
 * Keeps a child LineRenderer stretched between two transforms, rewriting both endpoints every
 * frame so the line follows them as they move.
 */
using UnityEngine;

public class laserScript : MonoBehaviour
{
    public Transform startPoint;
    public Transform endPoint;
    private LineRenderer laserLine;

    void Start()
    {
        laserLine = GetComponentInChildren<LineRenderer>();
        laserLine.SetWidth(.2f, .2f);
    }

    // Update is called once per frame
    void Update()
    {
        laserLine.SetPosition(0, startPoint.position);
        laserLine.SetPosition(1, endPoint.position);
    }
}
