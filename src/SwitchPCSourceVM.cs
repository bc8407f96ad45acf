using Ixtelin.Synapse3.ViewModelCommon;
using System.Collections.ObjectModel;

namespace Ixtelin.Synapse3.CommonVMs.SwitchPCSource
{
    /// <summary>
    /// The output source list of the audio tab.
    /// </summary>
    public class SwitchPCSourceVM : ObservableObjectModel
    {
        private readonly SwitchPCSourceAssembler assembler;
        private ObservableCollection<string> pcSources = new ObservableCollection<string>();

        public SwitchPCSourceVM(SwitchPCSourceAssembler assembler)
        {
            this.assembler = assembler;
        }

        public ObservableCollection<string> PCSources
        {
            get
            {
                return pcSources;
            }
            set
            {
                pcSources = value;
                OnPropertyChanged(nameof(PCSources));
            }
        }

        /// <summary>
        /// Rebuilds the list from the device's current endpoints.
        /// </summary>
        public void OnLoad()
        {
            PCSources = new ObservableCollection<string>(assembler.GetPCSources());
        }
    }
}
