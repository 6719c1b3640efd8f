namespace Buildistic
{
    // \brief Holds track properties read from file
    public struct TrackAttributes
    {
        public string name;
        /// <summary>
        /// The editor's addTrack sets both to 0.
        /// </summary>
        public float x, y; // Location with respect to level
        public string collision_model; // .smf/.msh collision mesh file
        public string render_model; // .obj/.ms3d/whatever file
    }
    /// <summary>
    /// The level's name and description.
    /// </summary>
    public struct levelAttributes
    {
        public string name;
        public string desc;
    }
}
