/*
 * Holds a TrailRenderer reference assigned in the inspector.
 */
using UnityEngine;

public class OverboardHandler : MonoBehaviour
{ 
    public TrailRenderer trail;
}
