/// <summary>
/// Holds the game's fixed dialog lines as static strings, four for each of three bosses. Each boss
/// has a greeting and a parting line for its small form, then an entrance line and a death line for
/// its full form. Callers read the fields directly.
/// </summary>
public class DialogData {
	public static string dialogTinyNiklasStartMsg = "Who dares to enter my woods? My tentacles will find you!";
	public static string dialogTinyNiklasEndMsg = "You got lucky! Come to my lair if you dare!";
	public static string dialogNIklasEnterMsg = "So you came. Now face the real Niklas!";
	public static string dialogNIklasDeathMsg = "No... my tentacles... wither...";
	public static string dialogTinyEdgarStartMsg = "Fresh meat! My boys are hungry!";
	public static string dialogTinyEdgarEndMsg = "Enough! I will get my big guns!";
	public static string dialogEdgarEnterMsg = "Now I am ready for you. Stomp!";
	public static string dialogEdgarDeathMsg = "Impossible... beaten by a human...";
	public static string dialogTinyCayhilleStartMsg = "A visitor? My children will play with you.";
	public static string dialogTinyCayhilleEndMsg = "You hurt me! Now you will see my true form!";
	public static string dialogCayhilleEnterMsg = "Children, come to mother! Tear this one apart!";
	public static string dialogCayhilleDeathMsg = "My children... avenge me...";
}
