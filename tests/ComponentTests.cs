/*
 * Exercises the game's HUD, timer, hint, camera shake, sprite animation and death-effect
 * components on the stub engine. Each test begins with TestGame.Start(null), builds most objects
 * inactive, hands the components their parts through Set and then activates them. The components
 * are then driven by direct calls, by events raised through EventManager, and by Engine.Step or
 * Engine.Run over game time. The assertions read back the visible state that is left behind: fill
 * amounts, texts, active flags, sprite frames, camera noise gain and which objects still exist.
 */
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's components through their public calls and events.
/// </summary>
public class ComponentTests
{
    /// <summary>
    /// Objects start inactive so a test can add components and pass in their parts before
    /// activating them. The RectTransform lets callers cast the transform, as the hint setup does.
    /// </summary>
    private static GameObject Inactive(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }

    [Fact]
    public void BarsTextsAndOverlayShowWhatTheyAreGiven()
    {
        TestGame.Start(null);
        GameObject go = Inactive("Hud");
        Image fill = go.AddComponent<Image>();
        TMP_Text text = go.AddComponent<TMP_Text>();
        ProgressBar progress = go.AddComponent<ProgressBar>().Set("_progressBar", fill).Set("_progressText", text);
        HealthBar health = go.AddComponent<HealthBar>().Set("_healthBar", fill);
        ScoreScript score = go.AddComponent<ScoreScript>().Set("_scoreText", text);
        go.SetActive(true);
        Engine.Step();

        // 3 of 4 fills 0.75 and shows "3/4", and 2f, above one, is expected to leave the bar full
        // at 1. Health of 50 out of 200 fills 0.25. The bars share one Image and one text, so each
        // check reads whichever component wrote last.
        progress.SetProgress(3, 4);
        Assert.Equal((0.75f, "3/4"), (fill.fillAmount, text.text));
        progress.SetProgress(2f);
        Assert.Equal(1f, fill.fillAmount);
        health.Initialize(200);
        health.UpdateHealth(50);
        Assert.Equal(0.25f, fill.fillAmount);
        // Kills worth 5 and 7 must give "SCORE: 12", so the score adds up across events rather
        // than showing only the last one.
        EventManager.Raise(new GameEvents.EnemyKilled(go, 5, 1));
        EventManager.Raise(new GameEvents.EnemyKilled(go, 7, 1));
        Assert.Equal("SCORE: 12", text.text);
        MaskImageOverlay overlay = go.AddComponent<MaskImageOverlay>();
        // The repeated read must return the very same material, so it is built once rather than on
        // every read.
        Assert.Equal(6, overlay.materialForRendering.GetInt("_StencilComp"));
        Assert.Same(overlay.materialForRendering, overlay.materialForRendering);
    }

    [Fact]
    public void TimersHintsShakesAndSpriteAnimationsRunOverGameTime()
    {
        TestGame.Start(null);
        GameObject go = Inactive("Timed");
        Image bar = go.AddComponent<Image>();
        Image flicker = Inactive("Flicker").AddComponent<Image>();
        GameTimer timer = go.AddComponent<GameTimer>()
            .Set("_progressBar", go.AddComponent<ProgressBar>().Set("_progressBar", bar)).Set("_flickerProgressBar", flicker);
        RectTransform hint = (RectTransform)Inactive("Hint").transform;
        hint.sizeDelta = new Vector2(200f, 50f);
        go.AddComponent<HintButton>().Set("_rectTransform", hint).Set("_tapLeft", true);
        var camera = go.AddComponent<CinemachineCamera>();
        var noise = go.AddComponent<CinemachineBasicMultiChannelPerlin>();
        CameraShake shake = go.AddComponent<CameraShake>().Set("_cinemachineCamera", camera);
        SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
        Sprite[] frames = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
        AnimateSprite anim = go.AddComponent<AnimateSprite>().Set("_spritesRenderer", sprite).Set("_sprites", frames).Set("_loop", false).Set("_frameDuration", 0.1f);
        bool expired = false;
        EventManager.EventDelegate<GameEvents.TimeExpired> onExpired = (e, t) => expired = true;
        EventManager.AddListener(onExpired);
        go.SetActive(true);
        Engine.Step();

        // A 1 s timer, run while a COLLIDE step is raised, is expected to show the flicker image
        // at once.
        timer.Setup(1f);
        timer.Run();
        EventManager.Raise(new GameEvents.MovedStep(GameEvents.MovedStep.StepResult.COLLIDE));
        Assert.True(flicker.gameObject.activeSelf);
        EventManager.Raise(new GameEvents.GameStarted());
        // After 0.5 s the bar is expected near half (0.4 to 0.6) and the shake gain near 1. The
        // hint should be shown and slid left past -10. The non-looping three-frame animation, at
        // 0.1 s per frame, should be held on its last frame.
        shake.DoShake(1f, 2f);
        Engine.Run(0.5f);
        Assert.InRange(bar.fillAmount, 0.4f, 0.6f);
        Assert.True(flicker.gameObject.activeSelf);
        Assert.InRange(noise.AmplitudeGain, 0.8f, 1.2f);
        Assert.True(hint.gameObject.activeSelf && hint.anchoredPosition.x < -10f);
        Assert.Same(frames[2], sprite.sprite);
        Assert.False(expired);

        // Another 0.7 s brings the total to 1.2 s, past the 1 s timer, so TimeExpired must have
        // fired. The flicker is hidden, the noise gain is back to 0 and the finished animation has
        // disabled its renderer. The listener is removed so it does not outlive the test.
        Engine.Run(0.7f);
        EventManager.RemoveListener(onExpired);
        Assert.True(expired);
        Assert.False(flicker.gameObject.activeSelf);
        Assert.Equal(0f, noise.AmplitudeGain);
        Assert.False(sprite.enabled);
        // Play, Stop, Play and then 0.15 s lands on frame 1 (0.15 / 0.1 = 1.5), so a replay counts
        // again from frame 0.
        anim.Play();
        anim.Stop();
        anim.Play();
        Engine.Run(0.15f);
        Assert.Same(frames[1], sprite.sprite);
        // The first tap is expected to hide the hint.
        EventManager.Raise(new GameEvents.FirstTap());
        Assert.False(hint.gameObject.activeSelf);
    }

