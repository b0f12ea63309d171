/*
 * Guild data in two shapes, the backend's serialised fields and the game's own. GuildsModel turns
 * a reply list into the second shape, and the multiplayer context owns one such model.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Multiplayer
{
    [Serializable]
    public class GuildBackendData
    {
        public string id;
        public string name;
        public int members;
    }

    public class GuildData
    {
        public string Id;
        public string Name;
        public int Members;
    }

    /// <summary>
    /// The guilds of the last reply, turned from the backend's form into the game's.
    /// </summary>
    public class GuildsModel
    {
        private readonly List<GuildData> _guilds = new List<GuildData>();

        public void Load(List<GuildBackendData> guilds)
        {
            // Cleared first, so each Load replaces the guilds rather than adding to them.
            _guilds.Clear();
            foreach (GuildBackendData guild in guilds)
            {
                _guilds.Add(new GuildData { Id = guild.id, Name = guild.name, Members = guild.members });
            }
        }

        public List<GuildData> GetGuilds()
        {
            // Returns the live list, so a later Load changes what callers already hold.
            return _guilds;
        }
    }

    public class MultiplayerContext
    {
        public GuildsModel GuildsModel { get; } = new GuildsModel();
    }
}
