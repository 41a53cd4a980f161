/*
 * Exposes a ParameterTexture and a settable parameterIndex for that object.
 */
using UnityEngine;

namespace UI.Effects
{
    public interface IParameterTexture {
        int parameterIndex { get; set; }
        ParameterTexture ptex { get; }
    }
}
