/*
 * Moves the player from raw axis input and tracks whether it stands in fire. While in fire, a UI
 * image's alpha rises toward opaque over timeToDie seconds, and otherwise it fades back. Reaching
 * that alpha, or touching a fireball, ends the run. Dying stores MainController's elapsed timer in
 * PlayerPrefs under "time" and loads scene 1, where GameOverController reads it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharController : MonoBehaviour {

    private Rigidbody2D rb;
    [SerializeField] private float speed = 3f;
    [SerializeField] private float muchWaterForPick = 10f;
    [SerializeField] private Image alphaImage;
    [SerializeField] private float timeToDie = 2f;


    private bool onFire;

    private MainController controller;

    public bool OnFire { get { return onFire; } }

	void Start () {
        rb = GetComponentInParent<Rigidbody2D>();
        controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<MainController>();
	}
	
	void LateUpdate () {
        // Normalizing keeps diagonal speed equal to straight speed: with both axes at 1 the vector
        // (1,1) becomes about (0.707, 0.707) before scaling by speed.
        rb.velocity = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized * speed;
	}

    private void Update() {
        if (onFire) {
            // Alpha rises by 1/timeToDie per second, so with timeToDie 2 an image starting at
            // alpha 0 reaches the 0.99 threshold after about two seconds in fire.
            alphaImage.color = new Color(alphaImage.color.r, alphaImage.color.g, alphaImage.color.b, alphaImage.color.a + 1f / timeToDie * Time.deltaTime);
            if (alphaImage.color.a >= 0.99f) {
                Die();
            }
        } else {
            if (alphaImage.color.a > 0) {
                alphaImage.color = new Color(alphaImage.color.r, alphaImage.color.g, alphaImage.color.b, alphaImage.color.a - 1f / timeToDie * Time.deltaTime);
            }
        }
    }

    private void Die() {
        PlayerPrefs.SetFloat("time", controller.Timer);
        SceneManager.LoadScene(1);
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        if (coll.gameObject.tag == "Fire") {
            onFire = true;
        }
        if (coll.gameObject.tag == "FireBall") {
            Die();
        }
    }

    private void OnTriggerExit2D(Collider2D coll) {
        if (coll.gameObject.tag == "Fire") {
            onFire = false;
        }
    }

    /// <summary>
    /// Re-setting the flag while overlapping matters when fires touch: leaving one fire clears
    /// onFire in OnTriggerExit2D even though the player is still inside another, and this restores
    /// it.
    /// </summary>
    private void OnTriggerStay2D(Collider2D coll) {
        if (coll.gameObject.tag == "Fire") {
            onFire = true;
        }
    }
}
