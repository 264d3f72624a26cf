using GalaSoft.MvvmLight;

namespace BraviRa.ConfigurationWizard.Models
{
    /// <summary>
    /// One output on the directories tab, ticked when the selected directory feeds it.
    /// </summary>
    public class AssignmentOutput : ObservableObject
    {
        private string _outputName;

        private bool _isAssigned;

        public string OutputName
        {
            get => _outputName;
            set => Set(ref _outputName, value);
        }

        public bool IsAssigned
        {
            get => _isAssigned;
            set => Set(ref _isAssigned, value);
        }
    }
}
