/*
 * Extension methods on CharacterModels that switch between the Oni model and pet (Chaser role) and
 * the Hito model and pet (Getter and every other role). They also move all four objects to a layer
 * and fire an animator trigger on both models. Activate enables the target role's objects and
 * disables the other role's. With transferAnimation, it first copies animator parameters, the
 * playing state and emote state onto the model being shown, so the motion carries on across the
 * switch. Objects are null-checked before SetActive, but the transfer path reads components from
 * both models, so it needs both to be present.
 */
using UnityEngine;

/// <summary>
/// キャラクターモデルを扱う奴ー
/// 今までのGameObject(picName = ObjName)での切り替えに対して
/// ロールによる切り替え、SceneSelect外で切り替えがあるためチート感が
/// 非常に強い実装になった
/// 
/// 理想：
/// CharacterModels以外は、切り替えがあろうと想定しない
/// 
/// 逸らす実装：
/// CharacterModelsが[ T player ] である場合
/// T player はroleと切り替え必要なオブジェクト群（モデルなど）のペアである
/// 面倒なので「get {} where = addNotify」してしまおう
/// </summary>
/// 
public static class CharacterModelsSupport {
	/// <summary>
	/// A null models is a no-op.
	/// </summary>
	static public void Activate(this CharacterModels models, ChaseGame.GameConstants.Role role, bool transferAnimation = false) {
		if (models == null)
			return;

		// Any role other than Chaser falls through to the Getter branch, because default shares
		// that case.
		switch (role) {
			case ChaseGame.GameConstants.Role.Chaser:
				if (models.OniModel)
					models.OniModel.SetActive(true);
				if (models.OniPet)
					models.OniPet.SetActive(true);
				// TransferAnimator writes into its first argument, so this reads from the Hito
				// animator and writes into the Oni one. It runs after Oni is enabled and before
				// Hito is disabled, so both animators are active while values are copied.
				if (transferAnimation) {
					var transferOldtor = models.OniModel.GetComponentInChildren<Animator>();
					var transferNewtor = models.HitoModel.GetComponentInChildren<Animator>();
					TransferAnimator(transferOldtor, transferNewtor);
					var transferOldEmote = models.OniModel.GetComponent<PlayerCharaEmote>();
					var transferNewEmote = models.HitoModel.GetComponent<PlayerCharaEmote>();
					PlayerCharaEmote.Transfer(transferOldEmote, transferNewEmote);
				}
				if (models.HitoModel)
					models.HitoModel.SetActive(false);
				if (models.HitoPet)
					models.HitoPet.SetActive(false);
				break;
			default:
			case ChaseGame.GameConstants.Role.Getter:
				if (models.HitoModel)
					models.HitoModel.SetActive(true);
				if (models.HitoPet)
					models.HitoPet.SetActive(true);
				// This mirrors the Chaser branch: it reads from the Oni animator and writes into
				// the Hito animator before Oni is disabled.
				if (transferAnimation) {
					var transferOldtor = models.HitoModel.GetComponentInChildren<Animator>();
					var transferNewtor = models.OniModel.GetComponentInChildren<Animator>();
					TransferAnimator(transferOldtor, transferNewtor);
					var transferOldEmote = models.HitoModel.GetComponent<PlayerCharaEmote>();
					var transferNewEmote = models.OniModel.GetComponent<PlayerCharaEmote>();
					PlayerCharaEmote.Transfer(transferOldEmote, transferNewEmote);
				}
				if (models.OniModel)
					models.OniModel.SetActive(false);
				if (models.OniPet)
					models.OniPet.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Copies each parameter of the first animator's controller by name hash, reading values from
	/// the second animator, then jumps the first animator to the second's layer-0 state. For
	/// triggers, GetBool reports whether the trigger is still pending, so a pending trigger is set
	/// again and any other is reset.
	/// </summary>
	static private void TransferAnimator(UnityEngine.Animator animatorNew, UnityEngine.Animator animatorOld) {
		foreach (var animatorParameter in animatorNew.parameters) {
			switch (animatorParameter.type) {
				case UnityEngine.AnimatorControllerParameterType.Float:
					animatorNew.SetFloat(animatorParameter.nameHash, animatorOld.GetFloat(animatorParameter.nameHash));
					break;
				case UnityEngine.AnimatorControllerParameterType.Int:
					animatorNew.SetInteger(animatorParameter.nameHash, animatorOld.GetInteger(animatorParameter.nameHash));
					break;
				case UnityEngine.AnimatorControllerParameterType.Bool:
					animatorNew.SetBool(animatorParameter.nameHash, animatorOld.GetBool(animatorParameter.nameHash));
					break;
				case UnityEngine.AnimatorControllerParameterType.Trigger:
					if (animatorOld.GetBool(animatorParameter.nameHash))
						animatorNew.SetTrigger(animatorParameter.nameHash);
					else
						animatorNew.ResetTrigger(animatorParameter.nameHash);
					break;
			}
		}
		// A zero length means no transition is in progress, so the current state is used instead
		// of the state being entered.
		var stateOld = animatorOld.GetNextAnimatorStateInfo(0);
		if (stateOld.length == 0) {
			stateOld = animatorOld.GetCurrentAnimatorStateInfo(0);
		}
		// Playing at the same normalized time and then calling Update(0) applies the pose at once
		// without advancing time, so the new model matches in the same frame.
		animatorNew.Play(stateOld.fullPathHash, 0, stateOld.normalizedTime);
		animatorNew.Update(0.0f);
	}


	/// <summary>
	/// Hito and any unlisted display state show the Getter objects, and Oni shows the Chaser
	/// objects; animation is never transferred here.
	/// </summary>
	static public void Activate(this CharacterModels models, ChaseGame.System.CharaDispState role) {
		if (models == null)
			return;
		switch (role) {
			case ChaseGame.System.CharaDispState.Hito:
			default:
				Activate(models, ChaseGame.GameConstants.Role.Getter, false);
				break;
			case ChaseGame.System.CharaDispState.Oni:
				Activate(models, ChaseGame.GameConstants.Role.Chaser, false);
				break;
		}
	}

	/// <summary>
	/// Every present object of both roles is moved, including the hidden ones, so whichever model
	/// is shown later is already on the layer.
	/// </summary>
	static public void ChangeLayer(this CharacterModels models, int layer) {
		if (models == null)
			return;
		if (models.HitoModel != null)
			models.HitoModel.gameObject.SetLayerRecursively(layer);
		if (models.OniModel != null)
			models.OniModel.gameObject.SetLayerRecursively(layer);
		if (models.HitoPet != null)
			models.HitoPet.gameObject.SetLayerRecursively(layer);
		if (models.OniPet != null)
			models.OniPet.gameObject.SetLayerRecursively(layer);
	}
	/// <summary>
	/// LayerMask.NameToLayer returns -1 for an unknown name, and that value is passed on unchanged.
	/// </summary>
	static public void ChangeLayer(this CharacterModels models, string layerName) {
		models.ChangeLayer(LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// The trigger is fired on both models whether or not they are active; every other trigger is
	/// reset first, so only this motion is pending.
	/// </summary>
	static public void SetMotion(this CharacterModels models, string motion) {
		if (models != null && models.HitoModel != null) {

			// Passing true lets the search include inactive children, so the hidden model's
			// animator is found too.
			var playerCharaAnimEvent = models.HitoModel.GetComponentInChildren<ChaseGame.PlayerCharaAnimEvent>(true);
			if (playerCharaAnimEvent != null) {
				var animator = playerCharaAnimEvent.GetComponent<Animator>();
				if (animator != null && animator.parameters != null) {
					foreach (var parameter in animator.parameters) {
						if (parameter.type == AnimatorControllerParameterType.Trigger)
							animator.ResetTrigger(parameter.nameHash);
					}
					animator.SetTrigger(motion);
				}
			}
		}

		if (models != null && models.OniModel != null) {

			var playerCharaAnimEvent = models.OniModel.GetComponentInChildren<ChaseGame.PlayerCharaAnimEvent>(true);
			if (playerCharaAnimEvent != null) {
				var animator = playerCharaAnimEvent.GetComponent<Animator>();
				if (animator != null && animator.parameters != null) {
					foreach (var parameter in animator.parameters) {
						if (parameter.type == AnimatorControllerParameterType.Trigger)
							animator.ResetTrigger(parameter.nameHash);
					}
					animator.SetTrigger(motion);
				}
			}
		}
	}
}
