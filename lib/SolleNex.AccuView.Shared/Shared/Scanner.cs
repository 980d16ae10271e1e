namespace SolleNex.AccuView.Shared.Shared
{
    #region Include
    using Renrenex.Shared;
    #endregion

    // A scanner of the field crew: its tags on a site plan are numbered per scanner and drawn in its colour.
    public class Scanner : Observable
    {
        #region Properties
        public string Id
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public string Name
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        // a CSS colour name, e.g. "violet"
        public string ColorString
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        // the index the next tag of this scanner gets
        public int NextIndex
        {
            get { return GetProperty<int>(); }
            set { SetProperty(value); }
        }
        #endregion
    }
}
