/*
 * Announces that a skill is ready, using m_CalledMain and m_CalledSub so each announcement plays
 * once until its gauge runs short. With the auto skill change setting on, it speaks only when the
 * setters flag the selected skill as usable. With it off, it speaks whenever a skill's gauge is
 * enough and the skill is enabled.
 */
using UnityEngine;
using ChaseGame;


class BcvSkill : BcvBehaviour
{
	public override void Update()
	{
		string label = null;

		var status = Status;

		// 設定切り替え時
		if( status.m_IsPrevEnableAutoSkillChangeSetting != status.m_IsEnableAutoSkillChangeSetting )
		{
			if( status.m_IsEnableAutoSkillChangeSetting ) // on
			{
				m_CalledSub = status.m_EnoughSkillSub;
				m_CalledMain = status.m_EnoughSkillMain;
			}
			else // off
			{
				// でも現在使用中で切り替えonにしたスキルなら残しておく
				if( status.m_EnoughSkillSub && status.m_EnableSkillSub ) // サブゲージ充分でサブスキル有効
				{
					m_CalledSub = true;
				}
				else if( ! status.m_EnoughSkillSub ) // サブゲージ足りない
				{
					m_CalledSub = false;
				}

				if( status.m_EnoughSkillMain && status.m_EnableSkillMain ) // メイン同上
				{
					m_CalledMain = true;
				}
				else if( ! status.m_EnoughSkillMain )
				{
					m_CalledMain = false;
				}
			}

			// 更新
			status.m_IsPrevEnableAutoSkillChangeSetting = status.m_IsEnableAutoSkillChangeSetting;
		}

		// 設定値
		if( status.m_IsEnableAutoSkillChangeSetting )
		{
			// 一致チェック

			// cssの場合スキル再アンロックで使用可能になったりしてもメッセージなし
			if( status.m_IsCurrentSkillUsed ) // 発動した時に、
			{
				if( status.m_CurrentSkill == GameConstants.Skill.Common && ! m_CalledSub ) { label = "W_SKILL2"; m_CalledSub = true; } // サブなら
				if( status.m_CurrentSkill == GameConstants.Skill.Unique && ! m_CalledMain ) { label = "W_SKILL1"; m_CalledMain = true; } // メインなら
				// The flag is consumed here so the same event is not announced again on later
				// frames.
				status.m_IsCurrentSkillUsed = false;
			}

			// 現在使用中以外はセリフ呼び済み判定をfalseのままにして下のチェックをわざと素通りさせる
			if( status.m_CurrentSkill != GameConstants.Skill.Common ) { m_CalledSub = false; }
			if( status.m_CurrentSkill != GameConstants.Skill.Unique ) { m_CalledMain = false; }
		}
		else
		{
			// 使用可能な&使用可能なら

			if( status.m_EnoughSkillSub && status.m_EnableSkillSub && ! m_CalledSub ) { label = "W_SKILL2"; m_CalledSub = true; } // サブなら
			else if( ! status.m_EnoughSkillSub )                        { m_CalledSub = false; } // 使用不可能ならフラグを下げる

			// If both skills become ready in one frame, the main line plays because label is
			// overwritten.
			if( status.m_EnoughSkillMain && status.m_EnableSkillMain && ! m_CalledMain ) { label = "W_SKILL1"; m_CalledMain = true; } // メインなら
			else if( ! status.m_EnoughSkillMain )                       { m_CalledMain = false; }	// メイン同上
		}

		if( ! string.IsNullOrEmpty( label ) )
		{
			PlaySysVox( BcvCore.PRIORITY.NORMAL, label );
		}
	}

	private bool m_CalledMain;
	private bool m_CalledSub;
}
