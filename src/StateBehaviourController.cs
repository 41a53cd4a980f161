/*
 * Maps animator state full-path hashes to behaviour objects. On each UpdateBehaviour call it finds
 * the animator's state, runs OnExit on the old behaviour and OnEnter on the new one when the state
 * changes or restarts, and then runs OnUpdate on the current one. CurrentHash,
 * CurrentNormalizeTime and SequenceNo carry state between calls; SequenceNo rises by one per
 * change and can be overwritten from outside. ForceChangeState and PlayState both clear every
 * animator trigger before cross-fading, but only ForceChangeState runs the behaviour update at
 * once. SetTargetAnimator must be called first; without an animator the update and the forcing
 * methods return without acting.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ビヘイビア管理クラス
/// </summary>
public class StateBehaviourController
{
	/// <summary>
	/// Keyed by full-path hash; adding the same hash again replaces its behaviour.
	/// </summary>
	Dictionary<int, StateBehaviourBase> m_BehaviourList = new Dictionary<int, StateBehaviourBase>();
	Animator m_Target;

	/// <summary>
	/// 目標とするアニメーター
	/// </summary>
	/// <param name="target">Target.</param>
	public void SetTargetAnimator(Animator target)
	{
		m_Target = target;
	}

	// Animator取得
	public Animator GetTargetAnimator()
	{
		return m_Target;
	}

	/// <summary>
	/// ビヘイビアの追加
	/// </summary>
	/// <param name="fullPathHash">Full path hash.</param>
	/// <param name="state">State.</param>
	public void AddStateBehaviour(int fullPathHash, StateBehaviourBase state)
	{
		// 辞書に登録
		m_BehaviourList[fullPathHash] = state;

		// 登録時にステートが変わっていた場合現在のステートと同じならOnEnterを呼ぶ
		if (CurrentHash == fullPathHash)
		{
			// CurrentHash starts at 0, so registering hash 0 before any update also runs this. It
			// raises SequenceNo and the change event like any other change.
			ChangeState(fullPathHash);
		}
	}

	/// <summary>
	/// ビヘイビアの更新
	/// </summary>
	protected void UpdateBehaviour(float updateTime)
	{
		if (m_Target == null) {
			return;
		}

		// During a transition the next state is used, so its behaviour takes over as the
		// cross-fade starts. With no next state (length 0) or no transition, the current state is
		// used.
		var state = m_Target.GetNextAnimatorStateInfo(0);

		if ( state.length == 0 )
		{
			state = m_Target.GetCurrentAnimatorStateInfo(0);
		}
		else if ( !m_Target.IsInTransition(0) )
		{
			state = m_Target.GetCurrentAnimatorStateInfo(0);
		}

		// ステートが変わったかどうか
		var changed = false;

		// 前回と違うステートの場合
		if (CurrentHash != state.fullPathHash)
		{
			changed = true;
		}
		// 前回と同じステートだがループした場合
		else if (CurrentHash == state.fullPathHash && CurrentNormalizeTime > state.normalizedTime)
		{
			changed = true;
		}

		// ステートが変わったら
		if (changed)
		{
			ChangeState(state.fullPathHash);
		}

		// Stored after the change check so the next frame compares against this frame's time.
		CurrentNormalizeTime = state.normalizedTime;

		if (CurrentStateBehaviour != null)
		{
			CurrentStateBehaviour.OnUpdate(m_Target, state, updateTime);
		}
	}

	private void ChangeState(int hash)
	{
		// Exit runs before enter. A hash with no registered behaviour still updates CurrentHash
		// and SequenceNo but leaves CurrentStateBehaviour null.
		var lastState = CurrentHash;
		var nextState = hash;

		Logger?.Log($"ChangeState {PlayerCharaStateKey.FullPathHash2Name(CurrentHash)} => {PlayerCharaStateKey.FullPathHash2Name(hash)} seq:{SequenceNo} => {SequenceNo + 1}");

		// 前回抜けて
		if (CurrentStateBehaviour != null)
		{
			CurrentStateBehaviour.OnExit(m_Target, CurrentHash, hash);
			CurrentStateBehaviour = null;
		}

		// 新しいステートに入る
		if (m_BehaviourList.ContainsKey(hash))
		{
			// ビヘイビア取得
			CurrentStateBehaviour = m_BehaviourList[hash];
			CurrentStateBehaviour.OnEnter(m_Target);
		}

		// 現在のハッシュを上書き
		CurrentHash = hash;
		SequenceNo++;

		// ステートが変わったら外部に通知
		OnChangeState?.Invoke(lastState, nextState);
	}

	/// <summary>
	/// ステートの強制変更
	/// </summary>
	public void ForceChangeState(int hash, int seq)
	{
		if (m_Target == null) {
			return;
		}

		Logger?.Log($"ForceChangeState {PlayerCharaStateKey.FullPathHash2Name(CurrentHash)} => {PlayerCharaStateKey.FullPathHash2Name(hash)} seq:{SequenceNo} => {seq}");
		Debug.Log($"ForceChangeState {PlayerCharaStateKey.FullPathHash2Name(m_Target.GetCurrentAnimatorStateInfo(0).fullPathHash)} => {hash}/({PlayerCharaStateKey.FullPathHash2Name(hash)})");

		// アニメーションのトリガーを全クリア
		foreach (var par in m_Target.parameters)
		{
			if (par.type == AnimatorControllerParameterType.Trigger)
			{
				m_Target.ResetTrigger(par.nameHash);
			}
		}

		// Set one below seq because ChangeState adds one when the immediate update below changes
		// state, leaving SequenceNo at seq.
		SequenceNo = seq - 1;
		m_Target.CrossFadeInFixedTime(hash, 0.2f, 0, 0);
		{
			// Update中のForceChangeStateだとUpdateのOnStateUpdateが抜けるので
			// OnEnterが呼ばれない状態になる。その対策。
			var dt = 0.0f;
			// A zero-time animator update applies the cross-fade, so the behaviour update that
			// follows sees the new state in this same call.
			m_Target.Update(dt);
			UpdateBehaviour(dt);
		}
	}

	/// <summary>
	/// ステートの強制切り替え再生
	/// </summary>
	/// <param name="hash">Hash.</param>
	/// <param name="fixedTransitionDuration">Fixed transition duration.</param>
	public void PlayState(int hash, float fixedTransitionDuration)
	{
		if (m_Target == null) {
			return;
		}

		Logger?.Log("PlayState " + PlayerCharaStateKey.FullPathHash2Name(CurrentHash) + " => " + PlayerCharaStateKey.FullPathHash2Name(hash));

		// アニメーションのトリガーを全クリア
		foreach (var par in m_Target.parameters)
		{
			if (par.type == AnimatorControllerParameterType.Trigger)
			{
				m_Target.ResetTrigger(par.nameHash);
			}
		}

		// No behaviour update runs here, so OnExit, OnEnter and the SequenceNo increase wait for
		// the next UpdateBehaviour.
		m_Target.CrossFadeInFixedTime(hash, fixedTransitionDuration, 0, 0);
		var dt = 0.0f;
		m_Target.Update(dt);
	}

    public void ForceChangeSequence(int seq)
    {
		if (m_Target == null) {
			return;
		}

        string str = $"ForceChangeSequence {SequenceNo} => {seq}";
        Logger?.Log(str);
        Debug.Log(str);
        // Overwrites the counter directly, and the next state change adds one to this value.
        SequenceNo = seq;
    }

	/// <summary>
	/// Release this instance.
	/// </summary>
	protected void Release()
	{
		// Afterwards, UpdateBehaviour and the forcing methods do nothing until a new animator is
		// set, while CurrentHash and CurrentStateBehaviour keep their values.
		m_Target = null;
		m_BehaviourList.Clear();
		OnChangeState = null;
	}

	/// <summary>
	/// 現在のハッシュ値
	/// </summary>
	/// <value>The current hash.</value>
	public int CurrentHash { get; protected set; }

	/// <summary>
	/// 現在のNormalizeTime
	/// </summary>
	/// <value>The current normalized time.</value>
	public float CurrentNormalizeTime { get; protected set; }

	/// <summary>
	/// シーケンスナンバー
	/// </summary>
	public int SequenceNo { get; protected set; }

	/// <summary>
	/// 現在のステートビヘイビア
	/// NULLあり得る
	/// </summary>
	public StateBehaviourBase CurrentStateBehaviour { get; protected set; }

	/// <summary>
	/// Logger
	/// </summary>
	public Logger Logger { get; set; }

	/// <summary>
	/// ステートが変わったとき
	/// </summary>
	public event System.Action<int, int> OnChangeState;
}
