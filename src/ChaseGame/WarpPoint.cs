/*
 * One end of a warp pair. When enabled, it finds its loop effect, arrival effect and model
 * renderer among its children. It shows its enabled state by swapping the model's material and
 * plays effects while waiting and on a successful warp. SetMlapiMode attaches a WarpPointMlapi
 * linked to the parent that manages the pair.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
namespace ChaseGame
{
    public class WarpPoint : MonoBehaviour
    {
        [SerializeField]  private WarpPoint targetPoint;

        [SerializeField] private Material enableMaterial;
        [SerializeField] private Material disableMaterial;

        MeshRenderer m_renderer;
        ParticleSystem m_loopEffect;
        ParticleSystem m_warpEffect;

        public int ID { get; set; }
        public WarpPoint GetTargetPoint => this.targetPoint;

        void OnEnable()
        {
            // The children ef_warp_loop, ef_warp_act and MdlCmnWarpPoint must exist, or enabling
            // throws. The loop effect starts hidden.
            this.m_loopEffect = this.transform.Find("ef_warp_loop").GetComponent<ParticleSystem>();
            this.m_warpEffect = this.transform.Find("ef_warp_act").GetComponent<ParticleSystem>();
            this.m_loopEffect.gameObject.SetActive(false);
            this.m_renderer = this.transform.Find("MdlCmnWarpPoint").GetComponent<MeshRenderer>();
        }
        
        
        public void SetMinimapSize(float miniMapSize)
        {
            // The scale is multiplied, not set: calling this twice with 2 leaves the minimap
            // marker four times its original size.
            this.transform.Find("MiniMap").localScale *= miniMapSize;
        }

        
        public IWarpPointMlapi SetMlapiMode(IWarpPointParent iWPP)
        {
            // Each call adds another component.
            WarpPointMlapi script = this.gameObject.AddComponent<WarpPointMlapi>();
            script.Parent = iWPP;
            return script;
        }
        
        public void SetEnable(bool b)
        {
            if (b)
            {
                this.m_renderer.material = this.enableMaterial;
            }
            else
            {
                this.m_renderer.material = this.disableMaterial;
            }
            
        }

        public void SetWaitEffect(bool enable)
        {
            // Enabling returns early while the loop effect or any child system is still alive, so
            // the loop is not restarted. Disabling stops and hides it.
            if (enable)
            {
                // ワープ移動先ポイント
                if (this.m_loopEffect.IsAlive(true)) return;
                this.m_loopEffect.Play();
                this.m_loopEffect.gameObject.SetActive(true);
            }
            else
            {
                this.m_loopEffect.Stop();
                this.m_loopEffect.gameObject.SetActive(false);
            }
        }

        public void SuccessEffect()
        {
            // ワープ先ポイント
            this.m_warpEffect.Play();
        }
        
    
    }
}
