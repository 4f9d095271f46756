/// <summary>
/// Only names a kind of EnemyMoveController and adds no members.
/// </summary>
public class PathfinderMoveController : EnemyMoveController {
}
