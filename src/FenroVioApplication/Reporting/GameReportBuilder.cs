/*
 * Collects the facts of one game run through chained setters and sends them as a JSON game report
 * through ApplicationGraph's LtvEventSender. The constructor calls Reset, which puts every field
 * back to empty text, zero, false or a marker value. SendReport builds a GameReport from the
 * current fields without resetting them, so a reused builder needs Reset between games.
 */
using FendaVex;
using Skins;
using UnityEngine;

namespace FenroVioApplication.Reporting
{
    public class GameReportBuilder
    {
        /// <summary>
        /// JsonUtility serializes these public fields by name, so renaming one changes the key sent
        /// in the report.
        /// </summary>
        public class GameReport
        {
            public long game_duration;
            public string start_lvl;
            public string end_lvl;
            public int last_balise;
            public string unicorn;
            public bool bonus_used;
            public string universe_id;
        }

        private string _startLevelUniqueKey;

        private string _endLevelUniqueKey;

        /// <summary>
        /// Reset sets this to int.MinValue, which is what the report carries when no index was set.
        /// </summary>
        private int _indexOfLastUserAction;

        private float _startGameTime;

        private float _endGameTime;

        private bool _useSnailBonus;

        private string _unicornSkinId;

        private string _universeId;

        public GameReportBuilder()
        {
            Reset();
        }

        public GameReportBuilder SetStartLevel(Level startLevel)
        {
            // Also derives the universe id from the level's world; a later SetUniverseId call
            // overrides it, and a later SetStartLevel overrides that.
            _startLevelUniqueKey = startLevel.UniqueKey;
            _universeId = GameModels.GetWorldById(startLevel.WorldId).UniverseId;
            return this;
        }

        public GameReportBuilder SetEndLevel(Level endLevel)
        {
            _endLevelUniqueKey = endLevel.UniqueKey;
            return this;
        }

        public GameReportBuilder SetIndexOfLastUserAction(int indexOfLastUserAction)
        {
            _indexOfLastUserAction = indexOfLastUserAction;
            return this;
        }

        public GameReportBuilder SetStartGameTime(float startGameTime)
        {
            _startGameTime = startGameTime;
            return this;
        }

        public GameReportBuilder SetEndGameTime(float endGameTime)
        {
            _endGameTime = endGameTime;
            return this;
        }

        public GameReportBuilder SetUseSnailBonus(bool useSnailBonus)
        {
            _useSnailBonus = useSnailBonus;
            return this;
        }

        public GameReportBuilder SetUnicornSkin(Skin skin)
        {
            _unicornSkinId = skin.Id;
            return this;
        }

        public GameReportBuilder SetUniverseId(string universeId)
        {
            _universeId = universeId;
            return this;
        }

        public GameReportBuilder SendReport()
        {
            // The duration is the difference of the two stored times, truncated toward zero: a
            // start of 12.5 and an end of 95.9 give 83.4, sent as 83. If neither time was set,
            // both are 0 and the duration is 0.
            GameReport gameReport = new GameReport()
            {
                game_duration = (long)(_endGameTime - _startGameTime),
                start_lvl = _startLevelUniqueKey,
                end_lvl = _endLevelUniqueKey,
                last_balise = _indexOfLastUserAction,
                bonus_used = _useSnailBonus,
                unicorn = _unicornSkinId,
                universe_id = _universeId
            };
            string gameReportJson = JsonUtility.ToJson(gameReport);
            global::ApplicationGraph.GetLtvEventSender().SendGameReport(gameReportJson);
            // Returns the same builder with its fields unchanged.
            return this;
        }

        public GameReportBuilder Reset()
        {
            _startLevelUniqueKey = string.Empty;
            _endLevelUniqueKey = string.Empty;
            _indexOfLastUserAction = int.MinValue;
            _startGameTime = 0;
            _endGameTime = 0;
            _useSnailBonus = false;
            _unicornSkinId = string.Empty;
            _universeId = string.Empty;
            return this;
        }
    }
}
