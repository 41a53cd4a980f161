/*
 * Generates fake touches for debugging. Each public method picks a start point on a display and
 * registers a debug touch with SubTouchSystem, passing Move as the callback that supplies its
 * position. Under the returned id it stores a start position plus a list of key points with times.
 * Move, called back with the elapsed time, interpolates between keys and reports the end once the
 * elapsed time passes every key. TouchCount counts entries whose touch has not yet ended.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/* ------------------------------------------------------------------- */
/**
 * @brief   デバッグ用クリックを実現するクラス
 */
public class SubTouchDebug
{
    /// <summary>
    /// A key point: where the touch should be and the elapsed time, in seconds since the touch
    /// started, at which it gets there.
    /// </summary>
    private class DebugPointData
    {
        public Vector3 m_Position;
        public float m_Time = 0.0f;

        public DebugPointData() { }
        public DebugPointData(Vector3 pos, float time)
        {
            m_Position = pos;
            m_Time = time;
        }
    }

    private class DebugData
    {
        public Vector3 m_StartPosition;
        public List<DebugPointData> m_MoveList = new List<DebugPointData>();
        public bool m_End = false;
    }


    //擬似クリック管理用のデータ
    private Dictionary<long, DebugData> m_DebugData = new Dictionary<long, DebugData>();

    /// <summary>
    /// Entries are never removed, only marked ended, so this counts touches still in progress.
    /// </summary>
    public int TouchCount
    {
        get
        {
            int count = 0;
            foreach (var data in m_DebugData)
            {
                if (data.Value.m_End == false)
                {
                    count++;
                }
            }

            return count;
        }
    }

    //表示画面内のランダムな開始地点を生成する
    public Vector3 RnadomPosition()
    {
        // Always uses display 0, unlike SingleTap and RandomMove, which take a display index.
        Vector2 offset = SubTouchSystem.GetDisplayOffset(0);
        Vector2 size = SubTouchSystem.GetDisplaySize(0);

        return new Vector3(UnityEngine.Random.Range(0.0f, size.x) + offset.x, UnityEngine.Random.Range(0.0f, size.y) + offset.y, 1.0f);
    }

    //表示画面内のランダムな開始地点を生成する
    private Vector3 RnadomPosition(Vector2 size, Vector2 offset)
    {
        return new Vector3(UnityEngine.Random.Range(0.0f, size.x) + offset.x, UnityEngine.Random.Range(0.0f, size.y) + offset.y, 1.0f);
    }

    //入力された座標を表示領域内にオフセットさせつつ入力座標として利用可能な形で返す
    private Vector3 CaribrationPosition(Vector2 pos, Vector2 offset)
    {
        // z is fixed at 1 for every generated position, as in RnadomPosition.
        return new Vector3(pos.x + offset.x, pos.y + offset.y, 1.0f);
    }

    //画面上のどこかからスタートして、duration秒程度でタッチが終了するイベントを生成する
    public void RandomTouch(float duration)
    {
        Vector2 offset = SubTouchSystem.GetDisplayOffset(0);
        Vector2 size = SubTouchSystem.GetDisplaySize(0);

        var pos = RnadomPosition(size, offset);

        //タッチ登録を行う、DebugTouchUpdateが毎フレーム呼ばれのでそれを使ってデバッグを任せる
        long id = SubTouchSystem.StartDebugTouch(pos, Move);

        //内部で座標を管理する場所を作る
        DebugData data;
        // An id that is returned again reuses its entry, which is fully reset below, so stale keys
        // never carry over.
        if (m_DebugData.ContainsKey(id))
        {
            data = m_DebugData[id];
        }
        else
        {
            data = new DebugData();
            m_DebugData.Add(id, data);
        }

        //管理情報をリセット
        data.m_StartPosition = pos;
        data.m_MoveList.Clear();
        data.m_End = false;

        //生成パターンをランダム化して情報を入れる
        //入力が来てからの時間がdurationを超えると終了するように組む
        int pattern = UnityEngine.Random.Range(0, 4);

        // Patterns: 0 holds still at the start for 0.2 to 0.2+duration seconds, 1 holds still for
        // 1 to 1+duration, 2 drifts to one random point, and 3 visits 2 to 7 random points, since
        // the int Range upper bound is exclusive.
        switch (pattern)
        {
            case 0:
                data.m_MoveList.Add(new DebugPointData(data.m_StartPosition, UnityEngine.Random.Range(0.2f, 0.2f + duration)));           //下地作り
                break;
            case 1:
                data.m_MoveList.Add(new DebugPointData(data.m_StartPosition, UnityEngine.Random.Range(1.0f, 1.0f + duration)));           //下地作り
                break;
            case 2:
                data.m_MoveList.Add(new DebugPointData(RnadomPosition(size, offset), UnityEngine.Random.Range(1.0f, 1.0f + duration)));   //下地作り
                break;
            case 3:
                int count = UnityEngine.Random.Range(2, 8);                                                                                        //生成回数のランダム化
                for (int i = 0; i < count; i++)
                {
                    data.m_MoveList.Add(new DebugPointData(RnadomPosition(size, offset), UnityEngine.Random.Range(1.0f, 1.0f + duration)));      //下地作り
                }
                break;
        }
    }

