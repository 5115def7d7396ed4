/*
 * Holds the number that links a fireball to the warning that spawned it; WarningScript both sets
 * and compares it.
 */
using UnityEngine;

public class FireBallId : MonoBehaviour {

    public int id;

}
