using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;

/// <summary>
/// Trigger of a skill object: a child GameObject with a sphere trigger collider that hands the colliders
/// entering, staying in and leaving it to its owner (only those tagged "Player" while PlayersOnly is set).
/// </summary>
public class SkillTrigger : MonoBehaviour
{
    public bool PlayersOnly { get; set; } = true;
    public Action<Collider> OnEnter { get; set; }
    public Action<Collider> OnStay { get; set; }
    public Action<Collider> OnExit { get; set; }
    public SphereCollider Collider { get; private set; }

    public static SkillTrigger Create(Transform parent, string name, float radius)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        var trigger = go.AddComponent<SkillTrigger>();
        trigger.Collider = go.AddComponent<SphereCollider>();
        trigger.Collider.isTrigger = true;
        trigger.Collider.radius = radius;
        return trigger;
    }

    bool accept(Collider other) => !PlayersOnly || other.tag == "Player";
    private void OnTriggerEnter(Collider other) { if (accept(other)) OnEnter?.Invoke(other); }
    private void OnTriggerStay(Collider other) { if (accept(other)) OnStay?.Invoke(other); }
    private void OnTriggerExit(Collider other) { if (accept(other)) OnExit?.Invoke(other); }
}

/// <summary>
/// An object that a skill store hands out from its pool: an inactive child GameObject of the store (Id = its
/// index) that Begin places and shows, that may follow a player, and that ends itself when its time runs out
/// (a time of 0 or less lasts until End).
/// </summary>
public abstract class SkillObject : MonoBehaviour
{
    public int Id { get; private set; }
    public int ActivatePlayerEntryNumber { get; private set; } = -1;
    public bool IsActive => gameObject.activeSelf;
    float remain;
    Transform follow;

    /// <summary>
    /// Creates count objects as inactive children of parent; a pool made before is ended and handed back.
    /// </summary>
    public static T[] CreatePool<T>(Transform parent, T[] pool, int count) where T : SkillObject
    {
        if (pool != null && pool.Length > 0)
        {
            foreach (var o in pool) o.End();
            return pool;
        }
        pool = new T[count];
        for (int i = 0; i < count; i++)
        {
            var go = new GameObject(typeof(T).Name + i);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            pool[i] = go.AddComponent<T>();
            pool[i].Id = i;
            pool[i].Setup();
        }
        return pool;
    }

    /// <summary>The first object not in use, or null (with a warning) when all are.</summary>
    public static T Free<T>(T[] pool) where T : SkillObject
    {
        var o = pool.FirstOrDefault(x => !x.IsActive);
        if (o == null) Debug.LogWarning($"{typeof(T)} all {pool.Length} in use");
        return o;
    }

    /// <summary>The unit of the entry number, or null.</summary>
    public static IBattlePlayerUnit Unit(IGameMainDataStores iGMDS, int entryNumber)
    {
        return iGMDS?.BattlePlayerUnitRoot?.BattlePlayerUnits?.FirstOrDefault(x => x != null && x.EntryNumber == entryNumber);
    }

    protected virtual void Setup() { }

    protected SkillTrigger AddTrigger(string name, float radius) => SkillTrigger.Create(transform, name, radius);

    /// <summary>Shows the object at position, facing forward (unless zero), for time seconds, following follow if given.</summary>
    public void Begin(int actEntryNumber, Vector3 position, Vector3 forward, float time, Transform follow = null)
    {
        End();
        ActivatePlayerEntryNumber = actEntryNumber;
        transform.position = follow != null ? follow.position : position;
        if (forward != Vector3.zero) transform.rotation = Quaternion.LookRotation(forward);
        remain = time;
        this.follow = follow;
        gameObject.SetActive(true);
    }

    /// <summary>Gives the object time seconds more from now.</summary>
    protected void Restart(float time) => remain = time;

    public virtual void End()
    {
        follow = null;
        remain = 0f;
        gameObject.SetActive(false);
    }

    /// <summary>Runs when the time is up.</summary>
    protected virtual void TimeUp() => End();

