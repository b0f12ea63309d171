// Stand-in for the fight engine (DalleMex.FightCore): decides each fight of a stage from the two
// teams' power, computed from the heroes' session data (and their weapons) and the stage
// definition's enemies, and gives each fight a duration. A plain stand-in, not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using DalleMex.Game;

namespace DalleMex.FightCore
{
    public interface IHeroDataReadOnly
    {
        int Attack { get; }
        int Health { get; }
    }

    public class UnitData : IHeroDataReadOnly
    {
        public UnitData(int attack, int maxHealth)
        {
            Attack = attack;
            MaxHealth = maxHealth;
            Health = maxHealth;
        }

        public int Attack { get; private set; }

        public int MaxHealth { get; private set; }

        public int Health { get; internal set; }

        public void Reset()
        {
            Health = MaxHealth;
        }
    }

    public class FightSquad
    {
        public List<UnitData> UnitDatas = new List<UnitData>();
    }

    /// <summary>
    /// A team of squads; an enemy team has one squad per wave.
    /// </summary>
    public class FightTeam
    {
        public List<FightSquad> Squads = new List<FightSquad>();
    }

    public class FightData
    {
        /// <summary>
        /// Milliseconds.
        /// </summary>
        public double Duration;
    }
}

namespace DalleMex.Game
{
    using DalleMex.FightCore;

    public class FightUtils
    {
        private static GameContext _gameContext;

        public FightUtils(GameContext gameContext)
        {
            _gameContext = gameContext;
        }

        /// <summary>
        /// A hero's attack and health grow by a tenth per level; its weapon adds its attack.
        /// </summary>
        public static FightTeam GetFightTeamFromSessionDatas(List<HeroSessionData> heroes)
        {
            var squad = new FightSquad();
            foreach (HeroSessionData hero in heroes)
            {
                float levelFactor = 1f + 0.1f * (hero.Level - 1);
                WeaponSessionData weapon = _gameContext.WeaponModel.GetWeapon(hero.Weapon);
                squad.UnitDatas.Add(new UnitData((int)(hero.Attack * levelFactor) + (weapon?.Attack ?? 0), (int)(hero.Health * levelFactor)));
            }
            return new FightTeam { Squads = { squad } };
        }

        public static FightTeam GetPlayersFightTeam(List<string> squad)
        {
            return GetFightTeamFromSessionDatas(squad.Select(_gameContext.HeroModel.GetHero).Where(h => h != null).ToList());
        }

        public static FightTeam GetCampaignEnemies(string stageId)
        {
            return GetEnemies(_gameContext.DefinitionsModel.CampaignDefModel.GetDefinition(int.Parse(stageId), false, true));
        }

        public static FightTeam GetTowerEnemies(int stageId)
        {
            return GetEnemies(_gameContext.DefinitionsModel.TowerDefModel.GetDefinition(stageId, false, true));
        }

        private static FightTeam GetEnemies(StageDefData stage)
        {
            var team = new FightTeam();
            foreach (List<EnemyDefData> wave in stage.waves)
            {
                var squad = new FightSquad();
                squad.UnitDatas.AddRange(wave.Select(e => new UnitData(e.Attack, e.Health)));
                team.Squads.Add(squad);
            }
            return team;
        }

        /// <summary>
        /// The player's first squad fights the enemy squads one after another, keeping its
        /// wounds; a fight lasts until one side has dealt the other's health at its attack per
        /// second. The stage is won when every enemy squad is beaten.
        /// </summary>
        public static List<FightData> CalculateStage(string name, string fightsOffsetsId, FightTeam player, FightTeam enemy, out bool playerWin, out List<List<IHeroDataReadOnly>> enemies, out List<List<IHeroDataReadOnly>> allies)
        {
            var results = new List<FightData>();
            List<UnitData> playerUnits = player.Squads[0].UnitDatas;
            allies = player.Squads.Select(s => s.UnitDatas.Cast<IHeroDataReadOnly>().ToList()).ToList();
            enemies = enemy.Squads.Select(s => s.UnitDatas.Cast<IHeroDataReadOnly>().ToList()).ToList();
            playerWin = true;

            for (int wave = 0; wave < enemy.Squads.Count && playerWin; wave++)
            {
                List<UnitData> enemyUnits = enemy.Squads[wave].UnitDatas;
                int playerAttack = playerUnits.Where(u => u.Health > 0).Sum(u => u.Attack);
                int enemyAttack = enemyUnits.Sum(u => u.Attack);
                double secondsToWin = playerAttack > 0 ? (double)enemyUnits.Sum(u => u.Health) / playerAttack : double.MaxValue;
                double secondsToLose = enemyAttack > 0 ? (double)playerUnits.Sum(u => u.Health) / enemyAttack : double.MaxValue;
                playerWin = secondsToWin < secondsToLose;
                double seconds = Math.Min(secondsToWin, secondsToLose);
                Wound(playerUnits, (int)(enemyAttack * seconds));
                Wound(enemyUnits, (int)(playerAttack * seconds));
                results.Add(new FightData { Duration = seconds * 1000 });
            }
            return results;
        }

        private static void Wound(List<UnitData> units, int damage)
        {
            foreach (UnitData unit in units)
            {
                int taken = Math.Min(unit.Health, damage);
                unit.Health -= taken;
                damage -= taken;
            }
        }
    }
}
