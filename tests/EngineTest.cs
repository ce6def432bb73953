using System;
using System.IO;
using Ex;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world and reads what the game writes to the console.
public abstract class EngineTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter output = new StringWriter();

    protected EngineTest()
    {
        Engine.Reset();
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            GameScene.Execute(command);
        }
    }

    protected static string ActiveStates()
    {
        var names = "";
        for (GameState state = Find<SceneStateManager>(); (state = state?.ActivatedState) != null;)
        {
            names += "/" + state.name;
        }
        return names;
    }

    protected static void StepUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (int frame = 0; !condition(); ++frame)
        {
            Assert.True(frame < maxFrames, "still waiting after " + maxFrames + " frames");
            Engine.Step();
        }
    }

    Floor previous;
    Floor landed;
    bool tapped;

    // Plays on for a number of floors as a player would, tapping once for each floor after which the path turns:
    // early in the roll from that floor, or late in the roll onto it.
    protected void Steer(int floors, bool late)
    {
        for (int count = 0; count < floors; Engine.Step())
        {
            var cube = Find<CubeRoll>();
            if (cube.collidedFloor != landed)
            {
                previous = landed;
                landed = cube.collidedFloor;
                tapped = false;
                ++count;
            }
            var from = late ? landed : previous;
            var corner = late ? landed?.nextFloor : landed;
            if (from != null && corner?.nextFloor != null && !tapped && cube.isRoll && (0.5f <= cube.rollWeight) == late
                && Vector3.Dot(Direction(from, corner), Direction(corner, corner.nextFloor)) < 0.5f)
            {
                tapped = true;
                Engine.Press("Fire1");
            }
        }
    }

    static Vector3 Direction(Floor from, Floor to)
    {
        return (to.transform.position - from.transform.position).normalized;
    }
}
