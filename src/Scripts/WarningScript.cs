/*
 * After delayTime seconds, spawns a fireball positionFireBall units above this warning, moving
 * down at speed and carrying this warning's id. When that same fireball reaches the warning's
 * trigger, it stops, the explosion sound plays and the camera shakes. Then 0.3 s later the
 * fireball is replaced by a counted fire, while the warning destroys itself at once.
 */
using UnityEngine;
using DG.Tweening;

public class WarningScript : MonoBehaviour {

    [SerializeField] private GameObject fireBallPrefab;
    [SerializeField] private GameObject fire;
    [SerializeField] private float delayTime;
    [SerializeField] private float positionFireBall;
    [SerializeField] private float speed;

    private float timer;

    private AudioSource explosionSound;

    private Rigidbody2D rb;

    private int id;

    private MainController controller;

    void Start () {
        controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<MainController>();
        id = controller.WarningId;

        explosionSound = GameObject.Find("Explosion").GetComponent<AudioSource>();
    }

    void Update () {
        timer += Time.deltaTime;
        if (timer > delayTime) {
            // A large negative value keeps the spawn from repeating; delayTime would only be
            // passed again after more than 10000 seconds.
            timer = -10000f;
            rb = Instantiate(fireBallPrefab, transform.position + Vector3.up * positionFireBall, fireBallPrefab.transform.rotation).GetComponent<Rigidbody2D>();
            rb.velocity = Vector3.down * speed;
            rb.GetComponent<FireBallId>().id = id;
        }
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        // The id check lets fireballs from other warnings pass through without effect.
        if (coll.gameObject.tag == "FireBall" && id == coll.gameObject.GetComponent<FireBallId>().id) {
            rb.velocity = Vector3.zero;
            explosionSound.Stop();
            explosionSound.Play();
            Camera.main.GetComponent<MainCamera>().ShakeCamera();
            // The fireball stays stopped for 0.3 s before the fire replaces it; the callback does
            // not depend on this warning, which is destroyed immediately after.
            DOVirtual.DelayedCall(.3f, () => {
                GameObject.FindGameObjectWithTag("GameController").GetComponent<MainController>().UpdateFireCount(1);
                Instantiate(fire, coll.transform.position, fire.transform.rotation);
                Destroy(coll.gameObject);
            });
            Destroy(gameObject);
        }
    }

}
