/*
 * Holds one achievement's identifier, texts and unlock progress as public fields with
 * empty-string, false and zero defaults, and formats them into one readable line.
 */
namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.OurUtils;

    public class Achievement
    {
        public string Id = string.Empty;
        public string Description = string.Empty;
        public string Name = string.Empty;
        public bool IsIncremental = false;
        public bool IsRevealed = false;
        public bool IsUnlocked = false;
        public int CurrentSteps = 0;
        public int TotalSteps = 0;

        public Achievement()
        {
        }

        public override string ToString()
        {
            // Incremental achievements print as INCREMENTAL and all others as STANDARD, with
            // progress shown as current/total, for example steps=3/10.
            return string.Format(
                "[Achievement] id={0}, name={1}, desc={2}, type={3},  " +
                "revealed={4}, unlocked={5}, steps={6}/{7}",
                Id,
                Name,
                Description,
                IsIncremental ? "INCREMENTAL" : "STANDARD",
                IsRevealed,
                IsUnlocked,
                CurrentSteps,
                TotalSteps);
        }
    }
}