    //単発タップイベントを生成。posに表示領域のオフセットを加えて入力座標として使う
    public void SingleTap(Vector2 pos, float duration, int idx)
    {
        Vector2 offset = SubTouchSystem.GetDisplayOffset(idx);
        var p = CaribrationPosition(pos, offset);

        var id = SubTouchSystem.StartDebugTouch(p, Move);

        //内部で座標を管理する場所を作る
        DebugData data;
        if (m_DebugData.ContainsKey(id))
        {
            data = m_DebugData[id];
        }
        else
        {
            data = new DebugData();
            m_DebugData.Add(id, data);
        }

        //管理情報をリセット
        data.m_StartPosition = p;
        data.m_MoveList.Clear();
        data.m_End = false;

        // A single key at the start point keeps the touch in place until duration seconds have
        // passed, then it ends.
        data.m_MoveList.Add(new DebugPointData(data.m_StartPosition, duration));           
    }

    //移動量の多い、ランダム入力座標を生成する
    public void RandomMove(int moveCount, float duration, int idx)
    {
        Vector2 offset = SubTouchSystem.GetDisplayOffset(idx);
        Vector2 size = SubTouchSystem.GetDisplaySize(idx);

        var pos = RnadomPosition(size, offset);
        //タッチ登録を行う、DebugTouchUpdateが毎フレーム呼ばれのでそれを使ってデバッグを任せる
        long id = SubTouchSystem.StartDebugTouch(pos, Move);

        //内部で座標を管理する場所を作る
        DebugData data;
        if (m_DebugData.ContainsKey(id))
        {
            data = m_DebugData[id];
        }
        else
        {
            data = new DebugData();
            m_DebugData.Add(id, data);
        }

        //管理情報をリセット
        data.m_StartPosition = pos;
        data.m_MoveList.Clear();
        data.m_End = false;

        for (int i = 0; i < moveCount; i++)
        {
            // Every key gets the same time, duration.
            data.m_MoveList.Add(new DebugPointData(RnadomPosition(size, offset), duration));
        }
    }

    //入力座標を更新するためのコールバック
    private SubTouchSystem.DebugTouchUpdateResult Move(long id, TimeSpan span)
    {
        SubTouchSystem.DebugTouchUpdateResult result;
        result = new SubTouchSystem.DebugTouchUpdateResult();

        // An unknown id ends the touch at once without a position.
        if (!m_DebugData.ContainsKey(id))
        {
            result.end = true;
            return result;
        }

        var data = m_DebugData[id];

        //キー座標からキー座標までの中間点を作る
        Vector3 startPoint = data.m_StartPosition;

        bool find = false;
        for (int i = 0; i < data.m_MoveList.Count; i++)
        {
            var next = data.m_MoveList[i];
            // Key times are compared with the total elapsed time, not per segment; the first key
            // not yet reached is used, and keys whose times have gone by are passed over. Example:
            // start (0,0,1), key (100,0,1) at 2 s, span 1 s gives lerp 0.5 and position (50,0,1).
            if (span.TotalSeconds <= next.m_Time)
            {
                float lerp = (float)(span.TotalSeconds / next.m_Time);
                Vector3 pos = startPoint + ((next.m_Position - startPoint) * lerp);
                result.position = pos;

                result.end = false;

                find = true;
                break;
            }
            startPoint = next.m_Position;
        }

        if (!find)
        {
            // Once every key time has passed, the touch rests on the last key and is marked ended,
            // which also drops it from TouchCount.
            var end = data.m_MoveList[data.m_MoveList.Count - 1];
            result.position = end.m_Position;
            result.end = true;
            data.m_End = true;
        }

        return result;
    }
}
