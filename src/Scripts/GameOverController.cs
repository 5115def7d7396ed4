/*
 * Shows the survival time that CharController saved under "time", truncated to whole seconds. If
 * it beats the stored "timeHigh" (0 when none is stored), it replaces it. The restart button loads
 * scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverController : MonoBehaviour
{
    [SerializeField] private Text textScore;

    void Start () {
        textScore.text = "You survived " + ((int)PlayerPrefs.GetFloat("time")).ToString() + " seconds";
        if (PlayerPrefs.GetFloat("time") > PlayerPrefs.GetFloat("timeHigh", 0)) {
            PlayerPrefs.SetFloat("timeHigh", PlayerPrefs.GetFloat("time"));
        }
    }

    public void OnRestartClick() {
        SceneManager.LoadScene(0);
    }

}
