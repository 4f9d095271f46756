// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class RayAndHit { public Ray ray; public RayAndHit(Ray ray, RaycastHit hit, float damage, float force) {} }
