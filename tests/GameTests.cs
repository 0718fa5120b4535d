/*
 * Plays a small crab-and-shell game scene through text commands and engine steps and checks what
 * it does over simulated time. Each test gets a freshly built scene and a fresh writer that
 * captures all console output, where the game's "sound: …" lines and click logs are searched.
 * Private state is read and set by name through reflection, so renaming a field in the game breaks
 * these tests at run time rather than at compile time. Timing checks bracket each event with one
 * wait just before it and one just after.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine world is shared state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the start's scene through its typed commands and the frame step.
public class GameTests
{
    /// <summary>
    /// A new test class instance is made for each test in xUnit, so each test starts with an empty
    /// writer.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Redirected before the scene is built so anything printed during building also lands in
        // this test's writer.
        Console.SetOut(output);
        Game.Build(1);
        // The list of shells available is static, so it outlives a scene.
        Available.Clear();
    }

    /// <summary>
    /// Reads the private static list by reflection; a renamed field makes GetField return null and
    /// the property throw.
    /// </summary>
    static List<Shell> Available => (List<Shell>)typeof(CrabManager).GetField("availableShells", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    /// <summary>
    /// Re-read on every use, so counts reflect the scene at the moment of the call.
    /// </summary>
    static List<CrabLogic> Crabs => Game.Get<List<CrabLogic>>(Object.FindObjectOfType<CrabManager>(), "crabs");
    static CrabState State(CrabLogic crab) => Game.Get<CrabState>(crab, "currentState");
    static Image Bar(CrabLogic crab) => Game.Get<Image>(crab, "timeBar");

    static void Run(params string[] lines)
    {
        lines.ToList().ForEach(Game.Command);
    }

    /// <summary>
    /// Checks done before each step, so nothing is stepped if it already holds; t grows by
    /// Time.deltaTime per step, and the test fails once t reaches seconds without done becoming
    /// true.
    /// </summary>
    static void StepUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; !done(); t += Time.deltaTime)
        {
            Assert.True(t < seconds, "timed out");
            Engine.Step();
        }
    }

    [Fact]
    public void CrabsSpawnOnTheGroundAtTheRateTheCrabsAndShellsGive()
    {
        // The checks bracket spawn times: the first crab between 9.9 and 10.1 s, the third between
        // 39.8 and 40.2 s, the fourth between 49.9 and 50.3 s.
        Run("wait 9.9");
        Assert.Empty(Crabs);
        Assert.Contains("sound: Music", output.ToString());
        Run("wait 0.2");
        CrabLogic crab = Assert.Single(Crabs);
        Vector3 position = crab.transform.position;
        Assert.True(position.y == 0 && Math.Abs(position.x) <= 4 && Math.Abs(position.z) <= 3);
        Assert.Equal("Canvas", Bar(crab).transform.parent.gameObject.name);
        Assert.Equal(position + Vector3.up * 0.15f, Bar(crab).transform.position);
        Assert.NotNull(crab.GetComponentInChildren<ParticleAutoDestroy>());
        // One crab keeps the rate; two crabs halve it.
        Run("wait 9.8");
        Assert.Single(Crabs);
        Run("wait 0.2", "wait 19.7");
        Assert.Equal(2, Crabs.Count);
        Run("wait 0.4");
        Assert.Equal(3, Crabs.Count);
        // Three shells double it; these lie off the navmesh, so no crab takes them.
        Shell prefab = Game.Get<Shell>(Object.FindObjectOfType<ShellPlaceLogic>(), "_prefab");
        for (int i = 0; i < 3; i++)
        {
            // Placed at (50, 0, 50), far from the spawn area of |x| ≤ 4 and |z| ≤ 3 checked above.
            CrabManager.AddShell(Object.Instantiate(prefab, new Vector3(50, 0, 50), Quaternion.identity));
        }
        Run("wait 9.7");
        Assert.Equal(3, Crabs.Count);
        Run("wait 0.4");
        Assert.Equal(4, Crabs.Count);
    }

    [Fact]
    public void ACrabWaitsWalksToAWanderPointAndWaitsAgain()
    {
        Run("wait 10.1");
        CrabLogic crab = Crabs[0];
        NavMeshAgent agent = crab.GetComponent<NavMeshAgent>();
        Assert.False(agent.hasPath);
        Run("wait 1");
        Assert.True(agent.hasPath);
        // The wait time stays 1 while the crab walks; a new value appears only when it arrives.
        StepUntil(() => crab.currentWaitTime != 1, 30);
        Assert.Equal(agent.destination, crab.transform.position);
        Assert.InRange(crab.currentWaitTime, 2, 4);
        // Waits 0.1 s less than the new wait time and then 0.2 s more, so the path must start
        // within that window.
        Run($"wait {crab.currentWaitTime - 0.1f}");
        Assert.False(agent.hasPath);
        Run("wait 0.2");
        Assert.True(agent.hasPath);
    }

    [Fact]
    public void ACrabWithoutAShellDiesAfterTimeToDieAndItsBarGoes()
    {
        Run("wait 10.1");
        CrabLogic crab = Crabs[0];
        Image bar = Bar(crab);
        // Thirty seconds into a sixty-second life, the bar is about half full.
        Run("wait 30");
        Assert.InRange(bar.fillAmount, 0.49f, 0.52f);
        // The expected colour is recomputed from the current Time.time, so the test needs exact
        // equality, not a range.
        Assert.Equal(Color.Lerp(Game.Get<Color>(crab, "GrowColor"), Color.red, Mathf.PingPong(Time.time, 1)), bar.color);
        Run("wait 29.8");
        // Relies on the object's bool conversion turning false once it is destroyed.
        Assert.True(crab);
        Assert.DoesNotContain("sound: Death", output.ToString());
        Run("wait 0.2");
        Assert.False(crab);
        Assert.Contains("sound: Death", output.ToString());
        Assert.False(bar);
        // The burst outlives the crab, where it died.
        Assert.True(Vector3.Distance(crab.transform.position, Object.FindObjectOfType<ParticleAutoDestroy>().transform.position) < 0.05f);
    }

    [Fact]
    public void AudioManagerPlaysThroughPooledSourcesAndNothingWithoutClips()
    {
        AudioManager audio = AudioManager.Instance;
        // Indexing by (int)Sound.Walk assumes the list is ordered like the enum; with no clips,
        // playing Walk must take no source.
        Game.Get<List<AudioManager.SoundList>>(audio, "_audio")[(int)Sound.Walk] = new AudioManager.SoundList { Sound = Sound.Walk, AudioClips = new AudioClip[0] };
        HashSet<AudioSource> playing = Game.Get<HashSet<AudioSource>>(audio, "_currentSources");
        audio.PlayAudio(Sound.Walk);
        Assert.Empty(playing);
        audio.PlayAudio(Sound.Pop);
        audio.PlayAudio(Sound.Grow);
        AudioSource[] sources = playing.ToArray();
        Assert.Equal(2, sources.Length);
        // Carriage returns are stripped so the exact match holds whatever newline the platform
        // writes.
        Assert.Equal("sound: Pop\nsound: Grow\n", output.ToString().Replace("\r", ""));
        Run("wait 1.1");
        audio.PlayAudio(Sound.Death);
        // After 1.1 s both earlier sources are finished, so Death reuses one of them and the other
        // stays queued.
        Assert.Contains(Assert.Single(playing), sources);
        Assert.Single(Game.Get<Queue<AudioSource>>(audio, "_audioSources"));
    }

    [Fact]
    public void ACrabChirpsAfterItsDelay()
    {
        Run("wait 10.1");
        AudioSource voice = Crabs[0].GetComponent<AudioSource>();
        // Forcing size 2 sets both the chirp delay, between 3.9 and 8.1 s, and the pitch of 1.2.
        Crabs[0].sizeIndex = 2;
        Run("wait 3.9");
        Assert.DoesNotContain("sound: Chirp", output.ToString());
        Run("wait 4.2");
        Assert.Contains("sound: Chirp", output.ToString());
        Assert.Contains(voice.clip, Game.Get<AudioClip[]>(Crabs[0].GetComponent<CrabAudio>(), "clips"));
        Assert.Equal(1.2f, voice.pitch, 3);
    }

    [Fact]
    public void TheChestOpensAndClosesWithItsParticles()
    {
        ChestController chest = Object.FindObjectOfType<ChestController>();
        Animator animator = chest.GetComponent<Animator>();
        ParticleSystem particles = chest.GetComponent<ParticleSystem>();
        Run("wait 4.9");
        // The chest opens between 4.9 and 5.2 s and closes by 10.3 s.
        Assert.False(animator.GetBool("IsOpen") || particles.IsAlive());
        Run("wait 0.3");
        Assert.True(animator.GetBool("IsOpen") && particles.IsAlive());
        Run("wait 5.1");
        Assert.False(animator.GetBool("IsOpen") || particles.IsAlive());
    }

    [Fact]
    public void TheCausticsShowTheTextureForTheTime()
    {
        CausticsProjector caustics = Object.FindObjectOfType<CausticsProjector>();
        Run("wait 2.36");
        // Between 2.36 and 2.46 s the frame wraps from texture 7 back to texture 0.
        Assert.Same(caustics.causticsTextures[7], caustics.GetComponent<Projector>().material.GetTexture("_MainTex"));
        Run("wait 0.1");
        Assert.Same(caustics.causticsTextures[0], caustics.GetComponent<Projector>().material.GetTexture("_MainTex"));
    }

    [Fact]
    public void EnableRandomLeavesExactlyOneVariantOn()
    {
        EnableRandom decoration = Object.FindObjectOfType<EnableRandom>();
        GameObject[] variants = Game.Get<GameObject[]>(decoration, "gameObjects");
        Assert.Single(variants, v => v.activeSelf);
        // Forcing every variant on, then disabling and re-enabling the parent, must leave exactly
        // one variant on again.
        variants.ToList().ForEach(v => v.SetActive(true));
        decoration.gameObject.SetActive(false);
        decoration.gameObject.SetActive(true);
        Assert.Single(variants, v => v.activeSelf);
    }

    [Fact]
    public void AFinishedBubbleBurstRemovesItself()
    {
        Run("wait 10.1");
        ParticleSystem burst = Crabs[0].GetComponentInChildren<ParticleSystem>();
        Assert.True(burst.IsAlive());
        Run("wait 1");
        Assert.False(burst);
    }

    [Fact]
    public void PressHoldMoveAndReleasePlaceAShellOfTheHeldSize()
    {
        // Pixel (400, 300) is the screen centre, so the ray falls straight down at the camera's x
        // and z.
        Run("press 400 300");
        Shell shell = Object.FindObjectOfType<Shell>();
        Assert.Equal(new Vector3(0, 0.5f, 0), shell.transform.position);
        Run("wait 1.5", "move 460 300");
        // Sixty pixels to the right must span one world unit, which is ScreenPointToRay's scale of
        // 2 × 5 / 600 when orthographicSize is 5.
        Assert.Equal(1, shell.transform.position.x, 3);
        Assert.True(shell.transform.localScale.x > 0.23f);
        Run("release");
        Assert.Equal(1, shell.SizeIndex);
        Assert.False(shell.GetComponent<Light>().enabled);
        Assert.Same(shell, Assert.Single(Available));
        // Held past the largest size, it stays the largest.
        Run("press 130 300", "wait 7", "release");
        Assert.Equal(4, Available[1].SizeIndex);
    }

    [Fact]
    public void CancelRemovesThePreviewAndAnOverlappingOneTurnsRedAndIsNotPlaced()
    {
        Run("press 400 300", "wait 0.5", "cancel");
        Assert.Null(Object.FindObjectOfType<Shell>());
        // A second press over the shell already placed at the centre makes a preview that overlaps
        // it.
        Run("press 400 300", "wait 5", "release", "wait 1", "press 400 300", "wait 0.1");
        Shell preview = Game.Get<Shell>(Object.FindObjectOfType<ShellPlaceLogic>(), "_currentShell");
        Assert.Equal(Color.red, preview.GetComponent<Renderer>().material.color);
        Run("release");
        Assert.False(preview);
        Assert.Single(Available);
    }

    [Fact]
    public void CrabsChaseTheShellAndTheFirstThereWearsIt()
    {
        // By 20.1 s two crabs exist, and both must switch to chasing once the shell is placed.
        Run("wait 20.1", "press 400 300", "wait 1.5", "release", "wait 0.4");
        CrabLogic[] crabs = Crabs.ToArray();
        Shell shell = Assert.Single(Available);
        Assert.All(crabs, c => Assert.Equal(CrabState.ChaseShell, State(c)));
        Assert.Equal(2f, crabs[0].GetComponent<NavMeshAgent>().speed);
        StepUntil(() => shell.HasCrab, 10);
        CrabLogic wearer = crabs.Single(c => !c.NeedsShell);
        Assert.Contains("sound: Attach", output.ToString());
        Assert.Equal(Game.Get<Color>(wearer, "GrowColor"), Bar(wearer).color);
        Assert.Empty(Available);
        Run("wait 0.5");
        Assert.All(crabs, c => Assert.NotEqual(CrabState.ChaseShell, State(c)));
        // The worn shell sits at the wearer's local point (0, 1, -0.45), checked within 0.05
        // units.
        Assert.True(Vector3.Distance(wearer.transform.TransformPoint(new Vector3(0, 1, -0.45f)), shell.transform.position) < 0.05f);
    }

    [Fact]
    public void AWearerGrowsOutgrowsItsShellAndDiesOfOldAge()
    {
        Run("wait 10.1");
        // A huge interval stops further spawns, so this crab is the only one.
        Game.Set(Object.FindObjectOfType<GameManager>(), "crabSpawnIntervals", 1000f);
        CrabLogic crab = Crabs[0];
        crab.timeToGrow = 2;
        Run("press 400 300", "wait 1.5", "release");
        Shell small = Available[0];
        StepUntil(() => output.ToString().Contains("sound: Grow"), 15);
        Run("wait 0.5");
        // Half a second into growing, the scale lies between its old and new size; after 1.1 s it
        // reaches 0.15.
        Assert.InRange(crab.transform.localScale.x, 0.135f, 0.149f);
        Run("wait 0.6");
        Assert.Equal(0.15f, crab.transform.localScale.x);
        StepUntil(() => crab.NeedsShell, 2);
        Assert.Equal(2, crab.sizeIndex);
        Assert.Contains("sound: Pop", output.ToString());
        Assert.Equal(Game.Get<Color>(crab, "DeathColor"), Bar(crab).color);
        Assert.Contains(small, Available);
        // The popped shell is too small for it now; the largest is worn until the crab dies of old age.
        Run("wait 0.5");
        Assert.True(crab.NeedsShell && State(crab) != CrabState.ChaseShell);
        // The largest shell is placed 4.5 units left, away from the popped small one.
        Run("press 130 300", "wait 6", "release");
        Shell large = Available.Single(s => s != small);
        StepUntil(() => !crab, 30);
        Assert.Contains("sound: Death", output.ToString());
        Assert.False(large.HasCrab);
        Assert.Contains(large, Available);
    }

    [Fact]
    public void AnUnwornShellDisappearsAfter120Seconds()
    {
        Game.Set(Object.FindObjectOfType<GameManager>(), "crabSpawnIntervals", 1000f);
        // With no wait between press and release, the smallest shell is placed.
        Run("press 400 300", "release");
        Shell shell = Assert.Single(Available);
        // The shell must survive 119.8 s and be gone by 120.2 s.
        Run("wait 119.8");
        Assert.True(shell);
        Run("wait 0.4");
        Assert.False(shell);
        Assert.Empty(Available);
    }

    [Fact]
    public void AClickOnACrabLogsIt()
    {
        Run("wait 10.1");
        // WorldToScreenPoint inverts ScreenPointToRay, so pressing that pixel casts a ray straight
        // down onto the crab.
        Vector3 pixel = Object.FindObjectOfType<Camera>().WorldToScreenPoint(Crabs[0].transform.position);
        Run($"press {pixel.x} {pixel.y}");
        Assert.Contains("Crab(Clone) was clicked", output.ToString());
    }

    [Fact]
    public void AnUnknownOrIncompleteCommandIsReportedAndSkipped()
    {
        Run("jump", "press 400", "wait");
        // Splitting on the message gives one more piece than its count, hence the minus one; time
        // stays 0 because no wait ran.
        Assert.Equal(3, output.ToString().Split("unknown or incomplete command").Length - 1);
        Assert.Equal(0, Time.time);
    }
}
