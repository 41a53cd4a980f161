/*
 * Turns continuous input into discrete events: RepeatMod converts a held button, sampled once per
 * Update, into a first-press pulse and evenly spaced repeat pulses, and StickMod maps a stick
 * vector to -1, 0 or +1 per axis with a dead zone.
 */
using UnityEngine;

public class RepeatMod {
    private int cnt = 0;
    private const int timeFirst = 30;
    private const int timeNext = 10;

    public bool first { get; protected set; }
    public bool next { get; protected set; }

    /// <summary>
    /// next fires on the 41st held sample, when cnt drops back to 31, so it fires again every 10
    /// samples while held; release resets cnt.
    /// </summary>
    public void Update(bool press) {
        first = false;
        next = false;
        if (press) {
            cnt++;
            if (cnt == 1) {
                first = true;
            }
            else if (cnt > (timeFirst + timeNext)) {
                cnt -= timeNext;
                next = true;
            }
        }
        else {
            cnt = 0;
        }
    }
}

public class StickMod {
    public int clickX { get; protected set; }
    public int clickY { get; protected set; }

    public bool pressPX { get { return this.clickX > 0; } }
    public bool pressMX { get { return this.clickX < 0; } }
    public bool pressPY { get { return this.clickY > 0; } }
    public bool pressMY { get { return this.clickY < 0; } }

    const float threadshold = 0.4f;

    /// <summary>
    /// Bounds are exclusive: 0.4 maps to 0, 0.41 to 1 and -0.5 to -1.
    /// </summary>
    public void Update(Vector2 val) {
        if (val.x > threadshold) {
            clickX = 1;
        }
        else if (val.x < -threadshold) {
            clickX = -1;
        }
        else {
            clickX = 0;
        }

        if (val.y > threadshold) {
            clickY = 1;
        }
        else if (val.y < -threadshold) {
            clickY = -1;
        }
        else {
            clickY = 0;
        }
    }
}
