/*
 * Follows the target with a delay: each physics step queues the target's position, and once lag
 * seconds have passed it dequeues one position per step, so the camera trails about lag seconds
 * behind and keeps its own z. ShakeCamera adds random offsets for one second and works only after
 * 2.5 seconds without shaking.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MainCamera : MonoBehaviour {

    [SerializeField] private Transform target;
    [SerializeField] private float lag = .1f;
    private float timer;

    private bool isShaking;

    private Queue<Vector3> path;
    private Vector3 previousPosition;

    private float timerShake;


    void Start() {
        path = new Queue<Vector3>();        
    }

    public void ShakeCamera() {
        if (!isShaking && timerShake > 2.5f) {
            isShaking = true;
            DOVirtual.DelayedCall(1f, () => {
                isShaking = false;
                timerShake = 0f;
            });
        }
    }

    void FixedUpdate() {
        path.Enqueue(isShaking ? target.position + Vector3.right * Random.Range(-0.5f,0.5f) + Vector3.up * Random.Range(-0.5f,0.5f) : target.position);
        timer += Time.fixedDeltaTime;
        timerShake += Time.fixedDeltaTime;
        // timer is never reset, so after the first dequeue each step adds and removes one entry;
        // the queue stays about lag/fixedDeltaTime long, about five entries for lag 0.1 and a step
        // of 0.02.
        if (timer > lag) {
            Vector3 actualPosition = path.Dequeue();

            if (isShaking) {
                actualPosition += Vector3.right * Random.Range(-0.5f, 0.5f) + Vector3.up * Random.Range(-0.5f, 0.5f);
            }

            transform.position = new Vector3(actualPosition.x, actualPosition.y, transform.position.z);
        }
    }

}
