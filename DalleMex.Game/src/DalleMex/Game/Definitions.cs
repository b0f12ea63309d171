/*
 * Stage definitions in a form JsonUtility can fill: campaign, tower and dungeon lists of stages,
 * each with its waves of enemies and an offsets id. DefinitionsModel wraps each list in a DefModel
 * for lookup by id. A null data object or a missing list becomes an empty list, so lookups find
 * nothing instead of failing.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Game
{
    [Serializable]
    public class EnemyDefData
    {
        public int Attack;
        public int Health;
    }

    /// <summary>
    /// A stage: its enemies wave by wave, and the id of the spawn offsets its fights use.
    /// </summary>
    [Serializable]
    public class StageDefData
    {
        public int id;
        public string fights_offsets_id;
        public List<List<EnemyDefData>> waves = new List<List<EnemyDefData>>();

        public StageDefData Copy()
        {
            // MemberwiseClone copies only the top level, so the copy shares the waves list and its
            // enemies with the stored definition.
            return (StageDefData)MemberwiseClone();
        }
    }

    [Serializable]
    public class CampaignDefData : StageDefData
    {
    }

    [Serializable]
    public class TowerDefData : StageDefData
    {
    }

    [Serializable]
    public class DungeonDefData : StageDefData
    {
    }

    public class DefModel<T> where T : StageDefData
    {
        private readonly List<T> _definitions;

        public DefModel(List<T> definitions)
        {
            _definitions = definitions ?? new List<T>();
        }

        public T GetDefinition(int id, bool copy, bool logIfMissing)
        {
            // Find returns the first match, so with duplicate ids the earlier entry wins; no match
            // gives null.
            T definition = _definitions.Find(d => d.id == id);
            if (definition == null && logIfMissing)
            {
                Log.Error("Missing " + typeof(T).Name + " " + id);
            }
            return copy && definition != null ? (T)definition.Copy() : definition;
        }

        public int GetStageCount()
        {
            // Counts entries, not the highest id: ids 1, 2 and 5 give 3.
            return _definitions.Count;
        }
    }

    /// <summary>
    /// The stage definitions, read from Resources/Definitions.json.
    /// </summary>
    [Serializable]
    public class DefinitionsData
    {
        public List<CampaignDefData> Campaign;
        public List<TowerDefData> Tower;
        public List<DungeonDefData> Dungeon;
    }

    public class DefinitionsModel
    {
        public DefinitionsModel(DefinitionsData data)
        {
            // Reached when the Definitions resource is missing; all three models then start empty.
            if (data == null)
            {
                data = new DefinitionsData();
            }
            CampaignDefModel = new DefModel<CampaignDefData>(data.Campaign);
            TowerDefModel = new DefModel<TowerDefData>(data.Tower);
            DungeonDefModel = new DefModel<DungeonDefData>(data.Dungeon);
        }

        public DefModel<CampaignDefData> CampaignDefModel { get; private set; }

        public DefModel<TowerDefData> TowerDefModel { get; private set; }

        public DefModel<DungeonDefData> DungeonDefModel { get; private set; }
    }
}
