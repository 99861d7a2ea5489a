namespace SnowFlakes
{
    /// <summary>
    /// Story of one flake.
    /// </summary>
    interface IStory
    {
        Flake Flake { get; }
        double Start { get; set; }
        double End { get; set; }
        double Speed { get; set; }                //vertical speed
        double MinSpeed { get; set; }             //minimal speed
        double MaxSpeed { get; set; }             //maximal speed
        /// <summary>
        /// Kept separately from MaxSpeed, so reset it whenever MaxSpeed changes; for example,
        /// MaxSpeed 4 means HalfSpeed 2.
        /// </summary>
        double HalfSpeed { get; set; }            //half of maximal speed
        int ChangeSpeedAfterSteps { get; set; }   //change flake speed after this many steps
        void Step();                              //make one step of flake
    }
}
