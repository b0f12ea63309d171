/*
 * Fills a fixed pool of stat rows from a list of stats and hides the rows it does not use.
 */
using System.Collections.Generic;
using DalleMex.Game;

namespace DalleMex.Presentation
{
    public class WeaponStatsBehaviour : Behaviour
    {
        public WeaponStatBehaviour[] Stats;
        
        public void Draw(List<StatData> stats)
        {
            int index = 0;
            
            // Every row is hidden first, so rows left over from a longer earlier list do not stay
            // visible.
            foreach (var stat in Stats)
            {
                stat.gameObject.SetActive(false);
            }
            
            foreach (var statData in stats)
            {
                // Stats without a Definition take no row. The index counts only shown stats, and
                // stats beyond the pool's length are dropped.
                if (statData.Definition != null)
                {
                    if (index < Stats.Length)
                    {
                        var stat = Stats[index];
                        stat.gameObject.SetActive(true);
                        stat.SetData(statData);
                    }

                    index++;
                }
            }
        }
    }
}
