/*
 * Chooses the player's sprite each frame from the signs of the raw horizontal and vertical axes:
 * one sprite for no input, four for straight directions and four for diagonals. MainController
 * keeps this component disabled until the game starts, so Update does not run on the menu.
 */
using UnityEngine;

public class CharSpritesController : MonoBehaviour {

    private Rigidbody2D rb;
    private SpriteRenderer rend;
    [SerializeField] private Sprite nothing;
    [SerializeField] private Sprite left;
    [SerializeField] private Sprite right;
    [SerializeField] private Sprite up;
    [SerializeField] private Sprite down;
    [SerializeField] private Sprite downL;
    [SerializeField] private Sprite downR;
    [SerializeField] private Sprite upL;
    [SerializeField] private Sprite upR;
    [SerializeField] private Sprite sleep;

    void Start () {
        rb = GetComponentInParent<Rigidbody2D>();
        rend = GetComponent<SpriteRenderer>();
	}
	
	void Update () {

        // The branches cover all nine sign combinations of the two axes, so exactly one sprite is
        // chosen each frame; for example Horizontal 1 with Vertical -1 falls through every test
        // until downR.
        if (Input.GetAxisRaw("Horizontal") > 0 && Input.GetAxisRaw("Vertical") == 0) {
            rend.sprite = right;
        } else if (Input.GetAxisRaw("Horizontal") < 0 && Input.GetAxisRaw("Vertical") == 0) {
            rend.sprite = left;
        } else if (Input.GetAxisRaw("Horizontal") == 0 && Input.GetAxisRaw("Vertical") == 0) {
            rend.sprite = nothing;
        } else if (Input.GetAxisRaw("Horizontal") == 0 && Input.GetAxisRaw("Vertical") > 0) {
            rend.sprite = up;
        } else if (Input.GetAxisRaw("Horizontal") == 0 && Input.GetAxisRaw("Vertical") < 0) {
            rend.sprite = down;
        } else if (Input.GetAxisRaw("Horizontal") > 0 && Input.GetAxisRaw("Vertical") > 0) {
            rend.sprite = upR;
        } else if (Input.GetAxisRaw("Horizontal") < 0 && Input.GetAxisRaw("Vertical") > 0) {
            rend.sprite = upL;
        } else if (Input.GetAxisRaw("Horizontal") < 0 && Input.GetAxisRaw("Vertical") < 0) {
            rend.sprite = downL;
        } else if (Input.GetAxisRaw("Horizontal") > 0 && Input.GetAxisRaw("Vertical") < 0) {
            rend.sprite = downR;
        }
    }

}
