// Plain stand-ins for the shared control modules (volume, sound normalization, audio properties,
// equalizer, sound input, power saving, brightness and lighting), which are not part of this
// project: just the members the page calls, doing nothing.
using System.Collections.Generic;

namespace Ixtelin.Synapse3.VolumeControlViewModel
{
    public class VolumeControlVM
    {
        public void OnLoad()
        {
        }
    }
}

namespace Ixtelin.Synapse3.SoundNormalizationControlViewModel
{
    public class SoundNormalizationControlVM
    {
        public void OnLoad()
        {
        }

        public void Unload()
        {
        }
    }
}

namespace Ixtelin.Synapse3.AudioPropertiesControlViewModel
{
    public class AudioPropertiesControlVM
    {
        public void Unload()
        {
        }
    }
}

namespace Ixtelin.Synapse3.EqualizerControlViewModel
{
    public class EqualizerDynamicControlVM
    {
        public EqualizerDynamicControlVM(int minimumGain, int maximumGain, int step, bool isBasicMode)
        {
        }

        public bool IsCustomBandsVisible { get; set; }

        public void OnLoad()
        {
        }

        public void Unload()
        {
        }
    }
}

namespace Ixtelin.Synapse3.CommonVMs.SwitchSoundInput
{
    public class SwitchSoundInputToBluetoothVM
    {
        public void Unload()
        {
        }
    }
}

namespace Ixtelin.Synapse3.PowerSavingControlViewModel
{
    public class PowerSavingControlVM
    {
        public List<int> PowerSavingLevels { get; set; }

        public void OnLoad()
        {
        }

        public void Unload()
        {
        }
    }
}

namespace Ixtelin.Synapse3.Model
{
    public class BrightnessModel
    {
    }

    public class LightingModel
    {
    }
}
