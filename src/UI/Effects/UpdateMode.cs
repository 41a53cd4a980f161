/*
 * Time source for effect updates: normal, or unaffected by time scale.
 */
using UnityEngine;

namespace UI.Effects {
  public enum UpdateMode {
      Normal,         // 通常
      UnscaledTime    // アニメーションの時間スケールに影響を受けない
  }
}
