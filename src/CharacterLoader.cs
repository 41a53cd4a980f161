/*
 * Loads and assembles each player character's two models, a human form and an oni form, inside a
 * dedicated scene owned by one shared CharacterLoader instance. CreateInstance builds that scene,
 * the host GameObject and the master data. LoadAsync resolves customization IDs to master rows
 * through the Get*Master helpers, issues one asset request per part and records every request in a
 * LoadOperator. Each completed request sets a LoadFlag bit, and when the loaded bits equal the
 * required bits the operator raises finish. The finish handler builds the GameObject hierarchies,
 * wraps them in CharacterModels and hands them to the caller. Per-slot state in m_loadedModels
 * lets a repeated request reuse, skip or cancel earlier work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// プレイヤーキャラクターのモデルをロードする
/// </summary>
public class CharacterLoader : MonoBehaviour
{
	/// <summary>
	/// Single shared instance. CreateInstance sets it, and DestroyInstance or OnDestroy of the
	/// current instance clears it.
	/// </summary>
	private static CharacterLoader _instance;
	/// <summary>
	/// Scene created in CreateInstance that holds this loader and every character root built by
	/// LoadAsync; DestroyInstance unloads it.
	/// </summary>
	private Scene m_Scene;

	/// <summary>
	/// Master tables used to resolve character and part IDs; isReady reads this field, so it
	/// reports true once a non-null master is stored.
	/// </summary>
	private MasterDataManager m_Master;


	/// <summary>
	/// CharacterLoader インスタンス生成
	/// </summary>
	/// <param name="master"><see cref="MasterDataManager"/> 参照。未指定の場合は内部で作成される。</param>
	public static CharacterLoader CreateInstance( MasterDataManager master = null )
	{
		// When an instance already exists it is returned as is, and the master argument of this
		// call is ignored.
		if( _instance == null )
		{
			// シーン構築
			Scene scene	= SceneManager.CreateScene( "CharacterLayer" );

			// ゲームオブジェクト作成
			var go		= new GameObject( "CharacterLayer" );
			// The host object is moved into the new scene, so unloading that scene in Destroy also
			// removes the loader.
			SceneManager.MoveGameObjectToScene( go, scene );

			// インスタンス生成
			_instance	= go.AddComponent<CharacterLoader>();
			_instance.SetScene( scene );
			// m_Master is set only after the component and scene are in place; isReady turns true
			// once the value stored here is non-null.
			_instance.m_Master = ( master == null ) ? MasterDataManager.LoadMasterData() : master;
		}

		return _instance;
	}

	/// <summary>
	/// Unloads the loader's scene and forgets the instance. Returns the unload operation for the
	/// caller to await, or null when no instance exists.
	/// </summary>
	public static AsyncOperation DestroyInstance()
	{
		if( _instance == null )
		{
			return null;
		}

		AsyncOperation ope	= _instance.Destroy();
		// The static is cleared at once, before the unload finishes, so a CreateInstance call made
		// in the meantime builds a fresh scene and instance.
		_instance			= null;

		return ope;
	}

	private void SetScene( Scene scene )
	{
		m_Scene = scene;
	}

	private AsyncOperation Destroy()
	{
		// The returned operation is passed back unchanged to the caller of DestroyInstance.
		return SceneLoader.UnloadSceneAsync( m_Scene );
	}

	private void OnDestroy()
	{
		// Clears the static only while it still points at this object, so destroying an old loader
		// after a new one was created leaves the new one registered.
		if( _instance == this )
		{
			_instance = null;
		}
	}
	
	public bool isReady
	{
		get
		{
			return ( m_Master != null );
		}
	}

	/// <summary>
	/// Coroutine in which WaitWhile re-checks the condition every frame until isReady is true.
	/// </summary>
	public System.Collections.IEnumerator CoWaitForReady()
	{
		yield return new WaitWhile( () => !isReady );
	}

	// プレイヤー1人分のモデル情報
	private readonly Dictionary<CharacterSlot, (int idChara, CharacterModelCustomize, LoadOperator operation, CharacterModels models)> m_loadedModels = new Dictionary<CharacterSlot, (int idChara, CharacterModelCustomize, LoadOperator operation, CharacterModels models)>();

	/// <summary>
	/// キャラクターモデルの構築を要求
	/// 構築完了時にはCharacterModelsを通知する 
	/// ベースキャラクター情報の設定後に処理を実行 
	/// </summary>
	/// <param name="slot">キャラクター(表示)位置</param>
	/// <param name="idChara">キャラID</param>
	/// <param name="param">カスタマイズ情報</param>
	/// <param name="callback">モデルセットアップ後に実行するコールバック</param>
	public void LoadAsync( CharacterSlot slot, int idChara, CharacterModelCustomize param, Action<CharacterModels> callback )
	{
		// 一度ロードした情報がある場合

		if( m_loadedModels.ContainsKey( slot ) )
		{
			// 同じキャラクターかつ同じカスタマイズ情報の場合
			if( m_loadedModels[ slot ].idChara == idChara && ( m_loadedModels[ slot ].Item2 == null ? param == null : param != null && m_loadedModels[ slot ].Item2.Equals( param ) ) )
			{
				// ロード完了前の場合はスキップ
				if( m_loadedModels[ slot ].operation != null )
				{
					// Same character and customization still loading: only the callback of the
					// call that started the load receives the models, and the callback passed now
					// is not invoked.
					return;
				}

				// ロード完了済みかつモデルが有効な場合はモデルを設定
				if( ( m_loadedModels[ slot ].models != null ) && !m_loadedModels[ slot ].models.IsDisposed )
				{
					// An identical request whose models are still valid gets them back at once,
					// with no new asset loads.
					CallbackUtil.InvokeSafety( callback, m_loadedModels[ slot ].models );
					return;
				}
			}
			// キャラクターもしくはキャラクターカスタマイズ情報が異なっている場合
			else
			{
				// ロード処理中の場合は処理中断
				if( m_loadedModels[ slot ].operation != null )
				{
					// Disposing the old operator cancels it, so its finish event never fires and
					// the callback of the earlier request never runs.
					m_loadedModels[ slot ].operation.Dispose();
				}
				// ロード処理済みの場合は破棄
				else if( ( m_loadedModels[ slot ].models != null ) )
				{
					// Models already built for a different character or customization are disposed
					// before the slot is overwritten below.
					m_loadedModels[ slot ].models.Dispose();
				}
			}

		}

		// ロード情報を初期化/更新
		m_loadedModels[ slot ] = ( idChara, param, new LoadOperator(), null );


		// キャラクター系マスタ情報
		ChaseGame.CharaDataParam CharaMaster	= m_Master.CharaData.param.Find( _item => _item.charaID == idChara );

		// Local reference to the operator just stored. The lambdas below use this reference, so
		// callbacks keep updating this operator even after the slot entry is replaced. Control
		// reaches here when the slot was empty, held a different request, or held missing or
		// disposed models.
		LoadOperator operation					= m_loadedModels[ slot ].operation;

		// その他マスタ情報
		ChaseGame.CharaOthersParam paramHitoOthers = null;
		// These are assigned later in the request phase; the completion lambda captures the
		// variables, so it reads the values assigned there, not the initial null.
		ChaseGame.CharaOthersParam paramOniOthers = null;

		#region ロード完了後の処理
		// Subscribed before any request is issued, so the handler is already attached if a request
		// completes while this method is still running.
		operation.finish +=
			() =>
			{
				// 既に破棄されている場合は早期return
				// ※break条件以外はstatic関数にして参照を切るべきだが、
				// 　現コードで関数の順番を整理するリスクを負うのは避けたいため、
				// 　非依存のインスタンス変数のみ代入(処理は都度呼ぶ)する実装とする
				if( this.transform == null ) return;

				// 構築開始
				GameObject humanRoot = null;
				// The human root is built only when both body and head arrived non-null; otherwise
				// humanRoot stays null and CharacterModels receives null for it.
				if( operation.m_ObjHumanBody != null && operation.m_ObjHumanHead != null )
				{
					// For a body object named body_a the root is named body_a(hito)[slot], where
					// the bracketed part is the slot's ToString.
					humanRoot = new GameObject( $"{operation.m_ObjHumanBody.name}(hito)[{slot}]" );
					// Placed in the loader's own scene, so unloading it through DestroyInstance
					// also removes the built characters.
					SceneManager.MoveGameObjectToScene( humanRoot, this.gameObject.scene );
					CharacterBuilder builder = humanRoot.AddComponent<CharacterBuilder>();
					string attachName = "";
					// The attach name comes from the others master row when one resolved; an empty
					// string is passed otherwise.
					if( paramHitoOthers != null )
					{
						attachName = paramHitoOthers.attach;
					}
					// The human build passes null for both weapon objects and their attach names.
					// Only this build receives the posture clip, which is null unless the matching
					// body requested it.
					builder.Build(
						idChara,
						operation.m_ObjHumanBody,
						operation.m_ObjHumanAnimCtrl,
						operation.m_ObjHumanHead,
						operation.m_ObjHumanHeadAcc,
						operation.m_ObjHumanShoes,
						operation.m_ObjHumanOthers,
						attachName,
						null,
						null,
						null,
						null,
						CharacterBuilder.MakeHitoBreastScale( CharaMaster.breastScaleHito ),
						operation.m_AnimClipHumanPosture
					);

					// ダメージポイント取り付け
					UnityEngine.Object.Instantiate( operation.m_ObjDamagePoint, humanRoot.transform );

					//ADコントローラー取り付け
					var adctrl = humanRoot.AddComponent<CharacterAdvancedDissolveController>();
					adctrl.SetEnable( false );//最初は無効ステートでモデル構築する。画面に出ていないが、Mecanimのイベントリスナ登録が破棄されアニメーションイベントエラーが出ている為。エディットモードモデルビュアは例外的にtrue
				
					//AD構成物取り付け
					UnityEngine.Object.Instantiate( operation.m_ObjADObjectHito, humanRoot.transform ).name = "ADObject";
				}

				GameObject oniRoot = null;
				// Same rule as the human root, but this build also receives the weapons with their
				// attach points from the character master, an attack point and the attack effect.
				if( operation.m_ObjOniBody != null && operation.m_ObjOniHead != null )
				{
					oniRoot = new GameObject( $"{operation.m_ObjOniBody.name}(oni)[{slot}]" );
					SceneManager.MoveGameObjectToScene( oniRoot, this.gameObject.scene );
					CharacterBuilder builder = oniRoot.AddComponent<CharacterBuilder>();
					string attachName = "";
					if( paramOniOthers != null )
					{
						attachName = paramOniOthers.attach;
					}
					builder.Build(
						idChara,
						operation.m_ObjOniBody,
						operation.m_ObjOniAnimCtrl,
						operation.m_ObjOniHead,
						operation.m_ObjOniHeadAcc,
						operation.m_ObjOniShoes,
						operation.m_ObjOniOthers,
						attachName,
						operation.m_ObjOniWeapon,
						CharaMaster.oniWeaponAttach1,
						operation.m_ObjOniWeapon2,
						CharaMaster.oniWeaponAttach2,
						CharacterBuilder.MakeOniBreastScale( CharaMaster.breastScaleOni ),
						null
					);

					// ダメージポイント取り付け
					UnityEngine.Object.Instantiate( operation.m_ObjDamagePoint, oniRoot.transform );

					// 攻撃ポイント取り付け
					UnityEngine.Object.Instantiate( operation.m_ObjAttackPoint, oniRoot.transform );

					//ADコントローラー取り付け
					var adctrl = oniRoot.AddComponent<CharacterAdvancedDissolveController>();
					adctrl.SetEnable( false );//最初は無効ステートでモデル構築する。画面に出ていないが、Mecanimのイベントリスナ登録が破棄されアニメーションイベントエラーが出ている為。エディットモードモデルビュアは例外的にtrue

					//AD構成物取り付け
					UnityEngine.Object.Instantiate( operation.m_ObjADObjectOni, oniRoot.transform ).name = "ADObject";

					// 攻撃エフェクト取り付け
					UnityEngine.Object.Instantiate( operation.m_ObjOniAttackEffect, oniRoot.transform );
				}

				GameObject humanPetRoot = null;
				// m_ObjHumanPet is assigned only by LoadedCallbackHumanPet, which is requested
				// when the human others row has the Pet category; the pet prefab is parented under
				// humanRoot.
				if( operation.m_ObjHumanPet != null )
				{
					humanPetRoot = Instantiate( operation.m_ObjHumanPet, humanRoot.transform );
					// Every CharacterPet anywhere under the instantiated prefab gets its own
					// PetOwnerDefault bound to the root. Owner is assigned before Spawn is called
					// on that owner.
					var petList = humanPetRoot.GetComponentsInChildren<ChaseGame.CharacterPet>();
					if( petList != null && petList.Length > 0 )
					{
						foreach( var pet in petList)
						{
							var owner = new PetOwnerDefault( humanRoot );
							pet.Owner = owner;
							owner.Spawn();
						}
					}
				}

				GameObject oniPetRoot = null;
				// Same pet setup as the human side, using the oni others result and oniRoot.
				if( operation.m_ObjOniPet != null )
				{
					oniPetRoot = Instantiate( operation.m_ObjOniPet, oniRoot.transform );
					var petList = oniPetRoot.GetComponentsInChildren<ChaseGame.CharacterPet>();
					if( petList != null && petList.Length > 0 )
					{
						foreach( var pet in petList )
						{
							var owner = new PetOwnerDefault( oniRoot );
							pet.Owner = owner;
							owner.Spawn();
						}
					}
				}



				// The operator is passed along with the four roots, and any of the roots may be
				// null when its parts were not built.
				CharacterModels models = new CharacterModels( humanRoot, oniRoot, humanPetRoot, oniPetRoot, operation );

				// headlessサーバとして起動しているか
				if( NetworkingsCommandLineArgs.IsHeadlessServer )
				{
					// マテリアルの破棄
					models.SetServerMode();
				}

				// ロード情報の更新
				
				m_loadedModels[ slot ] = ( idChara, param, null, models );

				// ロード完了
				CallbackUtil.InvokeSafety( callback, models );
			}
		;
		#endregion

		// リクエスト発行前に行うこと
		// ※ロード完了後の処理より上部でやると、同期的に読まれた際は
		// 　Finishが呼ばれてCharacterModelsが生成→リクエスト時にbreakされてしまう
		operation.m_LoadCompreteFlag = 0;	// なぜか二度ロードが呼ばれたときにセットされているので明示的にクリアする


		#region 読み込みリクエスト開始
		// カスタマイズ情報が無い場合はデフォルト情報を設定
		if( param == null )
		{
			// The completion lambda captures this variable, so after this assignment the slot
			// entry it stores holds this default object rather than null.
			param = new CharacterModelCustomize();
		}

		// 人間体モデルのロード要求
		{
			// マスタ情報読み込み(体)
			ChaseGame.CharaBodyParam bodyParam = GetBodyMaster( param.idHitoBody, CharaMaster.defaultHitoBodyAccID );

			// マスタ情報読み込み(頭アクセサリ)
			ChaseGame.CharaHeadAccParam headAccParam = GetHeadAccMaster( param.idHitoHeadAcc, CharaMaster.defaultHitoHeadAccID );

			// マスタ情報読み込み(足)
			ChaseGame.CharaFootParam footParam = GetShoesMaster( param.idHitoShoes, CharaMaster.defaultHitoFootAccID );

			// マスタ情報読み込み(その他)
			paramHitoOthers = GetOthersMaster( param.idHitoOthers, CharaMaster.defaultHitoOthersAccID );

			// 人間体用アニメーションコントローラ読み込み要求
			operation.m_loadidHumanAnimCtrl = ContentsAssetLoader.LoadCharaAnimatorController(ModelType.Hito, idChara,
				( address, obj ) => operation.LoadedCallbackHumanAnimatorCtrl( address, obj ) );

			// 人間体読み込み要求
			operation.m_loadidHumanBody		= ContentsAssetLoader.LoadCharaBodyModel(
				bodyParam.prefabHint,
				( address, obj ) => operation.LoadedCallbackHumanBody( address, obj )
			);

			// When GetHeadAccMaster returned null, no accessory request or flag is added, and
			// GetHeadPrefabName falls back to the character's default head.
			if( headAccParam != null )
			{
				operation.m_loadidHumanHeadAcc	= ContentsAssetLoader.LoadCharaHeadAccModel(
					headAccParam.prefabHint,
					( address, obj ) => operation.LoadedCallbackHumanHeadAcc( address, obj )
				);
				// Each optional part ORs its required bit right after its request, so the final
				// required mask lists only the parts actually requested.
				operation.m_LoadCompreteFlag |= LoadFlag.HumanHeadAcc;
			}

			// Resolved after the accessory, because a matching accessory can select a dedicated
			// head model.
			string humanHeadPrefabName	= GetHeadPrefabName( ModelType.Hito, idChara, headAccParam );
			operation.m_loadidHumanHead	= ContentsAssetLoader.LoadCharaHeadModel(
				humanHeadPrefabName,
				( address, obj ) => operation.LoadedCallbackHumanHead( address, obj )
			);

			operation.m_loadidHumanShoes	= ContentsAssetLoader.LoadCharaShoesModel(
				footParam.prefabHint,
				( address, obj ) => operation.LoadedCallbackHumanShoes( address, obj )
			);

			// A null others row or the None category adds no request. ModelAttach and Pet use the
			// same loader call but store into different fields and flags, and only the Pet result
			// is instantiated as a pet.
			if( paramHitoOthers != null )
			{
				switch( paramHitoOthers.category )
				{
					case ChaseGame.CharaOthersCategoty.None:
						// 何もしない
						break;
					case ChaseGame.CharaOthersCategoty.ModelAttach:
						operation.m_loadidHumanOthers = ContentsAssetLoader.LoadCharaOthersModel(
							paramHitoOthers.prefabHint,
							( address, obj ) => operation.LoadedCallbackHumanOthers( address, obj )
						);
						operation.m_LoadCompreteFlag |= LoadFlag.HumanOthersObject;
						break;
					case ChaseGame.CharaOthersCategoty.Pet:
						operation.m_loadidHumanOthers = ContentsAssetLoader.LoadCharaOthersModel(
							paramHitoOthers.prefabHint,
							( address, obj ) => operation.LoadedCallbackHumanPet( address, obj )
						);
						operation.m_LoadCompreteFlag |= LoadFlag.HumanPetObject;
						break;
					default:
						// An unknown category only logs an error. It adds no request and no flag,
						// so the load still completes without it.
						Debug.LogError( $"Invalid others category : {paramHitoOthers.category}" );
						break;
				}
			}

			// 特定のボディのみ姿勢用アニメーションを読み込む
			if( bodyParam.seriesId.CompareTo( "BODY00005300" ) == 0 )
			{
				// Only a body whose seriesId matches this one constant requests the posture clip;
				// for any other body m_AnimClipHumanPosture stays null.
				operation.m_loadHumanPostureAnimClip = ContentsAssetLoader.LoadCharaBodyAnimation( "anim_011_hito_posture", ( address, obj ) => operation.LoadedCallbackHumanPostureAnimationClip( address, obj ) );
				operation.m_LoadCompreteFlag |= LoadFlag.HumanPostureAnimationClip;
			}

			// The four mandatory human parts are flagged together after their requests; their bit
			// values are 1, 2, 4 and 16, which total 23.
			operation.m_LoadCompreteFlag |= LoadFlag.HumanAnimatorCtrl | LoadFlag.HumanBody | LoadFlag.HumanHead | LoadFlag.HumanShoes;
		}

		// 鬼体モデルのロード要求
		{
			// マスタ情報読み込み(体)
			ChaseGame.CharaBodyParam bodyParam = GetBodyMaster( param.idOniBody, CharaMaster.defaultOniBodyAccID );

			// マスタ情報読み込み(頭アクセサリ)
			ChaseGame.CharaHeadAccParam headAccParam = GetHeadAccMaster( param.idOniHeadAcc, CharaMaster.defaultOniHeadAccID );

			// マスタ情報読み込み(足)
			ChaseGame.CharaFootParam footParam = GetShoesMaster( param.idOniShoes, CharaMaster.defaultOniFootAccID );

			// マスタ情報読み込み(その他)
			paramOniOthers = GetOthersMaster( param.idOniOthers, CharaMaster.defaultOniOthersAccID );
			
			// マスタ情報読み込み(武器)
			string weaponAccessoryId = ( param != null && !string.IsNullOrEmpty( param.idOniWeapon ) )
				? param.idOniWeapon
				: CharaMaster.defaultOniWeaponAccID;

			// The weapon row comes from the requested weapon ID, or from the character's default
			// when the customization leaves it empty. Model existence is checked at the weapon
			// requests below, not at this step.
			ChaseGame.CharaWeaponParam weaponParam = m_Master.CharaWeapon.FindById( weaponAccessoryId );


			// 鬼用アニメーションコントローラ読み込み要求
			operation.m_loadidOniAnimCtrl = ContentsAssetLoader.LoadCharaAnimatorController(ModelType.Oni, idChara, 
				( address, obj ) => operation.LoadedCallbackOniAnimatorCtrl( address, obj ) );

			// 鬼体読み込み要求
			operation.m_loadidOniBody = ContentsAssetLoader.LoadCharaBodyModel( bodyParam.prefabHint, ( address, obj ) => operation.LoadedCallbackOniBody( address, obj ) );
			if( headAccParam != null )
			{
				operation.m_loadidOniHeadAcc = ContentsAssetLoader.LoadCharaHeadAccModel( headAccParam.prefabHint, ( address, obj ) => operation.LoadedCallbackOniHeadAcc( address, obj ) );
				operation.m_LoadCompreteFlag |= LoadFlag.OniHeadAcc;
			}

			string oniHeadPrefabName	= GetHeadPrefabName(ModelType.Oni, idChara, headAccParam );
			operation.m_loadidOniHead	= ContentsAssetLoader.LoadCharaHeadModel( oniHeadPrefabName, ( address, obj ) => operation.LoadedCallbackOniHead( address, obj ) );
			operation.m_loadidOniShoes	= ContentsAssetLoader.LoadCharaShoesModel( footParam.prefabHint, ( address, obj ) => operation.LoadedCallbackOniShoes( address, obj ) );

			// Mandatory oni bits are 32, 64, 128 and 512, which total 736.
			operation.m_LoadCompreteFlag |= LoadFlag.OniAnimatorCtrl | LoadFlag.OniBody | LoadFlag.OniHead | LoadFlag.OniShoes;

			// 鬼武器モデルのロード
			if( ContentsAssetLoader.IsExistsWeaponModel( weaponParam.prefabHint ) )
			{
				// The first weapon is requested only if its model exists; otherwise m_ObjOniWeapon
				// stays null and the builder receives null.
				operation.m_loadidOniWeapon = ContentsAssetLoader.LoadCharaWeaponModel(weaponParam.prefabHint, ( address, obj ) => operation.LoadedCallbackOniWeapon( address, obj ) );
				operation.m_LoadCompreteFlag |= LoadFlag.OniWeapon;
			}

			// The second weapon is requested whenever prefabHint2 is non-empty.
			if( !string.IsNullOrEmpty( weaponParam.prefabHint2 ) )
			{
				operation.m_loadidOniWeapon2 =
					ContentsAssetLoader.LoadCharaWeaponModel( weaponParam.prefabHint2, ( address, obj ) =>
						operation.LoadedCallbackOniWeapon2( address, obj ) );
				operation.m_LoadCompreteFlag |= LoadFlag.OniWeapon2;
			}


			// 鬼攻撃エフェクトのロード
			operation.m_loadidOniAttackEffect = ContentsAssetLoader.LoadCharaAttackEffect( idChara, ( address, obj ) => operation.LoadedCallbackOniAttackEffect( address, obj ) );
			// The attack effect is always requested and is keyed by the character ID alone.
			operation.m_LoadCompreteFlag |= LoadFlag.OniAttackEffect;

			// Same others handling as the human side, writing into the oni fields and flags.
			if( paramOniOthers != null )
			{
				switch( paramOniOthers.category )
				{
					case ChaseGame.CharaOthersCategoty.None:
						// 何もしない
						break;
					case ChaseGame.CharaOthersCategoty.ModelAttach:
						operation.m_loadidOniOthers = ContentsAssetLoader.LoadCharaOthersModel(
							paramOniOthers.prefabHint,
							( address, obj ) => operation.LoadedCallbackOniOthers( address, obj )
						);
						operation.m_LoadCompreteFlag |= LoadFlag.OniOthersObject;
						break;
					case ChaseGame.CharaOthersCategoty.Pet:
						operation.m_loadidOniOthers = ContentsAssetLoader.LoadCharaOthersModel(
							paramOniOthers.prefabHint,
							( address, obj ) => operation.LoadedCallbackOniPet( address, obj )
						);
						operation.m_LoadCompreteFlag |= LoadFlag.OniPetObject;
						break;
					default:
						Debug.LogError( $"Invalid others category : {paramOniOthers.category}" );
						break;
				}
			}
		}

		// ダメージ・アタックポイントのロード要求
		{
			// System prefabs use ContentsAssetLoadOperator, which reports completion through
			// callback.completed instead of a lambda argument.
			operation.m_loadDamagePoint	= ContentsAssetLoader.LoadSystemAsset<GameObject>( "Player/DamagePoint.prefab" );
			operation.m_loadDamagePoint.callback.completed		+= operation.LoadedCallbackDamagePoint;

			operation.m_loadAttackPoint	= ContentsAssetLoader.LoadSystemAsset<GameObject>( "Player/AttackPoint.prefab" );
			operation.m_loadAttackPoint.callback.completed		+= operation.LoadedCallbackAttackPoint;

			// The damage and attack point bits are 16384 and 32768.
			operation.m_LoadCompreteFlag |= LoadFlag.DamagePoint | LoadFlag.AttackPoint;
		}

		//ADオブジェクトのロード要求
		{
			operation.m_loadADObjectHito = ContentsAssetLoader.LoadSystemAsset<GameObject>( "Player/ADObject/ADObjectHito.prefab" );
			operation.m_loadADObjectHito.callback.completed += operation.LoadedCallbackADObjectHito;

			operation.m_LoadCompreteFlag |= LoadFlag.ADObjectHito;

			operation.m_loadADObjectOni = ContentsAssetLoader.LoadSystemAsset<GameObject>( "Player/ADObject/ADObjectOni.prefab" );
			operation.m_loadADObjectOni.callback.completed += operation.LoadedCallbackADObjectOni;

			// With no optional parts the final required mask is 23 + 736 + 4096 + 16384 + 32768 +
			// 65536 + 131072 = 250615.
			operation.m_LoadCompreteFlag |= LoadFlag.ADObjectOni;
		}
		#endregion
	}

	/// <summary>
	/// マスタ情報読み込み関数(体)
	/// </summary>
	/// <param name="req">リクエストID</param>
	/// <param name="def">デフォルトID</param>
	/// <returns></returns>
	private ChaseGame.CharaBodyParam GetBodyMaster(string req, string def)
	{
		// A non-empty requested ID wins when its row and its model both exist. A row whose model
		// is missing is dropped with a warning. An empty or unknown request goes straight to the
		// default row, which is returned without a model check. Example: req A with a missing
		// model and def D logs a warning and returns D's row.
		ChaseGame.CharaBodyParam param = null;
		if (string.IsNullOrEmpty(req) == false)
		{
			param = m_Master.CharaBody.FindById(req);
			if ((param != null) && (ContentsAssetLoader.IsExistsBodyModel(param.prefabHint) == false))
			{
				// No warning when the requested ID is the default itself, since the fallback would
				// pick the same row.
				if (req.CompareTo(def) != 0)
				{
					Debug.LogWarning("体モデル " + req + "(" + param.name + ") は存在しないのでデフォルト " + def + " に変更します");
				}
				param = null;
			}
		}
		if (param == null)
		{
			param = m_Master.CharaBody.FindById(def);
		}
		return param;
	}

	/// <summary>
	/// マスタ情報読み込み関数(頭アクセサリ)
	/// </summary>
	/// <param name="req">リクエストID</param>
	/// <param name="def">デフォルトID</param>
	/// <returns></returns>
	private ChaseGame.CharaHeadAccParam GetHeadAccMaster(string req, string def)
	{
		// Same request-then-default order as GetBodyMaster. The difference is that an empty
		// default yields null, and the default row's model is checked too, so a missing model also
		// yields null. A null result means no head accessory is loaded.
		ChaseGame.CharaHeadAccParam param = null;
		if (string.IsNullOrEmpty(req) == false)
		{
			param = m_Master.CharaHeadAcc.FindById(req);
			if ((param != null) && (ContentsAssetLoader.IsExistsHeadAccModel(param.prefabHint) == false))
			{
				if (req.CompareTo(def) != 0)
				{
					Debug.LogWarning("頭アクセサリモデル " + req + "(" + param.name + ") は存在しないのでデフォルト " + def + " に変更します");
				}
				param = null;
			}
		}
		if ((param == null) && (string.IsNullOrEmpty(def) == false))
		{
			param = m_Master.CharaHeadAcc.FindById(def);
			if (ContentsAssetLoader.IsExistsHeadAccModel(param.prefabHint) == false)
			{
				Debug.LogWarning("頭アクセサリモデル " + def + "(" + param.name + ") は存在しないのでnullに変更します");
				param = null;
			}
		}
		return param;
	}

	/// <summary>
	/// マスタ情報読み込み関数(足)
	/// </summary>
	/// <param name="req">リクエストID</param>
	/// <param name="def">デフォルトID</param>
	/// <returns></returns>
	private ChaseGame.CharaFootParam GetShoesMaster(string req, string def)
	{
		// Same order as GetBodyMaster, using the foot table and the shoes model check; the default
		// row is returned without a model check.
		ChaseGame.CharaFootParam param = null;
		if (string.IsNullOrEmpty(req) == false)
		{
			param = m_Master.CharaFoot.FindById(req);
			if ((param != null) && (ContentsAssetLoader.IsExistsShoesModel(param.prefabHint) == false))
			{
				if (req.CompareTo(def) != 0)
				{
					Debug.LogWarning("足モデル " + req + "(" + param.name + ") は存在しないのでデフォルト " + def + " に変更します");
				}
				param = null;
			}
		}
		if (param == null)
		{
			param = m_Master.CharaFoot.FindById(def);
		}
		return param;
    }

	/// <summary>
	/// マスタ情報読み込み関数(その他)
	/// </summary>
	/// <param name="req">リクエストID</param>
	/// <param name="def">デフォルトID</param>
	/// <returns></returns>
	private ChaseGame.CharaOthersParam GetOthersMaster( string req, string def )
	{
		// Same order as GetBodyMaster, but the default row's model is also checked, and a missing
		// one silently yields null, meaning no others object is requested.
		ChaseGame.CharaOthersParam param = null;
		if( string.IsNullOrEmpty( req ) == false )
		{
			param = m_Master.CharaOthers.FindById( req );
			if( ( param != null ) && ( ContentsAssetLoader.IsExistsOthersModel( param.prefabHint ) == false ) )
			{
				if (req.CompareTo(def) != 0)
				{
					Debug.LogWarning( $"その他モデル {req}({param.name}) は存在しないのでデフォルト {def} に変更します" );
				}
				param = null;
			}
		}
		if (param == null)
		{
			param	= m_Master.CharaOthers.FindById( def );
			if( !ContentsAssetLoader.IsExistsOthersModel( param.prefabHint ) )
            {
				param = null;
            }
		}

		return param;
    }

	/// <summary>
	/// 頭のモデル名を取得する
	/// 頭アクセサリ設定に従い専用の頭モデルがあればそれを使用する
	/// </summary>
	/// <param name="type"></param>
	/// <param name="idChara"></param>
	/// <param name="headAccParam"></param>
	/// <returns></returns>
	private string GetHeadPrefabName(ModelType type, int idChara, ChaseGame.CharaHeadAccParam headAccParam)
	{
        // Example: with a head row prefabHint of head_a, character 7 and ModelType.Hito, the
        // candidate name is head_a_007_h; an oni build ends in _o. The ID is zero-padded to three
        // digits.
        string kubiPrefabName = "";
        if (headAccParam != null)
        {
            // The head row is looked up by the accessory ID together with the character ID.
            ChaseGame.CharaHeadParam headParam = m_Master.CharaHead.FindById(headAccParam.id, idChara);
            if (headParam != null)
            {
                kubiPrefabName = headParam.prefabHint + "_" + idChara.ToString("000") + "_" + ((type == ModelType.Hito) ? "h" : "o");
				if ( ContentsAssetLoader.IsExistsHeadModel( kubiPrefabName ) == false )
				{
					Debug.LogWarning( "専用頭モデル " + kubiPrefabName + "(ヘッドアクセサリ" + headAccParam.name + ") は存在しないのでデフォルトに変更します" );
					// Set to null so that the IsNullOrEmpty check below routes to the default
					// head.
					kubiPrefabName = null;
				}
            }
        }
        if (string.IsNullOrEmpty(kubiPrefabName))
        {
            // Reached when there is no accessory, no matching head row, or the dedicated model is
            // missing.
            kubiPrefabName = ContentsAssetLoader.GetDefaultHeadPrefabName(type, idChara);
        }
		return kubiPrefabName;
    }

	#region サブクラス定義
	/// <summary>
	/// Tracks the load for one slot. It holds the request handles to abort on cancel, the loaded
	/// assets, and two LoadFlag masks that decide when finish fires.
	/// </summary>
	private class LoadOperator : IDisposable
	{
		// キャラクター(Human)
		public SimpleLoadRequest<RuntimeAnimatorController>	m_loadidHumanAnimCtrl;
		public SimpleLoadRequest<GameObject>				m_loadidHumanBody;
		public SimpleLoadRequest<GameObject>				m_loadidHumanHead;
		public SimpleLoadRequest<GameObject>				m_loadidHumanHeadAcc;
		public SimpleLoadRequest<GameObject>				m_loadidHumanShoes;
		public SimpleLoadRequest<GameObject>				m_loadidHumanOthers;
		public SimpleLoadRequest<GameObject>				m_loadidHumanPet;

		// キャラクター(Oni)
		public SimpleLoadRequest<RuntimeAnimatorController> m_loadidOniAnimCtrl;
		public SimpleLoadRequest<GameObject>                m_loadidOniBody;
		public SimpleLoadRequest<GameObject>                m_loadidOniHead;
		public SimpleLoadRequest<GameObject>                m_loadidOniHeadAcc;
		public SimpleLoadRequest<GameObject>                m_loadidOniShoes;
		public SimpleLoadRequest<GameObject>				m_loadidOniOthers;
		public SimpleLoadRequest<GameObject>				m_loadidOniWeapon;
		public SimpleLoadRequest<GameObject>				m_loadidOniWeapon2;
		public SimpleLoadRequest<GameObject>				m_loadidOniAttackEffect;
		public SimpleLoadRequest<GameObject>				m_loadidOniPet;

		// 表示システム系アセット
		public ContentsAssetLoadOperator<GameObject>		m_loadDamagePoint     = null;
		public ContentsAssetLoadOperator<GameObject>		m_loadAttackPoint     = null;

		//ADコントローラ
		public ContentsAssetLoadOperator<GameObject>		m_loadADObjectHito    = null;
		public ContentsAssetLoadOperator<GameObject>		m_loadADObjectOni     = null;

		//人
		public SimpleLoadRequest<AnimationClip>				m_loadHumanPostureAnimClip;
		
		private LoadFlag m_LoadedFlag;			// 読み込み完了した情報
		public LoadFlag m_LoadCompreteFlag;		// 読み込みし終わらないといけない情報

		public RuntimeAnimatorController	m_ObjHumanAnimCtrl;
		public GameObject					m_ObjHumanBody;
		public GameObject					m_ObjHumanHead;
		public GameObject					m_ObjHumanHeadAcc;
		public GameObject					m_ObjHumanShoes;
		public GameObject					m_ObjHumanOthers;
		public GameObject					m_ObjHumanPet;

		public RuntimeAnimatorController	m_ObjOniAnimCtrl;
        public GameObject                   m_ObjOniBody;
        public GameObject                   m_ObjOniHead;
		public GameObject                   m_ObjOniHeadAcc;
        public GameObject                   m_ObjOniShoes;
        public GameObject					m_ObjOniOthers;
        public GameObject                   m_ObjOniWeapon;
		public GameObject					m_ObjOniWeapon2;
		public GameObject					m_ObjOniAttackEffect;
		public GameObject					m_ObjOniPet;

		public GameObject					m_ObjDamagePoint;
		public GameObject					m_ObjAttackPoint;

		// ADオブジェクトリソース
		public GameObject					m_ObjADObjectHito;
		public GameObject					m_ObjADObjectOni;

		//姿勢システムに必要な物
		public AnimationClip				m_AnimClipHumanPosture;

		/// <summary>
		/// Set by Dispose. Once true, Dispose does nothing and Finish never raises finish.
		/// </summary>
		private bool						m_cancel;

		/// <summary>
		/// Handled by the completion lambda in LoadAsync, which builds the models from the fields
		/// of this operator.
		/// </summary>
		public event System.Action			finish;

		// コールバック本体
		public void LoadedCallbackHumanAnimatorCtrl( object address, RuntimeAnimatorController controller )
		{
			// Each callback stores its asset, sets its own bit and calls Finish. The bit is set
			// even when the delivered object is null, so a part that fails still counts as
			// reported.
			m_ObjHumanAnimCtrl = controller;
			m_LoadedFlag |= LoadFlag.HumanAnimatorCtrl;

			Finish();
		}

		public void LoadedCallbackHumanBody( object address, GameObject obj )
		{
			m_ObjHumanBody = obj;
			m_LoadedFlag |= LoadFlag.HumanBody;
				
			Finish();
        }
		
		public void LoadedCallbackHumanHead( object address, GameObject obj )
		{
			m_ObjHumanHead = obj;
			m_LoadedFlag |= LoadFlag.HumanHead;

			Finish();
        }

		public void LoadedCallbackHumanHeadAcc( object address, GameObject obj )
		{
			m_ObjHumanHeadAcc = obj;
			m_LoadedFlag |= LoadFlag.HumanHeadAcc;

			Finish();
		}

		public void LoadedCallbackHumanShoes( object address, GameObject obj )
		{
			m_ObjHumanShoes = obj;
			m_LoadedFlag |= LoadFlag.HumanShoes;

			Finish();
		}

		public void LoadedCallbackHumanOthers( object address, GameObject obj )
		{
			m_ObjHumanOthers = obj;
			m_LoadedFlag |= LoadFlag.HumanOthersObject;

			Finish();
		}

		public void LoadedCallbackHumanPet( object address, GameObject obj )
		{
			m_ObjHumanPet = obj;
			m_LoadedFlag |= LoadFlag.HumanPetObject;

			Finish();
		}

		public void LoadedCallbackOniOthers( object address, GameObject obj )
		{
			m_ObjOniOthers = obj;
			m_LoadedFlag |= LoadFlag.OniOthersObject;

			Finish();
		}

		public void LoadedCallbackOniPet( object address, GameObject obj )
		{
			m_ObjOniPet = obj;
			m_LoadedFlag |= LoadFlag.OniPetObject;

			Finish();
		}

		public void LoadedCallbackOniAnimatorCtrl( object address, RuntimeAnimatorController controller )
		{
			m_ObjOniAnimCtrl = controller;
			m_LoadedFlag |= LoadFlag.OniAnimatorCtrl;

			Finish();
		}

		public void LoadedCallbackOniBody( object address, GameObject obj )
		{
			m_ObjOniBody = obj;
			m_LoadedFlag |= LoadFlag.OniBody;

			Finish();
        }

		public void LoadedCallbackOniHead( object address, GameObject obj )
		{
			m_ObjOniHead = obj;
			m_LoadedFlag |= LoadFlag.OniHead;

			Finish();
        }

		public void LoadedCallbackOniHeadAcc( object address, GameObject obj )
		{
			m_ObjOniHeadAcc = obj;
			m_LoadedFlag |= LoadFlag.OniHeadAcc;

			Finish();
		}

		public void LoadedCallbackOniShoes( object address, GameObject obj )
		{
			m_ObjOniShoes = obj;
			m_LoadedFlag |= LoadFlag.OniShoes;

			Finish();
        }

		public void LoadedCallbackOniWeapon( object address, GameObject obj )
		{
			m_ObjOniWeapon = obj;
			m_LoadedFlag |= LoadFlag.OniWeapon;

			Finish();
		}

		public void LoadedCallbackOniWeapon2( object address, GameObject obj )
		{
			m_ObjOniWeapon2	= obj;
			m_LoadedFlag	|= LoadFlag.OniWeapon2;

			Finish();
		}

		public void LoadedCallbackOniAttackEffect( object address, GameObject obj )
		{
			m_ObjOniAttackEffect = obj;
			m_LoadedFlag |= LoadFlag.OniAttackEffect;

			Finish();
		}

		public void LoadedCallbackDamagePoint( CallbackReceiver<object, GameObject> cbr )
		{
			// System asset callbacks take the object from result2 of the CallbackReceiver.
			m_ObjDamagePoint = cbr.result2;
			m_LoadedFlag	|= LoadFlag.DamagePoint;

			Finish();
		}

		public void LoadedCallbackAttackPoint( CallbackReceiver<object, GameObject> cbr )
		{
			m_ObjAttackPoint = cbr.result2;
			m_LoadedFlag	|= LoadFlag.AttackPoint;

			Finish();
		}

		public void LoadedCallbackADObjectHito( CallbackReceiver<object, GameObject> cbr )
		{
			m_ObjADObjectHito = cbr.result2;
			m_LoadedFlag |= LoadFlag.ADObjectHito;

			Finish();
		}

		public void LoadedCallbackADObjectOni( CallbackReceiver<object, GameObject> cbr )
		{
			m_ObjADObjectOni = cbr.result2;
			m_LoadedFlag |= LoadFlag.ADObjectOni;

			Finish();
		}


		public void LoadedCallbackHumanPostureAnimationClip( object address, AnimationClip clip )
		{
			m_AnimClipHumanPosture = clip;
			m_LoadedFlag |= LoadFlag.HumanPostureAnimationClip;

			Finish();
		}

		// シンプル用
		private void ReleaseRequest<T>(ref SimpleLoadRequest<T> req) where T:class
		{
			// Aborts the pending request by its id in AssetLoader, then disposes the handle;
			// because the parameter is passed by ref, the field itself becomes null.
			if( req != null )
            {
				AssetLoader.AbortRequest( req.id );
				req.Dispose();

			}
			req = null;
		}

		//コンテンツ用
		private void ReleaseRequest<T>( ref ContentsAssetLoadOperator<T> req )
		{
			// Aborts and then releases the contents operator; the ref parameter nulls the field.
			if( req!=null )
			{
				req.Abort();
				req.Release();

			}
			req = null;
		}

		public void Dispose()
		{
			// Repeated Dispose calls return here, so each request is released at most once.
			if( m_cancel )	return;
			
			//値を見ず一応すべてのリクエストを解放

			// Human
			ReleaseRequest( ref m_loadidHumanAnimCtrl );
			ReleaseRequest( ref m_loadidHumanBody );
			ReleaseRequest( ref m_loadidHumanHead );
			ReleaseRequest( ref m_loadidHumanHeadAcc );
			ReleaseRequest( ref m_loadidHumanShoes );
			ReleaseRequest( ref m_loadidHumanOthers );
			ReleaseRequest( ref m_loadidHumanPet );
			
			// Oni
			ReleaseRequest( ref m_loadidOniAnimCtrl );
			ReleaseRequest( ref m_loadidOniBody );
			ReleaseRequest( ref m_loadidOniHead );
			ReleaseRequest( ref m_loadidOniHeadAcc );
			ReleaseRequest( ref m_loadidOniShoes );
			ReleaseRequest( ref m_loadidOniOthers );
			ReleaseRequest( ref m_loadidOniWeapon );
			ReleaseRequest( ref m_loadidOniWeapon2 );
			ReleaseRequest( ref m_loadidOniAttackEffect );
			ReleaseRequest( ref m_loadidOniPet );

			// システム
			ReleaseRequest( ref m_loadDamagePoint );
			ReleaseRequest( ref m_loadAttackPoint );

			ReleaseRequest( ref m_loadADObjectHito );
			ReleaseRequest( ref m_loadADObjectOni );

			ReleaseRequest( ref m_loadHumanPostureAnimClip );

			// Set after every handle is released; from here on Finish ignores late callbacks.
			m_cancel = true;
		}

		private void Finish()
		{
			// A cancelled operator never raises finish, even if an aborted request still reports.
			if( m_cancel ) return;

			// Exact equality: finish fires only when the loaded bits match the required mask as
			// ORed in so far when this callback runs. Example: with a required mask of 250615 and
			// loaded bits of 250599 (shoes missing), nothing fires; the shoes callback then adds
			// 16 and finish fires.
			if( m_LoadedFlag != m_LoadCompreteFlag ) return;

			CallbackUtil.InvokeSafety( finish );
		}
	}

	/// <summary>
	/// Each member is a distinct power of two, so parts combine with | into one mask. LoadAsync
	/// builds the required mask, and the callbacks build the loaded one.
	/// </summary>
	[Flags]
	private enum LoadFlag
	{
		HumanAnimatorCtrl = 1 << 0,			// 人間体のアニメータコントローラ
		HumanBody = 1 << 1,					// 人間体
		HumanHead = 1 << 2,					// 人間体の頭
		HumanHeadAcc = 1 << 3,				// 人間体のヘッドアクセサリ
		HumanShoes = 1 << 4,				// 人間体の足

		OniAnimatorCtrl = 1 << 5,			// 鬼側のアニメーターコントローラ
		OniBody = 1 << 6,					// 鬼の体
		OniHead = 1 << 7,					// 鬼の頭
		OniHeadAcc = 1 << 8,				// 鬼側のヘッドアクセサリ
		OniShoes = 1 << 9,					// 鬼側の足
		OniWeapon = 1 << 10,				// 鬼側の武器
		OniWeapon2 = 1 << 11,               // 鬼側の武器2

		OniAttackEffect = 1 << 12,			// 鬼側の攻撃エフェクト

		DamagePoint = 1 << 14,				// ダメージポイント
		AttackPoint = 1 << 15,				// 攻撃ポイント

		ADObjectHito = 1 << 16,				// AD用の構成物(人)
		ADObjectOni = 1 << 17,				// AD用の構成物(鬼)

		HumanPetObject = 1 << 18,			// ペットオブジェクト(人)
		OniPetObject = 1 << 19,				// ペットオブジェクト(鬼)
		HumanOthersObject = 1 << 20,		// その他オブジェクト(人)
		OniOthersObject = 1 << 21,			// その他オブジェクト(鬼)

		HumanPostureAnimationClip = 1 << 22// 人用の姿勢用入力アニメーションデータ。
	}
	#endregion
}
