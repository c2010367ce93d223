/*
 * Carries display settings for the info form: colors kept as strings, an optional font size
 * scaling factor and four timer values, all set once through the constructor.
 */
namespace privitix.classes.entity
{
    class InfoFormSettings
    {
        public string BackColor { get; set; }
        public string ForeColor { get; set; }
        public string HeaderBackColor { get; set; }
        public float? FontSizeScaling { get; set; }

        public int MinScalingDisplayTimer { get; set; }
        public int MaxScalingDisplayTimer { get; set; }
        public int BackGroundImageTimer { get; set; }

        public int ClearScreenTimer { get; set; }

        /// <summary>
        /// Arguments are positional, with the minimum scaling timer before the maximum; the order
        /// of the assignments inside has no effect.
        /// </summary>
        public InfoFormSettings(string backColor, string foreColor, string headerBackColor, float? fontSizeScaling, int minScalingDisplayTimer, int maxScalingDisplayTimer, int backGroundImageTimer, int clearScreenTimer)
        {
            this.BackColor = backColor;
            this.ForeColor = foreColor;
            this.HeaderBackColor = headerBackColor;
            this.FontSizeScaling = fontSizeScaling;
            this.MaxScalingDisplayTimer = maxScalingDisplayTimer;
            this.MinScalingDisplayTimer = minScalingDisplayTimer;
            this.BackGroundImageTimer = backGroundImageTimer;
            this.ClearScreenTimer = clearScreenTimer;
        }
    }
}
