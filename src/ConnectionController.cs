/*
 * Exposes a single Transform, set in the Inspector, named as a connection point.
 */
using UnityEngine;

public class ConnectionController : MonoBehaviour
{
    public Transform connectionTransform;
}
