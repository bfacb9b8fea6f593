using UnityEngine;

namespace Score
{
	public class UniverseProgressScore
	{
		public UniverseProgressScore(string universeId, int levelIndex, float levelProgress = 0f)
		{
			this.universeId = universeId;
			this.levelIndex = levelIndex;
			this.levelProgress = levelProgress;
		}

		/// <summary>
		/// The universe in which, this progress was archived.
		/// </summary>
		public string universeId { get; private set; }

		/// <summary>
		/// The index of the level inside <see cref="GameModels.GetUniverseById(string)"/>.levels.
		/// </summary>
		public int levelIndex { get; private set; }

		/// <summary>
		/// The percentage of <see cref="GameModels.GetUniverseById(string)"/>.levels[<see cref="levelIndex"/>] that is completed.
		/// </summary>
		public float levelProgress { get; private set; }

		/// <summary>
		/// Level index plus fraction; level 3 at 40% reads 3.4.
		/// </summary>
		public float formattedValue
		{
			get { return levelIndex + levelProgress; }
		}

		/// <summary>
		/// Inverse of formattedValue: the integer part is the level, the rest its progress; 3.4
		/// gives level 3, progress about 0.4.
		/// </summary>
		public static UniverseProgressScore fromScore(float score, string universeId)
		{
			int levelIndex = (int)score;
			var progress = score - levelIndex;
			return new UniverseProgressScore(universeId, levelIndex, progress);
		}
	}
}