    [Fact]
    public void EffectsSpawnRemoveAndShiftColours()
    {
        TestGame.Start(null);
        // The prefab is cloned and the clone is switched off to act as an inactive template.
        // Copies spawned from it carry a second "(Clone)" in their names.
        GameObject spark = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Footprint"));
        spark.SetActive(false);
        GameObject owner = new GameObject("Owner");
        owner.AddComponent<DeathEffect>()._spawnPrefab = spark;
        GameObject timed = Inactive("Timed");
        timed.AddComponent<TimedDeathEffect>().SetTime(0.1f);
        timed.SetActive(true);
        var texture = new Texture2D(2, 1);
        texture.SetPixels(new[] { new Color(1f, 0f, 0f), new Color(1f, 0f, 1f) });
        SpriteRenderer sprite = owner.AddComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Create(texture, new Rect(0, 0, 2, 1), Vector2.zero);
        ColorShiftScript shift = owner.AddComponent<ColorShiftScript>().Set("_sprites", new[] { sprite });
        AIController enemy = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Enemy"), new Vector3(10f, 10f, 0f), Quaternion.identity).GetComponent<AIController>();

        // Each shift starts from the original pixels rather than compounding. Red at hue 0 plus
        // 0.5 gives cyan (0,1,1), and magenta at 5/6 plus 0.5 wraps to 1/3, green (0,1,0), even
        // after two calls.
        shift.SetHueRot(0.5f);
        Sprite firstShift = sprite.sprite;
        shift.SetHueRot(0.5f);
        Assert.Equal(new[] { new Color(0f, 1f, 1f), new Color(0f, 1f, 0f) }, sprite.sprite.texture.GetPixels());
        // The second call destroys the first shifted sprite and its texture, so both compare equal
        // to null.
        Assert.True(firstShift == null && firstShift.texture == null);
        // The pickups are spawned before the enemy is switched off, and a scrap is expected within
        // 1 unit of the enemy at (10, 10).
        enemy.SpawnPickups();
        enemy.gameObject.SetActive(false);
        Assert.Contains(Engine.Objects, go => go.name == "Scrap(Clone)" && Vector3.Distance(go.transform.position, enemy.transform.position) <= 1f);
        // OnDeath must have removed the owner by the next step and spawned exactly one copy of the
        // template.
        owner.GetComponent<DeathEffect>().OnDeath();
        Engine.Step();
        Assert.True(owner == null);
        Assert.Equal(1, Engine.Objects.Count(go => go.name == "Footprint(Clone)(Clone)"));
        // After 1.1 s the object timed at 0.1 s is gone, and the spawned footprint copy is
        // expected to be gone as well.
        Engine.Run(1.1f);
        Assert.True(timed == null);
        Assert.DoesNotContain(Engine.Objects, go => go.name == "Footprint(Clone)(Clone)");
    }
}
