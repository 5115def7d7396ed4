/*
 * Aims the water emitter at the mouse. While the left button is held, water remains and the player
 * is not in fire, it plays the particles and stretches a child trigger collider toward the cursor;
 * FirePropagator starts watering when that collider enters it. Otherwise it stops the particles,
 * disables the collider and tells the controller water stopped.
 */
using UnityEngine;

public class Water : MonoBehaviour {

    private BoxCollider2D coll;
    private ParticleSystem partSystem;
    private ParticleSystem.VelocityOverLifetimeModule velocity;

    [SerializeField] private float minOrtoSize = 2f;
    [SerializeField] private float maxOrtoSize = 12f;
    private float previousOrtoSize;
    private MainController controller;
    private Rigidbody2D rb;
    private CharController charController;

    void Start () {
        coll = GetComponentInChildren<BoxCollider2D>();
        rb = GetComponentInParent<Rigidbody2D>();
        coll.enabled = false;
        partSystem = GetComponent<ParticleSystem>();
        partSystem.Stop();
        velocity = partSystem.velocityOverLifetime;
        controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<MainController>();
        charController = transform.parent.GetComponentInChildren<CharController>();
    }

    void Update () {

        var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // ScreenToWorldPoint keeps a z taken from the camera, so z is zeroed to aim within the 2D
        // plane.
        mousePos = new Vector3(mousePos.x, mousePos.y, 0);
        transform.LookAt(mousePos);

        // Flow is checked every frame, so it stops as soon as water is no longer above zero or the
        // player stands in fire.
        if (Input.GetMouseButton(0) && StaticVariables.WaterQuantity > 0 && !charController.OnFire) {
            controller.WaterFlows();
            partSystem.Play();
            var distance = Vector3.Distance(mousePos, transform.position);
            // The collider centre goes halfway to the cursor along local z, the facing axis after
            // LookAt, and its x scale becomes the distance; with the cursor 6 units away the
            // centre sits 3 units out and particle z velocity is scaled by 6.
            coll.transform.localPosition = new Vector3(coll.transform.localPosition.x, coll.transform.localPosition.y, distance * 0.5f);
            coll.transform.localScale = new Vector3(distance, 1, 1);
            velocity.zMultiplier = distance;
            coll.enabled = true;
        } else  {
            controller.StopWater();
            partSystem.Stop();
            coll.enabled = false;
        }
	}

}
