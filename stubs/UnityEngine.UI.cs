// Part of the plain stand-in for the Unity engine (see Unity.cs): its UI and scene-management types.
namespace UnityEngine.UI {

    public class Image : Behaviour {
        public Color color = new(1, 1, 1, 1);
        public float fillAmount = 1;
    }

    public class Text : Behaviour {
        public string text;
    }
}

namespace UnityEngine.SceneManagement {

    public static class SceneManager {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
