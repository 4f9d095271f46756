// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class Joystick : MonoBehaviour { public float axisX, axisY; }
