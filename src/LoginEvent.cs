/// <summary>
/// An empty class with no members, holding no state or behaviour.
/// </summary>
public class LoginEvent {
}
