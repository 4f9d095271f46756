// Stand-in for the A* Pathfinding Project 3.x (Aron Granberg): the AstarPath component (static `active`) and the
// Pathfinding types that src/AstarGlobalTypes.cs and src/Pathfinding/PathfindingTypes.cs name. No path finding here.
using UnityEngine;

public class AstarPath : MonoBehaviour {
	public static AstarPath active;

	void Awake() {
		active = this;
	}
}

namespace Pathfinding {
	public class Path {}
	public class NavGraph {}
	public class Node {}
	public class BBTree {}
	public class AstarSerializer {}
	public class GraphUpdateObject {}
	public struct Int3 {}
	public struct GraphHitInfo {}
}
