/*
 * While the player is inside this trigger, its sprite's sortingOrder is set to 1, and the saved
 * order is restored on exit. The renderer is taken from the entering collider's own object.
 */
using UnityEngine;

public class Sprite_Behind : MonoBehaviour {

    private int previousLayer;
    private SpriteRenderer rend;	
	
	void Start () {	
	}

    private void OnTriggerEnter2D(Collider2D coll) {
        if (coll.gameObject.tag == "Player") {
            rend = coll.GetComponent<SpriteRenderer>();
            previousLayer = rend.sortingOrder;
            rend.sortingOrder = 1;
        }
    }
        
    private void OnTriggerExit2D(Collider2D coll) {
        if (coll.gameObject.tag == "Player") {
            rend.sortingOrder = previousLayer;
        }
    }

}
