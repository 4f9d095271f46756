// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class ExplodingMachine : MonoBehaviour { public bool explode; }