    protected virtual void Update()
    {
        if (follow != null) transform.position = follow.position;
        if (remain > 0f && (remain -= Time.deltaTime) <= 0f) TimeUp();
    }
}

/// <summary>
/// Skill area: players entering and leaving its trigger reach OnTriggerEnterPlayer and OnTriggerExitPlayer;
/// players still inside when it ends get their exit then, so no area effect outlasts the area.
/// </summary>
public class SkillEffectArea : SkillObject, ISkillEffectArea
{
    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }
    public GameConstants.SkillType SkillType { get; set; }
    public GameConstants.AreaEffectType EffectType { get; set; }
    public Vector3 EffectValues { get; set; }
    public Transform Transform => transform;
    public float Radius { get => trigger.Collider.radius; set => trigger.Collider.radius = value; }
    SkillTrigger trigger;
    readonly List<Collider> inside = new List<Collider>();

    /// <summary>Sets what the area is (same for every use of a store's pool).</summary>
    public static T[] Kind<T>(T[] areas, GameConstants.SkillType skillType, GameConstants.AreaEffectType effectType, Vector3 values, float radius) where T : SkillEffectArea
    {
        foreach (var a in areas)
        {
            a.SkillType = skillType;
            a.EffectType = effectType;
            a.EffectValues = values;
            a.Radius = radius;
        }
        return areas;
    }

    protected override void Setup()
    {
        trigger = AddTrigger("Area", 1f);
        trigger.OnEnter = c => { if (!inside.Contains(c)) { inside.Add(c); Entered(c); } };
        trigger.OnExit = c => { if (inside.Remove(c)) Exited(c); };
    }

    protected virtual void Entered(Collider c) => OnTriggerEnterPlayer?.Invoke(this, c);
    protected virtual void Exited(Collider c) => OnTriggerExitPlayer?.Invoke(this, c);

    public override void End()
    {
        var left = inside.ToArray();
        inside.Clear();
        base.End();
        foreach (var c in left) Exited(c);
    }
}

/// <summary>
/// Base of the stores that hand out skill areas: the pool of areas (ids = index), made at Init as children.
/// Stores with one area for each player index it by entry number.
/// </summary>
public abstract class SkillAreaDataStore<T> : MonoBehaviour where T : SkillEffectArea
{
    protected IGameMainDataStores gameMainDataStores;
    protected T[] areas = new T[0];
    public ISkillEffectArea[] SkillEffectAreas => areas;

    protected void CreateAreas(IGameMainDataStores iGMDS, int count, GameConstants.SkillType skillType, GameConstants.AreaEffectType effectType, Vector3 values, float radius)
    {
        gameMainDataStores = iGMDS;
        areas = SkillEffectArea.Kind(SkillObject.CreatePool(transform, areas, count), skillType, effectType, values, radius);
    }

    /// <summary>The number of players (one area each).</summary>
    protected static int Players(IGameMainDataStores iGMDS) => iGMDS.BattleTeamStore.Members.Length;

    /// <summary>The skill's time as the player's skill counts it (a non-positive duration is 1 s).</summary>
    protected static float Duration(IPlayerSkill playerSkill)
    {
        var time = playerSkill.SkillParam.GetDuration(playerSkill.SkillLevel);
        return time <= 0f ? 1f : time;
    }

    /// <summary>Starts the area of the entry number where its player is, for time seconds (following it if follow).</summary>
    protected void BeginAtPlayer(int actEntryNumber, float time, bool follow)
    {
        var body = SkillObject.Unit(gameMainDataStores, actEntryNumber)?.Rigidbody;
        if (body == null || actEntryNumber < 0 || actEntryNumber >= areas.Length) return;
        areas[actEntryNumber].Begin(actEntryNumber, body.position, body.transform.forward, time, follow ? body.transform : null);
    }

    /// <summary>Ends the area of the entry number.</summary>
    protected void EndOf(int actEntryNumber)
    {
        if (actEntryNumber >= 0 && actEntryNumber < areas.Length) areas[actEntryNumber].End();
    }
}
