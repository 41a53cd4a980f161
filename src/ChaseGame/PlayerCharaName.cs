/*
 * Drives the floating label above one character. The label shows the team plate, name, role icon,
 * chain counter, key-power gauges with their blocked marks, dash-energy bar, ability gauge, stun
 * effect and an info board. Callers push state through setters and Initialize, and each setter
 * updates only its own widgets. Every LateUpdate counts down the hidden timer, advances the
 * invincibility blink, applies the name alpha and copies the camera's rotation so the label faces
 * the view. Timed effects run as coroutines on this component: the chain fade-out, the info-board
 * swap and the color effects. OnEnable replays the state those coroutines lose when the object is
 * deactivated.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{

	/// <summary>
	/// キャラのネームを管理するクラス
	/// </summary>
	public class PlayerCharaName : MonoBehaviour
	{
		/// <summary>
		/// ボード情報タイプ
		/// boardInfo
		/// </summary>
		public enum InfoType
		{
			None,					// なし
			KeyPowerCharge,         // キーパワーチャージ
			Shutter                 // キーパワー一人空間
		}

		/// <summary>カメラのTransform </summary>
		private Transform						m_camera = null;

		/// <summary>表示のルート GameObject</summary>
		[SerializeField]
		private GameObject						m_Root				= null;

		/// <summary>スニーキング用アイコン アニメーター</summary>
		[SerializeField]
		private Animator						m_DashIconAnimator	= null;
		/// <summary>スニーキングEnergy アニメーター</summary>
		[SerializeField]
		private Image							m_DashEnergyFillImage = null;
		/// <summary>スニーキングEnergy アニメーター</summary>
		[SerializeField]
		private Image							m_DashEnergyBar = null;
		/// <summary>スピードシューズアニメーター</summary>
		[SerializeField]
		private Animator						m_AbilityGaugeAnim	= null;
		/// <summary>スピードシューズカウントテキスト</summary>
		[SerializeField]
		private TextMeshProUGUI					m_SpeedShoesCountText = null;

		/// <summary>
		/// m_colorEnough is the dash bar's default color when no ability effect is active. The
		/// colors below are used by UpdateDashEnergyBarColor.
		/// </summary>
		[SerializeField]
		private Color m_colorNotEnough;
		[SerializeField]
		private Color m_colorEnough;
		[SerializeField]
		private Color m_colorSadakoAbilityActive;
		[SerializeField]
		private Color m_colorMiyomiUniquAbilityActive;
		[SerializeField]
		private Color m_colorChiamoUniquSkillAreaEffect;

		/// <summary>自チームプレート表示 .</summary>
		[SerializeField]
		private Image							m_ImgPlateYouTeam	= null;
		/// <summary>相手チームプレート表示 .</summary>
		[SerializeField]
		private Image							m_ImgPlateEnemyTeam	= null;
		/// <summary>プレイヤー名 </summary>
		[SerializeField]
		private TextMeshProUGUI					m_TextPlayerName	= null;
		/// <summary>プレイヤー名CanvasGroup </summary>
		[SerializeField]
		private CanvasGroup						m_CanvasGroupName	= null;
		/// <summary>スニーキングCanvasGroup </summary>
		[SerializeField]
		private CanvasGroup						m_CanvasGroupBoost	= null;
		/// <summary>チェイン </summary>
		[SerializeField]
		private Animator						m_AnimatorChain		= null;
		/// <summary>チェイン（英数字）</summary>
		[SerializeField]
		private Animator						m_AnimatorChainAscii= null;
		/// <summary>チェイン（文字）</summary>
		[SerializeField]
		private Animator						m_AnimatorChainText	= null;
		/// <summary>チェイン数値</summary>
		[SerializeField]
		private TMP_Text						m_ChainAscii		= null;

		/// <summary>役割表示イメージ</summary>
		[SerializeField]
		private Image							m_RoleImage			= null;
		/// <summary>役割：逃げプレイヤー</summary>
		[SerializeField]
		private Sprite							m_SpriteRoleHito	= null;
		/// <summary>役割：追いプレイヤー</summary>
		[SerializeField]
		private Sprite							m_SpriteRoleOni		= null;

		/// <summary>キーパワー表示オブジェクト</summary>
		[SerializeField]
		private GameObject						m_ObjKeyPower		= null;
		/// <summary>キーパワー表示オブジェクトアニメータ</summary>
		[SerializeField]
		private Animator						m_ObjKeyPowerAnimator = null;
		/// <summary>キーパワー表示のスプライト名チャージ</summary>
		[SerializeField]
		private Sprite							m_SprInfoKeyPower	= null;
		/// <summary>キーパワー表示のスプライト名シャッター</summary>
		[SerializeField]
		private Sprite							m_SprInfoShutter	= null;

		/// <summary>キーパワー表示オブジェクト</summary>
		[SerializeField]
		private GameObject						m_ObjKeyPowerGauge	= null;
		/// <summary>キーパワーゲージ</summary>
		[SerializeField]
		private Image[]							m_KeyPowerGauge		= null;

		/// <summary>キーパワーだめアニメータ</summary>
		[SerializeField]
		private Animator						m_AnimatorKeyPower = null;

		/// <summary>キーパワーゲージ1アニメータ</summary>
		[SerializeField]
		private Animator						m_AnimatorKeyPowerGauge1 = null;
		/// <summary>キーパワーゲージ2アニメータ</summary>
		[SerializeField]
		private Animator						m_AnimatorKeyPowerGauge2 = null;
		/// <summary>キーパワーゲージ3アニメータ</summary>
		[SerializeField]
		private Animator						m_AnimatorKeyPowerGauge3 = null;
		/// <summary>1人空間中ゲージ減少停止表現バツ1</summary>
		[SerializeField]
		private Image							m_ChargeDisableBatsu = null;
		/// <summary>1人空間中ゲージ減少停止表現バツ2</summary>
		[SerializeField]
		private Image							m_ChargeDisableBatsu2 = null;

		/// <summary>スタンアニメータ</summary>
		[SerializeField]
		private Animator						m_AnimatorStun = null;

		/// <summary>初期化済みか　</summary>
		bool									m_Initialized = false;
		/// <summary>役割</summary>
		private GameConstants.Role				m_Role;
		/// <summary>スニーキングを行うエネルギーがEnoughかどうか .</summary>
		private bool							m_DashEnargyEnough = false;
		/// <summary>無敵表示かどうか .</summary>
		private bool							m_IsInvincible	= false;
		/// <summary>無敵の点滅制御タイマー</summary>
		private float							m_InvincibleTimer = 0.0f;
		/// <summary>透明化の残り時間</summary>
		private float							m_HiddenTimer = 0f;
		/// <summary>プレイヤー逃走経過時間</summary>
		private float							m_EscapeTime	= 0f;
		/// <summary>チェイン 数</summary>
		private int								m_Chain = 0;
		/// <summary>チェインアウト処理コルーチン</summary>
		private Coroutine						m_ChainOutCoroutine = null;
		/// <summary>ボード情報の表示状態</summary>
		private InfoType						m_InfoType = InfoType.None;
		/// <summary>キーパワーの現在数</summary>
		private int								m_KeyPower = 0;
		/// <summary>チャージ必要最低数</summary>
		private int								m_ChargeReqNum = 0;

		/// <summary>取得したスピードシューズ数</summary>
		private int m_SpeedShoesCount = -1;
        /// <summary>
        /// カメラのTransformを取得/設定
        /// camera
        /// </summary>
        public Transform CameraTransform
		{
			get { return m_camera; }
			set { m_camera = value; }
		}

		/// <summary>スニーキングを行うエネルギー </summary>
		private float  _dashEnergy = 0f;
		/// <summary>スニーキングを行うエネルギー </summary>
		public float DashEnergy
		{
			get {
				return _dashEnergy;
			}
			set {
				if(_dashEnergy == value){
					return;
				}
				_dashEnergy = value;
				if( null != m_DashEnergyFillImage){
					// The fill maps 0..150 onto 0..1 and clamps. For example, 75 gives 0.5 and 200
					// gives 1. A value equal to the current one returns early and leaves the image
					// untouched.
					m_DashEnergyFillImage.fillAmount = Mathf.Clamp(_dashEnergy / 150.0f, 0f, 1f);
				}
			}
		}

		/// <summary>チームの中の誰かがゲージを持っているかどうか .</summary>
		private bool							_teamKeyPowertFull	= false;
		/// <summary>チームの中の誰かがゲージを持っているかどうか .</summary>
		public bool TeamKeyPowertFull
		{
			get {
				return _teamKeyPowertFull;
			}
			// This setter always refreshes the gauge visibility and the blocked marks, because
			// both depend on this flag.
			set{
				_teamKeyPowertFull = value;
				UpdateKeyPowerGauge();
				UpdateChargeEnableDisp();
			}
		}

		/// <summary>
		/// 表示有効かどうかを設定する .
		/// activeSelf
		/// </summary>
		/// <returns>true: 表示対象</returns>
		public bool RenderEnable
		{
			get { return m_Root.activeSelf; }
			set
			{
				// The root is toggled only when the requested state differs. Only a switch to
				// visible replays the saved display through OnActivate.
				if ((m_Root.activeSelf && !value) ||  (!m_Root.activeSelf &&  value))
				{
					m_Root.SetActive( value );
					if (value)
					{
						OnActivate();
					}
				}
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize( bool isMyTeam, string playerName, Transform camTransform = null )
		{
			// The null-conditional calls let a prefab omit either plate image.
			if ( isMyTeam )
			{
				m_ImgPlateYouTeam?.gameObject.SetActive( true );
				m_ImgPlateEnemyTeam?.gameObject.SetActive( false );
			}
			else
			{
				m_ImgPlateYouTeam?.gameObject.SetActive( false );
				m_ImgPlateEnemyTeam?.gameObject.SetActive( true );
			}

			// プレイヤー名 テキスト設定
			if ( null != m_TextPlayerName)
			{
				m_TextPlayerName.text = playerName;
			}

			// When no camera is given, the label falls back to Camera.main. If that is also
			// missing, m_camera keeps its previous value and the label does not turn to face the
			// view.
			if ( null == camTransform)
			{
				if ( null != Camera.main )
				{
					m_camera = Camera.main.transform;
				}
			}
			else
			{
				m_camera = camTransform;
			}

			//===========================================================
			// 逃げ時間の初期化
			//===========================================================
			SetEnableEscapeTime( false );
			SetEscapeTime( 0.0f );

			// 役割は初期プレイヤー
			SetRole( GameConstants.Role.Getter );

			// Initialize resets the role to Getter and the key power to 0. This shows the gauge
			// empty for a fresh player.
			SetKeyPowerValue( 0 );

			m_Initialized = true;
			// The required charge count is set to 0 after SetRole and SetKeyPowerValue have
			// already redrawn the marks.
			m_ChargeReqNum = 0;
		}

		/// <summary>
		/// 更新
		/// </summary>
		private void LateUpdate()
		{
			// 透明化時間を進める
			m_HiddenTimer -= Time.deltaTime;
			// The timer is floored at 0, so IsHidden becomes false once it runs out.
			m_HiddenTimer = Mathf.Max(m_HiddenTimer, 0f);

			// The blink timer runs only while invincible. SetInvincible seeds it each time
			// invincibility starts.
			if (m_IsInvincible)
			{
				m_InvincibleTimer += Time.deltaTime;
			}

			VisibleUpdate();

			if (m_camera != null)
			{
				// Copying the camera's localRotation makes the label face the same way as the
				// camera, as a billboard.
				transform.rotation = m_camera.localRotation;
			}
		}

		/// <summary>
		/// 透明か
		/// </summary>
		private void VisibleUpdate()
		{
			// Hidden takes priority over the blink. m_CanvasGroupName is used without a null
			// check, so it must be assigned; the boost group is optional.
			if (IsHidden)
			{
				m_CanvasGroupName.alpha = 0f;
				if (m_CanvasGroupBoost != null) m_CanvasGroupBoost.alpha = 0f;
			}
			else if (m_IsInvincible)
			{
				// PingPong over length 1 swings the alpha between 1 and 0 every second. Starting
				// from 1.0, the alpha is 1; at 1.5 it is 0.5; at 2.0 it is 0; then it rises again.
				var alpha = Mathf.PingPong(m_InvincibleTimer, 1.0f);
				m_CanvasGroupName.alpha = alpha;
				if (m_CanvasGroupBoost != null) m_CanvasGroupBoost.alpha = alpha;
			}
			else
			{
				m_CanvasGroupName.alpha = 1f;
				if (m_CanvasGroupBoost != null) m_CanvasGroupBoost.alpha = 1f;
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		private void OnDestroy()
		{
			m_camera = null;
			m_Initialized = false;

			// The chain coroutine is stopped and its handle dropped, so nothing on the destroyed
			// object still refers to it.
			if (m_ChainOutCoroutine != null)
			{
				StopCoroutine(m_ChainOutCoroutine);
				m_ChainOutCoroutine = null;
			}

		}

		/// <summary>
		/// スピードシューズカウント設定 .
		/// </summary>
		public void SetSpeedShoesCount( int count )
		{
			// The count starts at -1 so the first call, even with 0, writes the text. Without a
			// text component the count is not stored.
			if ( ( m_SpeedShoesCount == count ) || ( m_SpeedShoesCountText == null ) )
			{
				return;
			}

			m_SpeedShoesCount = count;
			// The count is converted to text by CGPUtility.ReplaceToWideNumber with format "D".
			var countText = CGPUtility.ReplaceToWideNumber(count, "D");
			m_SpeedShoesCountText.text = countText;
		}

		/// <summary>
		/// 無敵フラグ設定
		/// </summary>
		/// <param name="isInvincible">無敵中か否か</param>
		public void SetInvincible(bool isInvincible)
		{
			// The condition holds only when the flag actually changes. Repeat calls therefore do
			// not restart the blink.
			if ((m_IsInvincible && !isInvincible) || (!m_IsInvincible && isInvincible))
			{
				m_IsInvincible = isInvincible;
				if (m_IsInvincible)
				{
					// The timer starts at 1 so the blink begins fully visible, as PingPong(1,1) is
					// 1.
					m_InvincibleTimer = 1.0f;
				}
				VisibleUpdate();
			}
		}

		/// <summary>
		/// 透明になっているか。
		/// </summary>
		/// <value>真なら透明</value>
		public bool IsHidden => m_HiddenTimer > 0f;

		/// <summary>
		/// Will become transparent for a certain duration of time, then become visible again.
		/// 指定秒数だけ一定時間透明になってから、再び実体化する。
		/// </summary>
		/// <param name="sec"></param>
		public void SetHiddenWithTimer(float sec)
		{
			// This replaces the remaining time rather than adding to it. A value of 0 or less
			// makes IsHidden false at once.
			m_HiddenTimer = sec;
		}

		/// <summary>
		/// 逃走時間の表示を有効化する。
		/// activeSelf
		/// </summary>
		/// <param name="enable">trueで有効</param>
		public void SetEnableEscapeTime(bool enable)
		{
		}

		/// <summary>
		/// プレイヤー逃走経過時間を設定する。
		/// EscapeTime
		/// </summary>
		/// <param name="time">逃走時間(秒)。停止中の場合は負値</param>
		public void SetEscapeTime(float time)
		{
		}

		/// <summary>プレイヤー逃走経過時間から表示パターンを取得する</summary>
		private int EscapeTimePattern(float time)
		{
			// Escape time maps to a display pattern: under 20 s gives 1, 20 to under 40 s gives 2,
			// and 40 s or more gives 3. For example, 25 s gives 2.
			if (time < 20f)
			{
				return 1;
			}
			else if (time < 40f)
			{
				return 2;
			}
			else
			{
				return 3;
			}
		}

		/// <summary>
		/// 役割設定
		/// </summary>
		/// <param name="role">役割</param>
		public void SetRole(GameConstants.Role role)
		{
			// The role is stored before the refreshes below, because both refreshes read m_Role.
			m_Role = role;

			// 画像切り替え
			if ( null != m_RoleImage )
			{
				// Chaser gets the Oni sprite and every other role gets the Hito sprite.
				m_RoleImage.sprite = (role == GameConstants.Role.Chaser) ? m_SpriteRoleOni : m_SpriteRoleHito;
			}

			UpdateKeyPowerGauge();
			UpdateChargeEnableDisp();
		}

		private void UpdateKeyPowerGauge()
		{
			if( null != m_ObjKeyPowerGauge )
			{
				// The gauge shows only for a Getter whose team has no member holding a full key
				// power.
				m_ObjKeyPowerGauge.SetActive( m_Role == GameConstants.Role.Getter && !TeamKeyPowertFull);
			}
		}

		private void UpdateChargeEnableDisp()
		{
			bool dispNo = false;
			bool disp10No = false;

			// Marks appear only when a requirement is set, the role is Getter and the team is not
			// full. Even then they appear only while the current power is below the requirement.
			if ((m_ChargeReqNum > 0) && (m_Role == GameConstants.Role.Getter) && ! TeamKeyPowertFull) {
				if(m_KeyPower < m_ChargeReqNum){
					// Each gauge segment holds 30. A requirement above 30 reaches into the second
					// segment, so the second mark is shown as well. For example, a requirement of
					// 15 with power 10 shows one mark; a requirement of 45 shows both.
					if( m_ChargeReqNum <= 30 ){
						dispNo = true;
						disp10No = false;
					}else{
						dispNo = true;
						disp10No = true;
					}
				}else{
					dispNo = false;
					disp10No = false;
				}
			}else{
				dispNo = false;
				disp10No = false;
			}

			// チャージよう
			if(null != m_ChargeDisableBatsu){
				m_ChargeDisableBatsu.enabled = dispNo;
			}
			if(m_ChargeDisableBatsu2 != null){
				m_ChargeDisableBatsu2.enabled = disp10No;
			}
		}

		/// <summary>
		/// チェイン設定
		/// </summary>
		/// <param name="chain">チェイン 数</param>
		public void SetChain(int chain, float extraTime = 0)
		{
			// All four chain widgets must be assigned; otherwise the call does nothing and m_Chain
			// keeps its old value.
			if (m_ChainAscii == null || m_AnimatorChain == null || m_AnimatorChainAscii == null || m_AnimatorChainText == null)
			{
				return;
			}

			// テキスト設定
			m_ChainAscii.text = CGPUtility.ReplaceToWideNumber(chain, "D");

			// ラベルパターン切り替え（10未満と以上で）
			if (chain >= 10 && m_Chain < 10)
			{
				// The label style changes only when the count crosses 10. It is compared with the
				// previous m_Chain, so going from 12 to 15 fires no trigger.
				m_AnimatorChainAscii.SetTrigger("10chain");
				m_AnimatorChainText.SetTrigger("10chain");
			}
			else if (m_Chain >= 10 && chain < 10)
			{
				m_AnimatorChainAscii.SetTrigger("normal");
				m_AnimatorChainText.SetTrigger("normal");
			}

			// 表示 / 更新
			if (chain > 0)
			{
				// With no fade-out pending, the counter plays "in". If a fade-out is pending,
				// "in2" plays and the fade-out restarts, which extends the display. A chain of 0
				// only updates the text and the stored count.
				if (m_ChainOutCoroutine == null)
				{
					m_AnimatorChain.ResetTrigger("out");
					m_AnimatorChain.SetTrigger("in");

					// The coroutine starts only while the GameObject is active. StartCoroutine
					// cannot run on an inactive object.
					if (gameObject.activeSelf) m_ChainOutCoroutine = StartCoroutine(CoChainOut(extraTime));
				}
				else {
					// 表示後、消えるまでのアニメーションを延長する
					m_AnimatorChain.ResetTrigger("out");
					m_AnimatorChain.SetTrigger("in2");
					StopCoroutine(m_ChainOutCoroutine);

					if (gameObject.activeSelf) m_ChainOutCoroutine = StartCoroutine(CoChainOut(extraTime));
				}
			}

			// The new count is stored last, so the 10-threshold check above compares against the
			// previous value.
			m_Chain = chain;
		}

		/// <summary>
		/// チェインを一定時間後に隠す
		/// </summary>
		private IEnumerator CoChainOut(float extraTime)
		{
			// The counter stays up for 2 seconds plus the extra time before it closes.
			yield return new WaitForSeconds(2.0f + extraTime);

			// closeアニメーション再生
			m_AnimatorChain.ResetTrigger("in");
			m_AnimatorChain.ResetTrigger("in2");
			m_AnimatorChain.SetTrigger("out");

			// 待ち
			AnimatorStateInfo stateInfo;
			// First the coroutine waits until the animator enters the out state.
			do
			{
				yield return null;
				stateInfo = m_AnimatorChain.GetCurrentAnimatorStateInfo(0);
			}
			while (stateInfo.fullPathHash != Animator.StringToHash("Base Layer.chain_add_out"));

			// Then it waits until the animator leaves that state, so the handle is cleared only
			// after the close animation finishes.
			do
			{
				yield return null;
				stateInfo = m_AnimatorChain.GetCurrentAnimatorStateInfo(0);
			}
			while (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.chain_add_out"));

			// Clearing the handle makes the next positive SetChain play "in" again instead of
			// "in2".
			m_ChainOutCoroutine = null;
		}

		/// <summary>
		/// オブジェクトが有効になる時に呼ばれる
		/// </summary>
		private void OnEnable()
		{
			OnActivate();
		}

		/// <summary>
		/// Callback of OnEnable
		/// </summary>
		private void OnActivate()
		{
			// Calls that arrive before Initialize are ignored, so the widgets set up there are not
			// driven early.
			if (!m_Initialized)
			{
				return;
			}

			if (m_DashEnargyEnough)
			{
				// スニーキングアイコンを点灯
				if (m_DashIconAnimator != null)
				{
					m_DashIconAnimator.ResetTrigger("out");
					m_DashIconAnimator.SetTrigger("in");
				}
			}

			// Deactivating the object stops its coroutines, so any old handle is stale and is
			// dropped here.
			m_ChainOutCoroutine = null;

			// 前回の表示がある時はワンテンポ置いた後に前回の表示をする
			if (m_ObjKeyPowerAnimator != null && m_InfoType != InfoType.None)
			{
				// m_InfoType is reset to None so CoChangeInfo shows the saved type directly,
				// without playing the hide step first.
				InfoType deferredStartType = m_InfoType;
				m_InfoType = InfoType.None;
				StartCoroutine(CoChangeInfo(deferredStartType));
			}
		}

		/// <summary>
		/// ボード情報を表示する
		/// </summary>
		public void SetInfo(InfoType type)
		{
			// Requests that repeat the current type are ignored. CoChangeInfo updates m_InfoType
			// immediately, so a second identical call made during the swap is ignored too.
			if ((m_ObjKeyPower != null) && m_InfoType != type)      // キーパワー表示
			{
				StartCoroutine(CoChangeInfo(type));
			}
		}

		/// <summary>
		/// ボード情報　表示切り替え
		/// </summary>
		/// <param name="type">新表示</param>
		private IEnumerator CoChangeInfo(InfoType type)
		{
			var prevType = m_InfoType;
			m_InfoType = type;

			// 今の表示を消して新しいものを出す
			if( InfoType.None != prevType ){
				// The board hides first, then waits at least 0.1 s and until the idle state is
				// reached before the new sprite is set.
				m_ObjKeyPowerAnimator.SetBool("show", false);
				yield return new WaitForSeconds(0.1f);
				yield return new WaitWhile(()=>{
					return !m_ObjKeyPowerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.keypower_injection_idol");
				});
			}

			// KeyPowerCharge and Shutter swap the sprite and show the board. None leaves it
			// hidden.
			switch(type){
			case InfoType.KeyPowerCharge:		// キーパワー充填
				m_ObjKeyPower.GetComponent<Image>().sprite = m_SprInfoKeyPower;
				m_ObjKeyPowerAnimator.SetBool("show", true);
				break;
			case InfoType.Shutter:				// 一人空間
				m_ObjKeyPower.GetComponent<Image>().sprite = m_SprInfoShutter;
				m_ObjKeyPowerAnimator.SetBool("show", true);
				break;
			case InfoType.None:
				break;
			default:
				// Any value outside the three defined types throws.
				throw new global::System.ArgumentException();
			}

		}

		/// <summary>
		/// アビリティゲージの変更
		/// </summary>
		/// <param name="charaID"></param>
		/// <param name="abilityGauge"></param>
		public void ChangeAbilityGauge(int charaID, float abilityGauge){
			if(m_AbilityGaugeAnim != null){
				// The layer is named from the ID; for example, charaID 3 looks up "Chara3". A
				// missing layer returns -1 and is skipped. Weights of other layers are not lowered
				// here.
				int layerIndex = m_AbilityGaugeAnim.GetLayerIndex("Chara"+charaID);

				if(-1 != layerIndex){
					m_AbilityGaugeAnim.SetLayerWeight(layerIndex, 1.0f);
				}

				// The rate is clamped to 0..1, so 1.2 becomes 1.
				m_AbilityGaugeAnim.SetFloat("rate", Mathf.Clamp( abilityGauge, 0f, 1f) );
			}
		}

		/// <summary>キーパワーのチャージ割合をあらかじめ知るために入れとく</summary>
		public void SetRequireKeyPowerNum(float rate){
			// The rate is scaled to gauge units of 30 per segment and truncated. For example, 0.5
			// gives 15 and 1.5 gives 45.
			m_ChargeReqNum = (int)(rate * 30);

			// 数字表示アップデート
			UpdateChargeEnableDisp();
		}

		/// <summary>	スタン表現	</summary>
		public void SetStun(bool isEnable)
		{
			if(m_AnimatorStun != null){
				// The opposite trigger is reset so that a queued, unconsumed trigger cannot undo
				// this change later.
				if(isEnable){
					m_AnimatorStun.ResetTrigger("out");
					m_AnimatorStun.SetTrigger("in");
				}
				else{
					m_AnimatorStun.ResetTrigger("in");
					m_AnimatorStun.SetTrigger("out");
				}
			}
		}

		/// <summary>
		/// キーパワー値セット
		/// </summary>
		/// <param name="power">キーパワー</param>
		public void SetKeyPowerValue(int power)
		{
			// Without a gauge array, the method returns before storing the power, so m_KeyPower
			// keeps its old value.
			if ( null == m_KeyPowerGauge )
			{
				return;
			}

			// ゲージスライダー更新
			for (int i = 0; i < m_KeyPowerGauge.Length; i++)
			{
				if (m_KeyPowerGauge[i] == null)
				{
					continue;
				}

				// Image i covers the range [30·i, 30·(i+1)).
				int smallNum = i * 30;
				int largeNum = (i + 1) * 30;
				float amount = 0f;

				if (power >= largeNum)
				{
					amount = 1f;
				}
				else if (power < smallNum)
				{
					amount = 0f;
				}
				else
				{
					// For example, power 45 with three images fills image 0 fully, image 1 to
					// (45-30)/30 = 0.5, and leaves image 2 empty.
					amount = (float)(power - (i * 30)) / 30;
				}
				m_KeyPowerGauge[i].fillAmount = amount;
			}

			// 状態保存
			m_KeyPower = power;

			// The marks are redrawn because they compare m_KeyPower with m_ChargeReqNum.
			UpdateChargeEnableDisp();
		}

		/// <summary>
		/// キーパワーのチャージ状態を通知
		/// </summary>
		public void SeyChargeStatus(bool isCharging)
		{
			if (m_AnimatorKeyPower == null)
			{
				return;
			}

			// This forwards the charging state to the key-power animator's "charging" bool.
			m_AnimatorKeyPower.SetBool("charging", isCharging);
		}

		/// <summary>
		/// さだこ能力中の表示オン
		/// </summary>
		private bool		isMiyomiAbilityEffected = false;
		/// <summary>
		/// Each On/Off pair below sets its flag and recomputes the bar color. Without a bar the
		/// call returns and the flag is left unchanged.
		/// </summary>
		public void OnEffectSadakoUniqueAbility()
		{
			if (m_DashEnergyBar == null)
			{
				return;
			}

			isSadakoAbilityEffected = true;
			UpdateDashEnergyBarColor();
		}
		/// <summary>
		/// さだこ能力中の表示オフ
		/// </summary>
		public void OffEffectSadakoUniqueAbility()
		{
			if (m_DashEnergyBar == null)
			{
				return;
			}

			isSadakoAbilityEffected = false;
			UpdateDashEnergyBarColor();
		}

		/// <summary>
		/// みよみ<テクニカル>能力中の表示オン
		/// </summary>
		private bool		isSadakoAbilityEffected = false;
		/// <summary>
		/// This effect turns itself off 0.5 s later. Each call starts its own timer, and the first
		/// timer to finish clears the flag.
		/// </summary>
		public void OnEffectMiyomiUniqueAbility()
		{
			if (m_DashEnergyBar == null)
			{
				return;
			}

			isMiyomiAbilityEffected = true;
			UpdateDashEnergyBarColor();

			StartCoroutine(MiyomiAbilityEffectWait());
		}
		private IEnumerator MiyomiAbilityEffectWait()
		{
			yield return new WaitForSeconds(0.5f);

			isMiyomiAbilityEffected = false;
			UpdateDashEnergyBarColor();
		}

		/// <summary>
		/// ちあも スキルエリア中の表示オン
		/// </summary>
		private bool		isChiamoSkillEffected = false;
		public void OnEffectChiamoUniqueSkillArea()
		{
			if (m_DashEnergyBar == null)
			{
				return;
			}

			isChiamoSkillEffected = true;
			UpdateDashEnergyBarColor();
		}
		public void OffEffectChiamoUniqueSkillArea()
		{
			if (m_DashEnergyBar == null)
			{
				return;
			}

			isChiamoSkillEffected = false;
			UpdateDashEnergyBarColor();
		}
		private bool		isKururuSkillEffected = false;
		/// <summary>
		/// While this flag is set, the bar's color comes from the cycling coroutine rather than a
		/// fixed color.
		/// </summary>
		public void OnEffectKururuUniqueSkillArea()
		{
			if (m_DashEnergyBar == null)
			{
				return;
			}

			isKururuSkillEffected = true;
			UpdateDashEnergyBarColor();
		}
		public void OffEffectKururuUniqueSkillArea()
		{
			if (m_DashEnergyBar == null)
			{
				return;
			}

			isKururuSkillEffected = false;
			UpdateDashEnergyBarColor();
		}

		/// <summary>
		/// Holds the running color-cycle coroutine. It is non-null only while the cycle is active.
		/// </summary>
		Coroutine ColorEffect;
		private void UpdateDashEnergyBarColor()
		{
			// This effect takes top priority. It starts a single cycle and returns before any
			// fixed color is applied.
			if (isKururuSkillEffected)
			{
				if (ColorEffect == null)
				{
					ColorEffect = StartCoroutine(CoColorEffectKururuSkill());
				}
				return;
			}

			// When this effect ends, the cycle is stopped before a fixed color replaces it.
			if (ColorEffect != null)
			{
				StopCoroutine(ColorEffect);
				ColorEffect = null;
			}

			// The fixed colors follow a priority order: Sadako first, then Chiamo, then Miyomi,
			// then the default color.
			if (isSadakoAbilityEffected)
			{
				m_DashEnergyBar.color = m_colorSadakoAbilityActive;
			}
			else if (isChiamoSkillEffected)
			{
				m_DashEnergyBar.color = m_colorChiamoUniquSkillAreaEffect;
			}
			else if (isMiyomiAbilityEffected)
			{
				m_DashEnergyBar.color = m_colorMiyomiUniquAbilityActive;
			}
			else
			{
				m_DashEnergyBar.color = m_colorEnough;
			}
		}
		IEnumerator CoColorEffectKururuSkill()
		{
			while (isKururuSkillEffected)
			{
				// Time.time % 1 is used as the hue, so the bar passes through the full spectrum
				// once per second at full saturation and value.
				m_DashEnergyBar.color = Color.HSVToRGB(Time.time % 1.0f, 1, 1);
				yield return null;
			}
		}
	}
}
