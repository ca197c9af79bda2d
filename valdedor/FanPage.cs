namespace valdedor
{
    /// <summary>
    /// A Facebook page that photos are uploaded to: its id, the base name of its albums, and the
    /// half of the page-choice screen that selects it.
    /// </summary>
    public class FanPage
    {
        public const int SPLIT_LEFT = 0;
        public const int SPLIT_RIGHT = 1;

        public string Id;
        public string Name;
        public int Split;

        public FanPage(string _id, string _name, int _split)
        {
            Id = _id;
            Name = _name;
            Split = _split;
        }
    }
}
