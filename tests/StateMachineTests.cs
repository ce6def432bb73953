/*
 * Tests GameState trees and GameObjectPool through their public calls. Recorder subclasses write
 * each callback into one shared log, which is cleared before each checked stretch so the expected
 * sequence can be compared exactly. Trees are built inside Engine.Build and then stepped, checking
 * which state is active, the callback order, sibling moves by next, previous, type, name and id,
 * destruction on deactivation, and switching from Update or LateUpdate.
 */
using System.Collections.Generic;
using System.Linq;
using Ex;
using UnityEngine;
using Xunit;

public class StateMachineTests : EngineTest
{
    class Recorder : GameState
    {
        /// <summary>
        /// Static, so all Recorder instances append to one list.
        /// </summary>
        public static List<string> log = new List<string>();

        public override void OnStateActive() { log.Add(name + " active"); }
        public override void OnStatePreUpdateFirst() { log.Add(name + " pre"); }
        public override void OnStateUpdate() { log.Add(name + " update"); }
        public override void OnStatePostUpdateFirst() { log.Add(name + " post"); }
        public override void OnStateDeactive() { log.Add(name + " deactive"); }
    }

    class Other : Recorder
    {
    }

    class Switcher : Recorder
    {
        public bool late;

        /// <summary>
        /// Moves to the Other sibling from Update or from LateUpdate, depending on late.
        /// </summary>
        public override void OnStateUpdate() { if (!late) { ActiveSiblingState<Other>(); } }
        public override void OnStateLateUpdate() { if (late) { ActiveSiblingState<Other>(); } }
    }

    [Fact]
    public void RootActivatesFirstBranchThenStatesMoveAlongAndCallbacksComeInOrder()
    {
        Recorder root = null, a = null, a1 = null, a2 = null;
        Other b = null;
        Engine.Build(() =>
        {
            root = GameScene.State<Recorder>("Root", null);
            a = GameScene.State<Recorder>("A", root);
            b = GameScene.State<Other>("B", root);
            b.stateId = 7;
            a1 = GameScene.State<Recorder>("A1", a);
            a2 = GameScene.State<Recorder>("A2", a);
        });
        Recorder.log.Clear();
        // The first step logs A and then A1 becoming active, then pre and update for Root, A and
        // A1 in turn, then post for all three. The second step logs updates only. B stays
        // inactive.
        Engine.Step(2);

        Assert.Same(a, root.ActivatedState);
        Assert.Same(a1, root.ActivatedLeafState);
        Assert.Equal(new[] { "A active", "A1 active", "Root pre", "Root update", "A pre", "A update", "A1 pre", "A1 update", "Root post", "A post", "A1 post", "Root update", "A update", "A1 update" }, Recorder.log);
        Assert.False(b.gameObject.activeSelf);

        Recorder.log.Clear();
        // Moving past either end returns null and deactivates the current state, leaving none
        // active. Moving back from none activates the last state, so the log reads A2 active after
        // A2 deactive.
        Assert.Same(a2, a.ActiveNextState());
        Assert.Null(a.ActiveNextState());
        Assert.Same(a2, a.ActivePrevState());
        Assert.Same(a1, a.ActivePrevState());
        Assert.Null(a.ActivePrevState());
        Assert.Equal(new[] { "A1 deactive", "A2 active", "A2 deactive", "A2 active", "A2 deactive", "A1 active", "A1 deactive" }, Recorder.log);
        Assert.False(a1.gameObject.activeSelf);

        // Activating B by type hides A. Reactivating A by name brings back its first child, A1.
        Assert.Same(b, root.ActiveState<Other>());
        Assert.False(a.gameObject.activeSelf);
        Assert.Same(a, root.ActiveState("A"));
        Assert.Same(a1, a.ActivatedState);
        a.destroyWhenDeactive = true;
        // Because destroyWhenDeactive is set, switching to B by id 7 removes A from GetState at
        // once, and A and A1 are destroyed after the next step.
        Assert.Same(b, root.ActiveState(7));
        Assert.Null(root.GetState("A"));
        Engine.Step();
        Assert.True(a == null && a1 == null);
        Assert.Same(b, root.ActivatedState);

        // In both modes the Switcher is activated, switches back to B during one step, and because
        // destroyWhenDeactive is set it is no longer found among the root's states.
        foreach (var late in new[] { false, true })
        {
            var c = GameScene.Make<Switcher>("C", null);
            c.late = late;
            c.destroyWhenDeactive = true;
            root.ActiveState(c);
            Engine.Step();
            Assert.Same(b, root.ActivatedState);
            Assert.Null(root.GetState("C"));
        }
    }

    [Fact]
    public void PoolMakesReusesAndReturnsObjects()
    {
        GameObjectPool pool = null;
        GameObject prefab = null;
        Engine.Build(() =>
        {
            pool = new GameObject("Pool", typeof(GameObjectPool)).GetComponent<GameObjectPool>();
            prefab = new GameObject("Item");
            Engine.MakePrefab(prefab);
        });
        var first = pool.InstantiateAtPool(prefab);
        var second = pool.InstantiateAtPool(prefab);
        // Pooled objects are parented under the pool, and the counts report two made, both in use.
        Assert.Same(pool.transform, first.transform.parent);
        Assert.Equal((2, 2, 0), (pool.NumTotalObjects, pool.NumUsedObjects, pool.NumUnusedObjects));

        // DestroyEx on a pooled object only deactivates it and returns it to the unused set, and
        // the next request reuses it.
        MonoBehaviourEx.DestroyEx(first);
        Assert.False(first.activeSelf);
        Assert.Equal((2, 1, 1), (pool.NumTotalObjects, pool.NumUsedObjects, pool.NumUnusedObjects));
        Assert.Same(first, pool.InstantiateAtPool(prefab));
        Assert.True(first.activeSelf);

        // DestroyAllAtPool returns every object without destroying it.
        pool.DestroyAllAtPool();
        Assert.Equal((2, 0, 2), (pool.NumTotalObjects, pool.NumUsedObjects, pool.NumUnusedObjects));
        Assert.False(first.activeSelf || second.activeSelf);

        var reused = pool.InstantiateAtPool(prefab);
        Assert.Contains(reused, new[] { first, second });
        Assert.Equal(new[] { reused }, pool.UsedObjects);
        // Destroying a pooled object for real removes it from the totals once the step has run.
        Object.Destroy(reused);
        Engine.Step();
        Assert.True(reused == null);
        Assert.Equal((1, 0, 1), (pool.NumTotalObjects, pool.NumUsedObjects, pool.NumUnusedObjects));
    }
}
