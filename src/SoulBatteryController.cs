/*
 * Drives a trapped figure that flickers with the camera's weave factor and plays a help animation
 * on a timer while the player stays in its trigger. Once activated, it runs a steam, escape and
 * fade sequence alongside a delayed sound fade. Start must run before Update because it caches the
 * weave component and the model's starting color. Activate sets freed, which stops further help
 * sequences, and starts two coroutines that both write the loop volume.
 */
using UnityEngine;
using System.Collections;

public class SoulBatteryController : Activateable
{
    public AudioSource loop;
    public AudioSource free;

    public Renderer guy;

    public ParticleEmitter bubbleParticles;
    public ParticleEmitter[] steamStreams;
    public float delayAfterSteam = 2f;     // how long after steam the light starts coming
    public float steamDuration = 1f;   // how long the steam lasts

    private PlaneWeave weave;

    // Time until help sequence triggers
    const float HELP_SEQUENCE_INTERVAL = 10;
    float helpSequenceTimer;
    Color baseColor;
    bool freed, beganFading;

    void Start()
    {
        loop.Play();

        weave = Camera.main.GetComponent<PlaneWeave>();
        baseColor = guy.material.color;
    }

    public override void Activate()
    {
        freed = true;

        StartCoroutine(FadeGuyOut());
        StartCoroutine(FadeScreamOut());

        base.Activate();
    }

    ParticleRenderer[] GetLightningParticles()
    {
        LightningBolt[] bolts = GetComponentsInChildren<LightningBolt>();
        ParticleRenderer[] result = new ParticleRenderer[bolts.Length];

        for (int i = 0; i < bolts.Length; i++)
            result[i] = bolts[i].GetComponent<ParticleRenderer>();

        return result;
    }

    public void Update()
    {
        // The flicker scales the base alpha by three times WeaveFactor, clamped to 0 to 1, so a
        // factor of 0.2 shows 60 percent. Once FadeGuyOut sets beganFading, it takes over the
        // alpha and this stops writing it.
        if (!beganFading) {
            // Flicker the model
            guy.material.color = new Color(baseColor.r, baseColor.g, baseColor.b, baseColor.a * Mathf.Clamp01(weave.WeaveFactor * 3));
        }
    }

    IEnumerator FadeGuyOut()
    {
        // Go steam
        foreach (var emitter in steamStreams)
            emitter.emit = true;
        yield return new WaitForSeconds(steamDuration);
        foreach (var emitter in steamStreams)
            emitter.emit = false;

        yield return new WaitForSeconds(delayAfterSteam);

        // Play the escape
        free.Play();
        animation.CrossFade("Free");

        yield return new WaitForSeconds(1.7f);

        if (bubbleParticles)
            bubbleParticles.emit = false;

        ParticleRenderer[] lightningEmitters = GetLightningParticles();

        // Fade in a weird way
        Color[] lightningColors = new Color[lightningEmitters.Length];

        for (int i = 0; i < lightningEmitters.Length; i++)
        {
            // The original tint colors are saved first, so each frame's alpha is computed from
            // them and not from an already faded value.
            lightningColors[i] = lightningEmitters[i].material.GetColor("_TintColor");
        }

        const float time = 2.5f;

        beganFading = true;

        // elapsed is clamped to time, so the loop exits once it reaches 2.5. Each frame multiplies
        // the alphas by 1 - elapsed / time, which is 0.6 at elapsed 1.
        for (float elapsed = 0.0f; elapsed < time; elapsed = Mathf.Min(elapsed + Time.deltaTime, time))
        {
            Material material = guy.material;
            material.color = new Color(
                baseColor.r, baseColor.g, baseColor.b,
                (1 - elapsed / time) * baseColor.a * Mathf.Clamp01(weave.WeaveFactor * 3));

            // Lightning particles scale with the guy
            for (int i = 0; i < lightningEmitters.Length; i++)
            {
                Material lightningMaterial = lightningEmitters[i].material;
                lightningMaterial.SetColor("_TintColor", new Color(
                    lightningColors[i].r, lightningColors[i].g, lightningColors[i].b, 
                    lightningColors[i].a * (1 - elapsed / time)));
            }

            // Have sound fade out as a signal
            loop.volume = Mathf.Lerp(1f, 0f, elapsed / time);

            yield return 0;
        }

        loop.Stop();
    }

    IEnumerator FadeScreamOut()
    {
        // Wait for guy to fade out
        yield return new WaitForSeconds(2.5f);

        const float time = 2;
	
		// Both this loop and the one in FadeGuyOut write loop.volume each frame, and each ends by
		// stopping loop.
		for (float elapsed = 0.0f ;  elapsed < time; elapsed = Mathf.Min(elapsed + Time.deltaTime, time))
		{
            // Have sound fade out as a signal
            loop.volume = Mathf.Lerp(1f, 0f, elapsed / time);

            yield return 0;
		}

        loop.Stop();
    }

    void OnTriggerStay(Collider c)
    {
        if (!freed && c.gameObject.tag == "Player") {
            // Do a help me sequence if the player is in range
            if (MathEx.CountDown(ref helpSequenceTimer)) {
                helpSequenceTimer = HELP_SEQUENCE_INTERVAL;

                animation.CrossFade("HelpMe");
                animation.CrossFadeQueued("Cycle");
            }
        }
    }
}
