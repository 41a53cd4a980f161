/*
 * Shows a level-up dialog for a skill or ability. The open methods look up the master data entry
 * and fill in the title, the before and after levels and the description. They then run a
 * coroutine that plays the in animation, waits for input or a timeout, plays the out animation and
 * calls back once layer 0 is back in its idle state. A passive variant opens the dialog with its
 * own timer and leaves closing to PassiveClose, with isFinish, IsAppeared and IsDisappeared
 * exposing progress.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;

public class SkillAbilityLevelupDialog : MonoBehaviour
{
	//Animatorへの参照
	[SerializeField] Animator	m_Animator = null;
	//タイトル文表示先
	[SerializeField] TextMeshProUGUI	m_Title = null;
	//レベル表現左側の表示先
	[SerializeField] TMP_Text m_Lv1 = null;
	//レベル表現右側の表示先
	[SerializeField] TMP_Text m_Lv2 = null;
	//説明文の表示先
	[SerializeField] TextMeshProUGUI m_Info = null;

	//説明文の表示幅
	float m_InfoWidth = 0.0f;
	//タイトル文の表示幅
	float m_TitleWidth = 0.0f;

	//フリックかクリックorコイン投入か、によるスキップ要求のフラグ
	bool m_bPointerDown = false;
	//終了判定のフラグ
	bool m_isFinish = false;

	Coroutine m_PassiveCoroutine = null;


	/// <summary>
	/// Text widths are read once from the RectTransforms set up in the scene and later passed to
	/// SetTextAdjust as the width limit.
	/// </summary>
	private void Awake()
	{
		m_TitleWidth = m_Title.GetComponent<RectTransform>().sizeDelta.x;
		Debug.Log( String.Format( "m_TitleWidth:{0}", m_TitleWidth ) );

		m_InfoWidth = m_Info.GetComponent<RectTransform>().sizeDelta.x;
		Debug.Log( String.Format( "m_InfoWidth:{0}", m_InfoWidth ) );
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief スキルの開閉
	 * @param skillId スキルのid
	 * @param levelBefore レベルアップ前のレベル
	 * @param levelAfter レベルアップ後のレベル
	 */
	public void OpenSkill( int skillId, int levelBefore, int levelAfter, Action finish )
	{
		// finish is called after the out animation, or right away when the skill id is not found
		// in master data.
		if( SkillEffect( skillId, levelBefore, levelAfter ) )
		{
			StartCoroutine( CoOpen( finish ) );
		}
		else
		{
			//何もせずに抜けた場合は即終了する
			CallbackUtil.InvokeSafety( finish );
		}
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief スキル文言の変更及び文言取り込み
	 * @param skillId スキルのid
	 * @param levelBefore レベルアップ前のレベル
	 * @param levelAfter レベルアップ後のレベル
	 */
	private bool SkillEffect( int skillId, int levelBefore, int levelAfter)
	{
		var skillDataParam = MasterDataManager.GetInstance().SkillData.param.Find
		(
			delegate (ChaseGame.SkillDataParam _item)
			{
				return _item.skillID == skillId;
			}
		);

		//見つからない場合は抜ける。
		if (skillDataParam == null)
		{
			return false;
		}

		string skillName = skillDataParam.name;

		// Level-up text is indexed from level 2: levelAfter 3 gives index 1 and lvupInfo[1];
		// levelAfter 1, or a level past the array end, leaves the description empty.
		int index = levelAfter - 2;
		string skillAbilityInfo = ( index < 0 || skillDataParam.lvupInfo.Length <= index ) ? "" : skillDataParam.lvupInfo[index];

		ChaseGame.TextMeshProUtility.SetTextAdjust( m_Title, "スキル<color=#F7FF00>【" + skillName + "】</color>のレベルが上がりました！", m_TitleWidth );

		m_Lv1.text = "Ｌｖ " + CGPUtility.ReplaceToWideNumber(levelBefore, "D");
		m_Lv2.text = "Ｌｖ " + CGPUtility.ReplaceToWideNumber(levelAfter, "D");

		ChaseGame.TextMeshProUtility.SetTextAdjust( m_Info, skillAbilityInfo, m_InfoWidth );

		return true;
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief アビリティの開閉
	 * @param abilityId アビリティのid
	 * @param levelBefore レベルアップ前のレベル
	 * @param levelAfter レベルアップ後のレベル
	 */
	public void OpenAbility( int abilityId, int levelBefore, int levelAfter, Action finish)
	{
		if( AbilityEffect( abilityId, levelBefore, levelAfter ) ) 
		{
			StartCoroutine( CoOpen( finish ) );
		}
		else
		{
			//何もせずに抜けた場合は即終了する
			CallbackUtil.InvokeSafety( finish );
		}
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief アビリティ文言の変更及び文言取り込み
	 * @param abilityId アビリティのid
	 * @param levelBefore レベルアップ前のレベル
	 * @param levelAfter レベルアップ後のレベル
	 */
	private bool AbilityEffect(int abilityId, int levelBefore, int levelAfter)
	{
		var skillDataParam = MasterDataManager.GetInstance().AbilityData.param.Find
		(
			delegate (ChaseGame.AbilityParam _item)
			{
				return _item.abilityID == abilityId;
			}
		);

		//見つからない場合は抜ける。
		if (skillDataParam == null)
		{
			return false;
		}

		string skillName = skillDataParam.name;

		// Same indexing as SkillEffect, but the entry comes from ability data and the title uses
		// the ability wording.
		int index = levelAfter - 2;
		string skillAbilityInfo = (index < 0 || skillDataParam.lvupInfo.Length <= index) ? "" : skillDataParam.lvupInfo[index];

		ChaseGame.TextMeshProUtility.SetTextAdjust( m_Title, "アビリティ<color=#F7FF00>【" + skillName + "】</color>のレベルが上がりました！", m_TitleWidth );

		m_Lv1.text = "Ｌｖ " + CGPUtility.ReplaceToWideNumber(levelBefore, "D");
		m_Lv2.text = "Ｌｖ " + CGPUtility.ReplaceToWideNumber(levelAfter, "D");

		ChaseGame.TextMeshProUtility.SetTextAdjust( m_Info, skillAbilityInfo, m_InfoWidth );

		return true;
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief ダイアログ表示
	 */
	private IEnumerator CoOpen(Action finish)
	{
		m_Animator.SetTrigger( "in" );

		//演出のSE
		UJKAudio.PlaySfx("SFX_SYS_GACYA6");

		// A click left over from an earlier display is cleared so it cannot end this one at once.
		m_bPointerDown = false;

		float timestamp = Time.time;
		bool loop;
		do
		{
			//３秒間続けたら、演出終了。
			yield return null;

			// The first check happens after one frame; the loop ends on the skill input, a pointer
			// down through OnPointerDown, or 3 seconds after the in trigger.
			loop = false;

			//フリック、クリックあれば終了
			if( UJKIO.IsTrigger( BooleanInputType.Skill ) || m_bPointerDown || Time.time - timestamp >= 3)
			{
				loop = true;
			}

		} while ( !loop );
		
		m_Animator.SetTrigger( "out" );

		// Hashing the full path makes it comparable with fullPathHash.
		int hashOutIdle = Animator.StringToHash( "Base Layer.info_skill_ability_levelup_idle" );

		AnimatorStateInfo currentStateInfo;
		do
		{
			yield return null;
			// Polled each frame until layer 0 reaches the idle state, so finish is called only
			// once the dialog is back in idle.
			currentStateInfo = m_Animator.GetCurrentAnimatorStateInfo( 0 );
		} while ( currentStateInfo.fullPathHash != hashOutIdle );

		CallbackUtil.InvokeSafety(finish);
    }

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   ダイアログクリック(当たり判定のUIから呼ばれる)
	 */
	public void OnPointerDown()
	{
		// Only sets a flag; the running coroutine reads it on its next frame.
		m_bPointerDown = true;
	}

    /* ----------------------------------------------------------------*/
    /**
    * @brief スキルのパッシブの開閉
    * @param skillId スキルのid
    * @param levelBefore レベルアップ前のレベル
    * @param levelAfter レベルアップ後のレベル
    */
    public void PassiveOpenSkill(int skillId, int levelBefore, int levelAfter, float endTime)
    {
        // The lookup result is not checked here, so the in animation and timer start even when the
        // skill id is not found.
        SkillEffect(skillId, levelBefore, levelAfter);

        m_Animator.SetTrigger("in");

        // The coroutine only ends the timer and sets isFinish; it does not trigger the out
        // animation, which is left to PassiveClose.
        m_PassiveCoroutine = StartCoroutine(CoPassiveOpen(endTime));

        UJKAudio.PlaySfx("SFX_SYS_GACYA6");
    }

    /* ----------------------------------------------------------------*/
    /**
	 * @brief ダイアログ表示
	 */
    private IEnumerator CoPassiveOpen(float time)
    {
		m_isFinish = false;


		//演出のSE
		UJKAudio.PlaySfx("SFX_SYS_GACYA6");

        m_bPointerDown = false;

        // endTime is a duration in seconds measured from this moment, not an absolute time.
        float timestamp = Time.time;

        while (!m_isFinish)
        {
            //基本的に無限ループだが、タイマー
            yield return null;

            //クリック、もしくは指定時間経過したら終了
            if (m_bPointerDown || Time.time - timestamp >= time)
            {
                m_isFinish = true;
            }
        }

        // Clearing the handle marks that no passive timer is running.
        m_PassiveCoroutine = null;
    }

    /* ----------------------------------------------------------------*/
    /**
    * @brief   パッシブでのスキル表示の消去
    */
    public void PassiveClose()
    {
        // Plays the out transition whether or not the timer has finished; isFinish is left
        // unchanged.
        m_Animator.SetTrigger("out");

        m_PassiveCoroutine = null;
    }

    /* ----------------------------------------------------------------*/
    /**
	 * @brief   処理終了のチェック
	 */
    public bool isFinish{
        get{
            // Set only by the passive timer; the interactive CoOpen path never changes it.
            return m_isFinish;
        }
    }

    /* ----------------------------------------------------------------*/
    /**
	 * @brief   ダイアログの出現判定
	 */
    public bool IsAppeared
	{
		get{
			// A missing or destroyed Animator counts as not shown, while IsDisappeared treats the
			// same case as gone.
			if( !m_Animator ) { return false; }

			int hashLoop = Animator.StringToHash( "Base Layer.info_skill_ability_levelup_loop" );

			
			AnimatorStateInfo currentStateInfo = m_Animator.GetCurrentAnimatorStateInfo( 0 );
			// True only while layer 0 is in the loop state itself.
			return ( currentStateInfo.fullPathHash == hashLoop );
		}
	}

	/* ----------------------------------------------------------------*/
	/**
	 * @brief   ダイアログの消滅判定
	 */
	public bool IsDisappeared{
		get{
			if( !m_Animator ) { return true; }
		
			int hashLoopIdle = Animator.StringToHash( "Base Layer.info_skill_ability_levelup_idle" );

			AnimatorStateInfo currentStateInfo = m_Animator.GetCurrentAnimatorStateInfo( 0 );
			return ( currentStateInfo.fullPathHash == hashLoopIdle );
		}
	}
}
