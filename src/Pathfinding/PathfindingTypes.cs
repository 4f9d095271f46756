/*
 * Declares Pathfinding namespace contracts: interfaces for navmesh data, path modifiers, and
 * raycastable, serializable and updatable graphs, together with enums for collider shapes,
 * modifier data flags, nearest-node priority, neighbour counts and ray direction.
 */
using UnityEngine;

namespace Pathfinding {

    public enum ColliderType {
        Sphere,
        Capsule,
        Ray,
    }

    public interface INavmesh {
        Int3[] vertices { get; set; }
        BBTree bbTree { get; set; }
    }

    public interface IPathModifier {
        int Priority { get; set; }
        ModifierData input { get; }
        ModifierData output { get; }
        void ApplyOriginal(Path p);
        /// <summary>
        /// Besides the path, Apply is passed a ModifierData set naming the source data, which is
        /// the same flag type as input and output.
        /// </summary>
        void Apply(Path p, ModifierData source);
        void PreProcess(Path p);
    }

    public interface IRaycastableGraph {
        bool Linecast(Vector3 start, Vector3 end);
        bool Linecast(Vector3 start, Vector3 end, Node hint);
        /// <summary>
        /// This overload also returns hit details through GraphHitInfo in addition to the bool
        /// result.
        /// </summary>
        bool Linecast(Vector3 start, Vector3 end, Node hint, out GraphHitInfo hit);
    }

    public interface ISerializableObject {
        void SerializeSettings(AstarSerializer serializer);
        void DeSerializeSettings(AstarSerializer serializer);
    }

    /// <summary>
    /// Adds node-level serialization on top of the settings methods; CreateNodes returns an array
    /// for num nodes.
    /// </summary>
    public interface ISerializableGraph : ISerializableObject {
        void SerializeNodes(Node[] nodes, AstarSerializer serializer);
        void DeSerializeNodes(Node[] nodes, AstarSerializer serializer);
        Node[] CreateNodes(int num);
    }

    public interface ISerializableGraphEditor {
        void SerializeSettings(NavGraph target, AstarSerializer serializer);
        void DeSerializeSettings(NavGraph target, AstarSerializer serializer);
    }

    public interface IUpdatableGraph {
        void UpdateArea(GraphUpdateObject o);
    }

    /// <summary>
    /// Bit flags: Nodes is NodePath | StrictNodePath (3), Vector is VectorPath | StrictVectorPath
    /// (12), and All is -1 so every bit is set.
    /// </summary>
    [System.Flags]
    public enum ModifierData {
        All = -1,
        StrictNodePath = 1,
        NodePath = 2,
        StrictVectorPath = 4,
        VectorPath = 8,
        Original = 16,
        None = 0,
        Nodes = NodePath | StrictNodePath,
        Vector = VectorPath | StrictVectorPath,
    }

    /// <summary>
    /// Lower numbers mean higher priority: ReallyHigh is 0 and ReallyLow is 20.
    /// </summary>
    public enum NearestNodePriority {
        ReallyLow = 20,
        Low = 8,
        Normal = 5,
        High = 1,
        ReallyHigh = 0,
    }

    public enum NumNeighbours {
        Six,
        Eight,
    }

    public enum RayDirection {
        Up,
        Down,
        Both,
    }
}
