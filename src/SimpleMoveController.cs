/// <summary>
/// Subclass of EnemyMoveController that declares no members of its own and overrides nothing.
/// </summary>
public class SimpleMoveController : EnemyMoveController {
}
