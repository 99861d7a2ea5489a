namespace SnowFlakes
{
    /// <summary>
    /// Type of horizontal wind.
    /// </summary>
    enum WindType
    {
        /// <summary>
        /// Random is zero, so an unset WindType defaults to Random.
        /// </summary>
        Random = 0,
        Center,
        Left,
        Right
    }
}
