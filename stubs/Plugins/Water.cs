// Stand-in for Unity Standard Assets' Water: a marker component (the game only checks that an object has one).
using UnityEngine;

public class Water : MonoBehaviour {
}
