/*
 * Grows a fire over fireOutTime seconds by scaling the start lifetime of four particle systems in
 * proportion to elapsed time. It begins at 40 percent of full and updates about once a second.
 * Once full size is reached it stops updating.
 */
using UnityEngine;

public class FireScript : MonoBehaviour
{
    public const float start_fire_percent = 40;

    public GameObject fireAlpha;
    public GameObject fireAdd;
    public GameObject glow;
    public GameObject sparks;

    private ParticleSystem psFireAlpha;
    private ParticleSystem psFireAdd;
    private ParticleSystem psGlow;
    private ParticleSystem psSparks;

    private float timeTotal;
    private float changeFireInterval;
    private bool isPutOut;

    [SerializeField]
    private float fireOutTime = 30;

    private float startLifeTimeAlpha = 1.6f;
    private float startLifeTimeAdd = 1.2f;
    private float startLifeTimeGlow = 1.2f;
    private float startLifeTimeSparks = 2f;

    void Start()
    {
        psFireAlpha = fireAlpha.GetComponent<ParticleSystem>();
        psFireAdd = fireAdd.GetComponent<ParticleSystem>();
        psGlow = glow.GetComponent<ParticleSystem>();
        psSparks = sparks.GetComponent<ParticleSystem>();

        // With the default 30 s, timeTotal starts at 12 s, so the lifetimes begin at 0.4 of their
        // base, such as 0.64 s for the alpha fire.
        timeTotal = fireOutTime * start_fire_percent / 100;
        SetStartLifeTime(timeTotal / fireOutTime);
    }

    // Update is called once per frame
    void Update()
    {
        if (isPutOut)
            return;

        timeTotal += Time.deltaTime;

        changeFireInterval += Time.deltaTime;

        // The second condition forces one last update on the frame time runs out. That update uses
        // a ratio of at least 1, and no later frame changes it.
        if (changeFireInterval >= 1 || timeTotal >= fireOutTime)
        {
            SetStartLifeTime(timeTotal / fireOutTime);
            changeFireInterval = 0;
            if (timeTotal >= fireOutTime)
                isPutOut = true;
        }
    }

    private void PutOut()
    {
        SetStartLifeTime(0);
        isPutOut = true;
    }

    /// <summary>
    /// percent is a fraction that multiplies each base lifetime; passing 0 gives zero lifetimes.
    /// </summary>
    private void SetStartLifeTime(float percent)
    {
        Debug.Log(">>>>>percent:" + percent);
        psFireAlpha.startLifetime = startLifeTimeAlpha * percent;
        psFireAdd.startLifetime = startLifeTimeAdd * percent;
        psGlow.startLifetime = startLifeTimeGlow * percent;
        psSparks.startLifetime = startLifeTimeSparks * percent;
    }
}
