/*
 * When the player enters this trigger, it stops the assigned music and plays this object's own
 * AudioSource instead; nothing here starts the other music again.
 */
using UnityEngine;

public class GreysEasterEgg : MonoBehaviour
{

    private AudioSource greysMusic;
    [SerializeField] private AudioSource otherMusic;

    void Start () {
        greysMusic = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        if (coll.gameObject.tag == "Player") {
            otherMusic.Stop();
            greysMusic.Play();
        }
    }

}
