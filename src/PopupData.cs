public class PopupData {

	/// <summary>
	/// Values index forms, so reordering them changes which text is shown.
	/// </summary>
	public enum PopupForm { ZONE_LOCKED, INSUFFICENT_BONES, INSUFFICENT_SKULLS }

	// message, LEFT button, RIGHT button; one line per form, in PopupForm's order
	public static readonly string[][] forms = {
		new string[] { "该区域尚未解锁。花 800 骨头解锁?", "取消", "解锁" },
		new string[] { "骨头不够!", "确定", "确定" },
		new string[] { "骷髅不够!", "确定", "确定" },
	};
}
