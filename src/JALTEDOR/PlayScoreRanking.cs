/*
 * Holds a titled score ranking whose entries are kept sorted by their Ranking value.
 */
using System.Collections.Generic;
using System.Linq;

namespace JALTEDOR
{

    public class PlayScoreRanking
    {
        public IEnumerable<PlayerScore> Ranking => m_contents ?? Enumerable.Empty<PlayerScore>();

        public string Identifier { get; }

        public string Title { get; }

        public PlayScoreRanking(IEnumerable<PlayerScore> records, string title, string identifier)
        {
            if (records != null)
            {
                // Null entries are dropped and the rest are sorted ascending by Ranking; OrderBy
                // is stable, so equal ranks keep input order. Ranks 3, 1, 2 become 1, 2, 3.
                m_contents = records.Where(e => e != null).OrderBy(e => e.Ranking).ToList();
            }
            else
            {
                // A null input leaves the list null, and Ranking then yields an empty sequence.
                m_contents = null;
            }

            Title = title;
            Identifier = identifier;
        }

        private List<PlayerScore> m_contents;
    }

    public class PlayerScore
    {
        public string PlayerName { get; }
        public int Title { get; }
        public int Score { get; }
        public int Ranking { get; }
        public int Character { get; }

        public PlayerScore(string playerName, int title, int score, int ranking, int character)
        {
            this.PlayerName = playerName;
            this.Title = title;
            this.Score = score;
            this.Ranking = ranking;
            this.Character = character;
        }
    }
}
