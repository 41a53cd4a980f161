using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;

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

    /// <summary>Creates count objects as inactive children of parent.</summary>
    public static T[] CreatePool<T>(Transform parent, int count) where T : SkillObject
    {
        var pool = new T[count];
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

    /// <summary>A child with a sphere trigger of the radius, whose PhysicsEventReceiver hands on the colliders entering, staying in and leaving it.</summary>
    protected PhysicsEventReceiver AddTrigger(string name, float radius)
    {
        var go = new GameObject(name);
        go.transform.SetParent(transform, false);
        var collider = go.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = radius;
        var receiver = go.AddComponent<PhysicsEventReceiver>();
        receiver.onTriggerEnter = new PhysicsEventReceiver.TriggerEvent();
        receiver.onTriggerStay = new PhysicsEventReceiver.TriggerEvent();
        receiver.onTriggerExit = new PhysicsEventReceiver.TriggerEvent();
        return receiver;
    }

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
    public float Radius { get => area.radius; set => area.radius = value; }
    SphereCollider area;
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
        var trigger = AddTrigger("Area", 1f);
        area = trigger.GetComponent<SphereCollider>();
        trigger.onTriggerEnter.AddListener(c => { if (c.tag == "Player" && !inside.Contains(c)) { inside.Add(c); Entered(c); } });
        trigger.onTriggerExit.AddListener(c => { if (c.tag == "Player" && inside.Remove(c)) Exited(c); });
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
        areas = SkillEffectArea.Kind(SkillObject.CreatePool<T>(transform, count), skillType, effectType, values, radius);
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
