/*
 * Each fire instance periodically tries to copy itself into one of four neighbouring cells, and it
 * burns out while being watered. Every copy adds light intensity to the object named "Light" and
 * raises the controller's fire count. Extinguishing reverses both and restarts the "FireLeft"
 * sound. Spread state is a per-instance four-slot array, filled at start by raycasts and then
 * marked as copies are made.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FirePropagator : MonoBehaviour {

    /// <summary>
    /// Slots use the direction codes from Update: 0 right, 1 left, 2 up, 3 down; true means that
    /// side holds fire or a wall, and no copy is made there.
    /// </summary>
    private bool[] propageOcuped;

    [SerializeField] private float timeToCheckPropage;

    private float timer;

    [SerializeField, Range(0,100)] private float oddsToPropage;

    private ParticleSystem particles;

    [SerializeField] private float particlesLoseBySecond = 2f;

    private float originalEmission;

    private bool isWatering;

    [SerializeField] private float intensityLightGenerated = 0.13f;

    private MainController controller;
    private AudioSource fireOut;

    void Start () {
        propageOcuped = new bool[4];
        particles = GetComponent<ParticleSystem>();
        // Clones copy this object's current emission, which watering may have lowered, so this
        // saved full rate is used to reset each clone.
        originalEmission = particles.emissionRate;

        controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<MainController>();
        GameObject.Find("Light").GetComponent<Light>().intensity += intensityLightGenerated;

        InitRaycasts();

        fireOut = GameObject.Find("FireLeft").GetComponent<AudioSource>();
    }

    private void InitRaycasts() {
        var left = Physics2D.Raycast(transform.position - Vector3.right * transform.localScale.x, Vector2.left, 2f);
        var right = Physics2D.Raycast(transform.position + Vector3.right * transform.localScale.x, Vector2.right, 2f);
        var up = Physics2D.Raycast(transform.position + Vector3.up * transform.localScale.y, Vector2.up, 2f);
        var down = Physics2D.Raycast(transform.position - Vector3.up * transform.localScale.y, -Vector2.up, 2f);

        if (left.collider != null) {
            // The left ray fills slot 1 and the right ray slot 0, matching the switch in Update;
            // each ray starts one localScale from the centre and reaches 2 units further.
            propageOcuped[1] = left.collider.tag == "Fire" || left.collider.tag == "Muro";
        }
        if (right.collider != null) {
            propageOcuped[0] = right.collider.tag == "Fire" || right.collider.tag == "Muro";
        }
        if (up.collider != null) {
            propageOcuped[2] = up.collider.tag == "Fire" || up.collider.tag == "Muro";
        }
        if (down.collider != null) {
            propageOcuped[3] = down.collider.tag == "Fire" || down.collider.tag == "Muro";
        }
    }

    void Update () {
        if (Input.GetMouseButtonUp(0)) {
            isWatering = false;
        }
        timer += Time.deltaTime;
        // One spread attempt is made every timeToCheckPropage seconds, and the timer restarts from
        // zero after each attempt.
        if (timer > timeToCheckPropage) {
            timer = 0f;
            int r = Random.Range(0, 4);
            //0 derecha
            //1 izquierda
            //2 arriba
            //3 abajo

            Vector3 position = Vector3.zero;

            switch (r) {
                case 0:
                    position = Vector3.right;
                    break;
                case 1:
                    position = Vector3.left;
                    break;
                case 2:
                    position = Vector3.up;
                    break;
                case 3:
                    position = Vector3.down;
                    break;
            }
            // Random.Range with ints yields 0 to 99, so with oddsToPropage 30 the values 0 through
            // 30 pass, a 31% chance, and 100 always passes; an occupied side is skipped but still
            // uses up the attempt.
            if (Random.Range(0, 100) <= oddsToPropage && !propageOcuped[r]) {
                propageOcuped[r] = true;
                // The copy lands 2 * localScale.x away, also for vertical moves; with scale 1 that
                // is 2 units. It runs its own Start, so it does its own raycasts and adds its own
                // light.
                GameObject newFire = Instantiate(gameObject, transform.position + position * 2f * transform.localScale.x, transform.rotation);
                newFire.GetComponent<ParticleSystem>().emissionRate = originalEmission;
                controller.UpdateFireCount(1);
            }
        }

        // isWatering is set when a Water collider enters and cleared on any left-button release;
        // emission drops particlesLoseBySecond per second, so a rate of 10 with loss 2 is put out
        // after 5 seconds of watering.
        if (isWatering) {
            particles.emissionRate -= particlesLoseBySecond * Time.deltaTime;
            if (particles.emissionRate <= 0) {
                controller.UpdateFireCount(-1);
                GameObject.Find("Light").GetComponent<Light>().intensity -= intensityLightGenerated;
                fireOut.Stop();
                fireOut.Play();
                Destroy(gameObject);
            }
        }

    }

    private void OnTriggerEnter2D(Collider2D coll) {
        if (coll.gameObject.tag == "Water") {
            isWatering = true;
        }
    }

}
