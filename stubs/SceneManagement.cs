// Stand-in for Unity's UnityEngine.SceneManagement, which PlayerController imports and does not call.
namespace UnityEngine.SceneManagement;

public static class SceneManager { }
