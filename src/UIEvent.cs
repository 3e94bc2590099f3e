/// <summary>
/// Event names raised when a full-screen view opens or closes.
/// </summary>
public class UIEvent {
    public static string OpenFullUI = "UIEvent.OpenFullUI";
    public static string CloseFullUI = "UIEvent.CloseFullUI";
}
