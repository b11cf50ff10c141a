/*
 * Holds one ranking entry: a display name, a double score and an integer position.
 */
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models.HomePage
{
    public class RankingModel
    {
        public string DisplayName
        {
            get;
            set;
        }

        public double Score
        {
            get;
            set;
        }

        public int OrderNum
        {
            get;
            set;
        }
    }
}
