/*
 * Drives the game scripts through the stub engine and asserts on positions, shown pieces,
 * rigidbody settings and which objects remain. Each test starts from a fresh Program.Scene plus
 * one 0.02-second frame, then moves objects, sets Input or steps Engine.Frame. The helpers look up
 * masks by tag, the playable mask, objects with a given component and a mask's enabled pieces.
 * Carrier instantiates a non-playable mask copy holding one piece. Engine, Input and PlayerPrefs
 * are static, so their state carries between tests, apart from what Scene clears.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    public GameTests()
    {
        Program.Scene();
        Engine.Frame(0.02f);
    }

    private static GameObject[] Masks => GameObject.FindGameObjectsWithTag("Mask");
    private static GameObject Player => Masks.Single(mask => mask.GetComponent<PlayableManager>().playable);
    private static GameObject[] With<T>() => Engine.Objects.Where(o => o.GetComponent<T>() != null).ToArray();
    /// <summary>
    /// The result is in the order all, 1, 2. A mask missing one of these children makes Find return
    /// null and this throws.
    /// </summary>
    private static string[] Shown(GameObject mask) => new[] { "all", "1", "2" }.Where(piece => mask.transform.Find(piece).gameObject.GetComponent<SpriteRenderer>().enabled).ToArray();

    /// <summary>
    /// Each frame is a fixed 0.02 s, but the number of frames depends on real time, so the
    /// simulated time covered varies with machine speed. The loop stops early once done returns
    /// true.
    /// </summary>
    private static void Run(double seconds, Func<bool> done = null)
    {
        DateTime until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until && done?.Invoke() != true)
        {
            Engine.Frame(0.02f);
            System.Threading.Thread.Sleep(10);
        }
    }

    private static GameObject Carrier(bool playersKind, string piece, float y)
    {
        // This parses as (mask.name + "(Clone)" == Player.name) == playersKind. So true picks the
        // template the player was cloned from, and false picks the other one: a player named
        // "Sun(Clone)" with false picks Moon.
        GameObject prefab = With<GameManager>()[0].GetComponent<GameManager>().masks.First(mask => mask.name + "(Clone)" == Player.name == playersKind);
        // Instantiate adds the copy to Engine.Objects, so it takes part from the next frame on.
        PlayableManager carrier = GameObject.Instantiate(prefab, new Vector3(0, y), Quaternion.identity).GetComponent<PlayableManager>();
        carrier.playable = false;
        carrier.collectedPieces = new() { piece };
        return carrier.gameObject;
    }

    [Fact]
    public void RoundStart()
    {
        Assert.Equal((0f, 12f), (Player.transform.position.x, Player.transform.position.y));
        Assert.NotEqual("all", Assert.Single(Shown(Assert.Single(Masks))));
        Assert.Equal(1, PlayerPrefs.GetInt("playableExists"));
    }

    [Fact]
    public void FallingMasksButNoneWhileTenAreThere()
    {
        Player.transform.position.x = 20;
        // Two 1×1 colliders overlap only within 1 unit in x, so x 20 keeps the player clear of a
        // new mask in the -7 to 7 range checked below.
        Run(1.5, () => Masks.Length == 2);
        Assert.Equal(12f, Masks[1].transform.position.y);
        Assert.InRange(Masks[1].transform.position.x, -7f, 7f);
        Assert.NotEqual("all", Assert.Single(Shown(Masks[1])));
        for (int i = 0; i < 8; i++)
        {
            // Eight carriers plus the two masks make ten. At y 100 they touch nothing, and the run
            // checks that no eleventh mask appears.
            Carrier(true, "1", 100);
        }
        Run(1.2);
        Assert.Equal(10, Masks.Length);
    }

    [Fact]
    public void FallAndSpinAndThePlayersMaskRestsAtZero()
    {
        GameObject player = Player, other = Carrier(false, "1", 100);
        Engine.Frame(0.5f);
        Assert.Equal(0.15f, player.GetComponent<Rigidbody2D>().gravityScale);
        Assert.InRange(other.GetComponent<Rigidbody2D>().gravityScale, 0.1f, 0.4f);
        Assert.InRange(other.transform.eulerAngles.z, -25f, 25f);
        // With this single 9.5 s frame, the assertions expect exactly 20 degrees of spin and the
        // player's mask resting at y 0 as a Static body.
        Engine.Frame(9.5f);
        Assert.Equal(20f, player.transform.eulerAngles.z, 3);
        Assert.Equal((0f, RigidbodyType2D.Static), (player.transform.position.y, player.GetComponent<Rigidbody2D>().bodyType));
    }

    [Fact]
    public void CollectAPieceButNotFromAnotherKindNorOneHeld()
    {
        GameObject player = Player;
        player.transform.position.y = 5;
        string held = Shown(player)[0], missing = held == "1" ? "2" : "1";
        // Both carriers sit on the player at y 5, so they touch it in the next frame. Neither may
        // change the player's pieces.
        GameObject[] others = { Carrier(false, missing, 5), Carrier(true, held, 5) };
        Engine.Frame(0.02f);
        Assert.Equal(new[] { held }, Shown(player));
        GameObject carrier = Carrier(true, missing, 5);
        // At the end of Objects the player becomes the "later" object in Touch, and Touch sends to
        // the later object before the earlier one.
        Engine.Objects.Remove(player);
        Engine.Objects.Add(player); // so it is told first
        Engine.Frame(0.02f);
        Assert.Contains(missing, Shown(player));
        Assert.Contains(carrier, Engine.Objects);
        Run(0.3);
        // The two rejected carriers must survive the run while the collected carrier is gone.
        Assert.Equal(others, Masks.Intersect(others.Append(carrier)));
    }

    [Fact]
    public void CompleteTheMask()
    {
        GameObject player = Player;
        Engine.Frame(5);
        // A carrier at y 0 holding the missing piece completes the player's set.
        Carrier(true, Shown(player)[0] == "1" ? "2" : "1", 0);
        Engine.Frame(0.02f);
        Assert.Contains("all", Shown(player));
        Assert.Equal((RigidbodyType2D.Dynamic, 0.25f), (player.GetComponent<Rigidbody2D>().bodyType, player.GetComponent<Rigidbody2D>().gravityScale));
        // Player is looked up again here, so this checks whichever mask is playable now, not
        // necessarily player.
        Assert.Equal(12f, Player.transform.position.y);
    }

    [Fact]
    public void SparklesNearTheHeldMouse()
    {
        Input.mousePosition = new Vector3(300, 200);
        Engine.Frame(0.02f);
        Assert.Empty(With<SparkleManager>());
        Input.mouseButtons[0] = true;
        Engine.Frame(0.02f);
        Input.mouseButtons[0] = false;
        GameObject sparkle = Assert.Single(With<SparkleManager>());
        // The accepted box is the mouse position ±21 pixels, converted through the stub camera.
        Vector3 from = Camera.main.ScreenToWorldPoint(new Vector3(279, 179)), to = Camera.main.ScreenToWorldPoint(new Vector3(321, 221));
        Assert.InRange(sparkle.transform.position.x, from.x, to.x);
        Assert.InRange(sparkle.transform.position.y, from.y, to.y);
        Run(0.35);
        Assert.Empty(With<SparkleManager>());
    }

    [Fact]
    public void ForegroundLeavesOnlyAtTheDestroyer()
    {
        // Waits up to 5.2 s for the spawner's first foreground piece.
        Run(5.2, () => With<ForegroundManager>().Any());
        Transform piece = Assert.Single(With<ForegroundManager>()).transform;
        Assert.InRange(piece.position.x, -5f, 5f);
        Assert.Equal(14f, piece.position.y);
        Assert.InRange(piece.localScale.x, 1f, 2f);
        // Overlapping the player's mask must not remove the piece; only the destroyer's box,
        // reached at y -3, does.
        piece.position = Player.transform.position;
        Engine.Frame(0.02f);
        Assert.NotEmpty(With<ForegroundManager>());
        piece.position = new Vector3(0, -3);
        Engine.Frame(0.02f);
        Assert.Empty(With<ForegroundManager>());
    }

    [Fact]
    public void DestroyerRemovesAMaskWithoutAnException()
    {
        System.IO.StringWriter log = new();
        // Console output is captured because Send logs exceptions thrown in handlers through
        // Debug.Log instead of letting them propagate.
        Console.SetOut(log);
        // At y -2.5 the carrier is exactly at the destroyer's edge (1.5 × 2 = 3 is not below 3),
        // so it overlaps only after moving down.
        Carrier(false, "1", -2.5f);
        Engine.Frame(0.02f);
        Assert.Single(Masks);
        Assert.DoesNotContain("Exception", log.ToString());
    }
}
