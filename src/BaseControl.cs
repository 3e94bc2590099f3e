/// <summary>
/// Base for singleton controllers; the constructor calls the overridable NetListener hook.
/// </summary>
public class BaseControl<T> : Singleton<T> where T : new() {

    protected BaseControl() {

        NetListener();
    }

    protected virtual void NetListener() { }
}
