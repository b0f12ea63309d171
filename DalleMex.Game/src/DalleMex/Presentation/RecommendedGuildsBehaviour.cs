/*
 * Shows guilds in a recycling loop scroll: the list starts empty when the game context is ready,
 * is replaced when backend guilds arrive, and each visible cell is filled on demand through the
 * scroll model's update event. Backend data is first loaded into the multiplayer guilds model, and
 * cells show what that model returns.
 */
using DalleMex.Multiplayer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalleMex.Presentation
{
    public class RecommendedGuildsBehaviour : Behaviour
    {
        public LoopScrollRect LoopScroll;

        private List<GuildData> _allData;
        private GuildData _selectedItemData;

        public override void OnGameContextReady()
        {
            base.OnGameContextReady();

            _allData = new List<GuildData>();
            RefillCells();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnGuildsObtained(List<GuildBackendData> guilds)
        {
            Context.MultiplayerContext.GuildsModel.Load(guilds);
            // Read back after Load so the displayed list is the model's view, not the raw backend
            // list.
            _allData = Context.MultiplayerContext.GuildsModel.GetGuilds();
            RefillCells();
        }

        #region Event handling

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            LoopScrollModel loopScrollModel = GetComponent<LoopScrollModel>();
            loopScrollModel.UpdateCellEvent += OnUpdateCellEvent;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            LoopScrollModel loopScrollModel = GetComponent<LoopScrollModel>();
            loopScrollModel.UpdateCellEvent -= OnUpdateCellEvent;
        }

        #endregion

        private void RefillCells()
        {
            // The count is set before refilling from index 0, so the scroll builds exactly one
            // cell per guild.
            LoopScroll.totalCount = _allData.Count;
            LoopScroll.RefillCells(0);
        }

        private void OnUpdateCellEvent(Transform cell, int index)
        {
            RecommendedGuildBehaviour guildCell = cell.GetComponent<RecommendedGuildBehaviour>();
            // The index comes from the scroll and stays below the count set in RefillCells.
            guildCell.SetGuildData(_allData[index]);
        }
    }
}
