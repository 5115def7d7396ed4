/*
 * Runs the game session. It waits on the menu until any movement input, then starts the timer,
 * music and first fire. While running, it spawns fires at random map positions and warnings at the
 * player, at intervals read from animation curves of elapsed time. It owns the water supply in
 * StaticVariables.WaterQuantity, draining it while Water reports flow and refilling it otherwise.
 * It also keeps the on-screen fire count, which FirePropagator and WarningScript change through
 * UpdateFireCount.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

public class MainController : MonoBehaviour {

    [SerializeField] private Image waterImage;
    private bool isWatering;
    [SerializeField] private float maxWater = 100f;
    [SerializeField] private float waterLostBySecond = 10f;
    /// <summary>
    /// Raised after each warning is spawned; the new WarningScript reads it in its own Start, which
    /// runs after the increment, so warnings spawned in different frames get different ids.
    /// </summary>
    private int warningId = 0;

    [SerializeField] private GameObject waterPrefab;
    [SerializeField] private GameObject firePrefab;
    [SerializeField] private GameObject warningPrefab;

    [SerializeField] private Vector2 mapSize;

    [SerializeField] private AnimationCurve spawnWaterByTime;
    [SerializeField] private AnimationCurve spawnFireByTime;
    [SerializeField] private AnimationCurve spawnWarningsByTime;

    private float timer;
    private float timerFire;
    private float timerWater;
    private float timerWarning;

    private int firesCount;
    [SerializeField] private Text fireText;

    private Transform targetPlayer;

    private bool isStart;

    [SerializeField] private CanvasGroup gameUI;
    [SerializeField] private CanvasGroup menuUI;

    private CharSpritesController charCont;

    [SerializeField] private AudioSource menuSong;
    [SerializeField] private AudioSource gameSong;

    [SerializeField] private Text maxScoreText;

    [SerializeField] private GameObject sleepParticles;

    private GameObject fireStart;    

    void Awake () {
        StaticVariables.WaterQuantity = maxWater;
        // Starts at 1 to count the scene's initial fire, which is hidden below and shown when the
        // game starts.
        firesCount = 1;
        timer = 0f;
        timerFire = 0f;
        timerWater = 0f;
        UpdateWaterFill();
        UpdateFireCount(0);
        targetPlayer = GameObject.FindGameObjectWithTag("Player").transform;
        maxScoreText.text = "Max score: " + ((int)PlayerPrefs.GetFloat("timeHigh")).ToString();
        charCont = targetPlayer.GetComponentInChildren<CharSpritesController>();
        charCont.enabled = false;
        // Deactivating this fire in Awake also delays its FirePropagator Start (raycasts, added
        // light) and spreading until it is reactivated at game start.
        fireStart = GameObject.FindGameObjectWithTag("Fire");
        fireStart.SetActive(false);
        HideGameUI();
	}

    public void HideGameUI() {
        gameUI.alpha = 0;
        gameUI.interactable = false;
        gameUI.blocksRaycasts = false;
    }

    public void ShowGameUI() {
        // Alpha fades over one second through DOTween, while interactivity and raycast blocking
        // switch at once.
        DOTween.To(() => gameUI.alpha, x => gameUI.alpha = x, 1, 1);
        gameUI.interactable = true;
        gameUI.blocksRaycasts = true;
    }

    public void HideMenuUI() {
        DOTween.To(() => menuUI.alpha, x => menuUI.alpha = x, 0, 1);
        menuUI.interactable = false;
        menuUI.blocksRaycasts = false;
    }

    public void UpdateFireCount(int number) {
        firesCount += number;
        fireText.text = "FIRES LEFT: " + firesCount.ToString() + "!";
    }

    void Update () {
        if (isStart) {
            timer += Time.deltaTime;
            timerFire += Time.deltaTime;
            timerWater += Time.deltaTime;
            timerWarning += Time.deltaTime;
            // Each curve gives the interval in seconds at the current elapsed time; if
            // spawnFireByTime gives 5 at time 0 and 2 at time 60, fires appear every 5 s at first
            // and every 2 s after a minute.
            if (timerFire > spawnFireByTime.Evaluate(timer)) {
                timerFire = 0f;
                GameObject.Instantiate(firePrefab, GetRandomPositionInMap(), firePrefab.transform.rotation);
                UpdateFireCount(1);
            }
            if (timerWarning > spawnWarningsByTime.Evaluate(timer)) {
                timerWarning = 0f;
                GameObject.Instantiate(warningPrefab, targetPlayer.position, warningPrefab.transform.rotation);
                warningId++;
            }
            if (isWatering) {
                StaticVariables.WaterQuantity -= waterLostBySecond * Time.deltaTime;
                waterImage.fillAmount = StaticVariables.WaterQuantity / maxWater;
            } else {
                // Refill speed follows the curve at the time since water last flowed, because
                // WaterFlows resets timerWater; the clamp keeps the amount between 0 and maxWater.
                StaticVariables.WaterQuantity += spawnWaterByTime.Evaluate(timerWater) * Time.deltaTime;
                StaticVariables.WaterQuantity = Mathf.Clamp(StaticVariables.WaterQuantity, 0f, maxWater);
                waterImage.fillAmount = StaticVariables.WaterQuantity / maxWater;
            }
        } else if(Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0){
            isStart = true;
            Destroy(sleepParticles);
            charCont.enabled = true;
            fireStart.SetActive(true);
            HideMenuUI();
            ShowGameUI();
            menuSong.Stop();
            gameSong.Play();
        }
	}

    public void WaterFlows() {
        isWatering = true;
        timerWater = 0f;
    }

    public void StopWater() {
        isWatering = false;
    }

    public void UpdateWaterFill() {
        waterImage.fillAmount = StaticVariables.WaterQuantity / maxWater;
    }

    public Vector3 GetRandomPositionInMap() {
        Vector3 center = transform.position;
        // Picks a uniform point in a mapSize rectangle centred on this object; with centre (0,0)
        // and mapSize (20,10), x falls in -10..10 and y in -5..5.
        return new Vector3(Random.Range(center.x - mapSize.x * 0.5f, center.x + mapSize.x * 0.5f), Random.Range(center.y - mapSize.y * 0.5f, center.y + mapSize.y * 0.5f), 0);
    }

    public float MaxWater { get { return maxWater; } }

    public float Timer { get { return timer; } }

    public GameObject FirePrefab { get { return firePrefab; } }

    public int WarningId { get { return warningId; } }

}
