/*
 * Holds the water amount shared by MainController, which drains and refills it, and Water, which
 * checks it.
 */
using UnityEngine;

public class StaticVariables : MonoBehaviour {

    public static float WaterQuantity = 100f;

}
