/*
 * Builds a small scene on the stub engine and runs it for fifteen seconds of wall-clock time,
 * printing a text snapshot of every placed object once per second. Scene puts the camera,
 * managers, spawner and destroyer into Engine.Objects through Place. The Sun and Moon masks, the
 * sparkle and the foreground are built but never placed, and are handed to the managers as fields.
 * Each frame, Main sets the simulated mouse button, pulls the masks named like the player toward
 * the player's x, and then calls Engine.Frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene();
        DateTime start = DateTime.Now;
        // deltaTime is always assigned before its first use. Because it is the elapsed real time
        // minus seconds, adding it back makes seconds equal the elapsed time, so sleep overruns
        // never add up to drift.
        for (float seconds = 0, deltaTime; seconds < 15; seconds += deltaTime)
        {
            System.Threading.Thread.Sleep(20);
            deltaTime = (float)(DateTime.Now - start).TotalSeconds - seconds;
            // This simulates holding the left button from two to four seconds.
            Input.mouseButtons[0] = seconds > 2 && seconds < 4;
            GameObject[] masks = GameObject.FindGameObjectsWithTag("Mask");
            GameObject player = masks.FirstOrDefault(mask => mask.GetComponent<PlayableManager>().playable);
            // If no mask is playable, player?.name is null and no mask's name matches, so player
            // is never dereferenced. Each step is capped at 4 units per second: with deltaTime
            // 0.02, a mask 3 units left of the player moves 0.08, and the player itself moves 0.
            foreach (GameObject mask in masks.Where(mask => mask.name == player?.name))
            {
                mask.transform.position.x += Math.Clamp(player.transform.position.x - mask.transform.position.x, -4 * deltaTime, 4 * deltaTime);
            }
            Engine.Frame(deltaTime);
            // Prints on the first frame and whenever this frame crosses a whole second. For
            // example, seconds 1.99 plus deltaTime 0.02 gives 2 > 1, which prints "--- 2 s".
            if (seconds == 0 || (int)(seconds + deltaTime) > (int)seconds)
            {
                Console.WriteLine($"--- {seconds + deltaTime:F0} s");
                foreach (Transform shown in Engine.Objects.Select(o => o.transform))
                {
                    // Collects the enabled sprites of the direct children and then of the object
                    // itself. The ?. skips parts that have no SpriteRenderer.
                    var sprites = Enumerable.Range(0, shown.childCount).Select(shown.GetChild).Append(shown).Select(part => part.gameObject.GetComponent<SpriteRenderer>()).Where(r => r?.enabled == true);
                    Console.WriteLine($"{shown.gameObject.name} at {shown.position} turned {shown.eulerAngles.z:F0} shows [{string.Join(", ", sprites.Select(r => r.sprite.name))}]"
                        + (shown.gameObject.GetComponent<PlayableManager>()?.playable == true ? " <- the player's" : ""));
                }
            }
        }
    }

    public static void Scene()
    {
        // Clearing first lets Scene be called again, as each test does, without doubling the
        // objects.
        Engine.Objects.Clear();
        // The tag is what lets Camera.main find this camera.
        Place(5, "Main Camera", typeof(Camera)).tag = "MainCamera";
        // Mask does not call Place, so these masks are not in Engine.Objects and get no engine
        // messages. The tests instantiate copies of them instead.
        Place(0, "GameManager", typeof(GameManager)).GetComponent<GameManager>().masks = new List<GameObject> { Mask("Sun"), Mask("Moon") };
        InteractionManager interaction = Place(0, "InteractionManager", typeof(InteractionManager)).GetComponent<InteractionManager>();
        interaction.particle = new GameObject("Sparkle", typeof(SpriteRenderer), typeof(SparkleManager));
        interaction.particleSprites = Sprites("star", "dot");
        ForgroundSpawnerManager spawner = Place(14, "ForegroundSpawner", typeof(ForgroundSpawnerManager)).GetComponent<ForgroundSpawnerManager>();
        spawner.foreground = new GameObject("Foreground", typeof(SpriteRenderer), typeof(ForegroundManager), typeof(Rigidbody2D), typeof(Collider2D));
        spawner.foreground.GetComponent<Collider2D>().isTrigger = true;
        spawner.foregroundSprites = Sprites("leaf", "petal");
        GameObject destroyer = Place(-4, "Destroyer", typeof(DestroyerManager), typeof(Collider2D));
        destroyer.tag = "Destroyer";
        // Under Touch's overlap test, a default 1×1 collider meets this 40×2 box at y -4 only when
        // its centre is less than 1.5 away vertically and 20.5 away horizontally. For example, y
        // -3 overlaps and y -2.5 does not.
        destroyer.GetComponent<Collider2D>().size = new Vector3(40, 2);
    }

    private static GameObject Mask(string name)
    {
        GameObject mask = new GameObject(name, typeof(PlayableManager), typeof(Rigidbody2D), typeof(Collider2D));
        mask.tag = "Mask";
        foreach (string piece in new[] { "all", "1", "2" })
        {
            GameObject child = new GameObject(piece, typeof(SpriteRenderer));
            // Each piece gets a sprite named after the mask and the piece, such as "Sun 1". The
            // children are reachable only through the mask's transform.
            child.GetComponent<SpriteRenderer>().sprite = Sprites(name + " " + piece)[0];
            child.transform.SetParent(mask.transform);
        }
        return mask;
    }

    private static GameObject Place(float y, string name, params Type[] components)
    {
        GameObject made = new GameObject(name, components);
        made.transform.position = new Vector3(0, y);
        Engine.Objects.Add(made);
        return made;
    }

    /// <summary>
    /// Each call makes new Sprite objects, so no two renderers share one.
    /// </summary>
    private static List<Sprite> Sprites(params string[] names) => names.Select(name => new Sprite { name = name }).ToList();
}
