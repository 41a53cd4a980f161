/*
 * Where an effect is drawn: the rect, a fit to the texture's aspect, or per character.
 */
using UnityEngine;

namespace UI.Effects {
    public enum EffectArea {
        RectTransform,  // RectTransform以内に出力
        Fit,            // Textureの縦横比を合わせたRectTransform以内に出力
        Character,      // Fitと同じ動作だが、ParameterTextureで画像サイズを常時取得する
    }
}
