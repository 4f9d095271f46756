/*
 * Declares global delegate signatures for path, graph and scan callbacks, plus enums for
 * connection toggling, debug colouring, heuristics and path logging, and an interface through
 * which a graph builds a funnel corridor from portal points.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);

public delegate void OnGraphDelegate(NavGraph graph);

public delegate void OnPathDelegate(Path p);

public delegate void OnScanDelegate(AstarPath script);

public delegate void OnVoidDelegate();

public enum ConnectionType {
    Enable,
    Disable,
}

public enum GraphDebugMode {
    Areas,
    G,
    H,
    F,
    Penalty,
    Connections,
}

public enum Heuristic {
    Manhattan,
    DiagonalManhattan,
    Euclidean,
    None,
}

public enum PathLog {
    None,
    Normal,
    Heavy,
    InGame,
    OnlyErrors,
}

public interface IFunnelGraph {
    /// <summary>
    /// The caller supplies the left and right lists as output buffers for the corridor's side
    /// points.
    /// </summary>
    void BuildFunnelCorridor(Node[] path, int sIndex, int eIndex, List<Vector3> left, List<Vector3> right);
    void AddPortal(Node n1, Node n2, List<Vector3> left, List<Vector3> right);
}
