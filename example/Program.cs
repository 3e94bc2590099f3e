using UnityEngine;

/// <summary>
/// The start: builds the startup scene's objects that Main.InitUIRoot looks up, adds AppStart and
/// Main, and runs the player loop with the console on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameObject scene = new GameObject("Scene");
        GameObject driver = Child(scene, "Main");
        Child(driver, "body_free");
        Child(driver, "body_clone");
        GameObject uiroot = Child(driver, "uiroot");
        GameObject cameraUI = Child(uiroot, "camera_ui");
        cameraUI.AddComponent<Camera>();
        cameraUI.AddComponent<ViewTree>();
        Child(cameraUI, "main_ui");
        Child(cameraUI, "default_ui").AddComponent<UpdateView>();
        Child(uiroot, "camera_billboard");
        Child(uiroot, "camera_ui_model").AddComponent<Camera>();

        driver.AddComponent<AppStart>();
        driver.AddComponent<global::Main>();
        PlayerLoop.Run();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
