using System.ComponentModel;

namespace Dalsara.plus4revitDock16.Models.MyApps
{
    /// <summary>
    /// Store filter: name text and the three discipline check boxes, all on at first.
    /// </summary>
    public class AppStoreFilterModel : INotifyPropertyChanged
    {
        private string filterText = string.Empty;
        private bool architectural = true;
        private bool structural = true;
        private bool mep = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public string FilterText
        {
            get { return filterText; }
            set { filterText = value ?? string.Empty; OnPropertyChanged("FilterText"); }
        }

        public bool Architectural
        {
            get { return architectural; }
            set { architectural = value; OnPropertyChanged("Architectural"); }
        }

        public bool Structural
        {
            get { return structural; }
            set { structural = value; OnPropertyChanged("Structural"); }
        }

        public bool Mep
        {
            get { return mep; }
            set { mep = value; OnPropertyChanged("Mep"); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
