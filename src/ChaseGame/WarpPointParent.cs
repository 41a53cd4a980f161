/*
 * Owns the two warp points of a pair. On first request it gives each one a WarpPointMlapi linked
 * back to this parent and caches the results.
 */
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
namespace ChaseGame
{
    public class WarpPointParent : MonoBehaviour, IWarpPointParent
    {
        [SerializeField]
        WarpPoint WarpPoint1;
        [SerializeField]
        WarpPoint WarpPoint2;

        public int Id { get; set; } = int.MinValue;
        
        void Awake()
        {
            
        }

        IWarpPointMlapi[] iWarpPointMlapis;

        public IWarpPointMlapi[] SetWarpPointMlapis()
        {
            // Later calls return the cached array, so each point gets its component only once.
            if(this.iWarpPointMlapis != null)
            {
                return this.iWarpPointMlapis;
            }

            WarpPoint[] warpPoints = { WarpPoint1, WarpPoint2 };

            this.iWarpPointMlapis = new IWarpPointMlapi[warpPoints.Length];

            foreach ((WarpPoint wp, int index) in warpPoints.Select((wp, index) => (wp, index)))
            {
                var mlapi  = wp.GetComponent<WarpPointMlapi>();
                // Index 0 holds WarpPoint1's component and index 1 holds WarpPoint2's.
                this.iWarpPointMlapis[index] = wp.SetMlapiMode(this);
            }
            return this.iWarpPointMlapis;
        }
        /// <summary>
        /// Returns null until SetWarpPointMlapis has run.
        /// </summary>
        public IWarpPointMlapi[] GetWarpPointMlapis()
        {
            return this.iWarpPointMlapis;
        }
        
        
        
    }
}
